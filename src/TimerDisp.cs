/*
 * Shows a countdown number in the Text on this object. Once the number reaches 15 or less, the
 * text turns red and each new value pulses a target's scale; it also calls DSM.Play when is_count
 * is true.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TimerDisp : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_ScaleTargetTrans;

    private Text m_TimerText;

    /// <summary>
    /// Starts at -1 so that the first SetNum call with any other value always updates the text.
    /// </summary>
    private int m_Number = -1;

    private bool m_IsWarning = false;

    private const float SCALE_TIME = 0.5f;
    private const float BIG_SCALE = 1.25f;
    private const int WARNING_TH = 15;

    readonly Color WARNING_COLOR = new Color(1.0f, 0.1f, 0.1f, 1.0f);
    readonly Color NORMAL_COLOR = new Color(1.0f, 1.0f, 1.0f, 1.0f);



    // Use this for initialization
    void Awake()
    {
        m_TimerText = gameObject.GetComponent<Text>();
    }
    
    /// <summary>
    /// Repeating the current number returns at once, so no pulse or call repeats. Example: going
    /// from 16 to 15 switches to WARNING_COLOR and starts a pulse; going back up to 16 restores
    /// NORMAL_COLOR.
    /// </summary>
    public void SetNum(int num, bool is_count)
    {
        if (m_Number == num)
        {
            return;
        }
        if (m_IsWarning && num > WARNING_TH)
        {
            m_IsWarning = false;
            m_TimerText.color = NORMAL_COLOR;
        }
        if (m_IsWarning == false && num <= WARNING_TH)
        {
            m_IsWarning = true;
            m_TimerText.color = WARNING_COLOR;
        }
        m_Number = num;

        m_TimerText.text = m_Number + "";

        if (m_IsWarning)
        {
            if (is_count)
            {
                DSM.Play("SE", "14_cancel");
            }
            StartCoroutine(TimerScaler(m_ScaleTargetTrans, BIG_SCALE, SCALE_TIME));
        }
        
    }
    /// <summary>
    /// Shrinks linearly from maxSize to 1 over sec, then snaps to exactly 1. With 1.25 and 0.5 s,
    /// the size halfway through is 1.125.
    /// </summary>
    IEnumerator TimerScaler(RectTransform trans, float maxSize, float sec)
    {
        float elapsedTime = 0;
        while (elapsedTime < sec)
        {
            // 経過時間が指定値内か判断
            float size = ((maxSize - 1.0f) * (1.0f - (elapsedTime / sec)) + 1.0f);

            trans.localScale = new Vector3(size, size, size);

            elapsedTime += Time.deltaTime;
                
            yield return null;
        }

        trans.localScale = Vector3.one;
    }
}
