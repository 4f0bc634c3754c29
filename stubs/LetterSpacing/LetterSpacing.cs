// Stand-in for the LetterSpacing UI effect, which widens or narrows the gaps between the letters of
// the Text on its object. There is no text mesh here: the spacing is kept.
using UnityEngine;

public class LetterSpacing : MonoBehaviour
{
	[SerializeField]
	float m_spacing = 0f;

	public float spacing
	{
		get { return m_spacing; }
		set { m_spacing = value; }
	}
}
