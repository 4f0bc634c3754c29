/*
 * Fans out each beam command to every element of beams, so several beams start, stop, move and
 * resize together.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KameBeamMulti : KameBeam
{
	// ビーム制御
	public BeamBase[] beams;

	/// <summary>
	/// With an empty beams array, each override here does nothing.
	/// </summary>
	public override void UpdatePos(Vector3 st, Vector3 ed)
	{
		// 発射
		foreach(var b in beams){
			b.UpdatePos(st, ed);
		}
	}

	public override void Stop()
	{
		// 停止
		foreach (var b in beams)
		{
			b.Stop();
		}
	}

	public override void Play()
	{
		// 再生
		foreach (var b in beams)
		{
			b.Play();
		}
	}


	public override void SetWidthRate(float rate)
	{
		foreach (var b in beams)
		{
			b.SetWidthRate(rate);
		}
	}
}
