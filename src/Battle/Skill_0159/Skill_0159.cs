/*
 * Holds two card skills. Eternity lowers this card's cost by COST_DOWN_PARAM while the card is in
 * the hand and one of the current player's character cards matches the listed chara string under
 * CardTable.IsContainChar; IsExecute calls Stop to restore the cost once either condition fails.
 * Activated is a main-phase skill of a card in the CHARACTER position. It moves SELECT_NUM drop
 * cards through a DropToDeck flow, then applies a field power-up of POWER_UP_PARAM for the current
 * player and stays in EXEC. Only Stop removes that power-up, and a Start call made after NONE runs
 * Stop.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0159
{
    //魔導師バビディ
    public class Eternity : SkillBase
    {

        /// <summary>
        /// Subtracted in Start and added back in Stop, so a cost of 5 reads 3 while the skill is
        /// running.
        /// </summary>
        private const int COST_DOWN_PARAM = 2;

        //=======================================================
        //プライベート変数

        //----------------------------
        //状態
        private bool m_IsExecute;
        /// <summary>
        /// Cleared on every IsExecute call and set only in Start, so it stays true only until the
        /// next IsExecute.
        /// </summary>
        private bool m_IsEffect;


        //=======================================================
        //メソッド
        public Eternity()
            : base()
        {

        }

        //-----------------------------------------------------------------------
        // 生成
        //-----------------------------------------------------------------------
        public static SkillBase Create()
        {
            return new Eternity();
        }

        //-----------------------------------------------------------------------
        //種類
        //-----------------------------------------------------------------------
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ETERNITY;
        }

        //-----------------------------------------------------------------------
        // 再生判定
        //-----------------------------------------------------------------------
        public override bool IsPlayEffect()
        {
            return m_IsEffect;
        }


        //-----------------------------------------------------------------------
        // スキルエフェクト再生
        //-----------------------------------------------------------------------
        public override void PlaySkillEffect()
        {


            if (m_IsEffect)
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0, 0, 0));
            }
        }

        /// <summary>
        /// Running means the cost cut is in place.
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            return m_IsExecute;
        }


        //-----------------------------------------------------------------------
        // 実行可能状態か返す
        //-----------------------------------------------------------------------
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {

            // Cleared on every call, so IsPlayEffect and PlaySkillEffect see true only in the
            // window between Start and the next IsExecute.
            m_IsEffect = false;

            //状態によって返り値が違う
            //通常
            if (!m_IsExecute)
            {
                //手札でなければ
                if (Info.Position != CardInfo.POSITION.HAND)
                {
                    return false;
                }

                //バビディがフィールドに存在しなければ
                if (!IsExistBABIDI(current_player))
                {
                    return false;
                }

                // Returns true only while the cut is not applied; once it is applied, every path
                // below returns false.
                return true;
            }
            //以降m_IsExecute「発動中」

            //手札から移動した場合
            if (Info.Position != CardInfo.POSITION.HAND)
            {
                // Leaving the hand restores the cost through Stop before false is returned.
                Stop();
                return false;
            }

            //バビディがフィールドに存在しなければ
            if (!IsExistBABIDI(current_player))
            {
                // Losing the matching character card also restores the cost through Stop.
                Stop();
                return false;
            }

            // Both conditions still hold, so the cut stays and there is nothing new to execute.
            return false;
        }

        //-----------------------------------------------------------------------
        // 実行開始
        //-----------------------------------------------------------------------
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {

            if (!m_IsExecute)
            {

                // The effect is flagged only when the state's playing player is the current
                // player.
                m_IsEffect = (StateInfo.PlayPlayerID == current_player.Info.ID);

                // The cost is lowered directly on Info and flagged through IsUpdateParam; Start
                // returns false whether or not it applied the cut.
                Info.Cost -= COST_DOWN_PARAM;
                Info.IsUpdateParam = true;
                m_IsExecute = true;
            }

            return false;
        }

        //-----------------------------------------------------------------------
        // 中断
        //-----------------------------------------------------------------------
        public override void Stop()
        {

            // Adds the value back without checking m_IsExecute, so each Stop has to follow exactly
            // one applied Start to leave the cost unchanged overall.
            Info.Cost += COST_DOWN_PARAM;
            Info.IsUpdateParam = true;
            m_IsExecute = false;
        }


        /// <summary>
        /// Scans the player's character cards and returns at the first match; an empty list gives
        /// false.
        /// </summary>
        private bool IsExistBABIDI(Player player)
        {
            for (int i = 0; i < player.CharacterCard.Count; ++i)
            {
                if (CardTable.IsContainChar(player.CharacterCard[i].CharaID, "魔導師バビディ"))
                {
                    return true;
                }
            }

            return false;
        }
    }

    //超覚醒
    public class Activated : SkillBase
    {

        //=======================================================
        public enum SKILL_PARAM_0159
        {
            /// <summary>
            /// Slot 3 holds the count and the indexes start at slot 4; with SELECT_NUM of 1, only
            /// Param[4] is used.
            /// </summary>
            SELECT_DROP_NUM = 3, //選択したドロップの枚数
            SELECT_DROP_INDEX = 4,
        };

        public enum STATE
        {
            NONE,
            FADE,
            DROP_TO_DECK,
            POWER_UP,

            EXEC,
        };

        //=======================================================
        //定数
        //-------------------------------------------------------
        public const int SELECT_NUM = 1;
        /// <summary>
        /// Applied when the selection finishes and subtracted by the same amount in Stop.
        /// </summary>
        public const int POWER_UP_PARAM = 5000;

        //=======================================================
        //プライベート変数

        //----------------------------
        //状態
        private STATE m_State;
        /// <summary>
        /// Captured on each Start so Stop can remove the power-up from that player without taking a
        /// parameter.
        /// </summary>
        private Player m_CurrentPlayer;


        //----------------------------
        //クラス
        private DropToDeck m_DropToDeck = new DropToDeck();



        //=======================================================
        //メソッド
        public Activated()
            : base()
        {

        }

        //-----------------------------------------------------------------------
        // 生成
        //-----------------------------------------------------------------------
        public static SkillBase Create()
        {
            return new Activated();
        }

        //-----------------------------------------------------------------------
        //種類
        //-----------------------------------------------------------------------
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        //-----------------------------------------------------------------------
        //スキル発動時の演出実行
        //-----------------------------------------------------------------------
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }


        //-----------------------------------------------------------------------
        // 再生判定
        //-----------------------------------------------------------------------
        public override bool IsPlayEffect()
        {
            // True only between Start and the first Update, which moves FADE on to DROP_TO_DECK.
            return m_State == STATE.FADE;
        }




        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Every state past NONE counts as running, including EXEC after the power-up, which
            // stays applied until Stop.
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        //-----------------------------------------------------------------------
        // 実行可能状態か返す
        //-----------------------------------------------------------------------
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {

            if (m_State == STATE.NONE)
            {
                // Readiness requires the main phase, this player's turn, the card in the CHARACTER
                // position and at least SELECT_NUM (1) drop cards; each failure clears the ready
                // flag through SetReady(false).
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }

                if (!IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }

                if (Card.Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return SetReady(false);
                }

                if (current_player.DropCard.Count < SELECT_NUM)
                {
                    return SetReady(false);
                }

                return SetReady(true);
            }

            // Once started, the method returns false and clears the ready flag while the turn
            // continues and IsEffectExitPos does not hold; at the end of the turn, or once that
            // holds, it returns true.
            if (!IsEndTurn(state_info) && !IsEffectExitPos(Info))
            {
                return SetReady(false);
            }

            return true;
        }

        //-----------------------------------------------------------------------
        // 実行開始
        //-----------------------------------------------------------------------
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            if (m_State == STATE.NONE)
            {
                // The log passed in becomes the log that Update writes the selection into or reads
                // it from.
                PlayLogInfo = log;

                SetReady(false);
                m_State = STATE.FADE;
                return true;
            }

            // Reached when Start is called after NONE. Stop removes the power-up only if the skill
            // has reached EXEC; otherwise it leaves the state as it is.
            Stop();

            return false;
        }

        //-----------------------------------------------------------------------
        // 更新
        //-----------------------------------------------------------------------
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {

            bool is_end = false;

            switch (m_State)
            {



                case STATE.FADE:
                    {

                        //初期化
                        m_DropToDeck.TypeClear();


                        //プレイヤーのカードを選ぶ
                        bool is_second = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        // IsPlayPlayerLog decides the role: that side must pick exactly SELECT_NUM
                        // drop cards, while the other side replays the count and indexes stored in
                        // the log, reading Param[4] for a count of 1.
                        if (is_second)
                        {
                            m_DropToDeck.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                            m_DropToDeck.SelectCardListFlow.NeedNum = SELECT_NUM;
                        }
                        else
                        {
                            int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0159.SELECT_DROP_NUM];
                            m_DropToDeck.m_SelectNum = select_num;
                            for (int i = 0; i < select_num; i++)
                            {
                                m_DropToDeck.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0159.SELECT_DROP_INDEX + i]);
                            }
                        }

                        m_DropToDeck.StartFlow(is_second, current_player, target_player,string.Empty);

                        m_State = STATE.DROP_TO_DECK;
                    }
                    break;

                case STATE.DROP_TO_DECK:
                    {


                        if (m_DropToDeck.UpdateFlow(phase, StateInfo, Info,false))
                        {
                            // The selection is written back only after the flow reports done, and
                            // only by the side whose log IsPlayPlayerLog accepts.
                            bool is_second = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                            //ドロップ処理の処理
                            if (is_second)
                            {

                                int select_num = m_DropToDeck.m_SelectNum;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0159.SELECT_DROP_NUM] = select_num;
                                for (int i = 0; i < select_num; i++)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0159.SELECT_DROP_INDEX + i] = m_DropToDeck.m_SelectIndex[i];
                                }

                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            m_State = STATE.POWER_UP;
                        }


                    }
                    break;

                case STATE.POWER_UP:
                    {
                        // The power-up is applied once; EXEC then makes each later Update return
                        // true without applying it again.
                        CommonFieldPowerUp(current_player, POWER_UP_PARAM, null);

                        m_State = STATE.EXEC;

                    }
                    break;

                case STATE.EXEC:
                    {
                        is_end = true;
                    }
                    break;
            }

            return is_end;
        }

        //-----------------------------------------------------------------------
        // 中断
        //-----------------------------------------------------------------------
        public override void Stop()
        {

            // Only EXEC has a power-up to remove. In FADE or DROP_TO_DECK, Stop changes nothing,
            // so an interrupted selection leaves the state where it was.
            if (m_State == STATE.EXEC)
            {
                CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, null);

                m_State = STATE.NONE;
            }

        }

        //-----------------------------------------------------------------------
        // リセット
        //-----------------------------------------------------------------------
        public override void Reset()
        {
            // Reset behaves like Stop, so it returns the skill to NONE only from EXEC.
            Stop();
        }






    }
}
