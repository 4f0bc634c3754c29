/*
 * Runs a main-phase skill of an unrested character card: the card rests itself, the owner discards
 * one hand card, then may move up to one drop-pile card with feature ID "神" into the hand.
 * IsExecute reports readiness, Start enters THIS_REST, and repeated Update calls advance through
 * HAND_DROP_IN, HAND_DROP and DROP_TO_HAND to EXEC. The choices are written into a SKILL play log
 * on the side where IsPlayPlayerLog accepts it and read back from it on the other side, using slot
 * 3 for the hand index, slot 4 for the pick count and slots from 5 for the picked indices.
 */
using UnityEngine;

namespace Battle.Skill_0619
{
    public class Activated : SkillBase
	{
		public enum SKILL_PARAM_0619
		{
			SELECT_HAND_INDEX		= 3,	//	指定インデックス
			SELECT_DROP_NUM			= 4,	//	指定数
			/// <summary>
			/// The i-th picked drop index lives at 5 + i; with the single allowed pick that is slot
			/// 5.
			/// </summary>
			SELECT_DROP_INDEX		= 5,	//	指定インデックス
		}

		private enum STATE
		{
			NONE,

			THIS_REST,
			HAND_DROP_IN,
			HAND_DROP,
			DROP_TO_HAND,

			EXEC
		}

		/// <summary>
		/// MaxNum of the drop selection; MinNum is 0, so taking nothing is allowed.
		/// </summary>
		private const int	SELECT_NUM					= 1;	//	ロードで選べる枚数

		private HandToDrop	m_HandToDrop				= new HandToDrop();
		private DropToHand	m_DropToHand				= new DropToHand();

		private STATE		m_State;
		/// <summary>
		/// Turn recorded at the last successful ready check; while running, IsExecute refuses
		/// within this turn.
		/// </summary>
		private int			m_ExecTurn;					//	発動ターン

		//	=================================================================================================================
		public Activated() : base()
		{
		}

		//	=================================================================================================================
		public static SkillBase Create()
		{
			return new Skill_0619.Activated();
		}

		//	=================================================================================================================
		public override SkillBase.SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		//	=================================================================================================================
		public override void	PlaySkillEffect()
		{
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
			// True from Start until Stop or Reset, including after EXEC has ended the skill.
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
				// Six checks must all pass; each failure reports not ready through
				// SetReady(false).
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

						//	レストしているカードは使用不可.
						if ( Info.IsState( CardInfo.STATE.REST ) )
						{
							// Since THIS_REST rests the card, a second activation is blocked while
							// the card stays rested.
							return SetReady( false );
						}

						//	カード手札が存在しない場合は実行不可.
						if( current_player.HandCard.Count <= 0 )
						{
							return SetReady( false );
						}

						//	花火効果で捨て状態になったカードを
						//	花火効果が終わった後、カードを入れ替えて手札に戻した場合、
						//	発動ターン情報が残った状態でキャラカードの使用が再添えられるようになる為、
						//	発動できないようにする。

						m_ExecTurn	= state_info.Turn;

						// Reached only with every check passed; the turn is stored before
						// reporting ready.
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
				// Reached only while running: within the recorded turn the skill is not ready.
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
				// Keeps the given log; IsPlayPlayerLog on it later decides whether choices are
				// written or read.
				PlayLogInfo = log;
				SetReady( false );
				m_State = STATE.THIS_REST;
				return true;
			}
			else
			{
				// A Start while already running stops the skill and returns false.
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

			// Evaluated on every Update; true means choices are written into PlayLogInfo, false
			// means they are loaded from it.
			bool isPlayerLog = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
			switch ( m_State )
			{
				case STATE.THIS_REST:
					{
						//　レスト → 移動
						Card.Info.SetState( CardInfo.STATE.REST, true );
						// Setting MOVE alongside REST makes the next state wait until MOVE is
						// cleared.
						Card.Info.SetState( CardInfo.STATE.MOVE, true );

						m_State = STATE.HAND_DROP_IN;
					}
					break;

				case STATE.HAND_DROP_IN:
					{
						if ( Info.IsState( CardInfo.STATE.MOVE ) )
						{
							// Still moving: this Update does nothing and the check repeats next
							// time.
							break;
						}

						Field.Instance.m_FieldUI.FadeIn( 0.4f );

						//	相手側のログならば選択したものをセットしておく.
						if ( !isPlayerLog )
						{
							// Replay side: the hand index comes from slot 3.
							m_HandToDrop.m_SelectHandIndex	= PlayLogInfo.Param[ (int)SKILL_PARAM_0619.SELECT_HAND_INDEX ];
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
						// Waits for the discard to finish before recording the hand index and
						// moving on.
						if ( m_HandToDrop.UpdateFlow( Info, current_player ) )
						{
							//	自分側のログならばログに保存しておく.
							if ( isPlayerLog )
							{
								PlayLogInfo.Param[ (int)SKILL_PARAM_0619.SELECT_HAND_INDEX ] = m_HandToDrop.m_SelectHandIndex;
							}

							// The fade ends after the discard, before the drop-pile choice.
							Field.Instance.m_FieldUI.FadeOut();

							//	ドロップから特徴に 神 を持つカードを手札に加える
							if ( current_player.DropCard.Count > 0 )
							{
								//	ドロップからロードに行動する際の情報を初期化
								m_DropToHand.TypeClear();

								//	ターンプレイヤーならば処理を進める
								if ( isPlayerLog )
								{
									//	--- 条件情報を追加する ---
									m_DropToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );			//	最小数・最大数を指定する
									// Enables count limits and a feature filter; only drop cards
									// with feature ID "神" are offered, at most SELECT_NUM of them.
									m_DropToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );		//	特定の特徴を指定する
									m_DropToHand.SelectCardListFlow.MinNum = 0;
									m_DropToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
									m_DropToHand.SelectCardListFlow.AddTargetFeatureID( "神" );									//	特定の特徴を指定
								}
								else
								{
									//	選択した情報はプレイログから取得する（選択済みの状態）
									int selectNum					= PlayLogInfo.Param[ (int)SKILL_PARAM_0619.SELECT_DROP_NUM ];
									// Example: slot 4 = 1 and slot 5 = 7 give m_SelectNum 1 and
									// one index 7; slot 4 = 0 adds none.
									m_DropToHand.m_SelectNum		= selectNum;
									for ( int i = 0; i < selectNum; ++i )
									{
										m_DropToHand.AddSelectIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_0619.SELECT_DROP_INDEX + i ] );
									}
								}

								//	ドロップからハンドに行動する
								m_DropToHand.StartFlow( isPlayerLog, current_player, target_player );

								m_State = STATE.DROP_TO_HAND;
							}
							//	ドロップにカードが１枚も無い場合はそのままスキルを終了
							else
							{
								//	ターンプレイヤーならログ記録
								if ( isPlayerLog )
								{
									// An empty drop pile ends the skill here, so the log is queued
									// holding only the hand index.
									PlayLog.Instance.AddLog( PlayLogInfo );
								}

								m_State = STATE.EXEC;
							}
						}
					}
					break;

				case STATE.DROP_TO_HAND:
					{
						if ( m_DropToHand.UpdateFlow( phase, StateInfo, Info ) )
						{
							//	ターンプレイヤーならログ記録
							if ( isPlayerLog )
							{
								//	カード取得の選択インデックス記録
								int selectNum			= m_DropToHand.m_SelectNum;
								// Writes the count to slot 4, then each index from slot 5 upward,
								// and queues the log once with the hand index, count and indices
								// together.
								PlayLogInfo.Param[ (int)SKILL_PARAM_0619.SELECT_DROP_NUM ] = selectNum;
								for ( int i = 0; i < selectNum; ++i )
								{
									PlayLogInfo.Param[ (int)SKILL_PARAM_0619.SELECT_DROP_INDEX + i ] = m_DropToHand.m_SelectIndex[ i ];
								}
								
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

							m_State = STATE.EXEC;
						}
					}
					break;

				case STATE.EXEC:
					{
						// EXEC only ends the skill; no layer or dim cleanup is needed here.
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
			// NONE makes IsRunning false and lets IsExecute run its checks again.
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
