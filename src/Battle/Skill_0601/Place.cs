/*
 * Runs a placement skill that, when the owner's leader is red, sends one opponent character whose
 * cost is at or below a border to the drop pile. IsExecute decides once, moving NONE to PLACE_EXEC
 * or END, and Start turns PLACE_EXEC into FADE. Update marks the valid targets, and then either
 * the active turn player picks and logs the choice, or the other side waits in CHARA_DROP_WAITING
 * for that SKILL log and replays the same index. END waits for the fade to finish and restores the
 * layer and dim state of every opponent character.
 */
using UnityEngine;

namespace Battle.Skill_0601
{
	public class Place : DefaultPlace
	{
		//----------------------------------
		// プロトタイプ形式
		//----------------------------------
		//
		//【配置】:自分のリーダーが赤の場合、コストが３以下の相手のキャラ１体を捨て札に置く
		//
		//----------------------------------
		// [0]INFO_INDEX
		public enum SKILL_PARAM_0601
		{
			/// <summary>
			/// Param slot holding the chosen opponent character index.
			/// </summary>
			SELECT_CHARACTER_INDEX			= 3,
		}

		enum STATE
		{
			NONE,
			PLACE,
			PLACE_EXEC,
			FADE,							//フェード待機
			CHARA_DROP,						//相手キャラ捨て札
			CHARA_DROP_WAITING,				//相手キャラ捨て札,待機
			END,							//終了
		}
		private STATE m_State = STATE.NONE;
		/// <summary>
		/// Inclusive border: a character with Cost 3 qualifies, Cost 4 does not.
		/// </summary>
		private const int LEVEL_BORDER = 3;
		private const int DROP_NUM = 1;
		Player m_CurrentPlayer;
		int m_ExecTurn;
		TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();


		public Place()
		{
		}
		
		public static SkillBase Create()
		{
			return new Skill_0601.Place();
		}


		/// <summary>
		/// Applies the same red-leader test as IsExecute for the DefaultPlace base; it reads
		/// m_CurrentPlayer, which Start assigns.
		/// </summary>
		protected override bool IsSkillExecute()
		{
			if ( !IsPlaceSkill( StateInfo ) )
			{
				return false;
			}

			if ( m_CurrentPlayer.HeroCard.Color != GameDefine.CARD_COLOR_RED )
			{
				return false;
			}

			return true;
		}


		protected override bool IsPlayEffectState()
		{
			return true;
		}


		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
		}


		/// <summary>
		/// Decides only once per placement. A non-red leader moves the state to END, so later calls
		/// return false until Stop or Reset sets NONE; PLACE_EXEC keeps returning true until Start
		/// consumes it.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if ( m_State == STATE.NONE )
			{
				//対象スキルか
				if ( !IsPlaceSkill( state_info ) )
				{
					return false;
				}

				m_State = STATE.PLACE;

				//赤の能力だったら
				if ( current_player.HeroCard.Color == GameDefine.CARD_COLOR_RED )
				{
					m_ExecTurn = state_info.Turn;
					m_State = STATE.PLACE_EXEC;
					return true;
				}
				else
				{
					m_State = STATE.END;
				}
			}
			else if ( m_State == STATE.PLACE_EXEC )
			{
				return true;
			}

			return false;
		}
		
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			// Only a pending execution starts the flow; in any other state Start changes nothing
			// and returns false.
			if ( m_State == STATE.PLACE_EXEC )
			{
				m_State = STATE.FADE;
				return true;
			}

			return false;
		}

		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;

			switch( m_State )
			{
			case STATE.FADE:
				//対象になるカードがあるか調べる
				int dropCardCount = 0;
				// Targets are moved to the BattleTop layer so they stay visible and touchable
				// above the fade, and the rest are dimmed; the count decides whether there is
				// anything to pick.
				for ( int i = 0; i < target_player.CharacterCard.Count; ++i )
				{
					//コストが３以下なら、対象になる
					if ( target_player.CharacterCard[ i ].Cost <= LEVEL_BORDER )
					{
						//フェードアウト対象の場合はタッチ可能にしてフェードイン
						target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
						dropCardCount++;
					}
					else
					{
						//フェードアウト対象のカード以外は暗くする
						target_player.CharacterCard[ i ].SetState( CardInfo.STATE.DIM, true );
					}
				}

				if ( dropCardCount > 0 )
				{
					// Only the active turn player chooses and creates the log; the other side
					// waits for that log in CHARA_DROP_WAITING.
					if ( IsActiveTurnPlayer( StateInfo, current_player ) )
					{
						Field.Instance.m_FieldUI.FadeIn( 0.4f );

						// A fresh SKILL log; its target index is filled in once the drop flow
						// finishes.
						this.PlayLogInfo = new PlayLogInfo( this.StateInfo );
						this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
	
						//キーパラメータ
						//[1]	コントロールをとってる側
						//[2]	カード使ったほう
						//[3]	相手キャラ破棄
	
						//フローのほうで受け取ると動かなくなるので直接
						m_TargetCharaToDrop.StartFlow( true, DROP_NUM, false, StateInfo.IsBattleChange, false );
						m_State = STATE.CHARA_DROP;
					}
					else
					{
						m_State = STATE.CHARA_DROP_WAITING;
					}
				}
				else
				{
					// With no qualifying character the skill skips the fade and the log and goes
					// straight to END.
					m_State = STATE.END;
				}
				break;


			case STATE.CHARA_DROP_WAITING:
				//追加入力待ち
				if ( !Setting.Instance.m_IsPvp )
				{
					// Outside PvP, this side adds its own SKILL log choosing index 0 under
					// current_player's ID.
					PlayLogInfo aCPU = new PlayLogInfo( StateInfo.Clone() );
					aCPU.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					aCPU.LogType = PlayLogInfo.TYPE.SKILL;

					aCPU.Param[ (int)SKILL_PARAM_0601.SELECT_CHARACTER_INDEX ] = 0;
					PlayLog.Instance.AddLog( aCPU );
				}

				//時間カウンタ開始
				if ( ChessClock.Instance.IsStop() )		ChessClock.Instance.CountStart( Info.PlayerType );

				// Polled every frame. A SKILL log supplies the index and replays the drop without
				// input; a log of any other type is handed to the phase, and this state keeps
				// waiting.
				PlayLogInfo skillLog = PlayLog.Instance.GetLog();
				if ( skillLog != null )
				{
					ChessClock.Instance.StopTime();
					if ( skillLog.LogType == PlayLogInfo.TYPE.SKILL )
					{
						PlayLogInfo = skillLog;
						m_TargetCharaToDrop.m_SelectCharaIndex[0] = PlayLogInfo.Param[ (int)SKILL_PARAM_0601.SELECT_CHARACTER_INDEX ];

						m_TargetCharaToDrop.StartFlow( false, DROP_NUM, false, StateInfo.IsBattleChange, false );
						m_State = STATE.CHARA_DROP;
					}
					else
					{
						//強制で次の入力へ送る
						phase.CommonPlayLogSetting( skillLog );
					}
				}
				break;


			case STATE.CHARA_DROP:
				// When the drop completes, a live choice is logged. The fade-out callback resets
				// the drop pile's layers only if a character was actually chosen (index not -1).
				if ( m_TargetCharaToDrop.UpdateFlow( this.Info, current_player, target_player ) )
				{
					//ログデータ作成
					if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLogInfo.Param[ (int)SKILL_PARAM_0601.SELECT_CHARACTER_INDEX ] = m_TargetCharaToDrop.m_SelectCharaIndex[0];
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					Field.Instance.m_FieldUI.FadeOut( delegate () {

						//表示レイヤーを戻してあげる
						if ( m_TargetCharaToDrop.m_SelectCharaIndex[0] != -1 )
						{
							for ( int i = 0; i < target_player.DropCard.Count; ++i )
							{
								target_player.DropCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
							}
						}

					}, 0.0f );

					m_State = STATE.END;
				}
				break;


			// This also ends the no-target path; nothing is restored until the fade is no longer
			// active.
			case STATE.END:
				if ( !Field.Instance.m_FieldUI.IsFadeActive() )
				{
					//場のキャラのレイヤーを戻す
					for ( int i = 0; i < target_player.CharacterCard.Count; ++i )
					{
						target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						target_player.CharacterCard[ i ].SetState( CardInfo.STATE.DIM, false );
					}

					is_end = true;
				}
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

		/// <summary>
		/// Jumps straight to END, so the next Update only restores layers and reports completion.
		/// </summary>
		public override void AlreadyDone()
		{
			m_State = STATE.END;
		}
	}
}
