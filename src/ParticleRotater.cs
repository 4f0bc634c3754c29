/*
 * Spins this object about axis in local space while its ParticleSystem plays, after first waiting
 * out the system's start delay. The speed, in degrees per second, starts at initialVelocity and
 * grows by acc each second. When the system is not playing, the speed returns to initialVelocity.
 */
using UnityEngine;

/// <summary>
/// パーティクルを回転させる
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticleRotater : MonoBehaviour
{
    /// <summary>
    /// 回転軸
    /// </summary>
    public Vector3 axis;
    /// <summary>
    /// 初速
    /// </summary>
    public float initialVelocity;
    /// <summary>
    /// 加速度
    /// </summary>
    public float acc;

    /// <summary>
    /// キャッシュ
    /// </summary>
    private ParticleSystem p;
    /// <summary>
    /// キャッシュ
    /// </summary>
    private Transform t;
    private float speed;
    private float delayTime;
    void Awake()
    {
        p = GetComponent<ParticleSystem>();
        t = transform;

        speed = initialVelocity;
        delayTime = p.startDelay;
    }

    void Update()
    {
        if (p.isPlaying)
        {
            if (delayTime >= 0f) { delayTime -= Time.deltaTime; return; }

            speed += Time.deltaTime * acc;
            t.Rotate(axis, speed * Time.deltaTime);
        }
        else
        {
            speed = initialVelocity;
        }
    }

}
