/*
 * Names integer parameter array slots so callers index them by enum value.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// ターンフロー処理ベース
	/// </summary>
	public partial class PhaseBase
	{
		/// <summary>
		/// In UpgradeCheckFlow logs, slots 0–1 hold the selected card and slots 2–3 hold the target
		/// card.
		/// </summary>
		public enum LOG_SELECT_PARAM
		{
			POSITION = 0,
			INDEX,
			E_POSITION,
			E_INDEX,
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// 弾の生成時パラメーター
		/// [0]	: 打ち出し元のポジション
		/// [1] : 打ち出し元のインデックス
		/// </summary>
		public enum BULLET_PARAM
		{
			POSITION = 0,
			INDEX,
		}
		
	}
}
