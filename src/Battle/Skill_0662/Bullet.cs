/// <summary>
/// <<バレットエフェクト>>
/// パワー＋６０００。
/// 自分のバトルフェイズかこのカードが場を離れたとき、元に戻す。
/// </summary>
namespace Battle.Skill_0662
{
    /// <summary>
    /// Raises this card's power by 6000 on each bullet activation and lowers it again in the
    /// owner's battle phase or when the card leaves; m_UpCnt counts the raises still to undo.
    /// </summary>
    public class Bullet : DefaultBullet
    {
        private const int POWER_UP_PARAM = 6000;


        /// <summary>
        /// Saved in Start and used by Update and PowerReset instead of the call arguments.
        /// </summary>
        private Player m_CurrentPlayer;
        private Player m_TargetPlayer;

        private enum STATE
        {
            NONE = 0,            //終了
            BULLET_PLACE,
            BULLET_EXEC,
            UP_PARAM,
            END,
        };


        //現在のステート
        private STATE m_State;


        //起動回数
        int	m_UpCnt =0;

        public static SkillBase Create()
        {
            return new Bullet();
        }
        //スキルを使っていいか判定
        protected override bool IsSkillExecute() {

            // Only the bullet timing is checked; there is no hero condition.
            if (!IsBulletSkill(this.StateInfo)){
                return false;
            }

            return true;
        }
        //エフェクトの再生
        protected override bool IsPlayEffectState()
        {
            return m_State == STATE.UP_PARAM;
        }

        //スキル実行条件
        public override bool IsExecute(StateInfo state_info,Player current_player, Player target_player)
        {
            //起動中の効果を解除
            if (m_UpCnt > 0)
            {
                // The revert check runs before the state checks, so a pending raise is undone even
                // when this call goes on to arm the skill.
                if (IsCurrentBattlePhase(state_info,current_player,current_player.AttackCard) || IsEffectExitPos(this.Card.Info))
                {
                    //変動分を戻す
                    PowerReset();
                }
            }

            // NONE is reached only through Reset; after a raise the state stays at END, so this
            // branch is skipped until then.
            if (m_State == STATE.NONE)
            {
                if (!IsBulletSkill(state_info))
                {
                    return false;
                }
                m_State = STATE.BULLET_EXEC;
                return true;
            }

            if (m_State == STATE.BULLET_EXEC)
            {
                return true;


            }
            return false;
        }
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;
            if (m_State == STATE.BULLET_EXEC)
            {
                m_State = STATE.UP_PARAM;
                return true;
            }
            return false;
        }

        public override bool Update(PhaseBase phase,Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                case STATE.UP_PARAM:
                    //自身のパワーを上げる
                    BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, this.Card);

                    // One count per raise; PowerReset loops this many times, so two raises give
                    // two 6000 decreases.
                    m_UpCnt++;

                    m_State = STATE.END;


                    break;
                case STATE.END:
                    ret = true;
                    break;

            }
            return ret;
         }
        public override void Stop()
        {
            // Stop finishes the skill through END, while Reset allows it to be armed again.
            m_State = STATE.END;
        }
        public override void Reset()
        {
            m_State = STATE.NONE;
        }

        private void PowerReset()
        {
            //変動分を戻す
            for(int i = 0; i < m_UpCnt; i++)
            {
                BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, this.Card, false);
            }
            // Cleared so the same raise is never subtracted twice.
            m_UpCnt = 0;
        }
    }
};
