/*
 * Shows and hides a single shared connecting indicator, which is instantiated from
 * DontDestroyManager's prefab, placed under the TopCanvas object and faded in and out. DispForce
 * sets a static flag after showing the indicator. While that flag is set, Disp and Hide return
 * without acting until HideForce clears it and hides the indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectingIcon : MonoBehaviour
{
	const string CONNECTING_CANVAS_NAME = "TopCanvas";

	static MenuSpritePlayAwake m_Connecting = null;
	static Transform m_ConnectingParent;
	public static bool m_DispForceNow;

	public static void Disp(int _layer = 0, string _sortingLayer = "Top", int _sortingOrder = GameDefine.SORT_ORDER_SYSTEM)
	{
		if (m_DispForceNow) return;

		if (m_Connecting != null)
		{
			Destroy(m_Connecting.gameObject);
		}

		// The canvas transform is looked up once and cached. If TopCanvas is not found, the
		// indicator stays unparented and the lookup is tried again on the next call.
		if (m_ConnectingParent == null)
		{
			GameObject topCanvas = GameObject.Find(CONNECTING_CANVAS_NAME);
			if (topCanvas != null) m_ConnectingParent = topCanvas.transform;
		}

		m_Connecting = Instantiate(DontDestroyManager.m_ConnectingPrefab).GetComponent<MenuSpritePlayAwake>();

		m_Connecting.m_MenuSprite.SetLayer(_layer);

		m_Connecting.m_MenuSprite.SetSortingLayer(_sortingLayer);
		m_Connecting.m_MenuSprite.SetSortingOrder(_sortingOrder);
		m_Connecting.m_MenuSprite.SetAlphaFadeIn(0.02f, 0f, null);

		if (m_ConnectingParent != null)
		{
			m_Connecting.transform.SetParent(m_ConnectingParent, false);
		}

		m_Connecting.transform.position = Vector3.back * 300f;
	}

	public static void Hide()
	{
		if (m_Connecting != null && !m_DispForceNow)
		{
			m_Connecting.m_MenuSprite.SetAlphaFadeOut(0.05f, 0f,
				(plane) =>
				{
					Destroy(m_Connecting.gameObject);
					m_Connecting = null;
				});
		}
	}


	public static void DispForce(int _layer = 0, string _sortingLayer = "Top", int _sortingOrder = GameDefine.SORT_ORDER_SYSTEM)
	{
		// The flag is set after Disp, so this call gets past Disp's own m_DispForceNow check.
		Disp(_layer, _sortingLayer, _sortingOrder);
		m_DispForceNow = true;
	}

	public static void HideForce()
	{
		m_DispForceNow = false;
		Hide();
	}

	public static bool IsDispForceNow()
	{
		return m_DispForceNow;
	}
}
