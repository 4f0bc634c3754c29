/*
 * Debug component holding a RectTransform reference, with a static helper that prints a
 * RectTransform's rect, positions, sizeDelta, anchors and pivot to the Unity console, one log line
 * per value.
 */
using UnityEngine;
using System.Diagnostics;		// StackFrameを使用するので必要
using System.Text;				// Encodingを使用するので必要。
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;				// Select()を使用するので必要
using LitJson;

class RectTransformParameterView : MonoBehaviour
{
	public RectTransform m_RectTrans;

	/// <summary>
	/// Falls back to the RectTransform on the same GameObject when none was assigned; OutputLog
	/// does not read this field.
	/// </summary>
	void Awake ()
	{
		if( null == m_RectTrans ) {
			m_RectTrans = GetComponent<RectTransform>();
		}
	}
	
	public static void OutputLog(RectTransform rect_trans)
	{
		UnityEngine.Debug.Log("Tns.r.pos" + rect_trans.rect.position);
		UnityEngine.Debug.Log("Tns.r.size" + rect_trans.rect.size);
		UnityEngine.Debug.Log("Tns.pos" + rect_trans.position);
		UnityEngine.Debug.Log("Tns.lPos" + rect_trans.localPosition);
		UnityEngine.Debug.Log("Tns.sizDel" + rect_trans.sizeDelta);
		UnityEngine.Debug.Log("Tns.ancd_pos" + rect_trans.anchoredPosition);
		UnityEngine.Debug.Log("Tns.anc_min" + rect_trans.anchorMin);
		UnityEngine.Debug.Log("Tns.anc_max" + rect_trans.anchorMax);
		UnityEngine.Debug.Log("Tns.pivot" + rect_trans.pivot);
	}
}
