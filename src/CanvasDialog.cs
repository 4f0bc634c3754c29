/*
 * Builds and animates a modal dialog on a Unity canvas: a background panel holding wrapped text,
 * up to two buttons and an optional full-screen fade image. Init sizes the panel from a table,
 * then reuses or creates text and button children through AddText and AddButton, and destroys any
 * buttons the chosen layout does not use. Open and Close tween the panel's X scale between 0 and 1
 * with LeanTween and track progress in a VIEW_STATE field. Each button's click is routed back to
 * OnPointerClick, which reads the button's number from its object name and forwards it to
 * whichever single callback SetOnClickProc last installed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CanvasDialog : MonoBehaviour
{
	[SerializeField]
	public Canvas m_Canvas;

	[SerializeField]
	public GraphicRaycaster m_GraphicRaycaster;

	[SerializeField]
	private RectTransform m_BgRectTrans;

	[SerializeField]
	private CanvasGroup m_CanvasGroup;

	[SerializeField]
	private GameObject m_DialogTextPrefab;

	[SerializeField]
	private GameObject m_CanvasButtonPrefab;

	/// <summary>
	/// Default local position of the first text block, used by the short Init overload.
	/// </summary>
	private readonly Vector3 FRONT_OFS = new Vector3 (0f, 30f, -10f);

	private const float HEIGHT_DIALOG_HEAD = 30f;

	private const float HEIGHT_DIALOG_FOOT = 120f;

	/// <summary>
	/// Default button row position; YES_NO layouts spread the buttons left and right of this point.
	/// </summary>
	private readonly Vector3 BTN_POS = new Vector3 (0.0f, -146f);

	private readonly Vector3 BTN_WIDTH_OFS = new Vector3 (200f, 0.0f);

	private readonly Vector3 BTN_WIDTH_OFS_LARGE = new Vector3 (260f, 0.0f);

	/// <summary>
	/// Distance above the bottom edge at which StretchDialogHeight places the buttons after growing
	/// the panel.
	/// </summary>
	private const float BTN_OFS_DIALOG_STRETCH_BOTTOM = 58f;

	private const string BTN_NAME = "DialogButton";

	private const float SCALE_TIME = 0.2f;

	/// <summary>
	/// Moves INIT→OPEN→OPENED on Open and CLOSE→CLOSED on Close; the second step of each happens
	/// only when its scale tween completes.
	/// </summary>
	private CanvasDialog.VIEW_STATE m_ViewState;

	/// <summary>
	/// When set, Close still shrinks the panel but keeps the canvas group visible and interactive
	/// and leaves the fade image untouched.
	/// </summary>
	private bool m_VisibleClosed;

	private RectTransform m_MyRectTrans;

	/// <summary>
	/// Indexed by SIZE_TYPE in declaration order: MIDIUM 650x400, LARGE 700x400, BATTLE_HELP
	/// 820x160; MAX has no entry.
	/// </summary>
	private readonly Vector2[] m_SizeTable = new Vector2[] { new Vector2 (650f, 400f), new Vector2 (700f, 400f), new Vector2 (820f, 160f) };

	private List<HyphenationJpn> m_HyphnationList;

	private List<CanvasButton> m_ButtonList;

	private Action m_OnPointerClick;

	private Action<bool> m_OnPointerClickIsYes;

	private Action<int> m_OnPointerClickIdx;

	private Color m_FadeColor;

	private readonly Color FADE_COLOR_DEFAULT = new Color (0f, 0f, 0f, 0.7f);

	private Image m_FadeImage;

	/// <summary>
	/// Can be called again on the same dialog: the first text and existing buttons are reused and
	/// repositioned instead of being recreated. Extra texts beyond the first are left alone.
	/// </summary>
	public void Init (string text, Vector3 text_pos, CanvasDialog.BTN_TYPE btn_type, Vector3 btn_pos, CanvasDialog.SIZE_TYPE size_type, Font _font = null)
	{
		// The panel sizeDelta is set to the table entry again on each call, so any height added
		// earlier by StretchDialogHeight is undone.
		m_BgRectTrans.sizeDelta = m_SizeTable [(int)size_type];
		Vector3 scale = m_BgRectTrans.localScale;
		// Awake and Close leave the panel at X scale 0. The scale is set to one while the text is
		// set up and restored afterwards, so the visible open or closed state does not change.
		m_BgRectTrans.localScale = Vector3.one;
		if (text != null) {
			if (m_HyphnationList != null && m_HyphnationList.Count > 0) {
				m_HyphnationList [0].transform.localPosition = text_pos;
				m_HyphnationList [0].SetText (text);
			} else {
				AddText (text, text_pos);
			}
			if (_font != null) {
				m_HyphnationList [0].GetComponent<Text>().font = _font;
			}
		}
		m_BgRectTrans.localScale = scale;
		List<int> active_button_idx = null;
		switch (btn_type) {
		case CanvasDialog.BTN_TYPE.OK:
				{
					active_button_idx = new List<int> ();
					active_button_idx.Add (0);
					if (m_ButtonList != null && m_ButtonList.Count > 0) {
						m_ButtonList [0].SetText (StringTable.Instance.GetText ("word_ok"), true);
						m_ButtonList [0].m_Rect.localPosition = btn_pos;
						m_ButtonList [0].SetButtonSprite (CanvasButton.SPRITE.NORMAL);
					} else {
						AddButton (StringTable.Instance.GetText ("word_ok"), btn_pos);
					}
					break;
				}
		case CanvasDialog.BTN_TYPE.YES_NO:
				{
					// Half of the button spacing. For MIDIUM with the default BTN_POS (0,-146),
					// YES sits at (-100,-146) and NO at (100,-146); LARGE uses 130 instead of 100.
					Vector3 btn_half_ofs = ((size_type != CanvasDialog.SIZE_TYPE.LARGE) ? BTN_WIDTH_OFS : BTN_WIDTH_OFS_LARGE) / 2f;
					active_button_idx = new List<int> ();
					active_button_idx.Add (0);
					active_button_idx.Add (1);
					if (m_ButtonList != null && m_ButtonList.Count > 0) {
						if (m_ButtonList.Count > 1) {
							m_ButtonList [0].SetText (StringTable.Instance.GetText ("word_yes"), true);
							m_ButtonList [0].m_Rect.localPosition = btn_pos - btn_half_ofs;
							m_ButtonList [0].SetButtonSprite (CanvasButton.SPRITE.DECIDE);
							m_ButtonList [1].SetText (StringTable.Instance.GetText ("word_no"), true);
							m_ButtonList [1].m_Rect.localPosition = btn_pos + btn_half_ofs;
							m_ButtonList [1].SetButtonSprite (CanvasButton.SPRITE.CANCEL);
						} else if (m_ButtonList.Count > 0) {
							m_ButtonList [0].SetText (StringTable.Instance.GetText ("word_yes"), true);
							m_ButtonList [0].m_Rect.localPosition = btn_pos - btn_half_ofs;
							m_ButtonList [0].SetButtonSprite (CanvasButton.SPRITE.DECIDE);
							AddButton (StringTable.Instance.GetText ("word_no"), btn_pos + btn_half_ofs);
						}
					} else {
						AddButton (StringTable.Instance.GetText ("word_yes"), btn_pos - btn_half_ofs);
						AddButton (StringTable.Instance.GetText ("word_no"), btn_pos + btn_half_ofs);
					}
					break;
				}
			case CanvasDialog.BTN_TYPE.TEXT_ONLY:
				break;
			default:
				Debug.LogWarning ("Not supported btn_type !!!!! btn_type:" + btn_type);
				break;
		}
		// Buttons whose index is not in the active list are destroyed. With one button kept for
		// OK, any second button from an earlier YES_NO setup is removed.
		if (m_ButtonList != null && m_ButtonList.Count > 0) {
			if (active_button_idx != null && active_button_idx.Count > 0) {
				active_button_idx.Sort ((int idx, int next) => {
					return next - idx;
				});
				for (int i = 0; i < active_button_idx.Count; i++) {
					Debug.Log ("<color=#ffffff>idx:" + active_button_idx [i] + "</color>");
				}
				// Walking from the end means RemoveAt never shifts an index that has not been
				// checked yet.
				for (int j = m_ButtonList.Count - 1; j >= 0; j--) {
					bool is_active = active_button_idx.Exists ((int idx) => {
						return idx == j;
					});
					if (!is_active) {
						UnityEngine.Object.Destroy (m_ButtonList [j].gameObject);
						m_ButtonList.RemoveAt (j);
					}
				}
			} else {
				// TEXT_ONLY, and unsupported types, leave the active list null, so every button is
				// destroyed and the list emptied.
				for (int k = m_ButtonList.Count - 1; k >= 0; k--) {
					UnityEngine.Object.Destroy (m_ButtonList [k].gameObject);
				}
				m_ButtonList.Clear ();
			}
		}
	}

	public enum VIEW_STATE
	{
		INIT,
		OPEN,
		OPENED,
		CLOSE,
		CLOSED
	}

	public enum BTN_TYPE
	{
		OK,
		YES_NO,
		TEXT_ONLY,
		MAX
	}

	public enum SIZE_TYPE
	{
		MIDIUM,
		LARGE,
		BATTLE_HELP,
		MAX
	}

	public void Init (string text, CanvasDialog.BTN_TYPE btn_type, CanvasDialog.SIZE_TYPE size_type = CanvasDialog.SIZE_TYPE.MIDIUM)
	{
		Init (text, FRONT_OFS, btn_type, BTN_POS, size_type, null);
	}

	public void SetSortingLayer (string sorting_layer_name)
	{
		// Each of these setters turns on overrideSorting, so the canvas stops inheriting sorting
		// from a parent canvas.
		m_Canvas.overrideSorting = true;
		m_Canvas.sortingLayerName = sorting_layer_name;
	}

	public void SetOrderInLayer (int order_in_layer)
	{
		m_Canvas.overrideSorting = true;
		m_Canvas.sortingOrder = order_in_layer;
	}

	public void SetDialogPosition (Vector2 pos)
	{
		m_BgRectTrans.anchoredPosition = pos;
	}

	public CanvasDialog.VIEW_STATE GetViewState ()
	{
		return m_ViewState;
	}

	/// <summary>
	/// Cancelling the running tween first stops a Close animation that is still in flight before
	/// its completion handler can run.
	/// </summary>
	public void Open ()
	{
		m_ViewState = CanvasDialog.VIEW_STATE.OPEN;
		m_CanvasGroup.interactable = true;
		m_CanvasGroup.blocksRaycasts = true;
		m_CanvasGroup.alpha = 1f;
		if (LeanTween.isTweening (m_BgRectTrans.gameObject)) {
			LeanTween.cancel (m_BgRectTrans.gameObject);
		}
		LeanTween.scale (m_BgRectTrans, Vector3.one, SCALE_TIME).setEase (LeanTweenType.easeOutBounce).setOnComplete (delegate {
			m_ViewState = CanvasDialog.VIEW_STATE.OPENED;
		});
		if (m_FadeImage != null) {
			if (LeanTween.isTweening (m_MyRectTrans.gameObject)) {
				LeanTween.cancel (m_MyRectTrans.gameObject);
			}
			// Fades the overlay from its current color to m_FadeColor, which carries the alpha set
			// by AddFade.
			LeanTween.color (m_MyRectTrans, m_FadeColor, SCALE_TIME);
		}
	}

	public void Close (Action on_complete = null)
	{
		m_ViewState = CanvasDialog.VIEW_STATE.CLOSE;
		if (LeanTween.isTweening (m_BgRectTrans.gameObject)) {
			LeanTween.cancel (m_BgRectTrans.gameObject);
		}
		// Shrinks only X to zero, collapsing the panel horizontally.
		LeanTween.scale (m_BgRectTrans, new Vector3 (0f, 1f, 1f), SCALE_TIME).setEase (LeanTweenType.easeOutExpo).setOnComplete (delegate {
			m_ViewState = CanvasDialog.VIEW_STATE.CLOSED;
			// Forces the exact end scale once the tween has finished.
			m_BgRectTrans.localScale = new Vector3 (0f, 1f, 1f);
			if (!m_VisibleClosed) {
				m_CanvasGroup.interactable = false;
				m_CanvasGroup.blocksRaycasts = false;
				m_CanvasGroup.alpha = 0f;
			}
			if (on_complete != null) {
				on_complete();
			}
		});
		if (m_FadeImage != null && !m_VisibleClosed) {
			if (LeanTween.isTweening (m_MyRectTrans.gameObject)) {
				LeanTween.cancel (m_MyRectTrans.gameObject);
			}
			LeanTween.color (m_MyRectTrans, new Color (m_FadeColor.r, m_FadeColor.g, m_FadeColor.b, 0f), SCALE_TIME);
		}
	}

	public void VisibleClosedEnable (bool enable)
	{
		m_VisibleClosed = enable;
	}

	/// <summary>
	/// Grows the panel only when the text's preferred height plus header and footer exceeds the
	/// current height. For example, with text 300 tall in a 400 panel, need_height is
	/// 300+30+120=450: the buttons move to y=-225+58=-167 and the panel becomes 450 tall. The panel
	/// never shrinks.
	/// </summary>
	public void StretchDialogHeight (int ref_text_idx = 0)
	{
		if (m_HyphnationList == null || ref_text_idx >= m_HyphnationList.Count) {
			Debug.LogWarning ("Failed StretchDialogHeight !!!!! idx:" + ref_text_idx);
			return;
		}
		ContentSizeFitter csf = m_HyphnationList [ref_text_idx].GetComponent<ContentSizeFitter> ();
		if (csf == null) {
			// A fitter is added on demand in preferred-height mode. An existing fitter keeps its
			// own settings.
			csf = m_HyphnationList [ref_text_idx].gameObject.AddComponent<ContentSizeFitter> ();
			csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		}
		// Recomputes the text's height immediately, so sizeDelta.y is current before it is read
		// below.
		csf.SetLayoutVertical ();
		RectTransform rectTransform = csf.GetComponent<RectTransform> ();
		Vector2 sizeDelta = m_BgRectTrans.sizeDelta;
		float need_height = rectTransform.sizeDelta.y + HEIGHT_DIALOG_HEAD + HEIGHT_DIALOG_FOOT;
		if (need_height > sizeDelta.y) {
			// With no button list there are no buttons to move.
			for (int i = 0; m_ButtonList != null && i < m_ButtonList.Count; i++) {
				m_ButtonList [i].m_Rect.anchoredPosition = new Vector2 (m_ButtonList [i].m_Rect.anchoredPosition.x, -(need_height * 0.5f) + BTN_OFS_DIALOG_STRETCH_BOTTOM);
			}
			m_BgRectTrans.sizeDelta = new Vector2 (m_BgRectTrans.sizeDelta.x, need_height);
		}
	}

	/// <summary>
	/// Returns the new text's index in the list, which GetText accepts. The list is created on
	/// first use.
	/// </summary>
	public int AddText (string text, Vector3 pos)
	{
		GameObject text_obj = UnityEngine.Object.Instantiate (m_DialogTextPrefab);
		text_obj.transform.SetParent (m_BgRectTrans, false);
		text_obj.transform.localPosition = pos;
		HyphenationJpn hyphenation = text_obj.GetComponent<HyphenationJpn> ();
		hyphenation.SetText (text);
		if (m_HyphnationList == null) {
			m_HyphnationList = new List<HyphenationJpn> ();
		}
		m_HyphnationList.Add (hyphenation);
		return m_HyphnationList.Count - 1;
	}

	public int AddText (string text)
	{
		return AddText (text, Vector3.zero);
	}

	/// <summary>
	/// Returns null and logs a warning when the index is out of range or the entry is null.
	/// </summary>
	public HyphenationJpn GetText (int idx)
	{
		if (m_HyphnationList != null && idx < m_HyphnationList.Count && m_HyphnationList [idx] != null) {
			return m_HyphnationList [idx];
		}
		Debug.LogWarning ("Failed GetText !!!!! texts:" + (m_HyphnationList != null ? m_HyphnationList.ToString () : "null") + " idx:" + idx);
		return null;
	}

	/// <summary>
	/// Registers OnPointerClick as the click handler and picks the sprite by checking which
	/// CanvasButton text list contains the label. A label found in none of them keeps the prefab's
	/// sprite.
	/// </summary>
	public int AddButton (string btn_text, Vector3 pos)
	{
		GameObject btn_obj = UnityEngine.Object.Instantiate (m_CanvasButtonPrefab);
		btn_obj.transform.SetParent (m_BgRectTrans, false);
		btn_obj.transform.localPosition = pos;
		CanvasButton button = btn_obj.GetComponent<CanvasButton>();
		button.m_EventBtn.SetPointerClickProc (OnPointerClick);
		button.SetText (btn_text, true);
		if (CanvasButton.NORMAL_BTN_TEXT.Contains (btn_text)) {
			button.SetButtonSprite (CanvasButton.SPRITE.NORMAL);
		} else if (CanvasButton.DECIDE_BTN_TEXT.Contains (btn_text)) {
			button.SetButtonSprite (CanvasButton.SPRITE.DECIDE);
		} else if (CanvasButton.CANCEL_BTN_TEXT.Contains (btn_text)) {
			button.SetButtonSprite (CanvasButton.SPRITE.CANCEL);
		}
		if (m_ButtonList == null) {
			m_ButtonList = new List<CanvasButton> ();
		}
		// Names are 1-based: the first button is DialogButton1, the second DialogButton2.
		// OnPointerClick parses this suffix back into a number.
		button.name = BTN_NAME + (m_ButtonList.Count + 1);
		m_ButtonList.Add (button);
		return m_ButtonList.Count - 1;
	}

	public CanvasButton GetButton (int idx)
	{
		if (m_ButtonList != null && idx < m_ButtonList.Count && m_ButtonList [idx] != null) {
			return m_ButtonList [idx];
		}
		Debug.LogWarning ("Failed GetButton !!!!! buttons:" + (m_ButtonList != null ? m_ButtonList.ToString () : "null") + " idx:" + idx);
		return null;
	}

	/// <summary>
	/// The three overloads are mutually exclusive: installing one clears the other two, so a click
	/// reaches only the last callback set.
	/// </summary>
	public void SetOnClickProc (Action proc)
	{
		m_OnPointerClick = proc;
		m_OnPointerClickIsYes = null;
		m_OnPointerClickIdx = null;
	}

	public void SetOnClickProc (Action<bool> proc)
	{
		m_OnPointerClick = null;
		m_OnPointerClickIsYes = proc;
		m_OnPointerClickIdx = null;
	}

	public void SetOnClickProc (Action<int> proc)
	{
		m_OnPointerClick = null;
		m_OnPointerClickIsYes = null;
		m_OnPointerClickIdx = proc;
	}

	public void AddFade ()
	{
		AddFade (FADE_COLOR_DEFAULT);
	}

	/// <summary>
	/// Adds the fade Image to this object once and starts it fully transparent. Open then fades it
	/// in, and a later call only changes the color.
	/// </summary>
	public void AddFade (Color color)
	{
		if (m_FadeImage == null) {
			m_FadeImage = base.gameObject.AddComponent<Image> ();
		}
		m_FadeColor = color;
		m_FadeImage.color = new Color (color.r, color.g, color.b, 0f);
		// Moves this object to the end of its parent's children, so it draws after its siblings.
		m_FadeImage.transform.SetAsLastSibling ();
	}

	private void Awake ()
	{
		m_MyRectTrans = base.gameObject.GetComponent<RectTransform> ();
		// Starts collapsed, so the dialog is hidden until Open scales it up.
		m_BgRectTrans.localScale = new Vector3 (0f, 1f, 1f);
	}

	private void OnPointerClick (GameObject obj, BaseEventData event_data)
	{
		// Clicks from objects whose names lack the button prefix are only logged.
		if (obj.name.IndexOf (BTN_NAME) != -1) {
			if (m_OnPointerClick != null) {
				m_OnPointerClick();
			}
			// For DialogButton2 this yields 2. A suffix that is not a number makes int.Parse throw
			// a FormatException.
			int btn_no = int.Parse (obj.name.Replace (BTN_NAME, string.Empty));
			if (m_OnPointerClickIsYes != null) {
				// Button 1 is the YES button in the YES_NO layout, so it reports true and every
				// other number reports false.
				m_OnPointerClickIsYes (btn_no == 1);
			}
			if (m_OnPointerClickIdx != null) {
				// Receives the 1-based button number, not the list index.
				m_OnPointerClickIdx (btn_no);
			}
		} else {
			Debug.LogWarning ("OnPointerClick name:" + obj.name);
		}
	}
}
