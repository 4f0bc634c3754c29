/*
 * Orbits the camera around the origin on a horizontal circle of radius radius1, each frame turning
 * the stored position about the Y axis, facing along the circle's tangent and rolling steadily
 * about that tangent.
 */
using UnityEngine;
using System.Collections;

public class MenuBGCamControl : MonoBehaviour {
	
	public float radius1 = 100f;
	public float angleSpeed1 = 10f;
	public float angleSpeed2 = 10f;
	public float speed1 = 10f;
	
	private float rotateSpeedRate;
	
	private Transform trans;
	private Vector3 Position;
	private Vector3 forward;
	private float zRotAngle;

	// Use this for initialization
	IEnumerator Start () {
		trans = transform;
		Position = new Vector3(0f, 0f, -radius1);

		while (rotateSpeedRate < 1.0f) {
			rotateSpeedRate += Time.deltaTime / 10;
			yield return null;

		}
		rotateSpeedRate = 1.0f;
	}

	// Update is called once per frame
	void Update () {

		Quaternion spin = Quaternion.Euler(0, angleSpeed1 * Time.deltaTime, 0);
		Position = spin * Position;
		
		// For Position (0,0,-100), the cross product with up is (100,0,0), which normalises to
		// (1,0,0).
		forward = Vector3.Cross(Position, Vector3.up);
		forward.Normalize();
		
		zRotAngle += angleSpeed2 * Time.deltaTime;
		
		Vector3 camRot = Quaternion.AngleAxis(zRotAngle, forward) * Vector3.up;
		
		trans.position = Position;
		trans.rotation = Quaternion.LookRotation(forward, camRot);

	}
}
