/*
 * Runs an activated main-phase skill in three steps: it drops this card from the field, discards a
 * fixed number of energy cards, and, with a red leader, runs a deck-to-field pick limited to one
 * target ID. Each step is a separate flow object, started in one Update state and polled in the
 * next until it reports done. Live choices are written into PlayLogInfo.Param and logged once at
 * the end. When replaying, the same slots are read to preset each flow's selections. IsExecute,
 * Start and Update share m_State, so a run can begin only from NONE.
 */
using UnityEngine;

namespace Battle.Skill_0602
{
	public class Activated : SkillBase
	{
		//----------------------------------
		// プロトタイプ形式
		//----------------------------------
		//【起動】:タップ自分のキャラ１体：コントロールが自分なら、
		//　　　　そのキャラを捨て札に置き、コストが３以下の赤の別のキャラを
		//　　　　コントロールを取らずに場に出せます。
		//
		//【タイムラグ】:場に出したキャラが、１ターンに１度のみ攻撃できる
		//
		//----------------------------------
		// [0]INFO_INDEX
		public enum SKILL_PARAM_0602
		{
			/// <summary>
			/// Each list is stored as a count slot followed by its indices in consecutive slots:
			/// two energy indices occupy slots 4 and 5, and one deck index occupies slot 7, just
			/// before the drop count at slot 8.
			/// </summary>
			SELECT_ENERGY_NUM		= 3,
			SELECT_ENERGY_INDEX_1	= 4,
			SELECT_ENERGY_INDEX_2	= 5,
			SELECT_DECK_NUM			= 6,
			SELECT_DECK_INDEX		= 7,
			SELECT_DROP_NUM			= 8,
			SELECT_DROP_INDEX		= 9,
		}

		
		
		enum STATE
		{
			NONE,
			FADE,			//フェード待機
			THIS_DROP,		//効果対象を捨てる
			ENERGY_TO_DROP,	//エナジーを捨てる
			DECK_TO_BATTLE,	//カード指定
			EXEC,			//効果使用
		}
		private STATE m_State = STATE.NONE;
		/// <summary>
		/// Energy needed to become ready, and also the exact number the player must pick
		/// (NUM_NEED).
		/// </summary>
		private const int SELECT_ENERGY_NUM = 2;
		/// <summary>
		/// Upper limit for the deck pick; the minimum is 0, so the player may choose none.
		/// </summary>
		private const int SELECT_NUM = 1;
		/// <summary>
		/// Only cards matching this ID are offered by the deck selection.
		/// </summary>
		private const string TARGET_SYS_ID = "603";
		int m_ExecTurn;
		private BattleToDrop m_ThisToDrop = new BattleToDrop();
		EnergyToDrop m_EnergyToDrop = new EnergyToDrop();
		DeckToBattle m_DeckToBattle = new DeckToBattle();

		
		public Activated()
		{
		}
		
		public static SkillBase Create()
		{
			return new Skill_0602.Activated();
		}
		
		public override SKILL_TYPE GetSkillType()	{	return SKILL_TYPE.ACTIVATED_MAIN;	}


		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
		}


		public override bool IsPlayEffect()
		{
			return false;
		}
		
		
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if ( m_State != STATE.NONE )
			{
				return true;
			}
			
			return false;
		}


		/// <summary>
		/// In NONE this requires the main phase, the owner's turn, at least two energy cards and a
		/// field position. Once running, it goes through SetReady(false) on the turn recorded at
		/// readiness and returns true on any other turn.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if ( m_State == STATE.NONE )
			{
				//メインフェーズか
				if ( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return SetReady( false );
				}
				
				//自分のプレイヤーのターン中か
				if ( !IsCurrentTurn( state_info, current_player ) )
				{
					return SetReady( false );
				}

				//エナジーが２個以上必要
				if ( current_player.EnergyCard.Count < SELECT_ENERGY_NUM )
				{
					return SetReady( false );
				}
				
				//場に出ているか
				if ( Info.Position == CardInfo.POSITION.CHARACTER )
				{
					m_ExecTurn = state_info.Turn;
					return SetReady( true );
				}
				return SetReady( false );
			}

			//開始ターンは実行しない
			if ( m_ExecTurn == state_info.Turn )
			{
				return SetReady( false );
			}

			return true;
		}
		
		/// <summary>
		/// Starts only from NONE; from any other state it calls Stop and returns false.
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if ( m_State == STATE.NONE )
			{
				PlayLogInfo = log;
				m_State = STATE.FADE;
				SetReady( false );

				return true;
			}
			else
			{
				Stop();
				return false;
			}
		}
		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;

			switch( m_State )
			{
			// No fade happens here: this state starts dropping this card, found by its own index
			// in the owner's character list.
			case STATE.FADE:
				//効果対象を捨て札に置く
				m_ThisToDrop.StartFlow( false, current_player.CharacterCard.IndexOf( Info ), StateInfo.IsBattleChange, true, false );
				m_State = STATE.THIS_DROP;
				break;

			case STATE.THIS_DROP:
				if ( m_ThisToDrop.UpdateFlow( Info, current_player ) )
				{
					//いらないものを破棄
					m_EnergyToDrop.TypeClear();

					//入力分か
					bool isPlayerLog = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					
					if ( isPlayerLog )
					{
						// Live input must pick exactly SELECT_ENERGY_NUM energy cards.
						m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
						m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
					}
					else
					{
						// On replay the logged count and indices are preset; for example, a count
						// of 2 reads slots 4 and 5.
						int	aSelectNum	= PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_ENERGY_NUM ];
						m_EnergyToDrop.m_SelectNum	= aSelectNum;
						for ( int i = 0; i < aSelectNum; ++i )
						{
							m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_ENERGY_INDEX_1 + i ] );
						}
					}

					m_EnergyToDrop.StartFlow( isPlayerLog, current_player, target_player, false );
					m_State = STATE.ENERGY_TO_DROP;
				}
				break;

			case STATE.ENERGY_TO_DROP:
				// Live energy picks are copied into Param here but not logged yet.
				if ( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) )
				{
					bool isPlayerLog = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

					if ( isPlayerLog )
					{
						int	aSelectNum	= m_EnergyToDrop.m_SelectNum;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_ENERGY_NUM ]	= aSelectNum;
						for ( int i = 0; i < aSelectNum; ++i )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_ENERGY_INDEX_1 + i ]	= m_EnergyToDrop.m_SelectIndex[i];
						}
					}

					//色が赤の時に効果を使用
					if ( current_player.HeroCard.Color == GameDefine.CARD_COLOR_RED )
					{
						//カードを指定する
						m_DeckToBattle.TypeClear();

						// Reached only with a red leader. Live input may choose 0 to SELECT_NUM
						// cards matching TARGET_SYS_ID; SetSelectType is called once for the count
						// range and once for the ID filter.
						if ( isPlayerLog )
						{
							//プレイヤー動作
							m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
							m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
							m_DeckToBattle.SelectCardListFlow.MinNum	= 0;
							m_DeckToBattle.SelectCardListFlow.MaxNum	= SELECT_NUM;
							m_DeckToBattle.SelectCardListFlow.AddTargetID( TARGET_SYS_ID );
						}
						else
						{
							//ログ
							int	aSelectNum	= PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_DECK_NUM ];
							// On replay both the selected deck indices and the drop indices are
							// preset from their logged counts.
							m_DeckToBattle.m_SelectNum	= aSelectNum;
							for ( int i = 0; i < aSelectNum; ++i )
							{
								m_DeckToBattle.AddSelectIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_DECK_INDEX + i ] );
							}
							int	aDropNum	= PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_DROP_NUM ];
							for ( int i = 0; i < aDropNum; ++i )
							{
								m_DeckToBattle.AddDropIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_DROP_INDEX + i ] );
							}
						}

						m_DeckToBattle.StartFlow( isPlayerLog, current_player, target_player );
						m_State = STATE.DECK_TO_BATTLE;
					}
					else
					{
						//プレイログ
						if ( isPlayerLog )
						{
							// Without a red leader no deck step runs, so the energy choices are
							// logged here instead.
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
					
						m_State = STATE.EXEC;
					}
				}
				break;

			case STATE.DECK_TO_BATTLE:
				if ( m_DeckToBattle.UpdateFlow( phase, StateInfo, Info ) )
				{
					//プレイログ
					if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// The log is written once, holding the energy, deck and drop selections
						// together.
						int	aSelectNum	= m_DeckToBattle.m_SelectNum;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_DECK_NUM ]	= aSelectNum;
						for ( int i = 0; i < aSelectNum; ++i )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_DECK_INDEX + i ]	= m_DeckToBattle.m_SelectIndex[i];
						}
						int	aDropNum	= m_DeckToBattle.m_DropNum;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_DROP_NUM ]	= aDropNum;
						for ( int i = 0; i < aDropNum; ++i )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0602.SELECT_DROP_INDEX + i ]	= m_DeckToBattle.m_DropIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					m_State = STATE.EXEC;
				}
				break;

			case STATE.EXEC:
				// m_State stays EXEC after completion, so IsRunning keeps reporting true until
				// Stop or Reset sets NONE.
				is_end = true;
				break;
			}
			
			return is_end;
		}
		
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
	}
}
