/*
 * Place-effect skill that draws one card when the placing player's hero Color equals the literal
 * "1". IsExecute arms it by moving from NONE to PLACE_EXEC, Start begins a one-card DeckDrawToHand
 * flow, and Update polls that flow until it reaches END, where it keeps returning true. Stop and
 * Reset go back to NONE, while AlreadyDone skips straight to END.
 */
using Battle;


/// <summary>
/// <<プレイスエフェクト>>：ヒーローの色が条件を満たすとき、１枚引く。
/// </summary>
namespace Battle.Skill_0663
{
    public class Place : DefaultPlace
    {
        private const int DRAW_NUM = 1;

        private enum STATE
        {
            NONE = 0,            //終了
            PLACE,
            PLACE_EXEC,
            DRAW,
            END
        };

        private STATE m_State;

        /// <summary>
        /// Set by Start; IsSkillExecute reads it, so that check depends on Start having run.
        /// </summary>
        private Player m_CurrentPlayer;

        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();


        public static SkillBase Create()
        {
            return new Place();
        }
        protected override bool IsSkillExecute() {
            if (!IsPlaceSkill(this.StateInfo)) {
                return false;
            }
            if (m_CurrentPlayer.HeroCard.Color != "1")
            {
                return false;
            }

            return true;
        }
        //エフェクトの再生
        protected override bool IsPlayEffectState()
        {
            // The effect shows while the draw flow is in progress.
            return m_State == STATE.DRAW;
        }
        //スキル実行条件
        public override bool IsExecute(StateInfo state_info,Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (!IsPlaceSkill(state_info))
                {
                    return false;
                }
                // If the color check below fails, the state stays at PLACE and later calls return
                // false until Stop or Reset.
                m_State = STATE.PLACE;

                //ヒーローの色が条件を満たさなければ使用できない
                if (current_player.HeroCard.Color != "1")
                {
                    return false;
                }
                m_State = STATE.PLACE_EXEC;
                return true;
            }


            if (m_State == STATE.PLACE_EXEC)
            {
                


                return true;


            }
            return false;
        }
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.PLACE_EXEC)
            {

                //カードを引く
                m_DeckDrawToHand.StartFlow(DRAW_NUM);
                m_State = STATE.DRAW;

                return true;

            }


            return false;
        }

        public override bool Update(PhaseBase phase,Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                                case STATE.DRAW:

                // Poll the draw flow on each Update; END is entered only when the flow reports
                // done.
                if (m_DeckDrawToHand.UpdateFlow(phase, current_player,target_player))
                {
                    m_State = STATE.END;
                }
                break;
                case STATE.END:
                    ret = true;
                    break;

            }
            return ret;
         }
        public override void Stop()
        {
            m_State = STATE.NONE;
        }
        public override void Reset()
        {
            Stop();
        }
        public override void AlreadyDone()
        {
            // Marks the skill as finished without drawing, so the next Update returns true.
            m_State = STATE.END;
        }

    }

}
