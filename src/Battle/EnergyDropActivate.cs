/*
 * Implements a skill that drops a set number of energy cards and raises power through
 * CommonFieldPowerUp, or BattleFieldPowerUp in the battle phase, undoing every raise when stopped.
 * IsExecute gates activation on turn ownership, card position, phase and energy count, and once
 * running reports the end condition instead. Start picks either on-screen selection (IN, SELECT)
 * or replay of indices stored in PlayLogInfo (CONNECT_WAITING, CONNECT_MOVE), and both paths meet
 * at UP. m_ContinueCnt counts applied raises so Stop can reverse each one; subclasses set phase,
 * drop count, amount and end type via SetParam.
 */
using UnityEngine;

namespace Battle
{
	/**
	 * @class EnergyDropActivate
	 * @brief	エナジーを指定枚数ドロップし、ターン中のパワー上昇 [V.2.1]
	 */
	public class EnergyDropActivate : SkillBase
	{
		/**	@class	STATE	*/
		protected enum STATE
		{
			NONE = 0,
			CONNECT_WAITING,
			CONNECT_MOVE,
			IN,
			SELECT,
			UP,
			UP_WAITING,
		};

		/**	@enum	END_TYPE	*/
		protected enum END_TYPE
		{
			TURN = 0,
			BATTLE,
		};


		/**	@var	m_State			状態	*/
		protected STATE				m_State = STATE.NONE;
		protected int				m_ExecTurn;
		protected StateInfo			m_StateInfo;
		protected StateInfo.PHASE	m_Phase;
		protected int				m_DropNum;
		protected int				m_UpParam;
		protected END_TYPE			m_EndType;
		protected Player			m_CurrentPlayer;
		protected Player			m_TargetPlayer;
		protected bool				m_IsContinue;
		protected int				m_ContinueCnt;

		/**	@var	m_SelectNum		選択枚数	*/
		protected int				m_SelectNum;
		/**	@var	m_SelectCard	選択カード	*/
		protected Card				m_SelectCard;

		/**
		 *	@enum	SKILL_PARAM_ACTIVATE
		 *	@brief	スキル発動処理に必要なパラメータの配置
		 */
		protected enum SKILL_PARAM_ACTIVATE
		{
			/// <summary>
			/// Indices into PlayLogInfo.Param: the count sits at index 3 and the chosen energy
			/// indices follow from 4, so two selections occupy 4 and 5.
			/// </summary>
			SELECT_NUM = 3,
			SELECT_INDEX = SELECT_NUM + 1,
		};

		/**
		 * @brief 	コンストラクタ
		 */
		public EnergyDropActivate() : base()
		{
		}

		/**
		 * @brief パラメータのセットを行う
		 * @param phase     発動フェイズ
		 * @param drop_num  ドロップ枚数
		 * @param up_param  上昇パラメータ
		 * @param end_type  終了ステップのタイプ
		 * @param is_continue   スキル発動数ではなくスキルの発動回数にするか
		 */
		protected void SetParam(
			StateInfo.PHASE phase,
			int drop_num,
			int up_param,
			END_TYPE end_type,
			bool is_continue = false)
		{
			m_Phase		= phase;
			m_DropNum	= drop_num;
			m_UpParam	= up_param;
			m_EndType	= end_type;

			// The raise counter restarts at zero whenever parameters are set.
			m_ContinueCnt	= 0;
			m_IsContinue	= is_continue;
		}

		/**
		 @brief	エフェクトを再生するかどうかを取得
		 @param	bool
		 @retval	true……再生する
		 @retval	false…再生しない
		*/
		public override bool	IsPlayEffect()
		{
			return (m_State == STATE.IN);
		}

		/**
		 * @brief	スキルタイプを取得
		 * @retval	スキルタイプ
		 */
		public override SKILL_TYPE	GetSkillType()
		{
			// Main-phase configurations report as activated-main skills, and every other phase
			// reports as automatic.
			return (m_Phase == StateInfo.PHASE.MAIN)
				?	SKILL_TYPE.ACTIVATED_MAIN
				:	SKILL_TYPE.AUTOMATIC;
		}

		/**
		 * @brief	スキルエフェクトを再生する
		 */
		public override void	PlaySkillEffect()
		{
			if( m_State == STATE.IN )
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
			}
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
			// Kept for Update and Stop, which pass it to the battle power-up and power-down calls.
			m_StateInfo	= state_info;

			//	発動開始
			if( m_State == STATE.NONE )
			{
				//	スキル無効か
				if( IsEnableSkill( current_player, target_player ) == false )
				{
					return SetReady( false );
				}
				// For DEFENSE the turn check uses target_player; every other phase requires
				// current_player to hold the turn.
				if( m_Phase != StateInfo.PHASE.DEFENSE )
				{
					//	自分のターンかどうか
					if( IsCurrentTurn( state_info, current_player ) == false )
					{
						return SetReady( false );
					}
				}
				else
				{
					//	攻撃されたプレイヤーがまだターンプレイヤー（発動権はターン終了時点で切り替わるため）か
					if (IsCurrentTurn( state_info, target_player ) == false )
					{
						return SetReady( false );
					}
				}

				//	キャラクターもしくは主人公か判定
				if( Info.Position != CardInfo.POSITION.CHARACTER &&
					Info.Position != CardInfo.POSITION.HERO )
				{
					return SetReady( false );
				}

				//	発動フェイズか判定
				if( state_info.Phase != m_Phase )
				{
					return SetReady( false );
				}

				//	ドロップ枚数のエナジーがあるか判定
				if (current_player.EnergyCard.Count < m_DropNum)
				{
					// Example: with m_DropNum 2, a player holding one energy card is refused.
					return SetReady(false);
				}

				m_ExecTurn	= state_info.Turn;

				return SetReady( true );
			}

			//	発動終了
			switch( m_EndType )
			{
				// Once running, TURN returns true only at turn end and BATTLE only while
				// IsCurrentBattlePhase holds; otherwise ready is cleared and false is returned.
				case END_TYPE.TURN:		{	if( IsEndTurn( state_info ) == false ) { return SetReady( false ); }	break;	}
				case END_TYPE.BATTLE:	{	if( IsCurrentBattlePhase( state_info, current_player, null ) == false ) { return SetReady( false ); }	break;	}
			}

			return true;
		}

		/**
		 * @brief 効果の実行
		 * @param current_player 実行スキルのプレイヤー
		 * @param target_player  現在のプレイヤーのターゲット
		 * @param log		演出ログ情報（nullの場合は生成、演出再生時のみ非nullが入る）
		 * @retval true……成功
		 * @retval false…失敗
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer		= current_player;
			m_TargetPlayer		= target_player;

			if( m_State == STATE.NONE )
			{
				SetReady( false );

				PlayLogInfo	= log;

				//	プレイヤー操作中ならカードを選択させる、演出再生中ならログの選択結果を反映する
				m_State		= ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true ) ? STATE.IN : STATE.CONNECT_WAITING;
				return true;
			}
			// Starting while already running stops instead, which reverses every raise counted in
			// m_ContinueCnt, and reports failure.
			Stop();
			return false;
		}

		/**
		 * @brief 効果の更新
		 * @param phase          フェイズのインスタンス
		 * @param current_player 実行スキルのプレイヤー
		 * @param target_player  現在のプレイヤーのターゲット
		 * @retval true……処理終了
		 * @retval false…処理継続
		 */
		public override bool	Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;

			switch( m_State )
			{
				//	選択対象の選択アニメーション待機中
				case STATE.CONNECT_WAITING:
				{
					//	選択枚数を取得
					m_SelectNum	= PlayLogInfo.Param[ (int)SKILL_PARAM_ACTIVATE.SELECT_NUM ];

					// Each logged index picks an energy card that is re-marked as DROP and set
					// moving; PosIndex continues after the current drop pile, so with 5 drop cards
					// two selections get 5 and 6.
					for( int i = 0; i < m_SelectNum; ++i )
					{
						int	index		= PlayLogInfo.Param[ (int)SKILL_PARAM_ACTIVATE.SELECT_INDEX + i ];

						//	選択カードを取得
						m_SelectCard	= current_player.EnergyCard[ index ].Card;
						m_SelectCard.Info.Position	= CardInfo.POSITION.DROP;
						m_SelectCard.Info.PosIndex	= current_player.DropCard.Count + i;
						m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL, false );
						m_SelectCard.Info.SetState( CardInfo.STATE.HIDE, false );
						m_SelectCard.Info.SetState( CardInfo.STATE.MOVE, true );
					}

					m_State		= STATE.CONNECT_MOVE;
 
					break;
				}
				//	接続中の選択対象移動待機中
				case STATE.CONNECT_MOVE:
				{
					//	移動中は待機
					if( m_SelectCard.Info.IsState( CardInfo.STATE.MOVE ) == true )
					{
						break;
					}

					// Advances once the card left in m_SelectCard, the last one picked in the
					// loop, has stopped moving.
					m_State		= STATE.UP;

					break;
				}
				case STATE.IN:
				{
					// Opens the confirm prompt and an energy selection list that needs m_DropNum
					// cards, and ends hand scrolling while it is shown.
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Drop" ) );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

					Field.Instance.m_SelectCardListFlow.TypeClear();
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
					Field.Instance.m_SelectCardListFlow.NeedNum	= m_DropNum;
					Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY );
					Field.Instance.m_HandScrollList.End();

					m_State		= STATE.SELECT;

					break;
				}
				//	カードの選択中
				case STATE.SELECT:
				{
					// The switch to UP happens inside the OutDrop callback, so this case keeps
					// polling until that callback has run.
					if( Field.Instance.m_SelectCardListFlow.Update() == true )
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

						Field.Instance.m_SelectCardListFlow.OutDrop( () =>
						{
							//	演出ログ保存
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true )
							{
								// On the interactive path the chosen count and energy indices are
								// written into Param in the same layout that CONNECT_WAITING reads
								// back.
								m_SelectNum	= Field.Instance.m_SelectCardListFlow.GetSelectNum();
								PlayLogInfo.Param[ (int)SKILL_PARAM_ACTIVATE.SELECT_NUM ]	= m_SelectNum;
								for( int i = 0; i < m_SelectNum; ++i )
								{
									// 選択カードを取得
									m_SelectCard	= Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
									PlayLogInfo.Param[ (int)SKILL_PARAM_ACTIVATE.SELECT_INDEX + i ]	= Field.Instance.m_SelectCardListFlow.GetSelectCardIndex( i );
								}
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

							m_State		= STATE.UP;
						});
					}
					break;
				}
				case STATE.UP:
				{
					// The chosen cards were re-marked as DROP earlier; AppendList and TrimList are
					// then called with the DROP and ENERGY positions, and the UI counters are
					// refreshed from the list counts.
					current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );
					current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );

					Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard, Info.PlayerType );
					Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );

					// Battle-phase skills use the battle power-up with the saved StateInfo; other
					// phases use the common one with the player saved in Start.
					if (m_Phase == StateInfo.PHASE.BATTLE)
					{
						BattleFieldPowerUp( m_StateInfo, current_player, target_player, m_UpParam );
					}
					else
					{
						CommonFieldPowerUp( m_CurrentPlayer, m_UpParam );
					}

					// Each application is counted so Stop can undo it; a continuing skill used
					// three times leaves m_ContinueCnt at 3.
					m_ContinueCnt++;
					m_State			= STATE.UP_WAITING;
					break;
				}
				case STATE.UP_WAITING:
				{
					// Only continuing skills return to NONE here, so IsExecute can offer them
					// again; others stay in UP_WAITING, where IsExecute checks the end condition
					// and each Update returns true.
					if( m_IsContinue == true )
					{
						m_State		= STATE.NONE;
					}
					ret				= true;

					break;
				}
			}

			return ret;
		}

		/**
		 * @brief 効果の停止
		 */
		public override void Stop()
		{
			// Applies one power-down per counted raise, using the same battle-or-common split as
			// UP and the players saved by Start.
			for( int i = 0; i < m_ContinueCnt; ++i )
			{
				if (m_Phase == StateInfo.PHASE.BATTLE)
				{
					BattleFieldPowerDown( m_StateInfo, m_CurrentPlayer, m_TargetPlayer, m_UpParam );
				}
				else
				{
					CommonFieldPowerDown( m_CurrentPlayer, m_UpParam );
				}
			}

			m_ContinueCnt	= 0;
			SetReady( false );
			m_State			= STATE.NONE;
		}

		/**
		 * @brief 効果のリセット
		 */
		public override void Reset()
		{
			if( m_State != STATE.NONE )
			{
				Stop();
			}
		}
	}
}
