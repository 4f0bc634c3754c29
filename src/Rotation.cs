/*
 * Spins a transform every frame about one world axis by a set number of degrees per frame, so the
 * turning rate depends on frame rate. The axis and speed come from the inspector or from the
 * setters. With NONE the transform stays still.
 */
using UnityEngine;
using System;

public class Rotation : MonoBehaviour
{
    public enum AXIS
    {
        NONE,
        X,
        Y,
        Z
    }

    private const float SPEED_MIN = -3f;
    private const float SPEED_MAX = 3f;
    [SerializeField]
    private Transform m_Trans;
    [SerializeField]
    private AXIS m_Axis;
    [SerializeField]
    [Range(SPEED_MIN, SPEED_MAX)]
    private float m_Speed;

    public void SetAxis(AXIS axis)
    {
        m_Axis = axis;
    }

    public void SetSpeed(float speed)
    {
        // Clamps to the same range as the inspector slider, so 5 becomes 3 and -4 becomes -3.
        m_Speed = Mathf.Clamp(speed, SPEED_MIN, SPEED_MAX);
    }

    private void Awake()
    {
        // Uses this object's own transform when none was assigned.
        if (m_Trans == null)
        {
            m_Trans = GetComponent<Transform>();
        }
    }

    private void Update()
    {
        switch (m_Axis)
        {
            case AXIS.X:
                // A speed of 3 turns the object 180 degrees in 60 frames.
                m_Trans.eulerAngles += Vector3.right * m_Speed;
                break;
            case AXIS.Y:
                m_Trans.eulerAngles += Vector3.up * m_Speed;
                break;
            case AXIS.Z:
                m_Trans.eulerAngles += Vector3.forward * m_Speed;
                break;
        }
    }
}
