/*
 * Runs card selection and then the energy-pay move into battle as one flow. StartFlow stores the
 * player, the confirm texts and the confirm flag, then calls the inherited start. UpdateFlow first
 * drives the inherited selection, then hands the chosen cards to an AddEnergyPayToBattle instance
 * and can ask for confirmation. After that it forwards each update to that instance until it
 * reports the end. The drop count and drop indices are read from and written to that same
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class SelectCardEnergyPayToBattle : DefaultSelectCardListFlow
    {
        protected AddEnergyPayToBattle m_AddEnergyPayToBattle = new AddEnergyPayToBattle();

        public SelectCardEnergyPayToBattle(CardInfo.POSITION target_pos) : 
            base(target_pos)
        {
            // ダメージ処理で使用する為"BATTLE"から"CHARACTER"に設定。
            m_ToPostion = CardInfo.POSITION.CHARACTER;
        }

        public void TypeClear()
        {
            m_AddEnergyPayToBattle.Clear();
            BaseTypeClear();
        }

        public void StartFlow(bool is_play, Player player, Player target_player, bool is_confirm)
        {
            m_CountStartPlayer = player.HeroCard.PlayerType;
            m_ConfirmText = StringTable.Instance.GetText("Battle_Confirm_Select_Target");
            m_ConfirmSkillText = StringTable.Instance.GetText("Battle_Confirm_Energy_Pay");
            m_IsConfirm = is_confirm;
            BaseStartFlow(is_play, player, target_player);
        }

        public bool UpdateFlow(PhaseBase phase, StateInfo state_info, CardInfo info, PlayLogInfo log)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.SELECT_UPDATE:
                    // SelectListFlow returns true once selection is done. The add flow starts
                    // right away, before any confirmation is asked.
                    if ( SelectListFlow(phase, state_info, info, false) )
                    {
                        // 残キャラクター設定待ち
                        m_AddEnergyPayToBattle.StartFlow(info, m_IsPlay, m_SelectNum, m_SelectCard.ToArray(), m_TargetPosition, log);
                        // The shuffle flag is carried over so that a deck move can shuffle
                        // afterwards.
                        m_AddEnergyPayToBattle.m_IsShuffle = m_IsShuffle;
                        // Confirmation is asked only for played moves with is_confirm set.
                        if (m_IsPlay && m_IsConfirm)
                        {
                            m_State = STATE.CONFIRM_FLOW;
                        }
                        else
                        {
                            m_State = STATE.ADD_LIST_UPDATE;
                        }
                    }
                    break;

                case STATE.CONFIRM_FLOW:
                    if (ConfirmFlow())
                    {
                        // Declining ends the flow without running the energy-pay move.
                        if (m_IsSelectConfirm)
                        {
                            m_State = STATE.ADD_LIST_UPDATE;
                        }
                        else
                        {
                            is_end = true;
                        }
                    }
                    break;

                case STATE.ADD_LIST_UPDATE:
                    // キャラに着地待ち
                    if (m_AddEnergyPayToBattle.UpdateFlow(phase, state_info, info, m_CurrentPlayer, m_TargetPlayer))
                    {
                        is_end = true;
                    }
                    break;
            }
            return is_end;
        }

        /// <summary>
        /// Read from the add flow instance on every access.
        /// </summary>
        public int m_DropNum
        {
            get
            {
                return m_AddEnergyPayToBattle.GetDropNum();
            }
        }

        public List<int> m_DropIndex
        {
            get
            {
                return m_AddEnergyPayToBattle.GetDropIndex();
            }
        }

        public void AddDropIndex(int drop_index)
        {
            m_AddEnergyPayToBattle.AddDropIndex(drop_index);
        }

    }
}
