/*
 * An activated main-phase skill: the player discards a hand card containing a target name through
 * a HandToDrop flow, and this card's strike then rises by one. IsExecute marks the skill ready
 * only in the main phase, on the player's own turn and when such a hand card exists. Start moves
 * to FADE, and Update runs FADE, HAND_DROP and EXEC. The state stays EXEC after the boost, so at
 * turn end IsExecute calls Stop, which subtracts the same amount.
 */
using UnityEngine;
using Battle;

namespace Battle
{
	namespace Skill_0647
	{
		public class Activated : SkillBase
		{
			// @ メインフェイズに任意で使う。
			// 自分の手札から「ベジータ」を含むカードを1枚捨てる。
			// その後、ターン終了まで自身のストライクを＋1する。

			private enum STATE
			{
				NONE,
				FADE,
				HAND_DROP,
				EXEC,
			};
			private STATE m_State = STATE.NONE;

			public enum SKILL_PARAM_0647
			{
				/// <summary>
				/// The discarded hand index is stored in the shared NUM slot of the log.
				/// </summary>
				SELECT_HAND_INDEX	= PlayLogInfo.SKILL_PARAM.NUM,	// 選択した手札
			}

			private const string TARGET_CARD_CHARAID = "ベジータ";
			private const int STRIKE_UP_PARAM = 1; // ストライクアップ値

			// フロー
			private HandToDrop m_HandToDrop = new HandToDrop();

			// パラメータ
			private Player m_CurrentPlayer;

			// コンストラクタ
			public Activated()
			{
			}

			// 自身の生成
			public static SkillBase Create(){
				return new Activated();
			}

			// スキルの種類
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ACTIVATED_MAIN;
			}
			// スキル発動エフェクト演出
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play ( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
			}

			// エフェクト再生判定
			public override bool IsPlayEffect(){
				// 常に演出なし
				return false;
			}


			// スキルの効果中判定
			public override bool IsRunning( Player current_player, Player target_player)
			{
				// Counts as running from Start until Stop, including the time the boost stays in
				// EXEC.
				if( m_State != STATE.NONE ){
					return true;
				}
				return false;
			}


			// スキルの発動条件判定
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				if( m_State == STATE.NONE ){
					if( !IsEnableSkill(current_player, target_player) ){
						return false;
					}
					// メインフェイズ以外の場合は実行待機に戻す
					if(state_info.Phase != StateInfo.PHASE.MAIN){
						return SetReady( false );
					}
					// 実行権ないならfalse
					if(IsCurrentTurn(state_info, current_player) == false){
						return SetReady( false );
					}
					// 条件を満たすカードがあるかチェック
					for( int i = 0; i < current_player.HandCard.Count; ++i ){
						// One matching card is enough to set ready; with none, or with an empty
						// hand, the skill stays not ready.
						if( CardTable.IsContainChar(current_player.HandCard[i].CharaID, TARGET_CARD_CHARAID) ){
							return SetReady( true );
						}
					}
					return SetReady( false );
				}else{
					// ターンエンド時
					if(IsEndTurn( state_info ) == true){
						// Stop removes the boost only if EXEC was reached.
						Stop();
						return SetReady( false );
					}
				}
				return SetReady( false );
			}

			// スキルの実行
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;
				if( m_State == STATE.NONE ){
					// The log passed in is kept; in replay it supplies the hand index.
					PlayLogInfo = log;
					m_State = STATE.FADE;
					SetReady( false );
					return true;
				}
				return false;
			}
			// スキル効果更新処理
			public override bool Update(PhaseBase phase,  Player current_player, Player target_player )
			{
				bool is_end = false;
				// Decides on each call whether this side chooses and records, or replays from the
				// log.
				bool is_play = PlayLog.Instance.IsPlayPlayerLog (PlayLogInfo);
				switch( m_State ){
				case STATE.FADE:
					Field.Instance.m_FieldUI.FadeIn(0.4f );
					if (!is_play) {
						m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param [(int)SKILL_PARAM_0647.SELECT_HAND_INDEX];
					}
					m_HandToDrop.TargetType = HandToDrop.TARGET.CHARA;
					m_HandToDrop.CharaID = TARGET_CARD_CHARAID;
					m_HandToDrop.StartFlow( is_play );
					m_State = STATE.HAND_DROP;
					break;
				case STATE.HAND_DROP:
					if (m_HandToDrop.UpdateFlow (Info, current_player)) {
						Field.Instance.m_FieldUI.FadeOut(null);
						if (is_play) {
							PlayLogInfo.Param [(int)SKILL_PARAM_0647.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						m_State = STATE.EXEC;
					}
					break;
				case STATE.EXEC:
					// Example: a strike of 2 becomes 3 here and returns to 2 in Stop.
					CheckUpdateStrikeParam( m_CurrentPlayer, STRIKE_UP_PARAM );
					Card.Info.Strike += STRIKE_UP_PARAM;// ストライクの値も更新
					Card.Info.IsUpdateParam = true;
					
					is_end = true;
					break;
				}
				return is_end;
			}

			// スキルの終了
			public override void Stop()
			{
				// Stopping during FADE or HAND_DROP changes no strike, since the increase happens
				// only in EXEC.
				if( m_State == STATE.EXEC ){
					CheckUpdateStrikeParam( m_CurrentPlayer, STRIKE_UP_PARAM );
					Card.Info.Strike -= STRIKE_UP_PARAM;// ストライクの値も戻す
					Card.Info.IsUpdateParam = true;
				}
				m_State = STATE.NONE;
			}


			// スキルのリセット
			public override void Reset()
			{
				Stop();
			}
		}
	}
}
