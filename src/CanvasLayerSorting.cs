using UnityEngine;

/** 
* @file		CanvasLayerSorting.cs
* @brief	画面UIのCanvas周りを使用しているスクリプトの親
* @date		2017-03-20
*/

public class CanvasLayerSorting : MonoBehaviour
{
	[SerializeField]
	public Canvas m_Canvas;		//!< キャンバスUI

	/** ソートさせるレイヤーを変更する　CS(1) */
	public void SetSortingLayer( string sorting_layer_name )
	{
		// Turning on overrideSorting makes this canvas sort on its own, not with its parent.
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
