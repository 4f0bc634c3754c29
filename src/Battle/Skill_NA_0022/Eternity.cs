/*
 * Persistent skill that sets CAN_ATTACK_ACTIVE on its card once the skill is enabled and the card
 * sits in the CHARACTER position. The m_IsExecute flag lets IsExecute and Start succeed only once.
 * After that, IsExecute only watches for the card leaving the field and then calls Stop, which
 * clears the state and the flag so the skill can fire again. Update reapplies the state on every
 * call, and AlreadyDone sets both flag and state directly during skill-count sync without running
 * the flow.
 */
using Battle;
using Battle.Skill_NA_0022;

namespace Battle
{
namespace Skill_NA_0022
{
    /// <summary>
    /// 永続：自分のターンのアタックフェイズに以下のフィールドのカード一枚にアクティブ移行 直後キャラ／天敵キャラ
    /// </summary>
    public class Eternity : SkillBase
    {
        /// <summary>
        /// True from Start until Stop or Reset; it keeps the flow from running twice.
        /// </summary>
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
            var skill = new Eternity();
            return skill;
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

                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return false;
                }

                return true;
            }

            // フィールドにカードがなくなったらリセットする
            if (IsEffectExitPos(Info))
            {
                // Leaving the field clears both the state and the flag, so when the conditions
                // hold again the skill fires again.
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
                // Once the flag is set, later IsExecute calls take the watch-for-exit path.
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

            // キャラクターアクティブスキルON+デッキラインアクティブスキルON
            Info.SetState(CardInfo.STATE.CAN_ATTACK_ACTIVE, true);


            return true;    // 永久に終了しないので end は設定しない
        }

        /// <summary>
        /// スキル処理中止時処理
        /// </summary>
        public override void Stop()
        {
            // Clears the card state as well as the flag, unlike Reset, which clears only the flag.
            Info.SetState(CardInfo.STATE.CAN_ATTACK_ACTIVE, false);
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

        /// <summary>
        /// スキル数同期の際に使用する
        /// </summary>
        public override void AlreadyDone()
        {
            if (m_IsExecute == false)
            {
                // Sets the same state Update would set, so a synced skill behaves as if it had
                // run; nothing happens if the flag is already set.
                m_IsExecute = true;
                // キャラクターアクティブスキルON+デッキラインアクティブスキルON
                Info.SetState(CardInfo.STATE.CAN_ATTACK_ACTIVE, true);
            }
        }

    } // Eternity
} // Skill_NA_0022
} // Battle
