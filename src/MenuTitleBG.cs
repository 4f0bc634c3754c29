/*
 * Background component whose PlayBG, called by the title screen after its fade-in, starts the bg3
 * sprite animation.
 */
using UnityEngine;

public class MenuTitleBG : MonoBehaviour {
	[SerializeField] SsSprite		bg3;

	// Use this for initialization
	public void Start()
	{
	}

	public void PlayBG()
	{
		bg3.SetStartEndBackFrame( 0, 321, 51 );
		bg3.PlayCount = 0;
		bg3.Play();
	}
}
