/*
 * Drives a ColorFade from inspector defaults and can copy its current color onto UI images every
 * frame. When m_DefaultFadeExec is on and colors are listed, Start loads each color into the fade
 * by index, starts it, and applies the default play type and interval. While m_ReplaceColor is
 * true, Update writes GetColor to every target image.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

internal class FadeImageColor : MonoBehaviour {

    [SerializeField]
    private List<Image> m_TargetImages = new List<Image>();

    [SerializeField]
    private ColorFade.PLAY m_DefaultPlayType = ColorFade.PLAY.PingPong;
    [SerializeField]
    private bool m_DefaultFadeExec;
    [SerializeField]
    private List<Color> m_DefaultFadeColor;
    [SerializeField]
    private float m_DefaultFadeIterval = 1;

    [SerializeField]
    public ColorFade m_ColorFade;
    [SerializeField]
    private bool m_ReplaceColor;           //リアルタイムでの変色を行うか

    /// <summary>
    /// The list is stored as given, so later changes the caller makes reach Update too.
    /// </summary>
    public void SetTargetImages(List<Image> images) { m_TargetImages = images;  }

    public void AddTargetImage(Image image){ m_TargetImages.Add(image); }

    public void SetReplaceColorEnable(bool enable) { m_ReplaceColor = enable; }

    public bool IsReplaceColorEnable(){ return m_ReplaceColor; }


	private void Start () {
	    if(m_DefaultFadeExec && m_ColorFade != null && m_DefaultFadeColor !=null && m_DefaultFadeColor.Count > 0){
            for(int i = 0,max = m_DefaultFadeColor.Count; i < max; i++){
                m_ColorFade.SetFadeColor(i,m_DefaultFadeColor[i]);
            }
            m_ColorFade.Play(true);
            m_ColorFade.SetPlayType(m_DefaultPlayType);
            m_ColorFade.SetInterval(m_DefaultFadeIterval);
        }
	}
	
	//必要であれば処理を行う
	private void Update () {
        if(m_ReplaceColor && m_ColorFade != null && m_TargetImages.Count > 0){
            var col = m_ColorFade.GetColor();
            for(int i = 0,max = m_TargetImages.Count; i < max; i++){
                m_TargetImages[i].color = col;
            }
        }
	}
}
