using UnityEngine;

namespace Battle.SelectCardList
{
	/// <summary>
	/// カードの種類
	/// </summary>
	public enum TYPE
	{
		/// <summary>
		/// Members are single bits meant to be OR'd, e.g. NUM_NEED | TARGET_CHARA = 2 | 32 = 34.
		/// Bit 0 is unused. Without [Flags], ToString on a combination prints the number.
		/// </summary>
		NONE			= 0,
		NUM_NEED		= (1 << 1),	// 数指定
		NUM_MIN_MAX		= (1 << 2),	// 最小枚数指定
		FREE			= (1 << 3),	// フリー

		TARGET_ID		= (1 << 4),	// ターゲットIDで指定
		TARGET_CHARA	= (1 << 5),	// キャラクターで指定
		TARGET_FEATURE	= (1 << 6),	// 種族で指定
		TARGET_LEVEL	= (1 << 7),	// レベルで指定
		TARGET_IS_NOSKILL = (1 << 8), //	スキル持ちかどうか.運送などに使う
		HEAD_DRAW		= (1 << 9), // ヘッドドローかどうか.今回だけ.

		TARGET_LEVEL_EQUAL	= (1 << 10),	// レベルで指定
		TARGET_POWER_BORDER = (1 << 11), // 戦闘力の境界線で指定
		TARGET_DIFF_CHARA = (1 << 12), // 別キャラかで指定
		TARGET_TOTAL_COST = (1 << 13), // 合計コストで指定
		TARGET_COLOR = (1 << 14), // 色で指定
		ACTIVE_PRESSURE = (1 << 15), // プレッシャースキル発動中かで指定
		TARGET_POWER_MORE = (1 << 16), // コストの多い方を指定
		OLREADY_DIM_IGNORE = (1 << 17), // 次元超越チェックを無視
		EXTRA_IGNORE = (1 << 18), // エキストラを無視
		TARGET_ENERGY_REST = (1 << 19),	// エナジーレスト持ち

		/// <summary>
		/// Bit 30 (0x40000000) is the highest bit still positive in a signed int.
		/// </summary>
		TARGET_NO_EXCLUDE = (1 << 30),	// 除外しない
	}
}
