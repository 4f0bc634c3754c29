/*
 * Exposes the Canvas of a FadeGUI screen fade and lets callers override its sorting layer and
 * order.
 */
using UnityEngine;
using UnityEngine.UI;

/** 
* @file		CanvasFadeGUI.cs
* @brief	画面フェード
* @date		2017-03-08
*/

public class CanvasFadeGUI : FadeGUI {

	[SerializeField]
	Canvas m_Canvas;

	public Canvas GetCanvas()
	{
		return m_Canvas;
	}
	/** ソートさせるレイヤーを変更する　CS(1) */
	public void SetSortingLayer( string sorting_layer_name )
	{
		// Both setters enable overrideSorting, so the values set apply instead of a parent
		// Canvas's.
		m_Canvas.overrideSorting = true;
		m_Canvas.sortingLayerName = sorting_layer_name;
	}
	/** レイヤー内のソートオーダーを変更する CS(1) */
	public void SetOrderInLayer( int order_in_layer )
	{
		m_Canvas.overrideSorting = true;
		m_Canvas.sortingOrder = order_in_layer;		// ソートオーダーを強制する
	}
}
