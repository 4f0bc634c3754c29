/*
 * Runs a draw-then-evolve skill as a state machine that advances one step per Update call.
 * IsExecute arms it only while it is idle, when the owner has a card with SysID FIELD_CARD among
 * its characters and holds at least ENERGY_BORDER energy cards. Start sends the operating client
 * to DRAW and the other client to CONNECT_WAITING. The operating side draws one card, waits for
 * the hand to stop moving, may pick one rested energy to stand, and then runs an EvolutionFlow.
 * The receiving side reads that energy choice from the log's SELECT_ENERGY_INDEX_1 slot and then
 * runs the same draw.
 */
using UnityEngine;

namespace Battle.Skill_NA_0168
{
	public class Evolution : SkillBase
	{
		public enum SKILL_PARAM_SUB
		{
			/// <summary>
			/// Index into PlayLogInfo.Param where the chosen energy's PosIndex travels between
			/// clients; -1 means no energy was stood.
			/// </summary>
			SELECT_ENERGY_INDEX_1 = 3,
		};

		protected enum STATE
		{
			NONE,
			DRAW,				// 進化のスキルを引く演出
			MOVE_WAIT,			// 引いたあとの移動待ち
			ENERGY_SELECT,		// エネルギー選択
			ENERGY_SELECT_WAIT,
			ENERGY_SELECT_OUT,
			ENERGY_MOVE,		// レストを解除する
			EVOLUTION,			// 進化処理
			EVOLUTION_WAIT,
			CONNECT_WAITING,	// PvcやPvpの時の相手の行動選択待ち
		}

		// メンバ変数
		private STATE m_State;      // スキルのState
		/// <summary>
		/// A new instance is made in each Start, initialised in the EVOLUTION state and polled in
		/// EVOLUTION_WAIT.
		/// </summary>
		private PhaseBase.EvolutionFlow m_EvolutionFlow = null;
		/// <summary>
		/// Written in the DRAW loop, so it ends up holding the CONTROL state of the last hand card;
		/// EVOLUTION_WAIT writes this value back to every hand card.
		/// </summary>
		private bool is_control;		// 操作できるカード

		/// <summary>
		/// 0 or 1. Set either from the selection UI or from the received log, and read in
		/// ENERGY_MOVE.
		/// </summary>
		private int						m_SelectNum = 0;
		private Card					m_SelectCard = null;

		// 定数
		private const int DRAW_NUM = 1;
		private const int SELECT_NUM = 1;
		/// <summary>
		/// Minimum energy count for IsExecute: with 2 energy cards the skill is not ready, with 3
		/// it is.
		/// </summary>
		private const int ENERGY_BORDER = 3;
		/// <summary>
		/// SysID that must appear among the owner's CharacterCard entries for the skill to arm.
		/// </summary>
		private const string FIELD_CARD = "174";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Evolution()
		{
		}

		/// <summary>
		/// 生成
		/// </summary>
		public static SkillBase Create()
		{
			Evolution skill = new Evolution();
			return skill;
		}

		/// <summary>
		/// スキルタイプ取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.EVOLUTION;
		}

		/// <summary>
		/// スキルを適用するか取得
		/// </summary>
		public override bool IsPlayEffect()
		{
			// True only while in DRAW, that is, after Start on the operating side and before the
			// first Update, or right after a log is received.
			return m_State == STATE.DRAW;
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
			// Conditions are checked only while idle. Once running, the method returns false
			// without touching the ready flag.
			if( m_State == STATE.NONE ) {
				// 発動条件を満たしているか
				if (!IsEnableSkill(current_player, target_player)) {
					return SetReady(false);
				}
				bool feature = false;
				foreach( CardInfo card in current_player.CharacterCard )
				{
					if( card.SysID == FIELD_CARD )
					{
						feature = true;
						break;
					}
				}
				if( feature == false )
				{
					return SetReady(false);
				}
				if (current_player.EnergyCard.Count < ENERGY_BORDER) {
					return SetReady(false);
				}
				// Evolution is enabled only on the change from not ready to ready, so repeated
				// per-frame checks do not call it again. EVOLUTION turns it back off.
				if( !IsReady )
				{
					Card.SetEvolutionPossible( true );
				}
				return SetReady(true);
			}
			return false;
		}

		/// <summary>
		/// 開始
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE ) {
				m_EvolutionFlow = new PhaseBase.EvolutionFlow();
				PlayLogInfo = log;
				IsReady = false;
				// Uses the inherited StateInfo, not a parameter, to decide whether this client
				// drives the choice.
				if (IsOperationPlayer(StateInfo, current_player)) {
					// 操作中
					m_State = STATE.DRAW;
				} else {
					// 相手の操作待ち
					m_State = STATE.CONNECT_WAITING;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;

			switch( m_State ) {
			case STATE.DRAW:
				{
					phase.SetActiveChoice( false );

					// The remaining count is taken before the draw so the tween below can count
					// down from the old value to the new one.
					int deck_num = current_player.Deck.GetRestNum( false );
					current_player.Deck.Draw( current_player.HandCard, DRAW_NUM );

					// Every hand card is renumbered to the new hand size and starts moving.
					// CONTROL is removed so the hand cannot be used while the skill runs.
					for( int i = 0; i < current_player.HandCard.Count; ++i ) {
						current_player.HandCard[i].PosIndex = i;
						current_player.HandCard[i].PosNum = current_player.HandCard.Count;
						// 移動開始
						current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
						is_control = current_player.HandCard[i].IsState( CardInfo.STATE.CONTROL );
						current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
					}

					// デッキ枚数反映
					LTDescr descr = LeanTween.value( Card.gameObject, deck_num, current_player.Deck.GetRestNum( false ), 0.1f );
					descr.setOnUpdate( Field.Instance.DeckParamUpdate );
					descr.setOnUpdateParam( Info.PlayerType );

					// 次へ
					m_State = STATE.MOVE_WAIT;

					// If CheckDeckOut reports a deck-out after the draw, the logging side adds the
					// play log right away.
					if( phase.CheckDeckOut( current_player, target_player ) ) {
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) {
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
					}
				}
				break;
			case STATE.MOVE_WAIT:
				{
					bool wait = false;
					for( int i = 0; i < current_player.HandCard.Count; i++ )
					{
						if( current_player.HandCard[i].IsState( CardInfo.STATE.MOVE ) )
						{
							wait = true;
							break;
						}
					}
					// The hand counts as settled once no card is still in MOVE; until then the
					// state stays MOVE_WAIT.
					if( !wait ) {
						// Only the logging player picks an energy. Otherwise the choice already
						// came in the received log, and the flow goes straight to standing it.
						m_State = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ? STATE.ENERGY_SELECT : STATE.ENERGY_MOVE;
					}
				}
				break;
			case STATE.ENERGY_SELECT:
				{
					// Clears the dim states on every energy card while counting how many are
					// rested.
					int rest_num = 0;
					for( int i = 0; i < current_player.EnergyCard.Count; i++ ) {
						current_player.EnergyCard[i].SetState( CardInfo.STATE.DIM, false );
						current_player.EnergyCard[i].SetState( CardInfo.STATE.LIST_DIM, false );
						if( current_player.EnergyCard[i].IsState( CardInfo.STATE.REST ) )
						{
							++rest_num;
						}
						current_player.EnergyCard[i].IsUpdateParam = true;
					}

					// Example: 3 energy cards all standing gives rest_num 0. The slot is set to -1
					// and the flow jumps to EVOLUTION, skipping ENERGY_MOVE.
					if( rest_num > 0 ) {

						// 選択カード設定
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );	// 対象を選んでください
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
						Field.Instance.m_SelectCardListFlow.TypeClear();
						// MinNum 0 lets the player confirm without choosing. The
						// TARGET_ENERGY_REST filter offers only rested energy cards.
						Field.Instance.m_SelectCardListFlow.MinNum = 0;
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ENERGY_REST );
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null );
						Field.Instance.m_HandScrollList.End();

						m_State = STATE.ENERGY_SELECT_WAIT;
					} else {
						// 選択できるエナジーがなかったら次へ
						PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = -1;
						m_State = STATE.EVOLUTION;
					}
				}
				
				break;
			case STATE.ENERGY_SELECT_WAIT:
				// This player's chess clock runs while they choose and is stopped once the
				// selection is decided.
				if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				}
				if( Field.Instance.m_SelectCardListFlow.Update() )
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					Field.Instance.m_SelectCardListFlow.Out(
						() => {
							// The slot defaults to -1 and is replaced by the selected card's
							// PosIndex. The receiving side uses that value directly as an index
							// into EnergyCard.
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = -1;
							if( m_SelectNum > 0 ) {
								m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard( 0 );
								PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = m_SelectCard.Info.PosIndex;
							}
							m_State = STATE.ENERGY_MOVE;
						}
					);
					// ENERGY_SELECT_OUT has no case in this switch, so Update idles until the Out
					// callback sets ENERGY_MOVE.
					m_State = STATE.ENERGY_SELECT_OUT;
				}
				break;
			case STATE.ENERGY_MOVE:
				{
					// 選択したカードのレストを解除する.
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					// With no selection, this step only refreshes the energy count display.
					if( m_SelectNum > 0 ) {
						m_SelectCard.Info.SetState( CardInfo.STATE.REST, false );
						m_SelectCard.Info.SetState( CardInfo.STATE.MOVE, true );
						m_SelectCard.Info.SkillReset();
					}

					Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard, Info.PlayerType );

					m_State = STATE.EVOLUTION;
				}
				break;
			case STATE.EVOLUTION:
				{
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					// Clears the evolution-possible flag that IsExecute set when the skill became
					// ready.
					Card.SetEvolutionPossible( false );

					m_EvolutionFlow.Init( current_player, Info.PlayerType, Info );
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );

					m_State = STATE.EVOLUTION_WAIT;
				}
				break;
			case STATE.EVOLUTION_WAIT:
				{
					// After the flow finishes, each hand card gets back the CONTROL value saved
					// during DRAW.
					if( m_EvolutionFlow.Update() ) {
						for( int i = 0; i < current_player.HandCard.Count; ++i )
						{
							current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, is_control );
						}
						// 入れ替えたので参照を入れ替え
						if( current_player.AttackCard != null && current_player.AttackCard.UID == Info.UID ) {
							current_player.AttackCard = Card.Info;
						}
						if( current_player.TargetCard != null && current_player.TargetCard.UID == Info.UID ) {
							current_player.TargetCard = Card.Info;
						}
						if( target_player.AttackCard != null && target_player.AttackCard.UID == Info.UID ) {
							target_player.AttackCard = Card.Info;
						}
						if( target_player.TargetCard != null && target_player.TargetCard.UID == Info.UID ) {
							target_player.TargetCard = Card.Info;
						}

						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) {
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						{
							// On the opponent's side, characters with SysID "144" or "182" re-run
							// SetEvertInfo on SkillList[1], and those with "165" on SkillList[2].
							for( int i = 0; i < target_player.CharacterCard.Count; i++ ) {
								if( target_player.CharacterCard[i].SysID == "144" || target_player.CharacterCard[i].SysID == "182" ) {
									// チチが進化したら孫悟空のドライブのパラメーターを設定.
									target_player.CharacterCard[i].SkillList[1].SetEvertInfo();
								}
								else if( target_player.CharacterCard[i].SysID == "165" ) {
									// バビディが進化したらクウラにゴデゴポンのパラメーターを設定.
									target_player.CharacterCard[i].SkillList[2].SetEvertInfo();
								}
							}
						}

						// The Next button is set to NEXT again once the skill returns true.
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
						is_end = true;
					}
				}
				break;
			case STATE.CONNECT_WAITING:
				{
					// Outside PvP the opponent is the AI. The thinking routine builds the log that
					// this loop then reads back.
					if( !Setting.Instance.m_IsPvp ) {
						PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill( current_player, this );
						if( ai_log != null ) {
							PlayLog.Instance.AddLog( ai_log );
						}
					}

					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					PlayLogInfo log = PlayLog.Instance.GetLog();
					if( log != null ) {
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						if( log.LogType == PlayLogInfo.TYPE.SKILL ) {
							this.PlayLogInfo = log;
							// The stored value is an EnergyCard position on this side; -1 means
							// nothing is stood.
							int num = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1];
							if( num != -1 ) {
								m_SelectNum = 1;
								m_SelectCard = current_player.EnergyCard[num].Card;
							} else {
								m_SelectNum = 0;
								m_SelectCard = null;
							}
							// Even on the receiving side the draw runs next, so both clients draw
							// in step, and the received log then drives MOVE_WAIT straight to
							// ENERGY_MOVE.
							m_State = STATE.DRAW;
						} else {
							// Logs that are not skill logs are handed to the phase, and waiting
							// continues.
							phase.CommonPlayLogSetting( log );
						}
					}
				}
				break;
			}

			return is_end;
		}

		// CPU：スキルのログを記録（エナジーは立てない）
		public override void AIPlayLog( PlayLogInfo ai_log, Player current_player, Player target_player )
		{
			base.AIPlayLog( ai_log, current_player, target_player );
			// Logs built here always say that no energy is stood, so the receiving side goes from
			// MOVE_WAIT to ENERGY_MOVE with m_SelectNum 0.
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = -1;
		}
	}
}
