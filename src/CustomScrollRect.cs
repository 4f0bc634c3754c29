/*
 * Extends ScrollRect with pointer-speed tracking and tweened page scrolling. While the first mouse
 * button is held, Update queues per-frame pointer speeds. OnPointerDown clears that queue and may
 * reset velocity, and OnPointerUp averages it to drop inertia after a slow release. The
 * StartAutoScroll methods store a direction, and StartScroll tweens the content one viewport size
 * with LeanTween. While a direction is set, velocity is zeroed each frame and LateUpdate lifts
 * movement limits. SetScrollStop blocks dragging and the base LateUpdate until the next press.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class CustomScrollRect : ScrollRect,IPointerDownHandler,IPointerUpHandler
{
    public enum AUTO_SCROLL{
        NONE = 0x0,
        LEFT = 0x1,
        RIGHT = 0x2,
        UP = 0x3,
        DOWN = 0x4,
        OTHER = 0x5
    }

    [SerializeField]
    [Range(0.0f,1.0f)]
    private float m_AutoScrollOverRatio = 0.25f;

    private const MovementType DEFAULT_MOVEMENT_TYPE = MovementType.Elastic;
    private const float DEFAULT_ELASTICITY = 0.1f;
    private const bool DEFAULT_INERTIA = true;
    private const float DEFAULT_DECELERATEION_RATE = 0.2f;
    private const float DEFAULT_SCROLL_SENSITIVITT = 100.0f;
    private const bool DEFAULT_INPUT_VELOCITY_RESET = true;
    private const bool DEFAULT_CLEAR_VELOCITY_SLOW_STOP = true;

    [SerializeField]
    public RectTransform m_MyRect;      //自身のRectTransform

    [SerializeField]
    private bool m_InputVelocityReset;              //入力開始時に速度リセットを行うか（TRUE:リセットあり、FALSE:慣性が優先される）

    [SerializeField]
    private bool m_ClearVelocitySlowStop;
    [SerializeField]
    private int m_InputCacheNum;
    /// <summary>
    /// Pointer speeds along the scrolling axis, oldest first; filled in Update, cleared on pointer
    /// down, drained on pointer up.
    /// </summary>
    private Queue<float> m_InputDelta = new Queue<float>();
    /// <summary>
    /// float.MinValue means no sample since pointer down, so the first frame stores a position
    /// without adding a speed.
    /// </summary>
    private float m_lastPos;

    private bool m_IsStopVelocity;                  //慣性による移動を停止
    private bool m_IsScrollStop;                    //入力による移動の停止

    private AUTO_SCROLL m_AutoScroll;

    public void StartAutoScrollLeft(){
        m_AutoScroll = AUTO_SCROLL.LEFT;
        StartScroll();
    }

    public void StartAutoScrollRight(){
        m_AutoScroll = AUTO_SCROLL.RIGHT;
        StartScroll();
    }

    public void StartAutoScrollUp(){
        m_AutoScroll = AUTO_SCROLL.UP;
        StartScroll();
    }

    public void StartAutoScrollDown(){
        m_AutoScroll = AUTO_SCROLL.DOWN;
        StartScroll();
    }

    /// <summary>
    /// Starts no tween, so the direction stays set until ClearAutoScroll or a pointer down during a
    /// content tween.
    /// </summary>
    public void StartAutoScrollOther(){
        m_AutoScroll = AUTO_SCROLL.OTHER;
    }

    public void ClearAutoScroll(){
        m_AutoScroll = AUTO_SCROLL.NONE;
    }

    public bool IsStopVelocity() { return m_IsStopVelocity; }
    public void SetScrollStop(bool stop) { m_IsScrollStop = stop; }

    //表示位置を変更
    public void SetContentAnchoredPos(Vector2 pos) {
        SetContentAnchoredPosition(pos);
    }

    public void OnPointerDown(PointerEventData event_data) {
        //ドラック開始
        if (m_InputVelocityReset) {
            if (velocity.sqrMagnitude > 200) {
                m_IsStopVelocity = true;     //暫定対応！ドラッグでの加速が移動しなくなっているため
            }
            else { m_IsStopVelocity = false; }
        }
        else { m_IsStopVelocity = false; }
        
        if (m_InputVelocityReset) { velocity = Vector2.zero; }
        // Touching during an auto scroll cancels the tween and ends the auto scroll, leaving the
        // content where it is.
        if(m_AutoScroll != AUTO_SCROLL.NONE && content != null && LeanTween.isTweening(content.gameObject)){
            m_AutoScroll = AUTO_SCROLL.NONE;
            LeanTween.cancel(content.gameObject);
        }

        m_InputDelta.Clear();
        m_lastPos = float.MinValue;
        m_IsScrollStop = false;
    }

    public void OnPointerUp(PointerEventData event_data) {

        if (m_ClearVelocitySlowStop) {
            //スクロールがゆっくり停止するように推移の平均値で判断
            if (m_InputDelta.Count <= 3) { velocity = Vector2.zero; }   //入力不足なので初期化
            else {
                float avg = 0;
                // Averaging drains the queue: speeds 400, -200, 500 and 900 average 400, under
                // 600, so velocity is zeroed.
                int num = m_InputDelta.Count;
                while (m_InputDelta.Count > 0) { avg += m_InputDelta.Dequeue(); }
                avg /= num;
                avg = Mathf.Abs(avg);
                if (avg < 600) {    //仮で数値セット
                    velocity = Vector2.zero;
                }
            }
        }
    } 
    
    public  override void OnBeginDrag(  PointerEventData eventData){ base.OnBeginDrag(eventData); }
    public override void OnEndDrag( PointerEventData eventData){base.OnEndDrag(eventData);}

    public override void OnDrag( PointerEventData eventData){
        // m_IsScrollStop is reset at each pointer down, so a stop set mid-drag lasts only until
        // the next press.
        if(!m_IsScrollStop){ base.OnDrag(eventData); }
    }



    /// <summary>
    /// These values are set after serialization, so they replace the inspector's settings for these
    /// fields.
    /// </summary>
    protected override void Awake(){
        base.Awake();
        movementType = DEFAULT_MOVEMENT_TYPE;
        elasticity = DEFAULT_ELASTICITY;
        inertia = DEFAULT_INERTIA;
        decelerationRate = DEFAULT_DECELERATEION_RATE;
        scrollSensitivity = DEFAULT_SCROLL_SENSITIVITT;
        m_InputVelocityReset = DEFAULT_INPUT_VELOCITY_RESET;
        m_ClearVelocitySlowStop = DEFAULT_CLEAR_VELOCITY_SLOW_STOP;
    }

    protected virtual void Update() {
        AutoScrollUpdate();
        if (Input.GetMouseButton(0)) {
            Vector2 pos = Vector2.zero;
            pos = (Input.touchCount > 0) ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
            pos = CPositionConvert.ConvertRealToVirtualScreen(pos);

            float val = 0;
            // Samples y when only vertical scrolling is on and x when only horizontal is on; with
            // both on val stays 0, with both off it is x.
            if (!horizontal) { val = pos.y; }
            if (!vertical) { val = pos.x; }

            if (m_lastPos != float.MinValue) {
                // Leaves room for one more entry, so the queue never exceeds m_InputCacheNum; with
                // 0 or less it keeps just the newest speed.
                while (m_InputDelta.Count > 0 && m_InputDelta.Count >= m_InputCacheNum) { m_InputDelta.Dequeue(); }
                // Units per second: 12 units in a 0.016 s frame stores 750.
                m_InputDelta.Enqueue((val - m_lastPos) / Time.deltaTime);
            }
            m_lastPos = val;
        }
    }

    protected override void LateUpdate() {

        MovementType tmp_move_type = MovementType.Unrestricted;
        if (m_AutoScroll != AUTO_SCROLL.NONE) {
            tmp_move_type = movementType;
            // The base update runs unrestricted during auto scroll so bounds do not correct the
            // tweened content; the set type is restored afterwards.
            movementType = MovementType.Unrestricted;
        }

        if (!m_IsScrollStop) { base.LateUpdate(); }


        if (m_AutoScroll != AUTO_SCROLL.NONE) {
            movementType = tmp_move_type;
        }
    }

    private void AutoScrollUpdate() {
        if(m_AutoScroll != AUTO_SCROLL.NONE){
            velocity = Vector2.zero;
        }
    }

    private void StartScroll(){
        bool is_horizon =  m_AutoScroll == AUTO_SCROLL.LEFT || m_AutoScroll == AUTO_SCROLL.RIGHT;
        bool is_vertical = m_AutoScroll == AUTO_SCROLL.UP || m_AutoScroll == AUTO_SCROLL.DOWN;
        bool is_negative =  m_AutoScroll == AUTO_SCROLL.LEFT || m_AutoScroll == AUTO_SCROLL.DOWN;

        if(content == null || m_MyRect == null){
            Debug.LogWarning("Failed StartScroll !!!!! auto_scroll:" + m_AutoScroll);
            m_AutoScroll = AUTO_SCROLL.NONE;
            return;
        }

        float content_anch_pos = 0;
        float my_size = 0;
        float move_range = 0;


        if(is_horizon){
            content_anch_pos = content.anchoredPosition.x;
            my_size = m_MyRect.sizeDelta.x;
            move_range = content.sizeDelta.x - m_MyRect.sizeDelta.x;
        }

        if(is_vertical){
            content_anch_pos = content.anchoredPosition.y;
            my_size =m_MyRect.sizeDelta.y;
            move_range = content.sizeDelta.y - m_MyRect.sizeDelta.y;
        }

        // Stops when the viewport has no size or the content is no larger than the viewport.
        if(my_size <= 0 || move_range <= 0){ m_AutoScroll = AUTO_SCROLL.NONE; return; }

        float move_power = my_size;

        //============================
        // オーバースクロールを追加する
        //============================
        float over_scroll = 0;
        // Overshoot past the bound after one viewport step: for LEFT/DOWN the part of position +
        // size above 0, otherwise the part of position - size + range below 0. Position -300 and
        // size 500 give 200.
        over_scroll = (is_negative)? Mathf.Max(content_anch_pos + move_power,0) : -Mathf.Min(content_anch_pos - move_power + move_range,0);
        if(over_scroll > 0){
            move_power -= over_scroll;      //逆スクロールの分引いておく
            // The step is cut to reach the bound, then part of the overshoot is added back, scaled
            // by the squared gap between m_AutoScrollOverRatio and the current ratio past the
            // bound: 200 over with 0.25 and 0 gives 300 + 12.5.
            float over_ratio = (is_negative)? Mathf.Max(content_anch_pos/my_size,0) : System.Math.Max((content_anch_pos + move_range)/my_size,0);
            float lerp = Mathf.Pow(m_AutoScrollOverRatio - over_ratio,2);
            over_scroll *= lerp;
            move_power += over_scroll;
        }

        //============================
        // 方向制御して移動スタート
        //============================
        Vector2 new_content_pos = content.anchoredPosition;
        if(!is_negative){ move_power = -move_power; }
        if(is_horizon){
            new_content_pos.x += move_power;
        }
        if(is_vertical){
            new_content_pos.y += move_power;
        }
        // The duration scales the clamped squared distance to at most 0.8 seconds: a squared
        // distance of 6000 gives 0.4 s.
        float dist = Mathf.Clamp((new_content_pos - (Vector2)content.position).sqrMagnitude,0.1f,12000);
        float rate = dist/12000 * 0.8f;
        if(LeanTween.isTweening(content.gameObject)){ LeanTween.cancel(content.gameObject); }
        // Completion clears m_AutoScroll; OnPointerDown clears it itself before cancelling.
        LeanTween.move(content,new_content_pos,rate).setEase(LeanTweenType.easeOutExpo).setOnComplete(()=>{m_AutoScroll = AUTO_SCROLL.NONE;});

    }

}
