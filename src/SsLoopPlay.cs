using UnityEngine;

/// <summary>
/// SsSpriteのループ再生. Plays the animation through once, then loops from LoopStart to the end
/// frame for as long as the object lives. Reset starts over from the first frame.
/// </summary>
public class SsLoopPlay : MonoBehaviour
{
	// ループ開始フレーム.
	public float LoopStart;

	SsSprite m_SsSprite;

	void Awake()
	{
		m_SsSprite = GetComponent<SsSprite>();
	}

	// 最初から再生し直す.
	public void Reset()
	{
		m_SsSprite.AnimFrame = m_SsSprite.StartFrame;
		m_SsSprite.Play();
	}

	void Update()
	{
		// 最後まで再生したらループ開始フレームに戻す.
		if( m_SsSprite.AnimFrame >= m_SsSprite.EndFrame || !m_SsSprite.IsPlaying() ) {
			m_SsSprite.AnimFrame = LoopStart;
			m_SsSprite.Play();
		}
	}
}
