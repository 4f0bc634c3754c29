/*
 * Main-phase activated skill of a character card: it sends itself to the drop zone, drops one life
 * card, then lets the player pick up to two deck cards for the hand and up to two for the battle
 * field. Update advances through the stages THIS_DROP, LIFE_DROP, DECK_TO_HAND, DECK_TO_BATTLE and
 * EXEC, and each stage starts the next flow only when its own flow reports done. The acting side
 * (IsPlayPlayerLog true) sets up interactive selection and writes its picks into
 * PlayLogInfo.Param. The other side replays those picks from the same slots. The log is added
 * after the battle-field picks, and also earlier when the player has one life card or the deck is
 * empty after the hand picks.
 */
using System;
using Battle;

/// <summary>
/// ■起[自分のメインフェイズ]：
/// このカードをドロップゾーンに置く。ライフ１枚をドロップゾーンに置く。
/// デッキにある指定のカードを２枚まで選び、手札に加える。
/// デッキにある指定のカードを２枚まで選び、バトル場に出す。
/// </summary>
namespace Battle.Skill_0657
{
    public class Activated : SkillBase
    {
        //共通でセットする
        public enum SKILL_PARAM_0657
        {
            SELECT_DECK_H_NUM = 3,                                      //手札に加える選択数
            SELECT_DECK_H_INDEX = 4,                               //手札に加えるindex
            SELECT_DECK_B_NUM = 5,                               //バトル場に出す選択数
            SELECT_DECK_B_INDEX = 6,                               //バトル場に出すindex
        };
        /// <summary>
        /// Upper limit for each deck pick, also used to clamp replayed counts.
        /// </summary>
        private const int SELECT_NUM = 2;

        /// <summary>
        /// One flow object per stage, reused on every activation.
        /// </summary>
        private BattleToDrop m_ThisDrop = new BattleToDrop();
        private LifeToDrop m_LifeToDrop = new LifeToDrop();
        private DeckToHand m_DeckToHand = new DeckToHand();
        private DeckToBattle m_DeckToBattle = new DeckToBattle();


        /// <summary>
        /// Card IDs passed as selection filters: the first for the hand pick, the second for the
        /// battle-field pick.
        /// </summary>
        private const string TARGET_SYSID_1 = "667";
        private const string TARGET_SYSID_2 = "656";
        private enum STATE
        {
            NONE = 0,            //終了
            THIS_DROP,
            LIFE_DROP,
            DECK_TO_HAND,
            DECK_TO_BATTLE,
            EXEC,
        };
        /// <summary>
        /// NONE means idle; any other value makes IsRunning return true.
        /// </summary>
        private STATE m_State;

        private int m_ExecTurn = 0;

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
            //使用したメッセージ＆パーティクルを再生
            EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                this.Card.gameObject,
                this.Card.GetCardEffectRot(),
                0.0f
                );
        }
        //エフェクト再生チェック
        public override bool IsPlayEffect()
        {

            return false;
        }


        //return true:実行中
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE)
            {
                return true;
            }
            return false;
        }


        //return true:実行できる
        //return false:実行しない
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {

            // Conditions are checked only while idle; once started, the skill reports executable
            // until it returns to NONE.
            if (m_State == STATE.NONE)
            {

                //メインフェイズ
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }

                //自分のターン
                if (!IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }
                //キャラカード以外はスキル発動不可
                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return SetReady(false);
                }

                return SetReady(true);
            }

            return true;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                // Every later stage either writes into this log or replays from it.
                this.PlayLogInfo = log;
                SetReady(false);
                // Drop this card using its index in the player's character list.
                m_ThisDrop.StartFlow(false, current_player.CharacterCard.IndexOf(this.Card.Info), this.StateInfo.IsBattleChange, true,false);
                m_State = STATE.THIS_DROP;
                return true;

            }
            // A Start call while already running stops the skill and refuses.
            Stop();
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                case STATE.THIS_DROP:
                    if (m_ThisDrop.UpdateFlow(this.Card.Info, current_player))
                    {
                        // Only the acting player writes and sends the log.
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            //ライフが１枚なら選択無しでログを送る
                            if (current_player.LifeCard.Count == 1)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0657.SELECT_DECK_H_NUM] = 0;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0657.SELECT_DECK_B_NUM] = 0;
                                PlayLog.Instance.AddLog(this.PlayLogInfo);

                            }

                        }
                        // Exactly one life card is dropped next, on both sides.
                        m_LifeToDrop.StartFlow(1);
                        m_State = STATE.LIFE_DROP;
                    }
                    break;
                case STATE.LIFE_DROP:
                    if (m_LifeToDrop.UpdateFlow(phase, current_player, target_player ))
                    {
                        // When is_send is true this side picks interactively; when false, the
                        // picks come from the received log.
                        bool is_send = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                        m_DeckToHand.TypeClear();
                        m_DeckToHand.m_IsShuffle = false;
                        if (is_send)
                        {

                        // Free choice of 0 to 2 cards, limited to cards matching TARGET_SYSID_1.
                        m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                        m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                        m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
                        m_DeckToHand.SelectCardListFlow.MinNum = 0;
                        m_DeckToHand.SelectCardListFlow.AddTargetID(TARGET_SYSID_1);

                        }
                        else
                        {
                            // Clamp the replayed count into 0..SELECT_NUM: for example, 5 becomes
                            // 2 and -1 becomes 0, so the loop reads at most two index slots.
                            int num = Math.Max(0, Math.Min(SELECT_NUM, this.PlayLogInfo.Param[(int)SKILL_PARAM_0657.SELECT_DECK_H_NUM]));
                            m_DeckToHand.m_SelectNum = num;
                            
                            for (int i = 0; i < num; i++)
                            {
                                int select_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0657.SELECT_DECK_H_INDEX + i];
                                m_DeckToHand.AddSelectIndex(select_index);

                            }

                        }
                       
                            // Both branches start the same flow and differ only in how the
                            // selection was prepared.
                            m_DeckToHand.StartFlow(is_send, current_player, target_player);
                            m_State = STATE.DECK_TO_HAND;

                    }
                    break;
                case STATE.DECK_TO_HAND:
                    if (m_DeckToHand.UpdateFlow(phase,this.StateInfo, Info))
                    {
                        bool is_send = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                        if (is_send)
                        {
                            // Record the actual hand picks so the other side can replay them.
                            int num = m_DeckToHand.m_SelectNum;
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0657.SELECT_DECK_H_NUM] = num;
                            for (int i = 0; i < num; i++)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0657.SELECT_DECK_H_INDEX + i] 
                                    = m_DeckToHand.m_SelectIndex[i];
                            }
                            //デッキに何も無かったらここで終了
                            if (current_player.Deck.GetRestNum(false) <= 0)
                            {
                                
                                // Send the log now and skip the battle-field stage; this break
                                // leaves the switch case, not just the if.
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                                m_State = STATE.EXEC;
                                break;
                            }
                        }

                        m_DeckToBattle.TypeClear();
                        if (is_send) {

                        // Same setup as the hand stage, but filtered by TARGET_SYSID_2.
                        m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                        m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                        m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
                        m_DeckToBattle.SelectCardListFlow.MinNum = 0;
                        m_DeckToBattle.SelectCardListFlow.AddTargetID(TARGET_SYSID_2);
                        }
                        else
                        {
                            // Same clamp as the hand replay, so at most two battle-field indexes
                            // are read.
                            int num = Math.Max(0, Math.Min(SELECT_NUM, this.PlayLogInfo.Param[(int)SKILL_PARAM_0657.SELECT_DECK_B_NUM]));
                            m_DeckToBattle.m_SelectNum = num;
                            for (int i = 0; i < num; i++)
                            {

                                int select_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0657.SELECT_DECK_B_INDEX + i];
                                m_DeckToBattle.AddSelectIndex(select_index);
                            }
                        }
                        m_DeckToBattle.StartFlow(is_send, current_player, target_player);
                        m_State = STATE.DECK_TO_BATTLE;

                    }
                    break;
                case STATE.DECK_TO_BATTLE:
                    if (m_DeckToBattle.UpdateFlow(phase, this.StateInfo, Info))
                    {
                        bool is_send = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                        if (is_send)
                        {
                            // Write the battle-field picks and send the complete log.
                            int num = m_DeckToBattle.m_SelectNum;
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0657.SELECT_DECK_B_NUM] = num;
                            for (int i = 0; i < num; i++)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0657.SELECT_DECK_B_INDEX + i]
                                    = m_DeckToBattle.m_SelectIndex[i];
                            }

                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                        }

                        // EXEC needs one more Update to return to NONE and report completion.
                        m_State = STATE.EXEC;
                    }
                    break;
                case STATE.EXEC:
                    // Going back to NONE before returning true lets IsExecute check the conditions
                    // again on the next activation.
                    m_State = STATE.NONE;
                    ret = true;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Stop and Reset both return the skill to the idle state at whatever stage it was in.
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }
        public override void Reset()
        {
            Stop();
        }
    }

}
