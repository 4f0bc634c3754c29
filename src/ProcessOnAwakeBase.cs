/*
 * Base component that instantiates m_Prefab once, at Awake or at Start depending on
 * m_InstantiateTiming, and optionally parents it under its own transform. Subclasses override
 * InstantiateProc and call the base first to get m_PrefabInstance before configuring it.
 */
using UnityEngine;

/// <summary>
/// プレハブをインスタンス化する処理が入ったスクリプト
/// 継承用です
/// </summary>
public class ProcessOnAwakeBase : MonoBehaviour {
	
	public enum INSTANTIATE_TIMING{
		AWAKE,	// Awake時に初期化処理をかける
		START,	// Start時に初期化処理をかける
	};

	[SerializeField]
	public GameObject m_Prefab;	// 作成するプレハブ.

	[SerializeField]
	protected INSTANTIATE_TIMING m_InstantiateTiming; // いつインスタンス化するか

	protected GameObject m_PrefabInstance;	// 作成したインスタンス.

	[SerializeField]
	protected bool m_SetMyChild = true;	// Prefabを子ノードとして登録するかどうか
 
	// OnAwake.
	void Awake() {
		if( m_InstantiateTiming == INSTANTIATE_TIMING.AWAKE ) {
			InstantiateProc();
		}
	}
	
	// OnStart.
	void Start()
	{
		if( m_InstantiateTiming == INSTANTIATE_TIMING.START ) {
			InstantiateProc();
		}
	}

	/// <summary>
	/// インスタンス化する処理がここに入る
	/// </summary>
	protected virtual void InstantiateProc() {
		// Only one instance is kept; later calls return without creating another.
		if( m_PrefabInstance != null ) {
			return;
		}
		if( m_Prefab == null ) {
			Debug.LogWarning( "Failed InstantiateOnAwakeBase.InstantiateProc !!!!! prefab is null" );
			return;
		}
		m_PrefabInstance = GameObject.Instantiate( m_Prefab );
		if( m_SetMyChild ) {
			// Passing false keeps the prefab's local position, rotation and scale relative to this
			// transform.
			m_PrefabInstance.transform.SetParent( this.transform, false );
		}
	}
}
