/*
 * Places three background fill panels around the battle view. UpdateLayout first reads the
 * battle-bounds panel's scale. When that scale is not one, the fills go on the left, right and
 * bottom sides with that scale. Otherwise the bottom fill is cleared and the two side fills depend
 * on the screen-size type.
 */
using UnityEngine;

namespace Battle
{
	public class FillCanvas : MonoBehaviour
	{
		// ----------------------------------------
		/* ステートス変数定義 */

		/* シリアライズ変数初期化 */
		[SerializeField]
		private Canvas m_Canvas;

		[SerializeField]
		private RectTransform m_MyRect;

		[SerializeField]
		private BackgroungFill m_BackgroungFill1;
		[SerializeField]
		private BackgroungFill m_BackgroungFill2;
		[SerializeField]
		private BackgroungFill m_BackgroungFill3;

		[SerializeField]
		private RectTransform m_BackgroundFillRect1;
		[SerializeField]
		private RectTransform m_BackgroundFillRect2;
		[SerializeField]
		private RectTransform m_BackgroundFillRect3;
		// ----------------------------------------
		/* メソッド定義 */

		/// <summary>
		///  CanvasにCameraを紐づける。
		/// </summary>
		public void SetCamera( Camera cam )
		{
			m_Canvas.worldCamera = cam;
		}

		public void UpdateLayout(BattleScene.SCREEN_SIZE_TYPE size)
		{
			Vector3 bb_scale = Field.Instance.m_BattleBoundsPanelRectTrans.localScale;
			// Unity's Vector3 equality is approximate, so a scale that differs from one only by a
			// tiny rounding error counts as unscaled.
			if (bb_scale != Vector3.one)
			{
				m_BackgroungFill1.SetSide(BackgroungFill.SIDE.LEFT, m_MyRect, bb_scale);
				m_BackgroungFill2.SetSide(BackgroungFill.SIDE.RIGHT, m_MyRect, bb_scale);
				m_BackgroungFill3.SetSide(BackgroungFill.SIDE.DOWN, m_MyRect, bb_scale);
				return;
			}
			else
			{
				m_BackgroungFill3.SetSide(BackgroungFill.SIDE.NONE, m_MyRect);

				switch (size)
				{
				case BattleScene.SCREEN_SIZE_TYPE.WIDTH_LONG:
					float aspect_now = (float)Screen.width / Screen.height;
					float aspect_hd = (float)1280.0f / (float)720.0f;

					// Example: 1920x1080 gives 1.777…, equal to 1280/720, so no side fills are
					// shown. 2400x1080 gives about 2.22, so the left and right fills are shown.
					if ( aspect_now <= aspect_hd )
					{
						m_BackgroungFill1.SetSide(BackgroungFill.SIDE.NONE, m_MyRect);
						m_BackgroungFill2.SetSide(BackgroungFill.SIDE.NONE, m_MyRect);
					}
					else
					{
						m_BackgroungFill1.SetSide(BackgroungFill.SIDE.LEFT, m_MyRect);
						m_BackgroungFill2.SetSide(BackgroungFill.SIDE.RIGHT, m_MyRect);
					}
					break;

				case BattleScene.SCREEN_SIZE_TYPE.STRETCH:
					m_BackgroungFill1.SetSide(BackgroungFill.SIDE.NONE, m_MyRect);
					m_BackgroungFill2.SetSide(BackgroungFill.SIDE.NONE, m_MyRect);
					break;

				// A tall screen reuses the same two fills, but at the top and bottom.
				case BattleScene.SCREEN_SIZE_TYPE.HEIGHT_LONG:
					m_BackgroungFill1.SetSide(BackgroungFill.SIDE.MOST_UP, m_MyRect);
					m_BackgroungFill2.SetSide(BackgroungFill.SIDE.MOST_DOWN, m_MyRect);
					break;
				}
			}
		}

		/// <summary>
		/// 背景の枠の横幅を返す
		/// </summary>
		/// <returns>背景の枠の横幅</returns>
		public float GetWidth()
		{
			// Reads only the first fill's rect, in its local units.
			return m_BackgroundFillRect1.rect.width;
		}
	}
}
