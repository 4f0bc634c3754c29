/*
 * Stretches one beam between two points. UpdatePos puts the transform at the start, aims it at the
 * end and stores the distance, then ApplyScale sets x and y to width times widthRate and z to that
 * distance.
 */
using UnityEngine;

/// <summary>
/// 一本のビームの制御
/// 始点に置いて終点の方へ向け、z を長さ、x/y を太さとして引き伸ばす。
/// Play で表示し、Stop で隠す。
/// </summary>
public class BeamBase : MonoBehaviour
{
	// ビームの太さ(倍率 1 のとき)
	public float width = 1.0f;

	protected float widthRate = 1.0f;
	protected float length;

	public virtual void UpdatePos(Vector3 st, Vector3 ed)
	{
		Vector3 dir = ed - st;
		length = dir.magnitude;
		transform.position = st;
		// Coincident points keep the previous rotation, while the z scale still drops to 0.
		if (length > 0.0f)
		{
			transform.rotation = Quaternion.LookRotation(dir);
		}
		ApplyScale();
	}

	public virtual void Stop()
	{
		SetRenderersEnabled(false);
	}

	public virtual void Play()
	{
		SetRenderersEnabled(true);
	}

	public virtual void SetWidthRate(float rate)
	{
		widthRate = rate;
		ApplyScale();
	}

	protected void ApplyScale()
	{
		float w = width * widthRate;
		transform.localScale = new Vector3(w, w, length);
	}

	protected void SetRenderersEnabled(bool enable)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = enable;
		}
	}
}
