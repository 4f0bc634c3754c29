// Stand-in for the SpriteStudio player: the SsAnimation asset (an animation imported from
// SpriteStudio, loaded with Resources.Load) with its frame rate, length and parts.
using UnityEngine;

public class SsAnimation : ScriptableObject
{
	public int FPS = 30;
	public int EndFrame;
	public SsPartRes[] PartList = new SsPartRes[0];
}
