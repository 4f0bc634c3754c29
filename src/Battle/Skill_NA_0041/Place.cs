/*
 * Place skill that runs when IsPlaceSkill accepts the current state. The turn player looks at the
 * top seven deck cards and may take one card matching TARGET_CHARA_ID into hand, then that many
 * cards minus the chosen count move from the top to the bottom of the deck and the deck is
 * shuffled. The other side waits for the turn player's log and replays the same choice from its
 * Param slots. IsExecute arms the flow, Start picks the local or remote branch, and Update steps
 * through the states until END.
 */
using Battle;
using Battle.Skill_NA_0041;


// ゴテンクス

namespace Battle
{
namespace Skill_NA_0041
{
    /// <summary>
    /// 自分が後攻であり、ゲーム開始時：自分のシンボルがリーダー然、孫悟空一枚を手札に加えて以下を実行する。：デッキをシャッフルして７枚引く。
    /// </summary>
    public class Place : DefaultPlace
    {
        /// <summary>
        /// Param slot layout of the play log: slot 3 holds how many cards were chosen, and slots 4
        /// onward hold their indexes, one per chosen card.
        /// </summary>
        public enum SKILL_PARAM_NA_0041
        {
            SELECT_DECK_NUM = 3,         // 選択数
            SELECT_DECK_INDEX_1 = 4,     // 選択カード1のインデックス
        }

        /// <summary>
        /// Passed with SELECT_NUM to AddTargetCharaID to limit which cards can be selected.
        /// </summary>
        private string TARGET_CHARA_ID = "孫悟空";

        const int SELECT_NUM = 1;           // アイテム選択数
        /// <summary>
        /// Also sets how many cards DECK_SHUFFLE moves: seven minus the number chosen.
        /// </summary>
        public const int HEAD_DRAW_NUM = 7;     // デッキから何枚引くか
        //--------------------
        public Place()
            : base()
        {
        }

        public static new SkillBase Create()
        {
            var place = new Place();
            return place;
        }
        //--------------------
        enum STATE
        {
            NONE,           // 開始前
            PLACE,          // 設置スキルかどうか
            PLACE_EXEC,     // 設置スキルの実行中
            IN,             // スキル開始
            CONNECT_WAITING,
            DECK_TO_HAND,
            DECK_SHUFFLE,
            END,            // スキル終了
        };

        /// <summary>
        /// NONE is idle; PLACE is only passed through inside IsExecute, which moves straight on to
        /// PLACE_EXEC.
        /// </summary>
        private STATE m_State;
        private Player m_CurrentPlayer;

        // デッキから手札へ特殊選択カード群
        private DeckToHand m_DeckToHand = new DeckToHand();

        /// <summary>
        /// Same check as the first step of IsExecute: only a place skill passes.
        /// </summary>
        protected override bool IsSkillExecute()
        {
            // 設置スキルでなければ抜ける
            if ( !IsPlaceSkill(this.StateInfo) )
            {
                return false;
            }
            return true;
        }

        
        /// <summary> エフェクト再生中かどうが </summary>
        protected override bool IsPlayEffectState()
        {
            // Any state other than NONE, including END, counts as playing the effect.
            return (m_State != STATE.NONE);
        }
        
        /// <summary>
        /// 発動条件を満たしているか確認する
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                // 設置スキルかどうか
                if (IsPlaceSkill(state_info) == false)
                {
                    return false;
                }

                // 設置スキルの実行中へ遷移
                m_State = STATE.PLACE;

                // PLACE is overwritten at once, so no other method sees it; PLACE_EXEC keeps
                // IsExecute returning true until Start moves on.
                m_State = STATE.PLACE_EXEC;

                return true;
            }
            else if (m_State == STATE.PLACE_EXEC)
            {
                return true;
            }

            // After Start has moved past PLACE_EXEC, IsExecute reports false for the rest of the
            // flow and afterwards.
            return false;
        }



        /// <summary>
        /// スキル効果開始時処理
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.PLACE_EXEC)
            {
                // The turn player starts the selection directly; the other side first waits in
                // CONNECT_WAITING for that player's log.
                m_State = (IsActiveTurnPlayer(this.StateInfo, current_player)) ? STATE.IN : STATE.CONNECT_WAITING;
                return true;
            }

            return false; // 終了した後は実行しない
        }

        /// <summary>
        /// スキル効果Update
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false; // フロー終了

            // スキルフロー
            switch (m_State)
            {
                /*-----共通-----*/
                // 開始
                case STATE.IN:
                    // Clears earlier select types before the new ones are added, since
                    // SetSelectType is called once per type below.
                    m_DeckToHand.TypeClear();

                    // Decided again here because both sides reach IN: the turn player through
                    // Start, and the other side after CONNECT_WAITING has stored the received log.
                    bool bTurn = IsActiveTurnPlayer(StateInfo, current_player);
                    if (bTurn == true)
                    {
                        // 必要なプレイログを自分で作成して送る準備------------------
                        PlayLogInfo = new PlayLogInfo(StateInfo);
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                    
                        // デッキの上から選択
                        m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);

                        m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);

                        // 対象範囲はプレイヤーキャラクターのみ
                        m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                        m_DeckToHand.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID, SELECT_NUM); // 仕様が増えたら追加できる

                        // パラメータ代入
                        m_DeckToHand.SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
                        // MinNum 0 lets the player choose nothing; MaxNum caps the choice at
                        // SELECT_NUM, which is one card.
                        m_DeckToHand.SelectCardListFlow.MinNum = 0;
                        m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_NUM;     //最大枚数
                    }
                    else
                    {
                        // The other side replays the received choice: a count of 1 reads one index
                        // from slot 4, and a count of 0 reads none.
                        int select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_NA_0041.SELECT_DECK_NUM];
                        m_DeckToHand.m_SelectNum = select_num;
                        for (int i = 0; i < select_num; ++i)
                        {
                            m_DeckToHand.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_NA_0041.SELECT_DECK_INDEX_1 + i]);
                        }
                    }

                    m_DeckToHand.StartFlow(bTurn, current_player, target_player);

                    m_State = STATE.DECK_TO_HAND;
                    break;

                // スキル発動中
                case STATE.CONNECT_WAITING:
                    // 返答するだけでいいのでTwo_DeckTwo_Handでは0を詰めて返しておく
                    if (!Setting.Instance.m_IsPvp)
                    {
                        // Outside PvP this side writes the answer log itself, with a count of 0
                        // meaning no card chosen.
                        PlayLogInfo sendLog = new PlayLogInfo(this.StateInfo.Clone());
                        sendLog.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        // 必要なプレイログを自分で作成して送る------------------

                        sendLog.LogType = PlayLogInfo.TYPE.SKILL;
                        sendLog.Param[(int)SKILL_PARAM_NA_0041.SELECT_DECK_NUM] = 0;

                        PlayLog.Instance.AddLog(sendLog);
                    }

                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);

                    // プレイログが届いているかどうかの確認
                    PlayLogInfo log = PlayLog.Instance.GetLog();
                    // With no log yet the state stays CONNECT_WAITING and the next Update polls
                    // again; a log of another type goes to the phase's common handling.
                    if (log != null)
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        // プレイログがスキルかどうかの確認
                        if (log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            // スキル発動
                            PlayLogInfo = log;

                            // IN then reads the choice from this stored log.
                            m_State = STATE.IN;
                        }
                        else
                        {
                            // 別ログの場合、通常の送信処理
                            phase.CommonPlayLogSetting(log);
                        }                    
                    }
                    break;

                // 手札カードの選択する
                case STATE.DECK_TO_HAND:
                    if (m_DeckToHand.UpdateFlow(phase, this.StateInfo, Info) == true)
                    {
                        // The choice is written and sent only when IsPlayPlayerLog accepts the
                        // log. For example, one card chosen at index 2 gives slot 3 = 1 and slot 4
                        // = 2.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == true)
                        {
                            // ログ保持
                            int num = m_DeckToHand.m_SelectNum;
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_NA_0041.SELECT_DECK_NUM] = num;

                            for (int i = 0; i < num; ++i)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_NA_0041.SELECT_DECK_INDEX_1 + i] = m_DeckToHand.m_SelectIndex[i];
                            }

                            // ログ保存
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        m_State = STATE.DECK_SHUFFLE;
                    }
                    break;
                // スキルのドローで引いた残りの枚数をデッキに戻す
                case STATE.DECK_SHUFFLE:
                    // Moves HEAD_DRAW_NUM minus the chosen count from the top of the deck to its
                    // tail, one at a time: one card chosen gives 7 - 1 = 6 moves, and none chosen
                    // gives all 7.
                    for ( int i = 0 ; i < HEAD_DRAW_NUM - m_DeckToHand.m_SelectNum ; ++i )
                    {
                        current_player.Deck.TailAddCard(current_player.Deck.GetDeckTop());
                    }
                    
                    // デッキシャッフル
                    current_player.Deck.Shuffle();
                    m_State = STATE.END;
                    break;

                // スキルフロー終了
                case STATE.END:
                    ret = true;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// スキル処理中止時処理
        /// </summary>
        public override void Stop()
        {
            // Back to NONE, so IsExecute can arm the skill again when IsPlaceSkill passes.
            m_State = STATE.NONE;
        }

        /// <summary>
        /// スキル初期化
        /// </summary>
        public override void Reset()
        {
            Stop();
        }

        /// <summary>
        /// スキル数同期の際に使用する
        /// </summary>
        public override void AlreadyDone()
        {
            // Jumping straight to END during skill-count sync skips the whole flow, while Update
            // still reports it as finished.
            m_State = STATE.END;
        }
    }
} // Skill_NA_0041
} // Battle
