/*
 * Runs the battle result phase as a state machine driven by one Update call per frame. Init adds
 * up both sides' power, raises the battle cards above a fade overlay and picks the first state.
 * Most states then start LeanTween animations whose completion callbacks set the next state, and
 * wait states such as POWER_WAIT idle until that happens. The flow runs from the power comparison
 * display, through optional skills and the attack effect with its hit callbacks (which shake the
 * target and remove life cards), to returning bullets, restoring the formation and resetting
 * layers. End returns JUDGE when the target's life count fell to zero or below, and m_NextPhase
 * otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	// リザルトフェーズ
	public class PhaseResult : PhaseBase
	{
		/// <summary>
		/// Every placement tween below uses this Y for both large power panels, so the panels stay
		/// on one line while they slide.
		/// </summary>
		private const float	PowerParamLargeY	= 30.0f;	// 勝敗結果パネルのY軸
		private const int	DEFAULT_PARAM_NUM	= 5;

		// 攻撃結果の列挙定義
		private enum ATK_RESULT : int{
			ATK_FAILURE	= 0,	// 攻撃失敗
			ATK_SUCCESS	= 1,	// 攻撃成功
			DEF_FAILURE	= 2,	// 防御失敗（オート防御）
			DEF_SUCCESS	= 3,	// 防御成功（オート防御）

			/// <summary>
			/// Count of results, used to size m_AttackResultEffects, so the values above must stay
			/// 0-based and contiguous.
			/// </summary>
			NUM
		};

		// ステータス
		public enum STATE
		{
			POWER_EFFECT_IN,			// パワー抽選エフェクトイン
			POWER_IN_WAIT,				// パワー抽選エフェクトイン待ち
			POWER_SCALE,				// 勝敗結果演出開始
			POWER_JUDGE,				// 勝敗結果
			POWER_OUT,					// 勝敗結果演出終了
			POWER_WAIT,					// 勝敗結果演出終了待ち
			POWER_END_SKILL,			// スキル
			/// <summary>
			/// No case in Update handles this state, so the phase idles here until a fade tween's
			/// callback sets the next state.
			/// </summary>
			POWER_END_SKILL_FADE,		// スキル開始まで待機
			POWER_END_SKILL_WAIT,		// スキル終了まで待機
			POWER_END,					// 終了

			ATTACK_EFFECT,				// 攻撃エフェクト
			ATTACK_WAIT,				// 攻撃エフェクト終了待ち
			ATTACK,						// 攻撃
			ATTACK_END_SKILL,			// 攻撃終了スキル
			ATTACK_END_SKILL_WAIT,		// スキル終了まで待機
			ATTACK_END,					// 攻撃終了

			BULLET_TO_ENERGY,			// プレイヤーバレットをエネルギーへ
			MOVE_WAIT,					// バトル後の移動待ち
			ATTACK_MOVE_WAIT,			// バトル終了後の攻撃・攻撃対象移動待ち
			TARGET_MOVE_WAIT,			// バトル終了後の攻撃対象移動待ち
			BULLET_MOVE_WAIT,			// バトル終了後のバレットカード移動待ち
			/// <summary>
			/// Declared after every state that leads into it: the MoveBulletDrop callbacks jump
			/// here only while m_State &lt; FORMATION_RETURN, so reordering the enum changes that
			/// check.
			/// </summary>
			FORMATION_RETURN,			// 陣形もどし
			FORMATION_RETURN_WAIT,		// 陣形もどし待ち

			BATTLE_END_SKILL,			// バトル終了後のスキル発動
			BATTLE_END_SKILL_WAIT,		// バトル終了後のスキル完了待ち

			END,						// 終了
		};

		// ステータス
		private STATE m_State;
		/// <summary>
		/// The state that ATTACK_MOVE_WAIT, TARGET_MOVE_WAIT and BULLET_MOVE_WAIT go to once their
		/// cards stop moving; it is always set together with the wait state.
		/// </summary>
		private STATE m_NextState;
		/// <summary>
		/// Gates the exit from ATTACK_WAIT: while false, the phase waits for the life counter
		/// animation to stop, and ATTACK_WAIT then sets it true.
		/// </summary>
		private bool m_IsDecLifeAnim;

		// 防御失敗判定
		private int m_TargetLife;
		/// <summary>
		/// m_TargetLife above holds the target's life count taken in Init and is lowered by
		/// CalcLifeDamage; zero or below ends the phase early and makes End return JUDGE.
		/// m_DecTargetLife is the number of life cards one hit takes.
		/// </summary>
		private int m_DecTargetLife;

		// クエイク
		private QuakeParam m_QuakeParam;
		/// <summary>
		/// The target card's local position saved in Init; every frame the quake offset is added to
		/// its x, so the card settles back here when the offset stops.
		/// </summary>
		private Vector3 m_TargetPos;
		/// <summary>
		/// Filled in Init with the target player's life cards, found in m_CardList by UID, and
		/// cleared in End.
		/// </summary>
		private List<Card> m_TargetLifeCard = new List<Card>();

		// バトルエリア
		private List<Card> m_TargetBulletCard = new List<Card>();
		/// <summary>
		/// Bullet-zone cards split by owner in Init; their layer switches between BattleTop and
		/// Default around skills, so they draw above or below the fade overlay.
		/// </summary>
		private List<Card> m_AttackBulletCard = new List<Card>();

		// パワー
		private int m_TotalAttackPower;
		/// <summary>
		/// Computed once in Init and copied to both players; IsAttackSuccess and HitCallBack
		/// compare them.
		/// </summary>
		private int m_TotalTargetPower;

		// スキル
		private SkillFlow m_SkillFlow;

		// エフェクト
		private readonly Vector3 DefaultEffectPos	= new Vector3(0.0f, 30.0f, -120.0f);	// 結果エフェクトの座標（勝者を中心）
		private readonly Vector3 LeftParamEffectPos	= new Vector3(-200.0f, 25.0f, -250.0f);	// 左側パワーのエフェクト座標
		private readonly Vector3 RightParamEffectPos	= new Vector3(200.0f, 25.0f, -250.0f);	// 右側パワーのエフェクト座標
		/// <summary>
		/// m_PowerEffect plays behind the power comparison from Init until POWER_OUT fades it out;
		/// m_PowerParamEffect is placed on the losing panel's side (left or right position above)
		/// during POWER_JUDGE.
		/// </summary>
		private MenuSprite m_PowerEffect, m_PowerParamEffect;

		private MenuSprite[] m_AttackResultEffects	= new MenuSprite[(int)ATK_RESULT.NUM];	// 戦闘結果エフェクト(攻撃失敗・攻撃成功・防御失敗・防御成功)
		/// <summary>
		/// Points at one entry of m_AttackResultEffects, chosen in Init by the result and by
		/// whether the play player is attacking.
		/// </summary>
		private MenuSprite	m_AttackResultEffect;											// 戦闘結果エフェクト

		/// <summary>
		/// Subscribes the hit handlers on the shared launchers and builds the effect sprites once,
		/// parented under the field root, hidden and stopped at frame 0; Init and Update later only
		/// show, move and play them.
		/// </summary>
		public PhaseResult()
		{
			m_QuakeParam = new QuakeParam( 0.0f, 0.0f, 0.0f, 0.0f );
			// Hits from the common launcher drive the quake and hero life loss through
			// HitCallBack.
			Field.Instance.m_KidanLauncher.Hit += this.HitCallBack;
			for( int i = 0; i < Field.Instance.m_KidanLauncherK.Length; i++ )
			{
				// Every per-player launcher reports to HitCallBack_Kame instead; ATTACK_EFFECT
				// picks one launcher by m_CurrentPlayerType.
				Field.Instance.m_KidanLauncherK[i].Hit += this.HitCallBack_Kame;
			}

			m_SkillFlow = new SkillFlow();
			m_PowerEffect	= MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_PowerEffect.transform.parent			= Field.Instance.m_Root.transform;
			m_PowerEffect.name						= "PowerEffect";
			m_PowerEffect.ChangeAnime( BattleResource.Instance.GetAnim( ANIM_NAME.BATTLE_EF_00 ), false ); 
			m_PowerEffect.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
			m_PowerEffect.SetSortingLayer( "SelectCard" );
			m_PowerEffect.transform.localPosition	= DefaultEffectPos;
			m_PowerEffect.transform.localScale		= new Vector3(1.0f, 1.0f, 1.0f);
			m_PowerEffect.SetRenderEnable( false );
			m_PowerEffect.Stop( 0 );

			for( int i = 0; i < m_AttackResultEffects.Length; i++ )
			{
				m_AttackResultEffects[i] = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_AttackResultEffects[i].transform.parent			= Field.Instance.m_Root.transform;
				m_AttackResultEffects[i].name						= "AttackInfoEffect";
				// Animation IDs are taken in sequence from a fixed base, so entry i plays the
				// animation matching ATK_RESULT value i.
				m_AttackResultEffects[i].ChangeAnime( BattleResource.Instance.GetAnim( (ANIM_NAME)(23 + i) ), false ); 
				m_AttackResultEffects[i].SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				m_AttackResultEffects[i].SetSortingLayer( "SelectCard" );
				m_AttackResultEffects[i].transform.localPosition	= DefaultEffectPos;
				m_AttackResultEffects[i].transform.localScale		= new Vector3(0.9f, 0.9f, 0.9f);
				m_AttackResultEffects[i].SetRenderEnable( false );
				m_AttackResultEffects[i].Stop( 0 );
			}

			m_PowerParamEffect	= MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_PowerParamEffect.transform.parent			= Field.Instance.m_Root.transform;
			m_PowerParamEffect.name						= "PowerParamEffect";
			m_PowerParamEffect.ChangeAnime( BattleResource.Instance.GetAnim( ANIM_NAME.BATTLE_EF_01 ), false ); 
			m_PowerParamEffect.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
			m_PowerParamEffect.SetSortingLayer( "Top" );
			m_PowerParamEffect.transform.localPosition	= DefaultEffectPos;
			m_PowerParamEffect.transform.localScale		= new Vector3(0.7f, 0.7f, 0.7f);
			m_PowerParamEffect.SetRenderEnable( false );
			m_PowerParamEffect.Stop( 0 );
		}

		// フェース状態の取得
		public override int GetPhaseState() { return (int)m_State; }


		// 攻撃対象かどうか
		public bool IsAttackTarget( CardInfo info )
		{
			// Compares by UID, so an info for either the attacking card or the attacked card
			// returns true; with no current player it logs an error and returns false.
			if( m_CurrentPlayer != null )
			{
				if( m_CurrentPlayer.AttackCard != null && m_CurrentPlayer.AttackCard.UID == info.UID )
				return true;
				if( m_CurrentPlayer.TargetCard != null && m_CurrentPlayer.TargetCard.UID == info.UID )
				return true;
			}
			else
			{
				Debug.LogError( "m_CurrentPlayer == null" );
			}
			return false;
		}
	
		//////////////////////////////////////////////////////////////////
		// 初期化
		// 戻り値 処理を行ったかどうか
		//////////////////////////////////////////////////////////////////
		public override bool Init( bool is_play_player )
		{
			base.Init( is_play_player );

			// カットインアイコンを初期化
			if( Field.Instance.m_CutInSprite != null )
			{
				// The texture is released before the sprite that uses it, and the field reference
				// is cleared either way, so later code sees no cut-in icon.
				Resources.UnloadAsset( Field.Instance.m_CutInSprite.texture );
				Resources.UnloadAsset( Field.Instance.m_CutInSprite );
			}
			Field.Instance.m_CutInSprite = null;

			// バレットゾーンのカードを配列に入れる
			for( int i = 0; i < m_CardList.Count; i++ )
			{
				CardInfo info = m_CardList[i].GetCardInfo( false );
				// Each card takes only the first branch that matches, so the attack or target card
				// is never also added to a bullet list.
				if( m_CurrentPlayer.TargetCard != null && info.UID == m_CurrentPlayer.TargetCard.UID )
				{
					m_CurrentPlayer.TargetCard.Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				}
				else if( m_CurrentPlayer.AttackCard != null && info.UID == m_CurrentPlayer.AttackCard.UID )
				{
					m_CurrentPlayer.AttackCard.Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				}
				else if( info.Position == CardInfo.POSITION.BULLET
					|| info.Position == CardInfo.POSITION.BULLET_SET )
				{
					// Bullet-zone cards owned by the player whose turn it is count as attack
					// support; all others count as target support.
					if( info.PlayerID == m_StateInfo.GetCurrentPlayerID() )
					{
						m_AttackBulletCard.Add( m_CardList[i] );
					}
					else
					{
						m_TargetBulletCard.Add( m_CardList[i] );
					}
					m_CardList[i].SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				}
			}

			// ライフのカードを配列に入れる
			for( int i = 0; i < m_TargetPlayer.LifeCard.Count; i++ )
			{
				// Lookup by UID; the break stops at the first match, so each life card is added at
				// most once and life cards missing from m_CardList are skipped.
				for( int j = 0; j < m_CardList.Count; j++ )
				{
					CardInfo info = m_CardList[j].GetCardInfo( false );
					if( info.UID == m_TargetPlayer.LifeCard[i].UID )
					{
						m_TargetLifeCard.Add( m_CardList[j] );
						break;
					}
				}
			}

			// カードのポジションを保存
			if( m_CurrentPlayer.TargetCard != null )
			{
				// Saved only when a target exists; the quake step in Update also checks for a
				// target before writing the position.
				m_TargetPos = m_CurrentPlayer.TargetCard.Card.transform.localPosition;
			}
			// For example, 3 life cards give m_TargetLife 3 until a hit on the hero lowers it.
			m_TargetLife = m_TargetPlayer.LifeCard.Count;

			// パワー計算
			m_TotalAttackPower = 0; 
			if( m_CurrentPlayer.AttackCard != null )
			{
				m_TotalAttackPower += m_CurrentPlayer.AttackCard.Power;
			}
			for( int i = 0; i < m_CurrentPlayer.BulletCard.Count; i++)
			{
				m_TotalAttackPower += m_CurrentPlayer.BulletCard[i].ComboPower;
			}
			m_TotalTargetPower = 0; 
			if( m_CurrentPlayer.TargetCard != null )
			{
				m_TotalTargetPower += m_CurrentPlayer.TargetCard.Power;
			}
			for( int i = 0; i < m_TargetPlayer.BulletCard.Count; i++)
			{
				m_TotalTargetPower += m_TargetPlayer.BulletCard[i].ComboPower;
			}
			// Both players receive the same pair, so code working from either side reads the same
			// comparison.
			m_CurrentPlayer.AttackTotalPower = m_TotalAttackPower;
			m_CurrentPlayer.TargetTotalPower = m_TotalTargetPower;
			m_TargetPlayer.AttackTotalPower = m_TotalAttackPower;
			m_TargetPlayer.TargetTotalPower = m_TotalTargetPower;

			// ターゲット矢印・ターゲットアニメキャンセル
			Field.Instance.m_TargetArrow.Cancel();
			Field.Instance.m_TargetAnim.SetRenderEnable( false );

			// The overlay is made active at alpha 0 and then tweens up over 0.4 s.
			m_FieldUI.SetBattleFadeActive( true );
			m_FieldUI.SetBattleFadeAlpha(0.0f);
			switch (Setting.Instance.m_EffectID[(int)m_CurrentPlayerType])
			{
				// With effect ID "6", an IsEvert attack card that wins fades only to 0.2 instead
				// of Defines.FADE_ALPHA. The fades in POWER_END_SKILL, POWER_END_SKILL_WAIT and
				// ATTACK repeat this check, so the alphas match.
				case "6":
					if (m_CurrentPlayer.AttackCard != null)
					{
						if (m_CurrentPlayer.AttackCard.IsEvert() && IsAttackSuccess())
						{
							LeanTween.value(m_Root, 0.0f, 0.2f, 0.4f).setOnUpdate(m_FieldUI.SetBattleFadeAlpha);
							// This break leaves the switch and skips the full-strength fade below.
							break;
						}
					}
					LeanTween.value(m_Root, 0.0f, Defines.FADE_ALPHA, 0.4f).setOnUpdate(m_FieldUI.SetBattleFadeAlpha);
					break;

				default:
					LeanTween.value(m_Root, 0.0f, Defines.FADE_ALPHA, 0.4f).setOnUpdate(m_FieldUI.SetBattleFadeAlpha);
					break;
			}

			// 古いバトルエリアの表示
			UtilityFunc.SetLayerRecursively( Field.Instance.m_OldBulletArea, LayerMask.NameToLayer("BattleTop") );

			m_PowerEffect.SetRenderEnable( true );
			m_PowerEffect.SetAlpha(1.0f);
			m_PowerEffect.LoopPlay( 0, 50, 24 );

			// The play player's side sees attack success or failure; the other side sees defence
			// failure or success for the same outcome.
			if(IsAttackSuccess()){	m_AttackResultEffect = is_play_player ? m_AttackResultEffects[(int)ATK_RESULT.ATK_SUCCESS] : m_AttackResultEffects[(int)ATK_RESULT.DEF_FAILURE];	}
			else				 {	m_AttackResultEffect = is_play_player ? m_AttackResultEffects[(int)ATK_RESULT.ATK_FAILURE] : m_AttackResultEffects[(int)ATK_RESULT.DEF_SUCCESS];	}

			if( IsAttackSuccess() )
			{
				// Flags a deciding blow ahead of the animation: the target is a hero and life
				// count minus strike is 0 or less. For example, 2 life with strike 2 gives 0.
				if( m_CurrentPlayer.TargetCard != null
					&& m_CurrentPlayer.AttackCard != null
					&& m_CurrentPlayer.TargetCard.Position == CardInfo.POSITION.HERO
					&& (m_TargetPlayer.LifeCard.Count - m_CurrentPlayer.AttackStrike) <= 0 )
				{
					Setting.Instance.m_IsJudege = true;
				}
			}

			// 攻撃失敗した場合
			if( m_CurrentPlayer.ReqAttackInvalid == true )
			{
				// An invalidated attack skips the power display and the attack. It hides the
				// overlay and the effect, clears the battle flags, refreshes card parameters and
				// jumps to BULLET_TO_ENERGY; BATTLE_END_SKILL later clears ReqAttackInvalid.
				Field.Instance.m_TargetArrow.ArrowEnable( false );
				m_FieldUI.SetBattleFadeActive( false );
				m_PowerEffect.SetRenderEnable( false );
				m_StateInfo.IsBattleFlag = false;
				m_StateInfo.IsCombo = false;
				m_StateInfo.IsBattleChange = false;
				for( int i = 0; i < m_CurrentPlayer.HandCard.Count; i++ )
				{
					m_CurrentPlayer.HandCard[i].IsUpdateParam = true;
				}
				for( int i = 0; i < m_CurrentPlayer.CharacterCard.Count; i++ )
				{
					m_CurrentPlayer.CharacterCard[i].IsUpdateParam = true;
				}
				for( int i = 0; i < m_TargetPlayer.HandCard.Count; i++ )
				{
					m_TargetPlayer.HandCard[i].IsUpdateParam = true;
				}
				for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
				{
					m_TargetPlayer.CharacterCard[i].IsUpdateParam = true;
				}
				m_State = STATE.BULLET_TO_ENERGY;
			}
			else
			{
				m_State = STATE.POWER_EFFECT_IN;
			}
			// MAIN follows this phase unless End finds the target's life at zero or below.
			m_NextPhase = StateInfo.PHASE.MAIN;

			return true;
		}

		// Update is called once per frame
		public override bool Update( bool next = false )
		{
			// ret becomes true only in END, or in ATTACK_END_SKILL and ATTACK_END when the
			// target's life has reached zero or below.
			bool ret = false;
			switch( m_State )
			{
			// パワー抽選エフェクトイン
			case STATE.POWER_EFFECT_IN:
				// パワー演出イン待ち
				if( m_PowerEffect.GetFrame() >= 8.0f )
				{
					// Waits for frame 8 of the power effect, then shows both large panels at full
					// alpha. It cancels any tweens still running on them first.
					for( int i = 0; i < Field.Instance.m_PowerParamLarge.Length; i++ )
					{
						Field.Instance.m_PowerParamLarge[i].SetRenderEnable( true );
						Field.Instance.m_PowerParamLarge[i].SetAlpha( 1.0f );
						Field.Instance.m_PowerParamLarge[i].SetSortingLayer( "Top" );
						LeanTween.cancel( Field.Instance.m_PowerParamLarge[i].gameObject );
					}
					// Panel 0 shows the attacker's total when IsPlayPlayer is true and the
					// defender's total otherwise, so the panels swap roles with the turn.
					if( m_StateInfo.IsPlayPlayer() )
					{
						Field.Instance.m_PowerParamLarge[0].SetNumber( m_TotalAttackPower );
						Field.Instance.m_PowerParamLarge[1].SetNumber( m_TotalTargetPower );
					}
					else
					{
						Field.Instance.m_PowerParamLarge[0].SetNumber( m_TotalTargetPower );
						Field.Instance.m_PowerParamLarge[1].SetNumber( m_TotalAttackPower );
					}
					Vector3 pos_l	= new Vector3( Field.Instance.m_PowerParamLarge[0].transform.localPosition.x, PowerParamLargeY, -210.0f );
					Vector3 pos_r	= new Vector3( Field.Instance.m_PowerParamLarge[1].transform.localPosition.x, PowerParamLargeY, -210.0f );
					Field.Instance.m_PowerParamLarge[0].transform.localPosition	= pos_l;
					Field.Instance.m_PowerParamLarge[1].transform.localPosition	= pos_r;
					Field.Instance.m_PowerParamLarge[0].transform.localScale	= new Vector3(0.7f, 0.7f, 0.7f);
					Field.Instance.m_PowerParamLarge[1].transform.localScale	= new Vector3(0.7f, 0.7f, 0.7f);
					// The anchors face the centre, so numbers of any length grow outward from the
					// middle.
					Field.Instance.m_PowerParamLarge[0].SetAnchor( TextAnchor.MiddleRight );
					Field.Instance.m_PowerParamLarge[1].SetAnchor( TextAnchor.MiddleLeft );
					// Only panel 0's tween advances the state. Its callback runs on a later frame,
					// so the POWER_WAIT set below does not overwrite POWER_SCALE.
					LeanTween.moveLocal( Field.Instance.m_PowerParamLarge[0].gameObject, new Vector3(-40.0f, pos_l.y, pos_l.z), 0.5f ).setEase( LeanTweenType.easeOutElastic ).setOnComplete( () =>
					{
						m_State = STATE.POWER_SCALE;
					} );
					LeanTween.moveLocal( Field.Instance.m_PowerParamLarge[1].gameObject, new Vector3(40.0f, pos_r.y, pos_r.z), 0.5f ).setEase( LeanTweenType.easeOutElastic );
					m_AttackResultEffect.transform.localPosition		= DefaultEffectPos;
					m_AttackResultEffect.SetRenderEnable( true );
					m_AttackResultEffect.SetAlpha(1.0f);
					m_AttackResultEffect.LoopPlay( 0, 109, 91 );
					DSM.Play("SE", "51_CompPower");
					m_State = STATE.POWER_WAIT;
				}
				break;
			case STATE.POWER_SCALE:
				// An open tutorial dialog holds the phase in this state without starting any
				// tweens.
				if (IsTutorialDialog())
				{
					break;
				}
				// Both panels narrow to 0.6 on X; the state moves on when panel 0's scale tween
				// ends.
				LeanTween.scaleX( Field.Instance.m_PowerParamLarge[0].gameObject, 0.6f, 0.3f ).setEase( LeanTweenType.easeOutCirc ).setOnComplete( () =>
				{
					m_State = STATE.POWER_JUDGE;
				} );
				LeanTween.moveX( Field.Instance.m_PowerParamLarge[0].gameObject, 0.0f, 0.3f ).setEase( LeanTweenType.easeOutCirc );
				LeanTween.scaleX( Field.Instance.m_PowerParamLarge[1].gameObject, 0.6f, 0.3f ).setEase( LeanTweenType.easeOutCirc );
				LeanTween.moveX( Field.Instance.m_PowerParamLarge[1].gameObject, 40.0f, 0.3f ).setEase( LeanTweenType.easeOutCirc );
				m_State = STATE.POWER_WAIT;
				break;
			case STATE.POWER_JUDGE:
				LeanTween.cancel( Field.Instance.m_PowerParamLarge[0].gameObject );
				LeanTween.cancel( Field.Instance.m_PowerParamLarge[1].gameObject );
				// winner and loser are derived from IsAttackSuccess and IsPlayPlayer. They are
				// used as indices into the large panels and, through PowerParamColor, into the
				// PowerParam and StrikeParam arrays.
				Defines.PLAYER winner;
				Defines.PLAYER loser;
				if( m_StateInfo.IsPlayPlayer() )
				{
					winner	= IsAttackSuccess() ? Defines.PLAYER.OPPONENT	: Defines.PLAYER.PLAY;
					loser	= IsAttackSuccess() ? Defines.PLAYER.PLAY	: Defines.PLAYER.OPPONENT;
				}
				else
				{
					winner	= IsAttackSuccess() ? Defines.PLAYER.PLAY	: Defines.PLAYER.OPPONENT;
					loser	= IsAttackSuccess() ? Defines.PLAYER.OPPONENT	: Defines.PLAYER.PLAY;
				}
				// PowerParamColor receives the winner index through setOnUpdateParam and tweens
				// that side's grey from 0.5 to 0.1 on the large panel and on the small power and
				// strike numbers.
				LeanTween.value( Field.Instance.m_PowerParamLarge[(int)winner].gameObject, 0.5f, 0.1f, 0.8f ).setOnUpdate( PowerParamColor, null ).setOnUpdateParam( (int)winner ).setEase( LeanTweenType.easeInOutExpo );
				LeanTween.scale( Field.Instance.m_PowerParamLarge[(int)winner].gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.8f ).setEase( LeanTweenType.easeInOutElastic );
				// winner is compared with enum value 0, the first panel, which moves to x -110;
				// the other panel moves to x 110.
				if( winner == 0 )
				LeanTween.moveLocal( Field.Instance.m_PowerParamLarge[(int)winner].gameObject, new Vector3(-110.0f, PowerParamLargeY, -210.0f), 0.8f ).setEase( LeanTweenType.easeInOutElastic );
				else
				LeanTween.moveLocal( Field.Instance.m_PowerParamLarge[(int)winner].gameObject, new Vector3(110.0f, PowerParamLargeY, -210.0f), 0.8f ).setEase( LeanTweenType.easeInOutElastic );
				// Moves the loser panel 60 units for each character past 5. A 7-character text
				// gives 2, so x is 120 for panel 0 or -120 for panel 1; 5 characters or fewer give
				// 0.
				int loser_text_len = Math.Max( Field.Instance.m_PowerParamLarge[(int)loser].GetText().Length - 5, 0 );
				LeanTween.scale( Field.Instance.m_PowerParamLarge[(int)loser].gameObject, new Vector3(0.8f, 0.8f, 0.8f), 0.8f ).setEase( LeanTweenType.easeInOutElastic );
				
				// The loser panel's move completion sets POWER_OUT.
				if( loser == 0 )
				{
					LeanTween.moveLocal( Field.Instance.m_PowerParamLarge[(int)loser].gameObject, new Vector3(loser_text_len * 60.0f, PowerParamLargeY, -210.0f), 0.8f ).setEase( LeanTweenType.easeInOutElastic ).setOnComplete( () =>
					{
						m_State = STATE.POWER_OUT;
					} );
				}
				else
				{
					LeanTween.moveLocal( Field.Instance.m_PowerParamLarge[(int)loser].gameObject, new Vector3(-loser_text_len * 60.0f, PowerParamLargeY, -210.0f), 0.8f ).setEase( LeanTweenType.easeInOutElastic ).setOnComplete( () =>
					{
						m_State = STATE.POWER_OUT;
					} );
				}

				m_PowerParamEffect.transform.localPosition = loser == 0 ? LeftParamEffectPos : RightParamEffectPos;
				// A 0.4 s value tween with no update handler acts as a delay before the loser-side
				// effect is shown and replayed.
				LeanTween.value( Field.Instance.m_PowerParamLarge[(int)loser].gameObject, 0.0f, 1.0f, 0.4f ).setOnComplete( () =>
				{
					m_PowerParamEffect.SetRenderEnable( true );
					m_PowerParamEffect.ResetPlay(false);
				} );
				m_State = STATE.POWER_WAIT;
				break;
			case STATE.POWER_OUT:
				// Every exit tween waits the same 0.4 s, so the result stays on screen briefly
				// after POWER_JUDGE.
				float delay = 0.4f;
				// Cancels the judge tweens still running, so they do not fight the exit moves.
				for( int i = 0; i < Field.Instance.m_PowerParamLarge.Length; i++ )
				{
					LeanTween.cancel(Field.Instance.m_PowerParamLarge[i].gameObject);
				}

				// The panels slide half a screen width off each side; panel 0's completion hides
				// it and advances to POWER_END_SKILL.
				LeanTween.moveLocal( Field.Instance.m_PowerParamLarge[0].gameObject, new Vector3(-(Screen.width * 0.5f), PowerParamLargeY, -210.0f), 0.3f ).setDelay( delay ).setOnComplete( () =>
				{
					Field.Instance.m_PowerParamLarge[0].SetRenderEnable( false );
					m_State = STATE.POWER_END_SKILL;
				} );
				LeanTween.moveLocal( Field.Instance.m_PowerParamLarge[1].gameObject, new Vector3((Screen.width * 0.5f), PowerParamLargeY, -210.0f), 0.3f ).setDelay( delay ).setOnComplete( () =>
				{
					Field.Instance.m_PowerParamLarge[1].SetRenderEnable( false );
				} );
				LeanTween.value( m_PowerEffect.gameObject, 1.0f, 0.0f, 0.3f ).setDelay( delay ).setEase( LeanTweenType.linear ).setOnUpdate( m_PowerEffect.SetAlpha ).setOnComplete( () =>
				{
					m_PowerEffect.SetRenderEnable( false );
				} );
				LeanTween.moveX( m_AttackResultEffect.gameObject, 900.0f, 0.4f ).setDelay( delay ).setEase( LeanTweenType.linear );
				// The result effect fades in 0.2 s while it moves for 0.4 s; its fade completion
				// also hides the loser-side effect.
				LeanTween.value( m_AttackResultEffect.gameObject, 1.0f, 0.0f, 0.2f ).setDelay( delay ).setEase( LeanTweenType.linear ).setOnUpdate( m_AttackResultEffect.SetAlpha ).setOnComplete( () =>
				{
					m_AttackResultEffect.SetRenderEnable( false );
					m_PowerParamEffect.SetRenderEnable(false);
				} );
				m_State = STATE.POWER_WAIT;
				break;

			// スキル
			case STATE.POWER_END_SKILL:
				// With a pending skill, the overlay fades out first. The skill starts only in the
				// fade callback, which also puts the bullet area and bullet cards back on Default;
				// POWER_END_SKILL_FADE idles meanwhile. Without a skill, the flow goes straight to
				// POWER_END.
				if( m_SkillFlow.CheckSkill( m_StateInfo, m_CurrentPlayer, m_TargetPlayer ) )
				{
					float start_alpha	= Defines.FADE_ALPHA;
					float end_alpha		= 0.0f;
					float time			= 0.4f;
					if (Setting.Instance.m_EffectID[(int)m_CurrentPlayerType] == "6")
					{
						if (m_CurrentPlayer.AttackCard != null)
						{
							if (m_CurrentPlayer.AttackCard.IsEvert() && IsAttackSuccess())
							{
								start_alpha		= 0.2f;
								end_alpha		= 0.0f;
								time			= 0.4f;
							}
						}
					}
					LeanTween.value( m_Root, start_alpha, end_alpha, time ).setOnUpdate( m_FieldUI.SetBattleFadeAlpha ).setOnComplete( () =>
					{
						m_FieldUI.SetBattleFadeActive( false );
						m_SkillFlow.AutoStart();
						UtilityFunc.SetLayerRecursively( Field.Instance.m_OldBulletArea, LayerMask.NameToLayer( "Default" ) );
						for( int i = 0; i < m_AttackBulletCard.Count; i++ )
						{
							m_AttackBulletCard[i].SetLayer( LayerMask.NameToLayer( "Default" ) );
						}
						for( int i = 0; i < m_TargetBulletCard.Count; i++ )
						{
							m_TargetBulletCard[i].SetLayer( LayerMask.NameToLayer( "Default" ) );
						}
						m_State = STATE.POWER_END_SKILL_WAIT;
					} );
					m_State = STATE.POWER_END_SKILL_FADE;
				}
				else
				{
					m_State = STATE.POWER_END;
				}
				break;

			// スキル終了待ち
			case STATE.POWER_END_SKILL_WAIT:
				// After the skill reports done, the layers and the overlay are restored in the
				// reverse order of POWER_END_SKILL, and the fade-in callback sets POWER_END.
				if( m_SkillFlow != null && m_SkillFlow.Update( this ) )
				{
					m_SkillFlow.End();
					UtilityFunc.SetLayerRecursively( Field.Instance.m_OldBulletArea, LayerMask.NameToLayer( "BattleTop" ) );
					for( int i = 0; i < m_AttackBulletCard.Count; i++ )
					{
						m_AttackBulletCard[i].SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
					}
					for( int i = 0; i < m_TargetBulletCard.Count; i++ )
					{
						m_TargetBulletCard[i].SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
					}

					float start_alpha	= 0.0f;
					float end_alpha		= Defines.FADE_ALPHA;
					float time			= 0.4f;
					m_FieldUI.SetBattleFadeActive( true );
					// The start alpha is applied before the tween, so the overlay begins from it.
					m_FieldUI.SetBattleFadeAlpha( start_alpha );
					if (Setting.Instance.m_EffectID[(int)m_CurrentPlayerType] == "6")
					{
						if (m_CurrentPlayer.AttackCard != null)
						{
							if (m_CurrentPlayer.AttackCard.IsEvert() && IsAttackSuccess())
							{
								start_alpha = 0.0f;
								end_alpha = 0.2f;
								time = 0.4f;
							}
						}
					}
					LeanTween.value( m_Root, start_alpha, end_alpha, time ).setOnUpdate( m_FieldUI.SetBattleFadeAlpha ).setOnComplete( () =>
					{
						m_State = STATE.POWER_END;
					} );
					m_State = STATE.POWER_END_SKILL_FADE;
				}
				break;

			// Idle state; tween callbacks move the phase on from here.
			case STATE.POWER_WAIT:
				break;

			// 勝敗確定後
			case STATE.POWER_END:
				// 攻撃対象がいなかった場合
				if( m_CurrentPlayer.AttackCard == null || m_CurrentPlayer.TargetCard == null )
				{
					// Without both cards there is nothing to fire at, so the effect states are
					// skipped; ATTACK_EFFECT and ATTACK_WAIT rely on both cards being present.
					m_State = STATE.ATTACK;
				}
				// 攻撃対象がいる場合
				else
				{
					m_State = STATE.ATTACK_EFFECT;
				}
				break;

			//////////////////////////////////////////////////////
			// 攻撃
			//////////////////////////////////////////////////////
			// 攻撃エフェクト
			case STATE.ATTACK_EFFECT:
				// A winning IsEvert attack card fires the per-player launcher and plays its sound
				// schedule. Every other attack, including a losing IsEvert one, uses the common
				// launcher, whose last argument is true when the attack fails.
				if (m_CurrentPlayer.AttackCard.IsEvert() && IsAttackSuccess())
				{
					CardInfo target_info = m_CurrentPlayer.TargetCard.Card.Info;
					Field.Instance.m_KidanLauncherK[(int)m_CurrentPlayerType].Fire(m_CurrentPlayer.AttackCard.Card.transform, target_info.Card.transform, false);
					PlayEffectSE((int)m_CurrentPlayerType);
					m_IsDecLifeAnim = false;
				}
				else
				{
					Field.Instance.m_KidanLauncher.Fire( m_CurrentPlayer.AttackCard.Card.transform, m_CurrentPlayer.TargetCard.Card.transform, IsAttackSuccess() ? false : true );

					// 攻撃対象がヒーローだった場合はライフが減る前に演出終了待ちが入るため振動しない
					if( m_CurrentPlayer.TargetCard.Position == CardInfo.POSITION.HERO
						&& IsAttackSuccess() )
					{
						// False makes ATTACK_WAIT hold until the hero's life counter animation has
						// stopped; true lets it leave as soon as the effect and the quake end.
						m_IsDecLifeAnim = false;
					}
					else
					{
						m_IsDecLifeAnim = true;
					}

					DSM.Play("SE", "28_attack");
				}

				// BTL_EFFECT marks both cards while the effect plays; ATTACK_WAIT clears it.
				m_CurrentPlayer.AttackCard.SetState( CardInfo.STATE.BTL_EFFECT, true );
				m_CurrentPlayer.TargetCard.SetState( CardInfo.STATE.BTL_EFFECT, true );
				// Cleared before any hit arrives; CalcLifeDamage sets it when a hit reaches the
				// hero.
				m_DecTargetLife = 0;

				m_State = STATE.ATTACK_WAIT;
				break;
			// 攻撃エフェクト終了待ち
			case STATE.ATTACK_WAIT:
				if (IsTutorialDialog())
				{
					break;
				}

				// Waits on whichever launcher ATTACK_EFFECT fired, chosen by the same condition.
				bool effect_end_wait = false;
				if (m_CurrentPlayer.AttackCard.IsEvert() && IsAttackSuccess())
				{
					if (!Field.Instance.m_KidanLauncherK[(int)m_CurrentPlayerType].IsCompleted())
					{
						effect_end_wait = true;
					}
				}
				else if( !Field.Instance.m_KidanLauncher.IsCompleted() )
				{
					effect_end_wait = true;
				}

				if( effect_end_wait == false )
				{
					// A pending life counter wait ends once the target hero's player type has no
					// life decrease animation playing.
					if( (m_IsDecLifeAnim == false)
						&& (m_FieldUI.IsLifeDecAnimPlaying( m_TargetPlayer.HeroCard.PlayerType ) == false) )
					{
						m_IsDecLifeAnim = true;
					}

					// The phase leaves only after the shake has also ended; the quake is reset so
					// it does not carry into later states.
					if( m_QuakeParam.IsEnd() && m_IsDecLifeAnim )
					{
						m_CurrentPlayer.AttackCard.SetState( CardInfo.STATE.BTL_EFFECT, false );
						m_CurrentPlayer.TargetCard.SetState( CardInfo.STATE.BTL_EFFECT, false );
						m_QuakeParam.Reset();
						m_State = STATE.ATTACK;
					}
				}
				break;
			// 攻撃
			case STATE.ATTACK:
				// Fades the overlay out from the same strength it faded in to; the completion
				// hides the overlay, which ATTACK_END_SKILL waits for.
				switch (Setting.Instance.m_EffectID[(int)m_CurrentPlayerType])
				{
				case "6":
					if (m_CurrentPlayer.AttackCard != null)
					{
						if (m_CurrentPlayer.AttackCard.IsEvert() && IsAttackSuccess())
						{
							LeanTween.value(m_Root, 0.2f, 0.0f, 0.4f).setOnUpdate(m_FieldUI.SetBattleFadeAlpha).setOnComplete(() => { m_FieldUI.SetBattleFadeActive(false); });
							break;
						}
					}
					LeanTween.value(m_Root, Defines.FADE_ALPHA, 0.0f, 0.4f).setOnUpdate(m_FieldUI.SetBattleFadeAlpha).setOnComplete(() => { m_FieldUI.SetBattleFadeActive(false); });
					break;

				default:
					LeanTween.value(m_Root, Defines.FADE_ALPHA, 0.0f, 0.4f).setOnUpdate(m_FieldUI.SetBattleFadeAlpha).setOnComplete(() => { m_FieldUI.SetBattleFadeActive(false); });
					break;
				}

				bool is_attack_script_end = false;
				if( IsAttackSuccess() )
				{
					// 攻撃対象がいない
					// バレットゾーン
					if( m_CurrentPlayer.TargetCard == null
						|| (m_CurrentPlayer.TargetCard != null && m_CurrentPlayer.TargetCard.Position == CardInfo.POSITION.CHARACTER) )
					{
						// A winning attack on a character breaks it into the drop pile, unless it
						// has KO_DISABLED, in which case it takes one barricade damage instead.
						// Either callback sets ATTACK_END_SKILL while MOVE_WAIT, which has no
						// case, idles.
						if( m_CurrentPlayer.TargetCard != null )
						{
							if( m_CurrentPlayer.TargetCard.IsState(CardInfo.STATE.KO_DISABLED) == false )
							{
								// Counted before the break, so the drop counter tweens from the
								// old count to the new one.
								int drop_count = m_TargetPlayer.DropCard.Count;
								m_TargetPlayer.ToMoveCardBreak( m_CurrentPlayer.TargetCard );
								Field.Instance.DropParamUpdateTween( (int)m_CurrentPlayer.TargetCard.PlayerType, drop_count, m_TargetPlayer.DropCard.Count, () =>
								{
									m_State = STATE.ATTACK_END_SKILL;
								}, 0.2f );
								m_State = STATE.MOVE_WAIT;
							}
							else
							{
								m_CurrentPlayer.TargetCard.BarricadeDamage( 1, 0.0f, Defines.BARRICADE_BREAK_TIME, () =>
								{
									m_State = STATE.ATTACK_END_SKILL;
								} );
								m_State = STATE.MOVE_WAIT;
							}
						}
						else
						{
							m_State = STATE.ATTACK_END_SKILL;
						}
						is_attack_script_end = true;
					}
					// 攻撃対象がいるとき
					else
					{
						// Other targets, such as a hero, are only marked to move back; the hit
						// callbacks handle hero life loss.
						m_CurrentPlayer.TargetCard.SetState( CardInfo.STATE.MOVE, true );
						m_State = STATE.ATTACK_END_SKILL;
					}
				}
				else
				{
					// 攻撃対象がいるとき
					if( m_CurrentPlayer.TargetCard != null )
					{
						// On a lost attack, TARGET_MOVE_WAIT waits for the target and the life
						// cards to stop moving, then goes to ATTACK_END_SKILL.
						m_CurrentPlayer.TargetCard.SetState( CardInfo.STATE.MOVE, true );
					}
					m_State = STATE.TARGET_MOVE_WAIT;
					m_NextState = STATE.ATTACK_END_SKILL;
				}
				if( m_CurrentPlayer.TargetCard != null )
				{
					m_CurrentPlayer.TargetCard.SetState( CardInfo.STATE.ATTACK, false );
					m_CurrentPlayer.TargetCard.SetState( CardInfo.STATE.SELECT, false );
				}
				// Lays out both sides' character rows again, clears the battle flags and marks
				// every hand and character card to refresh its parameters.
				m_CurrentPlayer.RefreshPosition( CardInfo.POSITION.CHARACTER );
				m_TargetPlayer.RefreshPosition( CardInfo.POSITION.CHARACTER );
				m_StateInfo.IsBattleFlag = false;
				m_StateInfo.IsCombo = false;
				m_StateInfo.IsBattleChange = false;
				for( int i = 0; i < m_CurrentPlayer.HandCard.Count; i++ )
				{
					m_CurrentPlayer.HandCard[i].IsUpdateParam = true;
				}
				for( int i = 0; i < m_CurrentPlayer.CharacterCard.Count; i++ )
				{
					m_CurrentPlayer.CharacterCard[i].IsUpdateParam = true;
				}
				for( int i = 0; i < m_TargetPlayer.HandCard.Count; i++ )
				{
					m_TargetPlayer.HandCard[i].IsUpdateParam = true;
				}
				for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
				{
					m_TargetPlayer.CharacterCard[i].IsUpdateParam = true;
				}
				break;

			// 攻撃終了スキル
			case STATE.ATTACK_END_SKILL:
				// Waits until the fade-out started in ATTACK has hidden the overlay.
				if( m_FieldUI.IsBattleFadeActive() )
				{
					break;
				}

				// All battle cards return to the Default layer before any skill runs.
				UtilityFunc.SetLayerRecursively( Field.Instance.m_OldBulletArea, LayerMask.NameToLayer( "Default" ) );
				if( m_CurrentPlayer.AttackCard != null )
				{
					m_CurrentPlayer.AttackCard.Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
				}
				if( m_CurrentPlayer.TargetCard != null )
				{
					m_CurrentPlayer.TargetCard.Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
				}
				for( int i = 0; i < m_AttackBulletCard.Count; i++ )
				{
					m_AttackBulletCard[i].SetLayer( LayerMask.NameToLayer( "Default" ) );
				}
				for( int i = 0; i < m_TargetBulletCard.Count; i++ )
				{
					m_TargetBulletCard[i].SetLayer( LayerMask.NameToLayer( "Default" ) );
				}

				// ライフが0枚以下
				if( m_TargetLife <= 0 )
				{
					// Life at zero or below ends the phase here, skipping skills and the return
					// moves; End then returns JUDGE.
					ret = true;
				}
			// スキル
				else if( m_SkillFlow.CheckSkill( m_StateInfo, m_CurrentPlayer, m_TargetPlayer ) )
				{
					m_SkillFlow.AutoStart();
					m_State = STATE.ATTACK_END_SKILL_WAIT;
				}
				else
				{
					m_State = STATE.ATTACK_END;
				}
				break;
			// 攻撃終了スキル
			case STATE.ATTACK_END_SKILL_WAIT:
				// Polls the running skill each frame until it reports done.
				if( m_SkillFlow != null && m_SkillFlow.Update( this ) )
				{
					m_SkillFlow.End();
					m_State = STATE.ATTACK_END;
				}
				break;
			// 攻撃終了フェース
			case STATE.ATTACK_END:
				// ライフが0枚以下
				if( m_TargetLife <= 0 )
				{
					ret = true;
				}
				else
				{
					// バトル終了後の移動
					if( m_CurrentPlayer.TargetCard != null )
					{
						// Both battle cards move back to their places; ATTACK_MOVE_WAIT holds
						// until both finish, then goes to BULLET_TO_ENERGY.
						m_CurrentPlayer.TargetCard.SetState( CardInfo.STATE.MOVE, true );
					}
					if( m_CurrentPlayer.AttackCard != null )
					{
						m_CurrentPlayer.AttackCard.SetState( CardInfo.STATE.MOVE, true );
						m_CurrentPlayer.AttackCard.SetState( CardInfo.STATE.ATTACK, false );
						m_CurrentPlayer.AttackCard.SetState( CardInfo.STATE.SELECT, false );
					}
					m_State = STATE.ATTACK_MOVE_WAIT;
					m_NextState = STATE.BULLET_TO_ENERGY;
				}
				break;
			//////////////////////////////////////////////////////
			// 攻撃終了別処理
			//////////////////////////////////////////////////////
			// プレイヤーバレットをエネルギーへ
			case STATE.BULLET_TO_ENERGY:
				if (IsTutorialDialog())
				{
					break;
				}

				// Cancels any running tween on the old battle area before fading its frame from 1
				// to 0.
				LeanTween.cancel(Field.Instance.m_OldBulletArea.gameObject);
				LeanTween.value( Field.Instance.m_OldBulletArea.gameObject, 1.0f, 0.0f, 0.3f ).setEase(LeanTweenType.linear).setOnUpdate( Field.Instance.BattleAreaFrameAlpha );
				// Each side's bullets go to the drop pile. Either completion callback jumps to
				// FORMATION_RETURN, but only if the state has not passed it, so the later callback
				// does nothing once the flow has moved on.
				MoveBulletDrop( m_CurrentPlayer, () =>
				{
					if( m_State < STATE.FORMATION_RETURN )
					{
						m_State = STATE.FORMATION_RETURN;
					}
				} );
				MoveBulletDrop( m_TargetPlayer, () =>
				{
					if( m_State < STATE.FORMATION_RETURN )
					{
						m_State = STATE.FORMATION_RETURN;
					}
				} );
				// With bullets on either side, MOVE_WAIT idles until a callback fires; with none,
				// BULLET_MOVE_WAIT checks the empty lists and moves on.
				if( m_CurrentPlayer.BulletCard.Count > 0 || m_TargetPlayer.BulletCard.Count > 0 )
				{
					m_State = STATE.MOVE_WAIT;
				}
				else
				{
					m_State = STATE.BULLET_MOVE_WAIT;
					m_NextState = STATE.FORMATION_RETURN;
				}
				break;
			case STATE.ATTACK_MOVE_WAIT:
				// A missing card counts as not moving; the wait ends when neither card has the
				// MOVE state.
				bool is_attack_move = true;
				if( m_CurrentPlayer.AttackCard != null )
				{
					if( !m_CurrentPlayer.AttackCard.IsState( CardInfo.STATE.MOVE ) )
					{
						is_attack_move = false;
					}
				}
				else
				{
					is_attack_move = false;
				}
				bool is_target_move = true;
				if( m_CurrentPlayer.TargetCard != null )
				{
					if( !m_CurrentPlayer.TargetCard.IsState( CardInfo.STATE.MOVE ) )
					{
						is_target_move = false;
					}
				}
				else
				{
					is_target_move = false;
				}
				if( ( !is_target_move ) && ( ! is_attack_move ) )
				{
					m_State = m_NextState;
				}
				break;
			case STATE.TARGET_MOVE_WAIT:
				bool is_target_move2 = true;
				if( m_CurrentPlayer.TargetCard != null )
				{
					if( !m_CurrentPlayer.TargetCard.IsState( CardInfo.STATE.MOVE ) )
					{
						is_target_move2 = false;
					}
				}
				else
				{
					is_target_move2 = false;
				}
				// Also waits for the target's life cards to stop moving.
				if( ( !is_target_move2 ) && ( !IsCardMove( m_TargetPlayer.LifeCard ) ) )
				{
					m_State = m_NextState;
				}
				break;
			case STATE.BULLET_MOVE_WAIT:
				if( ( !IsCardMove( m_CurrentPlayer.BulletCard ) ) && ( !IsCardMove( m_TargetPlayer.BulletCard ) ) )
				{
					m_State = m_NextState;
				}
				break;

			// Ｚ式【陣形もどし】
			case STATE.FORMATION_RETURN:
				// Both player roots slide back to PLAYER_ROOT_X over 0.3 s. Only the first root's
				// completion advances to BATTLE_END_SKILL; FORMATION_RETURN_WAIT, which has no
				// case, idles until then.
				Field.Instance.m_IsPlayerRootChange = false;
				LeanTween.move(Field.Instance.m_PlayerRoot[0], new Vector3(Defines.PLAYER_ROOT_X, 0.0f, 0.0f), 0.3f).setOnComplete(() =>
				{
					m_State = STATE.BATTLE_END_SKILL;
				});
				LeanTween.move(Field.Instance.m_PlayerRoot[1], new Vector3(Defines.PLAYER_ROOT_X, 0.0f, 0.0f), 0.3f);
				m_State = STATE.FORMATION_RETURN_WAIT;
				break;

			// バトル終了後のスキル発動
			case STATE.BATTLE_END_SKILL:
				// An invalid attack ends here without after-battle skills, and the flag is cleared
				// so it does not carry into the next battle.
				if( m_CurrentPlayer.ReqAttackInvalid == true )
				{
					m_CurrentPlayer.ReqAttackInvalid = false;
					m_NextPhase = StateInfo.PHASE.MAIN;
					m_State = STATE.END;
				}
				else
				{
					if( m_CurrentPlayer.AttackCard != null )
					{
						m_CurrentPlayer.AttackCard.SetState( CardInfo.STATE.SELECT, false );
					}
					if( m_CurrentPlayer.TargetCard != null )
					{
						m_CurrentPlayer.TargetCard.SetState( CardInfo.STATE.SELECT, false );
					}
					// The references are dropped before the skill check, so END and End see no
					// attack or target card on this path.
					m_CurrentPlayer.AttackCard = null;
					m_CurrentPlayer.TargetCard = null;
					if( m_SkillFlow.CheckSkill( m_StateInfo, m_CurrentPlayer, m_TargetPlayer ) )
					{
						m_SkillFlow.AutoStart();
						m_State = STATE.BATTLE_END_SKILL_WAIT;
					}
					else
					{
						m_State = STATE.END;
					}
				}
				break;

			// バトル終了後のスキル発動待ち
			case STATE.BATTLE_END_SKILL_WAIT:
				if( m_SkillFlow != null && m_SkillFlow.Update( this ) )
				{
					m_SkillFlow.End();
					m_State = STATE.END;
				}
				break;

			// 終了
			case STATE.END:
				// An open tutorial dialog can hold the phase in END; CheckTutorialDialog allows
				// one to open only here and in BULLET_TO_ENERGY.
				if (IsTutorialDialog(-1))
				{
					break;
				}

				// ライフカードをレイヤーを戻す
				for( int i = 0; i < m_CurrentPlayer.DropCard.Count; i++ )
				{
					m_CurrentPlayer.DropCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
				}
				for( int i = 0; i < m_TargetPlayer.DropCard.Count; i++ )
				{
					m_TargetPlayer.DropCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
				}

				// 攻撃カードをレイヤーを戻す
				if( m_CurrentPlayer.AttackCard != null )
				{
					m_CurrentPlayer.AttackCard.Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
				}
				if( m_CurrentPlayer.TargetCard != null )
				{
					m_CurrentPlayer.TargetCard.Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
				}

				// 古いバトルエリアを非表示
				Field.Instance.m_OldBulletArea.SetActive(false);

				// The loop indexes m_StrikeParam and m_PowerParamLarge with m_PowerParam's length,
				// so all three arrays must have the same length. Colours go back to the 0.5 grey
				// that the PowerParamColor tween starts from.
				for( int i = 0; i < Field.Instance.m_PowerParam.Length; i++ )
				{
					Field.Instance.m_PowerParam[i].SetRenderEnable( false );
					Field.Instance.m_StrikeParam[i].SetRenderEnable( false );
					Field.Instance.m_PowerParamLarge[i].SetRenderEnable( false );
					Field.Instance.m_PowerParamLarge[i].SetColor( new Color( 0.5f, 0.5f, 0.5f, 1.0f ) );
					Field.Instance.m_PowerParam[i].SetColor( new Color( 0.5f, 0.5f, 0.5f, 1.0f ) );
					Field.Instance.m_StrikeParam[i].SetColor( new Color( 0.5f, 0.5f, 0.5f, 1.0f ) );
				}
				m_PowerEffect.SetRenderEnable( false );

				// エネルギーカードをレイヤーを戻す
				for( int i = 0; i < m_TargetPlayer.EnergyCard.Count; i++ )
				{
					// Renumbers the energy cards for layout: 3 cards get PosIndex 0, 1 and 2, each
					// with PosNum 3.
					m_TargetPlayer.EnergyCard[i].PosIndex	= i;
					m_TargetPlayer.EnergyCard[i].PosNum		= m_TargetPlayer.EnergyCard.Count;
					m_TargetPlayer.EnergyCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
				}
				// The bullet lists are emptied, so the next battle starts with none.
				m_TargetPlayer.BulletCard.Clear();
				for( int i = 0; i < m_CurrentPlayer.EnergyCard.Count; i++ )
				{
					m_CurrentPlayer.EnergyCard[i].PosIndex	= i;
					m_CurrentPlayer.EnergyCard[i].PosNum	= m_CurrentPlayer.EnergyCard.Count;
					m_CurrentPlayer.EnergyCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
				}
				m_CurrentPlayer.BulletCard.Clear();

				ret  = true;
				break;
			}

			// クエイク
			if( m_QuakeParam.IsParamSet() )
			{
				// The quake value is an x offset from m_TargetPos. It is applied after every
				// state, so the shake keeps running while the machine waits.
				float pos = m_QuakeParam.Update();
				if( m_CurrentPlayer.TargetCard != null )
				{
					m_CurrentPlayer.TargetCard.Card.transform.localPosition = new Vector3( m_TargetPos.x + pos, m_TargetPos.y, m_TargetPos.z );
				}
			}

			return ret;
		}

		// クラスのエンド
		public override StateInfo.PHASE End()
		{
			// Drops the per-battle references and lists, resets the quake, returns the old battle
			// area to Default and sets the target player's clock to the defence time.
			m_TargetPlayer					= null;
			m_CurrentPlayer.AttackCard		= null;
			m_CurrentPlayer.TargetCard		= null;
			m_TargetLifeCard.Clear();
			m_TargetBulletCard.Clear();
			m_AttackBulletCard.Clear();
			m_QuakeParam.Reset();
			UtilityFunc.SetLayerRecursively( Field.Instance.m_OldBulletArea, LayerMask.NameToLayer( "Default" ) );
			SingletonMonoBehaviour<ChessClock>.Instance.SetTime(m_TargetPlayerType, Defines.DEFENSE_ALLOTTED_TIME);
			// For example, 2 life with strike 3 leaves m_TargetLife at -1, so the next phase is
			// JUDGE.
			return m_TargetLife <= 0 ? StateInfo.PHASE.JUDGE : m_NextPhase;
		}

		// クラスのクリア 
		public override void Clear()
		{
			base.Clear();
		}

		// パワー勝敗結果のカラー処理
		private void PowerParamColor( float value, object index )
		{
			// index arrives boxed from setOnUpdateParam and is unboxed as int; value goes into all
			// three colour channels, which gives a grey.
			Field.Instance.m_PowerParamLarge[(int)index].SetColor( new Color( value, value, value, 1.0f ) );
			Field.Instance.m_PowerParam[(int)index].SetColor( new Color( value, value, value, 1.0f ) );
			Field.Instance.m_StrikeParam[(int)index].SetColor( new Color( value, value, value, 1.0f ) );
		}

		// 攻撃が成功したか
		private bool IsAttackSuccess()
		{
			// Ties go to the attacker: 5000 against 5000 counts as a success.
			return ( m_TotalAttackPower >= m_TotalTargetPower ) ? true : false;
		}
		
		// ヒーローへの攻撃でライフへのダメージが無効か
		private bool IsLifeNoDamage()
		{
			// Only a hero target can be protected; for a hero, the target player's flag decides.
			if( m_CurrentPlayer.TargetCard == null )
				return false;
			if( m_CurrentPlayer.TargetCard.Position != CardInfo.POSITION.HERO )
				return false;

			return m_TargetPlayer.IsLifeNoDamage;
		}

		private bool IsLifeCriticalDamage()
		{
			if( m_CurrentPlayer.AttackCard == null )
			{
				return false;
			}

			// Any running CRITICAL skill on the attack card sends the lost life cards to the drop
			// pile instead of the hand in CalcLifeDamage.
			foreach( var skill in m_CurrentPlayer.AttackCard.SkillList )
			{
				// クリティカル
				if( skill.GetSkillType() == SKILL_TYPE.CRITICAL )
				{
					DefaultCritical skill_critical = skill as DefaultCritical;
					if( skill_critical.IsRunning( m_CurrentPlayer, m_TargetPlayer ) )
					{
						return true;
					}
				}
			}

			return false;
		}

		// 衝突後のコールバック
		private void HitCallBack( KidanLauncher kidan, bool isLast )
		{
			// Same test as IsAttackSuccess; the quake strength and the sound depend on the result
			// and on whether this is the launcher's last hit.
			if( m_TotalAttackPower >= m_TotalTargetPower )
			{
				if(isLast)
				{
					DSM.Play("SE", "43_damage");
					m_QuakeParam.SetParam( 1.0f, 1.2f, 25.0f, 0.5f );
				}
				else
				{
					m_QuakeParam.SetParam( 0.5f, 1.5f, 20.0f, 1.0f );
				}
			}
			else
			{
				m_QuakeParam.SetParam( 0.5f, 1.5f, 10.0f, 1.0f );
				if(isLast)
				{
					DSM.Play("SE", "32_gurad");
				}
			}

			// A winning attack on a hero loses life here, on the hit, and not in the ATTACK state.
			if( IsAttackSuccess() && ( m_CurrentPlayer.TargetCard.Position == CardInfo.POSITION.HERO ) )
				CalcLifeDamage();
		}

		// 衝突後のコールバック
		private void HitCallBack_Kame( KidanLauncher kidan, bool isLast )
		{
			// The sound depends on the current player's effect ID; only the default branch starts
			// a quake.
			switch (Setting.Instance.m_EffectID[(int)m_CurrentPlayerType])
			{
			case "7":
				if (isLast)
				{
					DSM.Play("SE", "62_ExpKamehame");
				}
				else
				{
					DSM.Play("SE", "99_BojackExp");
				}
				break;

			default:
				DSM.Play("SE", "62_ExpKamehame");
				m_QuakeParam.SetParam(2.5f, 2.0f, 30.0f, 0.2f);
				break;
			}

			// With these launchers, life is lost only on the last hit.
			if( isLast && ( m_CurrentPlayer.TargetCard.Position == CardInfo.POSITION.HERO ) )
			{
				CalcLifeDamage();
			}
		}

		// ライフの移動を計算
		private void CalcLifeDamage()
		{
			// A protected hero loses no life, and m_TargetLife stays unchanged.
			if( IsLifeNoDamage() == true ) return;
			CardInfo.POSITION position = CardInfo.POSITION.HAND;
			if( IsLifeCriticalDamage() == true )
			{
				position = CardInfo.POSITION.DROP;
			}
			// For example, strike 3 against 2 life cards gives 2; the first 2 life cards get the
			// destination position and their index among the cards taken.
			m_DecTargetLife = Math.Min( m_CurrentPlayer.AttackStrike, m_TargetPlayer.LifeCard.Count );
			for( int i = 0; i < m_TargetPlayer.LifeCard.Count; i++ )
			{
				// 攻撃回数分だけ
				if( i >= m_CurrentPlayer.AttackStrike )
				{
					break;
				}
				m_TargetPlayer.LifeCard[i].Position	= position;
				m_TargetPlayer.LifeCard[i].PosIndex	= i;
				m_TargetPlayer.LifeCard[i].PosNum	= m_DecTargetLife;
			}
			// The life counter counts down 0.1 s per card taken, so 2 cards tween from 2 to 0 over
			// 0.2 s, with the hero's player type passed to SetLifeNumber.
			LTDescr decTween = LeanTween.value( m_Root, m_TargetPlayer.LifeCard.Count, m_TargetPlayer.LifeCard.Count - m_DecTargetLife, 0.1f * m_DecTargetLife );
			decTween.setOnUpdate( m_FieldUI.SetLifeNumber, null );
			decTween.setOnUpdateParam( m_TargetPlayer.HeroCard.PlayerType );
			decTween.setOnComplete( () =>
			{
				// 裏表によって、手札とドロップに分別する
				for( int i = m_TargetPlayer.LifeCard.Count - 1; i >= 0; i-- )
				{
					if( m_TargetPlayer.LifeCard[i].Position == CardInfo.POSITION.HAND )
					{
						m_TargetPlayer.HandCard.Add( m_TargetPlayer.LifeCard[i] );
						m_TargetPlayer.LifeCard.RemoveAt( i );
					}
					else if( m_TargetPlayer.LifeCard[i].Position == CardInfo.POSITION.DROP )
					{
						m_TargetPlayer.DropCard.Add( m_TargetPlayer.LifeCard[i] );
						m_TargetPlayer.LifeCard.RemoveAt( i );
					}
				}
				// 移動予約
				for( int i = 0; i < m_TargetPlayer.HandCard.Count; i++ )
				{
					// Every hand and drop card is renumbered, unhidden and set to move, not only
					// the new ones, so each pile lays out again with its new count.
					m_TargetPlayer.HandCard[i].PosIndex	= i;
					m_TargetPlayer.HandCard[i].PosNum	= m_TargetPlayer.HandCard.Count;
					m_TargetPlayer.HandCard[i].SetState( CardInfo.STATE.HIDE, false );
					m_TargetPlayer.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
				}
				for( int i = 0; i < m_TargetPlayer.DropCard.Count; i++ )
				{
					m_TargetPlayer.DropCard[i].PosIndex	= i;
					m_TargetPlayer.DropCard[i].PosNum	= m_TargetPlayer.DropCard.Count;
					m_TargetPlayer.DropCard[i].SetState( CardInfo.STATE.HIDE, false );
					m_TargetPlayer.DropCard[i].SetState( CardInfo.STATE.MOVE, true );
				}
			} );
			// Set at once, before the tween removes any cards, so it uses the life count from
			// before the hit. It can go below zero: 2 life minus strike 3 gives -1.
			m_TargetLife = m_TargetPlayer.LifeCard.Count - m_CurrentPlayer.AttackStrike;
		}

		private void PlayEffectSE(int player_type)
		{
			// Plays the sound schedule for the current player's effect ID, with delays in seconds
			// from this call. Some cases also schedule a quake through SetDelayTimeFunc, and IDs
			// without a case play nothing.
			switch (Setting.Instance.m_EffectID[(int)m_CurrentPlayerType])
			{
			case "1":
				DSM.Play("SE", "35_orastart2");
				DSM.PlayDelayed("SE", "56_KakuseiDemo", 1.3f, false);
				break;

			case "2":
				DSM.Play("SE", "35_orastart2");
				DSM.Play("SE", "20_skill_powerup");
				DSM.PlayDelayed("SE", "20_skill_powerup", 1.0f, false);
				DSM.PlayDelayed("SE", "56_KakuseiDemo", 2.5f, false);
				break;

			case "3":
				DSM.Play("SE", "20_skill_powerup");
				DSM.PlayDelayed("SE", "64_CardAppearRare", 1.5f, false);
				DSM.PlayDelayed("SE", "67_OpenCardNormal", 2.0f, false);
				break;

			case "5":
				DSM.PlayDelayed("SE", "87_DeathBallTame", 0.5f, false);
				DSM.PlayDelayed("SE", "88_DeathBallFire", 2.6f, false);
				DSM.PlayDelayed("SE", "67_OpenCardNormal", 3.0f, false);
				break;

			case "4":
				DSM.Play("SE", "89_FinalFlashTame");
				DSM.PlayDelayed("SE", "90_FinalFlashFire", 3.5f, false);
				Field.Instance.m_Parent.SetDelayTimeFunc(3.8f, () =>
				{
					m_QuakeParam.SetParam(2.0f, 2.5f, 15.0f, 0.15f);
				});
				break;

			case "6":
				DSM.Play("SE", "96_MetalCooler");
				break;

			case "7":
				DSM.Play("SE", "97_BojackTame");
				DSM.PlayDelayed("SE", "98_BojackFire", 2.5f, false);
				DSM.PlayDelayed("SE", "98_BojackFire", 3.2f, false);
				DSM.PlayDelayed("SE", "98_BojackFire", 3.9f, false);
				DSM.PlayDelayed("SE", "98_BojackFire", 4.6f, false);
				DSM.PlayDelayed("SE", "98_BojackFire", 5.3f, false);
				DSM.PlayDelayed("SE", "98_BojackFire", 6.6f, false);
				break;

			case "8":
				DSM.Play("SE", "105_PKH");
				break;

			case "9":
				DSM.PlayDelayed("SE", "97_BojackTame", 0.4f, false);
				DSM.PlayDelayed("SE", "56_KakuseiDemo", 2.0f, false);
				DSM.PlayDelayed("SE", "90_FinalFlashFire", 2.0f, false);
				break;

			case "10":
				DSM.Play("SE", "35_orastart2");
				DSM.Play("SE", "20_skill_powerup");
				DSM.Play("SE", "20_skill_powerup");
				DSM.PlayDelayed("SE", "56_KakuseiDemo", 1.5f, false);
				Field.Instance.m_Parent.SetDelayTimeFunc(1.8f, () =>
				{
					m_QuakeParam.SetParam(4.0f, 2.0f, 25.0f, 0.15f);
				});
				break;

			case "11":
				DSM.Play("SE", "89_FinalFlashTame");
				DSM.PlayDelayed("SE", "104_Kyoto", 1.8f, false);
				DSM.PlayDelayed("SE", "99_BojackExp", 2.2f, false);
				break;
			}
		}

		// チュートリアルダイアログを開く条件かどうか
		protected override bool CheckTutorialDialog(int step)
		{
			// A tutorial dialog may open only in BULLET_TO_ENERGY and END, and
			// SetUpResultTutorialDialog decides whether it does.
			switch (m_State)
			{
				case STATE.BULLET_TO_ENERGY:
				case STATE.END:
					return Field.Instance.m_ThinkingRoutineManager.SetUpResultTutorialDialog(m_CurrentPlayer);
				default:
					break;
			}
			return false;
		}

		// 詳細ダイアログが閉じてもいいかどうか
		protected override bool IsDetailDialogClose()
		{
			// Closing is refused only while a skill is updating, the clock is running and the play
			// player's time is counting; if any of these is false, the dialog may close.
			bool skill_dialog_close = m_SkillFlow.IsUpdatingSkill()
										&& SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == false
										&& SingletonMonoBehaviour<ChessClock>.Instance.GetCountPlayer() == Defines.PLAYER.PLAY;
			return skill_dialog_close == false;
		}
	};
}
