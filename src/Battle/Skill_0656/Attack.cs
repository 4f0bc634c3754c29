/*
 * Attack skill that first runs the inherited power-up draw sequence, then returns this card from
 * the battle field to the hand and sets its cost to 2, restoring the cost later. Start is called
 * twice: the first call prepares the base draw queue and leaves the WAIT state to the base Update,
 * and the second starts the BattleToHand flow. Update moves from BATTLE_TO_HAND to END when that
 * flow finishes and changes the cost in END. IsExecute undoes the cost change through CostReset
 * once the turn ends or the card is no longer in the hand.
 */
using System;
using System.Collections.Generic;
using Battle;

/// <summary>
/// パワー≪５０００≫アップ。
/// バトル場から手札に戻し、コストを２にする。
/// ターン終了時か手札から離れたとき、コストを元に戻す。
/// </summary>
namespace Battle.Skill_0656
{
    //必殺カード効果
    public class Attack : DefaultAttack
    {
        //共通でセットする
        private enum SKILL_PARAM_0648
        {
            SELECT_PLAYER = 3,                                      //選択したプレイヤー
            SELECT_CHARACTER_NUM = 4,                               //選択したキャラの数
            SELECT_CHARACTER_INDEX = 5,                             //選択したキャラのリストindex
        };
        //選択プレイヤー
        private enum SELECT_PLAYER
        {
            CURRENT,        //プレイヤー側
            TARGET,         //敵側
        };

        /// <summary>
        /// Power amount handed to the base attack setup in Create.
        /// </summary>
        private const int POWER_UP_PARAM = 5000;

        /// <summary>
        /// Cost the card is set to after it returns to the hand; the difference from its old cost
        /// is kept in m_AdjustCost.
        /// </summary>
        private const int ADJUSTED_COST = 2;

        private enum STATE
        {
            WAIT = 0,                 //終了
            CONNECT_WAITING,                 //通信待ち
            IN,
            BATTLE_TO_HAND,
            EXEC,
            END,

        };
        /// <summary>
        /// Drives Update: WAIT defers to the base class, BATTLE_TO_HAND polls the return flow, and
        /// END applies the cost change.
        /// </summary>
        private STATE m_State;
        private enum AREA_TYPE
        {
            NONE,
            PLAYER,
            ENEMY,
        };
        /// <summary>
        /// Signed amount subtracted from Cost in END and added back by CostReset; zero means no
        /// change is pending.
        /// </summary>
        private int m_AdjustCost;

        /// <summary>
        /// Flow that moves this card from the character area to the hand; Start sets its first
        /// select index.
        /// </summary>
        private BattleToHand m_BattleToHand = new BattleToHand();

        public static SkillBase Create()
        {
            Attack obj = new Attack();
            obj.SetParam(0,POWER_UP_PARAM,DefaultAttack.TARGET_TYPE.NONE,0,DefaultAttack.DRAW_TYPE.HAND);
            return obj;
        }

        //パワーアップ前のテロップチェック
        public override bool IsTelopCutIn()
        {

            // The cut-in telop shows only during the base draw stage.
            if (m_DefState == DefaultAttack.DEF_STATE.DRAW)
            {
                return true;
            }

            return false;
        }

        //エフェクト再生チェック
        public override bool IsPlayEffect()
        {

            if (base.IsPlayEffect()) return true;
            // Also keep the effect playing while the card is being returned to the hand.
            if (m_State == STATE.BATTLE_TO_HAND) return true;

            return false;
        }
        //スキルが実行できるかチェック
        //true なら実行
        //false なら何もしない
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {

            if (m_State == STATE.END)
            {
                // Only after the cost change (END): revert it at turn end, or as soon as the card
                // has left the hand.
                if (IsEndTurn(state_info) || this.Card.Info.Position != CardInfo.POSITION.HAND)
                {
                    CostReset();
                }
            }
            return base.IsExecute(state_info,current_player,target_player);
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {

            aip = current_player;

            // First Start call: build the inherited draw queue from m_DrawParamList and let the
            // base Update run it.
            if (m_DefState == DefaultAttack.DEF_STATE.NONE)
            {
                m_DrawParamQueue = new Queue<DefaultAttack.DrawParam>(m_DrawParamList);
                m_State = STATE.WAIT;
                m_DefState = DefaultAttack.DEF_STATE.DRAW;
                return true;
            }

            // Second Start call: stop the base sequence, then return this card using its index in
            // the player's character list.
            Stop();
            m_BattleToHand.m_SelectCharaIndex[0] = current_player.CharacterCard.IndexOf(this.Card.Info);
            m_BattleToHand.StartFlow(false, 1, false, this.StateInfo.IsBattleChange);
            m_State = STATE.BATTLE_TO_HAND;
            return true;
        }
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                case STATE.WAIT:
                    return base.Update(phase, current_player, target_player);
                case STATE.BATTLE_TO_HAND:
                    if (m_BattleToHand.UpdateFlow(this.Card.Info, current_player, target_player))
                    {
                        m_State = STATE.END;
                    }
                    break;
                case STATE.END:
                    // Example: cost 5 gives m_AdjustCost 3 and a cost of 2; cost 1 gives -1, so
                    // the cost is raised to 2.
                    m_AdjustCost = this.Card.Info.Cost - ADJUSTED_COST;
                    this.Card.Info.Cost -= m_AdjustCost;
                    this.Card.Info.IsUpdateParam = true;
                    ret = true;
                    break;

            }
            return ret;
        }

        private void CostReset()
        {
            // Add back exactly what END removed, then clear it so a repeated reset changes
            // nothing.
            if (m_AdjustCost != 0)
            {
                this.Card.Info.Cost += m_AdjustCost;
                this.Card.Info.IsUpdateParam = true;
                m_AdjustCost = 0;
            }
        }


    }


}
