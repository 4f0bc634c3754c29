/*
 * Runs a battle-phase or defense-phase activated skill: the player discards two energy cards,
 * looks at up to four top deck cards, keeps at most one as a bullet card, and sends the rest to
 * the drop. The kept card's Power then boosts the attack, or the target side in the defense phase.
 * Start chooses the path. The local player chooses through the field selection list and records
 * every choice in PlayLogInfo.Param. The other side replays those Param values. Both paths then
 * share the drop, bullet and boost steps in Update, each driven by m_State across calls.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_0132
{
	// サシ！
	public class Activated : SkillBase
	{
		//各発動いろいろ人
		//カード操作
		public enum SKILL_PARAM_0132
		{
			/// <summary>
			/// These are indices into PlayLogInfo.Param. The energy loops use slot E2D_SELECT_INDEX
			/// + index, so the two discarded energy cards fill slots 3 and 4.
			/// </summary>
			E2D_SELECT_INDEX = 3,	//１枚目のエネルギーからの捨てるカードの数
			E2D_SELECT_INDEX_2 = 4,	//２枚目のエネルギーからの捨てるカードの数
			/// <summary>
			/// SELECT_DECK_NUM holds how many deck cards were kept, 0 or 1. SELECT_DECK_INDEX + n
			/// holds the deck-list position of the n-th kept card.
			/// </summary>
			SELECT_DECK_NUM	= 5,	//デッキから選ぶカードの数
			SELECT_DECK_INDEX = 6,	//デッキから選ぶカードの位置
		}
		
		/// <summary>
		/// The local path runs E2D_IN, E2D_SELECT, E2D, DECK_SELECT, DECK_SELECT_OUT. The replay
		/// path runs CONNECT_WAITING, E2D_CONNECT_MOVE, E2D, CONNECT_MOVE. Both paths end with
		/// DROP_MOVE, DECK_MOVE and EXEC.
		/// </summary>
		enum STATE
		{
			NONE = 0,
			CONNECT_WAITING,			//通信開始
			E2D_CONNECT_MOVE,			//通信でエネルギーの移動アニメーション開始
			E2D_IN,						//エネルギー選択開始
			E2D_SELECT,					//エネルギー選択
			E2D,						//エネルギー移動
			DECK_SELECT_IN,				//選択開始
			DECK_SELECT,				//デッキから選択
			/// <summary>
			/// No case in Update handles this state, so the skill idles here until the selection
			/// list's Out callback sets DROP_MOVE.
			/// </summary>
			DECK_SELECT_OUT,			//選択完了
			DROP_MOVE,					//捨て札移動
			DECK_MOVE,					//表ドロップ
			CONNECT_MOVE,				//通信で選択しているかのアニメーション開始
			EXEC,						//発動中
		}

		//エネルギーから捨てるカード枚数
		private const int E2D_SELECT_NUM = 2;

		//デッキから選ぶカード枚数
		private const int SELECT_NUM = 1;

		//デッキから引く枚数
		private const int HEAD_DRAW_NUM = 4;

		/// <summary>
		/// NONE means idle. IsRunning treats any other value as running, and Stop and Reset return
		/// the state here.
		/// </summary>
		private STATE m_State;

		//デッキの捨て枚数
		private int m_HeadDrawNum;

		//選択枚数
		private int m_SelectNum;
		
		//選択カード
		private Card[] m_E2D_SelectCard = new Card[E2D_SELECT_NUM];
		
		//選択カード
		private Card[] m_SelectCard = new Card[SELECT_NUM];

		//生成
		static public SkillBase Create()
		{
			return new Activated();
		}

		//スキルエフェクト
		public override bool IsPlayEffect()
		{
			// This is true only in the first state of either path, so the skill effect is
			// requested once, as activation begins.
			return (m_State == STATE.E2D_IN || m_State == STATE.CONNECT_WAITING);
		}	

		//アクティブ
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_BATTLE;
		}
		
		//----------------------------------------------
		//スキルエフェクト
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}

		//稼動中確認
		public override bool IsRunning(Player current_player, Player target_player)
		{
			return (m_State != STATE.NONE);
		}

		//発動条件
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			//発動チェック
			if (m_State == STATE.NONE)
			{
				// These checks run only while idle. The skill must be enabled, the phase must be
				// battle or defense, and the card must be the attacker or the target. It must also
				// be that side's turn: in DEFENSE the turn is checked for target_player, otherwise
				// for current_player.
				if (!IsEnableSkill(current_player, target_player)){ return SetReady(false); }
				if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE){ return SetReady(false); }
				if (!IsAttack(current_player, Card.Info) && !IsTarget(target_player, Card.Info))	{ return SetReady(false); }
				if (state_info.Phase != StateInfo.PHASE.DEFENSE)
				{
					if (!IsCurrentTurn(state_info, current_player)) { return SetReady(false); }
				}
				else
				{
					if (!IsCurrentTurn(state_info, target_player)) { return SetReady(false); }
				}

				// The card must be in the HERO position. The player must hold at least
				// E2D_SELECT_NUM energy cards, because exactly two are discarded.
				if (Info.Position != CardInfo.POSITION.HERO) { return SetReady(false); }

				//エネルギーカードを持っているか
				if (current_player.EnergyCard.Count < E2D_SELECT_NUM) { return SetReady(false); }

				return SetReady(true);
			}
			else
			{
				// While running, this stays true until the turn ends, then clears the ready flag
				// and returns false.
				if (!IsEndTurn(state_info)) { return SetReady(false); }

				return true;
			}
		}
		
		//発動
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			//発動開始(最初のみ)
			if(m_State == STATE.NONE)
			{
				// Ready is cleared as the skill starts.
				SetReady(false);	//score発動不能
				
				PlayLogInfo = log;
				// A log belonging to the local player starts the interactive energy selection. Any
				// other log is replayed from its Param values.
				m_State = (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))?STATE.E2D_IN:STATE.CONNECT_WAITING;
				
				return true;
			}
			// Calling Start while the skill is already running stops it and reports failure.
			Stop();
			return false;
		}
		
		//発動中
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool ret = false;
			

			switch(m_State)
			{
			case STATE.CONNECT_WAITING:	//対戦通信中
				// Replay: each logged index picks a card from EnergyCard. Both indices are read
				// before anything leaves the list, so they refer to the same order the sender saw.
				// The cards take consecutive drop slots, e.g. with 5 drop cards they get PosIndex
				// 5 and 6, and are then shown and set moving.
				for(int index=0; index<E2D_SELECT_NUM; ++index)
				{
					int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0132.E2D_SELECT_INDEX + index];
					m_E2D_SelectCard[index] = current_player.EnergyCard[select_index].Card;
					m_E2D_SelectCard[index].Info.Position = CardInfo.POSITION.DROP;
					m_E2D_SelectCard[index].Info.PosIndex = current_player.DropCard.Count + index;
					
					m_E2D_SelectCard[index].Info.SetState(CardInfo.STATE.CONTROL, false);
					m_E2D_SelectCard[index].Info.SetState(CardInfo.STATE.HIDE, false);
					m_E2D_SelectCard[index].Info.SetState(CardInfo.STATE.MOVE, true);
				}
				
				m_State = STATE.E2D_CONNECT_MOVE;
				break;
			
			case STATE.E2D_CONNECT_MOVE:
				
				// This waits until neither discarded energy card is still moving before E2D
				// updates the lists.
				bool is_active_move = false;
				for (int i = 0; i < E2D_SELECT_NUM; ++i)
				{
					if (m_E2D_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
					{
						is_active_move = true;
						break;
					}
				}
				
				if(!is_active_move)
				{
					m_State = STATE.E2D;
				}
				break;
				
			case STATE.E2D_IN:
				//ドロップ選択開始

				Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
				Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
				
				//対象指示
				Field.Instance.m_SelectCardListFlow.TypeClear();
				// Asks the local player for exactly E2D_SELECT_NUM of their own energy cards.
				Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
				Field.Instance.m_SelectCardListFlow.NeedNum = E2D_SELECT_NUM;
				Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null);
				
				//手札操作停止
				Field.Instance.m_HandScrollList.End();
				
				m_State = STATE.E2D_SELECT;
				break;
			
			case STATE.E2D_SELECT:
				// The flow's Update returns true once the choice is confirmed. OutDrop's callback
				// then stores both cards and their list indices in Param slots 3 and 4 for the
				// other side, and moves on to E2D.
				if (Field.Instance.m_SelectCardListFlow.Update())
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

					Field.Instance.m_SelectCardListFlow.OutDrop(
						()=>{
								if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
								{
									for(int index=0; index<E2D_SELECT_NUM; ++index)
									{
										m_E2D_SelectCard[index] = Field.Instance.m_SelectCardListFlow.GetSelectCard(index);
										PlayLogInfo.Param[(int)SKILL_PARAM_0132.E2D_SELECT_INDEX + index] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(index);
									}
								}
								
								m_State = STATE.E2D;
							});
				}
				break;
				
			// Both paths arrive here after the two energy cards are marked for the drop.
			// AppendList is called on DropCard with POSITION.DROP and TrimList on EnergyCard with
			// POSITION.ENERGY, then the UI counters are refreshed from the new list sizes.
			case STATE.E2D:
				{
					//エネルギー -> ドロップ
					int moved_drop_offset = current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP, null);
					
					//エネルギー -> ドロップ
					int moved_energy_offset = current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);
					
					//レベル更新
					Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);

					//発動発動かチェック
					m_HeadDrawNum = System.Math.Min(HEAD_DRAW_NUM, current_player.Deck.GetRestNum());
					// m_HeadDrawNum, set just above, caps the cards looked at by the deck's
					// remainder, e.g. 3 cards left gives 3 instead of 4. The local player then
					// picks 0 or 1 of those top cards, while the replay side jumps to CONNECT_MOVE
					// to read the log.
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						//player選択待
						
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						
						//対象指示
						Field.Instance.m_SelectCardListFlow.TypeClear();
						// NUM_MIN_MAX with MinNum 0 and MaxNum SELECT_NUM lets the player keep
						// none or one. HEAD_DRAW with HeadDrawNum limits the list to the top
						// cards.
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.ACTIVE_PRESSURE);
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.MinNum = 0;
						Field.Instance.m_SelectCardListFlow.HeadDrawNum = m_HeadDrawNum;
						Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK, null);
						
						m_State = STATE.DECK_SELECT;
					}
					else
					{
						//相手を待機
						//演出開始タイミングへ
						m_State = STATE.CONNECT_MOVE;
					}
				}
				break;
			case STATE.DECK_SELECT:
				// If the chess clock is stopped during the choice, it is started for this card's
				// player. It is stopped as soon as the choice is confirmed.
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
				{//素引き対策
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				}

				if (Field.Instance.m_SelectCardListFlow.Update())
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();	//チェス時計ストップ
					
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

					Field.Instance.m_SelectCardListFlow.Out(
						()=>{
								// The kept count and each kept card's deck index go into Param
								// slots 5 and 6 before the log is added, because CONNECT_MOVE on
								// the other side reads them back from those slots.
								m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
								PlayLogInfo.Param[(int)SKILL_PARAM_0132.SELECT_DECK_NUM] = m_SelectNum;
								
								for(int index=0; index<m_SelectNum; ++index)
								{
									m_SelectCard[index] = Field.Instance.m_SelectCardListFlow.GetSelectCard(index);
									PlayLogInfo.Param[(int)SKILL_PARAM_0132.SELECT_DECK_INDEX + index] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(index);
								}
								
								//ログ書き込み
								PlayLog.Instance.AddLog(PlayLogInfo);
								
								m_State = STATE.DROP_MOVE;
							});
					

					// This is set right after Out is called, and the callback above later replaces
					// it with DROP_MOVE.
					m_State = STATE.DECK_SELECT_OUT;
				}
				break;
				
			case STATE.CONNECT_MOVE:
				{
					//演出開始
					m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0132.SELECT_DECK_NUM];
					// Replay: the logged indices are resolved against the current DECK list, which
					// must still be in the order the sender saw.
					List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
					for (int index = 0; index < m_SelectNum; index++)
					{
						int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0132.SELECT_DECK_INDEX + index];
						m_SelectCard[index] = deck[select_index].Card;
					}
					
					//捨て移動開始
					m_State = STATE.DROP_MOVE;
				}
				break;
				
			case STATE.DROP_MOVE:
				{
					//捨てる対象に移動
					List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
					// Walks the first m_HeadDrawNum deck cards, matching kept cards by UID. Every
					// card not kept is shown and sent to the drop, e.g. looking at 4 cards with 1
					// kept sends 3 to the drop.
					int drop_add_offset = 0;
					for (int index = 0; index < m_HeadDrawNum ; index++)
					{
						bool is_selected = false;
						for(int skip_index = 0; skip_index < m_SelectNum; ++skip_index)
						{
							if (deck[index].UID == m_SelectCard[skip_index].Info.UID)
							{
								is_selected = true;
								break;
							}
						}
						
						if(!is_selected)
						{
							deck[index].SetState(CardInfo.STATE.CONTROL, false);	//操作停止
							deck[index].Position = CardInfo.POSITION.DROP;
							// PosIndex takes the drop count before AppendList adds the card, so
							// each dropped card lands after the ones before it.
							deck[index].PosIndex = current_player.DropCard.Count;
							deck[index].PosNum = current_player.DropCard.Count + 1;
							deck[index].SetState(CardInfo.STATE.SELECT, false);		//未使用へ変更
							deck[index].SetState(CardInfo.STATE.HIDE, false);		//表示
							deck[index].SetState(CardInfo.STATE.MOVE, true);		//移動開始
							current_player.AppendList(current_player.DropCard, deck[index]);
							drop_add_offset++;
						}
					}
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
					
					m_State = STATE.DECK_MOVE;
				}
				break;

			case STATE.DECK_MOVE:
				//反動札へセットする
				for (int index = 0; index < m_SelectNum; index++)
				{
					// Kept cards move to BULLET, and each one starts 0.5 seconds after the
					// previous card.
					m_SelectCard[index].Info.SetState(CardInfo.STATE.CONTROL, false);	//操作停止
					m_SelectCard[index].Info.SetState(CardInfo.STATE.MOVE, true);		//移動開始
					m_SelectCard[index].Info.Position = CardInfo.POSITION.BULLET;
					m_SelectCard[index].Info.PosIndex = current_player.BulletCard.Count + index;
					m_SelectCard[index].Info.PosNum = current_player.BulletCard.Count + m_SelectNum;

					float delay = index * 0.5f;	//左から指定枚数動かす
					m_SelectCard[index].SetDelay(delay);

					current_player.AppendList(current_player.BulletCard, m_SelectCard[index].Info);	//反動へ移動
				}

				//デッキ切れ
				phase.CheckDeckOut(current_player, target_player);
				
				//残りのデッキ位置を移動
				List<CardInfo> deck_card = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
				// After the deck-out check, the cards left in the deck are renumbered and set
				// moving. For example, 3 remaining cards get PosIndex 0, 1 and 2 with PosNum 3.
				for (int index = 0; index < deck_card.Count; index++)
				{
					deck_card[index].PosIndex = index;
					deck_card[index].PosNum = deck_card.Count;
					deck_card[index].SetState(CardInfo.STATE.MOVE, true);	//移動開始
					deck_card[index].SetState(CardInfo.STATE.CONTROL, false);	//操作停止
				}
				Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
				
				m_State = STATE.EXEC;
				break;
			
			case STATE.EXEC:
				{
					//演出
					bool is_move = false;
					// Waits until no kept card is still moving. With none kept this passes at once
					// and no boost is applied.
					for(int index=0; index<m_SelectNum; ++index)
					{
						if (m_SelectCard[index].Info.IsState(CardInfo.STATE.MOVE))
						{
							is_move = true;
							break;
						}
					}
					
					// Each kept card's Power is added to the attack through current_player outside
					// DEFENSE, and to the target side through target_player in DEFENSE. The phase
					// is read from StateInfo at this point.
					if(!is_move)
					{
						//カード情報をもとに
						if(StateInfo.Phase != StateInfo.PHASE.DEFENSE)
						{
							for(int index=0; index<m_SelectNum; ++index)
							{
								UpAttackParam(current_player, m_SelectCard[index].Info.Power, m_SelectCard[index].Info);
							}
						}
						else
						{
							for (int index = 0; index < m_SelectNum; ++index)
							{
								UpTargetParam(target_player, m_SelectCard[index].Info.Power, m_SelectCard[index].Info);
							}
						}
						// True is returned only on this call, ending the skill's Update loop.
						ret = true;
					}
				}
				break;
			}
			return ret;
		}


		//発動停止
		public override void Stop()
		{
			// Only the state is reset here. The card arrays and counts keep their values until the
			// next run overwrites them.
			m_State = STATE.NONE;
		}
		//リセット
		public override void Reset()
		{
			Stop();
		}
	}
}
