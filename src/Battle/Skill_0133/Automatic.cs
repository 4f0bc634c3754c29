/*
 * Runs an automatic skill on its owner's main-phase turn: up to one drop card matching
 * TARGET_CHARA_ID is brought onto the character area. Battle cards are first sent to the drop
 * whenever the area would exceed Defines.CHARA_PLACE_MAX. The local player chooses through the
 * selection list and records the card and discard positions in PlayLogInfo.Param. The other side
 * waits in CONNECT_WAITING for that SKILL log and replays the same indices. Both paths then loop
 * through BATTLE_DROP_CHECK and BATTLE_DROP, DECK_MOVE writes the log and moves the cards, and END
 * waits for the animations.
 */
using UnityEngine;

namespace Battle.Skill_0133
{
	// ぶん殴る
	public class Automatic : SkillBase
	{
		//各発動いろいろ人
		//ドロップから選ぶキャラクター
		public enum SKILL_PARAM_0133
		{
			/// <summary>
			/// Param slots: 3 holds the chosen count and 4 the chosen card's drop PosIndex. Slot 5
			/// holds how many battle cards are discarded, and slots from 6 on hold one discarded
			/// battle position each.
			/// </summary>
			SELECT_CHARACTER_NUM	= 3,	//ドロップから選ぶキャラクターの数
			SELECT_CHARACTER_INDEX = 4,	//ドロップから選ぶキャラクターの位置
			SELECT_DROP_NUM	= 5,	//バトルから捨てるカードの数
			SELECT_DROP_INDEX = 6,	//バトルから捨てるカードの位置
		}
		
		/// <summary>
		/// The local path runs FADE, DECK_SELECT, DECK_SELECT_OUT. The replay path starts in
		/// CONNECT_WAITING. Both paths then use BATTLE_DROP_CHECK, BATTLE_DROP, DECK_MOVE and END.
		/// DECK_SELECT_OUT has no case, so the skill idles there until the Out callback moves it
		/// on.
		/// </summary>
		enum STATE
		{
			NONE = 0,
			FADE,						//発動モーション
			DECK_SELECT,				//キャラ選択
			DECK_SELECT_OUT,			//キャラ選択完了
			BATTLE_DROP_CHECK,			//バトルドロップチェック
			BATTLE_DROP,				//バトルドロップ
			DECK_MOVE,					//表ドロップ
			CONNECT_WAITING,			//通信開始
			END,
		}
		
		//ドロップから選ぶキャラクター枚数
		private const int SELECT_NUM = 1;
		
		//対象キャラクターID
		private const string TARGET_CHARA_ID = "ビビス";
		
		
		
		private STATE m_State;

		//選択枚数
		private int m_SelectNum;
		
		//捨てるバトルカード
		private int	m_DropNum;
		
		//バトルドロップでカードを消した回数
		private int	m_DropCnt;
		
		//選択カード
		private Card[] m_SelectCard = new Card[SELECT_NUM];
		
		//終了情報
		private bool[] m_MoveEnd = new bool[SELECT_NUM];
		//捨てるバトルカードの位置
		private int[] m_DropIndex = new int[SELECT_NUM];
		
		//バトルからドロップに出すとき
		private BattleToDrop m_BattleToDrop = new BattleToDrop();
		
		//生成
		static public SkillBase Create()
		{
			return new Automatic();
		}
		
		//アクティブ
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}
		//----------------------------------------------
		//スキルエフェクト
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}
		
		
		//スキルエフェクト
		public override bool IsPlayEffect()
		{
			// This is true at the start of either path, so the skill effect plays as activation
			// begins.
			return (m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING);
		}	

		//発動条件
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// Outside the owner's main-phase turn, the state is set to END, so later checks return
			// false until Stop or Reset sets NONE. Once running, the check returns false.
			if(m_State == STATE.NONE)
			{
				//メインフェイズか
				if (state_info.Phase != StateInfo.PHASE.MAIN){ m_State = STATE.END; return false; }
				
				//自分のターンか
				if (!IsCurrentTurn(state_info, current_player)){ m_State = STATE.END; return false; }
				
				return true;
			}
			
			return false;
		}
		
		//発動
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			//発動開始(最初のみ)
			if(m_State == STATE.NONE)
			{
				// m_MoveEnd is cleared so the aura in END plays again on this run. The local
				// player's activation goes to FADE to choose, and any other goes to
				// CONNECT_WAITING.
				for (int index = 0; index < SELECT_NUM; ++index)
				{
					m_MoveEnd[index] = false;
				}
				
				//発動自分の発動か
				m_State = (StateInfo.IsPlayPlayer())?STATE.FADE:STATE.CONNECT_WAITING;
				return true;
			}
			return false;
		}
		
		//発動中
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool ret = false;
			switch(m_State)
			{

			case STATE.FADE:
				// A fresh log is built on each run. With an empty drop nothing can be chosen, so a
				// log with zero counts and -1 indices is sent at once and the skill jumps to END.
				PlayLogInfo = new PlayLogInfo(StateInfo);
				PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
				if(current_player.DropCard.Count > 0)
				{
					//対象指示
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					
					//対象指示
					Field.Instance.m_SelectCardListFlow.TypeClear();
					// The list offers only drop cards whose character ID matches TARGET_CHARA_ID,
					// and allows 0 or 1 to be chosen.
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
					Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
					Field.Instance.m_SelectCardListFlow.MinNum = 0;
					Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID, SELECT_NUM);
					Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP, null);
					
					m_State = STATE.DECK_SELECT;
				}
				else
				{
					//なにもできない
					PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_CHARACTER_NUM] = 0;
					PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_CHARACTER_INDEX] = -1;
					PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_DROP_NUM] = 0;
					PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_DROP_INDEX] = -1;
					PlayLog.Instance.AddLog(PlayLogInfo);
					
					m_State = STATE.END;
				}
				break;
				

			case STATE.DECK_SELECT:
				// The chess clock runs while the player chooses and stops once the choice is
				// confirmed.
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
				{//素引き対策
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				}
				
				if (Field.Instance.m_SelectCardListFlow.Update())
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();	//チェス時計ストップ
					
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					
					// The Out callback first resets all four slots so an unused one keeps its
					// default, then records the count and the chosen card's PosIndex. If the
					// characters plus the chosen card exceed CHARA_PLACE_MAX, the overflow goes
					// into SELECT_DROP_NUM, e.g. a full area plus one chosen card gives 1.
					Field.Instance.m_SelectCardListFlow.Out(
						()=>{
							//エラー防止
							PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_CHARACTER_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_CHARACTER_INDEX] = -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_DROP_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_DROP_INDEX] = -1;
								
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_CHARACTER_NUM] = m_SelectNum;
								
							//対象は１枚
							for(int index=0; index<m_SelectNum; ++index)
							{
								m_SelectCard[index] = Field.Instance.m_SelectCardListFlow.GetSelectCard(index);
								PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_CHARACTER_INDEX + index] = m_SelectCard[index].Info.PosIndex;
							}
								
							//バトルドロップ処理へ
							if((m_SelectNum + current_player.CharacterCard.Count) > Defines.CHARA_PLACE_MAX)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_DROP_NUM] = (m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX;
							}
								
							m_DropCnt = 0;
							m_State = STATE.BATTLE_DROP_CHECK;
							});
					
					m_State = STATE.DECK_SELECT_OUT;
				}
				break;
				
			case STATE.BATTLE_DROP_CHECK:
				// This is re-checked after each finished discard, so it repeats while the
				// characters plus the chosen cards exceed CHARA_PLACE_MAX, storing the current
				// overflow in m_DropNum. Once they fit, DECK_MOVE follows.
				if((m_SelectNum + current_player.CharacterCard.Count) > Defines.CHARA_PLACE_MAX)
				{
						m_DropNum = (m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX;
						
						//自分であれば選択から、相手であればログから取得
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							// The local player picks the battle card to discard, starting at index
							// 0. A replay passes the m_DropCnt-th logged position instead.
							m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange);
						}
						else
						{
							m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange);
						}
						
						m_State = STATE.BATTLE_DROP;
				}
				else
				{
					//演出開始
					m_State = STATE.DECK_MOVE;
				}
				break;
			case STATE.BATTLE_DROP:
				
				if(m_BattleToDrop.UpdateFlow(Info, current_player))
				{
					//自分であればログへ書き込み
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						// Each discarded position goes to slot SELECT_DROP_INDEX + m_DropCnt
						// before the count advances, so the first discard lands in slot 6.
						PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
					}
					m_DropCnt ++;
					
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;
				
			case STATE.CONNECT_WAITING:	//対戦通信中
				
				//試練は特別でフェイズが動かないのでここに特殊処理
				if(!Setting.Instance.m_IsPvp)
				{
					// Outside PvP, a SKILL log with no chosen card is added for current_player, so
					// the wait below receives a log.
					PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
					log.LogStateInfo.PlayPlayerID = current_player.Info.ID; 
					log.LogType = PlayLogInfo.TYPE.SKILL;
					log.Param[(int)SKILL_PARAM_0133.SELECT_CHARACTER_NUM] = 0;
					log.Param[(int)SKILL_PARAM_0133.SELECT_CHARACTER_INDEX] = -1;
					PlayLog.Instance.AddLog(log);
				}
				
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
				{//素引き対策
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				}
				
				//自分の情報を受け取るまで停止
				PlayLogInfo log2 = PlayLog.Instance.GetLog();
				// The log is polled each Update while the clock runs. A SKILL log supplies the
				// chosen count, the chosen cards' drop positions and the battle positions to
				// discard, then the discard loop starts again from count 0. Any other log type is
				// handed to phase.CommonPlayLogSetting and the wait continues.
				if(log2 != null)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();	//チェス時計ストップ
					if(log2.LogType == PlayLogInfo.TYPE.SKILL)
					{
						//受け取る
						PlayLogInfo = log2;					
						
						m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_CHARACTER_NUM];
						
						for(int index=0; index<m_SelectNum; ++index)
						{
							int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_CHARACTER_INDEX + index];
							// The indices are the PosIndex values the sender wrote, used here as
							// positions in the DropCard list.
							m_SelectCard[index] = current_player.DropCard[select_index].Card;
						}
						
						for(int index=0; index<PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_DROP_NUM]; ++index)
						{
							m_DropIndex[index] = PlayLogInfo.Param[(int)SKILL_PARAM_0133.SELECT_DROP_INDEX + index];
						}
						
						m_DropCnt = 0;
						m_State = STATE.BATTLE_DROP_CHECK;
					}
					else
					{
						//カードアニメ待ちなどをするためここで
						//ログ取得処理
						phase.CommonPlayLogSetting(log2);
					}
				}
				break;
				
			case STATE.DECK_MOVE:
				// The log is written here, after the discard loop, so it includes the battle
				// positions recorded in BATTLE_DROP.
				Field.Instance.m_FieldUI.SetConfirmWindowActive((false));
					
				//自分であればログへ書き込み
				if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
				{
					//ログ書き込み
					PlayLog.Instance.AddLog(PlayLogInfo);
				}
				
				//キャラクターセットへセットする
				for (int index = 0; index < m_SelectNum; index++)
				{
					// Each chosen card gets a PLACE_BATTLE action log and reset skill counters. It
					// also gets a CHARACTER slot after the current ones and a start delay of 0.5
					// seconds per card.
					m_SelectCard[index].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
					
					m_SelectCard[index].Info.SetState(CardInfo.STATE.CONTROL, false);	//操作停止
					m_SelectCard[index].Info.SetState(CardInfo.STATE.MOVE, true);		//移動開始
					m_SelectCard[index].Info.Position = CardInfo.POSITION.CHARACTER;
					m_SelectCard[index].Info.PosIndex = current_player.CharacterCard.Count + index;
					m_SelectCard[index].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
					//スキル起動カウントをリセット
					m_SelectCard[index].Info.SkillReset();
						
					//左から指定枚数動かす
					float delay = index * 0.5f;
					m_SelectCard[index].SetDelay(delay);
					
					current_player.AppendList(current_player.CharacterCard, m_SelectCard[index].Info);	//キャラクターへ移動
				}
				
				//ドロップリストから削除
				current_player.TrimList(current_player.DropCard, CardInfo.POSITION.DROP);

				// TrimList with POSITION.DROP runs on DropCard before the drop counter is
				// refreshed.
				Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
				
				m_State = STATE.END;
				break;
				
			case STATE.END:
				// Plays AURA_BATTLE once per card as its move ends, with m_MoveEnd preventing
				// repeats. Done is reported once no card is moving, or at once when nothing was
				// chosen.
				bool is_move = false;
				for(int index=0; index<m_SelectNum; ++index)
				{
					if (m_SelectCard[index].Info.IsState(CardInfo.STATE.MOVE))
					{
						is_move = true;
					}
					else
					{
						if(!m_MoveEnd[index])
						{
							//終了エフェクト
							EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[index].gameObject, m_SelectCard[index].GetCardEffectRot());
							m_MoveEnd[index] = true;
						}
					}
				}
				
				if(!is_move)
				{
					ret = true;
				}
				break;
			}
			return ret;
		}


		//発動停止
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		//リセット
		public override void Reset()
		{
			Stop();
		}
	}
}
