/*
 * Two skills for one card. Blocker is only a factory and takes its behavior from DefaultBlocker.
 * Eternity is a DefaultCostDown that is given a reduction of 3 for cost key "0" and 2 for key "1".
 * That reduction applies only while the opponent has character cards and the skill owner has none.
 */
namespace Battle
{
	namespace Skill_NA_0166
	{
		/********************************************************************
		 * ブロッカー
		 ********************************************************************/
		public class Blocker : DefaultBlocker
		{
			//----------------------------------------------------------------
			/**
			 * ブロッカーからスキルクラスを生成
			 *
			 * @param    無し
			 * @return   作成したクラス
			 */
			//----------------------------------------------------------------
			public static SkillBase Create()
			{
				return new Blocker();
			}
		}

		/********************************************************************
		 * 永遠
		 ********************************************************************/
		public class Eternity : DefaultCostDown
		{
			// 色"0"のコスト軽減数
			private const int FREE_COST_DOWN = 3;
			// 色"1"のコスト軽減数
			private const int RED_COST_DOWN = 2;

			//----------------------------------------------------------------
			/**
			 * 永遠からスキルクラスを生成
			 *
			 * @param    無し
			 * @return   作成したクラス
			 */
			//----------------------------------------------------------------
			public static SkillBase Create()
			{
				// The reductions are built into a CostInfo and passed to the base class through
				// SetParam.
				Eternity			skill = new Eternity();
				CardInfo.CostInfo	cost = new CardInfo.CostInfo();
				cost.Set( "0", FREE_COST_DOWN );
				cost.Set( "1", RED_COST_DOWN );
				skill.SetParam( cost );
				return skill;
			}

			// 相手のキャラクターゾーンにカードがあり、自分のキャラクターゾーンにカードがない時のみ
			//
			protected override bool IsSkillTrigger(
										StateInfo state_info,
										Player current_player,
										Player target_player )
			{
				// Example: the opponent has 2 character cards and the owner 0, so this is true; if
				// the owner has 1, it is false.
				return target_player.GetCharacterCardCount() > 0 && current_player.GetCharacterCardCount() == 0;
			}
		}
	}
}
