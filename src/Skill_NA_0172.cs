using UnityEngine;

/// <summary>
/// Empty Unity component with no behaviour.
/// </summary>
public class Skill_NA_0172 : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
