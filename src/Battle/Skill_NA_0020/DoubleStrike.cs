/*
 * A DefaultAttack variant whose effect playback adds one to the card's Strike and flags its
 * parameters for refresh. Stop subtracts one before the base stop runs, so a play followed by a
 * Stop leaves Strike unchanged. ExpectationStrike reports the same one-point gain for background
 * calculations. Target re-selection is left to the base class.
 */
using Battle;
using Battle.Skill_NA_0020;

namespace Battle
{
namespace Skill_NA_0020
{
    // ダブルアタック
    public class DoubleStrike : DefaultAttack
    {

        const int STRIKE_UP_PARAM = 1;


        public DoubleStrike()
            : base()
        {
        }

        /// <summary> インスタンス生成 </summary>
        public static new SkillBase Create()
        {
            // アタック時：相手リーダー３枚ドロー
            var damage_info = new DoubleStrike();
            damage_info.SetParam(0, 0, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
            return damage_info;
        }

        /// <summary>
        /// スキル定義にない効果(NUM2: 1〜4)を追加した際にエフェクトがかかる位置の問題で
        /// 以下のように追加で上書いています。
        /// StrikeBonus<strike_sttdicon_xx+pと付くアイコン参照>を使う場合はIsExecuteCond、StartCondを設定する。
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());

            CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
            Info.Strike++;
            Info.IsUpdateParam = true;
        }

        /// <summary>
        /// スキル効果削除・読み込み後の再整合をする際
        /// </summary>
        public override void Stop()
        {
            // Uses the same STRIKE_UP_PARAM as the play path, so the two stay symmetric.
            CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
            Info.Strike--;
            Info.IsUpdateParam = true;

            base.Stop();
        }

        /// <summary>
        /// 裏で計算する必要がある場合
        /// ex) 救済
        /// </summary>
        public override int ExpectationStrike()
        {
            return STRIKE_UP_PARAM;
        }

    } // DoubleStrike
} // Skill_NA_0020
} // Battle
