/*
 * Holds three skills for one card, each following the same cycle: IsExecute decides, Start begins
 * or ends, and Update advances until it returns true. Attack triggers on a qualifying attack and
 * draws its configured cards into the hand. It waits for the hand cards to stop moving, then draws
 * once more if the character area holds three or more cards for which CardTable.IsFeatureOozaru is
 * true. Automatic moves one deck card to energy whenever such a character card is played from the
 * hand, tracking each card in ExecutedList. Eternity adds 3000 field power during the owner's turn
 * and removes it when the turn ends.
 */
using System.Collections;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0455
{
    /// <summary>
    /// Create configures one card, no boost and the LEADER target. The protected SetParam overloads
    /// accept other draw counts, boosts, energy thresholds and target types.
    /// </summary>
    public class Attack : SkillBase
    {
        // ステート
        protected enum STATE
        {
            NONE = 0,           // 何もしてない状態
            DRAW,               // カードを引く
            DRAW_ENERGY,        // デッキをエネルギーにおく
            /// <summary>
            /// Entered after each draw so that Update waits for the hand cards to finish moving
            /// before continuing.
            /// </summary>
            MOVE_WAIT,          // 移動待ち
            UP,                 // パワーアップ
            UP_WAITING,         // パワーアップ終了待ち
        }

        // ターゲットの種類
        protected enum TARGET_TYPE
        {
            NONE = 0,       // なし
            LEADER,         // 自分のリーダー
            /// <summary>
            /// LEADER requires IsLeaderAttack to pass and BATTLE requires IsBattleAttack. NONE
            /// skips the target check entirely.
            /// </summary>
            BATTLE,         // ユニットとの戦闘
        }

        /// <summary>
        /// ドローの種類
        /// </summary>
        protected enum DRAW_TYPE
        {
            HAND = 0,       // 手札
            ENERGY,         // エネルギー
        }

        /// <summary>
        /// ドローの情報
        /// </summary>
        protected struct DrawParam
        {
            /// <summary>
            /// ドロー枚数
            /// </summary>
            public int m_Card;

            /// <summary>
            /// ドローの種類
            /// </summary>
            public DRAW_TYPE m_Type;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="card"></param>
            /// <param name="type"></param>
            public DrawParam(int card, DRAW_TYPE type)
            {
                this.m_Card = card;
                this.m_Type = type;
            }
        }

        private const int DRAW_PARAM = 1;         // ドローする枚数

        protected STATE m_State;            // ステート
        protected DrawParam m_DrawParam;    // ドロー情報
        /// <summary>
        /// Field power added in UP. Zero disables both the boost and the matching removal in Stop.
        /// </summary>
        protected int m_UpParam;            // アップパラメータ
        /// <summary>
        /// UP applies the boost only when the player's energy count is at least this value; the
        /// default of 0 always passes.
        /// </summary>
        protected int m_EnergyBorder;       // エネルギーの条件枚数
        protected TARGET_TYPE m_TargetType; // ターゲットの種類

        protected Player m_CurrentPlayer;   // 自分プレイヤー
        protected StateInfo m_StateInfo;    // ステート情報
        /// <summary>
        /// Set in UP from the energy check. Stop removes the boost only when this flag and
        /// m_UpParam &gt; 0 both hold, which is the same condition UP used to add it.
        /// </summary>
        protected bool m_UpFlag;            // UPかどうか
        /// <summary>
        /// Guards the single extra draw: Start sets it to false and the first UP pass sets it to
        /// true, so the character-area count is checked once per activation.
        /// </summary>
        private bool m_CheckBattleArea;     // バトルエリアの確認をしたか

        // 引く枚数
        protected int m_DrawCard
        {
            set { this.m_DrawParam.m_Card = value; }
            get { return this.m_DrawParam.m_Card; }
        }

        // ドローする情報リスト
        protected List<DrawParam> m_DrawParamList = new System.Collections.Generic.List<DrawParam>();

        // ドローする情報キュー
        protected Queue<DrawParam> m_DrawParamQueue = new Queue<DrawParam>();

        // デッキからエネルギーに
        protected DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        public Attack()
        {
        }

        // 作成用
        public static SkillBase Create()
        {
            Attack skill = new Attack();
            // With up_param 0 the UP state never changes field power for this card.
            skill.SetParam(DRAW_PARAM, 0, TARGET_TYPE.LEADER);
            return skill;
        }

        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="draw_card">ドロー枚数</param>
        /// <param name="up_param">アップパラメータ</param>
        /// <param name="type">ターゲットの種類</param>
        /// <param name="energy_border">エネルギーの条件枚数</param>
        /// <param name="draw_type">ドローの種類</param>
        protected void SetParam(int draw_card, int up_param, TARGET_TYPE type, int energy_border = 0, DRAW_TYPE draw_type = DRAW_TYPE.HAND)
        {
            // This overload leaves m_DrawParamList untouched; energy_border and draw_type default
            // to 0 and HAND.
            this.m_DrawParam.m_Card = draw_card;
            this.m_DrawParam.m_Type = draw_type;
            this.m_UpParam = up_param;
            this.m_TargetType = type;
            this.m_EnergyBorder = energy_border;
        }

        // ドローする情報リストを設定
        protected void SetParam(List<DrawParam> draw_param, int up_param, TARGET_TYPE type, int energy_border = 0)
        {
            // The list is copied, so later changes by the caller do not affect this skill. Start
            // builds its queue from this copy on each activation.
            this.m_DrawParamList = new List<DrawParam>(draw_param);
            this.m_UpParam = up_param;
            this.m_TargetType = type;
            this.m_EnergyBorder = energy_border;
        }

        // スキルタイプを返す 
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ATTACK;
        }

        // スキル実行中か
        public override bool IsPlayEffect()
        {
            // The effect is reported only while a draw is pending in DRAW, which includes the
            // extra draw.
            if (m_State == STATE.DRAW)
            {
                return true;
            }

            return false;
        }

        // スキル発生演出を再生する
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
        }

        // 実行中か
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Any state other than NONE counts as running, including UP_WAITING after Update has
            // reported completion. Only Stop returns the state to NONE.
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        // スキル実行分岐
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // In NONE the full trigger check runs: attack timing, then skill enablement, then the
            // target type. Example: with TARGET_TYPE.LEADER, an attack that IsLeaderAttack rejects
            // returns false here and the skill does not start.
            if (m_State == STATE.NONE)
            {
                // スキル宣言前なら
                if (!IsExecuteAttackSkill(state_info, current_player))
                {
                    return false;
                }

                // スキルが有効か
                if (!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }

                switch (m_TargetType)
                {
                    // リーダーへの攻撃か
                    case TARGET_TYPE.LEADER:
                        if (!IsLeaderAttack(current_player, target_player))
                        {
                            return false;
                        }
                        break;

                    // 戦闘か
                    case TARGET_TYPE.BATTLE:
                        if (!IsBattleAttack(current_player, target_player))
                        {
                            return false;
                        }
                        break;
                }

                // These are stored only when the trigger passes. UP reads m_CurrentPlayer for the
                // energy check and the boost, and Stop reads it for the removal.
                m_StateInfo = state_info;
                m_CurrentPlayer = current_player;

                return true;
            }
            else
            {
                // 実行中は自分の戦闘中のみ継続
                if (!IsCurrentBattlePhase(state_info, current_player))
                {
                    return false;
                }
            }

            return true;
        }

        // スキル実行を開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            // ステートを調整
            if (m_State == STATE.NONE)
            {
                // Reset on each activation so that every attack can earn one extra draw.
                m_CheckBattleArea = false;
                
                // ドローする情報をキューに入れる
                m_DrawParamQueue = new Queue<DrawParam>(m_DrawParamList);

                m_State = STATE.DRAW;
                return true;
            }
            else
            {
                // Calling Start on a running skill ends it: Stop removes any boost and returns to
                // NONE, and the false result reports that nothing new started.
                Stop();
            }

            return false;
        }

        // スキル実行更新 このスキルが終了したらreturn true
        public override bool Update(PhaseBase phase, Player current_player , Player target_player)
        {
            bool bRet = false;
            switch (m_State)
            {
                case STATE.DRAW:
                    // Draws m_DrawParam.m_Card cards into the hand, then renumbers every hand card
                    // so PosIndex and PosNum match the new hand size. Example: a hand of 4 plus 1
                    // drawn gives indexes 0 to 4, each with PosNum 5.
                    current_player.Deck.Draw(current_player.HandCard, m_DrawParam.m_Card);
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        current_player.HandCard[i].PosIndex = i;
                        current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                        // Hand cards lose CONTROL and gain MOVE. MOVE_WAIT polls the MOVE flag to
                        // know when they have settled.
                        current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                        current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                    }
                    // Refreshes the deck count display and lets the phase handle a deck-out before
                    // the wait begins.
                    Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
                    phase.CheckDeckOut(current_player, target_player);

                    // ハングしないようにドローしたら移動待ちへ
                    m_State = STATE.MOVE_WAIT;
                    break;

                // Polls the deck-to-energy flow and moves on to MOVE_WAIT once UpdateFlow reports
                // that it has finished.
                case STATE.DRAW_ENERGY:
                    if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
                    {
                        // ハングしないように飛ばす
                        m_State = STATE.MOVE_WAIT;
                    }
                    break;

                case STATE.MOVE_WAIT:
                    {
                        bool bMove = false;
                        // With a draw count of 0 there is nothing to wait for, so UP follows on
                        // the same call.
                        if (m_DrawParam.m_Card > 0)
                        {
                            for (int i = 0; i < current_player.HandCard.Count; i++)
                            {
                                if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
                                {
                                    bMove = true;
                                    break;
                                }
                            }
                        }

                        if( !bMove )
                        {
                            m_State = STATE.UP;
                        }
                    }
                    break;

                case STATE.UP:
                    // Example: with m_EnergyBorder 3 and 2 energy cards, m_UpFlag is false and no
                    // boost is applied. With Create's border of 0 the flag is always true.
                    m_UpFlag = (m_CurrentPlayer.EnergyCard.Count >= m_EnergyBorder);
                    if (m_UpParam > 0 && m_UpFlag)
                    {
                        CommonFieldPowerUp(m_CurrentPlayer, m_UpParam, null);
                    }

                    // Example: three such cards in the character area on the first pass send the
                    // state back to DRAW for one more card. Two or fewer, or any later pass, end
                    // in UP_WAITING and return true.
                    if (m_CheckBattleArea == false)
                    {
                        m_CheckBattleArea = true;

                        int count = 0;
                        for (int i = 0; i < current_player.CharacterCard.Count; i++)
                        {
                            if (CardTable.IsFeatureOozaru(current_player.CharacterCard[i].FeatureID))
                            {
                                count++;
                            }
                        }

                        if (count >= 3)
                        {
                            m_State = STATE.DRAW;
                        }
                        else
                        {
                            bRet = true;
                            m_State = STATE.UP_WAITING;
                        }
                    }
                    else
                    {
                        bRet = true;
                        m_State = STATE.UP_WAITING;
                    }
                    break;
            }

            return bRet;
        }

        // 終了
        public override void Stop()
        {
            // Removes the boost only under the condition UP used to add it, then clears the flag
            // and returns to NONE so the next attack can trigger.
            if (m_UpParam > 0 && m_UpFlag)
            {
                CommonFieldPowerDown(m_CurrentPlayer, m_UpParam, null, false);
            }
            m_UpFlag = false;
            m_State = STATE.NONE;
        }

        // 強制リセット
        public override void Reset()
        {
            // 途中ならスキルを終了する
            if( m_State >= STATE.DRAW )
            {
                Stop();
            }
        }
    }

    /// <summary>
    /// Keeps one ExecutedList entry per tracked character card, with EXE_STATE values stored as
    /// int. Unlike Attack, it overrides neither Stop nor Reset.
    /// </summary>
    public class Automatic : SkillBase
    {
        // ドロー枚数
        private const int DRAW_NUM = 1;

        // ステート
        private enum STATE
        {
            NONE = 0,           // 何もしてない状態
            DRAW_ENERGY,        // 1枚をエネルギーの1番目に置く
            DRAW_WAIT,          // 移動待ち
        }

        // 実行時のステート
        private enum EXE_STATE
        {
            NONE = 0,                                   // 待機中
            DRAW_ENERGY,                                // 1枚をエネルギーの1番目に置く
            RUN,                                        // 実行中
            END,                                        // 終了した
            DELETE,                                     // リストから削除
        }

        private STATE m_State;                          // ステート
        /// <summary>
        /// Zero until the first IsExecute pass, which records the turn and marks the cards already
        /// on the field as END so they never draw.
        /// </summary>
        private int m_PlaceTurn;                        // 配置されたターン
        private Player m_CurrentPlayer;                 // 自分プレイヤー
        private CardInfo m_TargetCard;                  // 実行対象のカード

        // デッキから1枚をエネルギーに置く
        private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        public Automatic()
        {
        }

        // 作成用
        public static SkillBase Create()
        {
            return new Automatic();
        }

        // スキルタイプを返す 
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        // スキル実行中か
        public override bool IsPlayEffect()
        {
            if (m_State == STATE.DRAW_ENERGY)
            {
                return true;
            }

            return false;
        }

        // スキル発生演出を再生する
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new UnityEngine.Vector3(0f, 0f, 0f));
        }

        // スキル実行分岐
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // スキルが有効か
            if (!IsEnableSkill(current_player, target_player))
            {
                return false;
            }

            // 配置されていない場合
            if (m_PlaceTurn == 0)
            {
                m_PlaceTurn = state_info.Turn;

                // 配置時に必要スキルを持つカードはスキルを終了状態にする
                for (int i = 0; i < current_player.CharacterCard.Count; i++)
                {
                    CardInfo card_info = current_player.CharacterCard[i];
                    if (!CardTable.IsFeatureOozaru(card_info.FeatureID))
                    {
                        continue;
                    }

                    ExecutedInfo add_info = new ExecutedInfo();
                    add_info.State = (int)EXE_STATE.END;
                    add_info.CardInfo = card_info;
                    this.ExecutedList.Add(add_info);
                }

                // The first pass always returns false, so cards registered here never start a
                // draw.
                return false;
            }

            // 手札からキャラクターエリアに配置されたカードを探して実行リストに登録
            for (int i = 0; i < current_player.CharacterCard.Count; i++)
            {
                CardInfo card_info = current_player.CharacterCard[i];
                if (!CardTable.IsFeatureOozaru(card_info.FeatureID))
                {
                    continue;
                }
                if (card_info.PrePosition != CardInfo.POSITION.HAND)
                {
                    continue;
                }

                // A UID match against any entry, whatever its state, stops a card from being
                // registered twice while it remains in the list.
                bool find = false;
                for (int e_i = 0; e_i < this.ExecutedList.Count; e_i++)
                {
                    if (card_info.UID == this.ExecutedList[e_i].CardInfo.UID)
                    {
                        // 登録済みなら処理は行わない
                        find = true;
                        break;
                    }
                }

                if (find == false)
                {
                    ExecutedInfo add_info = new ExecutedInfo();
                    // Every newly played card gets DRAW_ENERGY regardless of m_State, so each card
                    // played from the hand queues its own draw.
                    add_info.State = (int)EXE_STATE.DRAW_ENERGY;
                    add_info.CardInfo = card_info;
                    this.ExecutedList.Add(add_info);

                    // 実行対象発見
                    return true;
                }
            }

            // 実行リストを参照
            for (int i = 0; i < this.ExecutedList.Count; i++)
            {
                // With no new card, this returns true if an entry still waits to draw, a running
                // entry reaches the END phase or has left the character and bullet positions, or a
                // finished entry has left them. Start then updates those entries.
                switch (this.ExecutedList[i].State)
                {
                    case (int)EXE_STATE.DRAW_ENERGY:
                        return true;

                    case (int)EXE_STATE.RUN:
                        if (state_info.Phase == StateInfo.PHASE.END)
                        {
                            return true;
                        }
                        else if (this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER &&
                            this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                        {
                            return true;
                        }
                        break;

                    case (int)EXE_STATE.END:
                        if (this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER &&
                            this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                        {
                            return true;
                        }
                        break;
                }
            }

            return false;
        }

        // スキル実行を開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            // ステートを調整
            for (int i = 0; i < this.ExecutedList.Count; i++)
            {
                // A RUN entry whose card left becomes DELETE; otherwise it becomes END when
                // this.StateInfo is in the END phase. An END entry becomes DELETE only when its
                // card leaves.
                if (this.ExecutedList[i].State == (int)EXE_STATE.RUN)
                {
                    bool bExitCharacterArea = false;

                    // キャラクターエリアから出たか
                    if (this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER &&
                        this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                    {
                        bExitCharacterArea = true;
                    }

                    if (bExitCharacterArea || this.StateInfo.Phase == StateInfo.PHASE.END)
                    {
                        this.ExecutedList[i].State = bExitCharacterArea ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
                    }
                }
                else if (this.ExecutedList[i].State == (int)EXE_STATE.END)
                {
                    bool bExitCharacterArea = false;

                    // キャラクターエリアから出たか
                    if (this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER &&
                        this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                    {
                        bExitCharacterArea = true;
                    }

                    if (bExitCharacterArea)
                    {
                        this.ExecutedList[i].State = (int)EXE_STATE.DELETE;
                    }
                }
            }

            // 実行対象のステートを調べる
            for (int i = 0; i < this.ExecutedList.Count; i++)
            {
                // Only the first waiting entry starts per Start call. The rest stay DRAW_ENERGY,
                // so IsExecute keeps reporting them on later calls.
                if (this.ExecutedList[i].State == (int)EXE_STATE.DRAW_ENERGY)
                {
                    // 該当カードを実行中の状態に
                    this.ExecutedList[i].State = (int)EXE_STATE.RUN;
                    m_State = STATE.DRAW_ENERGY;
                    m_TargetCard = this.ExecutedList[i].CardInfo;
                    break;
                }
            }

            // 削除
            for (int i = this.ExecutedList.Count - 1; 0 <= i; i--)
            {
                // The reverse loop keeps removal from skipping the entry that shifts into a freed
                // index.
                if (this.ExecutedList[i].State == (int)EXE_STATE.DELETE)
                {
                    this.ExecutedList.Remove(this.ExecutedList[i]);
                }
            }

            // True only when m_State is DRAW_ENERGY at this point, which is the case right after a
            // waiting entry has been promoted to RUN.
            return (m_State == STATE.DRAW_ENERGY);
        }

        // スキル実行更新 このスキルが終了したらreturn true
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;
            switch (m_State)
            {
                case STATE.DRAW_ENERGY:
                    // Starts the one-card flow once. DRAW_WAIT then polls UpdateFlow and returns
                    // true when it ends, leaving m_State at DRAW_WAIT until Start selects another
                    // entry.
                    m_DeckDrawToEnergy.StartFlow(DRAW_NUM);
                    m_State = STATE.DRAW_WAIT;
                    break;

                case STATE.DRAW_WAIT:
                    if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
                    {
                        result = true;
                    }
                    break;
            }

            return result;
        }
    }

    /// <summary>
    /// Adds POWER_UP_PARAM to the owner's field power during the owner's turn and removes it at
    /// turn end. m_IsExecute decides whether IsExecute runs the trigger check or the turn-end
    /// check.
    /// </summary>
    public class Eternity : SkillBase
    {
        private const int POWER_UP_PARAM = 3000;            // プラスパワー

        private Player m_CurrentPlayer;                     // 自分プレイヤー
        private bool m_IsExecute;                           // 実行中
        private bool m_IsPlayEffect;                        // 演出を再生するか

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        public Eternity()
        {
        }

        // 作成用
        public static SkillBase Create()
        {
            return new Eternity();
        }

        // スキルタイプを返す 
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ETERNITY;
        }

        // スキル実行中か
        public override bool IsPlayEffect()
        {
            return m_IsPlayEffect;
        }

        // スキル発生演出を再生する
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new UnityEngine.Vector3(0f, 0f, 0f));
        }

        // 実行中か
        public override bool IsRunning(Player current_player, Player target_player)
        {
            return m_IsExecute;
        }

        // スキル実行分岐
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // When not running, the skill triggers only on the owner's turn, before IsEndTurn
            // holds, and only while the skill is enabled.
            if (!m_IsExecute)
            {
                // 自分のターンのみ
                if (!IsCurrentTurn(state_info, current_player))
                {
                    return false;
                }

                if (IsEndTurn(state_info))
                {
                    return false;
                }

                // スキルが有効か
                if (!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }

                m_IsPlayEffect = true;
                return true;
            }

            // ターンが終わったら終了
            if (IsEndTurn(state_info))
            {
                // At turn end while running, Stop removes the 3000 boost and clears m_IsExecute,
                // so the owner's next turn can trigger it again. Otherwise a running skill always
                // returns false here.
                Stop();
                m_IsExecute = false;
            }

            return false;
        }

        // スキル実行を開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log = null)
        {
            // A second Start while running does nothing and reports false.
            if (!m_IsExecute)
            {
                m_CurrentPlayer = current_player;
                m_IsExecute = true;
                return true;
            }

            return false;
        }

        // スキル実行更新 このスキルが終了したらreturn true
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            // Applies the boost and reports completion in the same call; Stop removes the same
            // amount.
            CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM, null);
            return true;
        }

        // 終了
        public override void Stop()
        {
            CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, null, false);
            m_IsExecute = false;
        }
    }
}
