/*
 * Runs the pre-battle setup as a state machine that is polled every frame: Update runs the case
 * for m_State and returns true only once END finishes. The flow is hero cards flying in and
 * flipping, choosing the first player, shuffling the decks, drawing the opening hands, a mulligan
 * that returns selected cards to the deck and replaces them, and finally dealing life cards from
 * the deck. The first player is picked at random with an animation, or by the thinking routine in
 * scripted tutorials. Most steps start tweens and then move to a wait state; that state's
 * condition or a tween completion callback copies m_NextState into m_State. Mulligan choices
 * travel through PlayLog, so human, AI and remote decisions take the same path, and End disposes
 * the order animation and picks the following phase.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Battle
{
    public class PhasePrepare : PhaseBase
    {
        public enum ORDER
        {
            INITIATIVE = 0,
            IRON,
            NUM,
        }

        public enum ORDER_DECIDE_PARAM
        {
            ORDER_DECIDE_TYPE = 0,
        }

        public enum FLAG
        {
            HAND_1 = 0,
            HAND_2,
            HAND_3,
        }

        public enum STATE
        {
            NONE = 0,
            MOVE_START,
            START,
            ORDER_DECIDE,
            DECK,
            DRAW,
            SELECT,
            SELECT_WAITING,
            DETAIL,
            REDRAW_WAITING,
            REDRAW_MOVE,
            REDRAW,
            LIFE_DRAW,
            LIFE_ANIM,
            MOVE_WAIT,
            ORDER_WAIT,
            ORDER_ANIM_WAIT,
            HERO_WAIT,
            DECK_WAIT,
            DRAW_WAIT,
            TUTORIAL_SET,
            TUTORIAL_SET_WAIT,
            END,
        }

        private const float LIFE_MOVE_TIME = 0.2f;

        /// <summary>
        /// Current step. NONE, ORDER_WAIT and LIFE_ANIM have no case in Update, so while m_State
        /// holds one of them nothing runs until a tween callback (BattleWaitComplete, the
        /// ORDER_DECIDE fade completion or LifeParamComplete) assigns a new state.
        /// </summary>
        private PhasePrepare.STATE m_State;

        /// <summary>
        /// Target for the wait states (HERO_WAIT, DECK_WAIT, DRAW_WAIT, MOVE_WAIT,
        /// TUTORIAL_SET_WAIT, REDRAW_WAITING) and for BattleWaitComplete. Each of them copies it
        /// into m_State once its condition holds, so it must be set before or together with
        /// entering the wait.
        /// </summary>
        private PhasePrepare.STATE m_NextState;

        private Player m_PlayPlayer;

        private Card m_PlayHeroCard;

        /// <summary>
        /// Deck card at index 0, as recorded by SetDeckIndex. DECK_WAIT polls its MOVE state,
        /// together with m_EnemyDeckTop, to tell when the shuffle animation has settled.
        /// </summary>
        private CardInfo m_PlayDeckTop;

        private Player m_EnemyPlayer;

        private CardInfo m_EnemyDeckTop;

        private Card m_EnemyHeroCard;

        private MenuSprite m_OrderStartAnim;

        /// <summary>
        /// Sprite that shows the first-player animation. It is created in MOVE_START, polled in
        /// ORDER_DECIDE and destroyed in End.
        /// </summary>
        private MenuSprite m_OrderAnim;

        /// <summary>
        /// Opening hand size, copied from Defines in Init. Redraw also tops the hand back up to
        /// this count after a mulligan.
        /// </summary>
        private int m_FirstDrawNum;

        /// <summary>
        /// Number of life cards each player draws in LIFE_DRAW. It also sets the length of the
        /// deck-counter and life-counter tweens (0.2 and 0.14 seconds per card).
        /// </summary>
        private int m_StartLifeNum;

        private Defines.ORDER_DECIDE m_RandomSelectOrderDecide;

        private Defines.ORDER_DECIDE m_SelectOrderDecide;

        private Defines.ORDER_DECIDE m_EnemyOrderDecide;

        /// <summary>
        /// Exposes the current step as an int so shared phase code can query it without knowing
        /// this enum.
        /// </summary>
        public override int GetPhaseState()
        {
            return (int)this.m_State;
        }

        /// <summary>
        /// Returns false only in the two states that wait for a mulligan decision to arrive through
        /// PlayLog. Every other step counts as the player's turn.
        /// </summary>
        public override bool IsPlayerTurn()
        {
            return this.m_State != PhasePrepare.STATE.REDRAW_WAITING && this.m_State != PhasePrepare.STATE.SELECT_WAITING;
        }

        /// <summary>
        /// Reads the draw and life counts and resolves both players from the shared StateInfo IDs
        /// before calling base.Init. It then starts the machine at MOVE_START and always returns
        /// true.
        /// </summary>
        public override bool Init(bool is_play_player)
        {
            this.m_FirstDrawNum = Defines.FIRST_DRWA_NUM;
            this.m_StartLifeNum = Defines.START_PLAYER_LIFE;
            this.m_PlayPlayer = Field.Instance.GetPlayer(this.m_StateInfo.PlayPlayerID);
            this.m_EnemyPlayer = Field.Instance.GetPlayer(this.m_StateInfo.EnemyPlayerID);
            base.Init(is_play_player);
            this.m_FieldUI.SetTelopWindowEnable(false);
            this.m_State = PhasePrepare.STATE.MOVE_START;
            return true;
        }

        public override bool Update(bool next = false)
        {
            bool result = false;
            // Each case either does one-shot work and moves on, or polls a condition. Only END
            // sets result, so the caller keeps calling until the setup is complete.
            switch (this.m_State)
            {
                case PhasePrepare.STATE.MOVE_START:
                    {
                        // CONTROL is raised on both hero cards while this phase drives their
                        // tweens directly. START's tween callbacks lower it again.
                        this.m_PlayPlayer.HeroCard.SetState(CardInfo.STATE.CONTROL, true);
                        this.m_EnemyPlayer.HeroCard.SetState(CardInfo.STATE.CONTROL, true);
                        this.m_PlayHeroCard = this.m_PlayPlayer.HeroCard.Card;
                        this.m_EnemyHeroCard = this.m_EnemyPlayer.HeroCard.Card;
                        this.m_PlayHeroCard.m_CardStatus.SetRenderEnable(false);
                        this.m_EnemyHeroCard.m_CardStatus.SetRenderEnable(false);
                        // Only the play hero's move tween carries a callback. BattleStartComplete
                        // → BattleRotateComplete → BattleWaitComplete chain from it and finally
                        // advance m_State from NONE to START, so the enemy card's timing is never
                        // checked.
                        this.m_PlayHeroCard.SetMoveTween(new Vector3(-100f, 10f, -490f), 0.5f, 0.2f, true, new System.Action(this.BattleStartComplete));
                        this.m_PlayHeroCard.SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f, 0.2f, false, null);
                        this.m_EnemyHeroCard.SetMoveTween(new Vector3(100f, 10f, -490f), 0.5f, 0.2f, false, null);
                        this.m_EnemyHeroCard.SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f, 0.2f, false, null);
                        DSM.Play("SE", "15_cardmove");
                        this.SetTelopText(string.Empty);
                        this.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                        this.m_FieldUI.SetLifeNumber(1f, Defines.PLAYER.PLAY, false);
                        this.m_FieldUI.SetLifeNumber(1f, Defines.PLAYER.ENEMY_1, false);
                        // Each life display is set to 1 and then to 0, leaving both counters at 0
                        // until the life cards are dealt.
                        this.m_FieldUI.SetLifeNumber(0f, Defines.PLAYER.PLAY, false);
                        this.m_FieldUI.SetLifeNumber(0f, Defines.PLAYER.ENEMY_1, false);
                        this.SetDeckPos(this.m_PlayPlayer);
                        this.SetDeckPos(this.m_EnemyPlayer);
                        // The order sprite is created now but stopped. START later picks its
                        // animation and makes it visible, and ORDER_DECIDE waits for that
                        // animation to end.
                        this.m_OrderAnim = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                        this.m_OrderAnim.transform.parent = this.m_FieldUI.m_UIBoundsPanelRectTrans;
                        this.m_OrderAnim.name = "OrderAnim";
                        this.m_OrderAnim.transform.localScale = new Vector3(1f, 1f, 1f);
                        this.m_OrderAnim.Stop(0);
                        // NONE has no case, so Update idles here; the hero flip chain sets m_State
                        // to m_NextState when it finishes.
                        this.m_State = PhasePrepare.STATE.NONE;
                        this.m_NextState = PhasePrepare.STATE.START;
                        break;
                    }
                case PhasePrepare.STATE.START:
                    {
                        float heroMoveTime = 0.8f;
                        // Sends the hero cards from the centre to their board positions over 0.8
                        // seconds. Position, rotation and scale come from each card's own layout
                        // for its CardInfo.
                        this.m_PlayHeroCard.SetMoveTweenLocal(this.m_PlayHeroCard.GetPositionPos(this.m_PlayHeroCard.Info), heroMoveTime, 0f, true, delegate
                        {
                            // On arrival, direct control is released and MOVE is raised. HERO_WAIT
                            // then polls MOVE on both hero cards before continuing.
                            this.m_PlayPlayer.HeroCard.SetState(CardInfo.STATE.CONTROL, false);
                            this.m_PlayPlayer.HeroCard.SetState(CardInfo.STATE.MOVE, true);
                        });
                        this.m_PlayHeroCard.SetRotateTween(this.m_PlayHeroCard.GetPositionRotate(this.m_PlayHeroCard.Info), heroMoveTime, 0f, false, null);
                        this.m_PlayHeroCard.SetScaleTween(this.m_PlayHeroCard.GetPositionScale(this.m_PlayHeroCard.Info), heroMoveTime, 0f, null);
                        this.m_EnemyHeroCard.SetMoveTweenLocal(this.m_EnemyHeroCard.GetPositionPos(this.m_EnemyHeroCard.Info), heroMoveTime, 0f, true, delegate
                        {
                            this.m_EnemyHeroCard.Info.SetState(CardInfo.STATE.CONTROL, false);
                            this.m_EnemyHeroCard.Info.SetState(CardInfo.STATE.MOVE, true);
                        });
                        this.m_EnemyHeroCard.SetRotateTween(this.m_EnemyHeroCard.GetPositionRotate(this.m_EnemyHeroCard.Info), heroMoveTime, 0f, false, null);
                        this.m_EnemyHeroCard.SetScaleTween(this.m_EnemyHeroCard.GetPositionScale(this.m_EnemyHeroCard.Info), heroMoveTime, 0f, null);
                        EffectManager.Instance.Play(EffectManager.EFFECT.AURA_LEADER, this.m_PlayHeroCard.gameObject, this.m_PlayHeroCard.GetCardEffectRot(), 0.3f);
                        EffectManager.Instance.Play(EffectManager.EFFECT.AURA_LEADER, this.m_EnemyHeroCard.gameObject, this.m_EnemyHeroCard.GetCardEffectRot(), 0.3f);
                        DSM.PlayDelayed("SE", "34_orastart1", 0.3f, false);
                        // Scripted tutorials (not free battle) take the turn order from the
                        // thinking routine and skip the order animation, going straight to DECK.
                        // Every other battle rolls for the order.
                        if (Setting.Instance.m_IsTutorial && !Setting.Instance.m_IsTutorialFreeBattle)
                        {
                            // OrderArray always holds two IDs, the first player first.
                            // m_CurrentPlayer is the first player and m_TargetPlayer the second,
                            // and the rest of the phase reads them.
                            this.m_StateInfo.OrderArray = new int[2];
                            if (Field.Instance.m_ThinkingRoutineManager.IsPlayerFirst(this.m_PlayPlayer))
                            {
                                this.m_StateInfo.OrderArray[0] = this.m_StateInfo.PlayPlayerID;
                                this.m_StateInfo.OrderArray[1] = this.m_StateInfo.EnemyPlayerID;
                                this.m_CurrentPlayer = this.m_PlayPlayer;
                                this.m_TargetPlayer = this.m_EnemyPlayer;
                            }
                            else
                            {
                                this.m_StateInfo.OrderArray[0] = this.m_StateInfo.EnemyPlayerID;
                                this.m_StateInfo.OrderArray[1] = this.m_StateInfo.PlayPlayerID;
                                this.m_CurrentPlayer = this.m_EnemyPlayer;
                                this.m_TargetPlayer = this.m_PlayPlayer;
                            }
                            this.m_FieldUI.ChangePlayer(false);
                            this.m_NextState = PhasePrepare.STATE.DECK;
                        }
                        else
                        {
                            this.m_StateInfo.OrderArray = new int[2];
                            // Range(0, 100) yields 0 to 99, so values 0 to 49 (50 of 100) let the
                            // local player go first. Example: a roll of 49 plays the PLAY_FIRST
                            // animation, and a roll of 50 plays DRAW_FIRST and hands the first
                            // turn to the enemy.
                            int orderRoll = UnityEngine.Random.Range(0, 100);
                            if (orderRoll < 50)
                            {
                                this.m_OrderAnim.ChangeAnime(SingletonMonoBehaviour<BattleResource>.Instance.GetAnim(ANIM_NAME.PLAY_FIRST), false);
                                this.m_StateInfo.OrderArray[0] = this.m_StateInfo.PlayPlayerID;
                                this.m_StateInfo.OrderArray[1] = this.m_StateInfo.EnemyPlayerID;
                                this.m_CurrentPlayer = this.m_PlayPlayer;
                                this.m_TargetPlayer = this.m_EnemyPlayer;
                            }
                            else
                            {
                                this.m_OrderAnim.ChangeAnime(SingletonMonoBehaviour<BattleResource>.Instance.GetAnim(ANIM_NAME.DRAW_FIRST), false);
                                this.m_StateInfo.OrderArray[0] = this.m_StateInfo.EnemyPlayerID;
                                this.m_StateInfo.OrderArray[1] = this.m_StateInfo.PlayPlayerID;
                                this.m_CurrentPlayer = this.m_EnemyPlayer;
                                this.m_TargetPlayer = this.m_PlayPlayer;
                            }
                            this.m_OrderAnim.SetRenderEnable(true, false);
                            this.m_OrderAnim.SetLayer(LayerMask.NameToLayer("Top"));
                            this.m_OrderAnim.SetSortingLayer("GUI");
                            this.m_FieldUI.ChangePlayer(false);
                            this.m_NextState = PhasePrepare.STATE.ORDER_DECIDE;
                        }
                        // Both branches go through HERO_WAIT, so the order step or the deck step
                        // only begins once both hero cards have stopped moving.
                        this.m_State = PhasePrepare.STATE.HERO_WAIT;
                        break;
                    }
                case PhasePrepare.STATE.ORDER_DECIDE:
                    {
                        // Polled each frame until the order animation has finished. The sprite is
                        // then hidden and the dim overlay fades from FADE_ALPHA to 0 over 0.2
                        // seconds.
                        if (!this.m_OrderAnim.IsAnimPlaying())
                        {
                            this.m_OrderAnim.gameObject.SetActive(false);
                            LeanTween.value(this.m_Root, Defines.FADE_ALPHA, 0f, 0.2f).setOnUpdate(new System.Action<float>(this.m_FieldUI.SetFadeAlpha)).setOnComplete(delegate
                            {
                                // The fade's completion callback, not Update, moves on to DECK.
                                // ORDER_WAIT has no case, so nothing runs during the fade.
                                this.m_State = PhasePrepare.STATE.DECK;
                                this.m_FieldUI.SetFadeActive(false);
                            });
                            this.m_State = PhasePrepare.STATE.ORDER_WAIT;
                        }
                        break;
                    }
                case PhasePrepare.STATE.DECK:
                    {
                        // While a tutorial dialog is pending, this step and the later gated steps
                        // (DRAW, SELECT, END) return early and retry on the next frame.
                        if (this.IsTutorialDialog(-1))
                        {
                            break;
                        }
                        // Both chess clocks get the prepare time limit here, but counting only
                        // starts in DRAW_WAIT, once the opening hand has finished arriving.
                        SingletonMonoBehaviour<ChessClock>.Instance.SetTime(this.m_CurrentPlayerType, Defines.PREPARE_ALLOTTED_TIME);
                        SingletonMonoBehaviour<ChessClock>.Instance.SetTime(this.m_TargetPlayerType, Defines.PREPARE_ALLOTTED_TIME);
                        DSM.Play("SE", "17_cardshuffle2");
                        this.m_CurrentPlayer.Deck.Shuffle();
                        this.m_TargetPlayer.Deck.Shuffle();
                        // SetDeckIndex records each deck's top card, which DECK_WAIT watches to
                        // know when the shuffle animation is over.
                        this.SetDeckIndex(this.m_PlayPlayer, ref this.m_PlayDeckTop);
                        this.SetDeckIndex(this.m_EnemyPlayer, ref this.m_EnemyDeckTop);
                        if (Setting.Instance.m_IsTutorial && !Setting.Instance.m_IsTutorialFreeBattle)
                        {
                            this.m_State = PhasePrepare.STATE.DECK_WAIT;
                            this.m_NextState = PhasePrepare.STATE.TUTORIAL_SET;
                        }
                        else
                        {
                            this.m_State = PhasePrepare.STATE.DECK_WAIT;
                            this.m_NextState = PhasePrepare.STATE.DRAW;
                        }
                        break;
                    }
                case PhasePrepare.STATE.TUTORIAL_SET:
                    {
                        // Deck counts are captured before the thinking routine's SetUpPrepare lays
                        // out the scripted board. They serve as the start values for the deck
                        // counter tweens below.
                        int playRestNum = this.m_PlayPlayer.Deck.GetRestNum(false);
                        int enemyRestNum = this.m_EnemyPlayer.Deck.GetRestNum(false);
                        Field.Instance.m_ThinkingRoutineManager.SetUpPrepare(this.m_PlayPlayer);
                        Field.Instance.m_ThinkingRoutineManager.SetUpPrepare(this.m_EnemyPlayer);
                        int playRestNumAfterSetUp = this.m_PlayPlayer.Deck.GetRestNum(false);
                        // Animates the displayed deck count from the pre-setup count to
                        // GetRestNum(true), taking 0.2 seconds per life card. Example: 5 life
                        // cards give a 1-second tween. The player type passed as the update
                        // parameter tells DeckParamUpdate which counter to change.
                        LTDescr playDeckTween = LeanTween.value(this.m_Root, playRestNum, this.m_PlayPlayer.Deck.GetRestNum(true), 0.2f * this.m_PlayPlayer.LifeCard.Count);
                        playDeckTween.setOnUpdate(new System.Action<float, object>(Field.Instance.DeckParamUpdate), null);
                        playDeckTween.setOnUpdateParam(this.m_PlayPlayer.HeroCard.PlayerType);
                        LTDescr enemyDeckTween = LeanTween.value(this.m_Root, enemyRestNum, this.m_EnemyPlayer.Deck.GetRestNum(true), 0.2f * this.m_EnemyPlayer.LifeCard.Count);
                        enemyDeckTween.setOnUpdate(new System.Action<float, object>(Field.Instance.DeckParamUpdate), null);
                        enemyDeckTween.setOnUpdateParam(this.m_EnemyPlayer.HeroCard.PlayerType);
                        // Counts each life display up from 0 to that player's life card count at
                        // 0.14 seconds per card. For example, 5 cards take 0.7 seconds.
                        LeanTween.value(this.m_Root, 0f, this.m_PlayPlayer.LifeCard.Count, this.m_PlayPlayer.LifeCard.Count * 0.14f).setOnUpdate(delegate (float param)
                            {
                                this.m_FieldUI.SetLifeNumber(param, Defines.PLAYER.PLAY, false);
                            });
                        LeanTween.value(this.m_Root, 0f, this.m_EnemyPlayer.LifeCard.Count, this.m_EnemyPlayer.LifeCard.Count * 0.14f).setOnUpdate(delegate (float param)
                            {
                                this.m_FieldUI.SetLifeNumber(param, Defines.PLAYER.ENEMY_1, false);
                            });
                        this.m_FieldUI.SetEnergyNumber(this.m_PlayPlayer.EnergyCard, this.m_PlayPlayer.HeroCard.PlayerType);
                        this.m_FieldUI.SetEnergyNumber(this.m_EnemyPlayer.EnergyCard, this.m_EnemyPlayer.HeroCard.PlayerType);
                        // Most scripted stages wait for every energy, life and character card to
                        // stop moving and then end the phase. Beginner3 instead continues into the
                        // normal DRAW and mulligan flow.
                        if (Setting.Instance.m_TutorialStage != TutorialApplication.TutorialStage.Beginner3)
                        {
                            this.m_State = PhasePrepare.STATE.TUTORIAL_SET_WAIT;
                            this.m_NextState = PhasePrepare.STATE.END;
                        }
                        else
                        {
                            this.m_State = PhasePrepare.STATE.DRAW;
                        }
                        break;
                    }
                case PhasePrepare.STATE.TUTORIAL_SET_WAIT:
                    {
                        // Advances only when no energy, life or character card of either player is
                        // still moving.
                        if (!this.IsCardMove(this.m_PlayPlayer.EnergyCard) && !this.IsCardMove(this.m_PlayPlayer.LifeCard) && !this.IsCardMove(this.m_PlayPlayer.CharacterCard) && !this.IsCardMove(this.m_EnemyPlayer.EnergyCard) && !this.IsCardMove(this.m_EnemyPlayer.LifeCard) && !this.IsCardMove(this.m_EnemyPlayer.CharacterCard))
                        {
                            this.m_State = this.m_NextState;
                        }
                        break;
                    }
                case PhasePrepare.STATE.DRAW:
                    {
                        if (this.IsTutorialDialog(-1))
                        {
                            break;
                        }
                        // IsUpdateParam is set on the hero cards here, and on each drawn hand card
                        // in the loop below.
                        this.m_PlayPlayer.HeroCard.IsUpdateParam = true;
                        this.m_EnemyPlayer.HeroCard.IsUpdateParam = true;
                        // Dims the board by fading the overlay from 0 to FADE_ALPHA over 0.4
                        // seconds, so the opening hand stands out. REDRAW_MOVE fades it back out.
                        this.m_FieldUI.SetFadeActive(true);
                        this.m_FieldUI.SetFadeAlpha(0f);
                        LeanTween.value(this.m_Root, 0f, Defines.FADE_ALPHA, 0.4f).setOnUpdate(new System.Action<float>(this.m_FieldUI.SetFadeAlpha));
                        int playRestNum = this.m_PlayPlayer.Deck.GetRestNum(false);
                        this.m_PlayPlayer.Deck.Draw(this.m_PlayPlayer.HandCard, this.m_FirstDrawNum);
                        // Every drawn card gets its index and the hand size. Only the first six
                        // slots are laid out in the mulligan row, and that code indexes
                        // m_SelectFrame directly, so at least six select frames must exist when
                        // six or more cards are drawn.
                        for (int i = 0; i < this.m_PlayPlayer.HandCard.Count; i++)
                        {
                            this.m_PlayPlayer.HandCard[i].PosIndex = i;
                            this.m_PlayPlayer.HandCard[i].PosNum = this.m_PlayPlayer.HandCard.Count;
                            this.m_PlayPlayer.HandCard[i].IsUpdateParam = true;
                            this.m_PlayPlayer.HandCard[i].SetState(CardInfo.STATE.CONTROL, true);
                            this.m_PlayPlayer.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                            if (i < 6)
                            {
                                // Mulligan row layout: x = -280 + i * 110, so slot 0 sits at -280
                                // and slot 5 at 270. Each card starts 0.2 seconds after the
                                // previous one and moves for 1 second, and its sound effect uses
                                // the same delay.
                                this.m_PlayPlayer.HandCard[i].Card.SetMoveTween(new Vector3(-280 + i * 110, -10f, -300f), 1f, i * 0.2f, false, null);
                                this.m_PlayPlayer.HandCard[i].Card.SetRotateTween(new Vector3(0f, 0f, 0f), 1f, i * 0.2f, false, null);
                                this.m_PlayPlayer.HandCard[i].Card.SetScaleTween(new Vector3(0.8f, 0.8f, 1f), 1f, i * 0.2f, null);
                                Field.Instance.m_SelectFrame[i].gameObject.SetActive(false);
                                Field.Instance.m_SelectFrame[i].transform.localPosition = new Vector3(0f, 0f, 0f);
                                // The select frame for slot i is parented to that card so it
                                // follows the card's tween. It stays hidden until the card is
                                // tapped in SELECT.
                                Field.Instance.m_SelectFrame[i].transform.SetParent(this.m_PlayPlayer.HandCard[i].Card.transform, false);
                                DSM.PlayDelayed("SE", "15_cardmove", i * 0.2f, false);
                            }
                        }
                        this.m_FieldUI.SetConfirmWindowActive(true, null);
                        this.m_FieldUI.SetLeaderCheckButtonActive(true);
                        this.m_FieldUI.SetLeaderCheckButtonEnable(false);
                        // The leader check button opens the card detail view for the enemy hero's
                        // SysID and switches the shared common state to DETAIL_VIEW. DRAW_WAIT
                        // enables the button once the hand has finished arriving.
                        this.m_FieldUI.SetLeaderCheckButtonCallBack(delegate (GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data)
                            {
                                Field.Instance.m_CanvasCardDetail.SetCardID(this.m_EnemyPlayer.HeroCard.SysID.ToString());
                                Field.Instance.m_CanvasCardDetail.Open();
                                PhaseBase.m_CommonState = PhaseBase.COMMON_STATE.DETAIL_VIEW;
                            });
                        string confirmFormat = StringTable.Instance.GetText("Phase_Charge_00");
                        // The confirm message is a table template whose "<Replace>" token is
                        // swapped for one of two texts, chosen by whether the local player goes
                        // first.
                        string orderText = StringTable.Instance.GetText((!this.m_StateInfo.IsPlayFirst()) ? "Phase_Replace_draw" : "Phase_Replace_first");
                        string confirmText = confirmFormat.Replace("<Replace>", orderText);
                        this.m_FieldUI.SetConfirmWindowPos(200f);
                        this.m_FieldUI.SetConfirmText(confirmText);
                        int enemyRestNum = this.m_EnemyPlayer.Deck.GetRestNum(false);
                        // The enemy's opening hand is not laid out in the mulligan row. Its cards
                        // only get index, count and MOVE, and so follow their regular hand
                        // placement.
                        this.m_EnemyPlayer.Deck.Draw(this.m_EnemyPlayer.HandCard, this.m_FirstDrawNum);
                        for (int j = 0; j < this.m_EnemyPlayer.HandCard.Count; j++)
                        {
                            this.m_EnemyPlayer.HandCard[j].PosIndex = j;
                            this.m_EnemyPlayer.HandCard[j].PosNum = this.m_EnemyPlayer.HandCard.Count;
                            this.m_EnemyPlayer.HandCard[j].SetState(CardInfo.STATE.MOVE, true);
                        }
                        this.m_State = PhasePrepare.STATE.DRAW_WAIT;
                        // A local player driven by AI skips touch input and goes to
                        // SELECT_WAITING, where its mulligan choice is read from PlayLog instead.
                        this.m_NextState = ((!this.m_PlayPlayer.IsAI()) ? PhasePrepare.STATE.SELECT : PhasePrepare.STATE.SELECT_WAITING);
                        break;
                    }
                case PhasePrepare.STATE.SELECT:
                    {
                        if (this.IsTutorialDialog(-1))
                        {
                            break;
                        }
                        // Touch input is only read in this state. A drag that CardDetailCheck
                        // accepts switches to DETAIL, whose case sends the machine back to SELECT
                        // on the next frame.
                        TouchScreen.TouchInfo touchInfo = TouchScreen.Instance.GetTouchInfo(0);
                        switch (touchInfo.state)
                        {
                            case TouchScreen.TouchState.Began:
                                this.CardDetailInit(touchInfo);
                                break;
                            case TouchScreen.TouchState.Moved:
                                if (this.CardDetailCheck(touchInfo, this.m_PlayPlayer))
                                {
                                    this.m_State = PhasePrepare.STATE.DETAIL;
                                }
                                break;
                            case TouchScreen.TouchState.Ended:
                                {
                                    Card touchCard = this.GetTouchCard(touchInfo.pos);
                                    if (touchCard != null)
                                    {
                                        CardInfo cardInfo = touchCard.GetCardInfo(false);
                                        // A tap toggles the mulligan selection only on the local
                                        // player's own hand cards that do not carry TU_NON_SELECT.
                                        if (cardInfo.PlayerID == this.m_PlayPlayer.Info.ID && cardInfo.Position == CardInfo.POSITION.HAND && !cardInfo.IsState(CardInfo.STATE.TU_NON_SELECT))
                                        {
                                            DSM.Play("SE", "13_decide");
                                            cardInfo.SetState(CardInfo.STATE.SELECT, !cardInfo.IsState(CardInfo.STATE.SELECT));
                                            // The frame toggled is the one whose index matches the
                                            // card's hand slot, because DRAW attached frame i to
                                            // hand card i.
                                            for (int k = 0; k < this.m_PlayPlayer.HandCard.Count; k++)
                                            {
                                                if (this.m_PlayPlayer.HandCard[k].UID == cardInfo.UID)
                                                {
                                                    Field.Instance.m_SelectFrame[k].gameObject.SetActive(!Field.Instance.m_SelectFrame[k].gameObject.activeSelf);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }
                        }
                        bool isTimeOut = SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut(this.m_PlayHeroCard.Info.PlayerType);
                        // The next flag passed to Update confirms the selection. A timeout
                        // confirms as well, but first clears every selection, so on timeout no
                        // card is returned to the deck.
                        if (next || isTimeOut)
                        {
                            this.SetActiveChoice(false);
                            if (isTimeOut)
                            {
                                for (int l = 0; l < this.m_PlayPlayer.HandCard.Count; l++)
                                {
                                    this.m_PlayPlayer.HandCard[l].SetState(CardInfo.STATE.SELECT, false);
                                }
                                for (int m = 0; m < Field.Instance.m_SelectFrame.Length; m++)
                                {
                                    // Frames are moved back under the phase root before being
                                    // hidden, so they no longer follow hand cards that are about
                                    // to move.
                                    Field.Instance.m_SelectFrame[m].transform.SetParent(this.m_Root.transform, false);
                                    Field.Instance.m_SelectFrame[m].gameObject.SetActive(false);
                                }
                            }
                            this.m_FieldUI.SetLeaderCheckButtonActive(false);
                            this.m_FieldUI.SetLeaderCheckButtonEnable(false);
                            // The confirm window is hidden, and its hide callback swaps in another
                            // table text and shows the window again while the enemy decides.
                            this.m_FieldUI.SetConfirmWindowActive(false, delegate
                            {
                                this.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Phase_enemy_00"));
                                this.m_FieldUI.SetConfirmWindowActive(true, null);
                            });
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            // The local choice is logged as a MULLIGAN entry with one flag per
                            // hand slot. REDRAW_WAITING then reads the next log entry as the
                            // enemy's choice.
                            PlayLogInfo info = this.CreateMulliganLog(this.m_PlayPlayer);
                            PlayLog.Instance.AddLog(info);
                            this.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                            this.m_State = PhasePrepare.STATE.REDRAW_WAITING;
                            this.m_NextState = PhasePrepare.STATE.REDRAW_MOVE;
                        }
                        break;
                    }
                case PhasePrepare.STATE.DETAIL:
                    this.m_State = PhasePrepare.STATE.SELECT;
                    break;
                case PhasePrepare.STATE.SELECT_WAITING:
                    {
                        // Outside PvP, the thinking routine decides the mulligan and pushes it to
                        // PlayLog. In PvP nothing is produced here, so this state keeps polling
                        // until GetLog returns an entry.
                        if (!Setting.Instance.m_IsPvp)
                        {
                            PlayLogInfo playLog = Field.Instance.m_ThinkingRoutineManager.ThinkingPrepare(this.m_PlayPlayer);
                            if (playLog != null)
                            {
                                PlayLog.Instance.AddLog(playLog);
                            }
                        }
                        PlayLogInfo log = PlayLog.Instance.GetLog();
                        if (log != null)
                        {
                            // Flag n of the log selects hand card n. This mirrors
                            // CreateMulliganLog, so the hand order must match the order used when
                            // the log was written.
                            if (log.LogType == PlayLogInfo.TYPE.MULLIGAN)
                            {
                                for (int n = 0; n < this.m_PlayPlayer.HandCard.Count; n++)
                                {
                                    this.m_PlayPlayer.HandCard[n].SetState(CardInfo.STATE.SELECT, log.IsFlag(n), false);
                                }
                            }
                            this.SetActiveChoice(false);
                            this.m_FieldUI.SetLeaderCheckButtonActive(false);
                            this.m_FieldUI.SetLeaderCheckButtonEnable(false);
                            this.m_FieldUI.SetConfirmWindowActive(false, delegate
                            {
                                this.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Phase_enemy_00"));
                                this.m_FieldUI.SetConfirmWindowActive(true, null);
                            });
                            this.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            this.m_State = PhasePrepare.STATE.REDRAW_WAITING;
                            this.m_NextState = PhasePrepare.STATE.REDRAW_MOVE;
                        }
                        break;
                    }
                case PhasePrepare.STATE.REDRAW_WAITING:
                    {
                        // Same pattern as SELECT_WAITING but for the enemy. The log's flags mark
                        // which enemy hand cards go back to the deck.
                        if (!Setting.Instance.m_IsPvp)
                        {
                            PlayLogInfo enemyLog = Field.Instance.m_ThinkingRoutineManager.ThinkingPrepare(this.m_EnemyPlayer);
                            if (enemyLog != null)
                            {
                                PlayLog.Instance.AddLog(enemyLog);
                            }
                        }
                        PlayLogInfo log = PlayLog.Instance.GetLog();
                        if (log != null)
                        {
                            if (log.LogType == PlayLogInfo.TYPE.MULLIGAN)
                            {
                                for (int i = 0; i < this.m_EnemyPlayer.HandCard.Count; i++)
                                {
                                    this.m_EnemyPlayer.HandCard[i].SetState(CardInfo.STATE.SELECT, log.IsFlag(i), false);
                                }
                            }
                            // Hides the waiting message. m_NextState was set to REDRAW_MOVE by
                            // whichever step confirmed the local mulligan.
                            this.m_FieldUI.SetConfirmWindowActive(false, null);
                            this.m_State = this.m_NextState;
                        }
                        break;
                    }
                case PhasePrepare.STATE.REDRAW_MOVE:
                    {
                        this.m_FieldUI.SetConfirmWindowActive(false, null);
                        this.m_FieldUI.SetLeaderCheckButtonActive(false);
                        this.m_FieldUI.SetLeaderCheckButtonEnable(false);
                        // Frames are detached from the cards again here because the AI path
                        // through SELECT_WAITING never reparented them.
                        for (int j = 0; j < Field.Instance.m_SelectFrame.Length; j++)
                        {
                            Field.Instance.m_SelectFrame[j].transform.SetParent(this.m_Root.transform, false);
                            Field.Instance.m_SelectFrame[j].gameObject.SetActive(false);
                        }
                        LeanTween.value(this.m_Root, Defines.FADE_ALPHA, 0f, 0.2f).setOnUpdate(new System.Action<float>(this.m_FieldUI.SetFadeAlpha)).setOnComplete(delegate
                        {
                            this.m_FieldUI.SetFadeActive(false);
                        });
                        // Selected cards of both players are sent back toward the deck and the
                        // kept cards are re-indexed. MOVE_WAIT holds until both hands have stopped
                        // moving before REDRAW fills the gaps.
                        this.RedrawMove(this.m_PlayPlayer);
                        this.RedrawMove(this.m_EnemyPlayer);
                        DSM.Play("SE", "15_cardmove");
                        this.m_State = PhasePrepare.STATE.MOVE_WAIT;
                        this.m_NextState = PhasePrepare.STATE.REDRAW;
                        break;
                    }
                case PhasePrepare.STATE.REDRAW:
                    {
                        // Replacements are drawn for the first player and then for the second,
                        // each after reshuffling a deck that now includes its returned cards.
                        this.Redraw(this.m_CurrentPlayer);
                        this.Redraw(this.m_TargetPlayer);
                        DSM.Play("SE", "15_cardmove");
                        this.m_State = PhasePrepare.STATE.MOVE_WAIT;
                        this.m_NextState = PhasePrepare.STATE.LIFE_DRAW;
                        break;
                    }
                case PhasePrepare.STATE.LIFE_DRAW:
                    {
                        // Each life card takes a staggered 0.1-second delay. The layer rises to
                        // BattleTop when a 0.1-second value tween, used as a timer, ends. The card
                        // then moves to the life position over 0.3 seconds, shrinks to zero from
                        // 0.2 seconds after its delay, and is finally hidden and released to the
                        // Default layer.
                        Vector3 playLifePos = this.m_FieldUI.GetLifePos(this.m_PlayPlayer.HeroCard.PlayerType);
                        int playRestNum = this.m_PlayPlayer.Deck.GetRestNum(false);
                        this.m_PlayPlayer.Deck.Draw(this.m_PlayPlayer.LifeCard, this.m_StartLifeNum);
                        for (int k = 0; k < this.m_PlayPlayer.LifeCard.Count; k++)
                        {
                            this.m_PlayPlayer.LifeCard[k].Position = CardInfo.POSITION.LIFE;
                            this.m_PlayPlayer.LifeCard[k].PosIndex = k;
                            this.m_PlayPlayer.LifeCard[k].PosNum = this.m_PlayPlayer.LifeCard.Count;
                            float delay = k * 0.1f;
                            this.m_PlayPlayer.LifeCard[k].SetState(CardInfo.STATE.CONTROL, true);
                            // Passing k through setOnCompleteParam instead of capturing it
                            // matters: a C# for-loop variable is shared by every iteration, so a
                            // captured k would read its final value. Example with k = 2: delay
                            // 0.2, layer switch at 0.3, move from 0.2 to 0.5, shrink from 0.4 to
                            // 0.6 seconds.
                            LeanTween.value(this.m_PlayPlayer.LifeCard[k].Card.gameObject, 0f, 1f, 0.1f).setDelay(delay).setOnCompleteParam(k).setOnComplete(delegate (object index)
                                {
                                    this.m_PlayPlayer.LifeCard[(int)index].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                });
                            LeanTween.move(this.m_PlayPlayer.LifeCard[k].Card.gameObject, new Vector3(playLifePos.x, playLifePos.y, 0f), 0.3f).setDelay(delay).setEase(LeanTweenType.easeOutQuad);
                            LeanTween.scale(this.m_PlayPlayer.LifeCard[k].Card.gameObject, new Vector3(0f, 0f, 0f), 0.2f).setDelay(0.2f + delay).setEase(LeanTweenType.easeOutQuad).setOnCompleteParam(k).setOnComplete(delegate (object index)
                                {
                                    this.m_PlayPlayer.LifeCard[(int)index].SetState(CardInfo.STATE.HIDE, true);
                                    this.m_PlayPlayer.LifeCard[(int)index].SetState(CardInfo.STATE.CONTROL, false);
                                    this.m_PlayPlayer.LifeCard[(int)index].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                });
                        }
                        // After the life cards are removed, the remaining deck cards are
                        // re-indexed from 0 and given MOVE, so they close up to the new deck size.
                        List<CardInfo> playDeckCard = this.m_PlayPlayer.Deck.GetCard(CardInfo.POSITION.DECK);
                        for (int l = 0; l < playDeckCard.Count; l++)
                        {
                            playDeckCard[l].PosIndex = l;
                            playDeckCard[l].PosNum = playDeckCard.Count;
                            playDeckCard[l].SetState(CardInfo.STATE.MOVE, true);
                            playDeckCard[l].SetState(CardInfo.STATE.CONTROL, false);
                        }
                        // Deck counter animates from the pre-draw count to the new count over 0.2
                        // seconds per life card.
                        LTDescr deckTween = LeanTween.value(this.m_Root, playRestNum, this.m_PlayPlayer.Deck.GetRestNum(false), 0.2f * this.m_StartLifeNum);
                        deckTween.setOnUpdate(new System.Action<float, object>(Field.Instance.DeckParamUpdate), null);
                        deckTween.setOnUpdateParam(this.m_PlayPlayer.HeroCard.PlayerType);
                        Vector3 enemyLifePos = this.m_FieldUI.GetLifePos(this.m_EnemyPlayer.HeroCard.PlayerType);
                        int enemyRestNum = this.m_EnemyPlayer.Deck.GetRestNum(false);
                        this.m_EnemyPlayer.Deck.Draw(this.m_EnemyPlayer.LifeCard, this.m_StartLifeNum);
                        for (int m = 0; m < this.m_EnemyPlayer.LifeCard.Count; m++)
                        {
                            this.m_EnemyPlayer.LifeCard[m].Position = CardInfo.POSITION.LIFE;
                            this.m_EnemyPlayer.LifeCard[m].PosIndex = m;
                            this.m_EnemyPlayer.LifeCard[m].PosNum = this.m_EnemyPlayer.LifeCard.Count;
                            float delay = m * 0.1f;
                            this.m_EnemyPlayer.LifeCard[m].SetState(CardInfo.STATE.CONTROL, true);
                            LeanTween.value(this.m_EnemyPlayer.LifeCard[m].Card.gameObject, 0f, 1f, 0.1f).setDelay(delay).setOnCompleteParam(m).setOnComplete(delegate (object index)
                                {
                                    this.m_EnemyPlayer.LifeCard[(int)index].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                });
                            LeanTween.move(this.m_EnemyPlayer.LifeCard[m].Card.gameObject, new Vector3(enemyLifePos.x, enemyLifePos.y, 0f), 0.3f).setDelay(delay).setEase(LeanTweenType.easeOutQuad);
                            LeanTween.scale(this.m_EnemyPlayer.LifeCard[m].Card.gameObject, new Vector3(0f, 0f, 0f), 0.2f).setDelay(0.2f + delay).setEase(LeanTweenType.easeOutQuad).setOnCompleteParam(m).setOnComplete(delegate (object index)
                                {
                                    this.m_EnemyPlayer.LifeCard[(int)index].SetState(CardInfo.STATE.HIDE, true);
                                    this.m_EnemyPlayer.LifeCard[(int)index].SetState(CardInfo.STATE.CONTROL, false);
                                    this.m_EnemyPlayer.LifeCard[(int)index].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                });
                        }
                        List<CardInfo> enemyDeckCard = this.m_EnemyPlayer.Deck.GetCard(CardInfo.POSITION.DECK);
                        for (int n = 0; n < enemyDeckCard.Count; n++)
                        {
                            enemyDeckCard[n].PosIndex = n;
                            enemyDeckCard[n].PosNum = enemyDeckCard.Count;
                            enemyDeckCard[n].SetState(CardInfo.STATE.MOVE, true);
                            enemyDeckCard[n].SetState(CardInfo.STATE.CONTROL, false);
                        }
                        deckTween = LeanTween.value(this.m_Root, enemyRestNum, this.m_EnemyPlayer.Deck.GetRestNum(false), 0.2f * this.m_StartLifeNum);
                        deckTween.setOnUpdate(new System.Action<float, object>(Field.Instance.DeckParamUpdate), null);
                        deckTween.setOnUpdateParam(this.m_EnemyPlayer.HeroCard.PlayerType);
                        // One shared counter raises both life displays from 0 to m_StartLifeNum at
                        // 0.14 seconds per life. Its completion, LifeParamComplete, is what moves
                        // LIFE_ANIM, which has no case, on to END.
                        LeanTween.value(this.m_Root, 0f, this.m_StartLifeNum, this.m_StartLifeNum * 0.14f).setOnUpdate(new System.Action<float>(this.LifeUpParamUpdate)).setOnComplete(new System.Action(this.LifeParamComplete));
                        DSM.Play("SE", "17_cardshuffle2");
                        this.m_State = PhasePrepare.STATE.LIFE_ANIM;
                        break;
                    }
                case PhasePrepare.STATE.MOVE_WAIT:
                    {
                        // Generic wait used after REDRAW_MOVE and REDRAW. It only checks hand
                        // cards, so life or deck animations are not waited on here.
                        if (!this.IsCardMove(this.m_PlayPlayer.HandCard) && !this.IsCardMove(this.m_EnemyPlayer.HandCard))
                        {
                            this.m_State = this.m_NextState;
                        }
                        break;
                    }
                case PhasePrepare.STATE.HERO_WAIT:
                    {
                        if (!this.m_PlayPlayer.HeroCard.IsState(CardInfo.STATE.MOVE) && !this.m_EnemyPlayer.HeroCard.IsState(CardInfo.STATE.MOVE))
                        {
                            this.m_State = this.m_NextState;
                        }
                        break;
                    }
                case PhasePrepare.STATE.DECK_WAIT:
                    {
                        // Waits on each deck's index-0 card. SetDeckIndex gives that card the
                        // largest delay value of its deck.
                        if (!this.m_PlayDeckTop.IsState(CardInfo.STATE.MOVE) && !this.m_EnemyDeckTop.IsState(CardInfo.STATE.MOVE))
                        {
                            this.m_State = this.m_NextState;
                        }
                        break;
                    }
                case PhasePrepare.STATE.DRAW_WAIT:
                    {
                        // Each hand card whose tween has finished releases CONTROL right away. The
                        // step advances only once no hand card is still tweening.
                        bool isTweening = false;
                        for (int n = 0; n < this.m_PlayPlayer.HandCard.Count; n++)
                        {
                            if (LeanTween.isTweening(this.m_PlayPlayer.HandCard[n].Card.gameObject))
                            {
                                isTweening = true;
                            }
                            else
                            {
                                this.m_PlayPlayer.HandCard[n].SetState(CardInfo.STATE.CONTROL, false);
                            }
                        }
                        if (!isTweening)
                        {
                            this.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                            // In the Beginner3 tutorial the Decide button is set and then
                            // immediately disabled again.
                            if (Setting.Instance.m_IsTutorial && Setting.Instance.m_TutorialStage == TutorialApplication.TutorialStage.Beginner3)
                            {
                                this.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                            }
                            this.m_State = this.m_NextState;
                            // The local player's prepare clock starts counting only now, after the
                            // hand has fully arrived. SELECT checks it for timeout.
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(this.m_PlayHeroCard.Info.PlayerType);
                            this.m_FieldUI.SetLeaderCheckButtonEnable(true);
                        }
                        break;
                    }
                case PhasePrepare.STATE.END:
                    {
                        if (this.IsTutorialDialog(-1))
                        {
                            break;
                        }
                        // Stops all counting, resets the first player's clock and gives the second
                        // player the defense time. Returning true tells the caller the phase has
                        // finished.
                        SingletonMonoBehaviour<ChessClock>.Instance.SetAllCount(false);
                        SingletonMonoBehaviour<ChessClock>.Instance.ResetTime(this.m_CurrentPlayerType);
                        SingletonMonoBehaviour<ChessClock>.Instance.SetTime(this.m_TargetPlayerType, Defines.DEFENSE_ALLOTTED_TIME);
                        result = true;
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// The order sprite is detached before Destroy because Unity destroys objects only at the
        /// end of the frame, so it would otherwise stay under the UI panel until then. Scripted
        /// tutorials ask the thinking routine which phase follows; every other battle continues
        /// with PHASE.START.
        /// </summary>
        public override StateInfo.PHASE End()
        {
            if (this.m_OrderAnim != null)
            {
                this.m_OrderAnim.transform.parent = null;
                UnityEngine.Object.Destroy(this.m_OrderAnim.gameObject);
            }
            this.m_OrderAnim = null;
            if (Setting.Instance.m_IsTutorial && !Setting.Instance.m_IsTutorialFreeBattle)
            {
                return Field.Instance.m_ThinkingRoutineManager.GetStartPhase(this.m_CurrentPlayer);
            }
            return StateInfo.PHASE.START;
        }

        public override void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Second leg of the opening: both hero cards move from z -490 to -480 over 0.3 seconds. As
        /// before, only the play card's tween continues the chain.
        /// </summary>
        private void BattleStartComplete()
        {
            this.m_PlayHeroCard.SetMoveTween(new Vector3(-100f, 10f, -480f), 0.3f, 0f, true, new System.Action(this.BattleRotateComplete));
            this.m_EnemyHeroCard.SetMoveTween(new Vector3(100f, 10f, -480f), 0.3f, 0f, false, null);
        }

        /// <summary>
        /// The value tween from 0 to 5 is only a timer: it ends 1.2 seconds from now, while the
        /// opposite half-turn flips of the two heroes run until 1.5 seconds.
        /// </summary>
        private void BattleRotateComplete()
        {
            LeanTween.value(this.m_PlayHeroCard.gameObject, 0f, 5f, 1f).setDelay(0.2f).setOnComplete(new System.Action(this.BattleWaitComplete));
            LeanTween.rotateAroundLocal(this.m_PlayHeroCard.gameObject, Vector3.up, 180f, 1.3f).setEase(LeanTweenType.easeOutExpo).setDelay(0.2f);
            LeanTween.rotateAroundLocal(this.m_EnemyHeroCard.gameObject, Vector3.up, -180f, 1.3f).setEase(LeanTweenType.easeOutExpo).setDelay(0.2f);
        }

        /// <summary>
        /// End of the opening chain. It queues the start sound and moves from NONE to the START set
        /// in MOVE_START.
        /// </summary>
        private void BattleWaitComplete()
        {
            DSM.PlayDelayed("SE", "49_BattleStart", 0.3f, false);
            this.m_State = this.m_NextState;
        }

        /// <summary>
        /// Update callback of the shared life counter tween. Both players' displays show the same
        /// value because both draw m_StartLifeNum life cards.
        /// </summary>
        private void LifeUpParamUpdate(float param)
        {
            this.m_FieldUI.SetLifeNumber(param, Defines.PLAYER.PLAY, false);
            this.m_FieldUI.SetLifeNumber(param, Defines.PLAYER.ENEMY_1, false);
        }

        private void LifeParamComplete()
        {
            this.m_State = PhasePrepare.STATE.END;
        }

        /// <summary>
        /// Selected cards are marked as DECK and appended to the deck's tail but stay in HandCard
        /// with SELECT set until Redraw removes them. Kept cards get consecutive PosIndex values.
        /// Example: five cards with slots 1 and 3 selected leave slots 0, 2 and 4 at indices 0, 1
        /// and 2. Every card gets MOVE so MOVE_WAIT can track the animation.
        /// </summary>
        private void RedrawMove(Player player)
        {
            int handIndex = 0;
            for (int i = 0; i < player.HandCard.Count; i++)
            {
                player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                if (player.HandCard[i].IsState(CardInfo.STATE.SELECT))
                {
                    player.HandCard[i].Position = CardInfo.POSITION.DECK;
                    player.Deck.TailAddCard(player.HandCard[i]);
                }
                else
                {
                    player.HandCard[i].PosIndex = handIndex++;
                }
                player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
            }
        }

        /// <summary>
        /// Compacts the hand in place. Each null or selected slot is cleared, then filled with the
        /// first kept card found from that slot onward. Example: [A, B*, C, D*, E] becomes [A, C,
        /// E, null, null], so handNum is 3.
        /// </summary>
        private void Redraw(Player player)
        {
            for (int i = 0; i < player.HandCard.Count; i++)
            {
                if (player.HandCard[i] == null || player.HandCard[i].IsState(CardInfo.STATE.SELECT))
                {
                    if (player.HandCard[i] != null)
                    {
                        player.HandCard[i].SetState(CardInfo.STATE.SELECT, false);
                    }
                    player.HandCard[i] = null;
                    for (int j = i; j < player.HandCard.Count; j++)
                    {
                        if (player.HandCard[j] != null && !player.HandCard[j].IsState(CardInfo.STATE.SELECT))
                        {
                            player.HandCard[i] = player.HandCard[j];
                            player.HandCard[j] = null;
                            break;
                        }
                    }
                }
            }
            int handNum = 0;
            for (int k = 0; k < player.HandCard.Count; k++)
            {
                if (player.HandCard[k] != null)
                {
                    handNum++;
                }
            }
            // The loops below read every slot, so they rely on Draw having filled or removed the
            // null slots left by compaction. The deck is shuffled first so the returned cards,
            // which were appended at its tail, can be drawn again.
            if (handNum < this.m_FirstDrawNum)
            {
                player.Deck.Shuffle();
                player.Deck.Draw(player.HandCard, this.m_FirstDrawNum - handNum);
                for (int l = 0; l < player.HandCard.Count; l++)
                {
                    player.HandCard[l].PosIndex = l;
                    player.HandCard[l].PosNum = player.HandCard.Count;
                    player.HandCard[l].SetState(CardInfo.STATE.MOVE, true);
                }
            }
            // Clears SELECT on the final hand so no mulligan mark carries over into the battle.
            for (int m = 0; m < player.HandCard.Count; m++)
            {
                player.HandCard[m].SetState(CardInfo.STATE.SELECT, false);
            }
        }

        /// <summary>
        /// Places every deck card at one of two fixed local positions, chosen by whether its
        /// PlayerType is PLAY, before the shuffle animation starts.
        /// </summary>
        private void SetDeckPos(Player player)
        {
            List<CardInfo> card = player.Deck.GetCard(CardInfo.POSITION.DECK);
            for (int i = 0; i < card.Count; i++)
            {
                if (card[i].PlayerType == Defines.PLAYER.PLAY)
                {
                    card[i].Card.transform.localPosition = new Vector3(810f, -5f, -60f);
                }
                else
                {
                    card[i].Card.transform.localPosition = new Vector3(-800f, 110f, -10f);
                }
            }
        }

        /// <summary>
        /// Reads card[0], so the deck needs at least one card. Delays fall linearly from 0.2 at
        /// index 0: with 40 cards, index 20 gets 0.1 and index 39 gets 0.005. Every card is given
        /// MOVE so it animates.
        /// </summary>
        private void SetDeckIndex(Player player, ref CardInfo top)
        {
            List<CardInfo> card = player.Deck.GetCard(CardInfo.POSITION.DECK);
            top = card[0];
            for (int i = 0; i < card.Count; i++)
            {
                card[i].PosIndex = i;
                card[i].Card.SetDelay(0.2f - 0.2f / card.Count * i);
                card[i].SetState(CardInfo.STATE.MOVE, true);
            }
        }

        private PlayLogInfo CreateOrderDecideLog(Player player, Defines.ORDER_DECIDE select_type)
        {
            PlayLogInfo playLogInfo = new PlayLogInfo(this.m_StateInfo.Clone());
            playLogInfo.LogType = PlayLogInfo.TYPE.ORDERDECIDE;
            playLogInfo.Param[(int)PhasePrepare.ORDER_DECIDE_PARAM.ORDER_DECIDE_TYPE] = (int)select_type;
            return playLogInfo;
        }

        /// <summary>
        /// Records one flag per hand slot, true where the card is selected for return. The state is
        /// cloned so the log keeps a snapshot of the moment it was written.
        /// </summary>
        private PlayLogInfo CreateMulliganLog(Player player)
        {
            PlayLogInfo playLogInfo = new PlayLogInfo(this.m_StateInfo.Clone());
            playLogInfo.LogType = PlayLogInfo.TYPE.MULLIGAN;
            for (int i = 0; i < player.HandCard.Count; i++)
            {
                playLogInfo.SetFlag(i, player.HandCard[i].IsState(CardInfo.STATE.SELECT));
            }
            return playLogInfo;
        }

        /// <summary>
        /// Asks the thinking routine whether a tutorial dialog is pending for m_CurrentPlayer, the
        /// player who acts first.
        /// </summary>
        protected override bool CheckTutorialDialog(int step)
        {
            return Field.Instance.m_ThinkingRoutineManager.SetUpPrepareTutorialDialog(this.m_CurrentPlayer);
        }

        private Defines.ORDER_DECIDE GetOrderDecide(Defines.ORDER_DECIDE order_decide, bool win)
        {
            switch (order_decide)
            {
                case Defines.ORDER_DECIDE.ROCK:
                    return (!win) ? Defines.ORDER_DECIDE.SCISSORS : Defines.ORDER_DECIDE.PAPER;
                case Defines.ORDER_DECIDE.SCISSORS:
                    return (!win) ? Defines.ORDER_DECIDE.PAPER : Defines.ORDER_DECIDE.ROCK;
                case Defines.ORDER_DECIDE.PAPER:
                    return (!win) ? Defines.ORDER_DECIDE.ROCK : Defines.ORDER_DECIDE.SCISSORS;
                default:
                    return Defines.ORDER_DECIDE.NONE;
            }
        }
    }
}
