/*
 * A decide button that scales up to 1.1 over 0.07 seconds when pressed and back to 1 when clicked.
 * It sets IsDrag on press and click and clears it on release, and each handler does nothing while
 * IsEnable() is false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OrderDecideButton : EventButton
{
    public bool IsDrag = false;

    protected override void OnPressProc( PointerEventData event_data )
    {
        if( !IsEnable() )
        {
            return;
        }

        IsDrag = true;
        base.OnPressProc( event_data );

        // 拡大アニメ
        if( LeanTween.isTweening( gameObject ) )
        {
            // A running scale tween is cancelled first, so the new one starts from the current
            // scale.
            LeanTween.cancel( gameObject );
        }
        LeanTween.scale( gameObject, new Vector3( 1.1f, 1.1f, 1 ), 0.07f ).setEase( LeanTweenType.easeOutQuad );
    }

    protected override void OnReleaseProc()
    {
        if( !IsEnable() )
        {
            return;
        }

        IsDrag = false;
        base.OnReleaseProc();
    }

    public override void OnPointerClick( PointerEventData event_data )
    {
        if( !IsEnable() )
        {
            return;
        }

        IsDrag = true;
        base.OnPointerClick( event_data );

        if( LeanTween.isTweening( gameObject ) )
        {
            LeanTween.cancel( gameObject );
        }
        LeanTween.scale( gameObject, Vector3.one, 0.07f ).setEase( LeanTweenType.easeInQuad );
    }
}
