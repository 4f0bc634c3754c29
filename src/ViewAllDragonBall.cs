/*
 * Displays a set of dragon ball slots on a canvas, keeps their sorting in step with the canvas,
 * and animates a newly gained ball dropping into its slot. Clicks from the event system are passed
 * to an optional callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class ViewAllDragonBall : MonoBehaviour, IPointerClickHandler {
	[SerializeField] private Canvas m_Canvas;           // キャンバス
	[SerializeField] private GameObject m_DragonBallPrefab;           // ドラゴンボール
    [SerializeField] private DragonBall[] m_DragonBalls;              // ドラゴンボール群
	private bool m_IsPlayGetAnim;								     // アニメーションフラグ
	private System.Action m_OnPointerClick;	// ポインタ

	//ソートレイヤーの設定
    public void SetSortingLayer(string sorting_layer_name)
    {
        m_Canvas.overrideSorting = true;
        m_Canvas.sortingLayerName = sorting_layer_name;

        if(m_DragonBalls != null)
        {
            foreach(DragonBall dragon in m_DragonBalls)
            {
                dragon.SetSortingLayerName(sorting_layer_name);
            }
        }
    }

    //レイヤー値の設定
    public void SetOrderInLayer(int order_in_layer)
    {
        m_Canvas.overrideSorting = true;
		m_Canvas.sortingOrder = order_in_layer;

		if (m_DragonBalls != null)
		{
			foreach (DragonBall dragon in m_DragonBalls)
			{
				dragon.SetOederInLayer(order_in_layer);
			}
		}
    }

    /// <summary>
    /// Each entry is a star count from 1 upward and lights the slot at index star-1, e.g. star 3
    /// lights m_DragonBalls[2]; values outside the array throw.
    /// </summary>
    public void SetDragonBalls(List<int> balls)
    {
        foreach(int star in balls)
        {
            m_DragonBalls[star - 1].SetStar(star);
        }
    }

	// ドラゴンボールを取得したアニメーションを再生
	public void PlayGetAnimation(int star){
		// A separate copy falls from 700 units above its target slot over two seconds; the slot is
		// lit and the copy destroyed only when the tween completes.
		GameObject get_db = Instantiate (m_DragonBallPrefab);
		get_db.transform.SetParent (this.transform, false);
		DragonBall db = get_db.GetComponent<DragonBall> ();
		db.SetStar (star);
        db.StartEffectScale(true);
		// Uses a fixed order of 75 rather than the order given to SetOrderInLayer.
		db.SetOederInLayer(75);

		// Stays true until the tween completes; IsGetDragonBallPlaying reports it so callers can
		// wait for the drop to finish.
		m_IsPlayGetAnim = true;
		get_db.transform.position = m_DragonBalls [star - 1].transform.position + new Vector3 (0, 700, 0);
		LeanTween.move (get_db, m_DragonBalls [star - 1].transform.position, 2.0f)
			.setEase (LeanTweenType.easeOutElastic)
			.setOnComplete (() => {
				 m_DragonBalls [star - 1].SetStar (star);
				Destroy (get_db);
				m_IsPlayGetAnim = false;
			});
	}

	// ドラゴンボールView上に表示中アニメーション取得
	public bool IsGetDragonBallPlaying(){
		return m_IsPlayGetAnim;
	}
		
	// ポインタのセット
	public void SetOnPointerClick(System.Action on_pointer_click) {
		m_OnPointerClick	= on_pointer_click;
	}

	// ポインタクリック時通知
	public void OnPointerClick(PointerEventData eventData) {
		if(m_OnPointerClick != null) {
			m_OnPointerClick();
		}
	}
}
