/*
 * Runs a main-phase activated skill as a per-frame state machine: one hand card is discarded,
 * exactly three energy cards go to the drop area, then up to one card matching a feature ID may be
 * taken from the deck and placed in the character area, and finally the deck is shuffled. If the
 * character area would overflow, the BattleToDrop flow runs once per excess card first. IsExecute
 * checks eligibility, Start enters FADE, and the caller keeps calling Update until it returns
 * true. When PlayLog.IsPlayPlayerLog is true, the player chooses through the UI and each choice is
 * written into PlayLogInfo.Param; otherwise the same choices are read back from Param and applied
 * without UI.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0115
{
    public class Activated : SkillBase
    {
        //----------------------------------------------
        // 定数定義
        //----------------------------------------------
        private const int SELECT_NUM			= 1;
        private const int HEAD_DRAW_NUM			= 3;
		private const string TARGET_NAME		= "ドドリア";

        //----------------------------------------------
        // 列挙型
        //----------------------------------------------
        public enum SKILL_PARAM_0115
        {
            /// <summary>
            /// Values are slots in PlayLogInfo.Param, so a choice made live can be replayed from
            /// the log. The energy indices are consecutive, so the i-th chosen energy card is
            /// stored at SELECT_ENERGY_INDEX_1 + i. Deck and drop choices likewise use
            /// SELECT_DECK_INDEX + i and SELECT_DROP_INDEX + i.
            /// </summary>
            SELECT_HAND_INDEX = 3,
            SELECT_DECK_NUM,
            SELECT_DECK_INDEX,
            SELECT_ENERGY_NUM,
            SELECT_ENERGY_INDEX_1,
            SELECT_ENERGY_INDEX_2,
            SELECT_ENERGY_INDEX_3,
            SELECT_DROP_NUM,
            SELECT_DROP_INDEX,
        }

		/// <summary>
		/// NONE means idle, and IsRunning reports true in every other state. DECK_SELECT_OUT has no
		/// case in Update, so Update does nothing and returns false while in it until the list's
		/// Out callback changes the state.
		/// </summary>
		private enum STATE
		{
			NONE = 0,
			FADE,
			HAND_DROP,
            ENERGY_SELECT,
            ENERGY_DROP,
            ENERGY_SELECT_CONNECT,
            ENERGY_DROP_CONNECT,
            DECK_SELECT,
            DECK_SELECT_OUT,
			BATTLE_DROP_CHECK,
			BATTLE_DROP,
			DECK_MOVE,
            CONNECT_MOVE,
			EXEC,
		}

		//----------------------------------------------
		// 変数定義
		//----------------------------------------------
		private STATE					m_State;
		/// <summary>
		/// Turn in which IsExecute last found the skill usable. While the skill is running,
		/// IsExecute refuses readiness for that same turn.
		/// </summary>
		private int						m_ExecTurn;
		private StateInfo				m_StateInfo;
        private int                     m_SelectNum;
        /// <summary>
        /// Both arrays have SELECT_NUM entries, matching the MaxNum of the deck selection.
        /// m_MoveEnd marks which placed cards have already played their landing effect in EXEC.
        /// </summary>
        private Card[]                  m_SelectCard = new Card[SELECT_NUM];
        private bool[]                  m_MoveEnd = new bool[SELECT_NUM];
        /// <summary>
        /// m_SelectCardEnergy ends up holding the last energy card handled in the loops below, and
        /// ENERGY_DROP_CONNECT waits on that card's MOVE state.
        /// </summary>
        protected int                   m_SelectNumEnergy;
        protected Card                  m_SelectCardEnergy;
        private int                     m_DropNum;
		/// <summary>
		/// Counts drops done in the current BATTLE_DROP loop and indexes both m_DropIndex and the
		/// SELECT_DROP_INDEX slots.
		/// </summary>
		private int						m_DropCnt;
		private int[]					m_DropIndex = new int[SELECT_NUM];
		private BattleToDrop			m_BattleToDrop = new BattleToDrop();
		private HandToDrop				m_HandToDrop = new HandToDrop();

		/// <summary>
		/// 能力を生成
		/// </summary>
		public static SkillBase Create()
		{
			return new Activated();
		}

		/// <summary>
		/// 能力の種類取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

        /// <summary>
        /// 能力エフェクトを再生する
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
        }

        /// <summary>
        /// エフェクトが再生中かを取得する
        /// </summary>
        public override bool IsPlayEffect()
        {
            return false;
        }

		/// <summary>
		/// 能力が実行中か
		/// </summary>
		public override bool IsRunning(Player current_player, Player target_player)
		{
			if(m_State != STATE.NONE)		return true;
			return false;
		}

		/// <summary>
		/// 能力が実行可能か
		/// </summary>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE)
			{
				if(!IsEnableSkill(current_player, target_player))	return SetReady(false);
				if(state_info.Phase != StateInfo.PHASE.MAIN)		return SetReady(false);
				if(!IsCurrentTurn(state_info, current_player))		return SetReady(false);
				if(Info.Position != CardInfo.POSITION.HERO)			return SetReady(false);
                // Three energy cards are required because the energy selection later demands
                // exactly three (NeedNum = 3). At least one hand card is needed for the hand
                // discard step.
                if (current_player.EnergyCard.Count < 3)            return SetReady(false);
                if (current_player.HandCard.Count <= 0)				return SetReady(false);

				// Recorded only when every condition above passes.
				m_ExecTurn = state_info.Turn;
				m_StateInfo = state_info;

				return SetReady(true);
            }
			else
			{
				// While the skill is already running, readiness is refused in the turn it was
				// found usable. In any later turn, true is returned without calling SetReady.
				if(m_ExecTurn == state_info.Turn)			return SetReady(false);
				return true;
			}
		}

		/// <summary>
		/// 能力を開始する
		/// </summary>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Clearing m_MoveEnd lets EXEC play each landing effect once per activation. Calling
			// Start while already running stops the skill instead and reports failure.
			if(m_State == STATE.NONE)
			{
                for(int i = 0; i < SELECT_NUM; i++)
                {
                    m_MoveEnd[i] = false;
                }

				PlayLogInfo = log;
				m_State = STATE.FADE;
				SetReady(false);
				return true;
			}
			else
			{
				Stop();
				return false;
			}
        }

		/// <summary>
		/// 更新処理
		/// </summary>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
            const float FADE_TIME = 0.4f;

			// Update returns true only from EXEC, once every placed card has finished moving. All
			// other states return false, so the caller keeps calling.
			bool is_result = false;

			switch(m_State)
			{
			case STATE.FADE:
                Field.Instance.m_FieldUI.FadeIn(FADE_TIME);

			    // In replay, the logged hand index is handed to the hand-discard flow before it
			    // starts, so it discards the same card without asking.
			    bool is_place_player_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
			    if(!is_place_player_log)		m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_HAND_INDEX];

				m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
				m_HandToDrop.StartFlow(is_place_player_log);
				m_State = STATE.HAND_DROP;
				break;

			case STATE.HAND_DROP:
				if(m_HandToDrop.UpdateFlow(Info, current_player))
				{
                    Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
                    
					// On the live path, the discarded hand index is stored. The energy list then
					// opens in NUM_NEED mode, so exactly three energy cards must be picked.
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
                        PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                        
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);
                        
                        Field.Instance.m_SelectCardListFlow.TypeClear();
                        Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                        Field.Instance.m_SelectCardListFlow.NeedNum = 3;
                        Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY);
                        
                        //ハンドロックを解除
                        Field.Instance.m_HandScrollList.End();

                        m_State = STATE.ENERGY_SELECT;
					}
					else
					{
						// Replay skips the energy UI and applies the logged energy choices
						// directly.
						m_State = STATE.ENERGY_SELECT_CONNECT;
					}
				}
				break;

            case STATE.ENERGY_SELECT:
                if (Field.Instance.m_SelectCardListFlow.Update())
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                    // The state changes only inside the OutDrop callback, after the chosen count
                    // and each card's list index have been written to the log.
                    Field.Instance.m_SelectCardListFlow.OutDrop(
                        ()=>
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                m_SelectNumEnergy = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_ENERGY_NUM] = m_SelectNumEnergy;
                                for (int i = 0; i < m_SelectNumEnergy; i++)
                                {
                                    m_SelectCardEnergy = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_ENERGY_INDEX_1 + i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
                                }
                            }

                            m_State = STATE.ENERGY_DROP;
                        }
                    );
				}
				break;

            case STATE.ENERGY_SELECT_CONNECT:
                {
                    // Each logged energy index is looked up in the current EnergyCard list. The
                    // card is then marked for DROP, with its PosIndex appended after the existing
                    // drop cards. For example, with 4 drop cards the three chosen cards get
                    // PosIndex 4, 5 and 6.
                    m_SelectNumEnergy = PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_ENERGY_NUM];
                    for (int i = 0; i < m_SelectNumEnergy; i++)
                    {
                        int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_ENERGY_INDEX_1 + i];

                        m_SelectCardEnergy = current_player.EnergyCard[select_index].Card;
                        m_SelectCardEnergy.Info.Position = CardInfo.POSITION.DROP;
                        m_SelectCardEnergy.Info.PosIndex = current_player.DropCard.Count + i;
                        m_SelectCardEnergy.Info.SetState(CardInfo.STATE.CONTROL, false);
                        m_SelectCardEnergy.Info.SetState(CardInfo.STATE.HIDE, false);
                        m_SelectCardEnergy.Info.SetState(CardInfo.STATE.MOVE, true);
                    }
                }
                m_State = STATE.ENERGY_DROP_CONNECT;
                break;

            case STATE.ENERGY_DROP_CONNECT:
                // Waits, one Update at a time, until the tracked energy card finishes moving.
                if (m_SelectCardEnergy.Info.IsState(CardInfo.STATE.MOVE))    break;
                m_State = STATE.ENERGY_DROP;
                break;

            case STATE.ENERGY_DROP:
                // エネルギー置き場からドロップへ移動
                {
                    // The lists are rebuilt only after every chosen card has been handled. The
                    // energy and drop counters are then refreshed from the new counts.
                    current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP);
                    current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);
                    
                    // エネルギー表示更新
                    Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);
                    Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
                    
                    if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                    {
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);

                        Field.Instance.m_SelectCardListFlow.TypeClear();
                        // The deck list allows between 0 and SELECT_NUM picks, so the player may
                        // take nothing. TARGET_FEATURE with the added feature ID limits which
                        // cards are eligible. HEAD_DRAW uses HeadDrawNum = HEAD_DRAW_NUM (3).
                        Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                        Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
                        Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
                        Field.Instance.m_SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
                        Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                        Field.Instance.m_SelectCardListFlow.MinNum = 0;
                        Field.Instance.m_SelectCardListFlow.AddTargetFeatureID("サイヤ人");
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                        Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);

                        m_State = STATE.DECK_SELECT;
                    }
                    else
                    {
                        // Replay goes straight to CONNECT_MOVE, which reads the deck and drop
                        // choices from the log.
                        m_State = STATE.CONNECT_MOVE;
                    }
                }
                break;

            case STATE.DECK_SELECT:
                // The chess clock runs only while the player is choosing from the deck and is
                // stopped once the selection completes.
                if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop())	SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				if(Field.Instance.m_SelectCardListFlow.Update())
				{
                    SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                    Field.Instance.m_SelectCardListFlow.Out(
                        ()=>
                        {
                            // Defaults are written first, so a log with no deck pick still holds
                            // zero counts and -1 indices.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DECK_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DECK_INDEX] = -1;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DROP_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DROP_INDEX] = -1;

                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                            PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DECK_NUM] = m_SelectNum;
                            for(int i = 0; i < m_SelectNum; i++)
                            {
                                m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                            }

                            // The drop count written to the log is the excess over
                            // CHARA_PLACE_MAX. For example, one card picked while the character
                            // area already holds the maximum gives 1 + max - max = 1 drop.
                            if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
                            }

                            m_DropCnt = 0;
                            m_State = STATE.BATTLE_DROP_CHECK;
                        }
                    );
					
					m_State = STATE.DECK_SELECT_OUT;
				}
				break;

            case STATE.CONNECT_MOVE:
				m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DECK_NUM];

                // Logged deck indices are used as positions in the list returned by Deck.GetCard
                // for the DECK position.
                List<CardInfo> list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                for (int i = 0; i < m_SelectNum; i++)
                {
                    int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DECK_INDEX + i];
					m_SelectCard[i] = list[select_index].Card;
                }

                // Drop indices are copied so BATTLE_DROP_CHECK can feed them to the drop flow, one
                // per pass.
                int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DROP_NUM];
				for(int i = 0; i < drop_num; i++)
				{
					m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DROP_INDEX + i];
				}

				m_DropCnt = 0;
				m_State = STATE.BATTLE_DROP_CHECK;
                break;

            case STATE.BATTLE_DROP_CHECK:
                // BATTLE_DROP_CHECK and BATTLE_DROP form a loop. Each pass compares the picked
                // count plus the current character count with CHARA_PLACE_MAX and, if over, starts
                // one drop flow. Live play lets the player choose; replay passes
                // m_DropIndex[m_DropCnt]. Once the limit is no longer exceeded, the loop moves on
                // to DECK_MOVE.
                if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
                {
                    m_DropNum =m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;

				    if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))		m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false);
                    else													m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false);
				    m_State = STATE.BATTLE_DROP;
                }
                else
                {
                    m_State = STATE.DECK_MOVE;
                }
				break;

			case STATE.BATTLE_DROP:
				if(m_BattleToDrop.UpdateFlow(Info, current_player))
				{
					// Live drops record each chosen index at SELECT_DROP_INDEX + m_DropCnt before
					// the count advances.
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))		PlayLogInfo.Param[(int)SKILL_PARAM_0115.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;

					m_DropCnt ++;
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;

            case STATE.DECK_MOVE:
				Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                // The log entry is added here, once, after all choices for this activation have
                // been written into Param.
                if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))	PlayLog.Instance.AddLog(PlayLogInfo);
                for (int i = 0; i < m_SelectNum; i++)
                {
                    m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);

                    m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                    m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                    m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                    // Picked cards are appended after the existing character cards, and PosNum is
                    // the new total. For example, with 2 character cards and one pick, the card
                    // gets PosIndex 2 and PosNum 3. Each further card would start moving 0.5 s
                    // later than the one before it.
                    m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
                    m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;

                    float f_delay = i * 0.5f;
                    m_SelectCard[i].SetDelay(f_delay);
                    
                    current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
				}
                // Deck-out is checked only when a card actually left the deck.
                if (m_SelectNum > 0)
                {
                    phase.CheckDeckOut(current_player, target_player);
                }

                // After shuffling, every deck card is renumbered 0..Count-1, given the new count
                // as PosNum, and flagged MOVE with CONTROL off. The deck counter is then refreshed
                // from GetRestNum(true).
                current_player.Deck.Shuffle();
                List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                for (int i = 0; i < deck.Count; i++)
                {
                    deck[i].PosIndex = i;
                    deck[i].PosNum = deck.Count;
                    deck[i].SetState(CardInfo.STATE.MOVE, true);
                    deck[i].SetState(CardInfo.STATE.CONTROL, false);
                }

                Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
				m_State = STATE.EXEC;
                break;

			case STATE.EXEC:
				// EXEC finishes only when no picked card is still moving. As each card stops, its
				// aura effect and sound play once, guarded by m_MoveEnd. With no pick the loop is
				// empty, and Update returns true at once.
				bool is_move = false;

                for (int i = 0; i < m_SelectNum; i++)
                {
                    if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                    {
                        is_move = true;
                    }
                    else
                    {
                        if (!m_MoveEnd[i])
                        {
                            EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot());
                            DSM.Play("SE", "18_cardset");
                            m_MoveEnd[i] = true;
                        }
                    }
                }

                if (!is_move)
                {
                    is_result = true;
                }

				break;
			}

			return is_result;
        }

		/// <summary>
		/// 能力を止める
		/// </summary>
		public override void Stop()
		{
			// Returning to NONE makes IsRunning false and lets IsExecute check for a new
			// activation. Reset does the same.
			m_State = STATE.NONE;
		}

		/// <summary>
		/// リセットする
		/// </summary>
		public override void Reset()
		{
			Stop();
		}
	}
}
