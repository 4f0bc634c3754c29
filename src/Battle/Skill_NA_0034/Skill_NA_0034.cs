/*
 * Two skill classes for NA_0034. Automatic has only a constructor and a factory, so all of its
 * behaviour comes from SkillBase. Evolution's factory configures DefaultEvolution with a life
 * border of 4, a draw count of 2 and the HAND type.
 */
using Battle;
using Battle.Skill_NA_0034;

namespace Battle
{
namespace Skill_NA_0034
{
    public class Automatic : SkillBase
    {
        /************************************************/
        // template function
        /************************************************/
        /// <summary> コンストラクタ </summary>
        public Automatic()
        {
        }

        /// <summary> インスタンス生成 </summary>
        public static SkillBase Create()
        {
            var skill = new Automatic();
            return skill;
        }

    } // Automatic
    
    /// <summary>
    /// 進化：LIFEクレスト4枚以下、自ターン開始時に１ドローし、終了時に１ディスカード
    /// </summary>
    public class Evolution : DefaultEvolution
    {
       // LIFEの枚数指定
        const int LIFE_BORDER = 4;
       // ドローする枚数
        const int DRAW_NUM = 2;
         
        public Evolution()
            : base()
        {
        }

        /// <summary> インスタンス生成 </summary>
        public static new SkillBase Create()
        {
            var evo = new Evolution();
            // Arguments go in the order life border, draw count, then type.
            evo.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
            return evo;
        }
    }
} // Skill_NA_0034
} // Battle
