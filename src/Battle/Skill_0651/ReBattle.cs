/*
 * Creates this card's ReBattle skill with the inherited DefaultReBattle behaviour unchanged.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0651
{
  //◆[コスト1/青/メガミ/チャージ]：再戦
  public class ReBattle : DefaultReBattle
  {
    public static SkillBase Create()
    {
      return new ReBattle();
    }
  }
}
