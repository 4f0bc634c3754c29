/*
 * Runs a bullet-phase skill that lets the turn player exhaust one opposing character whose Power
 * is at most 12000, provided the owner's hero card Color is the string "3". IsExecute arms the
 * skill in the bullet phase, Start stores the current player and moves into CHARA_BREAK_IN, and
 * repeated Update calls then walk a state machine until one returns true. The turn player picks
 * through a TargetCharaToBreak flow and records the choice in a SKILL play log, while the other
 * side waits in CONNECT_WAITING for that log and replays the same pick. The END state restores
 * every opposing card's layer and dim flag before reporting completion.
 */
namespace Battle.Skill_0615
{
    public class Bullet : DefaultBullet
	{
		public enum SKILL_PARAM_0615
		{
			/// <summary>
			/// Slot in PlayLogInfo.Param that carries the chosen opposing character index; the
			/// non-PvP waiting path writes -1 here.
			/// </summary>
			SELECT_CHARACTER_INDEX = 3,	//	選択されたキャラインデックス
		}

		private enum STATE
		{
			NONE,

			BULLET_PLACE,
			EXEC_WAIT,
			CHARA_BREAK_IN,
			CHARA_BREAK,

			CONNECT_WAITING,
			
			END
		}

		/// <summary>
		/// Inclusive limit: a character with Power 12000 can be chosen, while one with 12001 is
		/// dimmed instead.
		/// </summary>
		private const int			TARGET_POWER_BORDER		= 12000;	//	対象とするキャラの力
		private const int			BREAK_NUM				= 1;		//	疲弊枚数

		/// <summary>
		/// Starts at NONE and changes only in IsExecute, Start, Update, Stop and Reset.
		/// </summary>
		private STATE				m_State;						//	状態
		/// <summary>
		/// Set in Start; IsSkillExecute dereferences it, so that check relies on Start having
		/// stored a player first.
		/// </summary>
		private Player				m_CurrentPlayer;				//	自分のプレイヤー情報

		/// <summary>
		/// Runs the choice and exhaustion of BREAK_NUM opposing characters; its
		/// m_SelectCharaIndex[0] carries the chosen index to and from the log.
		/// </summary>
		private TargetCharaToBreak	m_TargetCharaToBreak	= new TargetCharaToBreak();

		//	=================================================================================================================
		public Bullet()
		{
		}

		//	=================================================================================================================
		public static SkillBase Create()
		{
			return new Skill_0615.Bullet();
		}

		//	=================================================================================================================
		protected override bool IsSkillExecute()
		{
			// スキル起動フェイズで無ければ何もしない.
			if( !IsBulletSkill( StateInfo ) )
			{
				return false;
			}

			// リーダー勢力が月風魔伝の時だけ発動.
			if( m_CurrentPlayer.HeroCard.Color != "3" )
			{
				return false;
			}

			return true;
		}

		//	=================================================================================================================
		/// <summary>
		/// 状態不正防止の為のエフェクト再生状態確認関数（サブクラスで本当の物を実装してください）
		/// </summary>
		protected override bool IsPlayEffectState()
		{
			// Reports an effect as playing only while the first Update pass after Start is still
			// pending.
			if( m_State == STATE.CHARA_BREAK_IN )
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
				// The first call in the bullet phase arms the skill; in any other phase it stays
				// NONE and reports false.
				case (int)STATE.NONE:
					{
						//	スキルフェイズじゃないなら何もしない.
						if( !IsBulletSkill( state_info ) )
						{
							return false;
						}

						m_State = STATE.EXEC_WAIT;
						return true;
					}
				// Keeps reporting true until Start consumes the armed state.
				case (int)STATE.EXEC_WAIT:
					{
						//	実行の合図待ち.
						return true;
					}
			}

			// Any later state means the skill is already running or finished, so it no longer asks
			// to execute.
			return false;
		}

		//	=================================================================================================================
		/// <summary>
		/// パートごとにコールされる処理
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Stored before the state check so IsSkillExecute can read the player even when Start
			// returns false.
			m_CurrentPlayer = current_player;

			if( m_State == STATE.EXEC_WAIT )
			{
				m_State = STATE.CHARA_BREAK_IN;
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
				case STATE.CHARA_BREAK_IN:
					{
						int canSelectNum = 0;
						// Example: opposing powers 8000, 12000 and 15000 give canSelectNum 2; the
						// first two move to the BattleTop layer and the third is dimmed.
						for( int i = 0; i < target_player.CharacterCard.Count; ++i )
						{
							//	力12000以下のキャラを疲弊出来るようにする.
							if( target_player.CharacterCard[ i ].Power <= TARGET_POWER_BORDER )
							{
								target_player.CharacterCard[ i ].Card.SetLayer( UnityEngine.LayerMask.NameToLayer("BattleTop") );
								++canSelectNum;
								continue;
							}

							//	疲弊出来ないキャラカードにはdimをかける.
							target_player.CharacterCard[ i ].SetState( CardInfo.STATE.DIM, true );
						}

						//	このスキルのターンプレイヤーかどうか.
						bool isTurnPlayer = IsActiveTurnPlayer( StateInfo, current_player );

						//	疲弊出来る対象のキャラが存在する場合は疲弊フローに.
						if( canSelectNum > 0 )
						{
							// Only the turn player creates a log and picks; the other side must
							// wait for that log to arrive.
							if( isTurnPlayer )
							{
								Field.Instance.m_FieldUI.FadeIn( 0.4f );

								// A fresh SKILL log is created here and filled with the chosen
								// index once the break flow finishes.
								PlayLogInfo = new PlayLogInfo( StateInfo );
								PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

								//	疲弊フローを開始.
								m_TargetCharaToBreak.StartFlow( true, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );

								m_State = STATE.CHARA_BREAK;
							} else
							{
								//	接続待ち状態へ.
								m_State = STATE.CONNECT_WAITING;
							}
						} else
						{
							// No character qualifies, so both sides skip straight to the cleanup
							// in END.
							m_State = STATE.END;
						}
					}
					break;
				
				case STATE.CONNECT_WAITING:
					{
						//	選んでいるのが相手ならば-1を入れておく.
						if( !Setting.Instance.m_IsPvp )
						{
							// Outside PvP the other side's choice is simulated by queuing a log
							// with index -1 for the current player; this runs on every pass while
							// the state waits.
							PlayLogInfo info = new PlayLogInfo( StateInfo.Clone() );
							info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							info.LogType = PlayLogInfo.TYPE.SKILL;
							info.Param[ (int)SKILL_PARAM_0615.SELECT_CHARACTER_INDEX ] = -1;
							PlayLog.Instance.AddLog( info );
						}

						//	チェスクロック停止状態なら動かす
						if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
						{
							// The clock is started only when it is stopped, so repeated waiting
							// passes do not restart it.
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
						}

						//	ログ取得.
						PlayLogInfo log = PlayLog.Instance.GetLog();
						// A null result means nothing has arrived yet; the state stays
						// CONNECT_WAITING and this block runs again on the next Update.
						if( log != null )
						{
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							if( log.LogType == PlayLogInfo.TYPE.SKILL )
							{
								// The received log replaces the skill's own so the break flow is
								// fed the recorded index.
								PlayLogInfo = log;
								// The writer below uses the same slot.
								m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ] = PlayLogInfo.Param[ (int)SKILL_PARAM_0615.SELECT_CHARACTER_INDEX ];

								//	疲弊フローを開始.
								m_TargetCharaToBreak.StartFlow( false, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
								m_State = STATE.CHARA_BREAK;
							} else
							{
								// Logs of any other type go to the phase's common handling and the
								// skill keeps waiting for its SKILL log.
								phase.CommonPlayLogSetting( log );
							}
						}
					}
					break;

				case STATE.CHARA_BREAK:
					{
						// UpdateFlow returns true once the exhaustion has finished; until then the
						// skill stays in CHARA_BREAK.
						if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
						{
							// The chosen index is copied into slot 3 and the log queued only when
							// IsPlayPlayerLog accepts the current log.
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								PlayLogInfo.Param[ (int)SKILL_PARAM_0615.SELECT_CHARACTER_INDEX ] = m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

							Field.Instance.m_FieldUI.FadeOut();
							m_State = STATE.END;
						}
					}
					break;

				case STATE.END:
					{
						// Every opposing character is reset, including those never dimmed, so
						// cleanup does not depend on which branch was taken.
						for( int i = 0; i < target_player.CharacterCard.Count; ++i )
						{
							//	レイヤー戻して.
							target_player.CharacterCard[ i ].Card.SetLayer( UnityEngine.LayerMask.NameToLayer("Default") );

							//	dim戻して.
							target_player.CharacterCard[ i ].SetState( CardInfo.STATE.DIM, false );
						}

						// Only this state ends the skill; Update returns true on this pass.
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
			// Jumping to END rather than NONE lets the next Update restore layers and dimming
			// before finishing.
			m_State = STATE.END;
		}

		//	=================================================================================================================
		/// <summary>
		/// ゲーム終了時にコールされる処理
		/// </summary>
		public override void Reset()
		{
			// Returning to NONE lets IsExecute arm the skill again.
			m_State = STATE.NONE;
		}
	}
}
