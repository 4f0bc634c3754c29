/*
 * Plays the versus animation at the start of a battle, showing both players' character images,
 * names and messages, plus rank badges in ranked battles. Callers set the battle and user info,
 * call AnimationStart, and then poll IsFinished. Update steps through a Phase state machine: it
 * loads both character sprites, builds the back, front and whiteout animations, can cut into a
 * looping rank-match segment with an extra red background, and finally plays the whiteout to its
 * end. Loaded sprites are cached in m_SpriteDictionary and unloaded in OnDestroy.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 対戦開始時のマッチングアニメーションを表示する
/// </summary>
public class MatchingAnimation : MonoBehaviour
{
	/// <summary>
	/// マッチングアニメーションで表示する情報
	/// </summary>
	public class Info
	{
		/// <summary> 名前</summary>
		public string name;

		/// <summary> メッセージ</summary>
		public string message;

		/// <summary> MenuCharaID</summary>
		public string menuCharaID;

		/// <summary> ランクID </summary>
		public string rankID;

		/// <summary> ランクの星数 </summary>
		public int rankStar;
	}

	#region define
	/// <summary> マッチングアニメーション(前面)を読み込むキー </summary>
	private const string MATCHING_ANIMATION_NAME_FRONT = "ssa/menu_matching/assets/ANM_matting_front_ssa";

	/// <summary> マッチングアニメーション(後面)を読み込むキー </summary>
	private const string MATCHING_ANIMATION_NAME_BACK = "ssa/menu_matching/assets/ANM_matting_back_ssa";

	/// <summary> マッチングアニメーション(赤い背景)を読み込むキー </summary>
	private const string MATCHING_ANIMATION_NAME_RANK_MATCH = "ssa/menu_matching/assets/BTL_EF004_anime_1_ssa";

	/// <summary> マッチングアニメーション(白背景)を読み込むキー </summary>
	private const string MATCHING_WHITEOUT_ANIMATION_NAME = "ssa/menu_matching/assets/ANM_matting_RECT_ssa";

	/// <summary> 置き換える時用のシェーダ名 </summary>
	private const string REPLACE_ANIMATION_SHADER = "Ss/NonColorMixAlpha";

	/// <summary> 置き換えするデジタルアイテムのパーツ名(マッチングアニメーションの自分側) </summary>
	private const string REPLACE_PART_MY_MENU_CHAR = "BT1-001";

	/// <summary> 置き換えするデジタルアイテムのパーツ名(マッチングアニメー敵側) </summary>
	private const string REPLACE_PART_ENEMY_MENU_CHAR = "BT1-024";

	/// <summary>
	/// Part of the back animation that holds the player's rank badge in ranked battles.
	/// </summary>
	private const string REPLACE_PART_MY_RANK = "Obj_rank_icon_1";

	/// <summary>
	/// Part of the back animation that holds the opponent's rank badge.
	/// </summary>
	private const string REPLACE_PART_ENEMY_RANK = "Obj_rank_icon";

	/// <summary> 置き換えするDigitalItemTextureのテクスチャサイズX </summary>
	private const int REPLACE_TEXTURE_SIZE_X = 512;

	/// <summary> 置き換えするDigitalItemTextureのテクスチャサイズY</summary>
	private const int REPLACE_TEXTURE_SIZE_Y = 512;

	/// <summary> 白背景部のパーツ名 </summary>
	private const string WHITEOUT_PART_NAME = "RECT";

	/// <summary> マッチングアニメーションの関数の待ち時間 </summary>
	private const float MATCHING_ANIMATION_WAIT = 1.0f;

	/// <summary> マッチングアニメーションの終了待ち合わせ </summary>
	private const float MATCHING_ANIMATION_FINISH_WAIT = 0.8f;

	/// <summary> マッチングアニメーションのスタートSEの再生タイミング </summary>
	private const float MATCHING_ANIMATION_START_SE_TIME = 0.7f;

	/// <summary> マッチングアニメーションの終了SEの再生タイミング </summary>
	private const float MATCHING_ANIMATION_END_SE_TIME = 2.5f;

	/// <summary>
	/// 更新フェーズ
	/// </summary>
	private enum Phase
	{
		/// <summary> 開始待ち </summary>
		START_WAIT = 0,

		/// <summary> 初期化 </summary>
		INIT,

		// 読み込み
		LOAD,

		/// <summary> マッチングアニメーション再生開始(配置通常演出) </summary>
		PLAY_MATCHING_SETUP,

		/// <summary> マッチングアニメーション再生中(配置通常演出) </summary>
		PLAY_MATCHING,

		/// <summary> マッチングアニメーション再生開始(配置ランクマッチ演出) </summary>
		PLAY_RANKMATCH_SETUP,

		/// <summary> マッチングアニメーション再生中(配置ランクマッチ演出) </summary>
		PLAY_RANKMATCH,

		/// <summary> マッチングアニメーション再生開始(配置白背景演出) </summary>
		PLAY_WHITEOUT_SETUP,

		/// <summary> マッチングアニメーション再生中(配置白背景演出) </summary>
		PLAY_WHITEOUT,

		/// <summary> マッチングアニメーションの終了 </summary>
		END,
	}
	#endregion

	#region Serialize
	/// <summary>
	/// マッチングアニメーションの親オブジェクト
	/// </summary>
	[SerializeField]
	private RectTransform m_MatchingAnimationRoot;

	/// <summary>
	/// 自分のRulerの名前を表示
	/// </summary>
	[SerializeField]
	private UnityEngine.UI.Text m_MyDigitalItemName;

	/// <summary>
	/// 自分のRulerのメッセージ
	/// </summary>
	[SerializeField]
	private UnityEngine.UI.Text m_MyDigitalItemMes;

	/// <summary>
	/// 相手のRulerの名前を表示
	/// </summary>
	[SerializeField]
	private UnityEngine.UI.Text m_EnemyDigitalItemName;

	/// <summary>
	/// 相手のRulerのメッセージ
	/// </summary>
	[SerializeField]
	private UnityEngine.UI.Text m_EnemyDigitalItemMes;

	/// <summary> ランカージャーハンディPre </summary>
	[SerializeField] private GameObject m_RankerClassPefab;

	#endregion

	#region メンバ変数

	/// <summary> ランクマッチ演出を表示するかどうか</summary>
	private bool m_IsShowRankMatch = false;

	/// <summary> バトルのタイプ</summary>
	private GameDefine.BATTLE_TYPE m_BattleType = GameDefine.BATTLE_TYPE.NONE;

	/// <summary> 自分の更新フェーズ </summary>
	private Phase m_Phase = Phase.START_WAIT;

	/// <summary> マッチングアニメーションのMenuSprite(前面) </summary>
	private MenuSprite m_MatchingAnimationFrontMenuSprite;

	/// <summary> マッチングアニメーションのMenuSprite(後面) </summary>
	private MenuSprite m_MatchingAnimationBackMenuSprite;

	/// <summary> 白背景部のMenuSprite </summary>
	private MenuSprite m_MatchingAnimationWhiteOutMenuSprite;

	/// <summary> マッチングアニメーションのMenuSprite(赤い背景) </summary>
	private MenuSprite m_MatchingAnimationRankMatchMenuSprite;

	/// <summary> プレイヤー(自分)情報 </summary>
	private Info m_PlayerInfo;

	/// <summary> 対戦相手情報 </summary>
	private Info m_EnemyInfo;

	/// <summary> マッチングアニメーションの関数の待ち時間 </summary>
	private float m_MatchingAnimationWait;

	/// <summary> 使用しているデジタルアイテムのスプライト保存用 </summary>
	private Dictionary<string, Sprite> m_SpriteDictionary = new Dictionary<string, Sprite>();
	#endregion


	// 初期化
	private void Awake()
	{
		// Resets to START_WAIT, so Update does nothing until AnimationStart is called.
		m_IsShowRankMatch = false;
		m_BattleType = GameDefine.BATTLE_TYPE.NONE;
		m_Phase = Phase.START_WAIT;
	}

	// 更新
	void Update()
	{
		// START_WAIT and END have no case here, so Update is idle in both phases.
		switch (m_Phase)
		{
			case Phase.INIT:
				{
					// m_PlayerInfo and m_EnemyInfo are read here, so SetupUserInfo must be called
					// before AnimationStart.
					string char_id = m_PlayerInfo.menuCharaID;
					string enemy_menu_char_id = m_EnemyInfo.menuCharaID;

					// LOAD always lasts at least MATCHING_ANIMATION_WAIT (1 s), even when the
					// sprites arrive at once.
					m_MatchingAnimationWait = MATCHING_ANIMATION_WAIT;
					// The loads are asynchronous: their callbacks fill m_SpriteDictionary by id,
					// and LOAD polls the dictionary. The opponent's sprite is requested only if
					// its id is not already a key.
					MenuDigitalItemSpriteManager.LoadAsync(char_id, (sprite) => { m_SpriteDictionary[char_id] = sprite; });
					if (m_SpriteDictionary.ContainsKey(enemy_menu_char_id) == false)
					{
						MenuDigitalItemSpriteManager.LoadAsync(enemy_menu_char_id, (sprite) => { m_SpriteDictionary[enemy_menu_char_id] = sprite; });
					}

					// マッチング演出の最初のSE
					DSM.PlayDelayed("SE", "51_CompPower", MATCHING_ANIMATION_START_SE_TIME);

					m_Phase = Phase.LOAD;
				}
				break;
			case Phase.LOAD:
				{
					m_MatchingAnimationWait -= Time.deltaTime;
					// Moves on only when the wait has run out and both sprites are present and
					// non-null; if a load never delivers, the phase stays in LOAD.
					if (
						m_MatchingAnimationWait < 0 &&
						m_SpriteDictionary.ContainsKey(m_PlayerInfo.menuCharaID) &&
						m_SpriteDictionary.ContainsKey(m_EnemyInfo.menuCharaID) &&
						m_SpriteDictionary[m_PlayerInfo.menuCharaID] != null &&
						m_SpriteDictionary[m_EnemyInfo.menuCharaID] != null)
					{
						m_Phase = Phase.PLAY_MATCHING_SETUP;
					}
				}
				break;
			case Phase.PLAY_MATCHING_SETUP:
				// マッチングアニメーションのセットアップ
				m_MatchingAnimationRoot.gameObject.SetActive(true);

				// 背景
				m_MatchingAnimationBackMenuSprite = InstantiateAndPlayAnimation(m_MatchingAnimationRoot, MATCHING_ANIMATION_NAME_BACK, "Top", 0);
				// The three layers use sort orders 0, 25 and 50 and Z positions -20, -40 and -60,
				// so each later layer draws over the one before. Setting the world position this
				// way also puts X and Y at 0.
				m_MatchingAnimationBackMenuSprite.transform.position = Vector3.back * 20;

				// 前面
				m_MatchingAnimationFrontMenuSprite = InstantiateAndPlayAnimation(m_MatchingAnimationRoot, MATCHING_ANIMATION_NAME_FRONT, "Top", 25);
				m_MatchingAnimationFrontMenuSprite.transform.position = Vector3.back * 40;

				// 白背景
				m_MatchingAnimationWhiteOutMenuSprite = InstantiateAndPlayAnimation(m_MatchingAnimationRoot, MATCHING_WHITEOUT_ANIMATION_NAME, "Top", 50);
				m_MatchingAnimationWhiteOutMenuSprite.transform.position = Vector3.back * 60;

				// マッチング演出の2回目のSE
				DSM.PlayDelayed("SE", "50_PhaseIn", MATCHING_ANIMATION_END_SE_TIME);

				string my_menu_char_id = m_PlayerInfo.menuCharaID;
				string enemy_char_id = m_EnemyInfo.menuCharaID;
				// The character images go onto two placeholder parts of the back animation.
				// InstantiateMyicon relies on LOAD having put both ids in the dictionary.
				SsSprite back = m_MatchingAnimationBackMenuSprite.GetSsSprite();
				SsPart m_back_icon1 = back.GetPart(REPLACE_PART_MY_MENU_CHAR);
				SsPart m_back_icon2 = back.GetPart(REPLACE_PART_ENEMY_MENU_CHAR);
				InstantiateMyicon(my_menu_char_id, m_back_icon1);
				InstantiateMyicon(enemy_char_id, m_back_icon2);

				// 背景アニメーション再生後、黒幕のアニメーションを再生して終了Waitに移行するコールバックをセット
				m_MatchingAnimationFrontMenuSprite.SetPlayCallbackStartCoroutine(null, (MenuSprite menu_sprite) =>
					{
						if (m_MatchingAnimationBackMenuSprite.IsAnimPlaying() == false)
						{
							m_MatchingAnimationWait = MATCHING_ANIMATION_FINISH_WAIT;
						}
					}
				);
				m_MatchingAnimationBackMenuSprite.SetPlayCallbackStartCoroutine(null, (MenuSprite menu_sprite) =>
					{
						if (m_MatchingAnimationFrontMenuSprite.IsAnimPlaying() == false)
						{
							m_MatchingAnimationWait = MATCHING_ANIMATION_FINISH_WAIT;
						}
					}
				);

				// メッセージは他の表示物の後に表示させたいので、前面の映像が配置されてから表示物側にペアレントし直す
				{
					string player_message = m_PlayerInfo.message;
					string enemy_message = m_EnemyInfo.message;
					// A message id with no entry in DigitalItemMatchingMessageTable leaves the
					// message text empty.
					M_matching_message player_mes = DigitalItemMatchingMessageTable.Get(player_message);
					if (player_mes != null)
					{
						m_MyDigitalItemMes.text = StringTable.Instance.GetText(player_mes.name_text_id);
					}
					else
					{
						m_MyDigitalItemMes.text = string.Empty;
					}
					m_MyDigitalItemName.text = m_PlayerInfo.name;
					M_matching_message enemy_mes = DigitalItemMatchingMessageTable.Get(enemy_message);
					if (enemy_mes != null)
					{
						m_EnemyDigitalItemMes.text = StringTable.Instance.GetText(enemy_mes.name_text_id);
					}
					else
					{
						m_EnemyDigitalItemMes.text = string.Empty;
					}
					m_EnemyDigitalItemName.text = m_EnemyInfo.name;

					// ランクマッチのIDを設定
					if (m_BattleType == GameDefine.BATTLE_TYPE.RANK)
					{
						SsPart player_ss_part = back.GetPart(REPLACE_PART_MY_RANK);
						SsPart enemy_ss_part = back.GetPart(REPLACE_PART_ENEMY_RANK);

						InstantiateRankerClass(
							RankerTable.Get(m_PlayerInfo.rankID),
							m_PlayerInfo.rankStar,
							player_ss_part.CreateTransform());
						InstantiateRankerClass(
							RankerTable.Get(m_EnemyInfo.rankID),
							m_EnemyInfo.rankStar,
							enemy_ss_part.CreateTransform());
					}


					// Reparenting the name and message texts onto parts of the back sprite places
					// them on it; passing false keeps their local layout values.
					m_MyDigitalItemMes.transform.SetParent(back.GetPart("Tex_User_mesBLUE").CreateTransform(), false);
					m_MyDigitalItemName.transform.SetParent(back.GetPart("Tex_User_nameBLUE").CreateTransform(), false);
					m_EnemyDigitalItemMes.transform.SetParent(back.GetPart("Tex_User_mesRED").CreateTransform(), false);
					m_EnemyDigitalItemName.transform.SetParent(back.GetPart("Tex_User_nameRED").CreateTransform(), false);
				}
				// Sets the delay that PLAY_MATCHING's non-rank path uses after both animations
				// stop.
				m_MatchingAnimationWait = MATCHING_ANIMATION_FINISH_WAIT;

				m_Phase = Phase.PLAY_MATCHING;
				break;
			case Phase.PLAY_MATCHING:
				{
					// 赤背景を出す
					if (m_IsShowRankMatch == true)
					{
						// 背景の切り替わり判定
						if (m_MatchingAnimationBackMenuSprite.GetFrame() > 55)
						{
							// ループさせるよ
							m_MatchingAnimationBackMenuSprite.Play(100, 120, true);
							m_MatchingAnimationFrontMenuSprite.Play(100, 120, true);
							m_MatchingAnimationWhiteOutMenuSprite.Stop((int)m_MatchingAnimationWhiteOutMenuSprite.GetFrame());

							m_Phase = Phase.PLAY_RANKMATCH_SETUP;

							DSM.Play("SE", "86_TenkaichiRankMatch");
						}
					}
					else
					{
						// 再生終了したら次に移動
						if (!m_MatchingAnimationFrontMenuSprite.IsAnimPlaying() && !m_MatchingAnimationBackMenuSprite.IsAnimPlaying())
						{
							// The 0.8 s wait counts down only after both animations have stopped,
							// so the whiteout starts 0.8 s after the later one ends.
							if (m_MatchingAnimationWait > 0.0f)
							{
								m_MatchingAnimationWait -= Time.deltaTime;
							}
							else
							{
								m_Phase = Phase.PLAY_WHITEOUT_SETUP;
							}
						}
					}
				}
				break;
			case Phase.PLAY_RANKMATCH_SETUP:
				{
					// The red background uses order 76 and Z -80, so it draws above all three
					// earlier layers.
					m_MatchingAnimationRankMatchMenuSprite = InstantiateAndPlayAnimation(m_MatchingAnimationRoot, MATCHING_ANIMATION_NAME_RANK_MATCH, "Top", 76);
					m_MatchingAnimationRankMatchMenuSprite.transform.position = Vector3.back * 80;
					m_Phase = Phase.PLAY_RANKMATCH;
				}
				break;
			case Phase.PLAY_RANKMATCH:
				{
					// ランクマッチ演出が終了したら、背景と黒幕を再生して次へ
					if (m_MatchingAnimationRankMatchMenuSprite.IsAnimPlaying() == false)
					{
						// All three animations resume from the back animation's current frame
						// without looping, so they stay in step; this also restarts the whiteout,
						// which was stopped earlier.
						int frame = (int)m_MatchingAnimationBackMenuSprite.GetFrame();
						m_MatchingAnimationBackMenuSprite.Play(frame, -1, false);
						m_MatchingAnimationFrontMenuSprite.Play(frame, -1, false);
						m_MatchingAnimationWhiteOutMenuSprite.Play(frame, -1, false);
						m_Phase = Phase.PLAY_WHITEOUT_SETUP;
					}
				}
				break;
			case Phase.PLAY_WHITEOUT_SETUP:
				{
					// On the rank path the whiteout has just been restarted, so it is played here
					// only if it is not already running.
					if (m_MatchingAnimationWhiteOutMenuSprite.IsAnimPlaying() == false)
					{
						m_MatchingAnimationWhiteOutMenuSprite.Play(-1);
					}
					m_Phase = Phase.PLAY_WHITEOUT;
				}
				break;
			case Phase.PLAY_WHITEOUT:
				{
					// END is reached once the whiteout stops, and IsFinished then returns true.
					if (m_MatchingAnimationWhiteOutMenuSprite.IsAnimPlaying() == false)
					{
						m_Phase = Phase.END;
					}
				}
				break;
		}
	}

	/// <summary>
	/// バトル情報のセットアップをします
	/// </summary>
	/// <param name="type">バトルのタイプ</param>
	/// <param name="showRankMatch">ランクマッチ演出を表示するかどうか</param>
	public void SetupBattleInfo(GameDefine.BATTLE_TYPE type, bool showRankMatch)
	{
		// Must be set before AnimationStart: type decides whether rank badges are shown, and
		// showRankMatch decides whether PLAY_MATCHING takes the rank-match branch.
		this.m_BattleType = type;
		this.m_IsShowRankMatch = showRankMatch;
	}

	/// <summary>
	/// 使用するユーザー情報のセットアップをします
	/// </summary>
	/// <param name="player">プレイヤー(自分)情報</param>
	/// <param name="enemy">対戦相手情報</param>
	public void SetupUserInfo(Info player, Info enemy)
	{
		this.m_PlayerInfo = player;
		this.m_EnemyInfo = enemy;
	}

	/// <summary>
	/// アニメーションを開始します
	/// </summary>
	public void AnimationStart()
	{
		// Starts only from START_WAIT, so repeated calls during or after playback are ignored.
		if (m_Phase == Phase.START_WAIT)
		{
			m_Phase = Phase.INIT;
		}
	}

	/// <summary>
	/// アニメーションが終了したかどうかを取得します
	/// </summary>
	/// <returns>アニメーションの終了状態</returns>
	public bool IsFinished()
	{
		return (m_Phase == Phase.END ? true : false);
	}

	#region 非公開関数
	/// <summary>
	/// 親Transform配下にMenuSpriteを作成して再生して作ったMenuSpriteを返します
	/// </summary>
	/// <param name="parent_trans">アニメーションの親Transform</param>
	/// <param name="animation">アニメーション名</param>
	/// <param name="sorting_layer_name">レイヤー名</param>
	/// <param name="sort_order">レイヤー内の順番</param>
	/// <returns>生成したアニメーション</returns>
	private MenuSprite InstantiateAndPlayAnimation(Transform parent_trans, string animation, string sorting_layer_name, int sort_order)
	{
		// Each call creates a new sprite object under the parent; a SortingLayer component applies
		// the layer name and order to it and to all its children.
		GameObject obj = MenuCommon.InstantiateMenuSsSprite();
		obj.transform.SetParent(parent_trans, false);
		MenuSprite menu_sprite = obj.GetComponent<MenuSprite>();
		menu_sprite.ChangeAnime(animation);

		SortingLayer sorting_layer = obj.AddComponent<SortingLayer>();
		sorting_layer.SetAllChildren = true;
		sorting_layer.LayerName = sorting_layer_name;
		sorting_layer.OrderInLayer = sort_order;

		return menu_sprite;
	}

	/// <summary>
	/// 指定したSSのパーツにMenuCharactorの画像を貼り付けます
	/// </summary>
	/// <param name="menu_char_id">MenuChataraID</param>
	/// <param name="ss_part">SSのパーツ</param>
	private void InstantiateMyicon(string menu_char_id, SsPart ss_part)
	{
		// Reads the dictionary directly; this is reached only after LOAD has confirmed that both
		// ids are present.
		Sprite menu_char_sprite = m_SpriteDictionary[menu_char_id];

		// If the sprite or the part is null, a warning names which one is missing and nothing is
		// attached, so that side has no image.
		if (menu_char_sprite == null || ss_part == null)
		{
			string size_warn = string.Empty;
			if (menu_char_sprite == null)
			{
				size_warn += " menu_char_sprite: null";
			}
			if (ss_part == null)
			{
				size_warn += " ss_part: null";
			}
			Debug.LogWarning("Failed ReplaceMenuCharPartTexture !!!!! menu_char_id:" + menu_char_id + size_warn);
			return;
		}

		GameObject gameObject = new GameObject("MyiconId" + menu_char_id);

		CustomImage image = gameObject.AddComponent<CustomImage>();

		RectTransform rtr = gameObject.GetComponent<RectTransform>();

		Transform trans = ss_part.CreateTransform();
		rtr.SetParent(trans, false);

		// The image is scaled to 1/16, and its size is the sprite size plus 2 on each axis. For
		// example, a 256x256 sprite gives a 258x258 rect that spans 16.125 in the part's space.
		float adjust = 1.0f / 16.0f;

		rtr.localScale = Vector3.one * adjust;
		rtr.sizeDelta = menu_char_sprite.rect.size + Vector2.one * 2;     //生成サイズを調整
		image.sprite = menu_char_sprite;

	}

	/// <summary>
	/// 指定したTransform配下にランキングジャーハンディ(星付き)を生成
	/// </summary>
	/// <param name="rank">ランク情報</param>
	/// <param name="view_star">表示するスター数</param>
	/// <param name="parent">親Transform</param>
	private void InstantiateRankerClass(M_battle_rank rank, int view_star, Transform parent)
	{
		// Each badge is a new prefab instance under the given part, scaled to 0.93 and drawn on
		// the Top layer like the animations.
		var obj = Instantiate(m_RankerClassPefab);
		obj.transform.SetParent(parent, false);
		obj.transform.localScale = Vector3.one * 0.93f ;

		RankerClass rankerClass = obj.GetComponent<RankerClass>();
		rankerClass.SetAnimationSortingLayerName("Top");
		rankerClass.SetView(rank, view_star);
	}

	void OnDestroy()
	{
		// Unloads every cached sprite when this component is destroyed.
		foreach (var item in m_SpriteDictionary)
		{
			MenuDigitalItemSpriteManager.Unload(item.Value);
		}
	}
	#endregion
}
