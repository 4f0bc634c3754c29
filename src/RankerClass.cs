/*
 * Shows a battle rank as swappable class alphabet and name images inside an SsSprite animation. It
 * also shows a star count, drawn as a red star with a tens figure plus up to nine white stars for
 * the ones digit. PlayViewChangeAnimation or SetViewChangeData stores the before and after rank
 * and star values. Update then runs a step machine that adds or removes one white star per
 * finished tween, stops at the target or at the rank's boundary, and plays the rank-change
 * animation in CLASS_CHANGEING. Each pass ends in FINISH, which calls the completion callback
 * once; the caller reads GetNext and calls PlayAnim to run the next pass until it reports
 * ALL_FINISH.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class RankerClass : MonoBehaviour {

	/// <summary>
	/// Phases run by Update; SetStep switches phase and arms the one-shot init flag that IsStepInit
	/// consumes.
	/// </summary>
	enum STEP
	{
		WAIT = 0,
		STAR_NUM_CHANGING,
		CLASS_CHANGEING,
		FINISH,
	}

	/// <summary>
	/// What the caller should run after a pass ends: more star counting, a rank change, or nothing.
	/// </summary>
	public enum NEXT_ANIM
	{
		ALL_FINISH = 0,
		STAR_ANIM,
		RANK_ANIM
	}

	/// <summary>
	/// Frame ranges of the SsSprite timeline: 0 to 85 is the rank-up segment and 110 to 154 the
	/// rank-down segment. StopAnim parks the sprite on frame 86 to show the settled rank.
	/// </summary>
	private const int ANIM_FRAME_UP_START = 0;
	private const int ANIM_FRAME_UP_STOP = 85;
	private const int ANIM_FRAME_STOP = 86;
	private const int ANIM_FRAME_DOWN_START = 110;
	private const int ANIM_FRAME_DOWN_STOP = 154;

	/// <summary>
	/// Star counts are clamped to this, so the tens figure stays within four digits.
	/// </summary>
	private const int MAX_STAR_NUM_TEXT = 9999;
	/// <summary>
	/// Number of white-star slots, since the ones digit is at most 9; both white-star arrays must
	/// hold at least this many entries.
	/// </summary>
	private const int NUM_STAR_VIEW = 9;
	/// <summary>
	/// White stars start at x = -30 without a red star and at 55 with one. The red star sits at
	/// -30, or at -40 when the digit count is above two. Star i is placed at base + 21 * i, e.g.
	/// the ninth star with no red star sits at -30 + 168 = 138.
	/// </summary>
	private const float POS_X_STAR_AREA_LEFT = -30.0f;
	private const float POS_X_STAR_AREA_LEFT_MOST = -40.0f;
	private const float POS_X_STAR_AREA_MIDDLE = 55.0f;
	private const float WIDTH_WHITE_STAR_BETWEEN = 21.0f;

	/// <summary>
	/// SsSprite part names whose texture ReplaceSsSpriteText swaps; the a parts carry the main
	/// rank, and the b parts the second rank shown during a change.
	/// </summary>
	private const string REPLACE_PART_MAIN_CLASS_ALPHABET = "Obj_rank_a";
	private const string REPLACE_PART_MAIN_CLASS_ALPHABET_1 = "Obj_rank_a_1";
	private const string REPLACE_PART_MAIN_CLASS_NAME = "Obj_rank_a_a";
	private const string REPLACE_PART_SUB_CLASS_ALPHABET = "Obj_rank_b";
	private const string REPLACE_PART_SUB_CLASS_NAME = "Obj_rank_b_a";
	/// <summary>
	/// Sprite names used when a rank is null or its image id matches no sprite.
	/// </summary>
	public const string TEXTURE_NAME_NULL_CLASS_ALPHABET = "Obj_rank_0";
	public const string TEXTURE_NAME_NULL_CLASS_NAME = "Obj_rank_0_a";

	/// <summary>
	/// Searched by sprite name against rank_image_id and name_image_id.
	/// </summary>
	[SerializeField]
	private Sprite[] m_ClassAlphabetSprites;
	[SerializeField]
	private Sprite[] m_ClassNameSprites;


	[SerializeField]
	public RectTransform m_Rect;
	[SerializeField]
	public SsSprite m_SsSprite;
	[SerializeField]
	private SortingLayer m_AnimSortingLayer;

	[SerializeField]
	private RectTransform m_RedStarRect;
	[SerializeField]
	private Text m_RedStarNumText;
	[SerializeField]
	private CustomImage[] m_WhiteStarRects;
	[SerializeField]
	private CustomImage[] m_WhiteStarBgRects;


	/// <summary>
	/// Appearing stars brighten to FLASHY and settle at VISIBLE, the resting tint that SetView also
	/// applies. Vanishing stars dim to TO_INVISIBLE and end at zero alpha.
	/// </summary>
	private readonly Color FLASHY_COLOR = new Color(0.8f, 0.8f, 0.8f, 0.8f);
	private readonly Color VISIBLE_COLOR = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	private readonly Color TO_INVISIBLE_COLOR = new Color(0.3f, 0.3f, 0.3f, 0.3f);
	private readonly Color INVISIBLE_COLOR = new Color(0.3f, 0.3f, 0.3f, 0f);

	private readonly Vector3 NORMAL_SCALE = Vector3.one;
	/// <summary>
	/// Appearing stars grow to 2.4 and return to 1; vanishing stars grow to 2.0 and then shrink to
	/// 0.3.
	/// </summary>
	private readonly Vector3 IN_LARGE_SCALE = Vector3.one * 2.4f;
	private readonly Vector3 OUT_SCALE = Vector3.one * 0.3f;
	private readonly Vector3 OUT_LARGE_SCALE = Vector3.one * 2.0f;

	/// <summary>
	/// m_IsStepInit stays true from SetStep until the first IsStepInit read.
	/// </summary>
	STEP m_Step;
	NEXT_ANIM m_NextAnim;
	bool m_IsStepInit;
	Action m_AnimationCompleteProc;

	/// <summary>
	/// Target rank and star count, and the values currently shown; star counts are offsets from the
	/// rank's start_star.
	/// </summary>
	M_battle_rank m_AfterBattleRank;
	int m_AfterStar;
	M_battle_rank m_NowViewRank;
	int m_NowViewStar;

	/// <summary>
	/// m_IsUp is the counting direction. m_IsStarTween keeps Update from taking the next star while
	/// a star tween runs. m_IsAnimationComplete is set by the rank animation's coroutine.
	/// </summary>
	bool m_IsUp;
	bool m_IsStarTween;
	bool m_IsAnimationComplete;


	/// <summary>
	/// Parks the sprite on frame 86 and pauses it; SetView uses this to show the settled rank
	/// image.
	/// </summary>
	public void StopAnim()
	{
		m_SsSprite._animeFrame = ANIM_FRAME_STOP;
		m_SsSprite.Pause();
		m_SsSprite.UpdateAlways();
	}

	public bool IsAnimationPlaying()
	{
		// FINISH and WAIT both count as not playing, so this turns false as soon as a pass ends,
		// before the caller continues with PlayAnim.
		return m_Step == STEP.STAR_NUM_CHANGING || m_Step == STEP.CLASS_CHANGEING;
	}

	public void SetAnimationCompleteProc(Action proc)
	{
		// Needed before PlayViewChangeAnimation, which takes no callback; PlayAnim replaces it.
		m_AnimationCompleteProc = proc;
	}

	/// <summary>
	/// Only the star-counting phase can be skipped. It jumps straight to where that pass would
	/// stop, with one sound instead of one per star. A rank change in progress is left to play out.
	/// </summary>
	public void SkipAnimationOneStep()
	{
		switch (m_Step) {
		case STEP.STAR_NUM_CHANGING:
			if (m_IsUp) {
				DSM.Play("SE", "82_TenkaichiGetStar");
			} else {
				DSM.Play("SE", "83_TenkaichiLostStar");
			}
			// Cleared here because the pass ends now, and SetView below resets every white star
			// and cancels its tweens.
			m_IsStarTween = false;
			if (m_NowViewRank.rank_order == m_AfterBattleRank.rank_order) {
				m_NowViewRank = m_AfterBattleRank;
				m_NowViewStar = m_AfterStar;
				SetView(m_NowViewRank, m_NowViewStar);
				m_NextAnim = NEXT_ANIM.ALL_FINISH;
				SetStep(STEP.FINISH);
			} else {
				if (m_IsUp) {
					// Fills the current rank to its full star count before handing over to the
					// rank animation, e.g. start 0, end 25 shows "20" plus 5 white stars.
					m_NowViewStar = m_NowViewRank.end_star - m_NowViewRank.start_star;
				} else {
					// A downward pass stops at zero stars in the current rank before the rank-down
					// animation.
					m_NowViewStar = 0;
				}
				SetView(m_NowViewRank, m_NowViewStar);
				m_NextAnim = NEXT_ANIM.RANK_ANIM;
				SetStep(STEP.FINISH);
			}
			break;
		case STEP.CLASS_CHANGEING:
			break;
		default:
			Debug.LogWarning("Failed SkipAnimationOneStep !!!!! m_Anim:" + m_Step);
			break;
		}
	}


	// before_view_star/after_view_star は M_battle_rank.start_star からの差
	public void PlayViewChangeAnimation(M_battle_rank befor_rank, int befor_view_star, M_battle_rank after_rank, int after_view_star)
	{
		// rank_order must be a numeric string, since int.Parse throws otherwise. The parsed values
		// only decide direction when the rank changes.
		int befor_rank_idx = int.Parse(befor_rank.rank_order);
		int after_rank_idx = int.Parse(after_rank.rank_order);
		befor_view_star = Mathf.Min(befor_view_star, MAX_STAR_NUM_TEXT);
		after_view_star = Mathf.Min(after_view_star, MAX_STAR_NUM_TEXT);

		// Direction comes from rank order when the rank changes, else from the star counts; equal
		// counts give false.
		if (befor_rank_idx != after_rank_idx) {
			m_IsUp = befor_rank_idx < after_rank_idx;
		} else {
			m_IsUp = befor_view_star < after_view_star;
		}

		// The before state is drawn at once, and the first Update counts from it. If it already
		// sits at the rank boundary, that pass ends with RANK_ANIM without adding a star.
		SetView(befor_rank, befor_view_star);
		m_NowViewRank = befor_rank;
		m_NowViewStar = befor_view_star;
		m_AfterBattleRank = after_rank;
		m_AfterStar = after_view_star;

		m_IsStarTween = false;
		SetStep(STEP.STAR_NUM_CHANGING);
	}

	// アニメーション再生無しでデータだけ更新
	public void SetViewChangeData(M_battle_rank befor_rank, int befor_view_star, M_battle_rank after_rank, int after_view_star)
	{
		int befor_rank_idx = int.Parse(befor_rank.rank_order);
		int after_rank_idx = int.Parse(after_rank.rank_order);
		befor_view_star = Mathf.Min(befor_view_star, MAX_STAR_NUM_TEXT);
		after_view_star = Mathf.Min(after_view_star, MAX_STAR_NUM_TEXT);

		if (befor_rank_idx != after_rank_idx) {
			m_IsUp = befor_rank_idx < after_rank_idx;
		} else {
			m_IsUp = befor_view_star < after_view_star;
		}

		SetView(befor_rank, befor_view_star);
		m_NowViewRank = befor_rank;
		m_NowViewStar = befor_view_star;
		m_AfterBattleRank = after_rank;
		m_AfterStar = after_view_star;

		// Only works out what PlayAnim should run first; no step is started here.
		UpdateNextAnim();
	}

	public bool IsRankUp()
	{
		return m_IsUp;
	}

	public void PlayAnim(Action complete_proc = null)
	{
		// A null argument clears any earlier callback. When nothing is left to run, the FINISH
		// below still calls the callback.
		m_AnimationCompleteProc = complete_proc;
		UpdateNextAnim();
		switch(m_NextAnim) {
		case NEXT_ANIM.STAR_ANIM:
			SetStep(STEP.STAR_NUM_CHANGING);
			break;
		case NEXT_ANIM.RANK_ANIM:
			SetStep(STEP.CLASS_CHANGEING);
			break;
		default:
			Debug.LogWarning("Failed PlayAnim !!!!! now_rank:" + m_NowViewRank.rank_order + " now_star:" + m_NowViewStar);
			SetStep(STEP.FINISH);
			break;
		} 
	}

	public NEXT_ANIM GetNext()
	{
		return m_NextAnim;
	}

	public void SetAnimationSortingLayerName(string name)
	{
		m_AnimSortingLayer.LayerName = name;
	}

	public void SetAnimationSortingLayerOrder(int order)
	{
		m_AnimSortingLayer.OrderInLayer = order;
	}

	/// <summary>
	/// Redraws the static view from scratch: tens figure, white stars for the ones digit,
	/// background slots, rank images, then the parked frame.
	/// </summary>
	public void SetView(M_battle_rank rank, int view_star)
	{
		view_star = Mathf.Min(view_star, MAX_STAR_NUM_TEXT);

		float base_x_area_pos = 0.0f;
		int dex_digit = UtilityMath.GetDexDigit(view_star);
		// e.g. 37 gives a ones digit of 7, so seven white stars are shown.
		int once_place_of_view_star = view_star % 10;

		// With at most one digit reported there is no red star, and the white row starts at the
		// left. Otherwise the row moves right of the red star.
		if (dex_digit <= 1) {
			base_x_area_pos = POS_X_STAR_AREA_LEFT;
			if (m_RedStarRect.gameObject.activeSelf) {
				m_RedStarRect.gameObject.SetActive(false);
			}
			if (m_RedStarNumText.gameObject.activeSelf) {
				m_RedStarNumText.gameObject.SetActive(false);
			}
		} else {
			base_x_area_pos = POS_X_STAR_AREA_MIDDLE;
			if (!m_RedStarRect.gameObject.activeSelf) {
				m_RedStarRect.gameObject.SetActive(true);
			}
			if (!m_RedStarNumText.gameObject.activeSelf) {
				m_RedStarNumText.gameObject.SetActive(true);
			}
			// The text gets the count minus its ones digit, e.g. 37 gives 30.
			m_RedStarNumText.text = StringTable.Instance.GetFormat("format_star_num", Math.Max(0, view_star - once_place_of_view_star));
			Vector3 tmp_pos = m_RedStarRect.localPosition;
			if (dex_digit > 2) {
				tmp_pos.x = POS_X_STAR_AREA_LEFT_MOST;
			} else {
				tmp_pos.x = POS_X_STAR_AREA_LEFT;
			}
			m_RedStarRect.localPosition = tmp_pos;
		}

		// 最後の星2部分を表示するかどうか
		bool near_star_end = false;
		// True when view_star is in the same block of ten as the rank's full count. Example: start
		// 0, end 25 gives 25 / 10 + 1 = 3, so views 20 to 29 are near the end.
		if (rank != null) {
			int diff_star = rank.end_star - rank.start_star;
			int diff_star_at_rank_max = diff_star / 10 + 1;
			int diff_star_at_current_star = view_star / 10 + 1;
			near_star_end = diff_star_at_rank_max == diff_star_at_current_star;
		}

		int forcus_star_bg_num = NUM_STAR_VIEW;
		if (near_star_end) {
			// In the last ten, only the remaining slots get a background: a rank of 25 stars gives
			// 25 % 10 = 5. A full count that is a multiple of ten gives 0 here.
			forcus_star_bg_num = (rank.end_star - rank.start_star) % 10;
		}

		if (rank != null) {
			Debug.Log("<color=#00ffff>set_view:" + rank.rank_order + " star:" + view_star + " near_star_end:" + near_star_end + "</color>");
			Debug.Log("<color=#00ffff>start:" + rank.start_star + " end:" + rank.end_star + " once_place:" + once_place_of_view_star + " bg_num:" + forcus_star_bg_num + "</color>");
		} else {
			Debug.Log("<color=#00ffff>set_view: null rank</color>");
		}

		for (int i = 0 ; i < NUM_STAR_VIEW ; i++) {
			bool is_active = i < once_place_of_view_star;
			if (m_WhiteStarRects[i].gameObject.activeSelf != is_active) {
				m_WhiteStarRects[i].gameObject.SetActive(is_active);
			}
			// Cancels any star tween still running, so it does not overwrite the scale and colour
			// reset below.
			if (LeanTween.isTweening(m_WhiteStarRects[i].gameObject))
			{
				LeanTween.cancel(m_WhiteStarRects[i].gameObject);
			}
			m_WhiteStarRects[i].rectTransform.localScale = NORMAL_SCALE;
			m_WhiteStarRects[i].color = VISIBLE_COLOR;

			Vector3 tmp_pos = m_WhiteStarRects[i].rectTransform.localPosition;
			tmp_pos.x = base_x_area_pos + (i * WIDTH_WHITE_STAR_BETWEEN);
			m_WhiteStarRects[i].rectTransform.localPosition = tmp_pos;

			// Background slots use the same x positions as the white stars.
			is_active = i < forcus_star_bg_num;
			if (m_WhiteStarBgRects[i].gameObject.activeSelf != is_active) {
				m_WhiteStarBgRects[i].gameObject.SetActive(is_active);
			}

			tmp_pos = m_WhiteStarBgRects[i].rectTransform.localPosition;
			tmp_pos.x = base_x_area_pos + (i * WIDTH_WHITE_STAR_BETWEEN);
			m_WhiteStarBgRects[i].rectTransform.localPosition = tmp_pos;
		}

		// Only the main rank parts are set; the sub parts keep whatever the last rank change gave
		// them.
		ReplaceSsSpriteText(rank);

		StopAnim();
	}

	void Awake()
	{
		// Keeps the sprite still until PlayRankUpAnim starts it.
		m_SsSprite.PlayAtStart = false;
	}

	void Update()
	{
		switch (m_Step) {
		case STEP.WAIT:
			break;
		case STEP.STAR_NUM_CHANGING:
			// The next star is taken only after the previous star's two 0.25 s tween stages end,
			// so the count moves about one star per half second.
			if (m_IsStarTween == false) {
				// Checked before the boundary, so a target that lies on a boundary ends the whole
				// run instead of asking for a rank change.
				if (m_NowViewRank.rank_order == m_AfterBattleRank.rank_order && m_NowViewStar == m_AfterStar) {
					m_NextAnim = NEXT_ANIM.ALL_FINISH;
					SetStep(STEP.FINISH);

				} else if ( (m_IsUp == false && m_NowViewStar <= 0) || m_IsUp == true && m_NowViewStar >= (m_NowViewRank.end_star - m_NowViewRank.start_star) ) {
					m_NextAnim = NEXT_ANIM.RANK_ANIM;
					SetStep(STEP.FINISH);

				} else if (m_IsUp) {
					m_NowViewStar++;
					// Crossing into a new ten redraws instead of tweening, e.g. going from 19 to
					// 20 clears the nine white stars and raises the red figure to 20.
					if (m_NowViewStar % 10 == 0) {
						SetView(m_NowViewRank, m_NowViewStar);
					} else {
						DSM.Play("SE", "82_TenkaichiGetStar");
						// The index is 0 to 8 here because n % 10 is not 0; e.g. the 23rd star
						// animates slot 2.
						SetTweenStarAppear(m_WhiteStarRects[(m_NowViewStar - 1) % 10]);
					}

				} else {
					m_NowViewStar--;
					// Going from 20 to 19 redraws to the figure 10 with nine white stars. Other
					// steps fade out slot n % 10, e.g. going from 23 to 22 fades slot 2.
					if (m_NowViewStar % 10 == 9) {
						SetView(m_NowViewRank, m_NowViewStar);
					} else {
						DSM.Play("SE", "83_TenkaichiLostStar");
						SetTweenStarDisappear(m_WhiteStarRects[m_NowViewStar % 10]);
					}
				}
			} else {
				// wait tween
			}
			break;
		case STEP.CLASS_CHANGEING:
			// Runs once on entering the step: it starts the rank animation, whose coroutine
			// callback sets the flag polled below.
			if (IsStepInit()) {
				m_IsAnimationComplete = false;
				M_battle_rank next_rank = GetNextBattleRank();
				PlayRankUpAnim(m_IsUp, m_NowViewRank, next_rank, () => {
					m_IsAnimationComplete = true;
				});
			}
			if (m_IsAnimationComplete) {
				M_battle_rank next_rank = GetNextBattleRank();
				SetStep(STEP.FINISH);
				m_NowViewRank = next_rank;
				if (m_IsUp) {
					m_NowViewStar = 0;
				} else {
					// m_NowViewRank is already the target here, so a rank down starts at that
					// rank's full count. Example: start 30, end 55 gives 25, counted down by the
					// next STAR_ANIM pass.
					m_NowViewStar = m_NowViewRank.end_star - m_AfterBattleRank.start_star;
				}
				// ALL_FINISH when the target is the rank's start going up, or its full count going
				// down.
				m_NextAnim = (m_NowViewStar == m_AfterStar) ? NEXT_ANIM.ALL_FINISH : NEXT_ANIM.STAR_ANIM;
				SetView(m_NowViewRank, m_NowViewStar);
			}
			break;
		case STEP.FINISH:
			// The callback runs once per entry into FINISH; the step then stays here until another
			// Play call.
			if (IsStepInit()) {
				if (m_AnimationCompleteProc != null) {
					m_AnimationCompleteProc();
				}
			}
			break;
		}
	}

	/// <summary>
	/// The debug logs only print the current and target state before the switch.
	/// </summary>
	void SetStep(STEP step)
	{
		Debug.Log("<color=#ffff00>SetStep(" + step + ")</color>");
		if (m_NowViewRank != null) {
			Debug.Log("<color=#ffff00>now " + m_NowViewRank.name + " start:" + m_NowViewRank.start_star + " end:" + m_NowViewRank.end_star + " star:" + m_NowViewStar + "</color>");
		}
		if (m_AfterBattleRank != null) {
			Debug.Log("<color=#ffff00>after " + m_AfterBattleRank.name + " start:" + m_AfterBattleRank.start_star + " end:" + m_AfterBattleRank.end_star + " star:" + m_AfterStar + "</color>");
		} 
		Debug.Log("<color=#00ff00>space</color>");
		m_Step = step;
		m_IsStepInit = true;
	}

	/// <summary>
	/// Read-and-clear: true for the first caller after SetStep, false afterwards, so one-time step
	/// setup in Update runs once.
	/// </summary>
	bool IsStepInit()
	{
		bool is_init = m_IsStepInit;
		m_IsStepInit = false;
		return is_init;
	}

	void UpdateNextAnim()
	{
		// While the rank still differs, stars are counted to the boundary before a rank change:
		// the full count going up, zero going down. With the same rank, stars are counted to the
		// target, or nothing is left. Precedence groups the test as (up and not full) or (down and
		// not zero).
		if (m_NowViewRank.rank_order != m_AfterBattleRank.rank_order) {
			if (m_IsUp && m_NowViewStar != (m_NowViewRank.end_star - m_NowViewRank.start_star) ||
					!m_IsUp && m_NowViewStar != 0) {
				m_NextAnim = NEXT_ANIM.STAR_ANIM;
			} else {
				m_NextAnim = NEXT_ANIM.RANK_ANIM;
			}
		} else if (m_NowViewStar != m_AfterStar) {
			m_NextAnim = NEXT_ANIM.STAR_ANIM;
		} else {
			m_NextAnim = NEXT_ANIM.ALL_FINISH;
		}
	}

	/// <summary>
	/// First stage: grow to 2.4 and brighten over 0.25 s. Both first-stage callbacks call
	/// second_half_anim, which runs once, from the callback that finds no tween left on the star.
	/// It settles the star to scale 1 and the resting tint, and m_IsStarTween is cleared the same
	/// way once that stage ends.
	/// </summary>
	void SetTweenStarAppear(CustomImage image)
	{
		if (!image.gameObject.activeSelf) {
			image.gameObject.SetActive(true);
		}
		if (LeanTween.isTweening(image.gameObject))
		{
			LeanTween.cancel(image.gameObject);
		}
		// Set before the tweens start, so Update waits for this star.
		m_IsStarTween = true;
		bool is_first_half = true;
		Action second_half_anim = () => {
			if (!LeanTween.isTweening(image.gameObject) && is_first_half) {
				is_first_half = false;
				LeanTween
					.color(image.rectTransform, VISIBLE_COLOR, 0.25f)
					.setOnComplete(()=> {
						if (!LeanTween.isTweening(image.gameObject)) {
							m_IsStarTween = false;
						}
					});
				LeanTween
					.scale(image.rectTransform, NORMAL_SCALE, 0.25f)
					.setOnComplete(()=> {
						if (!LeanTween.isTweening(image.gameObject)) {
							m_IsStarTween = false;
						}
					});
			}
		};
		LeanTween
				.color(image.rectTransform, FLASHY_COLOR, 0.25f)
				.setOnComplete(()=> {
					second_half_anim();
				});
		LeanTween
				.scale(image.rectTransform, IN_LARGE_SCALE, 0.25f)
				.setOnComplete(()=>{
					second_half_anim();
				});
	}

	/// <summary>
	/// Same two-stage scheme as SetTweenStarAppear: grow to 2.0 and dim, then shrink to 0.3 at zero
	/// alpha. The star stays active but invisible until the next SetView.
	/// </summary>
	void SetTweenStarDisappear(CustomImage image)
	{
		if (!image.gameObject.activeSelf) {
			image.gameObject.SetActive(true);
		}
		if (LeanTween.isTweening(image.gameObject))
		{
			LeanTween.cancel(image.gameObject);
		}
		m_IsStarTween = true;
		bool is_first_half = true;
		Action second_half_anim = () => {
			if (!LeanTween.isTweening(image.gameObject) && is_first_half) {
				is_first_half = false;
				LeanTween
					.color(image.rectTransform, INVISIBLE_COLOR, 0.25f)
					.setOnComplete(()=> {
						if (!LeanTween.isTweening(image.gameObject)) {
							m_IsStarTween = false;
						}
					});
				LeanTween
					.scale(image.rectTransform, OUT_SCALE, 0.25f)
					.setOnComplete(()=> {
						if (!LeanTween.isTweening(image.gameObject)) {
							m_IsStarTween = false;
						}
					});
			}
		};
		LeanTween
				.color(image.rectTransform, TO_INVISIBLE_COLOR, 0.25f)
				.setOnComplete(()=> {
					second_half_anim();
				});
		LeanTween
				.scale(image.rectTransform, OUT_LARGE_SCALE, 0.25f)
				.setOnComplete(()=>{
					second_half_anim();
				});
	}

	private void PlayRankUpAnim(bool rank_up, M_battle_rank befor_rank, M_battle_rank after_rank, Action complete_proc)
	{
		// The new rank is the main image going up and the old one going down, so the a and b parts
		// swap roles with direction. Each segment plays once.
		if (rank_up) {
			DSM.Play("SE", "80_TenkaichiRankUp");
			ReplaceSsSpriteText(after_rank, befor_rank);
			m_SsSprite.SetStartEndFrame(ANIM_FRAME_UP_START, ANIM_FRAME_UP_STOP);
			m_SsSprite.PlayCount = 1;
			m_SsSprite.AnimFrame = ANIM_FRAME_UP_START;
			m_SsSprite.Play();
		} else {
			DSM.Play("SE", "81_TenkaichiRankDown");
			ReplaceSsSpriteText(befor_rank, after_rank);
			m_SsSprite.SetStartEndFrame(ANIM_FRAME_DOWN_START, ANIM_FRAME_DOWN_STOP);
			m_SsSprite.PlayCount = 1;
			m_SsSprite.AnimFrame = ANIM_FRAME_DOWN_START;
			m_SsSprite.Play();
		}
		// Without a callback no coroutine is started, and nothing reports the end.
		if (complete_proc != null) {
			StartCoroutine(PlayAnimationCoroutine(complete_proc));
		}
	}

	System.Collections.IEnumerator PlayAnimationCoroutine(Action complete_proc)
	{
		// Polls once per frame until the sprite stops playing, then calls back.
		while (true == m_SsSprite.IsPlaying()) {
			yield return 0;
		}
		if (complete_proc != null) {
			complete_proc();
		}
	}

	M_battle_rank GetNextBattleRank()
	{
		// Both branches return the target rank, so a change across several ranks is shown as one
		// transition straight to it.
		if (m_IsUp) {
			return m_AfterBattleRank;
		} else {
			return m_AfterBattleRank;
		}
	}

	void ReplaceSsSpriteText(M_battle_rank main_rank, M_battle_rank sub_rank = null)
	{
		// Each part gets a new material copied from its current one, with _MainTex swapped for the
		// sprite's texture. UVs span the full size taken from sprite.texture, not the sprite's
		// rect. If neither the rank's sprite nor the fallback exists, sprite is null and the
		// texture access throws.
		Sprite sprite = GetAlphabetSprite(main_rank);
		SsPart part = m_SsSprite.GetPart(REPLACE_PART_MAIN_CLASS_ALPHABET);
		Material material = new Material(part.GetMaterial());
		material.SetTexture("_MainTex", sprite.texture);
		part.ChangeMaterial(material);
		part.SetUVs(
			0,
			0,
			sprite.texture.width,
			sprite.texture.height,
			sprite.texture.width,
			sprite.texture.height
		);

		// The alphabet image fills a second part as well.
		part = m_SsSprite.GetPart(REPLACE_PART_MAIN_CLASS_ALPHABET_1);
		material = new Material(part.GetMaterial());
		material.SetTexture("_MainTex", sprite.texture);
		part.ChangeMaterial(material);
		part.SetUVs(
			0,
			0,
			sprite.texture.width,
			sprite.texture.height,
			sprite.texture.width,
			sprite.texture.height
		);

		sprite = GetNameSprite(main_rank);
		part = m_SsSprite.GetPart(REPLACE_PART_MAIN_CLASS_NAME);
		material = new Material(part.GetMaterial());
		material.SetTexture("_MainTex", sprite.texture);
		part.ChangeMaterial(material);
		part.SetUVs(
			0,
			0,
			sprite.texture.width,
			sprite.texture.height,
			sprite.texture.width,
			sprite.texture.height
		);

		if (sub_rank != null) {
			sprite = GetAlphabetSprite(sub_rank);
			part = m_SsSprite.GetPart(REPLACE_PART_SUB_CLASS_ALPHABET);
			material = new Material(part.GetMaterial());
			material.SetTexture("_MainTex", sprite.texture);
			part.ChangeMaterial(material);
			part.SetUVs(
				0,
				0,
				sprite.texture.width,
				sprite.texture.height,
				sprite.texture.width,
				sprite.texture.height
			);

			sprite = GetNameSprite(sub_rank);
			part = m_SsSprite.GetPart(REPLACE_PART_SUB_CLASS_NAME);
			material = new Material(part.GetMaterial());
			material.SetTexture("_MainTex", sprite.texture);
			part.ChangeMaterial(material);
			part.SetUVs(
				0,
				0,
				sprite.texture.width,
				sprite.texture.height,
				sprite.texture.width,
				sprite.texture.height
			);
		}
	}

	UnityEngine.Sprite GetAlphabetSprite(M_battle_rank rank)
	{
		// Returns the first sprite named after rank_image_id. It falls back to the null-class
		// sprite when rank is null or nothing matches, and returns null if that is missing too.
		Sprite ret = null;
		if (rank != null) {
			ret = Array.Find(m_ClassAlphabetSprites, _sprite => _sprite.name == rank.rank_image_id);
		}

		// フォールバック処理
		if (ret == null) {
			ret = Array.Find(m_ClassAlphabetSprites, _sprite => _sprite.name == TEXTURE_NAME_NULL_CLASS_ALPHABET);
		}

		return ret;
	}

	UnityEngine.Sprite GetNameSprite(M_battle_rank rank)
	{
		// Same lookup as GetAlphabetSprite, using name_image_id in the name sprites.
		Sprite ret = null;
		if (rank != null) {
			ret = Array.Find(m_ClassNameSprites, _sprite => _sprite.name == rank.name_image_id);
		}

		// フォールバック処理
		if (ret == null) {
			ret = Array.Find(m_ClassNameSprites, _sprite => _sprite.name == TEXTURE_NAME_NULL_CLASS_NAME);
		}

		return ret;
	}

}
