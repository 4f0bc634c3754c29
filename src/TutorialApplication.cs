/*
 * Prepares fixed tutorial battles. SetTutorialBattleSetting turns a chosen stage into values on
 * Battle.Setting.Instance, including player and enemy decks that SetTutorialDeck builds from
 * hard-coded card ids and copy counts. Additional_FreeBattle reuses the decks and background of
 * whichever stage is held in SelectedFreeBattleStage, so that field must be set before the call.
 * The exit, clear and next handlers only log.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

public class TutorialApplication
{
    //==============================================================
    //; 定義
    //; チュートリアル関連定義
    //;==============================================================
    public enum FreeBattleDeck
    {
        /// <summary>
        /// None (0) and Unknown (-1) are distinct values, and SelectDeck starts at Unknown.
        /// </summary>
        None = 0,
        Goku = 1,
        Blory = 2,
        KingVegeta = 3,
        Unknown = -1
    };

    public enum TutorialDeck
    {
        /// <summary>
        /// Player and enemy entries alternate from 0, so each player deck is even and its enemy is
        /// the next odd value. Max is 18, the count of real entries.
        /// </summary>
        Beginner1_Player = 0,
        Beginner1_Enemy,
        Beginner2_Player,
        Beginner2_Enemy,
        Beginner3_Player,
        Beginner3_Enemy,
        Intermediate1_Player,
        Intermediate1_Enemy,
        Intermediate2_Player,
        Intermediate2_Enemy,
        Advanced_Player,
        Advanced_Enemy,
        Additional_Mission1_Player,
        Additional_Mission1_Enemy,
        Additional_Mission2_Player,
        Additional_Mission2_Enemy,
        Additional_Mission3_Player,
        Additional_Mission3_Enemy,
        Max,
        /// <summary>
        /// None is -1, outside 0 to Max-1, so it marks no deck without colliding with a real index.
        /// </summary>
        None = -1,
    }

    public enum TutorialStage
    {
        Beginner1 = 0,
        Beginner2,
        Beginner3,
        Intermediate1,
        Intermediate2,
        Advanced,
        Additional_Mission1,
        Additional_Mission2,
        Additional_Mission3,
        /// <summary>
        /// This stage has no deck of its own; it replays the stage named in
        /// SelectedFreeBattleStage.
        /// </summary>
        Additional_FreeBattle,
        Max,
        None = -1,
    }

//==============================================================
//; プロパティ
//; チュートリアル関連プロパティ
//;==============================================================
    public static TutorialStage SelectedStage = TutorialStage.None;
    /// <summary>
    /// These statics keep their values until set again. Because SelectedStage starts at None, the
    /// parameterless SetTutorialBattleSetting returns false until a stage is chosen.
    /// </summary>
    public static TutorialStage SelectedFreeBattleStage = TutorialStage.None;
    public static FreeBattleDeck SelectDeck = FreeBattleDeck.Unknown;

    /// <summary>
    /// All other members are static, so an instance adds nothing.
    /// </summary>
    public TutorialApplication() { }

//==============================================================
//; パブリック
//; チュートリアル関連関数
//;==============================================================

    //--------------------------------------------------------------
    //; チュートリアルステージ指定
    //--------------------------------------------------------------
    public static void SetTutorialStage(TutorialStage stage)
    {
        // Only stores the stage; nothing is built until SetTutorialBattleSetting runs.
        SelectedStage = stage;
    }

    //--------------------------------------------------------------
    //; フリーバトルステージ指定
    //--------------------------------------------------------------
    public static void SetFreeBattleStage(TutorialStage stage)
    {
        // Only the Additional_FreeBattle branch of SetTutorialBattleSetting reads this.
        SelectedFreeBattleStage = stage;
    }

    //--------------------------------------------------------------
    //; チュートリアル設定
    //--------------------------------------------------------------
    public static bool SetTutorialBattleSetting()
    {
        // Reads SelectedStage, so it returns false until SetTutorialStage has chosen a stage.
        return SetTutorialBattleSetting(SelectedStage);
    }

    public static bool SetTutorialBattleSetting(TutorialStage stage)
    {
        // None is rejected before any shared setting is touched, so a false return leaves
        // Battle.Setting.Instance as it was.
        if (stage == TutorialStage.None) return false;

        // Clear runs first, so any field not assigned below keeps the value Clear gives it, and
        // each later assignment overrides it.
        Battle.Setting.Instance.Clear();
        // Every tutorial stage runs without a time limit and with the tutorial flag set.
        Battle.Setting.Instance.m_IsTimeLimitless = true;
        Battle.Setting.Instance.m_IsTutorial = true;
        // Background "1" is the default; only the additional missions, directly or replayed,
        // change it below.
        Battle.Setting.Instance.m_BgID = "1";
        // When an id is "-1" its assignment is skipped and slot 0 keeps whatever Clear left; only
        // slot 0 is ever written here.
        if (UserStatusManager.data.battle_effect_id != "-1")
        {
            Battle.Setting.Instance.m_EffectID[0] = UserStatusManager.data.battle_effect_id;
        }
        if (UserStatusManager.data.card_sleeve_id != "-1")
        {
            Battle.Setting.Instance.m_SleeveID[0] = UserStatusManager.data.card_sleeve_id;
        }

        // The stage stored is the one passed in, so a replay records Additional_FreeBattle rather
        // than the replayed stage.
        Battle.Setting.Instance.m_TutorialStage = stage;
        // The chapter always restarts at 0.
        Battle.Setting.Instance.m_TutorialChapter = 0;
        // This defaults to false; only Advanced, the three additional missions and their
        // free-battle replays set it to true.
        Battle.Setting.Instance.m_IsTutorialFreeBattle = false;

        switch(stage){
            // Stages from Beginner1 to Intermediate2 load their own player and enemy decks and
            // stay non-free battles.
            case TutorialStage.Beginner1:
                SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Beginner1_Player);
                SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Beginner1_Enemy);
                break;

            case TutorialStage.Beginner2:
                SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Beginner2_Player);
                SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Beginner2_Enemy);
                break;

            case TutorialStage.Beginner3:
                SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Beginner3_Player);
                SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Beginner3_Enemy);
                break;

            case TutorialStage.Intermediate1:
                SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Intermediate1_Player);
                SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Intermediate1_Enemy);
                break;

            case TutorialStage.Intermediate2:
                SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Intermediate2_Player);
                SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Intermediate2_Enemy);
                break;

            case TutorialStage.Advanced:
                SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Advanced_Player);
                SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Advanced_Enemy);
                // Advanced is marked as a free battle but keeps background "1".
                Battle.Setting.Instance.m_IsTutorialFreeBattle = true;
                break;

            case TutorialStage.Additional_Mission1:
                SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Additional_Mission1_Player);
                SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Additional_Mission1_Enemy);
                Battle.Setting.Instance.m_IsTutorialFreeBattle = true;
                // Missions 1 and 2 use background "2", and mission 3 uses "3".
                Battle.Setting.Instance.m_BgID = "2";
                break;

            case TutorialStage.Additional_Mission2:
                SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Additional_Mission2_Player);
                SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Additional_Mission2_Enemy);
                Battle.Setting.Instance.m_IsTutorialFreeBattle = true;
                Battle.Setting.Instance.m_BgID = "2";
                break;

            case TutorialStage.Additional_Mission3:
                SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Additional_Mission3_Player);
                SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Additional_Mission3_Enemy);
                Battle.Setting.Instance.m_IsTutorialFreeBattle = true;
                Battle.Setting.Instance.m_BgID = "3";
                break;

            case TutorialStage.Additional_FreeBattle:
                // Only Advanced and the three additional missions are handled. Any other
                // SelectedFreeBattleStage, None included, matches no case: no deck is set, the
                // free-battle flag stays false and the method still returns true.
                switch (SelectedFreeBattleStage)
                {
                    // Each replay repeats its stage's decks, free-battle flag and background
                    // exactly.
                    case TutorialStage.Advanced:
                        SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Advanced_Player);
                        SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Advanced_Enemy);
                        Battle.Setting.Instance.m_IsTutorialFreeBattle = true;
                        break;

                    case TutorialStage.Additional_Mission1:
                        SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Additional_Mission1_Player);
                        SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Additional_Mission1_Enemy);
                        Battle.Setting.Instance.m_IsTutorialFreeBattle = true;
                        Battle.Setting.Instance.m_BgID = "2";
                        break;

                    case TutorialStage.Additional_Mission2:
                        SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Additional_Mission2_Player);
                        SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Additional_Mission2_Enemy);
                        Battle.Setting.Instance.m_IsTutorialFreeBattle = true;
                        Battle.Setting.Instance.m_BgID = "2";
                        break;

                    case TutorialStage.Additional_Mission3:
                        SetTutorialDeck(ref Battle.Setting.Instance.m_PlayerDeck, ref Battle.Setting.Instance.m_PlayerHero, TutorialDeck.Additional_Mission3_Player);
                        SetTutorialDeck(ref Battle.Setting.Instance.m_EnemyDeck, ref Battle.Setting.Instance.m_EnemyHero, TutorialDeck.Additional_Mission3_Enemy);
                        Battle.Setting.Instance.m_IsTutorialFreeBattle = true;
                        Battle.Setting.Instance.m_BgID = "3";
                        break;
                }
        		break;
        }
        // Any stage that reaches this point counts as success, including Max, which matches no
        // case and sets no deck.
        return true;
    }

    //--------------------------------------------------------------
    //; チュートリアルデッキ設定
    //--------------------------------------------------------------
    public static void SetTutorialDeck(ref List<Battle.CardInfo> deckList, ref Battle.CardInfo[] heroList, TutorialDeck deckType)
    {
        // Maps each card id to its copy count. Add throws on a repeated id, so an id may appear
        // only once per deck.
        Dictionary<string, int> deckTable = new Dictionary<string, int>();
        List<string> heroTable = new List<string>();

        switch (deckType)
        {
            // These three player decks share one list: heroes 127 and 128, plus
            // 4+2+2+1+1+4+2+3+4+3+4+2+4+4+4+2+4 = 50 deck cards.
            case TutorialDeck.Advanced_Player:
            case TutorialDeck.Additional_Mission1_Player:
            case TutorialDeck.Additional_Mission3_Player:
                heroTable.Add("127");
                heroTable.Add("128");

                deckTable.Add("129", 4);
                deckTable.Add("130", 2);
                deckTable.Add("131", 2);
                deckTable.Add("132", 1);
                deckTable.Add("133", 1);
                deckTable.Add("41", 4);
                deckTable.Add("42", 2);
                deckTable.Add("43", 3);
                deckTable.Add("45", 4);
                deckTable.Add("47", 3);
                deckTable.Add("48", 4);
                deckTable.Add("50", 2);
                deckTable.Add("52", 4);
                deckTable.Add("54", 4);
                deckTable.Add("58", 4);
                deckTable.Add("62", 2);
                deckTable.Add("63", 4);
                break;

            // Twelve ids at 4 copies and one at 2 give 50 cards.
            case TutorialDeck.Advanced_Enemy:
                heroTable.Add("95");
                heroTable.Add("96");

                deckTable.Add("103", 4);
                deckTable.Add("105", 4);
                deckTable.Add("108", 4);
                deckTable.Add("109", 4);
                deckTable.Add("110", 4);
                deckTable.Add("111", 4);
                deckTable.Add("112", 4);
                deckTable.Add("113", 4);
                deckTable.Add("118", 4);
                deckTable.Add("119", 4);
                deckTable.Add("120", 4);
                deckTable.Add("121", 4);
                deckTable.Add("122", 2);
                break;

            // Mission 1's enemy and mission 2's player use the same deck: 2×1 + 8×2 + 8×4 = 50
            // cards.
            case TutorialDeck.Additional_Mission1_Enemy:
            case TutorialDeck.Additional_Mission2_Player:
                heroTable.Add("134");
                heroTable.Add("135");

                deckTable.Add("136", 1);
                deckTable.Add("137", 1);
                deckTable.Add("138", 2);
                deckTable.Add("139", 2);
                deckTable.Add("140", 2);
                deckTable.Add("141", 2);
                deckTable.Add("142", 2);
                deckTable.Add("143", 2);
                deckTable.Add("144", 2);
                deckTable.Add("145", 2);
                deckTable.Add("123", 4);
                deckTable.Add("125", 4);
                deckTable.Add("146", 4);
                deckTable.Add("147", 4);
                deckTable.Add("148", 4);
                deckTable.Add("149", 4);
                deckTable.Add("150", 4);
                deckTable.Add("151", 4);
                break;


            // Twelve ids at 4 copies plus two at 1 make 50 cards.
            case TutorialDeck.Additional_Mission2_Enemy:
                heroTable.Add("152");
                heroTable.Add("153");

                deckTable.Add("167", 4);
                deckTable.Add("164", 4);
                deckTable.Add("166", 4);
                deckTable.Add("154", 1);
                deckTable.Add("155", 4);
                deckTable.Add("156", 4);
                deckTable.Add("157", 1);
                deckTable.Add("158", 4);
                deckTable.Add("159", 4);
                deckTable.Add("160", 4);
                deckTable.Add("161", 4);
                deckTable.Add("162", 4);
                deckTable.Add("163", 4);
                deckTable.Add("165", 4);
                break;


            // Ten ids at 4, four at 2 and two at 1 make 50 cards; id 164 also appears in mission
            // 2's enemy deck.
            case TutorialDeck.Additional_Mission3_Enemy:
                heroTable.Add("168");
                heroTable.Add("169");

                deckTable.Add("18", 4);
                deckTable.Add("164", 4);
                deckTable.Add("170", 2);
                deckTable.Add("171", 2);
                deckTable.Add("172", 1);
                deckTable.Add("173", 1);
                deckTable.Add("174", 2);
                deckTable.Add("175", 4);
                deckTable.Add("176", 4);
                deckTable.Add("177", 4);
                deckTable.Add("178", 2);
                deckTable.Add("179", 4);
                deckTable.Add("180", 4);
                deckTable.Add("181", 4);
                deckTable.Add("182", 4);
                deckTable.Add("183", 4);
                break;

            // Every beginner and intermediate deck, player or enemy, gets the same list, as do
            // Max, None and any other value through default. That gives 4+4+1+8×4+3×3 = 50 cards.
            case TutorialDeck.Beginner1_Player:
            case TutorialDeck.Beginner1_Enemy:
            case TutorialDeck.Beginner2_Player:
            case TutorialDeck.Beginner2_Enemy:
            case TutorialDeck.Beginner3_Player:
            case TutorialDeck.Beginner3_Enemy:
            case TutorialDeck.Intermediate1_Player:
            case TutorialDeck.Intermediate1_Enemy:
            case TutorialDeck.Intermediate2_Player:
            case TutorialDeck.Intermediate2_Enemy:
            default:
                heroTable.Add("82");
                heroTable.Add("83");

                deckTable.Add("84", 4);
                deckTable.Add("85", 4);
                deckTable.Add("86", 1);
                deckTable.Add("87", 4);
                deckTable.Add("88", 4);
                deckTable.Add("89", 4);
                deckTable.Add("90", 4);
                deckTable.Add("91", 4);
                deckTable.Add("92", 4);
                deckTable.Add("93", 4);
                deckTable.Add("94", 4);
                deckTable.Add("95", 3);
                deckTable.Add("96", 3);
                deckTable.Add("97", 3);
                break;
        }

        // Because the parameters are ref, a new list or array is written back into the caller's
        // field, so a null Battle.Setting field is filled in place.
        if (deckList == null)
        {
            deckList = new List<Battle.CardInfo>();
        }
        if (heroList == null)
        {
            // A new hero array has 2 slots, matching the two hero ids that every table adds.
            heroList = new Battle.CardInfo[2];
        }

        // Clearing makes the call replace any earlier deck instead of appending to it.
        deckList.Clear();
        // Every existing slot is nulled first, so any slots past the two heroes end up null.
        for (int i = 0; i < heroList.Length; i++)
        {
            heroList[i] = null;
        }

        // This writes heroTable.Count slots, so a non-null heroList must already hold at least
        // two, or indexing throws.
        for (int i = 0; i < heroTable.Count; i++)
        {
            heroList[i] = new Battle.CardInfo();
            // SysID is set before ParamReset on each card, hero or deck alike.
            heroList[i].SysID = heroTable[i];
            heroList[i].ParamReset();
        }

        foreach (KeyValuePair<string, int> pair in deckTable)
        {
            // Each id contributes Value consecutive copies; for example, "84" with 4 adds four
            // separate CardInfo objects.
            for (int i = 0; i < pair.Value; i++)
            {
                // A new CardInfo is created for each copy, so copies never share one instance.
                Battle.CardInfo card = new Battle.CardInfo();
                card.SysID = pair.Key;
                card.ParamReset();
                deckList.Add(card);
            }
        }
    }

    //--------------------------------------------------------------
    //; チュートリアル終了処理
    //--------------------------------------------------------------
    public static void OnExitTutorialProc()
    {
        // Only logs the call; no tutorial state changes.
        Debug.Log("TutorialApplication.OnExitTutorialProc()");
    }

    //--------------------------------------------------------------
    //; チュートリアル完了処理
    //--------------------------------------------------------------
    public static void OnClearTutorialProc()
    {
        // This also only logs.
        Debug.Log("TutorialApplication.OnClearTutorialProc()");
    }

    //--------------------------------------------------------------
    //; チュートリアル次へ処理
    //--------------------------------------------------------------
    public static void OnNextTutorialProc()
    {
        // This also only logs.
        Debug.Log("TutorialApplication.OnNextTutorialProc()");
    }
}
