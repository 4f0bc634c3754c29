/*
 * Reports wall-clock milliseconds since the last StartTimer through one shared static start, so
 * only one measurement runs at a time; before any StartTimer it counts from startup.
 */
using UnityEngine;

public class SsTimer
{

    static float _startTime;

    public static void StartTimer()
    {
        _startTime = Time.realtimeSinceStartup;
    }

    public static void EndTimer( string label )
    {
        float elapsed = (Time.realtimeSinceStartup - _startTime) * 1000;
        Debug.Log(label + ": " + elapsed.ToString("F4") + "msec");
    }

    public static float ElapsedTime()
    {
        float elapsed = (Time.realtimeSinceStartup - _startTime) * 1000;
        return(elapsed);
    }

} // class SsTimer
