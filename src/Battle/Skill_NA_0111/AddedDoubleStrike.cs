/*
 * Extra skill that the Skill_NA_0111 Automatic skill attaches to a qualifying character card. Each
 * PlaySkillEffect raises that card's Strike by one, and each Stop lowers it by one; both flag the
 * card's parameters for update. Create sets it up as a DefaultAttack aimed at the leader and
 * drawing from hand, with zero numeric params.
 */
using UnityEngine;

namespace Battle.Skill_NA_0111
{
	public class AddedDoubleStrike : DefaultAttack
	{
		//================================================================
		/*!	@brief	増加するストライク値 */
		private const int STRIKE_UP_PARAM = 1;

		//================================================================
		/*!	@brief		生成
		 *	@param[in]	なし
		 *	@return		スキルのインスタンス
		 */
		public static SkillBase Create()
		{
			var skill = new Skill_NA_0111.AddedDoubleStrike();
			skill.SetParam(	0, 0,
							DefaultAttack.TARGET_TYPE.LEADER,
							0,
							DefaultAttack.DRAW_TYPE.HAND
						);
			return skill;
		}

		//================================================================
		/*!	@brief	演出再生 */
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(
				EffectManager.EFFECT.SKILL_EXEC,
				Card.gameObject, Card.GetCardEffectRot()
			);

			// Called with the same STRIKE_UP_PARAM that ExpectationStrike reports, before Strike
			// is changed.
			CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);

			//============================
			// 値変
			//============================
			Info.Strike ++;
			Info.IsUpdateParam = true;
		}

		//================================================================
		/*! @brief	スキルの停止 */
		public override void Stop()
		{
			CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);

			//============================
			// 値変
			//============================
			Info.Strike --;
			Info.IsUpdateParam = true;

			// The base stop runs only after Strike has been lowered again, so the +1 from
			// PlaySkillEffect is undone first.
			base.Stop();
		}

		//================================================================
		/*!	@brief	相手へのストライク期待値を取得
		 *	@retval	ストライク値
		 */
		public override int ExpectationStrike() { return STRIKE_UP_PARAM; }
	};
}
