/*
 * Implements an activated main-phase skill in which the hero card's owner takes one drop-zone card
 * that has the required feature and a Cost no higher than their energy count, pays its energy cost
 * and places it in the character area. Update advances a STATE machine by one step per call. The
 * local player's choices go through the selection UI and are written into PlayLogInfo.Param and
 * its flags, and a replayed log (CONNECT_WAITING) reads the same slots instead. When the character
 * area is already full, one existing character is dropped first. For an AI player, SetAILog
 * (called from Start) fills the log from m_SelectIndex and m_SelectCost, which only IsUseAISkill
 * sets, so the AI's pick comes from its last evaluation.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0509
{
	public class Activated_1 : SkillBase
	{
		/// <summary>
		/// Indices into PlayLogInfo.Param where this skill stores its choices so that a log replay
		/// can rebuild them; the slots used here start at 3.
		/// </summary>
		public enum SKILL_PARAM_0509
		{
			SELECT_TARGET_NUM		= 3,
			SELECT_TARGET_INDEX		= 4,
			SELECT_DROP_NUM			= 5,
			SELECT_DROP_INDEX		= 6,
		};
		
		/// <summary>
		/// Steps of Update's state machine. NONE means idle, and any other value makes IsRunning
		/// report true. The local path starts at FADE and the replay path at CONNECT_WAITING, and
		/// both join at ENERGY_IN.
		/// </summary>
		private enum STATE
		{
			NONE = 0,
			FADE,

			TARGET_SELECT,
			TARGET_OUT,

			ENERGY_IN,
			ENERGY_SELECT,
			ENERGY_OUT,

			CHARA_SET,
			
			CHARA_DROP_WINDOW,
			CHARA_DROP_SELECT,
			CHARA_DROP,

			CHARA_DROP_MOVE,

			MOVE_WAIT,
			CONNECT_WAITING,

			END,
		};
		/// <summary>
		/// Number of cards the drop-zone picker requires before it can be confirmed.
		/// </summary>
		private const int SELECT_NUM = 1;
		
		private STATE m_State;
		/// <summary>
		/// Turn in which IsExecute last found the skill usable; while the skill runs, IsExecute
		/// reports not ready for that same turn.
		/// </summary>
		private int m_ExecTurn;
		/// <summary>
		/// Number of targets chosen, either from the picker or read back from the log; 0 ends the
		/// skill without paying or placing anything.
		/// </summary>
		private int m_SelectNum;
		private CardInfo m_SelectCard;
		/// <summary>
		/// Character picked for discarding when the area is full; it stays null while nothing is
		/// picked in CHARA_DROP_SELECT, and the confirm step needs it to be non-null.
		/// </summary>
		private Card m_DropCard;

		// ai.
		private int m_SelectIndex;
		/// <summary>
		/// Cost of the AI's chosen card; SetAILog flags this many energy cards as paid.
		/// </summary>
		private int m_SelectCost;

		/// <summary>
		/// Drives energy payment for the selected card: it is initialised in ENERGY_IN, polled each
		/// frame in ENERGY_SELECT and polled once more in CHARA_SET.
		/// </summary>
		private	PhaseBase.EnergyPayFlow			m_EnergyPayFlow	= new PhaseBase.EnergyPayFlow();

		public Activated_1() {}

		public static SkillBase Create()
		{
			return new Activated_1();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		public override bool IsPlayEffect()
		{
			return (m_State == STATE.FADE);
		}

		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// When idle, it reports ready only in the owner's main phase, with this card in the HERO
		/// position, and with at least one drop card that passes IsFeatureBo_Jack and costs no more
		/// than the energy count. For example, with 3 energy cards a cost-3 card qualifies and a
		/// cost-4 card does not. Once running, a call in the recorded turn reports not ready, and a
		/// call in a later turn returns true without changing the ready flag.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( ! IsEnableSkill(current_player,target_player) )
				{
					return SetReady(false);
				}

				if( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return SetReady(false);
				}

				if( ! IsCurrentTurn(state_info,current_player) )
				{
					return SetReady(false);
				}

				if( Card.Info.Position != CardInfo.POSITION.HERO )
				{
					return SetReady(false);
				}

				if( current_player.DropCard.Count > 0 )
				{
					foreach( CardInfo info in current_player.DropCard )
					{
						if( CardTable.IsFeatureBo_Jack( info.FeatureID ) && info.Cost <= current_player.EnergyCard.Count )
						{
							m_ExecTurn = state_info.Turn;

							return SetReady(true);
						}
					}
				}

				return SetReady(false);
			}
			else
			{
				if( m_ExecTurn == state_info.Turn )
				{
					return SetReady(false);
				}
			}

			return true;
		}

		/// <summary>
		/// Starting while the skill is already running stops it and returns false instead.
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{
				PlayLogInfo = log;

				// ai.
				SetAILog( current_player, target_player, log );

				// The local player's own log takes the interactive FADE path; any other log is
				// replayed from its Param values in CONNECT_WAITING.
				if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
				{
					m_State = STATE.FADE;
				}
				else
				{
					m_State = STATE.CONNECT_WAITING;
				}

				// Readiness is cleared now that the skill is running.
				SetReady(false);

				return true;
			}
			
			Stop();
			
			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	is_end		= false;

			switch( m_State )
			{
				// フェード待ち
				case STATE.FADE:

					// Opens the drop-zone picker for exactly one card that has the required
					// feature and a level no higher than the current energy count. This mirrors
					// the cost check in IsExecute.
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Select_Target") );

					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );

					Field.Instance.m_SelectCardListFlow.TypeClear();
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL );
					Field.Instance.m_SelectCardListFlow.NeedNum = SELECT_NUM;
					Field.Instance.m_SelectCardListFlow.AddTargetFeatureID("ボージャック一味");
					int energy_count = current_player.EnergyCard.Count;
					Field.Instance.m_SelectCardListFlow.TargetLevelBorder = energy_count;
					Field.Instance.m_SelectCardListFlow.In( phase, current_player, current_player.HeroCard.PlayerType, CardInfo.POSITION.DROP );

					m_State = STATE.TARGET_SELECT;
					break;

				// 対象選択.
				case STATE.TARGET_SELECT:

					// The owner's chess clock runs only while a choice is pending, and it is
					// stopped as soon as the choice is confirmed.
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					// Update returns true once the choice is confirmed, but the Out callback runs
					// later. Until then the state waits in TARGET_OUT, which no case handles, and
					// the callback then moves it to ENERGY_IN or END.
					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						// タイマーをストップ.
						ChessClock.Instance.StopTime();

						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						Field.Instance.m_SelectCardListFlow.Out
						(
							delegate
							{
								m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
								// The count and the card's PosIndex go into the log so that
								// CONNECT_WAITING can pick the same card out of
								// current_player.DropCard.
								PlayLogInfo.Param[(int)SKILL_PARAM_0509.SELECT_TARGET_NUM] = m_SelectNum;
								if( m_SelectNum > 0 )
								{
									m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard( 0 ).Info;
									PlayLogInfo.Param[(int)SKILL_PARAM_0509.SELECT_TARGET_INDEX] = m_SelectCard.PosIndex;

									m_State = STATE.ENERGY_IN;
								}
								else
								{
									// When nothing was chosen, the local player's log is still
									// added before ending, so a replay reads a target count of 0
									// and ends as well.
									if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
									{
										PlayLog.Instance.AddLog( PlayLogInfo );
									}
									m_State = STATE.END;
								}
							}
						);
						m_State = STATE.TARGET_OUT;
					}
					break;

				// 通信待ち.
				case STATE.CONNECT_WAITING:
					// Replay path. The logged index is used directly on DropCard, so the drop zone
					// must be in the same order it had when the log was written.
					m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0509.SELECT_TARGET_NUM];
					if( m_SelectNum > 0 )
					{
						int index = PlayLogInfo.Param[(int)SKILL_PARAM_0509.SELECT_TARGET_INDEX];
						m_SelectCard = current_player.DropCard[index];
						m_State = STATE.ENERGY_IN;
					}
					else
					{
						m_State = STATE.END;
					}
					break;

				// エナジードロップ.
				case STATE.ENERGY_IN:
					// Only the non-local path hands PlayLogInfo to the pay flow; the log's flags
					// record which energy cards were used, and they are set below for the local
					// player and in SetAILog for the AI.
					if( StateInfo.IsPlayPlayer() )
					{
						m_EnergyPayFlow.Init( phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true );
					}
					else
					{
						m_EnergyPayFlow.Init( phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true, PlayLogInfo );
					}
					m_State = STATE.ENERGY_SELECT;
					break;

				// エナジー選択、支払い確定.
				case STATE.ENERGY_SELECT:
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					// m_IsNextClick is the field's next-button click, passed to the pay flow each
					// frame until it reports COMPLETE.
					bool	is_next = Field.Instance.m_IsNextClick;
					PhaseBase.EnergyPayFlow.ENERGY_PAY	result = m_EnergyPayFlow.Update( is_next );
					if( result == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE )
					{
						// タイマーをストップ.
						ChessClock.Instance.StopTime();

						// Each energy card that payment moved to DROP has its list index flagged
						// in the log; for example, paying with the cards at indices 0 and 2 sets
						// flags 0 and 2. These cards are still in EnergyCard at this point because
						// MOVE_WAIT trims the list later.
						if( StateInfo.IsPlayPlayer() )
						{
							List<CardInfo>	energy_list	= current_player.EnergyCard;
							for( int i = 0; i < energy_list.Count; i++ )
							{
								if( energy_list[i].Position == CardInfo.POSITION.DROP  )
								{
									PlayLogInfo.SetFlag( i, true );
								}
							}
						}
						// キャラ置き場が上限なら破棄するキャラをダイアログで選択させる
						if( current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX )
						{
							// The local player picks the discard by touch, while a replay takes
							// the CharacterCard index logged at SELECT_DROP_INDEX and drops that
							// character directly.
							if( StateInfo.IsPlayPlayer() )
							{
								m_State = STATE.CHARA_DROP_WINDOW;
							}
							else
							{
								int drop_index	= PlayLogInfo.Param[(int)SKILL_PARAM_0509.SELECT_DROP_INDEX];
								m_DropCard		= current_player.CharacterCard[drop_index].Card;
								m_State = STATE.CHARA_DROP;
							}
						}
						else
						{
							// With a free slot, the discard steps are skipped entirely.
							m_State = STATE.CHARA_SET;
						}
					}
					break;

				// 破棄するバトルキャラ選択ウィンドウ表示開始.
				case STATE.CHARA_DROP_WINDOW:
					// Moves the chosen card aside at reduced scale and raises every character to
					// the "BattleTop" layer so they show above the fade while the player picks
					// one.
					m_SelectCard.SetState( CardInfo.STATE.SELECT, false );
					m_SelectCard.Card.SetMoveTween( new Vector3(0.0f, 75.0f, -250.0f), 0.3f, 0.0f, false );
					m_SelectCard.Card.SetScaleTween( new Vector3(0.7f, 0.7f, 0.7f), 0.3f, 0.0f );

					Field.Instance.m_FieldUI.FadeIn();

					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Drop_Battle") );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );

					// バトルキャラをトップレイヤーへ.
					for( int i = 0; i < current_player.CharacterCard.Count; i++ )
					{
						current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
					}

					m_DropCard = null;
					m_State = STATE.CHARA_DROP_SELECT;
					break;

				// 破棄するバトルキャラ選択.
				case STATE.CHARA_DROP_SELECT:
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					// On touch release, a tapped card that is one of the owner's characters
					// becomes the discard. Tapping the current discard again clears it, tapping a
					// different character moves the select frame to it, and taps on other cards
					// change nothing.
					TouchScreen.TouchInfo	touch	= TouchScreen.Instance.GetTouchInfo();
					TouchScreen.TouchState	state	= touch.state;
					switch( state )
					{
						case TouchScreen.TouchState.Ended:
							Card c = GetTouchCard( touch.pos );
							if( c != null )
							{
								for( int i = 0; i < current_player.CharacterCard.Count; i++ )
								{
									if( c.Info.UID == current_player.CharacterCard[i].UID )
									{
										Card select_card	= (m_DropCard==null || m_DropCard.Info.UID!=c.Info.UID) ? c : null;
										if( select_card != null )
										{
											if( m_DropCard != null )
											{
												SetSelectFrame( false, m_DropCard );
											}
											SetSelectFrame( true, select_card );
											m_DropCard = select_card;
										}
										else
										{
											SetSelectFrame( false, m_DropCard );
											m_DropCard = select_card;
										}

										break;
									}
								}

								// The next button is DECIDE only while a discard is chosen and
								// INVALID otherwise.
								Field.Instance.m_FieldUI.SetNextButtonType( (m_DropCard!=null) ? FieldUI.NEXT_TYPE.DECIDE : FieldUI.NEXT_TYPE.INVALID, false );
							}
							break;
					}

					// Confirming needs both a next-button click and a chosen discard.
					if( Field.Instance.m_IsNextClick && m_DropCard != null )
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						SetSelectFrame( false, m_DropCard );

						Field.Instance.m_FieldUI.FadeOut();

						// タイマーをストップ.
						ChessClock.Instance.StopTime();

						m_State = STATE.CHARA_DROP;
					}

					break;

				// バトルキャラ破棄.
				case STATE.CHARA_DROP:
					// Marks the discard as DROP, with PosIndex at the end of the drop list. It
					// stays in CharacterCard until CHARA_DROP_MOVE appends it to DropCard and
					// trims it out.
					m_DropCard.Info.SetState( CardInfo.STATE.CONTROL, false );
					m_DropCard.Info.Position	= CardInfo.POSITION.DROP;
					m_DropCard.Info.PosIndex	= current_player.DropCard.Count;
					m_DropCard.Info.PosNum		= current_player.DropCard.Count + 1;
					m_DropCard.Info.SetState( CardInfo.STATE.SELECT, false );
					m_DropCard.Info.SetState( CardInfo.STATE.REST, false );
					m_DropCard.Info.SetState( CardInfo.STATE.MOVE, true );

					{
						// Characters that stay are renumbered from 0, and PosNum is set to Count -
						// 1 because one leaves. For example, with 5 entries the 4 that stay get
						// indices 0 to 3 and PosNum 4.
						int index = 0;
						for( int i = 0; i < current_player.CharacterCard.Count; i++ )
						{
							if( current_player.CharacterCard[i].Position == CardInfo.POSITION.CHARACTER )
							{
								current_player.CharacterCard[i].PosIndex	= index++;
								current_player.CharacterCard[i].PosNum		= current_player.CharacterCard.Count - 1;
								current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
							}
						}
					}

					m_State = STATE.CHARA_DROP_MOVE;
					break;

				// Waits until every character has finished its MOVE state before changing the
				// lists.
				case STATE.CHARA_DROP_MOVE:
				{
					bool	is_move	= false;
					for( int i = 0; i < current_player.CharacterCard.Count; i++ )
					{
						if( current_player.CharacterCard[i].IsState( CardInfo.STATE.MOVE ) )
						{
							is_move	= true;
							break;
						}
					}

					if( ! is_move )
					{
						// バトルキャラをデフォルトレイヤーへ.
						for( int i = 0; i < current_player.CharacterCard.Count; i++ )
						{
							current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
						}

						PlayLogInfo.Param[(int)SKILL_PARAM_0509.SELECT_DROP_NUM] = current_player.CharacterCard.Count + m_SelectNum - 4;

						// The discard's index in CharacterCard is logged while it is still in the
						// list, before TrimList removes it and before CHARA_SET adds the log,
						// which is the index the replay path reads.
						for( int i = 0; i < current_player.CharacterCard.Count; i++ )
						{
							if( current_player.CharacterCard[i].Position == CardInfo.POSITION.DROP )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0509.SELECT_DROP_INDEX] = i;

								break;
							}
						}

						// DROP-position entries move from CharacterCard to the drop zone, and the
						// drop counter is refreshed in between.
						current_player.AppendList( current_player.DropCard, current_player.CharacterCard, CardInfo.POSITION.DROP );
						Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );
						current_player.TrimList( current_player.CharacterCard, CardInfo.POSITION.CHARACTER );

						m_DropCard = null;

						m_State = STATE.CHARA_SET;
					}
					break;
				}

				// キャラの設置.
				case STATE.CHARA_SET:

					PhaseBase.EnergyPayFlow.ENERGY_PAY result2 = m_EnergyPayFlow.Update( true );

					// Places the selected card. It logs a PLACE_BATTLE action, sets the CHARACTER
					// position, resets its skills and appends it to CharacterCard, and every
					// character is flagged to move so the row re-lays out.
					m_SelectCard.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );
					m_SelectCard.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard.Position = CardInfo.POSITION.CHARACTER;
					m_SelectCard.SkillReset();

					current_player.AppendList( current_player.CharacterCard, m_SelectCard );
					for( int i = 0; i < current_player.CharacterCard.Count; i++ )
					{
						current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
					}
					// The placed card is no longer in DROP position, so this trim removes it from
					// the drop zone.
					current_player.TrimList( current_player.DropCard, CardInfo.POSITION.DROP );
					Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );

					// The local player's log is added here, after the target, drop and energy
					// values have all been written.
					if( StateInfo.IsPlayPlayer() )
					{
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					m_State = STATE.MOVE_WAIT;
					break;

				// カードが動いている間は待機.
				case STATE.MOVE_WAIT:
					bool	is_move2 = false;
					for( int i = 0; i < current_player.CharacterCard.Count; i++ )
					{
						if( current_player.CharacterCard[i].IsState( CardInfo.STATE.MOVE ) )
						{
							is_move2	= true;
							break;
						}
					}
					
					// Once the cards stop, the paid energy, which is in DROP position, moves from
					// EnergyCard to the drop zone and the energy counter is updated. The aura
					// effect and sound then play on the placed card.
					if( ! is_move2 )
					{
						// エナジーゾーンを折りたたむ.
						current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );
						Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );
						current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );
						Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );

						for( int i = 0; i < current_player.DropCard.Count; i++ )
						{
							current_player.DropCard[i].SetState( CardInfo.STATE.MOVE, true );
						}

						EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard.Card.gameObject, m_SelectCard.Card.GetCardEffectRot() );
						DSM.Play( "SE", "18_cardset" );

						m_State = STATE.END;
					}
					break;

				// Reports completion; the state stays END until Stop sets it back to NONE.
				case STATE.END:
					is_end	= true;
					break;
			}

			return is_end;
		}

		public override void Stop()
		{
			// Only returns to idle; nothing already paid, dropped or placed is undone.
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		// ai.
		public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList( Player ai_player, Player target_player,bool is_last )
		{
			// Returns one evaluation entry with card_point 5 when IsUseAISkill finds a card, and
			// null rather than an empty list otherwise.
			if( IsUseAISkill( ai_player, target_player ) )
			{
				List<ThinkingRoutineBase.EvaluationData> list = new List<ThinkingRoutineBase.EvaluationData>();

				ThinkingRoutineBase.EvaluationData data = new ThinkingRoutineBase.EvaluationData();
				data.SetDefault( ai_player );
				data.card_point = 5.0f;
				list.Add( data );

				return list;
			}
			return null;
		}

		/// <summary>
		/// Returns false when the character area is exactly full. Otherwise it builds candidates
		/// from drop cards that have the feature and an affordable cost, gathers facts about the
		/// opponent's characters, and then tries fixed SysID rules in order. The first match stores
		/// its PosIndex and Cost for SetAILog and returns true.
		/// </summary>
		private bool IsUseAISkill( Player ai_player, Player target_player )
		{
			//スキルでキャラ置き場がいっぱいならタスキの効果を使わない
			if( ai_player.CharacterCard.Count == Defines.CHARA_PLACE_MAX )
			{
				return false;
			}
			//タスキのコストを払えないものは除外
			List<CardInfo> battle_list = new List<CardInfo>();
			for( int i = 0; i < ai_player.DropCard.Count; ++i )
			{
				bool is_ok = false;
				if( CardTable.IsContainFeature( ai_player.DropCard[i].FeatureID, "ボージャック一味", null ) )
				{
					is_ok = true;
				}
				if( is_ok && ai_player.DropCard[i].Cost <= ai_player.EnergyCard.Count )
				{
					battle_list.Add( ai_player.DropCard[i] );
				}
			}
            //相手を調べる
            //最低1枚は2以下コストの残ってるカードが残っているか
            bool is_cost_2 = false;
            //相手は全員レストカードか
            bool is_all_rest = true;
            //レストしているカードの枚数
            int rest_num = 0;
            //キャラ置き場の最大パワー
            int max_chara_power = 0;
            //壊されてないカード中で最低パワー
            int min_power = 0;
            // Only opponent characters not in BREAK_DONE count toward power and cost, and 0 in
            // min_power or max_chara_power means none was seen. For example, powers 10000 and
            // 20000 give min 10000 and max 20000. is_all_rest stays true when the opponent has no
            // unbroken characters.
            for( int i = 0; i < target_player.CharacterCard.Count; ++i )
            {
                //レスト中の場合は枚数増加
                if( target_player.CharacterCard[i].IsState( CardInfo.STATE.REST ) )
                {
                    ++rest_num;
                }
                //破壊状態でなければ
                if (! target_player.CharacterCard[i].IsState( CardInfo.STATE.BREAK_DONE ))
                {
                    //最大パワー計算
                    if (max_chara_power == 0 || max_chara_power < target_player.CharacterCard[i].Power)
                    {
                        max_chara_power = target_player.CharacterCard[i].Power;
                    }
                    //コスト2以下がいるか
                    if( target_player.CharacterCard[i].Cost <= 2 )
                    {
                        is_cost_2 = true;
                    }
                    //アクティブなキャラがいる場合全員ではない
                    if( ! target_player.CharacterCard[i].IsState(CardInfo.STATE.REST) )
                    {
                        is_all_rest = false;
                    }
                    //最低パワー計算
                    if (min_power == 0 || min_power > target_player.CharacterCard[i].Power)
                    {
                        min_power = target_player.CharacterCard[i].Power;
                    }
                }
                
            }
			//ドラゴンボール探索
			int dragon_ball_num = 0;
			// Counts deck cards with SysID "517"; only the "532" rule uses this count.
			List<CardInfo> deck_list = ai_player.Deck.GetCard( CardInfo.POSITION.DECK );
			for( int i = 0; i < deck_list.Count; i++ )
			{
				//ドラゴンボールのカード番号
				if( deck_list[i].SysID=="517" )
				{
					dragon_ball_num++;
				}
			}

			//ドラゴンボールは最優先
			for( int i = 0; i < battle_list.Count; ++i )
			{
				// A "517" candidate is taken before any other rule, with no further conditions.
				if( ( battle_list[i].SysID=="517" ) )
				{
					m_SelectIndex = battle_list[i].PosIndex;
					m_SelectCost = battle_list[i].Cost;
					return true;
				}
			}
			//オーディン、全員レストの場合は必ず使用
			if (rest_num >= 0 && is_all_rest)
			{
				for (int i = 0; i < battle_list.Count; ++i)
				{
					//オーディン
					if (battle_list[i].SysID == "515" && max_chara_power != 0)
					{
						m_SelectIndex = battle_list[i].PosIndex;
						m_SelectCost = battle_list[i].Cost;
						return true;
					}
				}
			}
			//相手の最低パワーが15000以下でデッキにドラゴンボールが残っているとき
			for( int i = 0; i < battle_list.Count; ++i )
			{
				// When the opponent has no unbroken characters, min_power is 0, which also passes
				// the 15000 check.
				if( ( battle_list[i].SysID == "532") && (min_power <= 15000) && (dragon_ball_num>0) )
				{
					m_SelectIndex = battle_list[i].PosIndex;
					m_SelectCost = battle_list[i].Cost;
					return true;
				}
			}
			//コス停、相手にコスト2以下のキャラがいる場合
			for( int i = 0; i < battle_list.Count; ++i )
			{
				if( ( battle_list[i].SysID == "520" ) && (is_cost_2 == true) )
				{
					m_SelectIndex = battle_list[i].PosIndex;
					m_SelectCost = battle_list[i].Cost;
					return true;
				}
			}
			//ラディッツ
			for( int i = 0; i < battle_list.Count; ++i )
			{
				if( ( battle_list[i].SysID == "518" ) )
				{
					m_SelectIndex = battle_list[i].PosIndex;
					m_SelectCost = battle_list[i].Cost;
					return true;
				}
			}
			//ヤムチャ、相手の最大パワー以上の場合
			for( int i = 0; i < battle_list.Count; ++i )
			{
				// With no unbroken opponent characters, max_chara_power is 0, so any "535"
				// candidate qualifies.
				if( ( battle_list[i].SysID == "535")  && 
					(max_chara_power <= battle_list[i].Power))
				{
					m_SelectIndex = battle_list[i].PosIndex;
					m_SelectCost = battle_list[i].Cost;
					return true;
				}
			}
			//コスト0のカード
			for( int i = 0; i < battle_list.Count; ++i )
			{
				// As a last resort, the first cost-0 candidate in drop-zone order is taken.
				if( battle_list[i].Cost == 0 )
				{
					m_SelectIndex = battle_list[i].PosIndex;
					m_SelectCost = battle_list[i].Cost;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs only when an AI player is writing its own log. It records one target at
		/// m_SelectIndex and then, m_SelectCost times, flags the unflagged energy card with the
		/// highest energy_score. For example, cost 2 with scores 0.3, 0.8 and 0.5 flags index 1 and
		/// then index 2. The strict comparison keeps the lower index on ties.
		/// </summary>
		private void SetAILog( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI() )
			{
				log.Param[(int)SKILL_PARAM_0509.SELECT_TARGET_NUM] = 1;
				log.Param[(int)SKILL_PARAM_0509.SELECT_TARGET_INDEX] = m_SelectIndex;

				for( int j = 0; j< m_SelectCost; j++ )
				{
					float	energy_score	= -1.0f;
					int		energy_index	= 0;
					for( int i = 0; i < current_player.EnergyCard.Count; i++ )
					{
						if( ! log.IsFlag( i ) )
						{
							AICardScoreData	score_data = Field.Instance.m_MissionData.GetAICardScore( current_player.EnergyCard[i].SysID );
							if( energy_score < score_data.energy_score )
							{
								energy_score	= score_data.energy_score;
								energy_index	= i;
							}
						}
					}
					log.SetFlag( energy_index, true );
				}
			}
		}
	}
}
