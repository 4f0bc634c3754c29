/*
 * Holds the battle-wide constants for life, deck size, time limits, animation timings and UI
 * positions, plus enums for the two sides and the opening hand-game choices. WinPlayerSet runs
 * after a win, except in friend battles. It updates the win and lose counters and money, and saves
 * the user status. It then advances each unfinished mission by one win and pays the matching
 * reward when a mission reaches its clear value. Mission progress is saved separately at the end.
 */
using UnityEngine;

namespace Battle
{
    // 便利定義群
    public static class Defines
    {
        public const int START_PLAYER_LIFE = 8;		// スタート時のプレイヤーのライフ値
        public const int CHARA_PLACE_MAX = 4;		// フィールドにおけるキャラクター配置スペースの最大数
        public const int DECK_NUM = 50;				// デッキに入るメインカードの枚数
        public const int FIRST_DRWA_NUM = 6;		// 先行のスタート時のカードドローの枚数
        public const int HERO_CARD_NUM = 2;			// HEROカードの枚数
        public const int COOPERATION_CUT_NUM = 3;	// 超協力打撃をするために必要な数字
        public const int COST_COLOR_MAX = 6;		// コストカラーの数
        public const int TURN_ALLOTTED_TIME = 140;	// ターン開始から終了までの時間
        public const int DEFENSE_ALLOTTED_TIME = 60;// ガードを行える時間
        public const int PREPARE_ALLOTTED_TIME = 30;// ターン頭での変更などを行える時間
        public const int OPPONENT_ALLOTTED_TIME = 30;// 相手ターンに変更を行える時間
        public const int WAIT_COOPERATION_TIME = 5;	// 相手の超協力打撃を待つ時間
        public const int PREPARE_ORDER_TIME = 10;	// 先攻取る時間
        public const int LIMITLESS_TIME = 999;		// 無制限の時間

        // カードを移動するのにかかる時間（デフォ値）
        public const float DEFAULT_CARD_MOVE_TIME = 0.3f;
        // UIの開く時間
        public const float UI_OPEN_TIME = 0.3f;
        // UIの閉じる時間
        public const float UI_CLOSE_TIME = 0.2f;

        public const float DETAIL_TOUCH_TIME = 0.4f;
        // 長押しが反応する距離
        public const float DETAIL_TOUCH_MOVE = 10.0f;

        // プレイヤーのRecfトランスフォームのX座標
        public const float PLAYER_ROOT_X = 40.0f;
        // フィールドのカットのサイズ
        public const float FIELD_CANT = 30.0f;

        public const float ENERGY_MOVE_TIME = 0.2f;	// エネルギーが増えるアニメ時間

        public const float CONFRIM_WIN_UP_Y = 190.0f;	// 確認窓のY座標が上にいる時
        public const float CONFRIM_WIN_DOWN_Y = -90.0f;	// 確認窓のY座標が下にいる時
        public const float CONFRIM_BUTTON_UP_Y = -40.0f;	// 確認窓のボタンのY座標が上にいる時
        public const float CONFRIM_BUTTON_DOWN_Y = -170.0f;// 確認窓のボタンのY座標が下にいる時

        public const float TIMEOUT_TIME = 10.0f;	// タイムアウトの時間

        public const float FADE_ALPHA = 0.7f;	// 暗転のアルファ値

        public const float BARRICADE_BREAK_TIME = 1.8f;		// バリケード破壊の時間

        // バリケードに表示するプレートを表示させる時間
        public const float BARRICADE_DISP_PLATE_TIME = 0.4f;

        // エフェクト
        public const string EFFECT_KAME = "1";			// かめはめ波
        public const string EFFECT_GOD_KAME = "2";		// かみかめ
        public const string EFFECT_HAKAIDAMA = "3";		// はかいだま
        public const string EFFECT_FINALFLASH = "4";	// ファイナルフラッシュ
        public const string EFFECT_DEATHBALL = "5";		// デスボール
        public const string EFFECT_META_COOLER = "6";   // メタクーラー
        public const string EFFECT_BO_JACK = "7";		// ボージャック
        public const string EFFECT_PKH = "8";			// 太陽かめはめ波
        public const string EFFECT_BLORY_BR = "9";      // ブロリー必殺砲
        public const string EFFECT_GOGETA_BR = "10";    // ゴジータ必殺砲
		public const string EFFECT_KING_VEGETA = "11";	// キングベジータ
        // ここから下で参照するためここに記述
        public const string EFFECT_MAX = EFFECT_KING_VEGETA;

        // 先行後攻決めの選択肢
        public enum ORDER_DECIDE
        {
            NONE = 0,	// なし
            ROCK,		// グー
            SCISSORS,	// チョキ
            PAPER,		// パー
            /// <summary>
            /// NUM counts every member before it, NONE included, so it is 4 and can size arrays
            /// indexed by this enum.
            /// </summary>
            NUM,
        }

        /// <summary>
        /// Money after the win payout is clamped to ZENNY_MAX, so a balance already at the cap
        /// stays there. The user status is saved before missions are checked and again after each
        /// cleared mission's reward is added.
        /// </summary>
        public static void WinPlayerSet()
        {
            if (Setting.Instance.m_BattleType != GameDefine.BATTLE_TYPE.FRIEND)
            {
                // 勝利したプレイヤーの情報更新

                // 勝利数、敗北数の更新
                UserStatusManager.data.win_count++;
                UserStatusManager.data.lose_count--;
                // お金の更新
                UserStatusManager.data.money += GameDefine.WIN_MONEY;
                if (UserStatusManager.data.money > GameDefine.ZENNY_MAX)
                {
                    UserStatusManager.data.money = GameDefine.ZENNY_MAX;
                }
                UserStatusManager.Save();

                // ミッションクリアの確認

                // 現在のミッションが何か取得の取得
                M_mission[] mission_data = ParameterM_mission.Get();
                // ミッションの達成の状態を取得
                System.Collections.Generic.List<T_mission_data> progress = MissionDataManager.Get();
                // 勝つごとの更新なので1つずつの検証で良い
                for (int i = 0; i < mission_data.Length; ++i)
                {
                    // Progress entries are matched to missions by position, so the list must have
                    // an entry at every index of mission_data. Missions already at their clear
                    // value are skipped, so progress never passes clear_value. With clear_value 3
                    // and progress 2, this win raises progress to 3, the mission clears and pays
                    // out; on the next win 3 < 3 fails and nothing changes.
                    if (progress[i].progress_value < mission_data[i].clear_value)
                    {
                        progress[i].progress_value++;

                        // ミッションクリア確認
                        if (progress[i].progress_value == mission_data[i].clear_value)
                        {
                            // 勝利したプレイヤーのクリアしたミッションを更新
                            progress[i].status = "clear";
                            // クリアしたミッションIDを保存
                            Setting.Instance.m_ClearMissionId = mission_data[i].id;

                            // 報酬の加算
                            M_mission_reward[] reward_data = ParameterM_mission_reward.Get();
                            // Only the first reward whose mission_id matches is added, because the
                            // break ends the search. m_ClearMissionId holds a single ID, so when
                            // several missions clear on one win the last one is kept.
                            int num = reward_data.Length;
                            for (int j = 0; j < num; ++j)
                            {
                                if (reward_data[j].mission_id == mission_data[i].id)
                                {
                                    UserStatusManager.data.money += reward_data[j].money;
                                    if (UserStatusManager.data.money > GameDefine.ZENNY_MAX)
                                    {
                                        UserStatusManager.data.money = GameDefine.ZENNY_MAX;
                                    }
                                    break;
                                }
                            }

                            UserStatusManager.Save();
                        }
                    }
                }
                // Progress increments for missions that did not clear are persisted only by this
                // save.
                MissionDataManager.Save();	// UserStatusと同時に保存だったが保存データを別に作成したので別保存を行う
            }
        }

        /// <summary>
        /// Only PLAY (0) and ENEMY_1 (1) are distinct sides, and NUM is 2 for per-side arrays. Each
        /// alias shares one of those two values, so one switch cannot list PLAY and SELF as
        /// separate cases, because C# rejects duplicate case values. NONE (-1) lies outside any
        /// per-side array.
        /// </summary>
        public enum PLAYER
        {
            PLAY = 0,	// プレイヤー
            ENEMY_1,	// 敵
            NUM,

            // The same two sides under the other names the callers use; NONE is no side.
            PLAYER = PLAY,
            SELF = PLAY,
            FIRST = PLAY,
            FRONT = PLAY,
            ALLY = PLAY,
            MY = PLAY,
            P1 = PLAY,
            OPPONENT = ENEMY_1,
            COM = ENEMY_1,
            NONE = -1,
        }
    }
}
