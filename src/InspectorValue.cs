using System;
using UnityEngine;

/// <summary>
/// InspectorのserailizeのHideだと入れ子になった時に先頭しか表示されないので
/// この構造体に変更して表示する
/// </summary>
[System.Serializable]
public class InspectorValue<T>
{
	/// <summary>
	/// Set only through Inspector serialization; code reads it via Value.
	/// </summary>
	[SerializeField]
	private T value;

	public T Value { get { return value; } }
}

/// <summary>
/// Inspectorに整数を表示させる用の構造体
/// </summary>
[System.Serializable]
public class InspectorInteger : InspectorValue<int> {}

/// <summary>
/// Inspectorに浮動小数点を表示させる用の構造体
/// </summary>
[System.Serializable]
public class InspectorFloat : InspectorValue<float> {};
