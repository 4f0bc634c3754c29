/*
 * Turns each AI decision point in a battle into a filled PlayLogInfo by running a chain of
 * overridable Judge hooks. Each phase coroutine first calls ThinkingInit with its phase. It then
 * tries its judges in a fixed priority order; the first one that returns true decides the log
 * type, and if none does, a fallback type and default parameters are written. Every Judge hook in
 * this class returns false, so a subclass makes real decisions by overriding them, filling the log
 * and returning true. Each coroutine yields once and then sets m_State to STATE.END; MainLog may
 * pass control to BattleLog inside the same step.
 */
using System.Collections.Generic;

namespace Battle
{
    // 本格思考ルーチン
    public class ThinkingRoutineJudgeBased : ThinkingRoutineBase
    {
        // 思考フェイズ
        public enum THINKING_PHASE
        {
            /// <summary>
            /// The phases are numbered from 0 (PREPARE) to 9 (OTHER_SKILL) in declaration order,
            /// and each phase coroutine passes exactly one of them to ThinkingInit.
            /// </summary>
            PREPARE,         // 準備
            CHARGE,          // チャージ
            MAIN,            // メイン
            BATTLE,          // バトル
            BULLET,          // 弾丸
            DEFENSE,         // 防御
            COUNTER_ATTACK,  // アタック
            COUNTER_PLACE,   // 配置
            BLOCKER,         // 道連れ
            OTHER_SKILL,     // それ以外のスキル
            /// <summary>
            /// NONE is -1, outside the 0-based range of real phases, and no coroutine here passes
            /// it.
            /// </summary>
            NONE = -1,
        };

        // コンストラクタ
        public ThinkingRoutineJudgeBased()
        {
        }

        // 思考初期化
        protected override void Init()
        {

        }

        // 思考を開始したときに初期化する
        protected virtual void ThinkingInit(THINKING_PHASE thinking_phase)
        {

        }

        // 準備ログ
        protected override System.Collections.IEnumerator PrepareLog(PlayLogInfo log)
        {
            // The reset runs before any judge, so a subclass can clear per-decision state before
            // JudgeMulligan reads or writes it.
            ThinkingInit(THINKING_PHASE.PREPARE);

            // Both branches set MULLIGAN; only the flags differ. On true the log keeps whatever
            // flags the judge wrote. On false the loop writes false for each hand index from 0 to
            // HandCard.Count - 1, and with an empty hand nothing is written.
            if (JudgeMulligan(log))
            {
                log.LogType = PlayLogInfo.TYPE.MULLIGAN;
            }
            else
            {
                log.LogType = PlayLogInfo.TYPE.MULLIGAN;

                for (int i = 0; i < m_AIPlayer.HandCard.Count; i++)
                {
                    log.SetFlag(i, false);
                }
            }

            // The single yield lets the decision take one coroutine step; anyone polling m_State
            // sees END only after this step resumes.
            yield return null;

            m_State = STATE.END;
        }

        // チャージログ
        protected override System.Collections.IEnumerator ChargeLog(PlayLogInfo log)
        {
            ThinkingInit(THINKING_PHASE.CHARGE);

            // Unlike the mulligan, the outcome here is carried only by the log type: CHARGE when
            // the judge returns true, NON_CHARGE otherwise.
            if (JudgeCharge(log))
            {
                log.LogType = PlayLogInfo.TYPE.CHARGE;
            }
            else
            {
                log.LogType = PlayLogInfo.TYPE.NON_CHARGE;
            }

            yield return null;

            m_State = STATE.END;
        }

        // メインログ
        protected override System.Collections.IEnumerator MainLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            ThinkingInit(THINKING_PHASE.MAIN);

            // The else-if chain fixes the priority: evolution, activated skill, upgrade, union,
            // hand card, extra activated skill. Later judges are not even called once an earlier
            // one returns true, so only the winner's writes to log take effect.
            if (JudgeUseSkillEvolution(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.EVOLUTION;
            }
            else if (JudgeUseSkillActivatedMain(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
            }
            else if (JudgeUseSkillUpgrade(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.UPGRADE;
            }
            else if (JudgeUseSkillUnion(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.UNION;
            }
            else if (JudgeHandCard(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
            }
            else if (JudgeUseSkillActivatedExtraMain(log,skill_flow))
            {
                // The extra activated skill shares MAIN_SELECT with the hand-card choice, so the
                // log type alone does not tell the two apart.
                log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
            }
            else
            {
            	// With no main-phase action chosen, BattleLog's enumerator is yielded. BattleLog
            	// calls ThinkingInit(BATTLE), so a second phase reset happens inside this main
            	// step.
            	yield return BattleLog(log, skill_flow);

                // BattleLogへ移動した場合は、MainEndとする
                if (log.LogType == PlayLogInfo.TYPE.BATTLE_END)
                {
                    // Only BATTLE_END is remapped. EVOLUTION, ACTIVATED_SKILL or BATTLE_SELECT set
                    // by BattleLog pass through unchanged as this step's result.
                    log.LogType = PlayLogInfo.TYPE.MAIN_END;
                }
            }

            yield return null;

            m_State = STATE.END;
        }

        // バトルログ
        protected override System.Collections.IEnumerator BattleLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            ThinkingInit(THINKING_PHASE.BATTLE);

            if (JudgeUseSkillEvolution(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.EVOLUTION;
            }
            else if (JudgeUseSkillActivatedBattle(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
            }
            else if (JudgeBattle(log, skill_flow))
            {
                // JudgeUseSkillEvolution is checked again here, so a subclass can allow evolution
                // in this phase as well as in the main phase.
                log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
            }
            else
            {
                // BATTLE_END is the no-action result; when reached through MainLog, it is turned
                // into MAIN_END there.
                log.LogType = PlayLogInfo.TYPE.BATTLE_END;
            }

            yield return null;

            m_State = STATE.END;
        }

        // 射撃ログ
        protected override System.Collections.IEnumerator BulletLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            ThinkingInit(THINKING_PHASE.BULLET);

            if (JudgeUseSkillEvolution(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.EVOLUTION;
            }
            else if (JudgeUseSkillActivatedBullet(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
            }
            else if (JudgeBullet(log, skill_flow))
            {
                // Both branches give BATTLE_BULLET. The only difference is that the fallback
                // forces Param[0] to 0, while a true judge keeps the Param[0] it set.
                log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
            }
            else
            {
                // BattleCardSelectは、Param[0]をみて素材が選ばれているかを判断している
                log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
                log.Param[0] = 0;
            }

            yield return null;

            m_State = STATE.END;
        }

        // 防御ログ
        protected override System.Collections.IEnumerator DefenseLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            ThinkingInit(THINKING_PHASE.DEFENSE);

            if (JudgeUseSkillEvolution(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.EVOLUTION;
            }
            else if (JudgeUseSkillActivatedDefense(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
            }
            else if (JudgeDefense(log, skill_flow))
            {
                // On true, DEFENSE_BULLET is written, and the judge is left to fill the rest of
                // the log.
                log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
            }
            else
            {
                // 防御セレクトをキャンセルして抜けるのは抵抗するが、防御セレクトパスでこちらにくるのはそのまま抜ける
                log.LogType = PlayLogInfo.TYPE.DEFENSE_END;
            }

            yield return null;

            m_State = STATE.END;
        }

        // アタックログ
        protected override System.Collections.IEnumerator CounterAttackLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            ThinkingInit(THINKING_PHASE.COUNTER_ATTACK);

            if (JudgeUseSkillCounterAttack(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
            }
            else
            {
                log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
                // The fallback keeps COUNTER_EXEC and zeroes Param[2]. CounterPlaceLog and
                // BlockerSkillLog fall back in the same way with their own exec types.
                log.Param[2] = 0;
            }

            yield return null;

            m_State = STATE.END;
        }

        // 配置ログ
        protected override System.Collections.IEnumerator CounterPlaceLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            ThinkingInit(THINKING_PHASE.COUNTER_PLACE);

            if (JudgeUseSkillCounterPlace(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
            }
            else
            {
                log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
                log.Param[2] = 0;
            }

            yield return null;

            m_State = STATE.END;
        }

        // 道連れスキルログ
        protected override System.Collections.IEnumerator BlockerSkillLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            ThinkingInit(THINKING_PHASE.BLOCKER);

            if (JudgeUseSkillBlocker(log, skill_flow))
            {
                log.LogType = PlayLogInfo.TYPE.BLOCKER_EXEC;
            }
            else
            {
                log.LogType = PlayLogInfo.TYPE.BLOCKER_EXEC;
                // As in the counter phases, declining is expressed through Param[2] = 0 rather
                // than through a different log type.
                log.Param[2] = 0;
            }

            yield return null;

            m_State = STATE.END;
        }

        // その他のスキルログ
        protected override System.Collections.IEnumerator OtherSkillLog(PlayLogInfo log,SkillBase skill)
        {
            ThinkingInit(THINKING_PHASE.OTHER_SKILL);

            if (JudgeUseSkillOther(log, skill))
            {
                log.LogType = PlayLogInfo.TYPE.SKILL;
            }
            else
            {
                log.LogType = PlayLogInfo.TYPE.SKILL;
                // Without a subclass decision, the skill fills the log itself through AIPlayLog,
                // given the AI player and the target player.
                skill.AIPlayLog(log,m_AIPlayer, m_TargetPlayer);
            }

            yield return null;

            m_State = STATE.END;
        }


        // マリガンの判断をする
        protected virtual bool JudgeMulligan(PlayLogInfo log)
        {
            // Returning false sends PrepareLog to its fallback, which writes false for every hand
            // flag.
            return false;
        }

        // チャージの判断
        protected virtual bool JudgeCharge(PlayLogInfo log)
        {
            // Returning false makes ChargeLog write NON_CHARGE.
            return false;
        }

        // 手札使用の判断を行う
        protected virtual bool JudgeHandCard(PlayLogInfo log,SkillFlow skill_flow)
        {
            // Returning false moves MainLog on to JudgeUseSkillActivatedExtraMain, and then to
            // BattleLog if that also returns false.
            return false;
        }

        // 攻撃スキル参加の判断を行う
        protected virtual bool JudgeBattle(PlayLogInfo log, SkillFlow skill_flow)
        {
            return false;
        }

        // 射撃戦開始の判断を行う
        protected virtual bool JudgeBullet(PlayLogInfo log, SkillFlow skill_flow)
        {
            // Returning false makes BulletLog write BATTLE_BULLET with Param[0] = 0.
            return false;
        }

        // 防御戦開始の判断を行う
        protected virtual bool JudgeDefense(PlayLogInfo log, SkillFlow skill_flow)
        {
            return false;
        }

    
        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillActivatedMain(PlayLogInfo log,SkillFlow skill_flow)
        {
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillActivatedExtraMain(PlayLogInfo log, SkillFlow skill_flow)
        {
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillActivatedBattle(PlayLogInfo log, SkillFlow skill_flow)
        {
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillActivatedBullet(PlayLogInfo log, SkillFlow skill_flow)
        {
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillActivatedDefense(PlayLogInfo log, SkillFlow skill_flow)
        {
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillEvolution(PlayLogInfo log, SkillFlow skill_flow)
        {
            // This hook is the first one consulted by MainLog, BattleLog, BulletLog and
            // DefenseLog, so an override that returns true there takes priority over every other
            // choice in those phases.
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillUpgrade(PlayLogInfo log,SkillFlow skill_flow)
        {
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillUnion(PlayLogInfo log, SkillFlow skill_flow)
        {
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillCounterAttack(PlayLogInfo log,SkillFlow skill_flow)
        {
            // Returning false makes CounterAttackLog zero Param[2].
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillCounterPlace(PlayLogInfo log, SkillFlow skill_flow)
        {
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillBlocker(PlayLogInfo log, SkillFlow skill_flow)
        {
            return false;
        }

        // 使用スキルの判断を行う
        protected virtual bool JudgeUseSkillOther(PlayLogInfo log, SkillBase skil)
        {
            // The parameter is the same SkillBase that OtherSkillLog hands to AIPlayLog when this
            // returns false.
            return false;
        }
    }
}
