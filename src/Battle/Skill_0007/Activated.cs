/*
 * A main-phase activated skill that runs as a state machine driven by Update: FADE, then
 * HAND_ENERGY, then CHARA_DROP or straight to EXEC. A hand card is turned into energy first.
 * Opponent characters with power at most POWER_BORDER are then raised to the BattleTop layer as
 * drop candidates, and the rest are dimmed. Both choices travel through PlayLogInfo.Param. For a
 * log that is not the playing player's, they are read from it before each flow starts. For the
 * playing player's own log, they are written back and the log is added. Stop returns the skill to
 * NONE.
 */
using UnityEngine;

namespace Battle.Skill_0007
{
	// アクティビティ.
	public class Activated : SkillBase
	{
		/// <summary>
		/// NONE means idle; IsRunning treats every other state as running.
		/// </summary>
		private enum STATE
		{
			NONE,				//なし.
			FADE,				//フェード.
			HAND_ENERGY,		//手札をエナジーに.
			CHARA_DROP,			//キャラをドロップに.
			EXEC,				//実行.
		}

		/// <summary>
		/// 消費エナジー数15000以下のキャラをドロップ送りに可能な範囲.
		/// </summary>
		private const int POWER_BORDER = 15000;

		/// <summary>
		/// 行動開始に必要なドロップ数.
		/// </summary>
		private const int DROP_NUM = 1;

		/// <summary>
		/// 状態.
		/// </summary>
		private STATE m_State;

		/// <summary>
		/// 最終実行ターン数.
		/// </summary>
		private int m_ExecTurn;

		/// <summary>
		/// 手札エナジー化演出.
		/// </summary>
		private HandToEnergy m_HandToEnergy = new HandToEnergy();

		/// <summary>
		/// ドロップ演出.
		/// </summary>
		private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();

		/// <summary>
		/// These values index PlayLogInfo.Param. Index 3 holds the chosen hand card and index 4 the
		/// chosen character, which is -1 when there was no candidate.
		/// </summary>
		public enum SKILL_PARAM_0007
		{
			SELECT_HAND_INDEX = 3,		// 手札選択のインデックス.
			SELECT_CHARACTER_INDEX = 4,	// キャラクター選択のインデックス.
		}

		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			Activated t_skillBase = new Activated();
			return t_skillBase;
		}

		/// <summary>
		/// スキルタイプ取得.
		/// </summary>
		/// <returns>The skill type.</returns>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		/// <summary>
		/// スキルエフェクトの再生.
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
		}

		/// <summary>
		/// エフェクト再生可能を伝達.
		/// </summary>
		/// <returns></returns>
		public override bool IsPlayEffect()
		{
			return false;
		}

		/// <summary>
		/// 実行判定.
		/// </summary>
		/// <returns><c>true</c>, if running was ised, <c>false</c> otherwise.</returns>
		/// <param name="current_player">プレイヤー情報.</param>
		/// <param name="target_player">相手プレイヤー視点用.</param>
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 実行可否判定.
		/// </summary>
		/// <param name="state_info">State info.</param>
		/// <param name="current_player">Current player.</param>
		/// <param name="target_player">Target player.</param>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			switch( m_State )
			{
			case STATE.NONE:
				{
					//メインフェイズか.
					if ( state_info.Phase != StateInfo.PHASE.MAIN )
					{
						return SetReady( false );
					}
					
					//ターンか.
					if ( !IsCurrentTurn( state_info, current_player ) )
					{
						return SetReady( false );
					}
					
					//キャラクターに存在しているか.
					if ( Info.Position != CardInfo.POSITION.CHARACTER )
					{
						return SetReady( false );
					}
					
					//手札にオレンジがあるか.
					for ( int i = 0; i < current_player.HandCard.Count; i ++ )
					{
						// The first hand card whose Color equals "1" is enough. The turn is saved
						// so the default branch can compare against it.
						if ( current_player.HandCard[i].Color == "1" )
						{
							//実行ターン保存.
							m_ExecTurn = state_info.Turn;
							return SetReady( true );
						}
					}

					return SetReady( false );
				}

			// While running, the same turn that was saved in the NONE branch yields
			// SetReady(false). For example, saved turn 5 and current turn 5 give SetReady(false),
			// while turn 6 breaks out and returns true.
			default:
				{
					//既に実行済みなら.
					if ( m_ExecTurn == state_info.Turn )
					{
						return SetReady( false );
					}
				}
				break;
			}
			
			// 継続状態設定.
			return true;
		}
	
		/// <summary>
		/// 実行.
		/// </summary>
		/// <param name="target_charia">実行対象のキャラ.</param>
		/// <param name="log">ログ.</param>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			//実行可否チェック.
			if ( m_State == STATE.NONE )
			{
				//受け取ったログを保存.
				PlayLogInfo = log;

				//ログチェック.
				bool b_playLog = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
				// For a log not played by this player, the hand selection is taken from Param[3]
				// before StartFlow uses it.
				if ( !b_playLog )
				{
					//自分プレイヤーの選択情報をセット.
					m_HandToEnergy.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0007.SELECT_HAND_INDEX];
				}
				
				//手札エナジー化演出開始.
				m_HandToEnergy.StartFlow( "1", b_playLog );
				m_State = STATE.FADE;
				
				// 継続状態をfalse設定.
				SetReady( false );
				// Start proceeds only from NONE; from any other state it calls Stop and returns
				// false.
				return true;
			}

			// 終了処理.
			Stop();
			return false;
		}
		
		/// <summary>
		/// 更新.
		/// </summary>
		/// <param name="phase">Pahse.</param>
		/// <param name="current_player">更新プレイヤー.</param>
		/// <param name="target_player">相手プレイヤー視点用.</param>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool b_ret = false;
			switch( m_State )
			{
			case STATE.FADE:
				{
					// FADE lasts a single Update: it starts a 0.4 fade-in and moves straight on.
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					m_State = STATE.HAND_ENERGY;
				}
				break;

			case STATE.HAND_ENERGY:
				{
					//ハンド→エナジー演出の進行.
					if ( m_HandToEnergy.UpdateFlow( Info, current_player ) )
					{
						//各ログ保存.
						if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0007.SELECT_HAND_INDEX] = m_HandToEnergy.m_SelectHandIndex;
						}

						//相手キャラ行動不可にする処理.
						int t_dropCharaNum = 0;
						// Characters with power at or below 15000 become candidates and are
						// counted; the others are dimmed. With powers 12000, 15000 and 20000, the
						// first two are raised, the third is dimmed, and the count is 2.
						for ( int i = 0; i < target_player.CharacterCard.Count; i ++ )
						{
							if ( target_player.CharacterCard[i].Power <= POWER_BORDER )
							{
								target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
								t_dropCharaNum ++;
							}
							else
							{
								target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
							}
						}
						
						//実行可能なキャラがいれば.
						if ( t_dropCharaNum > 0 )
						{
							//ログチェック.
							bool b_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
							
							//プレイヤーじゃなければ、選択情報をセットしておく.
							if ( !b_log )
							{
								//ドロップターゲット選択情報
								m_TargetCharaToDrop.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0007.SELECT_CHARACTER_INDEX];
							}
							
							//ドロップターゲット初期化.
							m_TargetCharaToDrop.StartFlow( b_log, DROP_NUM, false, StateInfo.IsBattleChange, false );
							m_State = STATE.CHARA_DROP;
						}
						else
						{
							//選択キャラクターが居なければ(ダミー値-1を設定).
							PlayLogInfo.Param[(int)SKILL_PARAM_0007.SELECT_CHARACTER_INDEX] = -1;
							
							//ログに保存.
							if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								// With no candidate, Param[4] is set to -1 in every case, but the
								// log is added only for the playing player's log.
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
							
							//フェードアウト.
							Field.Instance.m_FieldUI.FadeOut( null, 0.0f );

							m_State = STATE.EXEC;
						}
					}
				}
				break;

			case STATE.CHARA_DROP:
				{
					//ドロップターゲット選択の進行.
					if ( m_TargetCharaToDrop.UpdateFlow( Info, current_player, target_player ) )
					{
						//各ログ保存.
						if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							// The chosen character index is recorded and the log added once, after
							// selection finishes.
							PlayLogInfo.Param[(int)SKILL_PARAM_0007.SELECT_CHARACTER_INDEX] = m_TargetCharaToDrop.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						
						//フェードアウト開始.
						Field.Instance.m_FieldUI.FadeOut( () => 
						                                 {
							//選択キャラの処理.
							if ( m_TargetCharaToDrop.m_SelectCharaIndex[0] != -1 )
							{
								//全キャラ元のレイヤーに復帰.
								for ( int i = 0; i < target_player.DropCard.Count; i ++ )
								{
									// This runs when the fade-out completes. It restores the
									// Default layer on the opponent's drop-zone cards, but only if
									// a character was actually chosen.
									target_player.DropCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
								}
							}
						}, 0.0f );

						m_State = STATE.EXEC;
					}
				}
				break;

			// EXEC waits until no fade is active and then undoes the layer and dim changes on
			// every remaining opponent character. Update returns true only at that point.
			case STATE.EXEC:
				{
					//フェード演出終了待ち.
					if ( !Field.Instance.m_FieldUI.IsFadeActive() )
					{
						//行動不可演出のキャラ、全て戻す
						for ( int i = 0; i < target_player.CharacterCard.Count; i ++ )
						{
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
							target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
						}

						b_ret = true;
					}
				}
				break;
			}

			return b_ret;
		}
		
		/// <summary>
		/// 終了.
		/// </summary>
		public override void Stop()
		{
			// Reset calls this too, so both leave the state at NONE with readiness cleared.
			m_State = STATE.NONE;
			
			// 継続状態をfalse設定.
			SetReady( false );
		}

		/// <summary>
		/// リセット.
		/// </summary>
		/// <param name="target_charia">実行対象のキャラ.</param>
		public override void Reset()
		{
			Stop();
		}
	}
}
