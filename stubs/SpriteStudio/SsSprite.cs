// Stand-in for the SpriteStudio player: SsSprite, the component that plays an SsAnimation. It
// keeps the frame, range, direction, speed and play count; each frame of the Unity stand-in's loop
// it moves the frame on at the animation's rate, loops or stops at the end of the range (calling
// AnimationFinished), and moves the transforms made for its parts. Nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SsSprite : MonoBehaviour
{
	public delegate void AnimationCallback(SsSprite sprite);

	[SerializeField]
	SsAnimation _animation;

	public float _animeFrame;
	// The frame that play starts from when it starts by itself (PlayAtStart).
	public float _startAnimeFrame;
	public bool PlayAtStart = true;
	// 0 loops for ever; n stops after n plays.
	public int PlayCount;
	public float Speed = 1f;
	public int Quality;
	public bool IsChangeAnim;
	public AnimationCallback AnimationFinished;

	SsPart[] m_Parts = new SsPart[0];
	float m_StartFrame;
	float m_EndFrame;
	float m_BackFrame = -1f;		// where a loop starts again; -1 for the start of the range
	SsAnimePlayDirection m_Direction = SsAnimePlayDirection.Forward;
	bool m_Returning;				// on the way back of a round trip
	bool m_IsPlaying;
	int m_PlayedCount;

	public SsAnimation Animation
	{
		set {
			_animation = value;
			BuildParts();
			ResetStartEndFrame();
			_animeFrame = m_StartFrame;
			m_PlayedCount = 0;
		}
	}

	public float AnimFrame
	{
		get { return _animeFrame; }
		set { _animeFrame = value; }
	}

	public float StartFrame
	{
		get { return m_StartFrame; }
	}

	public float EndFrame
	{
		get { return m_EndFrame; }
	}

	public SsPartRes[] PartResList
	{
		get { return _animation != null ? _animation.PartList : null; }
	}

	// Swaps in another animation with the same parts, keeping the parts and their changes; false
	// (nothing done) when there is no animation yet or the parts differ.
	public bool ReplaceAnimation(SsAnimation anim)
	{
		if (_animation == null || anim == null || anim.PartList.Length != m_Parts.Length) {
			return false;
		}
		for (int i = 0; i < m_Parts.Length; i++) {
			if (anim.PartList[i].Name != m_Parts[i]._res.Name) {
				return false;
			}
		}
		_animation = anim;
		for (int i = 0; i < m_Parts.Length; i++) {
			m_Parts[i].Rebind(anim.PartList[i]);
		}
		ResetStartEndFrame();
		_animeFrame = m_StartFrame;
		m_PlayedCount = 0;
		return true;
	}

	public SsPart GetPart(string name)
	{
		foreach (SsPart part in m_Parts) {
			if (part._res.Name == name) {
				return part;
			}
		}
		return null;
	}

	public SsPart[] GetParts()
	{
		return m_Parts;
	}

	public void SetStartEndFrame(int start, int end)
	{
		SetStartEndBackFrame(start, end, -1);
	}

	// Plays from start to end; a loop comes back to back rather than to start.
	public void SetStartEndBackFrame(int start, int end, int back)
	{
		m_StartFrame = start;
		m_EndFrame = end;
		m_BackFrame = back;
	}

	public void ResetStartEndFrame()
	{
		m_StartFrame = 0f;
		m_EndFrame = _animation != null ? _animation.EndFrame : 0f;
		m_BackFrame = -1f;
	}

	// Reverse runs the range from its end down to its start; keepFrame false puts the frame where
	// the direction starts.
	public void SetPlayDirection(SsAnimePlayDirection direction, bool keepFrame)
	{
		m_Direction = direction;
		m_Returning = false;
		if (!keepFrame) {
			bool reverse = direction == SsAnimePlayDirection.Reverse || direction == SsAnimePlayDirection.ReverseRoundTrip;
			_animeFrame = reverse ? m_EndFrame : m_StartFrame;
		}
	}

	public void Play()
	{
		m_IsPlaying = true;
		m_PlayedCount = 0;
	}

	public void Pause()
	{
		m_IsPlaying = false;
	}

	public bool IsPlaying()
	{
		return m_IsPlaying;
	}

	// Puts the parts at the current frame now, playing or not.
	public void UpdateAlways()
	{
		foreach (SsPart part in m_Parts) {
			part.UpdatePose(_animeFrame);
		}
	}

	void Start()
	{
		if (PlayAtStart && _animation != null) {
			_animeFrame = _startAnimeFrame;
			Play();
		}
	}

	void Update()
	{
		if (!m_IsPlaying || _animation == null) {
			return;
		}
		// The range is StartFrame (low) to EndFrame (high); Reverse runs it from the high end down.
		bool reverse = m_Direction == SsAnimePlayDirection.Reverse || m_Direction == SsAnimePlayDirection.ReverseRoundTrip;
		bool roundTrip = m_Direction == SsAnimePlayDirection.RoundTrip || m_Direction == SsAnimePlayDirection.ReverseRoundTrip;
		bool down = reverse != m_Returning;
		float goal = down ? m_StartFrame : m_EndFrame;
		float step = _animation.FPS * Speed * Time.deltaTime;
		_animeFrame += down ? -step : step;

		if (down ? _animeFrame > goal : _animeFrame < goal) {
			UpdateAlways();
			return;
		}
		_animeFrame = goal;
		if (roundTrip && !m_Returning) {
			// Turn round at the far end of the range.
			m_Returning = true;
			UpdateAlways();
			return;
		}
		m_Returning = false;
		m_PlayedCount++;
		if (PlayCount > 0 && m_PlayedCount >= PlayCount) {
			m_IsPlaying = false;
			UpdateAlways();
			if (AnimationFinished != null) {
				AnimationFinished(this);
			}
			return;
		}
		if (!roundTrip) {
			_animeFrame = m_BackFrame >= 0f ? m_BackFrame : (reverse ? m_EndFrame : m_StartFrame);
		}
		UpdateAlways();
	}

	void BuildParts()
	{
		if (_animation == null) {
			m_Parts = new SsPart[0];
			return;
		}
		Renderer renderer = GetComponent<Renderer>();
		Material material = renderer != null ? renderer.sharedMaterial : null;
		m_Parts = new SsPart[_animation.PartList.Length];
		for (int i = 0; i < m_Parts.Length; i++) {
			m_Parts[i] = new SsPart(this, _animation.PartList[i], material);
		}
	}

	// The parts and the play state are not serialized: a copy (Instantiate) builds its own.
	void Awake()
	{
		if (_animation != null) {
			BuildParts();
			ResetStartEndFrame();
		}
	}
}
