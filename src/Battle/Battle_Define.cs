global using SKILL_TYPE = Battle.SkillBase.SKILL_TYPE;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// ゲームのステート
	/// </summary>
	public enum STATE
	{
		NORMAL,
		EVOLUTION,	// エボリューションステート

		/// <summary>
		/// NUM is the count (2), not a state.
		/// </summary>
		NUM,		// 数
	};
	
	/// <summary>
	/// デジタル項目リスト
	/// </summary>
	public enum DEGITAL_ITEM
	{
		BG,
		BG2,
		BG3,

		SLEEVE_PLAYER,
		SLEEVE_ENEMY,
		
		/// <summary>
		/// NUM is 5; members are implicit from 0, so BG is 0.
		/// </summary>
		NUM,
	};
	
	/// <summary>
	/// 再配布の種類
	/// </summary>
	public enum REDRAW_TYPE
	{
		NONE,
		A,
		B,
		C,

		NUM,
	};
	
	/// <summary>
	/// アニメ―ションの名前
	/// </summary>
	public enum ANIM_NAME
	{
		// 背景
		START,					// 開始演出
		ORDER_START,			// 先攻後攻演出
		PLAY_FIRST,				// 先攻演出
		DRAW_FIRST,				// 再配布
		DRAW,					// カードドロー
		JUDGE_WIN,				// 体力ゼロ勝利
		JUDGE_LOSE,				// 体力ゼロ敗北
		EVOLUTION_EF00,			// 進化ゲージ蓄積パーティクル
		EVOLUTION_EF01,			// 進化ゲージ０パーティクル
		EVOLUTION_EF02,			// 進化ゲージ１パーティクル
		EVOLUTION_EF03,			// 進化ゲージ２パーティクル
		COOPERATION_EF04,		// 共闘ゲージ蓄積パーティクル
		COOPERATION_EF05,		// 共闘ゲージ０パーティクル
		COOPERATION_EF06,		// 共闘ゲージ１パーティクル
		ENERGY_UP_BLUE,			// エナジーアップ青
		ENERGY_EF_BLUE,			// エナジーエフェクト青
		ENERGY_UP_RED,			// エナジーアップ赤
		ENERGY_EF_RED,			// エナジーエフェクト赤
		LIFE_DEC_BLUE,			// ライフデクリメント青
		LIFE_DEC_RED,			// ライフデクリメント赤
		
		// エフェクト
		CUT_IN,					// キーカードカットイン
		/// <summary>
		/// Group comments do not reset numbering: CUT_IN continues from LIFE_DEC_RED and is 20; NUM
		/// ends at 35.
		/// </summary>
		BATTLE_EF_00,			// バトルエフェクト０
		BATTLE_EF_01,			// バトルエフェクト１
		BATTLE_EF_ATK_F,		// 攻撃力アップ前半
		BATTLE_EF_ATK_S,		// 攻撃力アップ後半
		BATTLE_EF_DEF_F,		// 防御力アップ前半
		BATTLE_EF_DEF_S,		// 防御力アップ後半

		// フェイズ
		PHASE_BLUE,				// フェイズ青
		PHASE_RED,				// フェイズ赤

		// スキル適用アニメ
		SKILL_BLUE,				// スキル青
		SKILL_RED,				// スキル赤

		// エボリューション
		EVOL_BTN_ANIM,			// エボリューションボタンアニメーション

		// チュートリアル
		TUTORIAL_START,			// チュートリアル開始アニメーション
		TARGET_ANIM,			// ターゲット選択中アニメーション
		YOURTURN_ANIM,			// あなたのターンアニメーション
		
		// 数
		NUM,					// ANIM_NAME_MAX
	};

	// The skill types are SkillBase.SKILL_TYPE; the global alias above lets every file name them
	// SKILL_TYPE.
	public partial class SkillBase
	{
	/// <summary>
	/// Start frames in the target animation (Field.m_TargetAnim): a blocker taking the attack plays
	/// the same frames as a decided target, 80 to 125.
	/// </summary>
	public static class BattleAnimation
	{
		public enum ANIM
		{
			TARGET_BLOCKER = 80,
		}
	}

	/// <summary>
	/// スキルの種類
	/// </summary>
	public enum SKILL_TYPE
	{
		ACTIVATED_MAIN,		/**<	発動型（場）							*/
		ACTIVATED_BATTLE,	/**<	発動型（戦闘）							*/
		AUTOMATIC,			/**<	自動発動型								*/
		ETERNITY,			/**<	永続型									*/
		EVOLUTION,			/**<	進化型									*/
		COOPERATION,		/**<	共闘型									*/
		ATTACK,				/**<	攻撃型									*/
		PRESSURE,			/**<	プレッシャー型							*/

		/// <summary>
		/// The blank line does not restart numbering: PLACE is 8, right after PRESSURE at 7.
		/// </summary>
		PLACE,				/**<	場に出したときに発動					*/
		BULLET,				/**<	バトルに出したときに発動				*/
		STRIKE,				/**<	バトルプラス修正（交戦時修正）			*/
		BREAK,				/**<	破壊時に発動							*/
		ATTACK_CHARGE,		/**<	攻撃力に影響する							*/
		REBATTLE,			/**<	当該カードのバトル終了後に再バトルできる	*/
		COMBO_PLACE,		/**<	2枚目以降の側面配置に影響				*/
		DEFFENSE,			/**<	体力に影響する							*/
		QUICK_PLACE,		/**<	1枚目の側面配置に影響					*/
		BARRICADE,			/**<	陣地に影響								*/
		EXTRA,				/**<	発動後エキストラないにいく				*/
		UPGRADE,			/**<	強化効果								*/
		BLOCKER,			/**<	割り込みカードに反応する					*/
		CRITICAL,			/**<	クリティカルの発動率を上昇、確定させる	*/
		DOUBLE_ATTACK,		/**<	2回攻撃									*/
		BOTH_BREAK,			/**<	相討ちに影響する							*/
		FIELD,				/**<	フィールドに影響する						*/
		COUNTER,			/**<	カウンター値に影響する					*/
		UNION,				/**<	合体に影響する							*/
		ENERGYREST,			/**<	エナジーレストに影響する					*/

		/// <summary>
		/// INVALID (28) comes before NUM (29), so a loop from 0 to NUM covers it too.
		/// </summary>
		INVALID,			/**<	無効値									*/

		NUM,
	};
	}
}
