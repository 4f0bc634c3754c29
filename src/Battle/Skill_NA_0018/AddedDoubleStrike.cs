/*
 * A DefaultAttack variant that, when its effect plays, adds one to the owning card's Strike and
 * flags the card's parameters for refresh. Stop takes the same one away before the base stop runs,
 * so each play paired with one Stop leaves Strike where it started. ExpectationStrike reports the
 * one-point gain for background calculations, and IsRecheckTarget asks for the attack target to be
 * chosen again.
 */
using Battle;
using Battle.Skill_NA_0018;

namespace Battle
{
namespace Skill_NA_0018
{
    // ダブルアタック
    public class AddedDoubleStrike : DefaultAttack
    {

        const int STRIKE_UP_PARAM = 1;

        public AddedDoubleStrike()
            : base()
        {
        }

        /// <summary> インスタンス生成 </summary>
        public static new SkillBase Create()
        {
            // アタック時：相手リーダー３枚ドロー
            var damage_info = new AddedDoubleStrike();
            damage_info.SetParam(0, 0, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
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
            CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
            Info.Strike--;
            Info.IsUpdateParam = true;

            // The strike reversal runs before base.Stop, so the base class stops with Strike
            // already lowered.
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

        /// <summary>
        /// アタック時：再度ターゲット選択をさせたい場合
        /// </summary>
        public override bool IsRecheckTarget()
        {
            return true;
        }

    } // AddedDoubleStrike

} // Skill_NA_0018
} // Battle
