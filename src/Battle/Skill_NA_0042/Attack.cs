/*
 * Gives a leader-targeting attack skill that raises its card's Strike by one while active. Create
 * configures it, PlaySkillEffect plays the execution effect and adds the bonus, Stop removes it
 * before the base stop runs, and ExpectationStrike reports the bonus without applying it.
 * PlaySkillEffect and Stop must run in pairs for Strike to return to its starting value.
 */
using Battle;
using Battle.Skill_NA_0042;

#region "#0042	アタック：相手リーダー３枚ドロー"
namespace Battle
{
namespace Skill_NA_0042
{
    /// <summary>
    /// アタック時：相手リーダー３枚ドロー
    /// </summary>
    public class Attack : DefaultAttack
    {
        const int STRIKE_UP_PARAM = 1;
        
        public Attack()
            : base()
        {
        }
        
        /// <summary> インスタンス生成 </summary>
        public static new SkillBase Create()
        {
            // アタック時：相手リーダー３枚ドロー
            var damage_info = new Attack();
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
            // Adds a literal one, which must match STRIKE_UP_PARAM and the decrement in Stop. For
            // example, Strike 3 becomes 4 here and returns to 3 in Stop.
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
            // Flags the changed Strike so the card's parameters get updated.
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

    } // Attack

} // Skill_NA_0042
} // Battle
#endregion
