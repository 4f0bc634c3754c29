/*
 * Places this card, after it moved from the hand to BULLET, onto the battle area through an
 * AddBattlePlace flow during the result phase. Start chooses between driving the choice locally
 * (IN) and waiting for the other side's choice (CONNECT_WAITING), depending on whether
 * current_player is the active turn player. The local path runs the flow interactively and writes
 * the chosen drop indices into a SKILL play log. The waiting path reads that log back and replays
 * the same flow non-interactively. Update returns true once END is reached, and Stop returns the
 * state to NONE so the skill can trigger again.
 */
using UnityEngine;

//-----------------------
// スキル：リバトル
//-----------------------

namespace Battle
{
	public class DefaultReBattle : SkillBase
	{
		/// <summary>
		/// Update advances through these states; IsPlayEffect is true only in IN and
		/// CONNECT_WAITING.
		/// </summary>
		private enum DEF_STATE
		{
			NONE,			// なし
			IN,				// 動き入り
			BATTLE_SET,		// バトル場にセット
			MOVE_WAIT,		// カードの動き終了待ち
			CONNECT_WAITING,// 通信待ち
			END,			// 終了
		}
		protected enum RETURN_TYPE
		{
			NONE,
			INSERT_LAST,		//ボトムアウト
		}
		/// <summary>
		/// PlayLogInfo.Param slots: slot 3 holds the drop count and slots 4 onward hold each drop
		/// index, so two drops use slots 4 and 5.
		/// </summary>
		enum SKILL_PARAM_DOTO
		{
			SELECT_DROP_NUM = 3,
			SELECT_DROP_INDEX_1,
		}

		//===========================================================
		// スキル情報
		//===========================================================
		private DEF_STATE			m_DefState;					// 現在の状態
		private Player				m_CurrentPlayer;			// アクティブプレイヤー
		/// <summary>
		/// Reused across activations; Clear is called before each StartFlow.
		/// </summary>
		private AddBattlePlace		m_AddCardToBattle = new AddBattlePlace();
		/// <summary>
		/// Set when Update hands the field UI over to current_player, so that the change can be
		/// undone when the flow ends or a log arrives.
		/// </summary>
		private bool				m_IsFieldUIActiveChange;		// フィールドUIのアクティブが変わっているか

		public override SKILL_TYPE GetSkillType() {
			return SKILL_TYPE.REBATTLE;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
		}

		public override bool IsPlayEffect() {
			return (m_DefState == DEF_STATE.IN || m_DefState == DEF_STATE.CONNECT_WAITING );
		}
		//----------------------------------------
		// スキル開始判定
		//----------------------------------------
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// All three checks must pass in NONE; any other state returns false, so a running
			// skill is not started twice.
			if( m_DefState == DEF_STATE.NONE )
			{
				if( this.Card.Info.Position != CardInfo.POSITION.BULLET )			return false;
				if( state_info.Phase != StateInfo.PHASE.RESULT )					return false;
				if( this.Card.Info.PrePosition != CardInfo.POSITION.HAND )			return false;
				return true;
			}
			return false;
		}
		//----------------------------------------
		// スキル処理を開始する
		//----------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			m_IsFieldUIActiveChange = false;
			
			if( m_DefState == DEF_STATE.NONE )
			{
				// The active turn player makes the choice locally, and the other side waits for it
				// through the play log.
				m_DefState = ( IsActiveTurnPlayer( StateInfo, current_player ) ) ? DEF_STATE.IN : DEF_STATE.CONNECT_WAITING;
                return true;
			}
			return false;
		}
		
		//----------------------------------------
		// 更新処理
		//----------------------------------------
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool	complete = false;

			// メインステート・・・スキル処理開始
			switch( m_DefState )
			{
				case DEF_STATE.IN:
					{
						PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

						m_AddCardToBattle.Clear();
						// true marks this side as the one choosing; the waiting side passes false
						// and preloaded drop indices instead.
						m_AddCardToBattle.StartFlow( this.Card.Info, true, 1, new Card[]{ this.Card }, CardInfo.POSITION.BULLET );
						m_DefState = DEF_STATE.BATTLE_SET;

						//4枚以上の場合、対戦相手にUIを見せるアニメーション開始
						if( current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX )
						{
							// When CharacterCard already holds Defines.CHARA_PLACE_MAX cards, the
							// card is lifted, unrotated and scaled to 0.8 over 0.5 s before the
							// flow runs.
							Field.Instance.m_FieldUI.SetConfirmWindowPos(250);
							this.Card.Info.SetState( CardInfo.STATE.CONTROL, true );
							this.Card.SetMoveTween( new Vector3(0,50,-300), 0.5f, 0,true, ()=>{

								// If the field UI is not showing current_player's turn, it is
								// switched to them and the flag is recorded so that the switch can
								// be undone later.
								if( !IsCurrentTurn( StateInfo, current_player ) )
								{
									Field.Instance.m_FieldUI.ChangeActivePlayer(current_player.HeroCard.PlayerType, target_player.HeroCard.PlayerType);
									m_IsFieldUIActiveChange = true;
								}
								m_DefState = DEF_STATE.BATTLE_SET;
							});
							this.Card.SetRotateTween( new Vector3(0,0,0), 0.5f, 0, false );
							this.Card.SetScaleTween( new Vector3(0.8f, 0.8f, 1.0f), 0.5f , 0);
							// This overrides the BATTLE_SET set above, so UpdateFlow is not polled
							// until the tween callback restores BATTLE_SET.
							m_DefState = DEF_STATE.MOVE_WAIT;
						}
						break;
					}
				case DEF_STATE.BATTLE_SET:
					{
						// Polled on each Update; returns true when placement is finished.
						if( m_AddCardToBattle.UpdateFlow( phase, StateInfo, this.Card.Info, current_player, target_player ) )
						{
							// FieldのActiveを元に戻す
							if( m_IsFieldUIActiveChange )
							{
								Field.Instance.m_FieldUI.ChangeActivePlayer(target_player.HeroCard.PlayerType, current_player.HeroCard.PlayerType);
							}

							// ログの登録処理
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) && PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								// Example: two drops at indices 1 and 4 give Param[3]=2,
								// Param[4]=1 and Param[5]=4.
								int dropNum = m_AddCardToBattle.GetDropNum();
								PlayLogInfo.Param[(int)SKILL_PARAM_DOTO.SELECT_DROP_NUM] = dropNum;
								for( int dropIndex = 0 ; dropIndex < dropNum ; dropIndex++ )
								{
									PlayLogInfo.Param[(int)SKILL_PARAM_DOTO.SELECT_DROP_INDEX_1 + dropIndex] = m_AddCardToBattle.m_DropIndex[dropIndex];
								}
								PlayLog.Instance.AddLog(PlayLogInfo);
							}

							m_DefState = DEF_STATE.END;
						}
						break;
					}
				case DEF_STATE.CONNECT_WAITING:
					{
						// プレイヤーが動いている場合、通信待ちログを登録する
						if( !Setting.Instance.m_IsPvp )
						{
	                        // Outside PvP, a SKILL log with drop count 0 is queued here, which
	                        // GetLog below can return as the answer, so no indices are replayed.
	                        PlayLogInfo playLogInfo = new PlayLogInfo(StateInfo.Clone());
	                        playLogInfo.LogStateInfo.PlayPlayerID = current_player.Info.ID;
	                        playLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
	                        playLogInfo.Param[(int)SKILL_PARAM_DOTO.SELECT_DROP_NUM] = 0;		// 0 = いいえ
	                        PlayLog.Instance.AddLog(playLogInfo);			
						}

						// アクティブプレイヤーの制限時間開始
						if( ChessClock.Instance.IsStop() )
						{
							if( !IsCurrentTurn( StateInfo, current_player ) )
							{
								Field.Instance.m_FieldUI.ChangeActivePlayer( current_player.HeroCard.PlayerType, target_player.HeroCard.PlayerType );
								m_IsFieldUIActiveChange = true;
							}
							// Guarded by IsStop, so the count is started only when the clock is
							// stopped, switching the field UI to current_player first if needed.
							ChessClock.Instance.CountStart( Info.PlayerType );
						}
	
						// ログを取得し、その内容に沿って1ステップ進める
						PlayLogInfo log = PlayLog.Instance.GetLog();
						if( log != null )
						{
							// A received log ends the wait: the clock is stopped and any UI switch
							// is undone before the log is handled.
							ChessClock.Instance.StopTime();

							// FieldのActiveを元に戻す
							if( m_IsFieldUIActiveChange )
							{
								Field.Instance.m_FieldUI.ChangeActivePlayer(target_player.HeroCard.PlayerType, current_player.HeroCard.PlayerType);
							}
						
							if( log.LogType == PlayLogInfo.TYPE.SKILL )
							{
								PlayLogInfo = log;

								m_AddCardToBattle.Clear();
								int dropNum = PlayLogInfo.Param[(int)SKILL_PARAM_DOTO.SELECT_DROP_NUM];
								// Drop indices from the log are loaded before StartFlow is called
								// with false, so the flow reproduces the other side's choices
								// instead of asking.
								m_AddCardToBattle.m_DropNum = dropNum;
								for( int dropIndex = 0 ; dropIndex < dropNum ; dropIndex++ )
								{
									m_AddCardToBattle.AddDropIndex( PlayLogInfo.Param[(int)SKILL_PARAM_DOTO.SELECT_DROP_INDEX_1 + dropIndex]);
								}
								m_AddCardToBattle.StartFlow( this.Card.Info, false, 1, new Card[]{ this.Card }, CardInfo.POSITION.BULLET );
								m_DefState = DEF_STATE.BATTLE_SET;
							}
							else
							{
								// Logs of other types go to the phase's common handling, and the
								// skill keeps waiting in CONNECT_WAITING.
								phase.CommonPlayLogSetting( log );
							}
						}
						break;
					}
				// 終了処理
				case DEF_STATE.END:
					complete = true;
					break;
			}

			return complete;
		}

		//----------------------------------------
		// スキル処理を停止する
		//----------------------------------------
		public override void Stop()
		{
			// Reset delegates here; only the state is cleared, and m_IsFieldUIActiveChange is
			// cleared on the next Start.
			m_DefState = DEF_STATE.NONE;
		}

		//----------------------------------------
		// スキルをリセットする
		//----------------------------------------
		public override void Reset()
		{
			Stop();
		}
	}
}
