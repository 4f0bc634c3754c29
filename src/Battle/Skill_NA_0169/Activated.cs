/*
 * Runs a hero skill in the owner's main phase that offers two skill buttons. Button 1 powers up: a
 * battle character goes to drop through BattleToDrop, one card is drawn, field power rises by
 * POWER_UP_PARAM and a DoubleStrike skill is appended to this card, and Stop takes all of that
 * back. Button 2 summons: a hand card is brought to battle through HandToBattle, its skills are
 * lifted into m_TargetSkillList, one card is drawn, and interrupt skills may run. IsExecute later
 * gives the lifted skills back. On the other client, CONNECT_WAITING reads the choice from log
 * slots 3 to 5, and AIPlayLog fills those slots for the CPU.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Battle.Skill_NA_0169
{
	public class Activated : SkillBase
	{
		/// <summary>
		/// Log slots: 3 holds the chosen USE_SKILL_TYPE as an int, 4 the PosIndex of the battle
		/// character to drop, and 5 the hand PosIndex to summon. -1 in slot 4 or 5 means nothing
		/// was chosen.
		/// </summary>
		public enum SKILL_PARAM_SUB
		{
			SELECT_SKILL_NUM = 3,
			SELECT_BATTLE_DROP_INDEX = 4,
			SELECT_SUMMON_INDEX = 5,
		};

		/// <summary>
		/// These values are sent as ints in slot 3 (NONE 0, POWERUP 1, SUMMON 2), so reordering
		/// them changes what the other side reads.
		/// </summary>
		public enum USE_SKILL_TYPE
		{
			NONE,
			POWERUP,	
			SUMMON,		
		};

		private enum STATE
		{
			NONE,
			CONFIRM,
			CONFIRM_WAIT,
			SELECT_SKILL_POWERUP,
			POWERUP_BATTLE_TO_DROP,
			POWERUP_DRAW_CARD,
			POWERUP,
			SELECT_SKILL_SUMMON,
			SUMMON_SELECT_CARD,
			SUMMON_INVALID_SKILL,
			SUMMON_SKILL_DRAW_CARD,
			SKILL_CHECK,
			SKILL_UPDATE,
			CONNECT_WAITING,
			END,
		};

		// 定数

		private const int FONT_SIZE = 22;
		private const float FONT_LINE_SPACING = 0.7f;				// 文字の空白
		/// <summary>
		/// Added in POWERUP and subtracted in Stop with the same value.
		/// </summary>
		private const int POWER_UP_PARAM = 5000;					// パワー増減値
		/// <summary>
		/// Level filter for the summon when a battle slot is still free.
		/// </summary>
		private const int TARGET_COST = 2;
		private const int DRAW_NUM = 1;
		/// <summary>
		/// Highest AI score. The score tables count down from here, and unlisted SysIDs score 0.
		/// </summary>
		private const int MAX_SCORE = 10;

		// メンバ変数
		private BattleToDrop m_BattleToDrop = new BattleToDrop();
		private HandToBattle m_HandToBattle = new HandToBattle();
		private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();
		private SkillFlow	m_SkillFlow = new SkillFlow();

		private STATE m_State;      // スキルのState
		/// <summary>
		/// Outlives Update's return. IsExecute uses it to decide what to undo later, and Stop
		/// resets it to NONE.
		/// </summary>
		private USE_SKILL_TYPE m_Select_Type;
		/// <summary>
		/// Set when the power-up path is chosen. Stop undoes the power only when this is set and
		/// the type is still POWERUP.
		/// </summary>
		private bool m_IsExecute;
		private StateInfo m_StateInfo;
		/// <summary>
		/// Position of the appended DoubleStrike in Info.SkillList. Stop removes the skill at this
		/// index.
		/// </summary>
		private int m_AddDoubleStrikeIndex = 0;
		private Player m_CurrentPlayer = null;
		private Player m_TargetPlayer = null;
		/// <summary>
		/// Summoned card whose skills were lifted. It is set to null once they are given back.
		/// </summary>
		private CardInfo m_TargetCard = null;
		private List<SkillBase> m_TargetSkillList = null;


		/// <summary>
		/// Write-only. AIPlayLog branches on the value set here.
		/// </summary>
		public USE_SKILL_TYPE SelectType
		{
			set{ m_Select_Type = value; }
		}

		/// <summary>
		/// 生成
		/// </summary>
		public static SkillBase Create()
		{
			return new Activated();
		}

		/// <summary>
		/// スキルタイプ取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		/// <summary>
		/// スキル発動エフェクト再生
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		/// <summary>
		/// スキルを適用するか取得
		/// フェイズ以外での時間停止はしない
		/// </summary>
		public override bool IsPlayEffect()
		{
			return false;
		}

		/// <summary>
		/// 使用してるかチェック
		/// </summary>
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE ) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// 対象のタイミングかチェック
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			m_StateInfo = state_info;
			// Lifted skills are given back when the summoned card reaches an effect-exit position
			// or the turn ends. Each skill gets AlreadyDone before it is re-added.
			if( m_Select_Type == USE_SKILL_TYPE.SUMMON )
			{
				if( IsEffectExitPos( m_TargetCard ) && m_TargetCard != null )
				{
					for( int i = 0; i < m_TargetSkillList.Count; ++i ) {
						m_TargetSkillList[i].AlreadyDone();
						m_TargetCard.SkillList.Add( m_TargetSkillList[i] );
					}
					// Clearing m_TargetCard here keeps the turn-end block below from adding the
					// same skills a second time.
					m_TargetCard = null;
					m_Select_Type = USE_SKILL_TYPE.NONE;
				}
				if( IsEndTurn( state_info ) && m_TargetCard != null ) {
					for( int i = 0; i < m_TargetSkillList.Count; ++i ) {
						m_TargetSkillList[i].AlreadyDone();
						m_TargetCard.SkillList.Add( m_TargetSkillList[i] );
					}
					m_TargetCard = null;
					m_Select_Type = USE_SKILL_TYPE.NONE;
				}
			}
			else if( m_Select_Type == USE_SKILL_TYPE.POWERUP )
			{
				// A power-up lasts until the end of the turn, when Stop takes it back.
				if( IsEndTurn( state_info ) ) {
					Stop();
				}
			}

			if( m_State == STATE.NONE )
			{
				// 発動条件を満たしているか
				if (!IsEnableSkill(current_player, target_player)) {
					return SetReady(false);
				}
				// 自分のターンか
				if (!IsCurrentTurn(state_info, current_player)) {
					return SetReady(false);
				}
				// Mainフェイズか
				if( state_info.Phase != StateInfo.PHASE.MAIN ) {
					return SetReady(false);
				}
				// 主人公がいるか
				if (Info.Position != CardInfo.POSITION.HERO) {
					return SetReady(false);
				}
				return SetReady(true);
			}
			else {
				// ターン終了になったら強制終了
				if( !IsEndTurn( state_info ) ) {
					return SetReady( false );
				}
				return true;
			}
		}

		/// <summary>
		/// 開始
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE ) {
				this.PlayLogInfo = log;
				if( IsOperationPlayer( this.StateInfo, current_player ) ) {
					// 操作中
					m_State = STATE.CONFIRM;
				} else {
					// 相手の操作待ち
					m_State = STATE.CONNECT_WAITING;
				}
				// The ready flag is cleared once the skill has started.
				SetReady( false );
				return true;
			}
			// Reached while still running, at the turn end that IsExecute reports. The skill is
			// torn down instead of restarted.
			Stop();
			return false;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;

			switch( m_State )
			{
			case STATE.CONFIRM:
				if( !Field.Instance.m_FieldUI.IsFadeActive() ) {
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
				}

				// Old callbacks are dropped before the new ones below are attached.
				Field.Instance.m_FieldUI.SetSkillButton1CallBack( null );
				Field.Instance.m_FieldUI.SetSkillButton2CallBack( null );
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
				// 文字セット.
				Field.Instance.m_FieldUI.SetSkillButton1Text( StringTable.Instance.GetText( "Battle_Skill_0169_SelectSkill_1" ) );	// ---　使用
				Field.Instance.m_FieldUI.SetSkillButton2Text( StringTable.Instance.GetText( "Battle_Skill_0169_SelectSkill_2" ) );	// ---　使用

				// Records current_player for the later power-down. m_IsExecute is set already
				// here, before any card is dropped.
				Field.Instance.m_FieldUI.SetSkillButton1CallBack ( 
					() => {
							m_Select_Type = USE_SKILL_TYPE.POWERUP;
							m_CurrentPlayer = current_player;

							m_IsExecute = true;
							m_State = STATE.SELECT_SKILL_POWERUP;
					 }
				);

					// The summon path fades out first, since it uses the hand UI rather than the
					// confirm window.
					Field.Instance.m_FieldUI.SetSkillButton2CallBack ( 
					() => {
							Field.Instance.m_FieldUI.FadeOut ();
							m_Select_Type = USE_SKILL_TYPE.SUMMON;
							m_State = STATE.SELECT_SKILL_SUMMON;
					 }
				);

				// フォント変更.
				Field.Instance.m_FieldUI.SetSkillEffectConfirmActive( true, FONT_SIZE, FONT_LINE_SPACING );
				Field.Instance.m_FieldUI.SetConfirmWindowPos( Defines.CONFRIM_WIN_UP_Y );
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Skill_0169_AddSkillText" ) );	// 追加効果を選択してください.
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

				// CONFIRM_WAIT only reloads fonts. The button callbacks above are what move
				// m_State on.
				m_State = STATE.CONFIRM_WAIT;

				break;
			case STATE.CONFIRM_WAIT:
				{
					// Every frame in CONFIRM_WAIT loads this font through Resources.Load and
					// applies it at size 16 to both buttons.
					string font_path = StringTable.Instance.GetBuiltInFilePath( "font/FOT-RodinNTLGPro-B_Big" );
					Field.Instance.m_FieldUI.SetSkillButton1Font( Resources.Load( font_path ) as Font, 16 );	// フォント変更よう.
					Field.Instance.m_FieldUI.SetSkillButton2Font( Resources.Load( font_path ) as Font, 16 );	// フォント変更よう.
				}
				break;
			case STATE.SELECT_SKILL_POWERUP:
				{
					Field.Instance.m_FieldUI.SetSkillEffectConfirmActive( false, FONT_SIZE, FONT_LINE_SPACING );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					bool is_player = false;
					int idx = -1;
					// The receiving side copies the drop index from the log. The operating side
					// passes is_player true and idx -1 so the player picks.
					if( !IsOperationPlayer( this.StateInfo, current_player ) ) {
						// 送られてきたやつ反映.
						m_BattleToDrop.m_DropIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_DROP_INDEX];
						idx = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_DROP_INDEX];
					}
					else {
						is_player = true;
					}

					// バトル場にいるキャラからドロップを選択.
					m_BattleToDrop.StartFlow( is_player, idx, this.StateInfo.IsBattleChange, true, false );
					m_State		= STATE.POWERUP_BATTLE_TO_DROP;
				}
				break;
			case STATE.POWERUP_BATTLE_TO_DROP:
				{
					// バトル場->DROP.
					if( m_BattleToDrop.UpdateFlow( Card.Info, current_player ) ) {

						// 画面見やすくしてから.
						foreach( var card_info in current_player.CharacterCard ) {
							card_info.Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						}
						Field.Instance.m_FieldUI.FadeOut ();

						m_DeckDrawToHand.StartFlow( DRAW_NUM );
						m_State = STATE.POWERUP_DRAW_CARD;
					}
					else {
						if( IsOperationPlayer( this.StateInfo, current_player ) ) {
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
							// Pressing Next with no drop card cancels the skill. Setting the type
							// to NONE makes Stop skip the power-down, since no power was added
							// even though m_IsExecute is already true.
							if( m_BattleToDrop.DropCard == null && Field.Instance.m_IsNextClick ) {
								// 中断.
								foreach( var card_info in current_player.CharacterCard ) {
									card_info.Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
								}
								Field.Instance.m_FieldUI.FadeOut ();
								Field.Instance.m_FieldUI.SetConfirmWindowActive (false);
								m_Select_Type = USE_SKILL_TYPE.NONE;
								m_State = STATE.END;
							}
						}
					}
				}
				break;
			case STATE.POWERUP_DRAW_CARD:
				{
					if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ) ) {
						m_State = STATE.POWERUP;
					}
				}		

				break;
			case STATE.POWERUP:
				{
					// The power is applied through m_CurrentPlayer, which the POWERUP callback or
					// the log branch set.
					CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM,Card );

					// エフェクト再生,SE再生
					EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_UPPDER_FIELD, Info.Card.gameObject, Info.Card.GetCardEffectRot() );
					DSM.Play( "SE", "20_skill_powerup" );

					SkillBase.ExecutedInfo info = new SkillBase.ExecutedInfo();
					info.CardInfo = Info;
					// The index is taken before Add, so it is the new skill's position, while
					// Index is one-based. Example: with 3 skills, the DoubleStrike sits at index 3
					// and has Index 4.
					m_AddDoubleStrikeIndex = Info.SkillList.Count;
					DoubleStrike add_skill = new DoubleStrike();
					add_skill.ID = ID;
					add_skill.Card = Info.Card;
					add_skill.Index = Info.SkillList.Count + 1;
					add_skill.TextLabel = "Battle_Skill_0062_AddSkillText";	// 追加効果
					add_skill.Info = Info;
					Info.SkillList.Add( add_skill );
					// Stop removes one appended skill for each entry in ExecutedList.
					ExecutedList.Add( info );
					m_State = STATE.END;
				}

				break;

			case STATE.SELECT_SKILL_SUMMON:
				{
					Field.Instance.m_FieldUI.SetSkillEffectConfirmActive( false, FONT_SIZE, FONT_LINE_SPACING );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					Field.Instance.m_FieldUI.FadeOut ();

					bool is_player = IsOperationPlayer(this.StateInfo, current_player);
					// 手札から召喚

					if( !is_player )
					{
						// オペレーションプレイヤーじゃなかったら入れ替え場面スキップ.
						m_HandToBattle.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_SUMMON_INDEX];
						m_HandToBattle.StartFlow( is_player );
						m_State = STATE.SUMMON_SELECT_CARD;
					}
					else
					{
						// Playerが操作する時は差し替え作業を.
						if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX) {
							m_HandToBattle.StartFlow( is_player );
							m_HandToBattle.SetTargetType( HandToBattle.TYPE.TARGET_LEVEL );
							m_HandToBattle.TargetLevel = 0;
							m_State = STATE.SUMMON_SELECT_CARD;
						} else {
							m_HandToBattle.SetTargetType( HandToBattle.TYPE.TARGET_LEVEL );
							m_HandToBattle.TargetLevel = TARGET_COST;
							m_HandToBattle.StartFlow( is_player );
							m_State = STATE.SUMMON_SELECT_CARD;
						}
					}
				}
				break;

			case STATE.SUMMON_SELECT_CARD:
				{
					if( m_HandToBattle.UpdateFlow( Info, current_player ) ) {
						// Index -1 means nothing was summoned, so the skill goes straight to END.
						if( m_HandToBattle.m_SelectHandIndex == -1 ) {
							//	Noneならスキップ
							m_State = STATE.END;
							break;
						}
						else {
							m_State = STATE.SUMMON_INVALID_SKILL;
							break;
						}

					}
				}
				break;

			case STATE.SUMMON_INVALID_SKILL:
				{
					m_TargetPlayer = current_player;
					// The summoned card is taken to be the last CharacterCard entry. Its skills
					// are copied out and then cleared, so they stay inactive until IsExecute gives
					// them back.
					int target_battle_index = current_player.CharacterCard.Count - 1;
					m_TargetCard = current_player.CharacterCard[target_battle_index];
					m_TargetSkillList = new List<SkillBase>( m_TargetCard.SkillList );
					m_TargetCard.SkillList.Clear();
					m_DeckDrawToHand.StartFlow( DRAW_NUM );

					m_State = STATE.SUMMON_SKILL_DRAW_CARD;
					break;
				}

			case STATE.SUMMON_SKILL_DRAW_CARD:

				if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ) ) {
					m_State = STATE.SKILL_CHECK;
				}
				break;

			case STATE.SKILL_CHECK:
				// On the receiving side, an opponent hero with SysID "134" or "135" ends the skill
				// without the interrupt check.
				if( !IsOperationPlayer( this.StateInfo, current_player ) ) {
					if( target_player.HeroCard.SysID == "134" || target_player.HeroCard.SysID == "135" ) {
						m_State = STATE.END;
						break;
					}
				}
				// If an interrupt skill applies, the counter flow starts and SKILL_UPDATE polls it
				// until it finishes.
				if( m_SkillFlow.CheckInterruptSkill( this.StateInfo, current_player, target_player ) ) {
					m_SkillFlow.StartAppearCounter( phase, this.StateInfo, current_player, target_player );
					m_State = STATE.SKILL_UPDATE;
				}
				else {
					m_State = STATE.END;;
				}
				break;
			case STATE.SKILL_UPDATE:
				if( m_SkillFlow.UpdateCounter() ) {
					m_State = STATE.END;
				}
				break;

			case STATE.CONNECT_WAITING:
				{
					if( !Setting.Instance.m_IsPvp ) {
						PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill( current_player, this );
						if( ai_log != null ) {
							PlayLog.Instance.AddLog( ai_log );
						}
					}

					// Logがきてたらそれに従う
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
					{
						// The clock runs for the current player's hero while the skill waits for
						// the other side's log.
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_player.HeroCard.PlayerType);
					}

					PlayLogInfo log = PlayLog.Instance.GetLog();
					if( log != null ) {
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						if( log.LogType == PlayLogInfo.TYPE.SKILL ) {
							// 受け取りなおし
							this.PlayLogInfo = log;

							// A summon runs only if slot 5 holds a hand index, and a power-up only
							// if slot 4 holds a battle index. Any other value ends the skill.
							if( this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_SKILL_NUM] == (int)USE_SKILL_TYPE.SUMMON ) {
								// サモンの場合は、相手がバトルから入れ替えて使う選択をした場合.
								if( this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_SUMMON_INDEX] != -1 ) {
									m_State = STATE.SELECT_SKILL_SUMMON;
								}
								else {
									m_State = STATE.END;
								}
							}
							else if( this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_SKILL_NUM] == (int)USE_SKILL_TYPE.POWERUP ) {	// パワーアップは
								if( this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_DROP_INDEX] != -1 ) {
									// 自分の操作じゃない相手の操作によって動いてる.
									m_Select_Type = USE_SKILL_TYPE.POWERUP;
									m_CurrentPlayer = current_player;
									m_IsExecute = true;
									m_State = STATE.SELECT_SKILL_POWERUP;
								}
								else {
									m_State = STATE.END;
								}
							}
							else {
								m_State = STATE.END;
							}
						} else {
							// Logs that are not skill logs go to the phase, and waiting continues.
							phase.CommonPlayLogSetting( log );
						}
					}
				}
				break;
			case STATE.END:
				// フェードを閉じて,終了する.
				Field.Instance.m_FieldUI.FadeOut ();
				// m_State stays at END, so the skill keeps counting as running until the turn-end
				// Stop returns it to NONE.
				is_end = true;
				break;
			}//switch( m_State )

			return is_end;
		}

		/// <summary>
		/// スキル終了
		/// </summary>
		public override void Stop()
		{
			// The effects are reverted only if the power-up was actually applied. The DoubleStrike
			// goes with the power, at turn end or earlier, once for each executed entry.
			if( m_Select_Type == USE_SKILL_TYPE.POWERUP && m_IsExecute )
			{
				// Mirrors CommonFieldPowerUp with the same player, value and card.
				CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM, Card, false );
				if( ExecutedList.Count > 0 ) {
					for( int i = ExecutedList.Count - 1; i >= 0; i-- )
					{
						CardInfo	info = ExecutedList[i].CardInfo;

						// skillを削除
						Info.SkillList.RemoveAt( m_AddDoubleStrikeIndex );
						// 削除したらリストを消す.
						ExecutedList.RemoveAt( i );
					}
				}
				m_IsExecute = false;
			}

			// Reset on every path, including when nothing was applied.
			m_State = STATE.NONE;
			m_Select_Type = USE_SKILL_TYPE.NONE;
		}

		// スキルを無効にする
		public override void Reset()
		{
			// Reset and AlreadyDone both go through Stop, so a power-up is taken back the same way
			// as at turn end.
			Stop();
		}

		// はがされて処理を無効化する
		public override void AlreadyDone()
		{
			Stop();
		}


		public override void AIPlayLog( PlayLogInfo ai_log, Player current_player, Player target_player )
		{
			base.AIPlayLog( ai_log, current_player, target_player );

			// 初期化.
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_SKILL_NUM] = (int)USE_SKILL_TYPE.NONE;	//　選択すキルの初期化.
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_DROP_INDEX] = -1;	//　パワーアップ場のインデックス初期化.
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_SUMMON_INDEX] = -1;   //	召喚スキルのインデックス.

			if( m_Select_Type == USE_SKILL_TYPE.SUMMON ) {
				UseSummonSkillAI( ai_log, current_player );
			}
			else if( m_Select_Type == USE_SKILL_TYPE.POWERUP ) {
				UsePowerUpAI( ai_log, current_player );
			}
		}

		// 召喚スキルのAI.
		private void UseSummonSkillAI( PlayLogInfo ai_log, Player current_player )
		{
			m_CurrentPlayer = current_player;

			List<CardInfo> list = new List<CardInfo>( current_player.HandCard );
			// Summon candidates are hand cards that pass SummonSelectAbleCard, sorted by score
			// from high to low. Example: SysIDs 176 (10) and 177 (3) give 176 first.
			list.RemoveAll (
				( CardInfo info ) => {
					return ( !SummonSelectAbleCard( info ) );
				}
			);

			list.Sort (
				( CardInfo x, CardInfo y ) => {
					return -( GetSummonCardScore( x ).CompareTo (
								GetSummonCardScore ( y ) ) );
				}
			);

			foreach( CardInfo card_info in list ) {
				// Skips entries whose PosIndex falls outside the current hand. The first card that
				// passes is written to the log.
				if( card_info.PosIndex >= current_player.HandCard.Count ) {
					continue;
				}
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_SKILL_NUM] = (int)USE_SKILL_TYPE.SUMMON;
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_SUMMON_INDEX] = card_info.PosIndex;
				break;
			}
		}

		// AIで選べるカードかどうか.
		public bool SummonSelectAbleCard( CardInfo info )
		{
			if( !CardTable.IsFeatureSaiyajin( info.FeatureID ) ) {
				return false;
			}

			// Only costs 0 to 2 can be chosen.
			if ( info.Cost >= 3 ) {
				return false;
			}
			return true;
		}


		private int GetSummonCardScore( CardInfo card_info )
		{
			int score = 0;

			// SysIDs not listed score 0 and sort last.
			switch( card_info.SysID ) {
				case "176":
					score = MAX_SCORE;
					break;
				case "180":
					score = 9;
					break;
				case "170":
					score = 8;
					break;
				case "178":
					score = 7;
					break;
				case "171":
					score = 6;
					break;
				case "181":
					score = 5;
					break;
				case "182":
					score = 4;
					break;
				case "177":
					score = 3;
					break;
			}

			return score;
		}

		private void UsePowerUpAI( PlayLogInfo ai_log, Player current_player )
		{
			m_CurrentPlayer = current_player;

			// Power-up candidates are character cards that are not extra cards, sorted by score.
			// The chosen PosIndex goes into slot 4 as the character to drop.
			List<CardInfo> list = new List<CardInfo>( current_player.CharacterCard );
			list.RemoveAll (
				( CardInfo info ) => {
					return ( !PowerUpSelectAbleCard( info ) );
				}
			);

			list.Sort (
				( CardInfo x, CardInfo y ) => {
					return -( GetPowerUpCardScore( x ).CompareTo (
						GetPowerUpCardScore ( y ) ) );
				}
			);

			foreach( CardInfo card_info in list ) {
				if( card_info.PosIndex >= current_player.CharacterCard.Count ) {
					continue;
				}
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_SKILL_NUM] = (int)USE_SKILL_TYPE.POWERUP;
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_DROP_INDEX] = card_info.PosIndex;
				break;
			}
		}

		public bool PowerUpSelectAbleCard( CardInfo info )
		{
			// エクストラキャラ以外ならOK.
			if( info.IsExtraCard() ) {
				return false;
			}
			return true;
		}

		// パラメーターアップ.
		private int GetPowerUpCardScore( CardInfo card_info )
		{
			int score = 0;
			// 自分が食らったら嫌な技を使ってくる奴を上に
			switch( card_info.SysID )
			{
				case "177":
					score = MAX_SCORE;
					break;
				case "182":
					score = 9;
					break;
				case "18":
					score = 8;
					break;
				case "171":
					score = 7;
					break;
				case "170":
					score = 6;
					break;
				case "178":
					score = 5;
					break;
				case "181":
					score = 4;
					break;
				case "179":
					score = 3;
					break;
				case "176":
					score = 2;
					break;
				case "180":
					score = 1;
					break;
				// "172" and "173" score 0, the same as unlisted SysIDs.
				case "172":
					break;
				case "173":
					break;
			}

			return score;
		}

	}
}
