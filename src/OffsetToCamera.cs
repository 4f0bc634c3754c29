using UnityEngine;

/// <summary>
/// カメラに対して、対象位置から
/// 指定単位分近づける処理
/// </summary>
public class OffsetToCamera : MonoBehaviour {

	/// <summary>
	/// カメラのトランスフォーム
	/// </summary>
	Transform camTrans;

	/// <summary>
	/// 自身のトランスフォーム
	/// </summary>
	Transform myTrans;

	/// <summary>
	/// 親の位置
	/// </summary>
	Transform parentTrans;

	/// <summary>
	/// カメラの方向に移動させる
	/// 0...親の位置
	/// -ve...離れる
	/// +ve...近づく
	/// </summary>
	public float offset = 20f;

	// Use this for initialization
	void Start () {
		camTrans = Camera.main.transform;
		myTrans = transform;
		// Requires a parent; the position is always derived from it, not from this object's own
		// placement.
		parentTrans = transform.parent;
	}
	
	// Update is called once per frame
	void Update () {
		// Re-read every frame so a change of main camera is followed.
		camTrans = Camera.main.transform;
		myTrans = transform;
		// MoveTowards never passes the camera, so a large offset stops at the camera position.
		myTrans.position = Vector3.MoveTowards (parentTrans.position, camTrans.position, offset);
	}
}
