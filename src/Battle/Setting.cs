/*
 * Holds the single shared set of battle parameters. It is created on the first read of Instance
 * and reset by Clear. Decks, heroes and look settings are written before the battle and read
 * during it; for example, BattleResource loads card images from the decks and heroes, and sleeves
 * from m_SleeveID. The response objects carry results back the other way.
 */
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// The settings of the next battle. The menu (and TutorialApplication) fill them before the
	/// battle scene loads, the battle reads them, and the battle's results (rewards, rank, cleared
	/// mission) are handed back to the menu through them. Clear puts every value back to its
	/// default before a new battle is set up.
	/// </summary>
	public class Setting
	{
		/// <summary>
		/// Size of the per-player arrays that Clear builds.
		/// </summary>
		private const int PLAYER_NUM = 2;
		// 何も設定されていないときのエフェクト・スリーブ・背景
		private const string DEFAULT_ITEM_ID = "1";

		private static Setting s_instance = null;

		public static Setting Instance
		{
			get
			{
				// Created lazily on first read. The private constructor runs Clear, so a fresh
				// instance already holds every default.
				if( s_instance == null )
				{
					s_instance = new Setting();
				}
				return s_instance;
			}
		}

		// バトルの種類
		public GameDefine.BATTLE_TYPE m_BattleType;
		public bool m_IsPvp;
		public bool m_IsFriendCodeInputBattle;
		public bool m_IsTimeLimitless;
		public string[] m_BattleID;
		public float m_StartBattleTime;
		public int m_PauseCount;
		public bool m_IsJudege;
		public bool m_IsComboSkip;

		// デッキ
		public List<CardInfo> m_PlayerDeck;
		public CardInfo[] m_PlayerHero;
		public List<CardInfo> m_EnemyDeck;
		public CardInfo[] m_EnemyHero;
		public ResponseBattleOpponentData m_EnemyData;

		// 見た目（[0]が自分、[1]が相手）
		public string m_BgID;
		public string[] m_EffectID;
		public string[] m_SleeveID;
		public int m_BattleBgmPlayID;
		public bool m_IsEvolutionBgm;

		// チュートリアル
		public bool m_IsTutorial;
		public bool m_IsTutorialFreeBattle;
		public TutorialApplication.TutorialStage m_TutorialStage;
		public int m_TutorialChapter;

		// ミッション（ソロアドベンチャー）
		public string m_MissionID;
		public bool m_IsMissionWeekness;
		public string m_ClearMissionId;

		// バトル結果
		public ResponseTournamentFinishData m_TournamentFinishData;
		public ResponseBeforeBattleRankData m_BeforeBattleRankData;
		public ResponseBattleFinishRewardData m_FinishRewardData;
		public ResponseBattleRankUpRewardData m_RankUpRewardData;
		public ResponseSoloAdventureRewardData m_SoloAdventureRewardData;
		public ResponseSoloAdventureFinishData m_SoloAdventureFinishData;

		private Setting()
		{
			Clear();
		}

		public void Clear()
		{
			m_BattleType = GameDefine.BATTLE_TYPE.NONE;
			m_IsPvp = false;
			m_IsFriendCodeInputBattle = false;
			m_IsTimeLimitless = false;
			// Clear assigns new arrays, lists and response objects rather than emptying the old
			// ones, so a reference taken before Clear keeps the previous battle's values.
			m_BattleID = new string[PLAYER_NUM] { string.Empty, string.Empty };
			m_StartBattleTime = 0f;
			m_PauseCount = 0;
			m_IsJudege = false;
			m_IsComboSkip = false;

			m_PlayerDeck = new List<CardInfo>();
			// Hero arrays start with HERO_CARD_NUM null slots, so readers must skip nulls until
			// the heroes are set.
			m_PlayerHero = new CardInfo[Defines.HERO_CARD_NUM];
			m_EnemyDeck = new List<CardInfo>();
			m_EnemyHero = new CardInfo[Defines.HERO_CARD_NUM];
			m_EnemyData = new ResponseBattleOpponentData();

			// When nothing is chosen, every look setting falls back to item ID "1" for both
			// players.
			m_BgID = DEFAULT_ITEM_ID;
			m_EffectID = new string[PLAYER_NUM] { DEFAULT_ITEM_ID, DEFAULT_ITEM_ID };
			m_SleeveID = new string[PLAYER_NUM] { DEFAULT_ITEM_ID, DEFAULT_ITEM_ID };
			m_BattleBgmPlayID = 0;
			m_IsEvolutionBgm = false;

			m_IsTutorial = false;
			m_IsTutorialFreeBattle = false;
			m_TutorialStage = TutorialApplication.TutorialStage.None;
			m_TutorialChapter = 0;

			m_MissionID = string.Empty;
			m_IsMissionWeekness = false;
			m_ClearMissionId = string.Empty;

			m_TournamentFinishData = new ResponseTournamentFinishData();
			m_BeforeBattleRankData = new ResponseBeforeBattleRankData();
			m_FinishRewardData = new ResponseBattleFinishRewardData();
			m_RankUpRewardData = new ResponseBattleRankUpRewardData();
			m_SoloAdventureRewardData = new ResponseSoloAdventureRewardData();
			m_SoloAdventureFinishData = new ResponseSoloAdventureFinishData();
		}
	}
}
