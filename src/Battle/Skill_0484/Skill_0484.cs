/*
 * Defines an attack skill configured through SetParam and an automatic skill. The automatic skill
 * boosts the current attack card when it has two or more strikes, then lets the acting player
 * break one opponent character whose cost is at most LEVEL_BORDER. IsExecute triggers from NONE.
 * Start records the attacker as m_TargetCard and begins Update's sequence of boost, selection
 * fade, log exchange and cleanup. A later IsExecute and Start pair calls Stop, whose PowerReset
 * removes the boost once. The break choice travels through the play log in Param slot
 * SELECT_CHARACTER_INDEX.
 */
using System;
using UnityEngine;

using Battle;

namespace Battle.Skill_0484
{
	//バトル：手札１枚ドローしパワー3000アップ（アタック後）
	public class Attack : DefaultAttack
	{
		private const int POWER_UP_PARAM = 3000;
		private const int DRAW_PARAM = 1;

		public Attack()
		{
		}

		public static SkillBase Create()
		{
			Attack create = new Attack();
			// Passes the draw count and power amount, with the LEADER target and HAND draw type,
			// into DefaultAttack's settings.
			create.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
			return create;
		}
	}

	//常時：２ストライク以上でアタックしたキャラのパワー5000アップし、相手のレベル３以下のキャラを１体破壊
	public class Automatic : SkillBase
	{
		private const int STRIKE_BORDER = 2;
		private const int POWER_UP_PARAM = 5000;
		private const int LEVEL_BORDER = 3;
		private const int BREAK_NUM = 1;

		public enum SKILL_PARAM_0484
		{
			/// <summary>
			/// This is the Param slot carrying the chosen character index between the two sides.
			/// </summary>
			SELECT_CHARACTER_INDEX = 3,
		};

		enum EXE_STATE : int
		{
			NONE = 0,
			UP_PARAM,			//パワー増加
			RUN,				//実行中
			END,				//終了条件待ち
			DELETE,				//削除
		}
		
		enum STATE : int
		{
			NONE = 0,
			AFTER_EVOL,			//リアタック後
			UP_PARAM,			//パワーUP
			UP_WAITING,			//パワーUP待ち
			FADE,				//フェードに変更
			CONNECT_WAITING,	//通信待ち
			CHARA_BREAK,		//ブレイク処理
			EXEC,				//実行中
		}

		STATE			m_State;
		int				m_PlaceTurn;			//バトルエリアに置いたターン
		Player			m_CurrentPlayer;
		Player			m_TargetPlayer;
		CardInfo		m_TargetCard;
		#region メンバー変数
		private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

		#endregion

		public Automatic()
		{
		}

		public static SkillBase Create()
		{
			return new Automatic();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		#region アクセサ
		#endregion
		
		#region パブリック関数
		public override bool IsPlayEffect()
		{
			return (m_State == STATE.UP_PARAM);
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0f, 0f, 0f), 0f);
		}

		//-----------------------------------------------------------
		// 説明	:	スキルを実行できるかを判断
		// 引数	:	state_info	状態遷移情報
		//			current_player	現在のプレイヤー 
		//			target_player	対象プレイヤー
		// 戻り値:	trueで実行できる
		//-----------------------------------------------------------
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE)
			{
				//スキル実行可能な状態か
				if(!IsEnableSkill(current_player, target_player))
				{
					return false;
				}

				// Runs only while m_PlaceTurn is still 0, so normally once per instance. If an
				// attack is already under way at that moment, AFTER_EVOL sends later checks to the
				// branch below, so that attack cannot trigger the boost. Start from that state
				// calls Stop, which returns to NONE.
				if(m_PlaceTurn == 0)
				{
					m_PlaceTurn = state_info.Turn;
					//アタック移動時のアタックカードが存在しているか
					if(current_player.AttackCard != null)
					{
						//リアタック後
						m_State = STATE.AFTER_EVOL;
						return false;
					}
				}

				//アタックカードでいない
				if(current_player.AttackCard == null)
				{
					return false;
				}

				//２ストライク未満
				if(current_player.AttackCard.Strike < STRIKE_BORDER)
				{
					return false;
				}
				//バトルエリアに最初ある
				if(current_player.AttackCard.Position != CardInfo.POSITION.CHARACTER)
				{
					return false;
				}
				return true;
			}

			//効果切れ
			if(m_TargetCard != null && IsEffectExitPos(m_TargetCard))
			{
				PowerReset();
			}

			//バトルフェイズが終了した
			if(!IsCurrentBattlePhase(state_info, current_player))
			{
				return false;
			}

			return true;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			m_TargetPlayer = target_player;
			if(m_State == STATE.NONE)
			{
				//リアタック
				m_TargetCard = m_CurrentPlayer.AttackCard;
				m_State = STATE.UP_PARAM;
				return true;
			}

			Stop();
			return false;
		}

		public override bool Update (PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;

			// States without a case here, such as AFTER_EVOL and UP_WAITING, leave result false.
			switch(m_State)
			{
				case STATE.UP_PARAM:
					// PowerReset later reverses this with the same POWER_UP_PARAM on the same
					// card.
					BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_TargetCard.Card);
					m_State = STATE.FADE;
					break;

				case STATE.FADE:
					int charaNum = 0;
					for(int i = 0; i < target_player.CharacterCard.Count; i++)
					{
						// Cost is clamped at 0 and compared with LEVEL_BORDER 3. Costs 0 to 3 are
						// lifted for selection, and 4 or more are dimmed.
						if(Math.Max(0, target_player.CharacterCard[i].Cost) <= LEVEL_BORDER)
						{
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
							charaNum += 1;
						}
						else
						{
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
						}
					}
					if(charaNum > 0)
					{
						// Only the acting side selects interactively, under a new SKILL log. The
						// other side waits in CONNECT_WAITING.
						if(StateInfo.PlayPlayerID == current_player.Info.ID)
						{
							Field.Instance.m_FieldUI.FadeIn(0.4f);
							this.PlayLogInfo = new PlayLogInfo(StateInfo);
							this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
							m_TargetCharaToBreak.StartFlow(true, BREAK_NUM, false, true, -1, CardInfo.POSITION.ENERGY);
							m_State = STATE.CHARA_BREAK;
						}
						else
						{
							m_State = STATE.CONNECT_WAITING;
						}
					}
					else
					{
						m_State = STATE.EXEC;
					}
					break;

				case STATE.CONNECT_WAITING:
					// Outside PvP nothing arrives from a remote side, so a SKILL log with -1 in
					// the selection slot is queued for the poll below.
					if(!Setting.Instance.m_IsPvp)
					{
						PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
						log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						log.LogType = PlayLogInfo.TYPE.SKILL;
						log.Param[(int)SKILL_PARAM_0484.SELECT_CHARACTER_INDEX] = -1;
						PlayLog.Instance.AddLog(log);
					}

					//自分の手番でない場合は、時計を動かしておく.
					if(ChessClock.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}

					// Polls on each Update until a log arrives. A SKILL log feeds the chosen index
					// into a non-interactive flow, and any other log goes to the phase.
					PlayLogInfo wait_log = PlayLog.Instance.GetLog();
					if(wait_log != null)
					{
						ChessClock.Instance.StopTime();

						if(wait_log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = wait_log;
							m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0484.SELECT_CHARACTER_INDEX];
							m_TargetCharaToBreak.StartFlow(false, BREAK_NUM, false, true, -1, CardInfo.POSITION.ENERGY);
							m_State = STATE.CHARA_BREAK;
						}
						else
						{
							phase.CommonPlayLogSetting(wait_log);
						}
					}
					break;

				case STATE.CHARA_BREAK:
					if(m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player))
					{
						// Only the choosing side records its choice in the log and sends it.
						if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0484.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
						m_State = STATE.EXEC;
					}
					break;
				
				case STATE.EXEC:
					// Restores the layers and dimming only after the fade-out from CHARA_BREAK has
					// finished.
					if(!Field.Instance.m_FieldUI.IsFadeActive())
					{
						for(int i = 0; i < target_player.CharacterCard.Count; i++)
						{
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
						}

						result = true;
					}
				break;
			}
			return result;
		}

		public override void Stop()
		{
			PowerReset();
			m_State = STATE.NONE;
		}

		public override bool IsPowerUpTarget(CardInfo info)
		{
			// Matches by UID, so only the single captured attacker counts, and no card counts
			// after PowerReset.
			if(m_TargetCard != null)
			{
				return m_TargetCard.UID == info.UID;
			}
			return false;
		}
		#endregion

		#region プライベート関数
		private void PowerReset()
		{
			// The null check plus clearing m_TargetCard means a second call lowers nothing, so
			// IsExecute and Stop can both call this.
			if(m_TargetCard != null)
			{
				//戻す.
				BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_TargetCard.Card, false);
				m_TargetCard = null;
			}
		}
		#endregion
	}
}
