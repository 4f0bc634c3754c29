/*
 * Implements an evolution skill that becomes available while the owner's life count is at or below
 * a set border, then draws cards to hand or energy and runs an evolution flow. IsExecute flips
 * ready and the card's evolution-possible marker, Start seeds a queue of draw steps, and Update
 * walks a state machine: DRAW or DRAW_ENERGY for each queued step, MOVE_WAIT until drawn cards
 * settle, then EVOLUTION and EVOLUTION_WAIT. Subclasses configure it through one of the SetParam
 * overloads, and Stop does nothing here.
 */
using System.Collections.Generic;

namespace Battle
{
	/**
	 * @class DefaultEvolution
	 * @brief	進化：自分のライフエリアが指定枚数以下の場合、カードを指定枚数手札もしくはエナジーゾーンに引いてから進化します。
	 */
	public class DefaultEvolution : SkillBase
	{
		/**	@class	STATE	*/
		protected enum STATE
		{
			NONE = 0,
			DRAW,
			DRAW_ENERGY,
			MOVE_WAIT,
			EVOLUTION,
			EVOLUTION_WAIT,
		};

		protected enum TYPE
		{
			HAND	= 0,
			ENERGY,
		};

		/**	@brief	ドローの情報	*/
		protected struct DrawParam
		{
			public DrawParam( int card, TYPE type )
			{
				m_Card = card;
				m_Type = type;
			}
			public int m_Card;
			public TYPE m_Type;
		};

		/**	@var	m_State				状態	*/
		protected STATE							m_State = STATE.NONE;
		/**	@var	m_EvolutionFlow		進化のフローインスタンス	*/
		protected PhaseBase.EvolutionFlow		m_EvolutionFlow;
		/**	@var	is_control			フローの間、手札のコントロールがオフになるのを抑制するフラグ	*/
		protected bool							is_control;
		/**	@var	m_LifeBorder		発動条件、ここで設定した枚数以下なら発動可	*/
		protected int							m_LifeBorder;
		/**	@var	m_DrawParam			ドローのパラメータ	*/
		protected DrawParam						m_DrawParam;
		/**	@var	m_DrawParamList		ドローのパラメータリスト	*/
		protected List<DrawParam>				m_DrawParamList = new List<DrawParam>();
		/**	@var	m_DrawParamQueue	ドローのパラメータキュー	*/
		protected Queue<DrawParam>				m_DrawParamQueue = new Queue<DrawParam>();
		/**	@var	m_DeckDrawToEnergy		デッキドロー後エナジーに積むフロー	*/
		protected DeckDrawToEnergy				m_DeckDrawToEnergy = new DeckDrawToEnergy();

		/**
		 * @brief	パラメータのセット
		 * @param	life_border:発動条件
		 * @param	draw_card:ドロー枚数
		 */
		protected void SetParam( int life_border, int draw_card, TYPE type = TYPE.HAND )
		{
			// Single-step form: the list stays empty, so Start builds an empty queue and DRAW
			// keeps using this m_DrawParam for its one pass.
			m_LifeBorder		= life_border;
			m_DrawParam.m_Card	= draw_card;
			m_DrawParam.m_Type	= type;
		}

		/**
		 * @brief	パラメータのセット
		 * @param	life_border:発動条件
		 * @param	draw_param:ドローパラメータリスト
		 */
		protected void SetParam(int life_border, List< DrawParam > draw_param )
		{
			// Multi-step form: each entry becomes one DRAW pass in order; the list reference
			// itself is kept, and Start copies it into a fresh queue on every activation.
			m_LifeBorder		= life_border;
			m_DrawParamList		= draw_param;
		}

		/**
		 *	@brief		スキルタイプを取得
		 *	@retval		スキルタイプ
		 */
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.EVOLUTION;
		}

		/**
		 * @brief	エフェクトを再生するかどうかを取得
		 * @param	bool
		 * @retval	true……再生する
		 * @retval	false…再生しない
		 */
		public override bool	IsPlayEffect()
		{
			// True only between Start and the first Update, because every branch of DRAW leaves
			// that state on its first pass.
			return m_State == STATE.DRAW;
		}

		/**
		 *	@brief		実行中かどうかを判定する
		 *	@param	current_player	実行スキルのプレイヤー
		 *	@param	target_player	現在のプレイヤーのターゲット
		 *	@retval	true…実行中
		 *	@retval	false…未実行
		 */
		public override bool	IsRunning( Player current_player,  Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}
			return false;
		}

		/**
		 * @brief	実行可否判定
		 * @param	state	状態遷移情報
		 * @retval	true……実行OK
		 * @retval	false…実行NG
		 */
		public override bool	IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Conditions are only evaluated while idle; once running, the skill always reports
			// itself as not executable.
			if( m_State == STATE.NONE )
			{
				//	スキル無効か
				if( IsEnableSkill( current_player, target_player ) == false )
				{
					// The card's evolution-possible marker is changed only when IsReady actually
					// flips, so repeated polls do not reapply it.
					if( IsReady )
					{
						Card.SetEvolutionPossible( false );
					}
					return SetReady( false );
				}

				//	ライフ枚数条件を満たさないので発動不可
				if( current_player.LifeCard.Count > m_LifeBorder )
				{
					// Life above m_LifeBorder blocks the skill: with a border of 3, four life
					// cards fail here while three or fewer pass.
					if( IsReady )
					{
						Card.SetEvolutionPossible( false );
					}
					return SetReady( false );
				}

				if( IsReady == false )
				{
					Card.SetEvolutionPossible( true );
				}

				return SetReady( true );
			}
			return false;
		}

		/**
		 * @brief	実行開始
		 * @param	current_player	現在のプレイヤー
		 * @param	target_player	現在のプレイヤーのターゲット
		 * @param	log		演出ログ情報（nullの場合は生成、演出再生時のみ非nullが入る）
		 * @retval	true……成功
		 * @retval	false…失敗
		 */
		public override bool	Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			//	発動待機中なら開始する
			if( m_State == STATE.NONE )
			{
				// A new flow and a new queue are created per activation; because the queue is a
				// copy, dequeuing never shrinks m_DrawParamList for later uses.
				m_EvolutionFlow		= new PhaseBase.EvolutionFlow();
				m_DrawParamQueue	= new Queue<DrawParam>( m_DrawParamList );

				PlayLogInfo			= log;
				IsReady				= false;

				m_State				= STATE.DRAW;
				return true;
			}
			return false;
		}

		/**
		 * @brief	効果の更新
		 * @param	phase		フェイズのインスタンス
		 * @param	current_player	実行スキルのプレイヤー
		 * @param	target_player		現在のプレイヤーのターゲット
		 * @retval	true……処理終了
		 * @retval	false…処理継続
		 */
		public override bool	Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;

			switch( m_State )
			{
				case STATE.DRAW:
				{
					if( m_DrawParamQueue.Count > 0 )
					{
						// With an empty queue, the m_DrawParam set by the single-step SetParam
						// stays in use.
						m_DrawParam	= m_DrawParamQueue.Dequeue();
					}

					phase.SetActiveChoice( false );

					if( m_DrawParam.m_Card > 0 )
					{
						switch( m_DrawParam.m_Type )
						{
							case TYPE.HAND:
							{
								// temp_num keeps the deck count before drawing so the deck counter
								// can be tweened from old to new: drawing 3 from 20 animates 20 to
								// 17 over 0.3 seconds, at 0.1 per card.
								int	temp_num	= current_player.Deck.GetRestNum();
								current_player.Deck.Draw( current_player.HandCard, m_DrawParam.m_Card );
								// Every hand card is re-indexed and set moving so the new layout
								// animates; CONTROL is switched off during the move and its prior
								// value goes into is_control, which after the loop holds the last
								// hand card's value.
								for( int i = 0; i < current_player.HandCard.Count; ++i )
								{							 
									current_player.HandCard[ i ].PosIndex	= i;
									current_player.HandCard[ i ].PosNum	= current_player.HandCard.Count;
									current_player.HandCard[ i ].SetState( CardInfo.STATE.MOVE, true );
									is_control= current_player.HandCard[ i ].IsState( CardInfo.STATE.CONTROL );
									current_player.HandCard[ i ].SetState( CardInfo.STATE.CONTROL, false );
								}
								LTDescr d = LeanTween.value( Card.gameObject, temp_num, current_player.Deck.GetRestNum(), 0.1f*m_DrawParam.m_Card );
								d.setOnUpdate( Field.Instance.DeckParamUpdate );
								d.setOnUpdateParam( Info.PlayerType );
								
								m_State				= STATE.MOVE_WAIT;
								break;
							}
							case TYPE.ENERGY:
							{
								// Energy draws run through DeckDrawToEnergy across several
								// updates, and DRAW_ENERGY polls it until it finishes.
								m_DeckDrawToEnergy.StartFlow(m_DrawParam.m_Card);
								m_State = STATE.DRAW_ENERGY;
								break;
							}
						}

						//	ドロー発生後デッキアウトしたのなら敗北が確定する
						//	他のスキルの影響でデッキアウトを迎えた場合、即座に勝者を決めるのは危険である
						//	そのため、「進化」スキルが発動しているなら、このスキルが終わる時点でゲームを終了させる
						if ( phase.CheckDeckOut( current_player, target_player ) )
						{
							//	最後演出の再生ログ保存
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true )
							{
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
						}
					}
					else
					{
						// A zero-card step skips drawing and goes straight to the settle check.
						m_State				= STATE.MOVE_WAIT;
					}
					break;
				}
				case STATE.DRAW_ENERGY:
				{
					if( m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player) )
					{
						//	ドロー発生後デッキアウトしたのなら敗北が確定する
						//	他のスキルの影響でデッキアウトを迎えた場合、即座に勝者を決めるのは危険である
						//	そのため、「進化」スキルが発動しているなら、このスキルが終わる時点でゲームを終了させる
						if( m_DeckDrawToEnergy.IsDeckOut == true )
						{
							//	最後演出の再生ログ保存
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true )
							{
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
						}

						m_State				= STATE.MOVE_WAIT;
					}
					break;
				}
				//	ドローしたカードの移動待機中
				case STATE.MOVE_WAIT:
				{
					// Movement is only checked when the current step drew cards; otherwise is_move
					// stays false and the machine advances at once.
					bool	is_move = false;

					//	ドロー発動していたら
					if( m_DrawParam.m_Card > 0 )
					{
						//	ドローしたカードが動いているか判定する
						for( int i = 0; i < current_player.HandCard.Count; ++i )
						{
							if( current_player.HandCard[ i ].IsState( CardInfo.STATE.MOVE ) == true )
							{
								is_move = true;
								break;
							}
						}
					}

					//	継続かどうか
					if( is_move == false )
					{
						// Remaining queued steps loop back to DRAW; two hand entries run DRAW,
						// MOVE_WAIT, DRAW, MOVE_WAIT, then EVOLUTION.
						m_State	= m_DrawParamQueue.Count > 0 ? STATE.DRAW : STATE.EVOLUTION;
					}

					break;
				}
				case STATE.EVOLUTION:
				{
					// Restarts the chess clock for the card's owner if it is stopped, before the
					// evolution flow begins.
					if( SingletonMonoBehaviour< ChessClock >.Instance.IsStop() == true )
					{
						SingletonMonoBehaviour< ChessClock >.Instance.CountStart( Info.PlayerType );
					}

					Card.SetEvolutionPossible( false );
					m_EvolutionFlow.Init( current_player, Info.PlayerType, Info );

					// The Next button is disabled for the whole flow and set back to NEXT when
					// EVOLUTION_WAIT finishes.
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );

					m_State				= STATE.EVOLUTION_WAIT;
					break;
				}
				case STATE.EVOLUTION_WAIT:
				{
					// EvolutionFlow.Update is polled until it reports completion, and only then
					// does this Update return true.
					if( m_EvolutionFlow.Update() == true )
					{
						//	ドローさせていたらコントロールのオンをもとにもどす
						if( m_DrawParam.m_Card > 0 )
						{
							// Every hand card gets the one saved is_control value back, and only
							// when the last step drew cards.
							for( int i = 0; i < current_player.HandCard.Count; ++i )
							{
								current_player.HandCard[ i ].SetState( CardInfo.STATE.CONTROL, is_control );
							}
						}

						//	進化指定したカードがいた場合、これまでのカードを情報を上書きする
						//	ターゲットのライフ回復スキルや、攻撃先の指定などで、進化前の情報が必要とされ、情報が残ってしまう
						//	進化後のターゲットの補助スキルや、自ら攻撃する場合のみ、選択された情報に処理が進むようにすることで対応する。
						if( current_player.AttackCard != null &&
							current_player.AttackCard.UID == Info.UID )
						{
							// Attack and target slots of both players are checked by UID, and any
							// that still hold the pre-evolution info are pointed at Card.Info.
							current_player.AttackCard = Card.Info;
						}
						if( current_player.TargetCard != null &&
							current_player.TargetCard.UID == Info.UID )
						{
							current_player.TargetCard = Card.Info;
						}

						if( target_player.AttackCard != null &&
							target_player.AttackCard.UID == Info.UID )
						{
							target_player.AttackCard = Card.Info;
						}
						if( target_player.TargetCard != null &&
							target_player.TargetCard.UID == Info.UID )
						{
							target_player.TargetCard = Card.Info;
						}

						//	演出ログ保存
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true )
						{
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT );
						ret				= true;
					}
					break;
				}
			}
			return ret;
		}

		/**
		 @brief	効果の停止
		 */
		public override void Stop()
		{
		}
	}
}
