/*
 * Runs a bullet-phase skill for a hero card whose SysID is "595": the turn player exhausts one
 * opposing character, or, if the opponent has no characters, one card is drawn through
 * DeckDrawToHand instead. IsExecute arms the skill, Start stores the player and enters IN, and
 * Update is called repeatedly until it returns true. The exhaustion choice travels through a SKILL
 * play log: the turn player writes it after TargetCharaToBreak finishes, while the other side
 * waits in CONNECT_WAITING and replays it. The END state restores every opposing card's layer and
 * dim flag before reporting completion.
 */
using UnityEngine;

namespace Battle.Skill_0616
{
    public class Bullet : DefaultBullet
	{
		private enum STATE
		{
			NONE,

			BULLET_PLACE,
			BULLET_EXEC,
			IN,
			CHARA_BREAK,
			DECK_DRAW,

			CONNECT_WAITING,

			END
		}

		public enum SKILL_PARAM_0616
		{
			/// <summary>
			/// Slot in PlayLogInfo.Param holding the chosen character index; the non-PvP waiting
			/// path stores -1.
			/// </summary>
			SELECT_CHARACTER_INDEX = 3,	//	選択されたキャラインデックス
		}

		private enum USED_RANDOM
		{
			NO,		//	使ってない.
			YES,	//	使っている.
		}

		private const int			BREAK_NUM			= 1;		//	疲弊枚数
		/// <summary>
		/// Count passed to DeckDrawToHand on the branch where no opposing character exists.
		/// </summary>
		private const int			DRAW_NUM			= 1;		//	ドロー枚数

		/// <summary>
		/// Begins at NONE and advances only through IsExecute, Start, Update, Stop and Reset.
		/// </summary>
		private STATE				m_State;						//	状態
		private Player				m_CurrentPlayer;				//	自分のプレイヤー情報
		/// <summary>
		/// Compared as a string against HeroCard.SysID in IsSkillExecute.
		/// </summary>
		private readonly string		TARGET_LEADER_SYSID = "595";	//	リーダーのシステムID

		private TargetCharaToBreak	m_TargetCharaToBreak	= new TargetCharaToBreak();
		/// <summary>
		/// Used only on the branch where the opponent has no characters.
		/// </summary>
		private DeckDrawToHand		m_DeckDrawToHand		= new DeckDrawToHand();

		//	=================================================================================================================
		public Bullet()
		{
		}

		//	=================================================================================================================
		public static SkillBase Create()
		{
			return new Skill_0616.Bullet();
		}

		//	=================================================================================================================
		protected override bool IsSkillExecute()
		{
			// スキル起動フェイズで無ければ何もしない.
			if( !IsBulletSkill( StateInfo ) )
			{
				return false;
			}

			// リーダーが指定したキャラではない場合は発動しない.
			if( m_CurrentPlayer.HeroCard.SysID != TARGET_LEADER_SYSID )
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
			// True only while the IN state awaits its first Update.
			if( m_State == STATE.IN )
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
				// Arms the skill during the bullet phase; in any other phase it stays NONE.
				case (int)STATE.NONE:
					{
						//	スキルフェイズじゃないなら何もしない.
						if( !IsBulletSkill( state_info ) )
						{
							return false;
						}

						m_State = STATE.BULLET_EXEC;
						return true;
					}

				// Keeps reporting true until Start moves the skill on to IN.
				case (int)STATE.BULLET_EXEC:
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
			// Stored unconditionally so later condition checks see the current player.
			m_CurrentPlayer = current_player;

			if( m_State == STATE.BULLET_EXEC )
			{
				m_State = STATE.IN;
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
				case STATE.IN:
					{
						int canSelectNum = 0;
						// There is no Power filter here: every opposing character is raised to
						// BattleTop, so canSelectNum equals the character count, for example 3
						// with three characters and 0 with none.
						for( int i = 0; i < target_player.CharacterCard.Count; ++i )
						{
							//	キャラのレイヤーを.
							target_player.CharacterCard[ i ].Card.SetLayer( UnityEngine.LayerMask.NameToLayer("BattleTop") );
							++canSelectNum;
						}

						//	このスキルのターンプレイヤーかどうか.
						bool isTurnPlayer = IsActiveTurnPlayer( StateInfo, current_player );

						//	疲弊出来る対象のキャラが存在する場合は疲弊フローに.
						if( canSelectNum > 0 )
						{
							// The turn player creates the SKILL log and picks; the other side
							// waits for that log.
							if( isTurnPlayer )
							{
								Field.Instance.m_FieldUI.FadeIn( 0.4f );

								PlayLogInfo = new PlayLogInfo( StateInfo );
								PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

								//	疲弊フローを開始.
								m_TargetCharaToBreak.StartFlow( true, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );

								m_State = STATE.CHARA_BREAK;
							}
							else
							{
								//	接続待ち状態へ.
								m_State = STATE.CONNECT_WAITING;
							}
						}
						else
						{
							//	カードを引くフローを開始.
							m_DeckDrawToHand.StartFlow( DRAW_NUM );

							// With no opposing characters the skill draws DRAW_NUM cards rather
							// than exhausting, and both sides take this branch without any log.
							m_State = STATE.DECK_DRAW;
						}
					}
					break;

				case STATE.CONNECT_WAITING:
					{
						//	選んでいるのが相手ならば-1を入れておく.
						if( !Setting.Instance.m_IsPvp )
						{
							// Outside PvP a log with index -1 is queued for the current player on
							// each pass until a SKILL log is read.
							PlayLogInfo info = new PlayLogInfo( StateInfo.Clone() );
							info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							info.LogType = PlayLogInfo.TYPE.SKILL;
							info.Param[ (int)SKILL_PARAM_0616.SELECT_CHARACTER_INDEX ] = -1;
							PlayLog.Instance.AddLog( info );
						}

						//	チェスクロック停止状態なら動かす
						if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
						{
							// The clock is started for the current player's hero card PlayerType,
							// and only when it is stopped.
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart( current_player.HeroCard.PlayerType );
						}

						//	ログ取得.
						PlayLogInfo log = PlayLog.Instance.GetLog();
						// Null means no log yet; the state is kept and polled again on the next
						// Update.
						if( log != null )
						{
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							if( log.LogType == PlayLogInfo.TYPE.SKILL )
							{
								PlayLogInfo = log;
								// The received index is copied into the flow before StartFlow so
								// the replay exhausts the same character.
								m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ] = PlayLogInfo.Param[ (int)SKILL_PARAM_0616.SELECT_CHARACTER_INDEX ];

								//	疲弊フローを開始.
								m_TargetCharaToBreak.StartFlow( false, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
								m_State = STATE.CHARA_BREAK;
							}
							else
							{
								// Non-SKILL logs go to the phase's common handling and waiting
								// continues.
								phase.CommonPlayLogSetting( log );
							}
						}
					}
					break;

				case STATE.CHARA_BREAK:
					{
						if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
						{
							// Writes slot 3 and queues the log only when IsPlayPlayerLog accepts
							// the current log.
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								PlayLogInfo.Param[ (int)SKILL_PARAM_0616.SELECT_CHARACTER_INDEX ] = m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

							Field.Instance.m_FieldUI.FadeOut();
							m_State = STATE.END;
						}
					}
					break;

				case STATE.DECK_DRAW:
					{
						// Stays in DECK_DRAW until the draw flow reports completion.
						if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ) )
						{
							m_State = STATE.END;
						}
					}
					break;

				case STATE.END:
					{
						// Clears dim even though this skill never sets it, and returns each
						// opposing card to the Default layer.
						for( int i = 0; i < target_player.CharacterCard.Count; ++i )
						{
							//	レイヤー戻して.
							target_player.CharacterCard[ i ].Card.SetLayer( UnityEngine.LayerMask.NameToLayer("Default") );

							//	dim戻して.
							target_player.CharacterCard[ i ].SetState( CardInfo.STATE.DIM, false );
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
		public override void Stop()
		{
			// END, not NONE, so an interrupted skill still runs the layer cleanup on its next
			// Update.
			m_State = STATE.END;
		}

		//	=================================================================================================================
		/// <summary>
		/// ゲーム終了時にコールされる処理
		/// </summary>
		public override void Reset()
		{
			// NONE lets IsExecute arm the skill again.
			m_State = STATE.NONE;
		}
	}
}
