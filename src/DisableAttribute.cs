using UnityEngine;

/// <summary>
/// メニューウィンドウに変数を表示
/// 表示するが操作を受け付けないようにする
/// </summary>
public class DisableAttribute : PropertyAttribute
{
	/// <summary>
	/// Marker only; it carries no settings of its own.
	/// </summary>
	public DisableAttribute()
	{

	}
}
