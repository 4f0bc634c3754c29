/*
 * Sizes and anchors a filler RectTransform against one edge of the canvas. It covers the space
 * that the SCREEN_W by SCREEN_H layout leaves uncovered on the current screen. SetSide first works
 * out the filler's thickness from the screen aspect ratio and an optional scale. It then places
 * the rect on the chosen edge with a localScale of 2.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バックグラウンドが満たされる幅に残りの背景を生成
/// </summary>
internal class BackgroungFill : MonoBehaviour
{
    [SerializeField] private RectTransform m_MyRect = null;

    public enum SIDE
    {
        NONE,
        UP,
        DOWN,
        LEFT,
        RIGHT,
        MOST_UP,
        MOST_DOWN,
    }
    public void SetSide(SIDE side, RectTransform canvas_rect, Vector3? scale_null = null, bool is_anchor = false)
    {
        Vector3 scale = scale_null != null ? (Vector3)scale_null : Vector3.one;

        float adjust = 0f;
        // A null scale becomes Vector3.one and skips this branch. With a non-unit scale, only
        // DOWN, LEFT and RIGHT get a thickness; UP, MOST_UP and MOST_DOWN keep adjust at 0.
        if (scale != Vector3.one)
        {
            if (side == SIDE.DOWN)
            {
                if (is_anchor)
                {
                    // With is_anchor, the DOWN thickness is a quarter of the height lost to
                    // scale.y instead of a half.
                    adjust = GameDefine.SCREEN_H * (1.0f - scale.y) * 0.25f;
                }
                else
                {
                    adjust = GameDefine.SCREEN_H * (1.0f - scale.y) * 0.5f;
                }
            }
            else if (side == SIDE.LEFT || side == SIDE.RIGHT)
            {
                // Mapping the screen height to SCREEN_H makes curr_width the visible width in
                // layout units. The 0.25 factor splits the surplus between two sides, then halves
                // it again for the localScale of 2 applied below.
                float curr_aspect = (float)Screen.width / Screen.height;
                float curr_width = curr_aspect * GameDefine.SCREEN_H;
                adjust = ((curr_width - GameDefine.SCREEN_W) * 0.25f) + 1f;
                adjust += GameDefine.SCREEN_W * (1f - scale.x) * 0.25f;
            }
        }
        else
        {
            if (side == SIDE.UP || side == SIDE.DOWN)
            {
                float curr_aspect = (float)Screen.height / Screen.width;
                float curr_height = curr_aspect * GameDefine.SCREEN_W;
                // Here scale.y is 1. Example: a screen twice as tall as it is wide gives
                // curr_height = 2 * SCREEN_W, so adjust = (2 * SCREEN_W - SCREEN_H) * 0.25.
                adjust = (curr_height - GameDefine.SCREEN_H * scale.y) * 0.25f;
            }
            else if (side == SIDE.LEFT || side == SIDE.RIGHT)
            {
                float curr_aspect = (float)Screen.width / Screen.height;
                float curr_width = curr_aspect * GameDefine.SCREEN_H;
                adjust = (curr_width - GameDefine.SCREEN_W * scale.x) * 0.25f + 1;
            }
            else if (side == SIDE.MOST_UP || side == SIDE.MOST_DOWN)
            {
                float curr_aspect = (float)Screen.height / Screen.width;
                float curr_height = curr_aspect * GameDefine.SCREEN_W;
                // MOST_UP and MOST_DOWN measure the surplus against a height of three quarters of
                // SCREEN_W instead of SCREEN_H.
                adjust = (curr_height - GameDefine.SCREEN_W * scale.x * 3f / 4f) * 0.25f;
            }
        }

        // Reset first so that NONE ends with a zero size. NONE leaves pivot and localScale
        // unchanged.
        m_MyRect.sizeDelta = Vector2.zero;
        switch (side)
        {
            case SIDE.NONE:
                m_MyRect.anchorMin = m_MyRect.anchorMax = Vector2.zero;
                break;
            case SIDE.UP:
            case SIDE.MOST_UP:
                // The anchors span the middle half of the edge. The localScale of 2 stretches that
                // span to the full edge, which is why sizeDelta carries the halved thickness.
                m_MyRect.anchorMin = new Vector2(0.25f, 1f);
                m_MyRect.anchorMax = new Vector2(0.75f, 1f);
                m_MyRect.pivot = new Vector2(0.5f, 1);
                m_MyRect.sizeDelta = new Vector2(0, adjust);
                m_MyRect.localScale = new Vector3(2, 2, 1);
                break;
            case SIDE.DOWN:
            case SIDE.MOST_DOWN:
                m_MyRect.anchorMin = new Vector2(0.25f, 0f);
                m_MyRect.anchorMax = new Vector2(0.75f, 0f);
                m_MyRect.pivot = new Vector2(0.5f, 0);
                m_MyRect.sizeDelta = new Vector2(0, adjust);
                m_MyRect.localScale = new Vector3(2, 2, 1);
                break;
            case SIDE.LEFT:
                m_MyRect.anchorMin = new Vector2(0f, 0.25f);
                m_MyRect.anchorMax = new Vector2(0f, 0.75f);
                m_MyRect.pivot = new Vector2(0f, 0.5f);
                m_MyRect.sizeDelta = new Vector2(adjust, 0);
                m_MyRect.localScale = new Vector3(2, 2, 1);
                break;
            case SIDE.RIGHT:
                m_MyRect.anchorMin = new Vector2(1f, 0.25f);
                m_MyRect.anchorMax = new Vector2(1f, 0.75f);
                m_MyRect.pivot = new Vector2(1f, 0.5f);
                m_MyRect.sizeDelta = new Vector2(adjust, 0);
                m_MyRect.localScale = new Vector3(2, 2, 1);
                break;
        }
    }
}
