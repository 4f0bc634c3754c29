/*
 * Limits which touches reach this object's UI graphics through Unity's ICanvasRaycastFilter: a hit
 * counts only if the current filter accepts the point. FilterRect and FilterCircle share
 * FilterBase. FilterBase converts the screen point to world space on the plane of m_RectTrans. It
 * holds either an offset from that transform's centre or, after EnableOriginPos(true), an absolute
 * position. Callers build a filter, give it a RectTransform and a shape, and pass it to SetFilter;
 * with no filter, or with the flag off, every hit is accepted.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャンバスレイキャストフィルタ.
/// </summary>
internal class CanvasRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    public abstract class FilterBase
    {
        /// <summary>
        /// タッチ判定用の座標を考慮するかどうか false: 指定したRectTransの中心からの距離で判定する, true: 今はScreen基準でしか考慮しないため未サポート.
        /// </summary>
        protected bool m_UseWorldPos;

        /// <summary>
        /// 座標.
        /// </summary>
        protected Vector2 m_Pos;

        /// <summary>
        /// 基準点とするRectTrans.
        /// </summary>
        protected RectTransform m_RectTrans;

        /// <summary>
        /// フィルタリング.
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="eventCamera"></param>
        /// <returns></returns>
        public abstract bool Filter(Vector2 sp, Camera eventCamera);

        /// <summary>
        /// Converts a touch to world space, projecting onto the plane of m_RectTrans when it is set; a
        /// Screen Space Overlay canvas passes a null camera, where screen space is world space.
        /// </summary>
        protected Vector2 ScreenToWorld(Vector2 sp, Camera eventCamera)
        {
            // Starts from the raw screen point, which is returned unchanged when there is neither
            // a rect to project onto nor a camera.
            Vector2 vPos = sp;
            Vector3 wPos;
            if (m_RectTrans != null && RectTransformUtility.ScreenPointToWorldPointInRectangle(m_RectTrans, sp, eventCamera, out wPos))
            {
                vPos = wPos;
            }
            else if (eventCamera != null)
            {
                vPos = eventCamera.ScreenToWorldPoint(sp);
            }
            return vPos;
        }

        /// <summary>
        /// 基準点とする場合のRectTrans.
        /// </summary>
        /// <param name="rect"></param>
        public void SetRectTransform(RectTransform rect)
        {
            m_RectTrans = rect;
        }

        /// <summary>
        /// RectTransformを基準とするのではなくWorldの座標としてタッチ判定を行う場合.
        /// </summary>
        /// <param name="enable"></param>
        public void EnableOriginPos(bool enable)
        {
            m_UseWorldPos = enable;
        }

        /// <summary>
        /// ギズモ描画.
        /// </summary>
        public virtual void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            m_RectTrans.DrawGizmoRect(true, default(Color));
        }
    }

    /// <summary>
    /// レイフィルター用Rect.
    /// </summary>
    public class FilterRect : FilterBase
    {
        private Vector2 m_Size;

        public void SetRect(Rect rect)
        {
            // Here m_Pos is the rect's lower-left corner, used as is only with world positioning
            // on; otherwise it is added as an offset to the centred rect.
            m_Pos = rect.position;
            m_Size = rect.size;
        }

        /// <summary>
        /// サイズを指定して、原点を中心としたRectを作成.
        /// </summary>
        /// <param name="size"></param>
        public void SetSize(Vector2 size)
        {
            SetSize(size, Vector2.zero);
        }

        /// <summary>
        /// 原点中心のRect(原点は背景RectTransのセンター) m_RectTransはこのスクリプトがアタッチされているインスタンスの一番NaviGroupに成っているHogeGroupだと気をつける、できれば一旦の背景を適当にinstantiateしてそいつのRectTransform.
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <param name="pos">オフセット</param>
        public void SetSize(Vector2 size, Vector2 pos)
        {
            m_Pos = pos;
            m_Size = size;
        }

        /// <summary>
        /// タッチ判定.
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="eventCamera"></param>
        /// <returns></returns>
        public override bool Filter(Vector2 sp, Camera eventCamera)
        {
            // The rect is rebuilt on every test, so it follows m_RectTrans when that moves.
            Rect filterRect = GetRect();
            Vector2 vPos = ScreenToWorld(sp, eventCamera);
            return filterRect.Contains(vPos);
        }

        private Rect GetRect()
        {
            Rect filterRect;
            filterRect = new Rect();
            filterRect.size = m_Size;

            if (m_UseWorldPos == true)
            {
                filterRect.position = m_Pos;
            }
            else
            {
                // Finds the centre of m_RectTrans and places a box of m_Size around it, shifted by
                // m_Pos. Position (100,200), pivot (0.5,0.5) and sizeDelta (400,300) give corner
                // (-100,50) and centre (100,200); with size (80,60) the box spans (60,170) to
                // (140,230). sizeDelta is in local units and position in world space, so the two
                // agree only at a world scale of 1.
                Vector2 pos = m_RectTrans.position;
                pos.x -= (m_RectTrans.pivot.x * m_RectTrans.sizeDelta.x);
                pos.y -= (m_RectTrans.pivot.y * m_RectTrans.sizeDelta.y);
                pos += m_RectTrans.sizeDelta * 0.5f;
                pos.x -= m_Size.x / 2f;
                pos.y -= m_Size.y / 2f;

                pos += m_Pos;
                filterRect.position = pos;
            }
            return filterRect;
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();
            Gizmos.color = Color.red;
            GetRect().DrawGizmoRect(false);
        }
    }

    public class FilterCircle : FilterBase
    {
        private float m_Radius;

        public void SetRadius(float radius)
        {
            m_Radius = radius;
        }

        public void SetPos(Vector2 pos)
        {
            m_Pos = pos;
        }

        /// <summary>
        /// タッチ判定.
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="eventCamera"></param>
        /// <returns></returns>
        public override bool Filter(Vector2 sp, Camera eventCamera)
        {
            Vector2 vPos = ScreenToWorld(sp, eventCamera);
            // Compares squared distances to avoid a square root; the test is strict, so a point
            // exactly on the edge is rejected.
            return (GetPos() - vPos).sqrMagnitude < Mathf.Pow(m_Radius, 2f);
        }

        private Vector2 GetPos()
        {
            if (m_UseWorldPos == true)
            {
                return m_Pos;
            }
            else
            {
                // Same centre calculation as FilterRect but without the half-size shift, since
                // m_Pos offsets the circle's centre directly.
                Vector2 pos = m_RectTrans.position;
                pos.x -= (m_RectTrans.pivot.x * m_RectTrans.sizeDelta.x);
                pos.y -= (m_RectTrans.pivot.y * m_RectTrans.sizeDelta.y);
                pos += m_RectTrans.sizeDelta * 0.5f;
                pos += m_Pos;
                return pos;
            }
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(GetPos(), m_Radius);
        }
    }

    [SerializeField] private bool m_DrawGizmosFilter;

    private FilterBase m_Filter;

    /// <summary>
    /// フィルタ有効フラグ.
    /// </summary>
    [SerializeField]
    private bool m_FilterEnable = true;

    /// <summary>
    /// The filter is kept by reference, so later shape changes on it take effect here at once.
    /// </summary>
    public void SetFilter(FilterBase filter)
    {
        m_Filter = filter;
    }

    public void SetFilterEnable(bool enable)
    {
        m_FilterEnable = enable;
    }

    /// <summary>
    /// フィルタリング処理.
    /// </summary>
    /// <param name="sp">ＳＰ.</param>
    /// <param name="eventCamera">イベントカメラ.</param>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // Accepts every point when filtering is off or no filter is set.
        if (m_FilterEnable == true && m_Filter != null)
        {
            return m_Filter.Filter(sp, eventCamera);
        }
        return true;
    }
}
