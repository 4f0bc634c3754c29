/*
 * Configures a DefaultUpgrade whose factory passes the cost arguments "1" and 2, targets by
 * character ID and restricts the target to the name held in TARGET_CHARA_NAME; all behaviour
 * beyond this setup comes from the base class.
 */
using Battle;
using Battle.Skill_NA_0020;

namespace Battle
{
namespace Skill_NA_0020
{
    /// <summary>
    /// パラメータ付与：キャラ指定 コスト2以上：アイテムコスト1支払って発動可 「フロスト」のバトルフィールドにあるキャラ一枚にパワー＋5000&ダブルアタックを得る 【リバイブ：召喚時：】
    /// </summary>
    public class Upgrade : DefaultUpgrade
    {
        const string TARGET_CHARA_NAME = "フロスト";

        public Upgrade()
            : base()
        {
        }

        /// <summary> インスタンス生成 </summary>
        public static new SkillBase Create()
        {

            var upgrade = new Upgrade();
            upgrade.SetCost("1", 2);
            upgrade.SetTargetType(TARGET_TYPE.CHARA_ID);
            upgrade.SetTargetName(TARGET_CHARA_NAME);
            return upgrade;
        }

    } // UpGrade


} // Skill_NA_0020
} // Battle
