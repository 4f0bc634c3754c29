/*
 * Creates a menu sprite as a child at Awake and plays the inspector-assigned animation once or
 * looping, but only if m_PlayOnAwake is set.
 */
using UnityEngine;

class MenuSpritePlayAwake : MonoBehaviour
{
	[SerializeField]
	bool m_PlayOnAwake = false;
	[SerializeField]
	bool m_PlayOnce = false;

	[SerializeField]
	SsAnimation m_Animation = null;
	
	[System.NonSerialized]
	public MenuSprite m_MenuSprite;

	void Awake()
	{
		if( m_PlayOnAwake == true )
		{
			GameObject effect_sscp = MenuCommon.InstantiateMenuSsSprite();
			effect_sscp.transform.SetParent( transform, false );
			m_MenuSprite = effect_sscp.GetComponent<MenuSprite>();
			if( m_Animation != null )
			{
				m_MenuSprite.ChangeAnime( m_Animation, false );
			}
			else
			{
				// m_MenuSprite is still set, but with no animation nothing plays.
				Debug.LogError( "Failed PlayOnAwake !!!!!" );
				return;
			}
			// -1, -1 plays from the current frame to the clip's end; it loops unless m_PlayOnce is
			// set.
			m_MenuSprite.Play( -1, -1, !m_PlayOnce );
		}
	}
}
