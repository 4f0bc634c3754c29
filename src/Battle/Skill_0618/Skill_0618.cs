/*
 * Defines two skills under one number. Place runs in the phase IsPlaceSkill checks when its owner
 * has fewer life cards than the opponent, and lets the turn player move at most one drop-pile card
 * of color "3", excluding SysID "618", into the hand. Activated is a main-phase skill of a
 * character card that discards one hand card and then exhausts one opposing character if any
 * exists. Both follow the same pattern: IsExecute reports readiness, Start enters the first
 * working state, repeated Update calls advance a state machine, and choices move between the two
 * sides in a SKILL play log through their SKILL_PARAM_0618 slots.
 */
using UnityEngine;

namespace Battle.Skill_0618
{
    public class Place : DefaultPlace
	{
		private enum STATE
		{
			NONE,

			PLACE,
			PLACE_EXEC,
			DROP_TO_HAND_IN,
			DROP_TO_HAND,

			CONNECT_WAITING,

			EXEC
		}

		public enum SKILL_PARAM_0618
		{
			/// <summary>
			/// Param slot for how many drop cards were picked; the non-PvP waiting path writes 0,
			/// so its replay picks none.
			/// </summary>
			SELECT_DROP_NUM		= 3,	//	指定数
			/// <summary>
			/// First of consecutive slots: the i-th picked index is stored at 4 + i, so a single
			/// pick lands in slot 4.
			/// </summary>
			SELECT_DROP_INDEX	= 4,	//	指定インデックス
		}

		/// <summary>
		/// Upper bound given to the selection; the lower bound is 0, so picking nothing is allowed.
		/// </summary>
		private const int		SELECT_NUM	= 1;

		private STATE			m_State;					//	状態
		private Player			m_CurrentPlayer;			//	自分のプレイヤー情報
		/// <summary>
		/// Stored by Start and read by IsSkillExecute for the life comparison.
		/// </summary>
		private Player			m_TargetPlayer;				//	相手のプレイヤー情報

		/// <summary>
		/// Carries the selection filter and the picked count and indices between the live pick and
		/// the log.
		/// </summary>
		private DropToHand		m_DropToHand = new DropToHand();

		/// <summary>
		/// Passed to AddIgnoreID so a drop card with this SysID cannot be picked.
		/// </summary>
		private readonly string	IGNORE_SYSID = "618";		//	起動条件を判定する際に、特定のシステムIDを無視したい場合に使用。

		//	=================================================================================================================
		public Place()
		{
		}

		//	=================================================================================================================
		public static SkillBase Create()
		{
			return new Skill_0618.Place();
		}

		//	=================================================================================================================
		protected override bool IsSkillExecute()
		{
			// スキル起動フェイズで無ければ何もしない.
			if( !IsPlaceSkill( StateInfo ) )
			{
				return false;
			}

			//	自分側のLIFEが相手のものより少なくないと起動しない.
			if( m_CurrentPlayer.LifeCard.Count >= m_TargetPlayer.LifeCard.Count )
			{
				return false;
			}

			return true;
		}

		//	=================================================================================================================
		protected override bool IsPlayEffectState()
		{
			//	常に再生状態とする
			return true;
		}

		//	=================================================================================================================
		/// <summary>
		/// 実行判定
		/// </summary>
		/// <param name="state_info">実行時の状態情報</param>
		/// <param name="current_player">攻撃側のプレイヤー情報</param>
		/// <param name="target_player">受け側のプレイヤー票悦</param>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// スキル実行処理.
			switch( (int)m_State )
			{
				// Arms the skill in the place phase; otherwise it stays NONE.
				case (int)STATE.NONE:
					{
						//	スキルフェイズじゃないなら何もしない.
						if( !IsPlaceSkill( state_info ) )
						{
							return false;
						}

						m_State = STATE.PLACE_EXEC;
						return true;
					}
				// Keeps reporting true until Start moves the skill on to DROP_TO_HAND_IN.
				case (int)STATE.PLACE_EXEC:
					{
						//	実行の合図待ち.
						return true;
					}
			}

			return false;
		}

		//	=================================================================================================================
		/// <summary>
		/// パートごとにコールされる処理
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Both players are stored before the state check because IsSkillExecute compares their
			// life counts.
			m_CurrentPlayer = current_player;
			m_TargetPlayer	= target_player;

			if( m_State == STATE.PLACE_EXEC )
			{
				m_State = STATE.DROP_TO_HAND_IN;
				return true;
			}

			return false;
		}

		//	=================================================================================================================
		/// <summary>
		/// パートごとにコールされる処理
		/// </summary>
		/// <param name="phase">起動したフェイズ</param>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool isEnd = false;

			switch( m_State )
			{
				case STATE.DROP_TO_HAND_IN:
					{
						// An empty drop pile has nothing to pick, so both sides go straight to
						// EXEC.
						if( current_player.DropCard.Count > 0 )
						{
							Field.Instance.m_FieldUI.FadeOut( null, 0.2f );

							//	ドロップからロードに行動する際の情報を初期化
							m_DropToHand.TypeClear();

							// Only the turn player builds the filter and picks; the other side
							// waits for the resulting log.
							bool isTurnPlayer = IsActiveTurnPlayer( StateInfo, current_player );

							//	ターンプレイヤーならば処理を進める
							if( isTurnPlayer )
							{
								//	ログ作成.
								PlayLogInfo = new PlayLogInfo( StateInfo );
								PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

								//	--- 条件情報を追加する ---
								m_DropToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );			//	最小数・最大数を指定する
								// The two SetSelectType calls enable count limits and a color
								// filter, which MinNum, MaxNum and AddTargetColor then configure.
								m_DropToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_COLOR );			//	特定の色を指定する
								m_DropToHand.SelectCardListFlow.MinNum = 0;
								m_DropToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
								// Only drop cards of color "3" are offered.
								m_DropToHand.SelectCardListFlow.AddTargetColor( "3" );										//	特定の色を指定

								m_DropToHand.SelectCardListFlow.AddIgnoreID( IGNORE_SYSID );								//	特定の無視システムIDを指定

								//	ドロップからハンドに行動する
								m_DropToHand.StartFlow( isTurnPlayer, current_player, target_player );

								m_State = STATE.DROP_TO_HAND;
							}
							else
							{
								// Nothing is picked locally on this side; the choice arrives later
								// through the play log.
								m_State = STATE.CONNECT_WAITING;
							}
						}
						else
						{
							m_State = STATE.EXEC;
						}
					}
					break;

				case STATE.CONNECT_WAITING:
					{
						//	選んでいるのが相手ならば0を入れておく.
						if ( !Setting.Instance.m_IsPvp )
						{
							// Outside PvP a log saying zero cards were picked is queued for the
							// current player on every waiting pass.
							PlayLogInfo info = new PlayLogInfo( StateInfo.Clone() );
							info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							info.LogType = PlayLogInfo.TYPE.SKILL;
							info.Param[ (int)SKILL_PARAM_0618.SELECT_DROP_NUM ] = 0;
							PlayLog.Instance.AddLog( info );
						}

						//	チェスクロック停止状態なら動かす
						if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
						{
							// The clock is started, using this card's PlayerType, only when it is
							// stopped.
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
						}

						//	ログ取得.
						PlayLogInfo log = PlayLog.Instance.GetLog();
						// Null means the log has not arrived; waiting continues on the next
						// Update.
						if ( log != null )
						{
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							if ( log.LogType == PlayLogInfo.TYPE.SKILL )
							{
								PlayLogInfo = log;
								
								// Example: a log with slot 3 = 1 and slot 4 = 2 sets m_SelectNum
								// to 1 and adds index 2; with slot 3 = 0 the loop adds nothing.
								int selectNum								= PlayLogInfo.Param[ (int)SKILL_PARAM_0618.SELECT_DROP_NUM ];
								m_DropToHand.m_SelectNum					= selectNum;
								for ( int i = 0; i < selectNum; ++i )
								{
									m_DropToHand.AddSelectIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_0618.SELECT_DROP_INDEX + i ] );
								}

								//	ドロップからハンドに行動する
								m_DropToHand.StartFlow( false, current_player, target_player );
								m_State = STATE.DROP_TO_HAND;
							}
							else
							{
								// Other log types go to the phase's common handling, and the skill
								// keeps waiting.
								phase.CommonPlayLogSetting( log );
							}
						}
					}
					break;

				case STATE.DROP_TO_HAND:
					{
						// Stays in DROP_TO_HAND until the flow reports completion.
						if( m_DropToHand.UpdateFlow( phase, StateInfo, Info ) )
						{
							int selectNum			= m_DropToHand.m_SelectNum;

							//	ターンプレイヤーならログ記録
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								// Writes the count, then each index from slot 4 upward, before
								// queuing the log; this happens only when IsPlayPlayerLog accepts
								// the current log.
								PlayLogInfo.Param[ (int)SKILL_PARAM_0618.SELECT_DROP_NUM ] = selectNum;
								for ( int i = 0; i < selectNum; ++i )
								{
									PlayLogInfo.Param[ (int)SKILL_PARAM_0618.SELECT_DROP_INDEX + i ] = m_DropToHand.m_SelectIndex[ i ];
								}

								PlayLog.Instance.AddLog( PlayLogInfo );
							}

							m_State = STATE.EXEC;
						}
					}
					break;

				case STATE.EXEC:
					{
						// EXEC ends the skill; unlike the bullet skills this state has no layer or
						// dim cleanup to do.
						isEnd = true;
					}
					break;
			}

			return isEnd;
		}

		//	=================================================================================================================
		/// <summary>
		/// 中断時にコールされる処理
		/// </summary>
		public override void Stop()
		{
			// Returns to NONE, so IsExecute can arm the skill again.
			m_State = STATE.NONE;
		}

		//	=================================================================================================================
		/// <summary>
		/// ゲーム終了時にコールされる処理
		/// </summary>
		public override void Reset()
		{
			// Reset behaves exactly like Stop.
			Stop();
		}

		//	=================================================================================================================
		/// <summary>
		///  起動済みの浄化だった場合の処理
		/// </summary>
		public override void AlreadyDone()
		{
			// Jumps to EXEC so the next Update finishes the skill without any selection.
			m_State = STATE.EXEC;
		}
	}

	//	=================================================================================================================
	//	=================================================================================================================
	//	起動浄化
	//	=================================================================================================================
	public class Activated : SkillBase
	{
		/// <summary>
		/// Param slots for the Activated flow: slot 3 holds the discarded hand index and slot 4 the
		/// exhausted character index.
		/// </summary>
		public enum SKILL_PARAM_0618
		{
			SELECT_HAND_INDEX		= 3,	//	指定インデックス
			SELECT_CHARACTER_INDEX	= 4,	//	選択されたキャラインデックス
		}

		private enum STATE
		{
			NONE,

			FADE,
			HAND_DROP,
			CHARA_BREAK,

			EXEC
		}

		/// <summary>
		/// Discards one hand card; its TargetType is set to NONE before each run.
		/// </summary>
		private HandToDrop			m_HandToDrop			= new HandToDrop();
		private TargetCharaToBreak	m_TargetCharaToBreak	= new TargetCharaToBreak();

		private STATE				m_State;
		/// <summary>
		/// Turn number recorded when the ready checks last passed; compared in IsExecute while the
		/// skill is running.
		/// </summary>
		private int					m_ExecTurn;					//	発動ターン

		//	=================================================================================================================
		public Activated() : base()
		{
		}

		//	=================================================================================================================
		public static SkillBase Create()
		{
			return new Skill_0618.Activated();
		}

		//	=================================================================================================================
		public override SkillBase.SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		//	=================================================================================================================
		public override void	PlaySkillEffect()
		{
			// Plays the SKILL_EXEC effect on this card's game object with the card's effect
			// rotation.
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		//	=================================================================================================================
		public override bool	IsPlayEffect()
		{
			// 起動スキルなので、エフェクトは無しにする
			return false;
		}

		//	=================================================================================================================
		public override bool IsRunning( Player current_player, Player target_player )
		{
			// Any state other than NONE counts as running, including EXEC after Update has ended
			// the skill, until Stop or Reset clears it.
			if( m_State != STATE.NONE )
			{
				return true;
			}
			return false;
		}

		//	=================================================================================================================
		/// <summary>
		/// 実行判定
		/// </summary>
		/// <param name="state_info">実行時の状態情報</param>
		/// <param name="current_player">攻撃側のプレイヤー情報</param>
		/// <param name="target_player">受け側のプレイヤー票悦</param>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// スキル実行処理.
			switch( (int)m_State )
			{
				// Each check below reports not ready through SetReady(false) and returns its
				// result; all five must pass.
				case (int)STATE.NONE:
					{
						//	スキルが実行可能かどうか.
						if( IsEnableSkill( current_player, target_player ) == false )
						{
							return SetReady( false );
						}

						//	メインフェイズじゃないなら何もしない.
						if( state_info.Phase != StateInfo.PHASE.MAIN )
						{
							return SetReady( false );
						}

						//	このスキルを持つプレイヤーのターンではないなら実行しない.
						if( IsCurrentTurn( state_info, current_player ) == false )
						{
							return SetReady( false );
						}

						//	キャラカード以外は使用不可.
						if( Info.Position != CardInfo.POSITION.CHARACTER )
						{
							return SetReady( false );
						}

						//	カード手札が存在しない場合は実行不可.
						if( current_player.HandCard.Count <= 0 )
						{
							// A discard needs at least one hand card.
							return SetReady( false );
						}

						//	花火効果で捨て状態になったカードを
						//	花火効果が終わった後、カードを入れ替えて手札に戻した場合、
						//	発動ターン情報が残った状態でキャラカードの使用が再添えられるようになる為、
						//	発動できないようにする。

						m_ExecTurn	= state_info.Turn;

						// m_ExecTurn is refreshed each time all checks pass, so it holds the turn
						// of the latest ready report.
						return SetReady( true );
					}
			}

			//	花火効果で一時的に捨て状態になったカードを
			//	花火効果が終わった後、カードを入れ替えて手札に戻した場合、
			//	再度効果を発動できちゃうので、それを繰り返してゲームの進行を止めないよーに。

			//	一旦、次のターンに移行したら、そこから最初のフローに戻ると思われるので
			//	ターン情報で判定すればいけるかと。

			if( m_ExecTurn == state_info.Turn )
			{
				// Reached only while the skill is running: within the recorded turn it reports not
				// ready, and from a later turn it returns true.
				return SetReady( false );
			}

			return true;
		}

		//	=================================================================================================================
		/// <summary>
		/// パートごとにコールされる処理
		/// </summary>
		public override bool		Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if ( m_State == STATE.NONE )
			{
				// The log passed in may be new or received from the other side; Update tells them
				// apart with IsPlayPlayerLog.
				PlayLogInfo = log;
				// Readiness is cleared as soon as the skill begins.
				SetReady( false );
				m_State = STATE.FADE;
				return true;
			}
			else
			{
				// A Start on a running skill stops it instead and returns false.
				Stop();
			}
			return false;
		}

		//	=================================================================================================================
		/// <summary>
		/// パートごとにコールされる処理
		/// </summary>
		/// <param name="phase">起動したフェイズ</param>
		public override bool		Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool isEnd = false;

			// Recomputed on every Update; true means choices are written into PlayLogInfo, false
			// means they are loaded from it.
			bool isPlayerLog = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

			switch ( m_State )
			{
				case STATE.FADE:
					{
						Field.Instance.m_FieldUI.FadeIn( 0.4f );

						//	相手側のログならば選択したものをセットしておく.
						if ( !isPlayerLog )
						{
							// Replay side: the hand index is preloaded from slot 3 before the flow
							// starts.
							m_HandToDrop.m_SelectHandIndex	= PlayLogInfo.Param[ (int)SKILL_PARAM_0618.SELECT_HAND_INDEX ];
						}

						//　手札→ドロップの指定は無し.
						m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;

						//	ハンドからドロップに行動する
						m_HandToDrop.StartFlow( isPlayerLog );

						m_State = STATE.HAND_DROP;
					}
					break;

				case STATE.HAND_DROP:
					{
						// Waits until the discard flow finishes, then records the hand index on
						// the writing side.
						if ( m_HandToDrop.UpdateFlow( Info, current_player ) )
						{
							//	自分側のログならばログに保存しておく.
							if ( isPlayerLog )
							{
								PlayLogInfo.Param[ (int)SKILL_PARAM_0618.SELECT_HAND_INDEX ] = m_HandToDrop.m_SelectHandIndex;
							}

							//	疲弊出来る対象のキャラが存在する場合は疲弊フローに.
							int canSelectNum			= 0;
							// Every opposing character is raised to BattleTop, so canSelectNum is
							// simply the opposing character count.
							for ( int i = 0; i < target_player.CharacterCard.Count; ++i )
							{
								//	キャラのレイヤーを.
								target_player.CharacterCard[ i ].Card.SetLayer( UnityEngine.LayerMask.NameToLayer("BattleTop") );
								++canSelectNum;
							}
							if ( canSelectNum > 0 )
							{
								//	相手側のログならば選択したものをセットしておく.
								if ( !isPlayerLog )
								{
									// Replay side: the character index is preloaded from slot 4.
									m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ]	= PlayLogInfo.Param[ (int)SKILL_PARAM_0618.SELECT_CHARACTER_INDEX ];
								}

								//	疲弊フローを開始.
								m_TargetCharaToBreak.StartFlow( isPlayerLog, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
								m_State = STATE.CHARA_BREAK;
							} else
							{
								//	ログに保存しておく.
								if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
								{
									// With no opposing character the log is queued now, holding
									// only the hand index.
									PlayLog.Instance.AddLog( PlayLogInfo );
								}

								Field.Instance.m_FieldUI.FadeOut();

								m_State = STATE.EXEC;
							}
						}
					}
					break;

				case STATE.CHARA_BREAK:
					{
						if ( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
						{
							//	ターンプレイヤーならログに保存しておく.
							if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								// The log is queued once, after both slot 3 and slot 4 are filled.
								PlayLogInfo.Param[ (int)SKILL_PARAM_0618.SELECT_CHARACTER_INDEX ] = m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

							Field.Instance.m_FieldUI.FadeOut();

							m_State = STATE.EXEC;
						}
					}
					break;

				case STATE.EXEC:
					{
						// Restores the Default layer on every opposing card; dim is not touched
						// because this skill never sets it.
						for ( int i = 0; i < target_player.CharacterCard.Count; ++i )
						{
							//	レイヤー戻して.
							target_player.CharacterCard[ i ].Card.SetLayer( UnityEngine.LayerMask.NameToLayer("Default") );
						}

						isEnd = true;
					}
					break;
			}

			return isEnd;
		}

		//	=================================================================================================================
		/// <summary>
		/// 中断時にコールされる処理
		/// </summary>
		public override void		Stop()
		{
			// NONE also makes IsRunning report false.
			m_State = STATE.NONE;
		}

		//	=================================================================================================================
		/// <summary>
		/// ゲーム終了時にコールされる処理
		/// </summary>
		public override void		Reset()
		{
			// Reset behaves exactly like Stop.
			Stop();
		}
	}
}
