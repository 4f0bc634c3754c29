/*
 * Persistent skill that sets NON_ATTACK_POWER_UPPER on its card and writes 15000 into
 * NonAttackPowerBorder, once the skill is enabled and the card is in the CHARACTER position. A
 * flag lets IsExecute and Start succeed only once. After that, IsExecute only checks whether the
 * card has left the field and then calls Stop, which clears the state, sets the border to -1 and
 * clears the flag so the skill can fire again. Update rewrites state and border on every call.
 */
using Battle;
using Battle.Skill_NA_0027;

namespace Battle
{
namespace Skill_NA_0027
{
    /// <summary> 永続：必ず相手の攻撃対象 </summary>
    public class Eternity : SkillBase
    {
        /************************************************/
        // 定数
        /************************************************/
        public const int NON_ATTACK_POWER_BORDER = 15000;

        /************************************************/
        // メンバ変数
        /************************************************/
        private bool m_IsExecute;

        /************************************************/
        // template function
        /************************************************/
        /// <summary> コンストラクタ </summary>
        public Eternity()
        {
        }

        /// <summary> インスタンス生成 </summary>
        public static SkillBase Create()
        {
            return new Eternity();
        }

        /// <summary>
        /// スキルの種類取得
        /// </summary>
        /// <returns>デフォ値は defaultにしているので特殊カードは適切な値を返す</returns>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ETERNITY;
        }

        /// <summary>
        /// エフェクトがスキル毎に入っている場合 True
        /// </summary>
        /// <returns></returns>
        public override bool IsPlayEffect()
        {
            return true;
        }

        /// <summary>
        /// スキルを全部実行した時に発動するエフェクト
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        /// <summary>
        /// 発動条件を満たしているか確認する
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // 永続系は永久に実行さえしなければ良い

            // 実行していなければ実行する
            if (m_IsExecute == false)
            {
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return false;
                }

                // Outside the CHARACTER position this returns false and the flag stays clear.
                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return false;
                }

                return true;
            }

            // フィールドにカードがなくなったらリセットする
            if (IsEffectExitPos(Info))
            {
                // Stop undoes both the state and the border, and clearing the flag lets the next
                // IsExecute fire again once the conditions hold.
                Stop();
            }

            return false; // 実行済みの場合は実行しない
        }

        /// <summary>
        /// 発動開始
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_IsExecute == false)
            {
                // From here on, IsExecute only checks whether the card has left the field.
                m_IsExecute = true;
                return true;
            }

            return false; // 実行済みの場合は実行しない
        }

        /// <summary>
        /// スキル効果Update
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            // State and border are set together and rewritten on every Update, so both stay in
            // place while the skill is active.
            Info.SetState(CardInfo.STATE.NON_ATTACK_POWER_UPPER, true);
            Info.NonAttackPowerBorder = NON_ATTACK_POWER_BORDER;
            return true;    // 永久に終了しないので end は設定しない
        }

        /// <summary>
        /// スキル処理中止時処理
        /// </summary>
        public override void Stop()
        {
            Info.SetState(CardInfo.STATE.NON_ATTACK_POWER_UPPER, false);
            // -1 is written together with clearing the state and is the value this skill leaves
            // when inactive.
            Info.NonAttackPowerBorder = -1;
            m_IsExecute = false;
        }

        /// <summary>
        /// スキル初期化
        /// </summary>
        public override void Reset()
        {
            // 効果の強制終了が基本で存在しないので、コスト等が絡んでこない限りは
            // ここで initialize させて問題ない
            m_IsExecute = false;
        }

    } // Eternity
} // Skill_NA_0027
} // Battle
