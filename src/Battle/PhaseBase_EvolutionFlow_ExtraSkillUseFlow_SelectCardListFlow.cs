/*
 * Runs three frame-polled battle flows: the card evolution presentation, using an extra skill card
 * and sending it to the drop zone, and picking cards from one zone in a scroll list. Each flow is
 * a state machine whose Update is called every frame and returns true once finished. Tween
 * completion callbacks or polled effect and UI states move the flows from one state to the next.
 * EvolutionFlow turns the card, plays the effect, switches the BGM on first use, returns the card
 * and then clears the shared static m_IsEvertFlow. ExtraSkillUseFlow needs Init before Update, and
 * SelectCardListFlow is configured through TypeClear, type flags and setters before the In,
 * Update, Out sequence.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
//==============================================================
// フェイズ処理の基底クラス
//==============================================================
public partial class PhaseBase {
    //進化定数
    public partial class EvolutionFlow
    {
        /// <summary>
        /// WAIT has no case in Update, so the machine idles there until a tween's completion
        /// callback writes the next state. COMPLETE is the only value that makes Update return
        /// true.
        /// </summary>
        public enum EVOLUTION
        {
            NONE, 
            SWIPE_WAIT,     //右スワイプ待ち.
            ROTATION,       //回転移行時.
            ANIM_START,
            OUT,
            WAIT,
            COMPLETE,
        };

        /// <summary>
        /// The values index m_SoundPlayID. ANIM_START stores a play ID at each index below NUM, and
        /// OUT and CardRetComplete walk the whole array to fade and stop those sounds.
        /// </summary>
        enum SOUNDID
        {
            ORALOOP,
            KAKUSEIDEMO,
            NUM
        };
        //進化をやる場合は該当カードのポインタを初めに入れてUpdateやる
        //死亡エフェクトは、バトルプレイヤー側でCard自体を死亡UIにして用意しているのでそれを行う。
        //BattlePlayerがInを実行しているが、Card情報もそこから取得している

        // falseで進化処理中 trueで終了
        public bool Update() {
            // WAIT and NONE have no case here and do nothing. The check after the switch still
            // runs every frame, so the card status stays hidden until COMPLETE.
            switch (m_State)
            {
                // 右スワイプを待つ所
                case EVOLUTION.SWIPE_WAIT:
                    // スワイプ中であれば、変更後画像が見えるように向きを変える
                    if (m_IsTouch == true)
                    {
                        // m_PrevPos is written at the end of this case, so dist is the movement
                        // over one frame. m_IsTouch is true only if a touch already existed last
                        // frame, so the first frame of a new touch is never compared with a stale
                        // position.
                        Vector2 current_pos = TouchScreen.Instance.GetTouchPos(0);
                        Vector2 dist = current_pos - m_PrevPos;

                        // 右スワイプか
                        if (dist.x > 0.0f && dist.magnitude > 1.0f)
                        {
                            // 一定以上右スワイプされたら
                            if (dist.magnitude > Screen.width * 0.1f)
                            {
                                // カード向きリセットタイマーとの競合防止のため一端アニメをキャンセル
                                LeanTween.cancel(m_Card.gameObject);
                                // Turns by the angle still missing to reach EVOL_SWIPE_ROT over
                                // 0.3 s. The angle is negated to match the -m_CardRotY applied
                                // below, and the callback moves on to ANIM_START.
                                LeanTween.rotateAroundLocal(m_Card.gameObject, Vector3.up, -(EVOL_SWIPE_ROT - m_CardRotY), 0.3f).setEase(LeanTweenType.easeOutExpo).
                                    setOnComplete(() =>
                                    {
                                        m_State = EVOLUTION.ANIM_START;
                                    });

                                // WAIT lets the tween run alone. The break also skips the rotation
                                // write at the end of this case, so that write can't overwrite the
                                // tween.
                                m_State = EVOLUTION.WAIT;
                                break;
                            }
                            // 360度は回さない
                            else
                            {
                                // Each pixel of rightward drag adds 0.3 degrees, e.g. a 20-pixel
                                // move in one frame adds 6 degrees.
                                m_CardRotY += dist.magnitude * 0.3f;
                                // Rotation is clamped at EVOL_SWIPE_ROT, so the card never turns
                                // further. Reaching the limit starts the effect on the next frame
                                // without any tween.
                                if (m_CardRotY > EVOL_SWIPE_ROT)
                                {
                                    m_CardRotY = EVOL_SWIPE_ROT;
                                    m_State = EVOLUTION.ANIM_START;
                                }
                            }
                        }
                    }
                    // Touch state is sampled after the swipe check, so the next frame measures its
                    // delta from this frame's position.
                    m_IsTouch = TouchScreen.Instance.GetTouchCount() > 0;
                    m_PrevPos = TouchScreen.Instance.GetTouchPos(0);
                    // This runs on every SWIPE_WAIT frame that doesn't start the flick tween, so
                    // m_CardRotY alone sets the card's Y angle while the player drags.
                    m_Card.transform.localRotation = Quaternion.Euler(0, -m_CardRotY, 0);
                    break;

                // 誰もスワイプしない場合は自動で折り返す
                case EVOLUTION.ROTATION:
                    // Stops any tween running on the card before the automatic turn, so the two
                    // don't act on the card at the same time.
                    LeanTween.cancel(m_Card.gameObject);

                    // The own player's card turns -180 degrees and any other player type turns by
                    // EVOL_SWIPE_ROT, both over 0.5 s.
                    LTDescr descr = LeanTween.rotateAroundLocal(m_Card.gameObject, Vector3.up, m_PlayetType == Defines.PLAYER.MY ? -180.0f : EVOL_SWIPE_ROT, 0.5f).setEase(LeanTweenType.easeOutExpo).
                    setOnComplete(() =>
                    {
                        m_State = EVOLUTION.ANIM_START;
                    });

                    // Nothing more happens until the callback sets ANIM_START.
                    m_State = EVOLUTION.WAIT;
                    break;

                case EVOLUTION.ANIM_START:
                    // アニメワンターン舞台裏
                    Field.Instance.m_SwipeAnim.SetRenderEnable(false, false);
                    // Both effect layers are shown and restarted together, because OUT waits until
                    // neither of them is still playing.
                    Field.Instance.m_EvolutionEffectFront.SetRenderEnable(true, false);
                    Field.Instance.m_EvolutionEffectBack.SetRenderEnable(true, false);
                    Field.Instance.m_EvolutionEffectFront.ResetPlay(false);
                    Field.Instance.m_EvolutionEffectBack.ResetPlay(false);
                    // Play IDs are kept by SOUNDID index, so OUT fades these exact sounds and
                    // CardRetComplete stops them.
                    m_SoundPlayID[(int)SOUNDID.KAKUSEIDEMO] = DSM.Play("SE", "56_KakuseiDemo");
                    m_SoundPlayID[(int)SOUNDID.ORALOOP] = DSM.Play("SE", "36_oraloop");

                    // 初演出でない場合はBGMをフェードアウト
                    if (Setting.Instance.m_IsEvolutionBgm == false)
                    {
                        // While m_IsEvolutionBgm is false, the battle BGM fades out over 5 s so
                        // that OUT can swap in the evolution BGM. Once the flag is true, later
                        // evolutions keep the current music.
                        DSM.FadeOutSlot(5.0f, Setting.Instance.m_BattleBgmPlayID);
                    }

                    m_State = EVOLUTION.OUT;
                    break;

                //消える
                case EVOLUTION.OUT:
                    // Breaking here returns false on each frame while either effect plays. The
                    // card status is still hidden by the code after the switch.
                    if(Field.Instance.m_EvolutionEffectBack.IsAnimPlaying())
                    {
                        break;
                    }
                    if (Field.Instance.m_EvolutionEffectFront.IsAnimPlaying())
                    {
                        break;
                    }

                    // 舞台裏アニメ後始末
                    for (int i = 0; i < m_SoundPlayID.Length; i++)
                    {
                        // The SEs start a 1 s fade here. The return tween below lasts 0.6 s, and
                        // its callback CardRetComplete stops the same IDs before these fades would
                        // end.
                        DSM.FadeOutSlot(1.0f, m_SoundPlayID[i]);
                    }

                    // 進化BGMを再生するのは初の時のみ
                    if (Setting.Instance.m_IsEvolutionBgm == false)
                    {
                        // 戦闘BGM止まり、進化BGM再生
                        DSM.Stop(Setting.Instance.m_BattleBgmPlayID);
                        // The new play ID replaces m_BattleBgmPlayID, so later code that fades or
                        // stops the battle BGM acts on the evolution BGM.
                        Setting.Instance.m_BattleBgmPlayID = DSM.Play("BGM", "48_kakuseiBGM");
                        DSM.FadeInSlot(1.0f, Setting.Instance.m_BattleBgmPlayID);
                        // Once set, this branch and the 5 s fade in ANIM_START are skipped on
                        // later evolutions until the flag is cleared.
                        Setting.Instance.m_IsEvolutionBgm = true;
                    }

                    Field.Instance.SetEvolutionAfterAnim();



                    // アニメ終わり
                    Field.Instance.m_EvolutionEffectFront.SetRenderEnable(false, false);
                    Field.Instance.m_EvolutionEffectBack.SetRenderEnable(false, false);

                    // The target rotation and scale come from the card's info for its position,
                    // and the card moves back to the stored m_BackUpPos.
                    CardInfo card_info = m_Card.GetCardInfo();
                    // Only the move tween has a completion callback, and CardRetComplete ends the
                    // flow. The rotate and scale tweens use the same 0.6 s duration, so they are
                    // not waited on separately.
                    m_Card.SetMoveTween(m_BackUpPos, 0.6f, 0.0f, true, CardRetComplete);
                    m_Card.SetRotateTween(m_Card.GetPositionRotate(card_info), 0.6f, 0.0f);
                    m_Card.SetScaleTween(m_Card.GetPositionScale(card_info), 0.6f, 0.0f);

                    //Fade後始末
                    LeanTween.value(m_Card.gameObject, Defines.FADE_ALPHA, 0.0f, 0.4f).
                   setOnUpdate(Field.Instance.m_FieldUI.SetFadeAlpha).
                   setOnComplete(() =>
                   {
                       // The fade alpha runs from Defines.FADE_ALPHA to 0 over 0.4 s, and the
                       // overlay is deactivated only after that.
                       Field.Instance.m_FieldUI.SetFadeActive(false);
                   });

                    // m_NextState carries COMPLETE into CardRetComplete, which copies it into
                    // m_State when the move tween ends.
                    m_State = EVOLUTION.WAIT;
                    m_NextState = EVOLUTION.COMPLETE;
                    break;
            }   

            //アニメーション終了後完了状態に
            if(m_State == EVOLUTION.COMPLETE)
            {
                // This runs on every call that sees COMPLETE. It returns the card to CONTROL and
                // clears the static m_IsEvertFlow that all phases share.
                CardInfo info = m_Card.GetCardInfo();
                info.SetState(CardInfo.STATE.CONTROL);

                //進化処理終わり
                PhaseBase.m_IsEvertFlow = false;
            }
            else
            {
                // The card status stays hidden on every frame before completion.
                m_Card.m_CardStatus.SetRenderEnable(false);
            }
             
            // Returns true only after CardRetComplete has run.
            return m_State == EVOLUTION.COMPLETE;
        }

        /// <summary>
        /// Callback of the 0.6 s return move tween started in OUT. It swaps in the evolved card,
        /// restores the sorting and render layers, stops both SEs, sets the fade colour to
        /// transparent black and hides m_Frame.
        /// </summary>
        private void CardRetComplete()
        {
            m_Card.ChangeEvolution();
            m_Card.SetSortingLayer("Card");
            m_Card.SetLayer(LayerMask.NameToLayer("Default"));

            // ここでサウンドの後始末
            for (int i = 0; i < m_SoundPlayID.Length; i ++)
            {
                DSM.Stop(m_SoundPlayID[i]);
            }
            Field.Instance.m_FieldUI.SetFadeColor(new Color(0, 0, 0, 0));
            m_Frame.gameObject.SetActive(false);
            // The state is advanced last, so Update sees COMPLETE only after the card has been
            // changed and restored.
            m_State = m_NextState;
        }
    }

    // スキルを使用時効果カードを使用する処理
    public class ExtraSkillUseFlow
    {
        PhaseBase m_Phase;
        StateInfo m_StateInfo;

        public enum STATE
        {
            NONE,
            MOVE_WAIT,            // カード移動終了待ち
            START_WAIT,         // Start待ち
            DROP,               // ドロップに送る
            DROP_WAIT,          // ドロップ移動終了待ち
            USE,                // 効果
            END,                // 終了
        }

        /// <summary>
        /// Starts as NONE, which has no case, so Update returns false until Init sets MOVE_WAIT.
        /// </summary>
        STATE m_State;
        STATE m_NextState;

        // 一時保存変数群
        Player m_CurrentPlayer;
        Player m_TargetPlayer;
        /// <summary>
        /// Set to whichever of the two players has the skill user's type. Its drop zone and hand
        /// are rearranged in DROP.
        /// </summary>
        Player m_SkillUserPlayer;
        Defines.PLAYER m_SkillUserType;
        CardInfo m_SkillCardInfo;
        Card m_SkillCard;
        SkillFlow m_SkillFlow;


        //----------------------------------------------------
        // コンストラクタ
        //----------------------------------------------------
        public ExtraSkillUseFlow()
        {

        }

        /// <summary>
        /// Must run before Update. If currentPlayer's type differs from skillUser, targetPlayer is
        /// taken as the user without any further check.
        /// </summary>
        public void Init(PhaseBase phase, StateInfo stateInfo, SkillFlow skillFlow, Player currentPlayer, Player targetPlayer, 
            Defines.PLAYER skillUser, CardInfo info)
        {
            m_Phase = phase;
            m_StateInfo = stateInfo;
            m_CurrentPlayer = currentPlayer;
            m_TargetPlayer = targetPlayer;
            m_SkillUserPlayer = currentPlayer.IsType() == skillUser ? currentPlayer : targetPlayer;
            m_SkillUserType = skillUser;
            m_SkillCardInfo = info;
            m_SkillCard = info.Card;
            m_SkillFlow = skillFlow;
            m_State = STATE.MOVE_WAIT;
        }

        /// <summary>
        /// Returns true once the skill effect has finished and End has run. The flow then stays in
        /// END and returns true on every later call.
        /// </summary>
        public bool Update(bool next, bool cancel = false)
        {
            switch (m_State)
            {
                // カードがスキルフローの位置に来るまで待つ
                // スキルフローの状態ではTouchを切っていない
                case STATE.MOVE_WAIT:
                    // Waits for the card to stop moving toward the skill position before checking
                    // the skill and starting the extra cut-in.
                    if (!m_SkillCardInfo.IsState(CardInfo.STATE.MOVE) && !m_SkillCardInfo.IsState(CardInfo.STATE.MOVE_START))
                    {
                        // CheckSkill runs before ExtraStart, using the current and target players
                        // exactly as passed to Init.
                        m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer);
                        m_SkillFlow.ExtraStart(m_SkillCard, m_SkillUserPlayer);
                        m_State = STATE.START_WAIT;
                    }
                    break;

                // カットインを待つ
                case STATE.START_WAIT:
                    // Polls the field UI each frame until the cut-in text has finished.
                    if (Field.Instance.m_FieldUI.IsCutInTextFinish())
                    {
                        m_State = STATE.DROP;
                    }
                    break;

                // ドロップに送る
                case STATE.DROP:
                    // フィールドカードは送ってから行動してくる
                    if (!m_SkillCardInfo.IsState(CardInfo.STATE.FIELD))
                    {
                        // Cards in FIELD state skip the drop move, and every other skill card goes
                        // to the drop zone.
                        m_SkillCardInfo.SetState(CardInfo.STATE.CONTROL);
                        m_SkillCardInfo.Position = CardInfo.POSITION.DROP;
                        // The card takes the next free slot. With 3 cards already in the drop
                        // zone, PosIndex is 3 and every drop card, old and new, gets PosNum 4.
                        m_SkillCardInfo.PosIndex = m_SkillUserPlayer.DropCard.Count;
                        m_SkillCardInfo.PosNum = m_SkillUserPlayer.DropCard.Count + 1;
                        m_SkillCardInfo.SetState(CardInfo.STATE.SELECT);
                        m_SkillCardInfo.SetState(CardInfo.STATE.MOVE);

                        // Existing drop cards are flagged to move as well, so the whole pile is
                        // laid out again for the new count.
                        for (int i = 0; i < m_SkillUserPlayer.DropCard.Count; i++)
                        {
                            m_SkillUserPlayer.DropCard[i].PosNum = m_SkillUserPlayer.DropCard.Count + 1;
                            m_SkillUserPlayer.DropCard[i].SetState(CardInfo.STATE.MOVE);
                        }

                        // The index returned by AppendList and the new drop count drive the drop
                        // counter tween, with the player type passed as an int.
                        int srcIdx = m_SkillUserPlayer.AppendList(m_SkillUserPlayer.DropCard, m_SkillCardInfo, null);
                        Field.Instance.DropParamUpdateTween((int)m_SkillUserType, srcIdx, m_SkillUserPlayer.DropCard.Count);
                    }
                    // This also runs for field cards. It trims the hand list and moves the
                    // remaining hand cards.
                    m_SkillUserPlayer.TrimListAndMove(m_SkillUserPlayer.HandCard, CardInfo.POSITION.HAND);
                    // From here on, MOVE_WAIT and DROP depend on a new Init to set the card info
                    // again.
                    m_SkillCardInfo = null;
                    m_State = STATE.USE;
                    break;

                case STATE.USE:
                     //効果を行う
                    bool isComp = m_SkillFlow.Update(m_Phase);

                    // SkillFlow.Update is polled with the owning phase until it reports
                    // completion, and End runs once on that frame.
                    if (isComp)
                    {
                        m_SkillFlow.End();
                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                    return true;
            }

            return false;
        }
    }

    /*
     * カードリストを見ながら選択させる処理
     * 使用前に各条件の静的な設定を行う。
     */ 
    public partial class SelectCardListFlow
    {
        /// <summary>
        /// Phase used for touch hit tests and card previews during selection.
        /// </summary>
        PhaseBase m_Phase;

        /// <summary>
        /// NONE lets In through. In then sets WAIT or LOG_PLAY, Update moves on to SELECT and
        /// COMPLETE, and Out returns the flow to NONE.
        /// </summary>
        STATE m_State;
        Player m_Player;
        Defines.PLAYER m_PlayerType;

        // スクロールビュー用変数
        Vector2 m_TouchStart;
        float m_TouchTime;
        CardInfo.POSITION m_Position;

        // 選択
        int m_SelectNum;
        /// <summary>
        /// UIDs and position indices of the selected cards, reset to -1 by In. Like m_CardList,
        /// they have 50 slots, and In copies zone cards by index into that fixed capacity.
        /// </summary>
        int[] m_SelectUID = new int[50];
        int[] m_SelectPosIndex = new int[50];
        /// <summary>
        /// In fills this from index 0 up to m_CardNum, and log replay picks cards by their index in
        /// this array.
        /// </summary>
        CardInfo[] m_CardList = new CardInfo[50];        // 元のポジション分とってる。
        /// <summary>
        /// Collects the cards that In dims after its condition checks.
        /// </summary>
        List<CardInfo> m_DIMTrueCardOnDefaultList = new List<CardInfo>();
        List<CardInfo> m_DIMTrueCardOnCharaOverList = new List<CardInfo>();
        List<CardInfo> m_DIMTrueCardOnLevelOverList = new List<CardInfo>();
        List<CardInfo> m_DIMTrueCardOnNumOverList = new List<CardInfo>();
        List<CardInfo> m_DIMTrueCardOnTotalCostOeverList = new List<CardInfo>();
        List<CardInfo> m_DIMTrueCardOnSysIDOverList = new List<CardInfo>();

        //選択型情報
        uint m_SelectType;  // 型情報を1つの変数上で管理するため
        
        // 選択オブジェクト:ここに用意していないもの以外は条件は全て引用
        // 条件に見合う内に任意の値、　もしくは指定枚数
        int m_NeedSelectNum;
        /// <summary>
        /// Number of valid entries in m_CardList, taken from the zone's card count, and also the
        /// length of the scroll list.
        /// </summary>
        int m_CardNum;          // 選択中のカード枚数
        /// <summary>
        /// Upper limit used only when m_NeedSelectNum is -1, meaning no fixed count.
        /// </summary>
        int m_MaxSelectNum;
        /// <summary>
        /// Lower bound for the decide button under NUM_MIN_MAX and for confirming when the count is
        /// open.
        /// </summary>
        int m_MinSelectNum;
        int m_TargetLevelBorder;
        int m_TargetPowerBorder;
        int m_TargetPowerMore;
        /// <summary>
        /// With HEAD_DRAW, the number of top deck cards offered.
        /// </summary>
        int m_HeadDrawNum;

        // 合計レベルバーストチェック用変数
        int m_TotalCost;
        /// <summary>
        /// TypeClear resets this to 0, and the TARGET_TOTAL_COST confirm text shows it against
        /// m_TotalCost.
        /// </summary>
        int m_SelectCost;

        List<string> m_TargetID = new List<string>();
        List<string> m_TargetCharaID = new List<string>();
        /// <summary>
        /// Required count per character ID, set by AddTargetCharaID. The matching m_SelectCharaNum
        /// entry starts at 0.
        /// </summary>
        Dictionary<string, int> m_TargetCharaNum = new Dictionary<string, int>();
        Dictionary<string, int> m_SelectCharaNum = new Dictionary<string, int>();
        List<string> m_TargetFeatureID = new List<string>();
        List<string> m_TargetColor = new List<string>();
        List<int> m_TargetLevel = new List<int>();
        List<string> m_IgnoreID = new List<string>();
        List<string> m_IgnoreCharaID = new List<string>();
        List<string> m_IgnoreFeatureID = new List<string>();
        List<string> m_IgnoreColor = new List<string>();
        List<string> m_NoExcludeID = new List<string>(); // 除外条件にかかっても選択対象となるID
        /// <summary>
        /// When this is non-null, selections are replayed from the log instead of being made by
        /// touch.
        /// </summary>
        PlayLogInfo m_PlayLogInfo;  // ログ再生中か
        /// <summary>
        /// Index in the log's Param that holds the selected count, with the card indices stored
        /// after it.
        /// </summary>
        int m_LogStartIndex;


        /// <summary>
        /// Latest return value of the scroll list's Update, refreshed on each frame in WAIT, SELECT
        /// and LOG_PLAY.
        /// </summary>
        bool m_RetScrollUpdate;

        // get/set
        public int NeedNum {set { m_NeedSelectNum = value; }}
        /// <summary>
        /// TypeClear doesn't reset max, min, the borders, the head draw count or the total cost.
        /// Set whichever of these the chosen types read before calling In.
        /// </summary>
        public int MaxNum { set { m_MaxSelectNum = value; } }
        public int MinNum { set { m_MinSelectNum = value; } }
        public int TargetLevelBorder {set { m_TargetLevelBorder = value; }}
        public int TargetPowerBorder {set { m_TargetPowerBorder = value; }}
        public int TargetPowerMore {set { m_TargetPowerMore = value; }}
        public int HeadDrawNum {set { m_HeadDrawNum = value; }}
        public int TotalCost { set { m_TotalCost = value; } }
        public int LogStartIndex { set { m_LogStartIndex = value; } }
        /// <summary>
        /// Reads NONE after Out has run.
        /// </summary>
        public CardInfo.POSITION Position { get { return m_Position; } }
        public bool RetScrollUpdate { get { return m_RetScrollUpdate; } }

        //スクロールビューアニメが実行中か調べる
        public bool IsAnim()
        {
            return Field.Instance.m_ScrollCardList.IsAnim();
        }
        //スクロールビューがViewの状態かどうか表示中か調べる
        public bool IsView()
        {
            return Field.Instance.m_ScrollCardList.IsView();
        }

        // 型情報初期化
        public void TypeClear()
        {
            // Call this before configuring a new selection. It clears the flags and all ID lists,
            // and sets m_NeedSelectNum to -1, meaning no fixed count.
            m_SelectType = 0;
            m_LogStartIndex = 0;
            m_NeedSelectNum = -1;
            m_SelectCost = 0;
            m_TargetID.Clear();
            m_TargetCharaID.Clear();
            m_TargetCharaNum.Clear();
            m_SelectCharaNum.Clear();
            m_TargetFeatureID.Clear();
            m_TargetColor.Clear();
            m_TargetLevel.Clear();
            m_IgnoreID.Clear();
            m_IgnoreCharaID.Clear();
            m_IgnoreFeatureID.Clear();
            m_IgnoreColor.Clear();
            m_NoExcludeID.Clear();
            m_RetScrollUpdate = false;
        }

        // 型情報設定
        public void SetSelectType(Battle.SelectCardList.TYPE type)
        {
            uint bit_type = (uint)type;
            // Flags accumulate until TypeClear, and setting the same flag twice has no extra
            // effect.
            m_SelectType |= bit_type;
        }

        // 型情報取得
        public bool IsSelectType(Battle.SelectCardList.TYPE type)
        {
            uint bit_type = (uint)type;
            // If type has several bits, the result is true when any one of them is set.
            return ((m_SelectType & bit_type) != 0);
        }

        // 対象となるIDを追加する
        public void AddTargetID(string target_id)
        {
            m_TargetID.Add(target_id);
        }

        // 対象となるキャラクターIDを追加する
        public void AddTargetCharaID(string target_chara_id,int num = 1)
        {
            m_TargetCharaID.Add(target_chara_id);
            // A repeated ID overwrites the required count and resets its selected count to 0,
            // while the list gets a second entry.
            m_TargetCharaNum[target_chara_id] = num;
            m_SelectCharaNum[target_chara_id] = 0;
        }

        // 対象となる特徴IDを追加する
        public void AddTargetFeatureID(string target_feature_id)
        {
            m_TargetFeatureID.Add(target_feature_id);
        }

        // 対象となる色を追加する
        public void AddTargetColor(string target_color)
        {
            m_TargetColor.Add(target_color);
        }

        // 対象となるレベルを追加する
        public void AddTargetLevel(int target_level)
        {
            m_TargetLevel.Add(target_level);
        }

        // 対象外とするIDを追加する
        public void AddIgnoreID(string ignore_id)
        {
            m_IgnoreID.Add(ignore_id);
        }
                
        // 対象外とするキャラクターIDを追加する
        public void AddIgnoreCharaID(string ignore_chara_id)
        {
            m_IgnoreCharaID.Add(ignore_chara_id);
        }

        // 対象外とする特徴IDを追加する
        public void AddIgnoreFeatureID(string ignore_feature_id)
        {
            m_IgnoreFeatureID.Add(ignore_feature_id);
        }

        // 対象外とする色を追加する
        public void AddIgnoreColor(string ignore_color)
        {
            m_IgnoreColor.Add(ignore_color);
        }

        // 除外対象外とするIDを追加する
        public void AddNoExcludeCharaID(string target_id)
        {
            // In compares these entries with each card's SysID, and only when TARGET_NO_EXCLUDE is
            // set.
            m_NoExcludeID.Add(target_id);
        }

        // セレクト関数
        public bool In(PhaseBase phase, Player player, Defines.PLAYER player_type,
            CardInfo.POSITION position, PlayLogInfo log = null)
        {
            // Acts only from NONE. While a selection is active, further calls return false and
            // change nothing.
            if(m_State == STATE.NONE)
            {
                m_Phase = phase;
                m_Player = player;
                m_PlayerType = player_type;
                m_Position = position;
                m_PlayLogInfo = log;

                // Clears the full capacity, not just the previous count, so no earlier selection
                // survives.
                for (int i = 0; i < m_SelectUID.Length; i++)
                {
                    m_SelectUID[i] = -1;
                    m_SelectPosIndex[i] = -1;
                }
                m_SelectNum = 0;

                for (int i = 0; i < m_CardList.Length; i++)
                {
                    m_CardList[i] = null;
                }

                // 手札の色暗くしておく
                for (int i = 0; i < m_Player.HandCard.Count; i++)
                {
                    // Hand cards are dimmed for the list view whatever position the cards are
                    // chosen from.
                    m_Player.HandCard[i].SetState(CardInfo.STATE.LIST_DIM);
                    m_Player.HandCard[i].IsUpdateParam = true;
                }


                // ボジション確認
                switch (position)
                {
                    // ドロップ
                    case CardInfo.POSITION.DROP:
                        m_CardNum = player.DropCard.Count;
                        for (int i = 0; i < player.DropCard.Count; i++)
                        {
                            m_CardList[i] = player.DropCard[i];
                        }
                        break;

                    // エナジー
                    case CardInfo.POSITION.ENERGY:
                        m_CardNum = player.EnergyCard.Count;
                        for (int i = 0; i < player.EnergyCard.Count; i++)
                        {
                            m_CardList[i] = player.EnergyCard[i];
                        }
                        break;

                    // ブレイク
                    case CardInfo.POSITION.BULLET:
                        m_CardNum = player.BulletCard.Count;
                        for (int i = 0; i < player.BulletCard.Count; i++)
                        {
                            m_CardList[i] = player.BulletCard[i];
                        }
                        break;

                    // デッキ
                    case CardInfo.POSITION.DECK:
                        List<CardInfo> list = player.Deck.GetCard(CardInfo.POSITION.DECK);
                        // HEAD_DRAW limits the offer to the first m_HeadDrawNum deck cards. A
                        // value of 3 gives 3 cards from a 40-card deck, or 2 from a 2-card deck.
                        if(IsSelectType(Battle.SelectCardList.TYPE.HEAD_DRAW))
                        {
                            m_CardNum = System.Math.Min(m_HeadDrawNum, list.Count);
                        }
                        else
                        {
                            m_CardNum = list.Count;
                        }
                        for (int i = 0; i < m_CardNum; i++)
                        {
                            m_CardList[i] = list[i];
                        }
                        break;

                    // 手札
                    case CardInfo.POSITION.HAND:
                        m_CardNum = player.HandCard.Count;
                        for (int i = 0; i < player.HandCard.Count; i++)
                        {
                            m_CardList[i] = player.HandCard[i];
                        }
                        break;

                    // ライフ
                    case CardInfo.POSITION.LIFE:
                        m_CardNum = player.LifeCard.Count;
                        for (int i = 0; i < player.LifeCard.Count; i++)
                        {
                            m_CardList[i] = player.LifeCard[i];
                        }
                        break;
                }

                m_DIMTrueCardOnDefaultList.Clear();
                m_DIMTrueCardOnCharaOverList.Clear();
                m_DIMTrueCardOnLevelOverList.Clear();
                m_DIMTrueCardOnTotalCostOeverList.Clear();
                m_DIMTrueCardOnNumOverList.Clear();
                m_DIMTrueCardOnSysIDOverList.Clear();

                // is_ban starts true and stays true only while the card passes every active
                // condition. Any failing check sets it false, and cards left false are dimmed
                // below.
                for (int i = 0; i < m_CardNum; i++)
                {
                    CardInfo card_info = m_CardList[i];
                    bool is_ban = true;

                    // 目標がIDか
                    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_ID)
                     && !m_TargetID.Contains(card_info.SysID))
                    {
                        // m_IsBanをかけない理由は他で制御かかっている可能性もあるため
                        is_ban = false;
                    }

                    // 目標がキャラかどうか
                    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_CHARA)
                        && !CardTable.IsContainCharList(card_info.CharaID, m_TargetCharaID))
                    {
                        is_ban = false;

                    }

                    // 目標が特徴持ちかどうか
                    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_FEATURE) 
                        && !CardTable.IsContainFeatureList(card_info.FeatureID, m_TargetFeatureID))
                    {
                        is_ban = false;
                    }

                    // 目標がレベル以下かどうか
                    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_LEVEL) 
                        && card_info.Cost > m_TargetLevelBorder)
                    {
                        // A card passes when Cost is at most m_TargetLevelBorder. With a border of
                        // 3, cost 3 stays and cost 4 is dimmed.
                        is_ban = false;
                    }

                    // スキルがないか
                    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_IS_NOSKILL) &&
                        card_info.SkillList.Count > 0)
                    {
                        is_ban = false;
                    }

                    // 指定カード枚数以下
                    if (IsSelectType(Battle.SelectCardList.TYPE.NUM_MIN_MAX) && m_MaxSelectNum <= 0)
                    {
                        // With NUM_MIN_MAX and a maximum of 0 or less, every card fails.
                        is_ban = false;
                    }

                    // 目標が指定レベルと一致しているか
                    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_LEVEL_EQUAL) && !m_TargetLevel.Contains(card_info.Cost))
                    {
                        is_ban = false;
                    }
                    
                    // 目標が超えていないパワーかどうか
                    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_POWER_BORDER) &&  card_info.Power > m_TargetPowerBorder)
                    {
                        // TARGET_POWER_BORDER keeps cards with Power at most the border, and
                        // TARGET_POWER_MORE below keeps cards with Power at least its value.
                        is_ban = false;
                    }
                    
                    // 目標が以上のパワーかどうか
                    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_POWER_MORE) && card_info.Power < m_TargetPowerMore)
                    {
                        is_ban = false;
                    }

                    // 目標が回復値以下か
 				    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_TOTAL_COST) && card_info.Cost > m_TotalCost)
                    {
                        // Each card is checked alone against the full total. The running
                        // m_SelectCost is not part of this filter.
                        is_ban = false;
                    }

                    // 条件色であるか
                    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_COLOR) && !m_TargetColor.Contains(card_info.Color))
                    {
                        is_ban = false;
                    }
                    
                    // めくり状態でないか
                    if (IsSelectType(Battle.SelectCardList.TYPE.ACTIVE_PRESSURE) &&
                        card_info.IsState(CardInfo.STATE.PRESSURE))
                    {
                        // With ACTIVE_PRESSURE, cards in PRESSURE state fail.
                        is_ban = false;
                    }

                    // 指定エナジー状態であるか
                    if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_ENERGY_REST) && !card_info.IsState(CardInfo.STATE.REST))
                    {
                        is_ban = false;
                    }

                    // スキルトリガー以外での召喚を除外する
                    if (IsSelectType(Battle.SelectCardList.TYPE.EXTRA_IGNORE) && card_info.IsExtraCard() == true)
                    {
                        // With EXTRA_IGNORE, cards for which IsExtraCard is true fail.
                        is_ban = false;
                    }

                    // 条件以外だが除外対象外のカード
                    if ((IsSelectType(Battle.SelectCardList.TYPE.TARGET_NO_EXCLUDE))
						    && (m_NoExcludeID.Contains(card_info.SysID) && !is_ban) == true) {
                    	// Restores a listed SysID that failed the conditions above. It runs before
                    	// the ignore lists, so an ignored ID, character, feature or colour still
                    	// dims the card.
                    	is_ban = true;
					}

                    // 除外ID
                    if (m_IgnoreID.Contains(card_info.SysID))
                    {
                        // The four ignore lists apply whatever type flags are set.
                        is_ban = false;
                    }
                    
                    // 除外キャラ
                    if (CardTable.IsContainCharList(card_info.CharaID, m_IgnoreCharaID))
                    {
                        is_ban = false;
                    }

                    // 除外特徴
                    if (CardTable.IsContainFeatureList(card_info.FeatureID, m_IgnoreFeatureID))
                    {
                        is_ban = false;
                    }

                    // 除外色
                    if (m_IgnoreColor.Contains(card_info.Color))
                    {
                        is_ban = false;
                    }

                    // 以上の条件に引っかかる or ダメージゾーンでDIM中 かつ 各条件に引っかからない or DIM中
                    if ( !is_ban || (IsSelectType(Battle.SelectCardList.TYPE.OLREADY_DIM_IGNORE) && card_info.IsState(CardInfo.STATE.DIM)) )
                    {
                        
                        // When OLREADY_DIM_IGNORE is set, cards that are already dimmed are dimmed
                        // and listed again, even if they pass every condition.
                        card_info.SetState(CardInfo.STATE.DIM);
                        card_info.IsUpdateParam = true;
                        m_DIMTrueCardOnDefaultList.Add(card_info);
                    }
                }
                // ログならすぐカードを追加
                m_State = (m_PlayLogInfo == null) ? STATE.WAIT : STATE.LOG_PLAY;

                
                // スクロールビューのリスト確保
                List<Card> scroll_list = new List<Card>();
                // Card objects are added in m_CardList order, so an index in the scroll list
                // matches an index in m_CardList.
                scroll_list.Capacity = m_CardNum;
                for (int i = 0; i < m_CardNum;i++)
                {
                    scroll_list.Add(m_CardList[i].Card);
                }

                // 選択数によってボタンのテクスチャ動的変化
                if (IsSelectType(Battle.SelectCardList.TYPE.NUM_NEED) || IsSelectType(Battle.SelectCardList.TYPE.NUM_MIN_MAX))
                {
                    // No card is picked yet, so the button starts INVALID whenever the needed or
                    // minimum count is above 0. For example, a need of 2 keeps it INVALID until
                    // two cards are chosen.
                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                    if (IsSelectType(Battle.SelectCardList.TYPE.NUM_NEED) && m_SelectNum < m_NeedSelectNum)
                    {
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
                    }
                    if (IsSelectType(Battle.SelectCardList.TYPE.NUM_MIN_MAX) && m_SelectNum < m_MinSelectNum)
                    {
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
                    }
                }

                // 合計コストのみの特殊使用
                if (IsSelectType(Battle.SelectCardList.TYPE.TARGET_TOTAL_COST))
                {
                    // Shows the selected cost against the total, and Update rebuilds the same text
                    // after each accepted tap.
                    string str = StringTable.Instance.GetText("Battle_Confirm_Select_Target");
                    str += StringTable.Instance.GetFormat("Battle_Confirm_Remain_Level",m_SelectCost,m_TotalCost);
                    Field.Instance.m_FieldUI.SetConfirmText(str);
                }

                // ここでスクロールビューの初期化指定
                if (Field.Instance.m_ScrollCardList.In(scroll_list, m_PlayerType, position))
                {
                    // The dark backdrop is shown only when the scroll list accepts the list.
                    Field.Instance.BlackBackIn();
                    return true;
                }
            }

            // This is also returned when the scroll list refuses the list. m_State has already
            // left NONE by then, so later In calls are ignored.
            return false;
        }
        public bool Update()
        {
            // Returns true only in COMPLETE, and keeps returning true until Out resets the state.
            bool isComp = false;
            switch (m_State)
            {
                case STATE.WAIT:
                    // Waits for the scroll list's entry animation to end before taps are accepted.
                    if (!Field.Instance.m_ScrollCardList.IsIn())
                    {
                        m_State = STATE.SELECT;
                    }

                    #region ScrollUpdate
                    //リターンボタン押されたか　
                    m_RetScrollUpdate = Field.Instance.m_ScrollCardList.Update();
                    #endregion
                    break;

                case STATE.SELECT:
                    // Taps are handled only while the next button hasn't been pressed. A press is
                    // handled in the else branch below.
                    if (!Field.Instance.m_IsNextClick)
                    {
                        // タップ処理
                        TouchScreen.TouchInfo ts = TouchScreen.Instance.GetTouchInfo(0);
                        switch (ts.state)
                        {
                            // タップOK
                            case TouchScreen.TouchState.Began:
                                // Touching down on an open card only shows its preview, and
                                // selection happens on release.
                                Card card = m_Phase.GetTouchCard(ts.pos);
                                if (card != null)
                                {
                                    CardInfo card_info = card.GetCardInfo();
                                    // ここで表示
                                    if (m_Phase.IsOpenCard(card_info))
                                    {
                                        m_Phase.SetChoice(card, true);
                                    }
                                }

                                // スクロールビュー用
                                m_TouchTime = Time.time;
                                m_TouchStart = ts.pos;
                                break;
                            
                            // タップ離し
                            case TouchScreen.TouchState.Ended:
                                Card card2 = m_Phase.GetTouchCard(ts.pos);
                                if (card2 != null)
                                {
                                    CardInfo card_info = card2.GetCardInfo();
                                    if (m_Phase.IsOpenCard(card_info))
                                    {
                                        m_Phase.SetChoice(card2, true);
                                    }

                                    // Cards in TU_NON_SELECT state can be previewed but never
                                    // selected.
                                    if (!card_info.IsState(CardInfo.STATE.TU_NON_SELECT))
                                    {
                                        // スクロールビューから選択不可分選択不可　(こっから後はスクロールビューを考慮しなくて良い)
                                        // 自分のカードのポジションが同じか判定
                                        // 選択できるかどうか判定
                                        if ( (card_info.PlayerType == m_PlayerType && card_info.IsSelectable() && card_info.Position == m_Position) /*スクロールビューの前提条件*/)
                                        {
                                            // 現状一部表示可能カードの中で選択済みの物かどうか
                                            int val = IsExistCard(card_info);
                                            // Only a card owned by the selecting player,
                                            // selectable and in the chosen position gets here.
                                            // IsExistCard returns its slot if it is already
                                            // selected, so a second tap deselects it.
                                            if (val >= 0)
                                            {
                                                SelectCardCancel(val, card_info);
                                            }
                                            // 新規追加のカードを適応
                                            else
                                            {
                                                // 選択数不定の場合は上限のみ持っている場合がある為分岐が必要です。
                                                if (m_NeedSelectNum == -1)
                                                {
                                                    // 上限を超えている場合は入れない
                                                    if (m_SelectNum < m_MaxSelectNum)
                                                    {
                                                        // With an open count, a card is added only while
                                                        // fewer than m_MaxSelectNum are selected.
                                                        AddSelectCard(card_info);
                                                    }
                                                }
                                                
                                                // 選択数が決まった状態での選択
                                                else if(m_SelectNum < m_NeedSelectNum)
                                                {
                                                    // With a fixed count, e.g. a need of 2 with 2
                                                    // chosen, a third tap is ignored until one card is
                                                    // deselected.
                                                    AddSelectCard(card_info);
                                                }
                                            }

                                            // 合計コストのみの特殊使用
                                            if(IsSelectType(Battle.SelectCardList.TYPE.TARGET_TOTAL_COST))
                                            {
                                                string str = StringTable.Instance.GetText("Battle_Confirm_Select_Target");
                                                str += StringTable.Instance.GetFormat("Battle_Confirm_Remain_Level",m_SelectCost,m_TotalCost);
                                                Field.Instance.m_FieldUI.SetConfirmText(str);
                                            }

                                            // 選択数によってボタンのテクスチャ動的変化
                                            if (IsSelectType(Battle.SelectCardList.TYPE.NUM_NEED))
                                            {
                                                // When both flags are set, both button rules run and
                                                // the NUM_MIN_MAX result is the one that stays.
                                                Field.Instance.m_FieldUI.SetNextButtonType((m_SelectNum < m_NeedSelectNum) ? FieldUI.NEXT_TYPE.INVALID : FieldUI.NEXT_TYPE.DECIDE);
                                            }
                                            if (IsSelectType(Battle.SelectCardList.TYPE.NUM_MIN_MAX))
                                            {
                                                Field.Instance.m_FieldUI.SetNextButtonType((m_SelectNum < m_MinSelectNum) ? FieldUI.NEXT_TYPE.INVALID : FieldUI.NEXT_TYPE.DECIDE);
                                            }
                                        }
                                    }

                                }

                                // スクロールビュー用
                                Field.Instance.m_ScrollCardList.SelectReset();
                                // SelectReset runs on every release, whether or not a card was
                                // hit.
                                break;
                        }
                    }
                    // 決定ボタン押下時
                    else if (m_State == STATE.SELECT)
                    {
                        // 選択数不定の場合
                        if (m_NeedSelectNum == -1)
                        {
                            // 下限である
                            if (m_SelectNum >= m_MinSelectNum)
                            {
                                // Confirming with enough cards hides the preview and moves to
                                // COMPLETE. With too few, only the cancel sound plays and the
                                // state stays SELECT.
                                m_Phase.SetActiveChoice(false);
                                DSM.Play("SE", "15_cardmove");
                                m_State = STATE.COMPLETE;
                            }
                            else
                            {
                                DSM.Play("SE", "14_cancel");
                            }
                        }
                        else
                        {
                            // 上限&下限である
                            if (m_SelectNum >= m_NeedSelectNum)
                            {
                                // Taps never take the count above m_NeedSelectNum, so this check
                                // passes only at exactly that count.
                                m_Phase.SetActiveChoice(false);
                                DSM.Play("SE", "15_cardmove");
                                m_State = STATE.COMPLETE;
                            }
                            else
                            {
                                DSM.Play("SE", "14_cancel");
                            }
                        }
                    }

                    
                    #region ScrollUpdate
                    // The scroll list keeps updating in SELECT after the button has been handled.
                    m_RetScrollUpdate = Field.Instance.m_ScrollCardList.Update();
                    #endregion
                    break;

                case STATE.LOG_PLAY:
                    if (!Field.Instance.m_ScrollCardList.IsIn())
                    {
                        // スクロールビュー表示中なら
                        if (Field.Instance.m_ScrollCardList.IsView() == true)
                        {
                            // Param at m_LogStartIndex holds the count, and the entries after it
                            // hold m_CardList indices. With start 4, Param[4]=2, Param[5]=0 and
                            // Param[6]=3 select the cards at 0 and 3.
                            int count = m_PlayLogInfo.Param[m_LogStartIndex];    // 選択数
                            for (int i = 0; i < count; i++)
                            {
                                int idx = m_LogStartIndex+1 + i;
                                int t = m_PlayLogInfo.Param[idx];
                                CardInfo card_info = m_CardList[t];
                                // Replay skips the limits, the dim conditions and the button
                                // checks that apply to taps.
                                AddSelectCard(card_info);
                            }
                            DSM.Play("SE", "15_cardmove");
                            // Completes on the first frame when the list has finished entering and
                            // is in view.
                            m_State = STATE.COMPLETE;
                        }
                    }

                    #region ScrollUpdate
                    m_RetScrollUpdate = Field.Instance.m_ScrollCardList.Update();
                    #endregion
                    break;

                case STATE.COMPLETE:
                    isComp = true;
                    break;
            }

            return isComp;
        }
        /// <summary>
        /// Does nothing unless Update has reached COMPLETE. comp_func runs inside the scroll list's
        /// Out callback, right after SelectComplete, and only when it is not null.
        /// </summary>
        public void Out(System.Action comp_func)
        {
            if(m_State == STATE.COMPLETE)
            {
                Field.Instance.BlackBackOut();
                Field.Instance.m_ScrollCardList.Out(() =>
                    {
                        // 選択終了
                        SelectComplete();
                        if (comp_func != null)
                        {
                            comp_func();
                        }
                    });
                // The state is reset right after the scroll list's exit is requested, so In can
                // run again and Position reads NONE.
                m_State = STATE.NONE;
                m_Position = CardInfo.POSITION.NONE;
            }
        }
    }

}
}
