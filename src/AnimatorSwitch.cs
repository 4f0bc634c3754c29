/*
 * Wraps an Animator, taking the one on this GameObject when none is assigned, so callers can play
 * a state by name and switch the Animator on or off.
 */
using UnityEngine;

internal class AnimatorSwitch : MonoBehaviour
{
    public Animator m_Animator;

    // Use this for initialization
    void Awake()
    {
        if (m_Animator == null)
        {
            m_Animator = gameObject.GetComponent<Animator>();
        }
    }

    public void Play(string stateName, bool force = true)
    {
        if (force)
        {
            m_Animator.enabled = true;
        }
        m_Animator.Play(stateName);
    }

    public void SetAnimatorEnable()
    {
        m_Animator.enabled = true;
    }

    public void SetAnimatorDisable()
    {
        m_Animator.enabled = false;
    }
}
