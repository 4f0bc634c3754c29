using UnityEngine;
using UnityEngine.EventSystems;
using System;

/// <summary> ウェブビューのタッチイベント処理 </summary>
public class EventWebview	:	MonoBehaviour
							, IPointerEnterHandler
							, IPointerExitHandler
{
	#region メンバ変数
	//--------------------------------------------------------------------------
	//! @brief メンバ変数
	//--------------------------------------------------------------------------
	/// <summary> ポインタエンター </summary>
	Action m_PointerEnterProc;
	/// <summary> ポインタエグジット </summary>
	Action m_PointerExitProc;
	/// <summary> ポインターオーバー </summary>
	Action<bool> m_PointerOverProc;
	/// <summary> ポインタが入っているフラグ </summary>
	bool m_IsEnter;
	#endregion


	#region Unity提供メソッド
	//--------------------------------------------------------------------------
	//! @brief Unity提供メソッド
	//--------------------------------------------------------------------------
	/// <summary>
	/// ポインタエンター時の設定
	/// </summary>
	public void SetPointerEnterProc( Action proc )
	{
		// A single callback: each call replaces the previous one, and null clears it.
		m_PointerEnterProc = proc;
	}

	/// <summary>
	/// ポインタエグジット時の設定
	/// </summary>
	public void SetPointerExitProc( Action proc )
	{
		m_PointerExitProc = proc;
	}

	/// <summary>
	/// ポインターオーバー時の設定
	/// </summary>
	public void SetPointerOverProc( Action<bool> proc )
	{
		m_PointerOverProc = proc;
	}

	/// <summary>
	/// ポインタエンター時の処理
	/// </summary>
	public void OnPointerEnter( PointerEventData event_data)
	{
		// The flag is read by Update, so the over callback reports true from the next frame on.
		m_IsEnter = true;
		if( m_PointerEnterProc != null )
		{
			m_PointerEnterProc();
		}
	}

	/// <summary>
	/// ポインタエグジット時の処理
	/// </summary>
	public void OnPointerExit( PointerEventData event_data)
	{
		m_IsEnter = false;
		if( m_PointerExitProc != null )
		{
			m_PointerExitProc();
		}
	}

	/// <summary>
	/// 更新時の処理
	/// </summary>
	void Update()
	{
		if( m_PointerOverProc != null )
		{
			// Called every frame with the current state, not only when the state changes.
			m_PointerOverProc( m_IsEnter );
		}
	}

	#endregion

}
