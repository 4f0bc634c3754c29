using UnityEngine;

/// <summary>
/// Assigning this struct copies all six fields. The four Vector3 fields are copied by value.
/// </summary>
public struct CreateParam
{
	public Runtime runtime;		// パーティクルのランタイム
	public RuntimeWork work;		// 作成時用の一時ワーク
	public Vector3 position;		// 作成位置
	public Vector3 velocity;		// 作成位置のから算出された速度
	public Vector3 parent_position;	// 親の作成位置
	public Vector3 parent_velocity;	// 親の作成位置のから算出された速度
}
