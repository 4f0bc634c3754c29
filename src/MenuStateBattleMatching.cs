/*
 * Runs the battle matching screen. Start turns the active or limited deck into the shared battle
 * setting, shows the player's portrait (and a rank badge in rank battles), then enters the first
 * matching phase. UpdateAnimationStep drives the versus presentation as a small step machine. It
 * waits for a minimum time and for both portraits to load, then plays layered back, front and
 * white-out animations with names, messages and badges attached to animation parts. It can insert
 * a rank-match cut-in before handing off to the OUT phase. Portrait sprites stay in
 * m_SpriteDictionary from load until Destroy unloads them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルマッチング画面クラス
/// </summary>
public class MenuStateBattleMatching : MenuStateBase
{
	private const int REPLACE_TEXTURE_SIZE_X = 512;
	private const int REPLACE_TEXTURE_SIZE_Y = 512;

	// マッチング待機中のくるくるエフェクトの回転速度
	private const float MATCHING_CIRCLE_DELTE_TIME = 0.3f;

	// マッチングステータスフェーズ
	public enum MATCHING_TYPE
	{
		Random,			// ランダムマッチング
		FriendWait,		// フレンド対戦（待機側）
		FriendJoin,		// フレンド対戦（参加側）
		Ranker,			// ランカー戦
		Tournament,     // トーナメント戦
	}

	/// <summary>
	/// Presentation steps run in the order FIRST_WAIT, PLAY_MATHING, then PLAY_RANK_MATCH only when
	/// the start data asks for it, and PLAY_WHITE_OUT last.
	/// </summary>
	private enum MATHICHING_ANIM_STEP
	{
		FIRST_WAIT,
		PLAY_MATHING,
		PLAY_RANK_MATCH,
		PLAY_WHITE_OUT,
	}

	private enum PHASE
	{
		CONNCECT_MATCHING_START,   // マッチング通信開始
		RESOURCES_LOAD_WAIT,       // 更新リソースのロード待ち

		IN,						// イン中

		PUN_LOG_IN,       		// インターネット接続チェック
		PUN_LOG_IN_WAIT,  		// インターネット接続チェック

		PUN_LOG_IN_SUCCESS, 	// マッチング通信シーケンスFINISH
		PUN_LOG_IN_FAILED, 		// マッチング通信シーケンスFINISH
		PUN_LOG_IN_FAILED_MAXCCU, // マッチング通信シーケンスFINISH

		PUN_SET_FRIEND,
		PUN_SET_FRIEND_WAIT,

		PUN_CCUMAX_WAIT,// 現在のプレイヤー数が多いのでお待ち下さい

		MATCHING_START,
		UPDATE,

		FOUND_ENEMY,

		// バトル開始待ち通信用フェーズ
		BATTLE_START_CONNECT,

		MATCH_ANIMATION,
		SYNC_BTLID,
		SYNC_PARAM,

		// バトル開始待ち通信用フェーズ
		BATTLE_CANCEL_CONNECT,

		ERROR,
		NOT_FOUND,
		TIMEOUT,

		OUT,						// アウト中

		CONNCECT_MATCHING_CANCEL, // キャンセル開始待ち
		EXIT,						// Exit

	}

	// マッチング時の勲章
	private enum RANKER_TYPE
	{
		None,
		HasRewardA,
		NoRewardA,
		Other,
	}

	/// <summary>
	/// Static, so the value persists across instances of this screen; the presentation reads it to
	/// decide whether tournament win/lose records are shown or hidden.
	/// </summary>
	public static MATCHING_TYPE s_MatchingType = MATCHING_TYPE.Random;

	[SerializeField]
	private GameObject m_MatchingCircle;
	[SerializeField]
	private UnityEngine.UI.Text m_MatchingStateText;
	[SerializeField]
	private RectTransform m_MatchingAnimationRoot;

	[SerializeField]
	private UnityEngine.UI.Text m_MyDigitalItemName;
	[SerializeField]
	private UnityEngine.UI.Text m_MyDigitalItemMes;
	// トーナメント対戦結果背景
	[SerializeField]
	private CustomImage m_MyDigitalItemResultBG;
	// トーナメント対戦結果表示テキスト
	[SerializeField]
	private UnityEngine.UI.Text m_MyDigitalItemResult;

	[SerializeField]
	private UnityEngine.UI.Text m_EnemyDigitalItemName;
	[SerializeField]
	private UnityEngine.UI.Text m_EnemyDigitalItemMes;
	// トーナメント対戦結果背景
	[SerializeField]
	private CustomImage m_EnemyDigitalItemResultBG;
	// トーナメント対戦結果表示テキスト
	[SerializeField]
	private UnityEngine.UI.Text m_EnemyDigitalItemResult;

	[SerializeField]
	private GameObject m_RankerClassPefab;

	private bool m_MatchingSuccess = false;

	// マッチングタイムアウト（秒数のマイナス値は無限）[秒]
	private	float	m_TimeOutCnt;

	private const float MATCHING_TIMEOUT_TIME = -1.0f;

	// Bugtricksのために制御が帰ってこない場合にエラーにするための特殊タイムアウトタイムの設定。これだけ延長して、その間フレンド参加を入れる。
	private const float BTLIDSYNC_TIMEOUT_TIME = 20.0f;

	//（デバッグ用）ステート変更した時前回と違うフレームじゃないと
	//表示されないようになっているので対策
	private int m_Step = 0;
	private int m_StepOld = 0;

	private float m_WaitStartTime = 0.0f;


	private string m_ErrorMessage = string.Empty;

	/// <summary>
	/// Resource paths of the four layered animations built during the presentation: back, front,
	/// rank-match cut-in and white-out.
	/// </summary>
	private readonly string MATCHING_ANIMATION_NAME_FRONT = "ssa/menu_matching/assets/ANM_matting_front_ssa";
	private readonly string MATCHING_ANIMATION_NAME_BACK = "ssa/menu_matching/assets/ANM_matting_back_ssa";
	private readonly string MATCHING_ANIMATION_NAME_RANK_MATCH = "ssa/menu_matching/assets/BTL_EF004_anime_1_ssa";
	private readonly string MATCHING_WHITEOUT_ANIMATION_NAME = "ssa/menu_matching/assets/ANM_matting_RECT_ssa";
	private readonly string REPLACE_ANIMATION_SHADER = "Ss/NonColorMixAlpha";
	/// <summary>
	/// Part names inside the back animation whose transforms receive the two portraits and the two
	/// rank badges.
	/// </summary>
	private readonly string REPLACE_PART_MY_MENU_CHAR = "BT1-001";
	private readonly string REPLACE_PART_ENEMY_MENU_CHAR = "BT1-024";
	private readonly string REPLACE_PART_MY_RANK = "Obj_rank_icon_1";
	private readonly string REPLACE_PART_ENEMY_RANK = "Obj_rank_icon";
	private readonly string WHITEOUT_PART_NAME = "RECT";
	/// <summary>
	/// Local positions used in Start for the player's own portrait and rank badge, relative to this
	/// screen's transform.
	/// </summary>
	private readonly Vector2 USER_DIGITAL_ITEM_POS = new Vector2(-200f, 34.0f);
	private readonly Vector2 USER_RANK_POS = new Vector2(-270.0f, 200.0f);

	/// <summary>
	/// 1.4 s is the minimum wait before the versus animation starts, 0.8 s is the pause after both
	/// back and front stop before the white-out, and 2.5 s is the delay of the phase-in sound.
	/// </summary>
	private const float MATCHING_ANIMATION_WAIT = 1.4f;
	private const float MATCHING_ANIMATION_FINISH_WAIT = 0.8f;
	private const float MATCHING_ANIMATION_START_SE_TIME = 1.1f;
	private const float MATCHING_ANIMATION_END_SE_TIME = 2.5f;

	private MenuSprite m_MatchingAnimationFrontMenuSprite;
	private MenuSprite m_MatchingAnimationBackMenuSprite;
	private MenuSprite m_MatchingAnimationWhiteOutMenuSprite;
	private MenuSprite m_MatchingAnimationRankMatchMenuSprite;
	private MenuStateBattleMatching.MATHICHING_ANIM_STEP m_AnimStep;
	/// <summary>
	/// Starts true so the very first call on the default FIRST_WAIT step runs that step's setup.
	/// </summary>
	private bool m_IsAnimStepInit = true;
	/// <summary>
	/// Shared countdown reused by steps: loaded with 1.4 s in FIRST_WAIT, then 0.8 s in
	/// PLAY_MATHING, and decremented by Time.deltaTime.
	/// </summary>
	private float m_MatchingAnimationWait;
	private bool m_IsMyIconLoaded;

	/// <summary>
	/// Opponent data read for the enemy portrait id, message id, name, rank id and star count;
	/// starts as an empty instance rather than null.
	/// </summary>
	private	ResponseBattleOpponentData	m_EnemyData = new ResponseBattleOpponentData();
	private RankerClass m_RankerClass;

	/// <summary>
	/// Its show_rank_match flag decides whether the rank-match cut-in step is inserted.
	/// </summary>
	private ResponseBattleStartData m_BattleStartData = new ResponseBattleStartData();

	/// <summary>
	/// 通信エラーの詳細情報（エラー表示用）
	/// </summary>
	string m_ConnectErrorMessage = string.Empty;

	/// <summary>
	/// Keyed by menu character id; entries appear only when an async load callback stores them, and
	/// Destroy unloads every stored sprite.
	/// </summary>
	private Dictionary<string, Sprite> m_SpriteDictionary;

	//マッチングキャンセルのタイムアウトを管理します
	private const float TIMEOUT_TIME = 60.0f;
	float m_TimeoutCnt;

	private bool m_IsMaxDialogView;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		m_MatchingStateText.text = string.Empty;

		SlideInReady(null);
		// The return button is disabled for the duration of matching.
		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetUserStatusVisible(true);

		{
			// The player's own portrait is created immediately; its size and UV position are
			// applied only inside the load callback, which also sets m_IsMyIconLoaded.
			GameObject tmp = GameObject.Instantiate(m_ParentScene.m_MenuDigitalItemPrefab);
			tmp.transform.SetParent(this.transform, false);
			tmp.transform.localPosition = USER_DIGITAL_ITEM_POS;
			MenuDigitalItem digital_item = tmp.GetComponent<MenuDigitalItem>();
			M_menu_char menu_char_param = DigitalItemMenuCharTable.Get(UserStatusManager.data.menu_char_id);
			digital_item.SetDigitalItemID(UserStatusManager.data.menu_char_id);
			digital_item.LoadSprite(() =>
				{
					m_IsMyIconLoaded = true;
					digital_item.SetSize(MenuDigitalItem.SIZE_TYPE.HOME);
					digital_item.SetPosImageLeftUp(new Vector2(menu_char_param.large_uv_pos_x, menu_char_param.large_uv_pos_y));
				});
		}

		// The rank badge exists only in rank battles, drawn at sorting order 75.
		if(m_ParentScene.m_BattleType == GameDefine.BATTLE_TYPE.RANK)
		{
			GameObject ranker_class_obj = GameObject.Instantiate(m_RankerClassPefab);
			ranker_class_obj.transform.SetParent(this.transform, false);
			m_RankerClass = ranker_class_obj.GetComponent<RankerClass>();
			m_RankerClass.m_Rect.localPosition = USER_RANK_POS;
			m_RankerClass.SetAnimationSortingLayerOrder(75);
			m_RankerClass.SetView(UserStatusManager.Instance.GetBattleRank(), UserStatusManager.data.star);
		}
		// The loop below only appends to m_PlayerDeck, so the setting is cleared first.
		Battle.Setting.Instance.Clear();

		//現在のデッキの証明書データからデッキ受け取り

		List<CardSystemInfo> m_PlayerDeck = null;
		// A limited deck is looked up by its active id; otherwise the local active deck is used.
		if (DeckManager.Instance.IsActiveDeckLimited() == false)
		{
			//ローカルデッキの場合
			m_PlayerDeck = DeckManager.Instance.GetActiveDeck();
		}
		else
		{
			m_PlayerDeck = DeckManager.Instance.GetLimitedDeck(DeckManager.Instance.GetLimitedActiveDeckId()).m_CardList;
		}

		//デッキのカードをバトルシステム用のデータにも変換
		for (int i = 0; i < m_PlayerDeck.Count; ++i)
		{
			// Entries without a card are skipped.
			if (m_PlayerDeck[i].m_Card != null)
			{
				// Each card is added once per m_UniqueData entry, so an entry with three unique
				// records yields three CardInfo items with the same SysID. A card with type "1"
				// writes the two hero slots on every pass, each time with the same values. Cards
				// that are neither deck cards nor type "1" are dropped.
				for (int k = 0; k < m_PlayerDeck[i].m_UniqueData.Count; ++k)
				{
					if (CardTable.IsDeckCard(m_PlayerDeck[i].m_Card) == true)
					{
						Battle.CardInfo	card_info = new Battle.CardInfo();
						card_info.SysID = m_PlayerDeck[i].m_Card.id;
						Battle.Setting.Instance.m_PlayerDeck.Add(card_info);
					}
					else if (m_PlayerDeck[i].m_Card.card_type_id == "1")
					{
						// 0が先で、1が進化後にしておく
						Battle.Setting.Instance.m_PlayerHero[0] = new Battle.CardInfo();
						Battle.Setting.Instance.m_PlayerHero[0].SysID = m_PlayerDeck[i].m_Card.id;
						Battle.Setting.Instance.m_PlayerHero[1] = new Battle.CardInfo();
						Battle.Setting.Instance.m_PlayerHero[1].SysID = m_PlayerDeck[i].m_Card.after_card_id;
					}
				}
			}
		}

		// Created after the deck setup; FIRST_WAIT fills it.
		m_SpriteDictionary = new Dictionary<string, Sprite>();
		m_IsMaxDialogView = true;
		SetPhase(PHASE.CONNCECT_MATCHING_START);
	}

	protected override void UpdateProc()
	{
		// Reports this state as finished on every update call.
		SetFinishState(true);
	}

	/// <summary>
	/// ステートOUT処理呼び出し関数
	/// </summary>
	public override void StateOut()
	{
		SetPhase(PHASE.OUT);
	}

	/// <summary>
	/// 戻るボタンを押したら
	/// </summary>
	public override void ProcReturnBtn()
	{
		// The return button goes straight to the OUT phase.
		StateOut();
	}

	public override void Destroy()
	{
		foreach (KeyValuePair<string, Sprite> temp in m_SpriteDictionary)
		{
			MenuDigitalItemSpriteManager.Unload(temp.Value);
		}
	}

	/// <summary>
	/// Sums rarity weights over the converted deck: 1, 5 or 25 per card. It adds five times those
	/// weights for the hero, then two per win, and caps the total at 300. Example: ten rarity "2"
	/// cards, two rarity "4", a rarity "3" hero and 50 wins give 10 + 50 + 25 + 100 = 185. Other
	/// rarity ids add nothing.
	/// </summary>
	float GetPlayerMatchingRate()
	{
		float rate = 0f;
		
		foreach (var temp in Battle.Setting.Instance.m_PlayerDeck)
		{
			M_card card_param = CardTable.Get(temp.SysID);

			switch (card_param.rarity_id)
			{
				case "2":
					rate += 1;
					break;
				case "3":
				case "5":
					rate += 5;
					break;
				case "4":
				case "7":
					rate += 25;
					break;
			}
		}
		
		// A missing base hero logs an error and contributes nothing.
		if (Battle.Setting.Instance.m_PlayerHero[0] != null)
		{
			M_card card_param = CardTable.Get(Battle.Setting.Instance.m_PlayerHero[0].SysID);
			switch (card_param.rarity_id)
			{
				case "2":
					rate += 5;
					break;
				case "3":
				case "5":
					rate += 25;
					break;
				case "4":
				case "7":
					rate += 125;
					break;
			}
		}
		else
		{
			Debug.LogError("あり得ない筈。。");
		}

		rate = rate + UserStatusManager.data.win_count * 2;
		rate = Mathf.Min(rate, 300f); //レーティングの上限は300リッチポイント

		return rate;
	}

	/// <summary>
	/// Every listed battle type returns to deck select; any other type logs a warning and falls
	/// back to the battle top screen.
	/// </summary>
	private MenuSceneMain.MenuState GetReturnState()
	{
		switch(m_ParentScene.m_BattleType)
		{
			case GameDefine.BATTLE_TYPE.FRIEND:
				return MenuSceneMain.MenuState.BattleDeckSelect;
			case GameDefine.BATTLE_TYPE.TOURNAMENT:
				return MenuSceneMain.MenuState.BattleDeckSelect;
			case GameDefine.BATTLE_TYPE.RANDOM:
			case GameDefine.BATTLE_TYPE.RANK:
				return MenuSceneMain.MenuState.BattleDeckSelect;
			default:
				Debug.LogWarning("Failed GetReturnState !!!!! battle_type:" + m_ParentScene.m_BattleType);
				return MenuSceneMain.MenuState.BattleTop;
		}
	}

	/// <summary>
	/// Arms the one-shot flag so the next IsAnimStepInit call reports the new step as fresh.
	/// </summary>
	private void SetAnimStep(MATHICHING_ANIM_STEP step)
	{
		m_IsAnimStepInit = true;
		m_AnimStep = step;
	}

	/// <summary>
	/// Returns true only on the first call after SetAnimStep and clears the flag, so each step's
	/// setup block runs exactly once.
	/// </summary>
	private bool IsAnimStepInit()
	{
		bool is_init = m_IsAnimStepInit;
		m_IsAnimStepInit = false;
		return is_init;
	}

	/// <summary>
	/// Advances the presentation by one call. Each case runs its setup when IsAnimStepInit reports
	/// a fresh step, then polls timers or animation state to choose the next step.
	/// </summary>
	private void UpdateAnimationStep()
	{
		switch (m_AnimStep)
		{
			case MATHICHING_ANIM_STEP.FIRST_WAIT:
			{
				string char_id = UserStatusManager.data.menu_char_id;
				string enemy_menu_char_id = m_EnemyData.menu_char_id;

				if (IsAnimStepInit())
				{
					m_MatchingAnimationWait = MATCHING_ANIMATION_WAIT;
					// The player's portrait is requested each time this step initialises; the
					// enemy's is skipped if its id is already a key.
					MenuDigitalItemSpriteManager.LoadAsync(char_id, (sprite) => { m_SpriteDictionary[char_id] = sprite; });
					if (!m_SpriteDictionary.ContainsKey(enemy_menu_char_id))
					{
						MenuDigitalItemSpriteManager.LoadAsync(enemy_menu_char_id, (sprite) => { m_SpriteDictionary[enemy_menu_char_id] = sprite; });
					}
				}

				m_MatchingAnimationWait = m_MatchingAnimationWait - Time.deltaTime;
				// Advances only after the 1.4 s minimum wait has run out and both portraits have
				// finished loading. Each key is checked for presence before it is read, since an
				// entry exists only after its load callback has stored it.
				if (m_MatchingAnimationWait < 0.0f && m_SpriteDictionary.ContainsKey(char_id) && m_SpriteDictionary.ContainsKey(enemy_menu_char_id) && m_SpriteDictionary[char_id] != null && m_SpriteDictionary[enemy_menu_char_id] != null)
				{
					SetAnimStep(MATHICHING_ANIM_STEP.PLAY_MATHING);
				}
			}
			break;

			case MATHICHING_ANIM_STEP.PLAY_MATHING:
			{
				if (IsAnimStepInit())
				{
					m_MatchingAnimationRoot.gameObject.SetActive(true);
					m_MatchingAnimationBackMenuSprite = InstantiateAndPlayAnimation(m_MatchingAnimationRoot, MATCHING_ANIMATION_NAME_BACK, "Top", 0);
					// Vector3.back times 20 places the back layer at z = -20. Front, white-out and
					// later the rank-match cut-in sit at -40, -60 and -80, matching their sorting
					// orders 0, 25, 50 and 76.
					m_MatchingAnimationBackMenuSprite.transform.position = Vector3.back * 20.0f;
					m_MatchingAnimationFrontMenuSprite = InstantiateAndPlayAnimation(m_MatchingAnimationRoot, MATCHING_ANIMATION_NAME_FRONT, "Top", 25);
					m_MatchingAnimationFrontMenuSprite.transform.position = Vector3.back * 40.0f;
					m_MatchingAnimationWhiteOutMenuSprite = InstantiateAndPlayAnimation(m_MatchingAnimationRoot, MATCHING_WHITEOUT_ANIMATION_NAME, "Top", 50);
					m_MatchingAnimationWhiteOutMenuSprite.transform.position = Vector3.back * 60.0f;
					// The phase-in sound is scheduled 2.5 s after this setup, independent of
					// animation progress.
					DSM.PlayDelayed("SE", "50_PhaseIn", MATCHING_ANIMATION_END_SE_TIME, false);

					string char_id = UserStatusManager.data.menu_char_id;
					string enemy_menu_char_id = m_EnemyData.menu_char_id;

					SsSprite ss_sprite = m_MatchingAnimationBackMenuSprite.GetSsSprite();
					SsPart my_icon_part = ss_sprite.GetPart(REPLACE_PART_MY_MENU_CHAR);
					SsPart enemy_icon_part = ss_sprite.GetPart(REPLACE_PART_ENEMY_MENU_CHAR);
					// InstantiateMyicon indexes the dictionary directly, so both ids must already
					// be keys; FIRST_WAIT guarantees this before advancing.
					InstantiateMyicon(char_id, my_icon_part);
					InstantiateMyicon(enemy_menu_char_id, enemy_icon_part);

					// Whichever of front and back finishes second restarts the 0.8 s countdown, so
					// the white-out pause is measured from when both have stopped.
					m_MatchingAnimationFrontMenuSprite.SetPlayCallbackStartCoroutine(null, (MenuSprite menu_sprite) =>
						{
							if (!m_MatchingAnimationBackMenuSprite.IsAnimPlaying())
							{
								m_MatchingAnimationWait = MATCHING_ANIMATION_FINISH_WAIT;
							}
						});

					m_MatchingAnimationBackMenuSprite.SetPlayCallbackStartCoroutine(null, (MenuSprite menu_sprite) =>
						{
							if (!m_MatchingAnimationFrontMenuSprite.IsAnimPlaying())
							{
								m_MatchingAnimationWait = MATCHING_ANIMATION_FINISH_WAIT;
							}
						});

					string matching_message_id = UserStatusManager.data.matching_message_id;
					string enemy_matching_message_id = m_EnemyData.matching_message_id;
					M_matching_message matching_message_param1 = DigitalItemMatchingMessageTable.Get(matching_message_id);
					if (matching_message_param1 != null)
					{
						m_MyDigitalItemMes.text = StringTable.Instance.GetText(matching_message_param1.name_text_id);
					}
					else
					{
						m_MyDigitalItemMes.text = string.Empty;
					}
					m_MyDigitalItemName.text = UserStatusManager.data.name;

					// Tournament records default to 0 wins and 0 losses when no data is available;
					// other matching types hide the result background and text.
					if( s_MatchingType == MATCHING_TYPE.Tournament )
					{
						int	win_count = 0;
						int	lose_count = 0;

						if( TournamentUserDataManager.Get() != null )
						{
							win_count = TournamentUserDataManager.Get().win_count;
							lose_count = TournamentUserDataManager.Get().lose_count;
						}

						m_MyDigitalItemResult.text = StringTable.Instance.GetFormat( "menu_tournament_vs_result", win_count, lose_count );
					}
					else
					{
						m_MyDigitalItemResultBG.gameObject.SetActive( false );
						m_MyDigitalItemResult.gameObject.SetActive( false );
					}

					M_matching_message matching_message_param2 = DigitalItemMatchingMessageTable.Get(enemy_matching_message_id);
					if (matching_message_param2 != null)
					{
						m_EnemyDigitalItemMes.text = StringTable.Instance.GetText(matching_message_param2.name_text_id);
					}
					else
					{
						m_EnemyDigitalItemMes.text = string.Empty;
					}
					m_EnemyDigitalItemName.text = m_EnemyData.name;

					if( s_MatchingType == MATCHING_TYPE.Tournament )
					{
						int	win_count = 0;
						int	lose_count = 0;

						if( Battle.Setting.Instance != null && Battle.Setting.Instance.m_EnemyData != null )
						{
							win_count = Battle.Setting.Instance.m_EnemyData.win_count;
							lose_count = Battle.Setting.Instance.m_EnemyData.lose_count;
						}

						m_EnemyDigitalItemResult.text = StringTable.Instance.GetFormat( "menu_tournament_vs_result", win_count, lose_count );
					}
					else
					{
						m_EnemyDigitalItemResultBG.gameObject.SetActive( false );
						m_EnemyDigitalItemResult.gameObject.SetActive( false );
					}


					// Rank badges for both players are attached to parts of the back animation
					// only in rank battles.
					if(m_ParentScene.m_BattleType == GameDefine.BATTLE_TYPE.RANK)
					{
						SsPart my_rank_part = ss_sprite.GetPart(REPLACE_PART_MY_RANK);
						SsPart enemy_rank_part = ss_sprite.GetPart(REPLACE_PART_ENEMY_RANK);
						InstantiateRankerClass(UserStatusManager.Instance.GetBattleRank(), UserStatusManager.data.star, my_rank_part.CreateTransform());
						InstantiateRankerClass(RankerTable.Get(m_EnemyData.battle_rank_id), m_EnemyData.star, enemy_rank_part.CreateTransform());
					}

					// Texts are reparented under transforms created for named animation parts so
					// they follow the animation; passing false keeps their local position,
					// rotation and scale.
					m_MyDigitalItemMes.transform.SetParent(ss_sprite.GetPart("Tex_User_mesBLUE").CreateTransform(), false);
					m_MyDigitalItemName.transform.SetParent(ss_sprite.GetPart("Tex_User_nameBLUE").CreateTransform(), false);
					m_MyDigitalItemResultBG.transform.SetParent(ss_sprite.GetPart( "Tex_User_nameBLUE").CreateTransform(), false );
					m_EnemyDigitalItemMes.transform.SetParent(ss_sprite.GetPart("Tex_User_mesRED").CreateTransform(), false);
					m_EnemyDigitalItemName.transform.SetParent(ss_sprite.GetPart("Tex_User_nameRED").CreateTransform(), false);
					m_EnemyDigitalItemResultBG.transform.SetParent(ss_sprite.GetPart( "Tex_User_nameRED").CreateTransform(), false );


					m_MatchingAnimationWait = MATCHING_ANIMATION_FINISH_WAIT;
				}

				// In the rank-match branch, once the back layer passes frame 55, back and front
				// loop frames 100 to 120 while the cut-in plays.
				if (m_BattleStartData.show_rank_match)
				{
					if (m_MatchingAnimationBackMenuSprite.GetFrame() > 55)
					{
						m_MatchingAnimationBackMenuSprite.Play(100, 120, true);
						m_MatchingAnimationFrontMenuSprite.Play(100, 120, true);
						// The white-out is held at its current frame until the cut-in ends.
						m_MatchingAnimationWhiteOutMenuSprite.Stop((int)m_MatchingAnimationWhiteOutMenuSprite.GetFrame());
						SetAnimStep(MATHICHING_ANIM_STEP.PLAY_RANK_MATCH);

						DSM.Play("SE", "86_TenkaichiRankMatch");
					}
				}
				else if (!m_MatchingAnimationFrontMenuSprite.IsAnimPlaying() && !m_MatchingAnimationBackMenuSprite.IsAnimPlaying())
				{
					// Without the cut-in, the 0.8 s countdown runs only after both layers stop.
					if (m_MatchingAnimationWait > 0.0f)
					{
						m_MatchingAnimationWait = m_MatchingAnimationWait - Time.deltaTime;
					}
					else
					{
						SetAnimStep(MATHICHING_ANIM_STEP.PLAY_WHITE_OUT);
					}
				}
			}
			break;

			case MATHICHING_ANIM_STEP.PLAY_RANK_MATCH:
			{
				if (IsAnimStepInit())
				{
					m_MatchingAnimationRankMatchMenuSprite = InstantiateAndPlayAnimation(m_MatchingAnimationRoot, MATCHING_ANIMATION_NAME_RANK_MATCH, "Top", 76);
					m_MatchingAnimationRankMatchMenuSprite.transform.position = Vector3.back * 80.0f;
				}

				// When the cut-in ends, all three layers resume from the back layer's current
				// frame without looping.
				if (!m_MatchingAnimationRankMatchMenuSprite.IsAnimPlaying())
				{
					int back_frame = (int)m_MatchingAnimationBackMenuSprite.GetFrame();
					m_MatchingAnimationBackMenuSprite.Play(back_frame, -1, false);
					m_MatchingAnimationFrontMenuSprite.Play(back_frame, -1, false);
					m_MatchingAnimationWhiteOutMenuSprite.Play(back_frame, -1, false);
					SetAnimStep(MATHICHING_ANIM_STEP.PLAY_WHITE_OUT);
				}
			}
			break;

			case MATHICHING_ANIM_STEP.PLAY_WHITE_OUT:
			{
				if (IsAnimStepInit())
				{
					// Checked so a white-out already resumed by PLAY_RANK_MATCH is not restarted.
					if (!m_MatchingAnimationWhiteOutMenuSprite.IsAnimPlaying())
					{
						m_MatchingAnimationWhiteOutMenuSprite.Play(-1, -1, false);
					}
				}

				if (!m_MatchingAnimationWhiteOutMenuSprite.IsAnimPlaying())
				{
					// The presentation ends when the white-out stops, and the screen moves to the
					// OUT phase.
					SetPhase(PHASE.OUT);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Creates a menu sprite under the given parent, switches it to the named animation and adds a
	/// SortingLayer applied to all children, returning the sprite for positioning and playback
	/// control.
	/// </summary>
	private MenuSprite InstantiateAndPlayAnimation(Transform parent_trans, string animation, string sorting_layer_name, int sort_order)
	{
		GameObject anim_game_object = MenuCommon.InstantiateMenuSsSprite();
		anim_game_object.transform.SetParent(parent_trans, false);
		MenuSprite soden_anim_sprite = anim_game_object.GetComponent<MenuSprite>();
		soden_anim_sprite.ChangeAnime(animation, false);
		SortingLayer sorting_layer = anim_game_object.AddComponent<SortingLayer>();
		sorting_layer.SetAllChildren = true;
		sorting_layer.LayerName = sorting_layer_name;
		sorting_layer.OrderInLayer = sort_order;
		return soden_anim_sprite;
	}

	/// <summary>
	/// Attaches a portrait image to an animation part. A null sprite or part logs a warning listing
	/// which was null and adds nothing.
	/// </summary>
	private void InstantiateMyicon(string menu_char_id, SsPart ss_part)
	{
		Sprite menu_char_sprite = m_SpriteDictionary[menu_char_id];
		if (menu_char_sprite == null || ss_part == null)
		{
			string error_value = string.Empty;
			if (menu_char_sprite == null)
			{
				error_value += " menu_char_sprite: null";
			}
			if (ss_part == null)
			{
				error_value += " ss_part: null";
			}
			Debug.LogWarning("Failed ReplaceMenuCharPartTexture !!!!! menu_char_id:" + menu_char_id + error_value);
			return;
		}

		GameObject obj = new GameObject("MyiconId" + menu_char_id);
		CustomImage image = obj.AddComponent<CustomImage>();
		RectTransform rect = obj.GetComponent<RectTransform>();

		Transform my_trans = ss_part.CreateTransform();
		rect.SetParent(my_trans, false);
		// The image is scaled to 1/16, with its size set to the sprite rect plus 2 on each axis; a
		// 256x256 sprite gets a 258x258 size.
		float SCALE = 0.0625f;
		rect.localScale = Vector3.one * SCALE;
		rect.sizeDelta = menu_char_sprite.rect.size + Vector2.one * 2;
		image.sprite = menu_char_sprite;
	}

	/// <summary>
	/// Badges shown in the versus animation are scaled to 0.93 and drawn on the "Top" layer.
	/// </summary>
	private void InstantiateRankerClass(M_battle_rank rank, int view_star, Transform parent)
	{
		GameObject obj = GameObject.Instantiate(m_RankerClassPefab);
		obj.transform.SetParent(parent, false);
		obj.transform.localScale = Vector3.one * 0.93f;
		RankerClass ranker = obj.GetComponent<RankerClass>();
		ranker.SetAnimationSortingLayerName("Top");
		ranker.SetView(rank, view_star);
	}

	/// <summary>
	/// Runs the action once after delay_time seconds through a coroutine on this component, so it
	/// depends on this object staying active.
	/// </summary>
	public void SetDelayTimeFunc(float delay_time, System.Action function)
	{
		StartCoroutine(DelayMethod(delay_time, function));
	}

	private IEnumerator DelayMethod(float waitTime, System.Action action)
	{
		yield return new WaitForSeconds(waitTime);

		// コールバック
		action();
	}

	/// <summary>
	/// ルーム名生成結果から部屋名のみを取り出します
	/// </summary>
	/// <returns>The room master name.</returns>
	/// <param name="_roomName">Room name.</param>
	string GetRoomMasterName(string _roomName)
	{
		// ルーム名からルーム名要素を取り出し
		string room_name = _roomName;

		// Removes the first '#' and everything after it on that line, so "abc#123" becomes "abc";
		// a name without '#' comes back unchanged.
		System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("#.*");
		room_name = r.Replace(room_name, "");

		return room_name;
	}
}
