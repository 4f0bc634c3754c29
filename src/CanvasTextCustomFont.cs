/*
 * A Text whose apparent font size comes from transform scale. Setting CustomFontSize scales x and
 * y by its ratio to DefaultCustomFontSize: 48 against 32 gives 1.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasTextCustomFont : Text {
	[SerializeField]
	public  int DefaultCustomFontSize = 32;
	[SerializeField]
	private int customFontSize = 32;
	

	
	public int CustomFontSize {
		get {
			return customFontSize;
		} set {
			customFontSize = value;
			UpdateFontScale ();
		}
	}
	
	private void UpdateFontScale()
	{
		// If either size is zero or negative, scale stays 0 and the text is shrunk to nothing.
		float scale = 0;
		if(DefaultCustomFontSize > 0 && CustomFontSize > 0) {
			scale = (float)CustomFontSize / DefaultCustomFontSize;
		}
		
		transform.localScale = new Vector3 (scale, scale, 1);
	}
}
