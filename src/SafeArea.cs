/*
 * Returns the full screen, from origin to Screen.width by Screen.height, as the safe area.
 */
using UnityEngine;
 
public class SafeArea
{
	public SafeArea() { }

	public static Rect GetSafeArea() {
		float x				= 0;
		float y				= 0;
		float w				= Screen.width;
		float h				= Screen.height;

		return new Rect(x, y, w, h);
	}
}
