// Stand-in for the LetterSpacing UI effect, which widens or narrows the gaps between the letters of
// the Text on its object. There is no text mesh here: setting the spacing does nothing.
using UnityEngine;

public class LetterSpacing : MonoBehaviour
{
	public float spacing
	{
		set { }
	}
}
