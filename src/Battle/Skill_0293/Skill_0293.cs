/*
 * Defines two skills for one card. Attack configures DefaultAttack with a leader power-up and a
 * draw. Activated is a main-phase state machine: it breaks one of the owner's battle-area
 * characters chosen through BattleToBreak. If the opponent then has characters and a choice was
 * made, it breaks one of them through TargetCharaToBreak. A screen fade and render-layer changes
 * highlight the valid targets at each step. Choices are written to PlayLogInfo.Param, so the other
 * side replays them from the log instead of asking for input.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0293
    {
		// 【DS-VS01】闘気一体(Sec.17)
		public class Attack : DefaultAttack
		{
			private const int DRAW_PARAM = 1;
			private const int POWER_UP_PARAM = 3000;

			//	生成
			public static SkillBase Create()
			{
				// Draws 1 card to hand and gives the LEADER target a 3000 power-up; the fourth
				// argument is 0.
				Attack skill = new Attack();
				skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
				return skill;
			}
		}
    }

    namespace Skill_0293
    {
		// 【DS-VS01】闘気一体(Sec.17)
		public class Activated : SkillBase
		{
			/// <summary>
			/// Slot 3 holds the owner's broken character index and slot 4 the opponent's; -1 in
			/// slot 4 means no opponent character was broken.
			/// </summary>
			public enum SKILL_PARAM_0293
			{	// Logに記録する際の追加情報
				SELECT_INDEX = 3,			// 破壊する自分のキャラのインデックス
				SELECT_CHARACTER_INDEX,		// 倒すキャラのインデックス
			};

			/// <summary>
			/// FADE runs once, BATTLE_BREAK and CHARA_BREAK wait on their flows, and END waits for
			/// the fade to finish.
			/// </summary>
			private enum STATE
			{
				NONE,			        //	初期状態

				FADE,                   // フェード処理
				BATTLE_BREAK,			// 戦闘エリアの破壊フロー
				CHARA_BREAK,			// キャラ破壊フロー
				END,					// 終了
			};

			private const int DRAW_PARAM = 1;

			private STATE m_State = STATE.NONE;

			private int m_ExecTurn;

			BattleToBreak		m_BattleToBreak		= new BattleToBreak();
			TargetCharaToBreak	m_TargetCharaToBreak= new TargetCharaToBreak();

			//	生成
			public static SkillBase Create()
			{
				return new Activated();
			}

			public override SKILL_TYPE GetSkillType()	{	return SKILL_TYPE.ACTIVATED_MAIN;				}
			
			public override void PlaySkillEffect()
			{
				// スキルエフェクトの再生
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
			}

			public override bool IsPlayEffect()	{	return false;	}
			
			//	動作中か
			//	戻り値		true:flow中		false:no run
			public override bool IsRunning(Player current_player, Player target_player)
			{
				if ( m_State != STATE.NONE )	return true;

				return false;
			}

			//	発動できるか
			//	戻り値		true:発動できる false:できない
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// Readiness from rest also needs at least one of the owner's characters that
				// IsPlayerSkillBreak accepts, so there is something to break.
				if ( m_State == STATE.NONE )
				{
					// スキルが有効かどうかチェック
					if ( !IsEnableSkill(current_player, target_player) )	{	return SetReady(false);		}

					//	ターンフェイズがメインかチェック
					if ( state_info.Phase != StateInfo.PHASE.MAIN )			{	return SetReady(false);		}

					//	自分のターンかどうかチェック
					if ( !IsCurrentTurn(state_info, current_player) )		{	return SetReady(false);		}

					//	ヒーローズに居るかどうか
					if ( Info.Position != CardInfo.POSITION.HERO )			{	return SetReady(false);		}

					for( int i = 0; i < current_player.CharacterCard.Count; i++ )
					{
						if( IsPlayerSkillBreak( current_player, current_player.CharacterCard[i] ) ){
							return SetReady(true);
						}
					}

					return SetReady(false);
				}
				else
				{
					// While running, readiness is kept only in the END phase.
					if ( state_info.Phase != StateInfo.PHASE.END )				{	return SetReady(false);				}
				}

				return true;
			}

			//	発動
			//	戻り値		true:発動中 false:発動しない
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				if ( m_State == STATE.NONE )
				{
					// State is set before the flow starts, so IsRunning already reports true.
					m_State = STATE.FADE;

                    PlayLogInfo = log;

					IsReady = false;			// 接続対戦カードログ復元処理で発動できるかどうかチェックが入って接続対戦カードが壊れるので、ここで強制的にfalse

					// パラメーターを更新する
					Info.IsUpdateParam		= true;

					// True for the local player's own log, who chooses interactively; otherwise
					// the logged index is replayed.
					bool IsPlayerTurn = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

			        if( !IsPlayerTurn ){	// 相手プレイヤー
                        m_BattleToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int) SKILL_PARAM_0293.SELECT_INDEX];
			        }
			        // Starts the break of exactly one own character.
			        m_BattleToBreak.StartFlow( IsPlayerTurn, 1, false, StateInfo.IsBattleChange);
					return true;
				}
				else
				{
					Stop();
				}

				return false;
			}

			//	更新
			//	戻り値		true:終了		false:更新中
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;

				switch( m_State )
				{
				// Fades in, lifts breakable own characters to the BattleTop layer and dims the
				// others so only valid targets stand out.
				case STATE.FADE:
					{
						Field.Instance.m_FieldUI.FadeIn(0.4f);

						for( int i = 0; i < current_player.CharacterCard.Count; i++ )
						{
							if( IsPlayerSkillBreak( current_player, current_player.CharacterCard[i] ) ){
								current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
							}else{
								current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
							}
						}

						Field.Instance.m_HandScrollList.End();

						m_State = STATE.BATTLE_BREAK;
					}
					break;

				case STATE.BATTLE_BREAK:
			        // When the own-break finishes, the local choice is logged and the owner's
			        // cards return to the Default layer.
			        if (m_BattleToBreak.UpdateFlow(Info, current_player, target_player))
			        {
                        if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                        {	// 実際に選んだカードを保存しておく
                            PlayLogInfo.Param[(int) SKILL_PARAM_0293.SELECT_INDEX] = m_BattleToBreak.m_SelectCharaIndex[0];
                        }

				        for( int i = 0; i < current_player.CharacterCard.Count; i++ )
				        {
                            current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                        }

				        // Ends equal to the opponent's character count.
				        int CharCnt = 0;
						for( int i = 0; i < target_player.CharacterCard.Count; i++ )
			            {
					        CharCnt++;
			            }

			            // Breaks an opponent character only when one exists and the own-break
			            // produced a selection (not -1).
			            if( CharCnt > 0 && m_BattleToBreak.m_SelectCharaIndex[0] != -1 )
						{
						    for( int i = 0; i < target_player.CharacterCard.Count; i++ )
						    {
						        target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						    }

                            bool IsPlayerTurn = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

					        if( !IsPlayerTurn ){	// 相手プレイヤー
						        m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int) SKILL_PARAM_0293.SELECT_CHARACTER_INDEX];
					        }
					        // Starts the break of one opponent character, with the -1 and ENERGY
					        // arguments passed as shown.
					        m_TargetCharaToBreak.StartFlow( IsPlayerTurn, 1, false, StateInfo.IsBattleChange,
                                                            -1, CardInfo.POSITION.ENERGY);
					        m_State = STATE.CHARA_BREAK;
						}
						else
						{
							// 対象がいなかった場合はマイナス値
							PlayLogInfo.Param[(int) SKILL_PARAM_0293.SELECT_CHARACTER_INDEX] = -1;

					        // ログに保存
					        if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
					        {
					            // With no opponent target, the log is saved here with -1 in the
					            // character slot and the flow goes to END.
					            PlayLog.Instance.AddLog( PlayLogInfo );
					        }

							Field.Instance.m_FieldUI.FadeOut();
					        m_State = STATE.END;
						}
			        }
					break;

				case STATE.CHARA_BREAK:
			        // Logs the chosen opponent index and saves the log, for the local player only.
			        if( m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player) )
			        {
                        if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                        {	// 実際に選んだカードを保存しておく
			                PlayLogInfo.Param[(int) SKILL_PARAM_0293.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];

					        // ログに保存
					        PlayLog.Instance.AddLog( PlayLogInfo );
					    }

						Field.Instance.m_FieldUI.FadeOut();
					    m_State = STATE.END;
					}
					break;

				case STATE.END:
					// Waits for the fade-out, then restores the opponent's layers and undims them
					// before reporting completion.
					if( !Field.Instance.m_FieldUI.IsFadeActive() )
					{
						for( int i = 0; i < target_player.CharacterCard.Count; i++ )
						{
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
						}
                        ret = true;
					}
					break;
				}

				return ret;
			}

			//	停止
			public override void Stop()
			{
				// Returning to NONE ends the flow, so IsRunning reports false.
				m_State = STATE.NONE;
			}

			//	完全リセット
			public override void Reset()
			{
				Stop();
			}
        }
	}
}
