/*
 * Shows one tutorial step at a time as a modal window during battle. Init prepares the window for
 * a stage: it hides everything, wires both close buttons and allocates a seen flag for each step.
 * Open looks up the step's image id and localized text and picks either the image window or the
 * text-only window. It then tweens in a dark fade and the window scale, enabling the close button
 * only when that finishes. A close click tweens everything out, deactivates the object and sets
 * the CLOSE state that IsClosed reports. Optional callbacks run after each animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Battle
{
	using UnityEngine.Events;

	public class TutorialDialog : MonoBehaviour
	{
		public enum DIALOG_TYPE
		{
			IMAGE_DIALOG,
			TEXT_DIALOG,
		}

		/// <summary>
		/// Step enums for each stage. The value is the step index passed to Open, NONE fills index
		/// 0, and NUM is the count, used as the length of both the image id table and the seen-flag
		/// array.
		/// </summary>
		public enum BEGINNER1
		{
			NONE,

			STEP_01,
			STEP_02,
			STEP_03,
			STEP_04,
			STEP_05,
			STEP_06,
			STEP_07,
			STEP_08,
			STEP_09,
			STEP_10,
			STEP_11,
			STEP_12,
			STEP_13,
			STEP_14,

			NUM
		}

		public enum BEGINNER2
		{
			NONE,

			STEP_01,
			STEP_02,
			STEP_03,
			STEP_04,
			STEP_05,
			STEP_06,
			STEP_07,
			STEP_08,
			STEP_09,
			STEP_10,
			STEP_11,

			NUM
		}

		public enum BEGINNER3
		{
			NONE,

			STEP_01,
			STEP_02,
			STEP_03,
			STEP_04,
			STEP_05,
			STEP_06,
			STEP_07,
			STEP_08,
			STEP_09,
			STEP_10,
			STEP_11,
			STEP_12,
			STEP_13,
			STEP_14,
			STEP_15,
			STEP_16,
			STEP_17,
			STEP_18,
			STEP_19,
			STEP_20,

			NUM
		}

		public enum INTERMEDIATE1
		{
			NONE,

			STEP_A01,
			STEP_A02,
			STEP_A03,
			STEP_A04,
			STEP_A05,
			STEP_B01,
			STEP_B02,
			STEP_B03,
			STEP_B04,
			STEP_B05,
			STEP_B06,

			NUM
		}

		public enum INTERMEDIATE2
		{
			NONE,

			STEP_A01,
			STEP_B01,
			STEP_B02,
			STEP_B03,
			STEP_B04,
			STEP_B05,

			NUM
		}

		public enum ADVANCED
		{
			NONE,

			STEP_01,

			NUM
		}

		public enum ADDITIONAL1
		{
			NONE,

			STEP_01,

			NUM
		}

		public enum ADDITIONAL2
		{
			NONE,

			STEP_01,

			NUM
		}

		public enum ADDITIONAL3
		{
			NONE,

			STEP_01,

			NUM
		}

		/// <summary>
		/// OPEN is set as soon as Open starts; CLOSE is set only once the close animation
		/// completes.
		/// </summary>
		enum STATE
		{
			OPEN,
			CLOSE,
		}

		/// <summary>
		/// Scaled from zero to one on open and collapsed on close.
		/// </summary>
		[SerializeField] private GameObject m_Root = null;
		/// <summary>
		/// Black overlay whose alpha is tweened to 0.7 on open and back to 0 on close.
		/// </summary>
		[SerializeField] private Image m_FadeImage = null;
		[SerializeField] private GameObject m_ImageWindowRoot = null;
		[SerializeField] private GameObject m_TextWindowRoot = null;
		[SerializeField] private Image m_Image = null;
		/// <summary>
		/// Resized to the chosen sprite's texture size.
		/// </summary>
		[SerializeField] private RectTransform m_ImageRectTransform = null;
		[SerializeField] private HyphenationJpn m_HyphenationJpn = null;
		[SerializeField] private BattleEventButton m_CloseEvent = null;
		[SerializeField] private RectTransform m_TextArea = null;
		[SerializeField] private RectTransform m_TextRectTransform = null;
		[SerializeField] private CustomScrollRect m_CustomScrollRect = null;
		[SerializeField] private ContentSizeFitter m_TextSizeFitter = null;
		[SerializeField] private GameObject m_ScrollBar = null;

		/// <summary>
		/// Text and close button of the text-only window, used when the step's image id is -1.
		/// </summary>
		[SerializeField] private HyphenationJpn m_Text_HyphenationJpn = null;
		[SerializeField] private BattleEventButton m_Text_CloseEvent = null;

		[SerializeField] private Text m_Text = null;
		[SerializeField] private Text m_Text_Text = null;

		public GameObject m_BoundsPanel = null;			///<背景パネル
		public Transform m_BoundsPanelTrans = null;		///<背景パネルトランス
		public RectTransform m_BoundsPanelRectTrans = null;			///<背景パネルRectTransform
		/// <summary>
		/// One flag per step of the current stage, set when Open shows that step. It stays null
		/// until Init matches a stage.
		/// </summary>
		private bool[] m_IsViewArray = null;

		private DIALOG_TYPE m_DialogType = DIALOG_TYPE.IMAGE_DIALOG;
		private STATE m_State = STATE.OPEN;

		// チュートリアル中ウィンドウ用画像ID
		private int[] Beginner1_ImageID = new int[(int)TutorialDialog.BEGINNER1.NUM]
		{
			(int)TUT_SPRITE_NAME.NONE,

			(int)TUT_SPRITE_NAME.BEGINNER1_01,
			(int)TUT_SPRITE_NAME.BEGINNER1_02,
			(int)TUT_SPRITE_NAME.BEGINNER1_03,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.BEGINNER1_05,
			(int)TUT_SPRITE_NAME.BEGINNER1_06,
			(int)TUT_SPRITE_NAME.BEGINNER1_07,
			(int)TUT_SPRITE_NAME.BEGINNER1_08,
			(int)TUT_SPRITE_NAME.BEGINNER1_09,
			(int)TUT_SPRITE_NAME.BEGINNER1_10,
			(int)TUT_SPRITE_NAME.BEGINNER1_11,
			(int)TUT_SPRITE_NAME.BEGINNER1_12,
			(int)TUT_SPRITE_NAME.BEGINNER1_13,
			(int)TUT_SPRITE_NAME.BEGINNER1_14,
		};

		// ヒント①１画像ID
		private int[] Beginner2_ImageID = new int[(int)TutorialDialog.BEGINNER2.NUM]
		{
			(int)TUT_SPRITE_NAME.NONE,

			(int)TUT_SPRITE_NAME.BEGINNER2_01,
			(int)TUT_SPRITE_NAME.BEGINNER2_02,
			(int)TUT_SPRITE_NAME.BEGINNER2_03,
			(int)TUT_SPRITE_NAME.BEGINNER2_04,
			(int)TUT_SPRITE_NAME.BEGINNER2_05,
			(int)TUT_SPRITE_NAME.BEGINNER2_06,
			(int)TUT_SPRITE_NAME.BEGINNER2_07,
			(int)TUT_SPRITE_NAME.BEGINNER2_08,
			(int)TUT_SPRITE_NAME.BEGINNER2_09,
			(int)TUT_SPRITE_NAME.BEGINNER2_10,
			(int)TUT_SPRITE_NAME.BEGINNER2_11,
		};

		// ヒント②１画像ID
		private int[] Beginner3_ImageID = new int[(int)TutorialDialog.BEGINNER3.NUM]
		{
			(int)TUT_SPRITE_NAME.NONE,

			(int)TUT_SPRITE_NAME.BEGINNER3_01,
			(int)TUT_SPRITE_NAME.BEGINNER3_02,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.BEGINNER3_04,
			(int)TUT_SPRITE_NAME.BEGINNER3_05,
			(int)TUT_SPRITE_NAME.BEGINNER3_06,
			(int)TUT_SPRITE_NAME.BEGINNER3_07,
			(int)TUT_SPRITE_NAME.BEGINNER3_08,
			(int)TUT_SPRITE_NAME.BEGINNER3_09,
			(int)TUT_SPRITE_NAME.BEGINNER3_10,
			(int)TUT_SPRITE_NAME.BEGINNER3_11,
			(int)TUT_SPRITE_NAME.BEGINNER3_12,
			(int)TUT_SPRITE_NAME.BEGINNER3_13,
			(int)TUT_SPRITE_NAME.BEGINNER3_14,
			(int)TUT_SPRITE_NAME.BEGINNER3_15,
			(int)TUT_SPRITE_NAME.BEGINNER3_16,
			(int)TUT_SPRITE_NAME.BEGINNER3_17,
			(int)TUT_SPRITE_NAME.BEGINNER3_18,
			(int)TUT_SPRITE_NAME.BEGINNER3_19,
			(int)TUT_SPRITE_NAME.BEGINNER3_20,
		};

		// 入門２画像ID
		private int[] Intermediate1_ImageID = new int[(int)TutorialDialog.INTERMEDIATE1.NUM]
		{
			(int)TUT_SPRITE_NAME.NONE,

			(int)TUT_SPRITE_NAME.INTERMEDIATE1_01,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.INTERMEDIATE1_05,
			(int)TUT_SPRITE_NAME.INTERMEDIATE1_06,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.INTERMEDIATE1_08,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.NONE,
		};

		// 入門３画像ID
		private int[] Intermediate2_ImageID = new int[(int)TutorialDialog.INTERMEDIATE2.NUM]
		{
			(int)TUT_SPRITE_NAME.NONE,

			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.NONE,
			(int)TUT_SPRITE_NAME.NONE,
		};

		// 上級者画像ID
		private int[] Advanced_ImageID = new int[(int)TutorialDialog.ADVANCED.NUM]
		{
			(int)TUT_SPRITE_NAME.NONE,

			(int)TUT_SPRITE_NAME.NONE,
		};

		// 追加ミッション攻略１画像ID
		private int[] Additional1_ImageID = new int[(int)TutorialDialog.ADDITIONAL1.NUM]
		{
			(int)TUT_SPRITE_NAME.NONE,

			(int)TUT_SPRITE_NAME.NONE,
		};

		// 追加ミッション攻略２画像ID
		private int[] Additional2_ImageID = new int[(int)TutorialDialog.ADDITIONAL2.NUM]
		{
			(int)TUT_SPRITE_NAME.NONE,

			(int)TUT_SPRITE_NAME.NONE,
		};

		// 追加ミッション攻略３画像ID
		private int[] Additional3_ImageID = new int[(int)TutorialDialog.ADDITIONAL3.NUM]
		{
			(int)TUT_SPRITE_NAME.NONE,

			(int)TUT_SPRITE_NAME.NONE,
		};

		/// <summary>
		/// Optional callbacks that run after the open and close animations. Each setter replaces
		/// the previous callback.
		/// </summary>
		protected UnityAction m_OnOpenComplete = null;
		protected UnityAction m_OnCloseComplete = null;

		/// <summary>
		/// Must run before Open. Clicking either close button switches that button off before
		/// calling Close. Both buttons stay off until an open animation finishes.
		/// </summary>
		public void Init(TutorialApplication.TutorialStage stage)
		{
			m_CloseEvent.SetEnable(false);
			m_CloseEvent.SetPointerClickProc(() =>
			{
				m_CloseEvent.SetEnable(false);
				Close();
			});

			m_Text_CloseEvent.SetEnable(false);
			m_Text_CloseEvent.SetPointerClickProc(() =>
			{
				m_Text_CloseEvent.SetEnable(false);
				Close();
			});

			// Starts fully transparent and at zero scale, which is where the open tweens start
			// from.
			m_FadeImage.color = new Color(0, 0, 0, 0);
			m_Root.transform.localScale = new Vector3(0, 0, 0);

			gameObject.SetActive(false);

			m_ImageWindowRoot.SetActive(false);
			m_TextWindowRoot.SetActive(false);

			// Each call allocates a fresh all-false array, so steps seen under an earlier Init
			// show again. A stage not listed leaves the previous array in place.
			switch (stage)
			{
				case TutorialApplication.TutorialStage.Beginner1:		m_IsViewArray = new bool[(int)BEGINNER1.NUM];		break;
				case TutorialApplication.TutorialStage.Beginner2:		m_IsViewArray = new bool[(int)BEGINNER2.NUM];		break;
				case TutorialApplication.TutorialStage.Beginner3:		m_IsViewArray = new bool[(int)BEGINNER3.NUM];		break;
				case TutorialApplication.TutorialStage.Intermediate1:	m_IsViewArray = new bool[(int)INTERMEDIATE1.NUM];	break;
				case TutorialApplication.TutorialStage.Intermediate2:	m_IsViewArray = new bool[(int)INTERMEDIATE2.NUM];	break;
				case TutorialApplication.TutorialStage.Advanced:		m_IsViewArray = new bool[(int)ADVANCED.NUM];		break;
				case TutorialApplication.TutorialStage.Additional_Mission1:	m_IsViewArray = new bool[(int)ADDITIONAL1.NUM];	break;
				case TutorialApplication.TutorialStage.Additional_Mission2:	m_IsViewArray = new bool[(int)ADDITIONAL2.NUM];	break;
				case TutorialApplication.TutorialStage.Additional_Mission3:	m_IsViewArray = new bool[(int)ADDITIONAL3.NUM];	break;
			}

			m_Text.fontSize = 25;
			m_Text_Text.fontSize = 25;
		}

		/// <summary>
		/// Returns false when Init has not set up a seen-flag array. With is_view_check false, the
		/// step is shown every time; with true, it is shown only if it has not been seen since
		/// Init. step must be below the NUM of the stage's enum, because it indexes both the flags
		/// and the image id table.
		/// </summary>
		public bool Open(TutorialApplication.TutorialStage stage, int step, bool is_view_check = false)
		{
			if (m_IsViewArray == null)
			{
				return false;
			}

			if (is_view_check == false || m_IsViewArray[step] == false)
			{
				gameObject.SetActive(true);

				m_DialogType = SetTutorialType(stage, step);

				switch (m_DialogType)
				{
					case DIALOG_TYPE.IMAGE_DIALOG:
						m_ImageWindowRoot.SetActive(true);
						m_TextWindowRoot.SetActive(false);
						break;

					case DIALOG_TYPE.TEXT_DIALOG:
						m_ImageWindowRoot.SetActive(false);
						m_TextWindowRoot.SetActive(true);
						break;
				}

				// Reset before tweening so that a reopen starts invisible and at zero size,
				// whatever state the last close left behind.
				m_FadeImage.color = new Color(0, 0, 0, 0);
				m_Root.transform.localScale = new Vector3(0, 0, 0);

				LeanTween.alpha(m_FadeImage.GetComponent<RectTransform>(), 0.7f, 0.2f);
				// Both tweens last 0.2 s. The close button, and scrolling for image windows, are
				// set up only when the scale tween completes.
				LeanTween.scale(m_Root, new Vector3(1, 1, 1), 0.2f).setEase(LeanTweenType.linear).setOnComplete(() =>
				{
					switch (m_DialogType)
					{
						case DIALOG_TYPE.IMAGE_DIALOG:
							// Scrolls the text back to the top and stops any scroll motion left
							// over from the previous step.
							m_TextRectTransform.anchoredPosition = new Vector2(m_TextRectTransform.anchoredPosition.x, 0);
							m_CustomScrollRect.velocity = Vector2.zero;
							m_CustomScrollRect.vertical = true;

							m_CloseEvent.SetEnable(true);
							break;

						case DIALOG_TYPE.TEXT_DIALOG:
							m_Text_CloseEvent.SetEnable(true);
							break;
					}
					if (m_OnOpenComplete != null)
					{
						m_OnOpenComplete();
					}
				});

				// Marked as seen and set to OPEN immediately, before the animation ends, so
				// IsClosed turns false at once.
				m_IsViewArray[step] = true;
				m_State = STATE.OPEN;
				return true;
			}
			return false;
		}

		public bool IsClosed()
		{
			// Becomes true only after a close animation finishes. It is false from the start,
			// because m_State begins as OPEN.
			return (STATE.CLOSE == m_State);
		}

		/// <summary>
		/// Runs in 0.1 s, twice as fast as opening. The window is flattened to scale (1, 0, 0),
		/// keeping its width; then the object is deactivated, CLOSE is set and the close callback
		/// is called.
		/// </summary>
		private void Close()
		{
			LeanTween.alpha(m_FadeImage.GetComponent<RectTransform>(), 0, 0.1f);
			LeanTween.scale(m_Root, new Vector3(1, 0, 0), 0.1f).setOnComplete(() =>
			{
				gameObject.SetActive(false);
				m_State = STATE.CLOSE;

				if (m_OnCloseComplete != null)
				{
					m_OnCloseComplete();
				}
			});
		}

		/// <summary>
		/// Fills the window contents for the step and returns which window to use. An image id
		/// other than -1 selects the image window. A stage missing from the switch keeps -1 and
		/// null text, which gives the text window. Whether a table entry of TUT_SPRITE_NAME.NONE
		/// counts as "no image" depends on that member's value compared with -1.
		/// </summary>
		private DIALOG_TYPE SetTutorialType(TutorialApplication.TutorialStage stage, int step)
		{
			int imageId = -1;
			string text = null;

			switch(stage)
			{
				case TutorialApplication.TutorialStage.Beginner1:
					imageId = Beginner1_ImageID[step];
					// Keys write the step as two digits, so Beginner1 step 3 reads
					// "Tutorial_Text_Beginner1_03".
					text = StringTable.Instance.GetText("Tutorial_Text_Beginner1_" + step.ToString("00"));
					break;

				case TutorialApplication.TutorialStage.Beginner2:
					imageId = Beginner2_ImageID[step];
					text = StringTable.Instance.GetText("Tutorial_Text_Beginner2_" + step.ToString("00"));
					break;

				case TutorialApplication.TutorialStage.Beginner3:
					imageId = Beginner3_ImageID[step];
					text = StringTable.Instance.GetText("Tutorial_Text_Beginner3_" + step.ToString("00"));
					break;

				case TutorialApplication.TutorialStage.Intermediate1:
					imageId = Intermediate1_ImageID[step];
					text = StringTable.Instance.GetText("Tutorial_Text_Intermediate1_" + step.ToString("00"));
					break;

				case TutorialApplication.TutorialStage.Intermediate2:
					imageId = Intermediate2_ImageID[step];
					text = StringTable.Instance.GetText("Tutorial_Text_Intermediate2_" + step.ToString("00"));
					break;

				case TutorialApplication.TutorialStage.Advanced:
					imageId = Advanced_ImageID[step];
					// Advanced and the additional missions each read one fixed key, whatever the
					// step.
					text = StringTable.Instance.GetText("Tutorial_Text_Advanced_" + 1.ToString("00"));
					break;

				case TutorialApplication.TutorialStage.Additional_Mission1:
					imageId = Additional1_ImageID[step];
					text = StringTable.Instance.GetText("Tutorial_Text_Additional_" + 1.ToString("00"));
					break;

				case TutorialApplication.TutorialStage.Additional_Mission2:
					imageId = Additional2_ImageID[step];
					text = StringTable.Instance.GetText("Tutorial_Text_Additional_" + 2.ToString("00"));
					break;

				case TutorialApplication.TutorialStage.Additional_Mission3:
					imageId = Additional3_ImageID[step];
					text = StringTable.Instance.GetText("Tutorial_Text_Additional_" + 3.ToString("00"));
					break;
			}

			if (imageId != -1)
			{
				m_Image.sprite = BattleResource.Instance.GetTutorialSprite((TUT_SPRITE_NAME)imageId);
                // Sizes the image at one layout unit per texture pixel.
                m_ImageRectTransform.sizeDelta = new Vector2(m_Image.sprite.texture.width, m_Image.sprite.texture.height);
				m_HyphenationJpn.SetText(text);

				// Forces the fitter to resize the text rect now, so the height compared on the
				// next line reflects the new text.
				m_TextSizeFitter.SetLayoutVertical();
				m_ScrollBar.SetActive((m_TextRectTransform.rect.height > m_TextArea.rect.height));

				return DIALOG_TYPE.IMAGE_DIALOG;
			}
			else
			{
				m_Text_HyphenationJpn.SetText(text);

				return DIALOG_TYPE.TEXT_DIALOG;
			}
		}

		/// <summary>
		/// Passing null turns the callback off.
		/// </summary>
		public void SetOnOpenCompleteProc(UnityAction proc)
		{
			m_OnOpenComplete = proc;
		}

		public void SetOnCloseCompleteProc(UnityAction proc)
		{
			m_OnCloseComplete = proc;
		}
	}
}
