using UnityEngine;

namespace Battle
{
	/// <summary>
	/// バトル画面のボタン(エナジー、ライフ、NEXT、スキル、確認ボタンなど)
	/// 有効状態とクリック時の処理は EventButton のものを使う
	/// </summary>
	public class BattleEventButton : EventButton
	{
	}
}
