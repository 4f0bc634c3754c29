/*
 * Runs a main-phase activated skill that discards one hand card with Color "3" and then destroys
 * one opposing character card. IsExecute reports ready in the main phase, on the owner's turn,
 * while the card is in the character area and the hand holds at least one Color "3" card. Start
 * begins the hand-discard flow. Update fades the field in, runs HandToDrop and then
 * TargetCharaToDrop, fades out, and restores layers. The acting side records both chosen indices
 * in the PlayLogInfo params and sends them in one log entry; the receiving side seeds both helpers
 * from those params so they replay the same choices.
 */
using UnityEngine;

namespace Battle.Skill_0061
{
	// 場にいるときに発動することができる
	// 自分のメインフェイズに、手札に３属性のカードがあるとき発動することができる
	// ３属性のカードを手札から１枚破壊し、相手のキャラカードを１枚選択して破壊する。
	public class Activated : SkillBase
	{
		// ドロップ枚数
		private const int			DROP_NUM	= 1;

		// ステート
		enum STATE
		{
			NONE	= 0,
			FADE,
			HAND_DROP,
			CHARA_DROP,
			FADEOUT,
			END,
		}

		public enum SKILL_PARAM_0061
		{
			SELECT_HAND_INDEX		= 3,	//選んだ手札カードのインデックス
			SELECT_CHARACTER_INDEX  = 4,	//キャラの選択結果ID
		};

		// ステート
		private STATE			m_State = STATE.NONE;
		/// <summary>
		/// Turn on which readiness was last granted. While the skill is running, IsExecute reports
		/// not ready on that same turn.
		/// </summary>
		private int				m_ExecTurn		= 0;

		private StateInfo			m_StateInfo;

		// ハンド
		private HandToDrop		m_HandToDrop	= new HandToDrop();

		private TargetCharaToDrop	m_TargetCharaToDrop = new TargetCharaToDrop();


		public Activated()
		{

		}

		public static SkillBase Create()
		{
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}


		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0f);
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		// スキル動作中か
		public override bool IsRunning(
			Player current_player,
			Player target_player
		)
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}

			return false;
		}


		// スキルが実行できるかどうか
		public override bool IsExecute(
			StateInfo	state_info,
			Player		current_player,
			Player		target_player
		)
		{
			//待機中
			if( m_State == STATE.NONE )
			{
				if( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return( SetReady( false ) );
				}

				//自分のターン
				if( !IsCurrentTurn( state_info, current_player ) )
				{
					return( SetReady( false ) );
				}


				//キャラバトルにいるかどうか
				if(Info.Position != CardInfo.POSITION.CHARACTER)
				{
					return (SetReady(false));
				}


				//手札に３属性のカードがあるか
				for(int i=0; i<current_player.HandCard.Count; i++)
				{
					if(current_player.HandCard[i].Color == "3")
					{
						m_ExecTurn = state_info.Turn;
						m_StateInfo	= state_info;
						return( SetReady( true ) );
					}
				}

				return (SetReady(false));
				
			}else
			{
				// While the skill is running, a call on the same turn reports not ready. A call on
				// a later turn returns true without changing the ready flag.
				if(m_ExecTurn == state_info.Turn)
				{
					return (SetReady(false));
				}

				return true;
			}
		}

		public override bool Start(
			Player			current_player,
			Player			target_player,
			PlayLogInfo		log
		)
		{
			if( m_State == STATE.NONE )
			{
				this.PlayLogInfo = log;

				bool isPlayLog = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );

				//受信の場合
				if(isPlayLog == false)
				{
					// On the receiving side, the hand index comes from the log before StartFlow,
					// so the flow replays that choice.
					m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0061.SELECT_HAND_INDEX];
				}

				// Limits the discard choice to hand cards whose Color is "3".
				m_HandToDrop.TargetType	= HandToDrop.TARGET.COLOR;		
				m_HandToDrop.Color = "3";		
				m_HandToDrop.StartFlow( isPlayLog );

				m_State = STATE.FADE;

				//ここで受信データが来るかもしれないから、受け取るまでこの番は動かないようにする 
				SetReady( false );

				return true;
			}else
			{
				// A Start call while the skill is already running stops it and returns false.
				Stop();
			}

			return false;
		}

		public override bool Update(
			PhaseBase	phase,
			Player		current_player,
			Player		target_player
		)
		{
			bool isFinish = false;

			switch(m_State)
			{
				case STATE.FADE :
					
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					m_State = STATE.HAND_DROP;

					break;

				case STATE.HAND_DROP :
					

					if(m_HandToDrop.UpdateFlow(Info, current_player) == true)
					{
						if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
						{
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0061.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
						}

						// Every opposing character is raised to BattleTop, so nCharaTop equals
						// CharacterCard.Count, and zero means there is no target.
						int nCharaTop = 0;

						//相手のキャラカードにレイヤーを設定する
						for(int i=0; i<target_player.CharacterCard.Count; i++)
						{
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));

							++nCharaTop;
						}

						// 破壊できる相手がいるかどうか
						if(nCharaTop > 0)
						{
							bool isPlayLog2 = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );

							//受信の場合
							if(isPlayLog2 == false)
							{
								m_TargetCharaToDrop.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0061.SELECT_CHARACTER_INDEX];
							}
							m_TargetCharaToDrop.StartFlow(isPlayLog2, DROP_NUM, false, this.StateInfo.IsBattleChange);
							m_State = STATE.CHARA_DROP;

						}else
						{
							// With no target, the acting side logs -1 as the character index, and
							// the skill only fades out.
							if(PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ))
							{			
								this.PlayLogInfo.Param[(int)SKILL_PARAM_0061.SELECT_CHARACTER_INDEX] = -1;

								//ログ
								PlayLog.Instance.AddLog( this.PlayLogInfo );
							}

							Field.Instance.m_FieldUI.FadeOut();
							m_State = STATE.FADEOUT;
						}
					}
					break;

				case STATE.CHARA_DROP :
					
					if( m_TargetCharaToDrop.UpdateFlow(
						Info,
						current_player,
						target_player
						) == true
					)
					{
						// Both indices go out in this single log entry after the character choice,
						// not after the hand discard.
						if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
						{
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0061.SELECT_CHARACTER_INDEX] = m_TargetCharaToDrop.m_SelectCharaIndex[0];

							//ログ
							PlayLog.Instance.AddLog( this.PlayLogInfo );
						}

						//レイヤーを戻す
						if(m_TargetCharaToDrop.m_SelectCharaIndex[0] != -1)
						{
							// A value of -1 means nothing was destroyed. Otherwise, the chosen
							// card's layer is reset directly through the helper's m_SelectCard.
							m_TargetCharaToDrop.m_SelectCard[0].SetLayer(LayerMask.NameToLayer("Default"));
						}

						Field.Instance.m_FieldUI.FadeOut();

						m_State = STATE.FADEOUT;

					}
					break;


				case STATE.FADEOUT:
					
					// Waits for the fade to end before restoring layers. Completion is reported on
					// the next Update, from END.
					if(Field.Instance.m_FieldUI.IsFadeActive() == false)
					{
						//相手のキャラカードのレイヤーを戻す
						for(int i=0; i<target_player.CharacterCard.Count; i++)
						{
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
						}

						m_State = STATE.END;
					}
					break;

				case STATE.END:
					isFinish = true;

					break;

			}

			return (isFinish);
		}

		//スキル終了
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		//スキルをリセット
		public override void Reset()
		{
			Stop();
		}
	}
}
