/*
 * Defines two skills. Place triggers on IsPlaceSkill and moves one deck card to energy, then adds
 * 3000 field power. It holds that boost until IsEndTurn or IsEffectExitPos holds, at which point a
 * second Start removes it through Stop. Pressure configures DefaultPressure with level 2 and
 * TARGET_FLAG.ALL. It triggers during battle or defense while the owner attacks and the opponent
 * has at least three life cards, and it calls CheckTargetCard once the owner's battle phase ends.
 */
using System;
using System.Linq;

namespace Battle.Skill_0456
{
    public class Place : DefaultPlace
    {
        // ステート
        private enum STATE
        {
            NONE = 0,       // 何もしてない状態
            DECK_TO_ENERGY, // デッキをエネルギーに置く
            UP_PARAM,       // パラメータアップ
            /// <summary>
            /// The boost is on the field only in this state, and it is the only state in which Stop
            /// removes it.
            /// </summary>
            UP_PARAM_WAIT,  // パラメータアップ終了待ち
            END,            // 終了
        }

        private const int DRAW_PARAM = 1;                   // ドロー枚数
        private const int POWER_UP_PARAM = 3000;            // プラスパワー

        private STATE m_State;                              // ステート
        private Player m_CurrentPlayer;                     // 自分プレイヤー

        // デッキをエネルギーに置く
        private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

        // 作成用
        public static SkillBase Create()
        {
            return new Place();
        }

        // スキルが有効かどうか
        protected override bool IsSkillExecute()
        {
            if (!IsPlaceSkill(this.StateInfo))
            {
                return false;
            }

            return true;
        }

        // スキル実行演出状態を返す
        protected override bool IsPlayEffectState()
        {
            if (m_State == STATE.DECK_TO_ENERGY)
            {
                return true;
            }

            return false;
        }

        // スキル実行分岐
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (!IsPlaceSkill(state_info))
                {
                    return false;
                }

                return true;
            }
            else if (m_State == STATE.UP_PARAM_WAIT)
            {
                // 戦闘ステップが終わるかターンエンドしたら
                if (IsEndTurn(state_info) || IsEffectExitPos(this.Info))
                {
                    // Asks for Start once more so it can take the boost off through Stop.
                    return true;
                }
            }

            return false;
        }

        // スキル実行を開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.NONE)
            {
                m_DeckDrawToEnergy.StartFlow(DRAW_PARAM);
                m_State = STATE.DECK_TO_ENERGY;
                return true;
            }
            else if (m_State == STATE.UP_PARAM_WAIT)
            {
                // A Start while the boost is active removes it and ends the skill, reporting that
                // nothing new began.
                Stop();
                return false;
            }

            return false;
        }

        // スキル実行更新 このスキルが終了したらreturn true
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;
            switch (m_State)
            {
                case STATE.DECK_TO_ENERGY:
                    // Waits for the one-card energy flow to finish before the boost is applied.
                    if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
                    {
                        m_State = STATE.UP_PARAM;
                    }
                    break;

                case STATE.UP_PARAM:
                    CommonFieldPowerUp(current_player, POWER_UP_PARAM);
                    // Applying the boost takes one Update; the next Update returns true from
                    // UP_PARAM_WAIT.
                    m_State = STATE.UP_PARAM_WAIT;
                    break;

                case STATE.UP_PARAM_WAIT:
                case STATE.END:
                    result = true;
                    break;
            }
            return result;
        }

        // 終わりの時の処理
        public override void Stop()
        {
            PowerReset();
            m_State = STATE.END;
        }

        // 強制リセット
        public override void Reset()
        {
            // Stop undoes any active boost first; setting NONE afterwards lets the placement
            // trigger fire again.
            Stop();
            m_State = STATE.NONE;
        }

        // 終了しているか
        public override void AlreadyDone()
        {
            // Marks the skill done without running it. The exception is the active-boost state,
            // because END there would keep PowerReset from removing the boost.
            if (m_State != STATE.UP_PARAM_WAIT)
            {
                m_State = STATE.END;
            }
        }

        // パワーを戻す
        private void PowerReset()
        {
            // The state check limits removal to one per boost. After it the state is END, so
            // repeated Stop calls do nothing.
            if (m_State == STATE.UP_PARAM_WAIT)
            {
                CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, null, false);
                m_State = STATE.END;
            }
        }

        // AIの戦闘用データを記憶
        public override void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
        {
            // Example: the AI counts one more energy card and 3000 more power. It also adds 4 card
            // points when the opponent's hero card reports IsEvolution and the opponent has 3 or
            // fewer life cards.
            data.energy_num++;      // 流れでエネルギーが+される
            data.battle_power += POWER_UP_PARAM;
            if (target_player.HeroCard.Card.IsEvolution() && target_player.LifeCard.Count <= 3)
            {
                data.card_point += 4;
            }
        }

        // 期待値
        public override int ExpectationPower()
        {
            // Reports 3000 until the skill reaches END, including before it has run.
            if (m_State != STATE.END)
            {
                return POWER_UP_PARAM;
            }
            return 0;
        }
    }

    public class Pressure : DefaultPressure
    {
        private const int LIFE_BORDER = 3;                  // 相手ライフの条件枚数
        private const int PRESSURE_LEVEL = 2;               // プレッシャーのレベル

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        public Pressure()
        {
        }

        // 作成用
        public static SkillBase Create()
        {
            Pressure skill = new Pressure();
            skill.SetParam(PRESSURE_LEVEL, TARGET_FLAG.ALL);
            return skill;
        }

        // スキル実行分岐
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                // 戦闘中のみ
                if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return false;
                }

                // アタックしているか
                if (!IsAttack(current_player, null))
                {
                    return false;
                }

                // 相手のライフが条件枚数未満なら実行しない
                if (target_player.LifeCard.Count < LIFE_BORDER)
                {
                    return false;
                }

                return true;
            }

            // After triggering, while this card is in the character or hero position, the end of
            // the owner's battle phase makes it call CheckTargetCard and return false. In any
            // other position, or while the battle continues, it keeps returning true.
            if (this.Card.Info.Position == CardInfo.POSITION.CHARACTER || this.Card.Info.Position == CardInfo.POSITION.HERO)
            {
                // 戦闘が終わったら対象を確認する
                if (!IsCurrentBattlePhase(state_info, current_player, null))
                {
                    CheckTargetCard();
                    return false;
                }
            }

            return true;
        }
    }
}
