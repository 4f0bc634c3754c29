/*
 * Collects messages from Unity's log callback and can draw the latest ones on screen as rich text.
 * HandleLog keeps up to 30 entries with the newest first. Update counts taps in a screen corner to
 * toggle m_IsVisible, and OnGUI draws each entry twice to give it a dark shadow. Registration and
 * drawing both depend on IsEnable, which returns false here, so as written nothing is collected or
 * drawn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

class LogView : MonoBehaviour
{
    class LogData
    {
        public string m_Condition;
        public string m_StackTrace;
        public LogType m_LogType;

        public string String( bool shadow )
        {
            StringBuilder sb = new StringBuilder();
            sb.Append( this.OptionHead( shadow ) );
            sb.Append( "[Condition]: " + m_Condition );
            sb.Append( "\n " );
            sb.Append( "[StackTrace]:" + m_StackTrace );
            sb.Append( "\n " );
            sb.Append( "[Type]:" + m_LogType );
            sb.Append( this.OptionFoot( shadow ) );
            return sb.ToString();
        }

        public string OptionHead( bool shadow )
        {
            StringBuilder sb = new StringBuilder();
            // The font size is 2% of the screen height, capped at 14: a 600-pixel screen gives 12.
            sb.Append( "<size=" + Mathf.Min( Screen.height * 0.02f, 14 ) + ">" );
            sb.Append( "<b>" );
            if( !shadow )
            {
                switch( m_LogType  )
                {
                case LogType.Log:
                    break;
                case LogType.Warning:
                    sb.Append( "<color=#ffff00>" );
                    break;
                default:
                    sb.Append( "<color=#ff0000>" );
                    break;
                }
            }
            else
            {
                sb.Append( "<color=#000000>" );
            }

            return sb.ToString();
        }

        public string OptionFoot( bool shadow )
        {
            StringBuilder sb = new StringBuilder();
            // OptionHead opens a color tag in every case except an unshadowed Log, so this closes
            // one in exactly those cases and the tags stay balanced.
            if( m_LogType != LogType.Log || shadow )
            {
                sb.Append( "</color>" );
            }
            sb.Append( "</b>" );
            sb.Append( "</size>" );

            return sb.ToString();
        }
    }

    const int LOG_MAX = 30;
    List<LogData> m_LogData;


    public bool m_IsVisible = false;
    const float SWITCH_TIME = 2.5f;
    float m_SwitchTimer = 0.0f;


    void Awake()
    {
        m_LogData = new List<LogData>();
    }

    void OnEnable()
    {
        if ( IsEnable() )
        {
            Application.RegisterLogCallback( HandleLog );
        }
    }

    void OnDisable()
    {
        if ( IsEnable() )
        {
            Application.RegisterLogCallback( null );
        }
    }

    void OnDestroy()
    {
        if ( IsEnable() )
        {
            Application.RegisterLogCallback( null );
        }
    }

    void HandleLog( string condition, string stackTrace, LogType type )
    {
        if ( stackTrace == null || stackTrace == string.Empty )
        {
            StackFrame frame = new StackFrame( 1, true );
            stackTrace = frame.ToString();
        }

        if ( m_LogData.Count > 0 )
        {
            // Only the newest entry is compared, so a message repeated back to back is stored
            // once, but one that comes back after another message is stored again.
            LogData last = m_LogData[ 0 ];
            if ( last.m_Condition == condition && last.m_StackTrace == stackTrace && last.m_LogType == type )
            {
                return;
            }
        }

        m_LogData.Insert( 0, new LogData() {
            m_Condition = condition,
            m_StackTrace = stackTrace,
            m_LogType = type,
        });

        if ( m_LogData.Count > LOG_MAX )
        {
            // Entries past index 29 are the oldest, so trimming the tail keeps the 30 newest.
            m_LogData.RemoveRange( LOG_MAX, m_LogData.Count - LOG_MAX );
        }
    }

    void Update()
    {
        if ( m_SwitchTimer > 0 )
        {
            m_SwitchTimer -= Time.deltaTime;
        }


        if ( Input.GetMouseButton( 0 ) == false && Input.touchCount == 0 )
        {
            return;
        }

        Vector2 pos = Vector2.zero;
        // pos stays zero unless the press started this frame, and zero lies outside the corner box
        // on any screen wider than the box, so holding the button down does not count as more
        // taps.
        if ( Input.GetMouseButtonDown( 0 ) )
        {
            pos = Input.mousePosition;
        }
        else if ( Input.touchCount > 0 )
        {
            if ( Input.GetTouch( 0 ).phase == TouchPhase.Began )
            {
                pos = Input.GetTouch( 0 ).position;
            }
        }

        // Mouse and touch positions count y from the bottom, so this box is the bottom-right
        // corner, min(6% of height, 22) pixels square.
        float size = Mathf.Min( Screen.height * 0.06f, 22 );
        if ( new Rect( Screen.width - size, 0, size, size ).Contains( pos ) == false )
        {
            return;
        }

        // Each tap adds 1 and the timer drains with elapsed time. Taps at 0, 0.2 and 0.4 s give 1,
        // 1.8 and then 2.6, which reaches 2.5 and toggles the view.
        ++m_SwitchTimer;
        if ( m_SwitchTimer >= SWITCH_TIME )
        {
            m_IsVisible = !m_IsVisible;
            m_SwitchTimer = 0;
        }
    }

    void OnGUI()
    {
        if ( IsEnable() == false )
        {
            return;
        }

        if ( m_IsVisible == false )
        {
            return;
        }


        // The shadow pass starts 2 pixels in and the colored pass below starts at the corner, so
        // the black copy sits just below and to the right of each line.
        GUILayout.BeginArea( new Rect( 2, 2, Screen.width, Screen.height ) );
        foreach ( LogData data in m_LogData )
        {
            GUILayout.Label( data.String( true ) );
        }
        GUILayout.EndArea();

        foreach ( LogData data in m_LogData )
        {
            GUILayout.Label( data.String( false ) );
        }
    }


    private bool IsEnable()
    {
        return false;
    }
}
