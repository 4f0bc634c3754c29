
/*
 * Configures two skills on shared bases. Attack gives DefaultAttack one hand draw, one energy draw
 * and a 10000 power value. Pressure gives DefaultPressure a level of 2 aimed at the target.
 * Attack.Update handles only the DEF_STATE.UP step, where the color of the newest energy card
 * decides whether power rises, and defers every other state to DefaultAttack. Pressure.IsExecute
 * gates the first activation on a battle or defense phase after an attack. Afterwards it returns
 * false only for a hero or character card that is no longer in its current battle.
 */
namespace Battle.Skill_0669
{
    /// <summary>
    /// 攻撃スキル
    /// </summary>
    public class Attack : DefaultAttack
    {
        #region define
        // ドロー処理用パラメータ
        private static readonly DrawParam[] DRAW_PARAM =
        {
            new DrawParam(1, DefaultAttack.DRAW_TYPE.HAND),
            new DrawParam(1, DefaultAttack.DRAW_TYPE.ENERGY),
        };

        private const int POWER_UP_PARAM = 10000;                                       // 攻撃時のパワー上昇量
        #endregion

        /// <summary>
        /// 生成処理
        /// </summary>
        public static SkillBase Create()
        {
            Attack attack = new Attack();
            // The List constructor copies the static DRAW_PARAM array, so the shared array itself
            // is not passed on.
            attack.SetParam(
                new System.Collections.Generic.List<DrawParam>(DRAW_PARAM),
                POWER_UP_PARAM,
                DefaultAttack.TARGET_TYPE.NONE,
                0
            );
            return attack;
        }


        /// <summary>
        /// スキル更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool end = false;

            // パワー上昇
            if (m_DefState == DEF_STATE.UP)
            {
                // The boost depends on the color of the last entry in EnergyCard, and m_UpFlag is
                // overwritten on every pass through UP.
                int index = current_player.EnergyCard.Count;
                CardInfo info = current_player.EnergyCard[index - 1];
                m_UpFlag = info.Color == "2";

                // パワーの変動がある場合は継続情報を生成
                if (m_UpParam > 0 && m_UpFlag)
                {
                    // フィールドのパワー上昇の場合
                    CommonFieldPowerUp(aip, m_UpParam);
                }

                // UP completes in one call, moving to UP_WAITING and returning true.
                end = true;
                m_DefState = DEF_STATE.UP_WAITING;
            }
            else
            {
                base.Update(phase, current_player, target_player);
            }

            return end; // スキル終了
        }
    }

    public class Pressure : DefaultPressure
    {
        #region define
        /// <summary>初期処理パラメータ</summary>
        private const int PRESSURE_LEVEL = 2;               // プレステージの増加量
        #endregion

        /// <summary>
        /// 生成処理
        /// </summary>
        public static SkillBase Create()
        {
            Pressure pressure = new Pressure();
            // Level 2 is applied with TARGET_FLAG.TARGET.
            pressure.SetParam(
                PRESSURE_LEVEL,
                DefaultPressure.TARGET_FLAG.TARGET
            );
            return pressure;
        }

        /// <summary>
        /// スキルが実行可能か
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // スキルフェイズに初回のみ処理する
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

                // バトルフェイズにいるか
                if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return false;
                }

                // アタックしたか
                if (!IsAttack(current_player))
                {
                    return false;
                }

                return true;
            }
            else
            {
                // バトル判定
                if (this.Card.Info.Position == CardInfo.POSITION.CHARACTER
                    || this.Card.Info.Position == CardInfo.POSITION.HERO)
                {
                    // バトル中でないなら終了
                    if (!IsCurrentBattlePhase(state_info, current_player))
                    {
                        // Once running, a card on the field that has left its current battle phase
                        // calls CheckTargetCard and stops executing; a card in any other position
                        // keeps returning true.
                        CheckTargetCard();
                        return false;
                    }
                }

                return true;
            }
        }
        // IsExecute
    }
}
