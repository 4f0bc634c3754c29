/*
 * Gives the current player's character cards 5000 ATK while they stay in the character position,
 * tracking each card in the inherited ExecutedList by EXE_STATE. IsExecute registers new
 * characters and decides whether work is pending. Start removes boosts from cards that left the
 * area, or from all cards when clearing, then queues new entries. Update boosts the queued entries
 * one at a time. m_StateInfo and m_IsClear are set in IsExecute and read by Start, so IsExecute
 * must run first.
 */
using System.Collections.Generic;
using UnityEngine;

using LitJson;

namespace Battle {
	namespace Skill_0714{
		//=============================================================================
		/**
		*	概要	不滅	
		*	○目的	 -
		*	×問題点 -
		*/
		//=============================================================================
		public class Eternity : SkillBase {
			//=============================================================================
			/** CONST定数 */
			//=============================================================================
			private const int UP_PARAM = 5000;			// 上昇ATK

			//=============================================================================
			/** 変数定義 */
			//=============================================================================
			private STATE m_State;
			private Player m_CurrentPlayer;
			private CardInfo m_TargetCard;
			/// <summary>
			/// Set when the skill is disabled or the turn is ending while entries exist; Start then
			/// strips every boost and empties the list.
			/// </summary>
			private bool m_IsClear;
			private StateInfo m_StateInfo;
			/// <summary>
			/// True only after Start has queued new boosts; each IsExecute resets it.
			/// </summary>
			private bool m_IsPlayEffect;

			//=============================================================================
			/** 列挙定義 */
			//=============================================================================
			private enum STATE {
				/// <summary>
				/// Update's cycle: CHECK picks the next entry, UP_PARAM boosts it, NONE reports
				/// completion.
				/// </summary>
				NONE = 0,
				CHECK,
				UP_PARAM,
			}
			private enum EXE_STATE {
				/// <summary>
				/// Per-entry life cycle: UP_PARAM on registration, EXEC when queued by Start, RUN
				/// while boosted, then END when cleared or DELETE when the card left the area.
				/// </summary>
				NONE = 0,
				UP_PARAM,
				EXEC,
				RUN,
				END,
				DELETE,
			}
			//=============================================================================
			/** コントロール */
			//=============================================================================
			public Eternity(){
			}
			//-----------------------------------------------------
			public static SkillBase Create() {
				return( new Eternity() );
			}
			//-----------------------------------------------------
			public override SKILL_TYPE GetSkillType(){
				return( SKILL_TYPE.ETERNITY );
			}
			// 背景エフェクト表示中
			public override bool IsPlayEffect(){
				return m_IsPlayEffect;
			}
			// スキル実行エフェクト再生
			public override void PlaySkillEffect() {	
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0, 0, 0), 0);
			}
			// 処理開始
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
				m_StateInfo = state_info;
				m_IsPlayEffect = false;
				//ターンが変わる最初のフェイズの場合、実行しない
				if ((!IsEnableSkill(current_player, target_player)) || (IsEndTurn(state_info))) {
					m_IsClear = ExecutedList.Count > 0;
					return( m_IsClear );
				}
				// カレントのプレイヤーじゃない場合は実行しない
				if (!IsCurrentTurn(state_info, current_player)) return( false );

				// 現プレイヤーのキャラカードを全てチェック
				bool is_executable = false;
				// Registers every character not yet listed; any new entry means work is pending.
				for( int i = 0; i < current_player.CharacterCard.Count; i++ )
				{
					if (CheckExecutedList(current_player.CharacterCard[i], (int)EXE_STATE.UP_PARAM))
					{	//追加された
						is_executable = true;
					}
				}
				if (is_executable)
				{
					return( true );
				}
				//---
				for (int i = 0; i < ExecutedList.Count; ++i)
				{
					// Otherwise work remains if an entry awaits boosting or a boosted card has
					// left the character position.
					switch (ExecutedList[i].State)
					{
					case (int) EXE_STATE.UP_PARAM:
					case (int) EXE_STATE.EXEC:
						return (true);
					case (int) EXE_STATE.RUN:
						//ゾーンが違うなら実行終了
						if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER)
						{
							return (true);
						}
						break;
					}
				}
				return( false );
			}
			//-----------------------------------------------------
			// 処理開始
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
				m_CurrentPlayer = current_player;
				for (int i = 0; i < ExecutedList.Count; ++i)
				{
					// Boosted entries lose the 5000 ATK if their card left the character position,
					// marked DELETE, or when clearing, marked END.
					if (ExecutedList[i].State == (int)EXE_STATE.RUN)
					{	//効果消す
						bool is_delete = false;
						//本来はゾーンは移ったときにやる気がするが....
						if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER)
						{
							is_delete = true;
						}
						if (is_delete || m_IsClear)
						{
							BattleFieldPowerDown(m_StateInfo, current_player, target_player,
								UP_PARAM, ExecutedList[i].CardInfo.Card, false);
							ExecutedList[i].State = is_delete ? (int) EXE_STATE.DELETE : (int) EXE_STATE.END;
						}
					}
				}
				// Clearing discards all entries and reports nothing to run.
				if (m_IsClear)
				{
					ExecutedList.Clear();
					m_IsClear = false;
					return( false );
				}

				bool ret = false;
				//---
				for (int i = 0; i < ExecutedList.Count; ++i)
				{
					if (ExecutedList[i].State == (int) EXE_STATE.UP_PARAM)
					{
						ExecutedList[i].State = (int) EXE_STATE.EXEC;
						ret = true;
					}
				}
				if (ret)
				{
					m_IsPlayEffect = true;
					m_State = STATE.CHECK;
				}

				// Walks backward so each Remove does not shift entries not yet visited.
				for (int i = ExecutedList.Count - 1; i >= 0; --i)
				{	//ゴミを削除
					if (ExecutedList[i].State == (int) EXE_STATE.DELETE)
					{
						ExecutedList.Remove(ExecutedList[i]);
					}
				}

				// True when queuing has put the machine in CHECK.
				return (m_State == STATE.CHECK);
			}
			//-----------------------------------------------------
			// 毎フレーム更新処理
			public override bool Update( PhaseBase phase, Player current_player, Player target_player ){
				bool ret = false;

				switch ( m_State ) {
				case STATE.CHECK:
					// Takes the first EXEC entry, marks it RUN and targets it, and ends the cycle
					// when none is left. Example: new cards A and B go CHECK, boost A, CHECK,
					// boost B, CHECK, NONE, and the next call returns true.
					m_TargetCard = null;
					//未処理があり、更新
					for (int i = 0; i < ExecutedList.Count; ++i)
					{
						if (ExecutedList[i].State == (int) EXE_STATE.EXEC)
						{
							ExecutedList[i].State = (int) EXE_STATE.RUN;
							m_TargetCard = ExecutedList[i].CardInfo;
							break;
						}
					}
					m_State = (m_TargetCard != null) ? STATE.UP_PARAM : STATE.NONE;
					break;

				case STATE.UP_PARAM:	//ATKのパワーアップ
					BattleFieldPowerUp(m_StateInfo, current_player, target_player, 
						UP_PARAM, m_TargetCard.Card);
					m_State = STATE.CHECK;
					break;

				case STATE.NONE:
					ret = true;
					break;
				}
				return( ret );
			}
			//-----------------------------------------------------
			/** 新しいキャラカードがExecutedListに含まれているかのチェック */
			private bool CheckExecutedList(CardInfo info, int exe_state)
			{
				// Only cards at the character position count, and a UID already listed is not
				// added again; a new entry starts in exe_state.
				if (info.Position != CardInfo.POSITION.CHARACTER) return false;

				bool is_exist = false;
				for (int i = 0; i < ExecutedList.Count; i++)
				{
					if (info.UID == ExecutedList[i].CardInfo.UID)
					{
						is_exist = true;
						break;
					}
				}
				if (is_exist == false)
				{	//新しく追加！
					SkillBase.ExecutedInfo executed = new ExecutedInfo();
					executed.State = exe_state;
					executed.CardInfo = info;
					ExecutedList.Add(executed);
					return( true );
				}
				return( false );
			}
			//-----------------------------------------------------
			public override bool IsPowerUpTarget( CardInfo info ){
				// A card counts as boosted only while its entry is in RUN.
				return IsExecutedListTarget(info, (int) EXE_STATE.RUN);
			}
		}
	}
}
