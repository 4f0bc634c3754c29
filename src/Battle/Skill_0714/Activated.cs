/*
 * Runs an activated battle skill as a per-frame state machine. IsExecute decides whether a run may
 * begin: the skill must be enabled, it must be the right player's turn, the card must be in the
 * character or hero zone, the phase must be battle or defense, the hand must not be empty, and
 * some character must be breakable. Start stores the players and begins a hand-discard flow.
 * Update then moves IN → HAND_DROP → BATTLE_BREAK → DROP_TO_BATTLE → END, and each step drives one
 * helper flow until its UpdateFlow returns true. When the choices are made live, each chosen index
 * is written into PlayLogInfo.Param and the log is added once per run; otherwise the same slots
 * are read back to replay the choices.
 */
using System;
using UnityEngine;

using LitJson;

namespace Battle {
	namespace Skill_0714{
		//=============================================================================
		/**
		*	概要	掃滅の恵光
		*	○目的	 -
		*	×問題点 -
		*/
		//=============================================================================
		public class Activated : SkillBase {
			//=============================================================================
			/** CONST定数 */
			//=============================================================================
			private const int HAND_DROP_NUM = 1;		// 手札Dの数
			/// <summary>
			/// Number of character indices kept in the log, starting at the SELECT_CHARACTER_INDEX
			/// slot; with 1, only slot 4 is read or written.
			/// </summary>
			private const int BATTLE_BREAK_NUM = 1;		// バトルB選択
			/// <summary>
			/// Inclusive Cost ceiling: GetSelectAbleNum counts drop cards against it, and it is
			/// passed to the selection list as TargetLevelBorder.
			/// </summary>
			private const int TARGET_LEVEL_BORDER = 3;	// 対象レベル境界値
			/// <summary>
			/// Used twice: as the minimum hand size in IsExecute and as the cap on
			/// GetSelectAbleNum's count.
			/// </summary>
			private const int SELECT_NUM = 1;					//	選択できる数

			//=============================================================================
			/** 列挙定数 */
			//=============================================================================
			public enum SKILL_PARAM_0714 {
				/// <summary>
				/// These values are indices into PlayLogInfo.Param, not ordinals; this class uses
				/// only slots 3 and up.
				/// </summary>
				SELECT_HAND_INDEX = 3,
				SELECT_CHARACTER_INDEX = 4,
				SELECT_PLACE_NUM = 5,
				SELECT_PLACE_INDEX = 6,
				/// <summary>
				/// The drop-index list starts at slot 8, and its length is the count kept in slot
				/// 7.
				/// </summary>
				SELECT_DROP_NUM = 7,
				SELECT_DROP_INDEX = 8,
			}
			//=============================================================================
			/** 変数定義 */
			//=============================================================================
			private STATE m_State;
			/// <summary>
			/// Stored in Start; Update and IsExecute work from the player arguments they are given
			/// instead.
			/// </summary>
			private Player m_CurrentPlayer;
			private Player m_TargetPlayer;
			private int m_UpParam;
			private bool m_IsUpParam;

			/// <summary>
			/// The three flow helpers are created once per instance and reused on every run;
			/// DropToBattle gets TypeClear before each reuse so earlier selection types do not
			/// carry over.
			/// </summary>
			private HandToDrop m_HandToDrop = new HandToDrop();
			private BattleToBreak m_BattleToBreak = new BattleToBreak();
			private DropToBattle m_DropToBattle = new DropToBattle();

			//=============================================================================
			/** 列挙定義 */
			//=============================================================================
			private enum STATE {
				/// <summary>
				/// Any state other than NONE makes IsRunning report true, and only Stop returns the
				/// state to NONE.
				/// </summary>
				NONE = 0,
				/// <summary>
				/// IN lasts a single Update call, which is the only window in which IsPlayEffect is
				/// true and PlaySkillEffect plays.
				/// </summary>
				IN,
				HAND_DROP,
				BATTLE_BREAK,
				DROP_TO_BATTLE,
				END,
			}

			//=============================================================================
			/** コントロール */
			//=============================================================================
			public Activated(){
			}
			// 初期化処理
			public static SkillBase Create() {
				return( new Activated() );
			}
			//-----------------------------------------------------
			// 背景エフェクト表示中
			public override bool IsPlayEffect(){
				if( m_State == STATE.IN ){
					return( true );
				}
				return( false );
			}
			//-----------------------------------------------------
			public override SKILL_TYPE GetSkillType() {
				return( SKILL_TYPE.ACTIVATED_BATTLE );
			}
			// スキル実行エフェクト再生
			public override void PlaySkillEffect() {
				if (m_State == STATE.IN) {
					// Outside IN this method does nothing, so a late call after Update has moved
					// on plays no effect.
					EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject,
						Card.GetCardEffectRot(), 0);
				}
			}
			//-----------------------------------------------------
			// カード実行中の場合はtrue
			public override bool IsRunning( Player current_player, Player target_player ){
				// Stays true from Start until Stop, including while the state sits at END.
				if (m_State != STATE.NONE) {
					return true;
				}
				return false;
			}
			// 処理開始
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ){
				// The NONE branch decides whether a new run may begin; the other branch answers
				// while a run is already in progress.
				if (m_State == STATE.NONE)
				{
					// 効果は１回でを実行する
					if (!IsEnableSkill(current_player, target_player))
					{
						// SetReady records the result of each check and that result is returned,
						// so the ready flag always matches what IsExecute reports.
						return SetReady(false);
					}
					// 防衛時のターンは対象のプレイヤー
					if( StateInfo.Phase == StateInfo.PHASE.DEFENSE )
					{
						// In the defense phase the turn check is made against the target player
						// instead of the current one.
						if( !IsCurrentTurn( state_info, target_player ) ){
							return SetReady(false);
						}
					}
					else
					{
						if( !IsCurrentTurn( state_info, current_player ) ){
							return SetReady(false);
						}
					}
					// スキル効果中のカードでない場合は実行しない
					if ((Info.Position != CardInfo.POSITION.CHARACTER) &&
						(Info.Position != CardInfo.POSITION.HERO))
					{
						return SetReady(false);
					}
					// バトルフェイズ以外の場合は無視
					if( state_info.Phase != StateInfo.PHASE.BATTLE && 
						state_info.Phase != StateInfo.PHASE.DEFENSE ){
						// The effect can fire only during the battle or defense phase.
						return SetReady(false);
					}
					//	手札がない場合は無視
					if (current_player.HandCard.Count < SELECT_NUM)
					{
						return SetReady(false);
					}
					// 踏み台になるキャラカードがない場合は実行しない
					if (current_player.CharacterCard.Count > 0)
					{
						// At least one character must be breakable by this skill, otherwise the
						// discard-and-break flow has no target.
						foreach (CardInfo info in current_player.CharacterCard) {
							if (IsPlayerSkillBreak(current_player, info))
							{
								return SetReady(true);
							}
						}
					}
					// Reached when there are no characters or none of them can be broken.
					return SetReady(false);
				}
				else
				{
					// ターンが終了するフェーズでない場合
					if (!IsEndTurn(state_info))
					{
						// While a run is in progress the result is false except in the phase where
						// the turn ends, which then falls through to true.
						return SetReady(false);
					}
				}
				return( true );
			}
			//-----------------------------------------------------
			// 処理開始
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log){
				// The players are stored even when Start is rejected below.
				m_CurrentPlayer = current_player;
				m_TargetPlayer = target_player;

				if (m_State == STATE.NONE)
				{
					m_IsUpParam = false;
					SetReady(false);
					PlayLogInfo = log;
					// True means the choices are made live and recorded; false means they are
					// replayed from the values already in PlayLogInfo.Param.
					bool select_online = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					if (select_online == false)
					{	//予め決まっている
						// In replay the hand index comes from the log, and otherwise the player
						// picks it.
						m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_HAND_INDEX];
					}
					m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
					m_HandToDrop.StartFlow(select_online);
					m_State = STATE.IN;
					return true;
				}
				// A Start call while a run is already in progress resets the skill through Stop
				// and reports failure.
				Stop();
				return false;
			}
			//-----------------------------------------------------
			// 毎フレーム更新処理
			public override bool Update( PhaseBase phase, Player current_player, Player target_player ){
				bool ret = false;

				switch( m_State ){
				case STATE.IN:
					// The fade is started and the state advances at once, so the discard flow
					// begins on the next frame.
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					m_State = STATE.HAND_DROP;
					break;
					
				case STATE.HAND_DROP:
					if (m_HandToDrop.UpdateFlow(Info, current_player))
					{
						bool select_online = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
						if (select_online)
						{	//ログ保存
							// Live run: the discarded hand index is saved to slot 3, the same slot
							// Start reads it from during replay.
							PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
						}
						//効果対象を有効化 それ以外は無効化
						for (int i = 0; i < current_player.CharacterCard.Count; ++i)
						{
							// The skill's own card is excluded as a break target. Every card that
							// cannot be broken is dimmed and every valid one is raised to the
							// BattleTop layer.
							if ((current_player.CharacterCard[i].UID != Info.UID) &&
							    IsPlayerSkillBreak(current_player, current_player.CharacterCard[i]))
							{
								// Valid break targets are raised to the BattleTop layer, and all
								// others are dimmed in the else branch.
								current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
							}
							else
							{
								current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
							}
						}
						if (select_online == false)
						{	//予め決まっている
							// Replay: each break index is loaded before StartFlow so the flow
							// starts with its choice already set.
							for (int i = 0; i < BATTLE_BREAK_NUM; ++i)
							{
								m_BattleToBreak.m_SelectCharaIndex[i] = PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_CHARACTER_INDEX + i];
							}
						}
						m_BattleToBreak.StartFlow(select_online, BATTLE_BREAK_NUM, false, StateInfo.IsBattleChange);
						m_State = STATE.BATTLE_BREAK;
					}
					break;

				case STATE.BATTLE_BREAK:
					if (m_BattleToBreak.UpdateFlow(Card.Info, current_player, target_player))
					{
						bool select_online = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
						if (select_online)
						{	//ログ保存
							for (int i = 0; i < BATTLE_BREAK_NUM; ++i)
							{
								PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_CHARACTER_INDEX + i] = m_BattleToBreak.m_SelectCharaIndex[i];
							}
						}

						// Undoes the highlighting from HAND_DROP: the fade runs with zero time and
						// no callback, and every character returns to Default and is undimmed.
						Field.Instance.m_FieldUI.FadeOut(null, 0f);
						for (int i = 0; i < current_player.CharacterCard.Count; ++i)
						{
							current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
							current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
						}
						// Revival runs only when the drop zone holds cards, and the just-broken
						// card may be among them.
						if (current_player.DropCard.Count > 0)
						{
							m_DropToBattle.TypeClear();
							if (select_online)
							{
								// Live run: the selection requires an exact count (NUM_NEED) of
								// cards within the level limit; the count comes from
								// GetSelectAbleNum.
								m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
								m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
								// Example: with two drop cards of Cost 3 or less, the selection
								// still needs just 1, since GetSelectAbleNum caps the count at
								// SELECT_NUM. If none qualify it is 0.
								m_DropToBattle.SelectCardListFlow.NeedNum = GetSelectAbleNum(current_player);
								m_DropToBattle.SelectCardListFlow.TargetLevelBorder = TARGET_LEVEL_BORDER;
							}
							else
							{	//決まっている
								// Replay reads the same layout written in DROP_TO_BATTLE: place
								// count at slot 5 with indices from slot 6, then drop count at
								// slot 7 with indices from slot 8.
								int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0714.SELECT_PLACE_NUM];
								m_DropToBattle.m_SelectNum = select_num;
								for (int i = 0; i < select_num; ++i)
								{
									m_DropToBattle.AddSelectIndex(PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_PLACE_INDEX + i]);
								}
								int num = PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_DROP_NUM];
								for (int i = 0; i < num; ++i) {
									m_DropToBattle.AddDropIndex(PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_DROP_INDEX + i]);
								}
							}
							m_DropToBattle.SetRest = true;
							m_DropToBattle.StartFlow(select_online, current_player, target_player);
							m_State = STATE.DROP_TO_BATTLE;
						}
						else
						{	//何もしないなら、ログも保存しない
							// The log entry is added here too, so the hand and break choices are
							// not lost when there is nothing to revive.
							if (select_online)
							{	//当たり前だけど自分の番じゃない場合はログに積まない
								PlayLog.Instance.AddLog(PlayLogInfo);
							}
							m_State = STATE.END;
						}
					}
					break;

				case STATE.DROP_TO_BATTLE:
					if (m_DropToBattle.UpdateFlow(phase, StateInfo, Card.Info))
					{
						bool select_online = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
						if (select_online)
						{	//ログ保存
							// These writes mirror the replay reads above, so a recorded run
							// reproduces the same placement and drop choices.
							int num = m_DropToBattle.m_SelectNum;
							PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_PLACE_NUM] = num;
							for (int i = 0; i < num; ++i)
							{
								PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_PLACE_INDEX + i] = m_DropToBattle.m_SelectIndex[i];
							}
							int drop_num = m_DropToBattle.m_DropNum;
							PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_DROP_NUM] = drop_num;
							for (int i = 0; i < drop_num; ++i) {
								PlayLogInfo.Param[(int) SKILL_PARAM_0714.SELECT_DROP_INDEX + i] = m_DropToBattle.m_DropIndex[i];
							}
							// ログに追加する
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						m_State = STATE.END;
					}
					break;

				case STATE.END:
					// END keeps returning true on every call until Stop resets the state.
					ret = true;
					break;
				}

				return( ret );
			}
			//-----------------------------------------------------
			// 処理中断
			public override void Stop() {
				// Clearing the ready flag as well keeps it from reporting ready after an
				// interrupted run.
				SetReady(false);
				m_State = STATE.NONE;
			}
			//-----------------------------------------------------
			// 配置できるかチェック
			private int GetSelectAbleNum( Player player ){
				// Counts non-extra drop-zone cards with Cost at most TARGET_LEVEL_BORDER, capped
				// at SELECT_NUM.
				int ret = 0;
				// Example: drop costs 2, 5 and 3 with no extra cards count 2, and the count is
				// capped to 1; costs 5 and 4 give 0.
				for( int i = 0; i < player.DropCard.Count; i++ ){
					CardInfo info = player.DropCard[i];
					if( !info.IsExtraCard()	&& info.Cost <= TARGET_LEVEL_BORDER ){
						ret++;
					}
				}
				if( ret > SELECT_NUM ) {
					ret = SELECT_NUM;
				}
				return( ret );
			}
		}
	}
}
