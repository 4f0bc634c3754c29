/*
 * Stages the flip of a hero card and the start of an evolution. EvertFlow runs a small state
 * machine. Init lifts the card to the front, adds a highlight frame and fades the field, and the
 * move tween's completion advances from WAIT to SWIPE_WAIT for the operating player or to ROTATION
 * otherwise. EvertUpdate advances one step per call: it turns swipes or an automatic tween into a
 * half turn, calls EvertAnim, and returns true once the state is COMPLETE. The static
 * PhaseBase.m_IsEvertFlow is raised in Init and lowered on completion, and EvolutionFlow.Init sets
 * up the same staging for an evolving card.
 */
using UnityEngine;

namespace Battle
{
    public partial class PhaseBase
    {
        public abstract class EvertFlow
        {
            /// <summary>
            /// SWIPE_AUTO_WAIT is held while a rotation tween runs, and that tween's completion
            /// moves on to ANIM_START. SKIP_ANIM passes the work to m_EvertHeroCard.
            /// </summary>
            public enum EVERT
            {
                NONE,       // 何もしない
                SWIPE_WAIT,
                ROTATION,
                ANIM_START, // 演出開始
                WAIT,       // 自分以外の人は待機
                SWIPE_AUTO_WAIT,
                SKIP_ANIM,
                COMPLETE,
            }

            /// <summary>
            /// A half turn in degrees, used as the swipe limit and as the automatic rotation
            /// amount.
            /// </summary>
            protected const float EVERT_SWIPE_ROT = 180f;
            protected EVERT m_DefState;
            /// <summary>
            /// The state to switch to when the lift-to-front move tween completes.
            /// </summary>
            protected EVERT m_DefNextState;
            protected Player m_CurrentPlayer;
            protected Player m_TargetPlayer;	// 対象プレイヤー
            protected Defines.PLAYER m_PlayerType;
            protected HeroCard m_Card; // 裏返すカード
            protected CardInfo m_CardInfo;
            protected Vector3 m_BackUpPos;
            protected Sprite2D m_Frame;
            protected bool m_IsTouch;       // タッチしているか
            protected Vector2 m_PrevPos;    // 前回のスワイプ位置
            protected float m_CardRotY;     // カードの回転角度
            protected float m_EvertLimit;   // カードの回転限界

            protected EvertHeroCard m_EvertHeroCard = new EvertHeroCard();

            /// <summary>
            /// The base version does nothing. The protected overload below does the shared setup.
            /// </summary>
            public virtual void Init(Player current_player, Player target_player, Defines.PLAYER player_type, CardInfo info, bool is_skip)
            {

            }
            protected virtual void EvertAnim() { }
            /// <summary>
            /// Records the players and card, takes the card from current_player's hero card rather
            /// than from info, and raises the global evert flag. Card CONTROL is raised on both
            /// paths.
            /// </summary>
            protected void Init(Player current_player, Player target_player, Defines.PLAYER player_type, CardInfo info, CardInfo.STATE evert_state, bool is_skip)
            {
                m_CurrentPlayer = current_player;
                m_TargetPlayer = target_player;
                m_PlayerType = player_type;
                m_CardInfo = info;
                m_Card = (HeroCard)current_player.HeroCard.Card;
                m_EvertLimit = EVERT_SWIPE_ROT;
                PhaseBase.m_IsEvertFlow = true;
                // 操作禁止にして
                // 戻ろうとしている位置を記録しておく
                current_player.HeroCard.SetState(CardInfo.STATE.CONTROL, true);
                // Without skipping, the card moves to (0, 30, -280), straightens and scales to 1.8
                // over 0.6 s on the top layer. The move's completion starts the swipe hint for the
                // ALLY side and copies m_DefNextState, which is assigned further down before the
                // tween can finish.
                if (is_skip == false)
                {
                    current_player.SetEvert(evert_state, true);
                    current_player.HeroCard.SetState(CardInfo.STATE.CONTROL, true);
                    m_BackUpPos = m_Card.transform.position;
                    DSM.Play("SE", "104_Kyoto");
                    m_Card.SetMoveTween(new Vector3(0, 30, -280), 0.6f, 0,
                        true,
                        () =>
                        {
                            if (player_type == Defines.PLAYER.ALLY)
                            {
                                Field.Instance.m_SwipeAnim.SetRenderEnable(true, false);
                                Field.Instance.m_SwipeAnim.ResetPlay(true);
                            }
                            m_DefState = m_DefNextState;
                        });
                    m_Card.SetRotateTween(new Vector3(0, 0, 0), 0.6f, 0,
                        false, null);
                    m_Card.SetScaleTween(new Vector3(1.8f, 1.8f, 1.8f), 0.6f, 0, null);
                    m_Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                    m_Card.SetSortingLayer("SelectCard");

                    // 光り物を取得
                    m_Frame = MenuCommon.InstantiateSprite2D(m_Card.gameObject).GetComponent<Sprite2D>();

                    m_Frame.SetSprite(BattleResource.Instance.GetSprite(SPRITE_NAME.Card_Select05));
                    m_Frame.SetLayer(LayerMask.NameToLayer("BattleTop"));
                    m_Frame.SetSortingLayer("Card");
                    m_Frame.SetSortingOrder(0);
                    m_Frame.transform.localPosition = new Vector3(0, 0f, 0f);
                    m_Frame.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    m_Frame.transform.localScale = new Vector3(1.35f, 1.35f, 1.35f);
                    m_Frame.gameObject.SetActive(true);

                    // The field fade starts fully transparent and tweens to Defines.FADE_ALPHA
                    // over 0.4 s.
                    Field.Instance.m_FieldUI.SetFadeActive(true);
                    Field.Instance.m_FieldUI.SetFadeColor(new Color(0.01171875f, 0.0390625f, 0.14453125f, 0));
                    Field.Instance.m_FieldUI.SetFadeAlpha(0);
                    LeanTween.value(m_Card.gameObject, 0, Defines.FADE_ALPHA, 0.4f).setOnUpdate(Field.Instance.m_FieldUI.SetFadeAlpha);

                    m_CardRotY = 0;
                    m_DefState = EVERT.WAIT;

                    m_DefNextState = current_player.IsOperationPlayer() ? EVERT.SWIPE_WAIT : EVERT.ROTATION;

                }
                else
                {
                    // Skipping passes the whole flip to m_EvertHeroCard and goes straight to
                    // SKIP_ANIM.
                    m_EvertHeroCard.StartFlow(current_player, player_type, info, evert_state, true);
                    m_DefState = EVERT.SKIP_ANIM;
                }
            }
            public virtual bool Update()
            {
                return true;
            }
            /// <summary>
            /// While not complete, the card's status display is hidden on every call. On completion
            /// the card regains control and m_IsEvertFlow is cleared. WAIT and SWIPE_AUTO_WAIT do
            /// nothing here, because tween callbacks move them on.
            /// </summary>
            protected bool EvertUpdate()
            {
                // ドラッグで回転させる
                switch (m_DefState)
                {
                    case EVERT.SWIPE_WAIT:
                        SwipeRotation();
                        break;
                    case EVERT.ROTATION:
                        AutoRotation();
                        break;
                    case EVERT.ANIM_START:
                        EvertAnim();
                        break;
                    case EVERT.SKIP_ANIM:
                        // V2では単にブレイブ演出に任せる
                        if (m_EvertHeroCard.UpdateFlow(m_CurrentPlayer, m_TargetPlayer))
                        {
                            m_DefState = EVERT.COMPLETE;
                        }
                        break;
                }
                if (m_DefState != EVERT.COMPLETE)
                {
                    m_Card.m_CardStatus.SetRenderEnable(false);
                }
                else
                {
                    m_Card.Info.SetState(CardInfo.STATE.CONTROL, false);
                    // アニメーションが完了したら操作可能に戻す
                    PhaseBase.m_IsEvertFlow = false;
                }
                return m_DefState == EVERT.COMPLETE;
            }
            protected void SwipeRotation()
            {
                // Compares against the touch sampled at the end of the previous call. Only
                // rightward moves longer than 1 unit count.
                if (m_IsTouch)
                {
                    var pos = TouchScreen.Instance.GetTouchPos(0);
                    Vector2 v = pos - m_PrevPos;
                    if (v.x > 0 && v.magnitude > 1.0f)
                    {
                        // A single-frame move over a tenth of the screen width (over 108 on a
                        // 1080-wide screen), or reaching m_EvertLimit, starts a 0.3 s tween over
                        // the remaining angle. The method then returns before the manual rotation
                        // below is applied.
                        if (v.magnitude > Screen.width * 0.1f
                            || m_CardRotY >= m_EvertLimit)
                        {
                            // 大きめのスワイプならオートメーション
                            LeanTween.cancel(m_Card.gameObject);
                            LeanTween.rotateAroundLocal(m_Card.gameObject, Vector3.up,
                                -(EVERT_SWIPE_ROT - m_CardRotY), 0.3f)
                                .setEase(LeanTweenType.easeOutExpo)
                                .setOnUpdate((float value) =>
                                {
                                    m_CardRotY = value * (-1);
                                })
                                .setOnComplete(() =>
                                {
                                    m_DefState = EVERT.ANIM_START;
                                });
                            m_DefState = EVERT.SWIPE_AUTO_WAIT;
                            return;
                        }
                        else
                        {
                            // Smaller moves add 0.3 degrees per unit, so a move of 50 adds 15. The
                            // angle is clamped at the half turn, which also starts ANIM_START.
                            m_CardRotY += v.magnitude * 0.3f;
                            if (m_CardRotY > EVERT_SWIPE_ROT)
                            {
                                m_CardRotY = EVERT_SWIPE_ROT;
                                m_DefState = EVERT.ANIM_START;
                            }
                        }
                    }
                }
                // Touch presence and position are sampled after handling so the next call compares
                // against them. The card is set to the accumulated angle around Y on each call.
                m_IsTouch = TouchScreen.Instance.GetTouchCount() > 0;
                m_PrevPos = TouchScreen.Instance.GetTouchPos(0);
                m_Card.transform.localRotation = Quaternion.Euler(0, -m_CardRotY, 0);
            }
            /// <summary>
            /// Turns the card a half turn in one 0.5 s tween: negative for ALLY, positive
            /// otherwise. m_CardRotY keeps the absolute value, and moving to SWIPE_AUTO_WAIT
            /// ensures the tween starts only once.
            /// </summary>
            protected void AutoRotation()
            {
                LeanTween.cancel(m_Card.gameObject);
                var tween = LeanTween.rotateAroundLocal(m_Card.gameObject, Vector3.up,
                    m_PlayerType == Defines.PLAYER.ALLY ? -EVERT_SWIPE_ROT : EVERT_SWIPE_ROT,
                    0.5f)
                    .setEase(LeanTweenType.easeOutExpo)
                    .setOnUpdate((float value) =>
                    {
                        m_CardRotY = value < 0 ? value * (-1) : value;
                    })
                    .setOnComplete(() =>
                    {
                        m_DefState = EVERT.ANIM_START;
                    });
                m_DefState = EVERT.SWIPE_AUTO_WAIT;
            }
        }
        public partial class EvolutionFlow
        {
            const float EVOL_SWIPE_ROT = 180f;
            EVOLUTION m_State;
            EVOLUTION m_NextState;
            Defines.PLAYER m_PlayetType;
            Card m_Card; // 進化するカード
            CardInfo m_CardInfo;
            Vector3 m_BackUpPos;
            Sprite2D m_Frame;
            bool m_IsTouch;     // タッチしているか
            Vector2 m_PrevPos;  // 前回のスワイプ位置
            float m_CardRotY;   // カードの回転角度
            int[] m_SoundPlayID = new int[2];
            /// <summary>
            /// Marks info as controlled, selected and evolving, then replaces player.HeroCard with
            /// the info taken from the hero card's object, copying REST from info and adding its
            /// UpPower. The same lift, frame and fade staging as EvertFlow follows, with the frame
            /// slightly raised and stretched. The move tween's completion moves the state from WAIT
            /// to ROTATION.
            /// </summary>
            public void Init(Player player, Defines.PLAYER player_type, CardInfo info)
            {
                m_PlayetType = player_type;
                m_CardInfo = info;
                m_Card = player.HeroCard.Card;
                m_CardInfo.SetState(CardInfo.STATE.CONTROL, true);
                m_CardInfo.SetState(CardInfo.STATE.SELECT, true);
                m_CardInfo.SetState(CardInfo.STATE.EVOLUTION, true);

                player.HeroCard = m_Card.GetCardInfo();
                player.HeroCard.SetState(CardInfo.STATE.EVOLUTION, true);
                player.HeroCard.SetState(CardInfo.STATE.CONTROL, true);
                player.HeroCard.SetState(CardInfo.STATE.REST, m_CardInfo.IsState(CardInfo.STATE.REST));
                player.HeroCard.AddUpPower(m_CardInfo.UpPower);
                PhaseBase.m_IsEvertFlow = true;
                // 操作禁止にして
                // 戻ろうとしている位置を記録しておく
                m_BackUpPos = m_Card.transform.position;
                m_Card.SetMoveTween(new Vector3(0, 30, -280), 0.6f, 0,
                   true,
                   () =>
                   {
                       m_State = m_NextState;
                   });
                m_Card.SetRotateTween(new Vector3(0, 0, 0), 0.6f, 0,
                    false, null);
                m_Card.SetScaleTween(new Vector3(1.8f, 1.8f, 1.8f), 0.6f, 0, null);
                m_Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                m_Card.SetSortingLayer("SelectCard");

                // 光り物を取得
                m_Frame = MenuCommon.InstantiateSprite2D(m_Card.gameObject).GetComponent<Sprite2D>();
                m_Frame.SetSprite(BattleResource.Instance.GetSprite(SPRITE_NAME.Card_Select05));
                m_Frame.SetLayer(LayerMask.NameToLayer("BattleTop"));
                m_Frame.SetSortingLayer("Card");
                m_Frame.SetSortingOrder(0);
                m_Frame.transform.localPosition = new Vector3(0, 0.8f, 0f);
                m_Frame.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                m_Frame.transform.localScale = new Vector3(1.36f, 1.4f, 1.35f);
                m_Frame.gameObject.SetActive(true);

                Field.Instance.m_FieldUI.SetFadeActive(true);
                Field.Instance.m_FieldUI.SetFadeColor(new Color(0.01171875f, 0.0390625f, 0.14453125f, 0));
                Field.Instance.m_FieldUI.SetFadeAlpha(0);
                LeanTween.value(m_Card.gameObject, 0, Defines.FADE_ALPHA, 0.4f).setOnUpdate(Field.Instance.m_FieldUI.SetFadeAlpha);

                m_CardRotY = 0;
                m_State = EVOLUTION.WAIT;
                m_NextState = EVOLUTION.ROTATION;
            }
        }
    }
}
