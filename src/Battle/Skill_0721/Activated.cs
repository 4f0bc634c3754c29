/*
 * Runs a main-phase activated skill for a card in character position. It sends one life card to
 * the drop, then, when the hero's Color is "4" and the drop is not empty, lets the player put 0 or
 * 1 skill-less card of level 2 or lower from the drop onto the field. The playing side configures
 * the selection list and records its counts and indices in PlayLogInfo. The replaying side
 * rebuilds the same picks from those slots before the flow starts. Each path ends by adding the
 * log, if this side is the player, and passing through END.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0721
{
	/// <summary>
	/// (自分のメインフェイズ)：自分のライフを1枚ドロップに送る。主人公の色が4なら、ドロップからレベル2以下のスキルを持たないカードを1枚まで場に出す。任意発動。
	/// </summary>
	public class Activated : SkillBase
	{
		/// <summary>
		/// Each count slot is followed by an index list at base plus i. Example: one pick at index
		/// 2 gives Param[3]=1 and Param[4]=2.
		/// </summary>
		public enum SKILL_PARAM_0721
		{
			SELECT_NUM		= 3,
			SELECT_INDEX	= 4,
			SELECT_DROP_NUM		= 5,
			SELECT_DROP_INDEX	= 6,
		};

		private const int TARGET_LEVEL_BORDER = 2;
		private const int SELECT_NUM = 1;		//!< 最大選択量

		private enum STATE
		{
			NONE			= 0,
			LIFE_DROP,
			SELECT_IN,
			DROP_TO_BATTLE,
			END,
		};

		private STATE		m_State;

		private LifeToDrop	m_LifeToDrop = new LifeToDrop();
		private DropToBattle m_DropToBattle = new DropToBattle();

		public static SkillBase Create()
		{
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}
		public override bool IsPlayEffect()
		{
			return false;
		}
		public override bool IsRunning(Player current_player, Player target_player)
		{
			if(m_State != STATE.NONE){
				return true;
			}
			return false;
		}
		/// <summary>
		/// While idle, the skill is ready in the current player's main phase with this card in
		/// character position. While running, it returns true only at the end of turn, and a Start
		/// call at that point stops the skill.
		/// </summary>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE){
				if(state_info.Phase != StateInfo.PHASE.MAIN){
					return SetReady(false);
				}
				if(!IsCurrentTurn(state_info, current_player)){
					return SetReady(false);
				}
				if(Info.Position != CardInfo.POSITION.CHARACTER){
					return SetReady(false);
				}
				return SetReady(true);
			}
			else{
				if(!IsEndTurn(state_info)){
					return SetReady(false);
				}
			}
			return true;
		}
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if(m_State == STATE.NONE){
				PlayLogInfo = log;
				SetReady(false);
				// When exactly one life card remains, a log entry with zero selections is added
				// before that card moves to the drop.
				if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) &&
					current_player.LifeCard.Count == 1 ){
					PlayLogInfo.Param[(int)SKILL_PARAM_0721.SELECT_NUM] = 0;		// ドロップで行き違いするので最初に決める
					PlayLog.Instance.AddLog(PlayLogInfo);
				}

				m_LifeToDrop.StartFlow(1);	// ライフをドロップに送る
				m_State = STATE.LIFE_DROP;
			}
			else{
				Stop();
				return false;
			}
			return true;
		}
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch(m_State){
			case STATE.LIFE_DROP:
				if(m_LifeToDrop.UpdateFlow(phase, current_player, target_player)){
					// Color is compared as the string "4"; any other hero color ends the skill
					// after the life is dropped.
					if(current_player.HeroCard.Color == "4"){
						if(current_player.DropCard.Count > 0){
							bool is_playplayerlog = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

							m_DropToBattle.TypeClear();
							// The playing side gets a list allowing 0 to SELECT_NUM picks, limited
							// to level 2 or lower and to cards without skills.
							if(is_playplayerlog){
								m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
								m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
								m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
								m_DropToBattle.SelectCardListFlow.MinNum = 0;
								m_DropToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
								m_DropToBattle.SelectCardListFlow.TargetLevelBorder = TARGET_LEVEL_BORDER;
							}
							else{
								// The replay side copies the logged selections into the flow so it
								// makes the same moves without asking.
								int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0721.SELECT_NUM];
								m_DropToBattle.m_SelectNum = select_num;
								for( int i = 0; i < select_num; i++ ){
									m_DropToBattle.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0721.SELECT_INDEX + i]);
								}
								int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0721.SELECT_DROP_NUM];
								for( int i = 0; i < drop_num; i++ ){
									m_DropToBattle.AddDropIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0721.SELECT_DROP_INDEX + i]);
								}
							}

							m_DropToBattle.StartFlow(is_playplayerlog, current_player, target_player);
							m_State = STATE.DROP_TO_BATTLE;
						}
						else{
							// When no selection step runs, the log is still added so the other
							// side receives the result.
							if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
								PlayLog.Instance.AddLog(PlayLogInfo);	// 停止時の保存
							}
							m_State = STATE.END;
						}
					}
					else{
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
							PlayLog.Instance.AddLog(PlayLogInfo);	// 停止時の保存
						}
						m_State = STATE.END;
					}
				}
				break;
			case STATE.DROP_TO_BATTLE:
				// After the flow finishes, the playing side writes back the counts and indices it
				// produced, using the same slot layout the replay side reads.
				if(m_DropToBattle.UpdateFlow(phase, StateInfo, Info)){
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
						int select_num = m_DropToBattle.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0721.SELECT_NUM] = select_num;
						for( int i = 0; i < select_num; i++ ){
							PlayLogInfo.Param[(int)SKILL_PARAM_0721.SELECT_INDEX + i] = m_DropToBattle.m_SelectIndex[i];
						}
						int drop_num = m_DropToBattle.m_DropNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0721.SELECT_DROP_NUM] = drop_num;
						for( int i = 0; i < drop_num; i++ ){
							PlayLogInfo.Param[(int)SKILL_PARAM_0721.SELECT_DROP_INDEX + i] = m_DropToBattle.m_DropIndex[i];
						}
						PlayLog.Instance.AddLog(PlayLogInfo);
					}
					m_State = STATE.END;
				}
				break;
			case STATE.END:
				// END finishes on the first Update after it is entered.
				is_end = true;
				break;
			}
			return is_end;
		}
		public override void Stop(){
			m_State = STATE.NONE;
		}
		public override void Reset(){
			Stop();
		}
	};
}
