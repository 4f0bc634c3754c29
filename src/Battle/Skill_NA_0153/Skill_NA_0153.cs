/*
 * Defines three skills that share this namespace. Automatic and Attack are DefaultAttack variants
 * configured through SetParam, and Attack adds one strike while it is active. Activated is a
 * battle-phase skill: Start waits in CONNECT_WAITING for a SKILL log naming a hand position, and
 * HAND_TO_DROP discards that card. If the drop pile then holds at least two cards matching each
 * target string on the owner's turn, UP_PARAM raises field power and either adds one strike or
 * grants the hero a new Attack skill. Stop undoes whichever boost flag is set, but only when it is
 * called in END.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

namespace Battle.Skill_NA_0153
{
	public class Automatic : DefaultAttack
	{
		// ドロー
		private const int DRAW_NUM = 1;
		public static new SkillBase Create()
		{
			Automatic skill_base = new Automatic();
			// Configured with DRAW_NUM as the first SetParam value, no target type and TURN_END as
			// the end type. The new modifier hides the base factory.
			skill_base.SetParam( DRAW_NUM , 0 , TARGET_TYPE.NONE , END_TYPE.TURN_END , 0 , DRAW_TYPE.HAND );
			return	skill_base;
		}
	}



	public class Activated : SkillBase
	{
		/// <summary>
		/// Only the hand position is carried in the log. A value of -1 means no discard, and the
		/// flow ends.
		/// </summary>
		public enum SKILL_PARAM_SUB
		{
			SELECT_HAND_INDEX_1				= 3,
		}

		// パラメータアップ力。
		private const int STRIKE_UP_PARAM = 1;

		// ソースパワーアップ力。
		private const int POWER_UP_PARAM = 5000;

		// 対象のキャラID
		private const string TARGET_CHARA_ID = "孫悟空:Br";
		private const string TARGET_CHARA_ID_2 = "ベジータ:Br";

		// 手払いの数
		private const int HAND_DROP = 1;

		// フローの状態。
		private enum STATE
		{
			NONE = 0,
			HAND_TO_DROP,
			UP_PARAM,
			CONNECT_WAITING,
			FADE_OUT,
			END,
		}
		// 状態。
		private STATE m_State;

		private MultiHandToDrop m_MultiHandToDrop = new MultiHandToDrop();       // 手札を捨てるスキルのフロー管理。

		private Player m_CurrentPlayer;


		// アップしている場合残っているか。
		private bool m_IsUpParam;
		/// <summary>
		/// These two flags record which boost UP_PARAM applied, so that Stop reverses that one. The
		/// else-if in UP_PARAM sets at most one of them per run.
		/// </summary>
		private bool m_IsUpParamAttack;
		/// <summary>
		/// This is the position in the hero's SkillList where the granted skill was appended, and
		/// Stop reads it to remove that skill.
		/// </summary>
		private int m_AddSkillIndex;
		/// <summary>
		/// Every IsExecute call caches this value, and HAND_TO_DROP reads it for the turn check.
		/// IsExecute must therefore have run before that state is reached.
		/// </summary>
		private StateInfo m_StateInfo;

		//ソート用比較関数。
		static Comparison<CardInfo> asl = new Comparison<CardInfo>((CardInfo x, CardInfo y) => { return -x.Power.CompareTo(y.Power); });

		public static SkillBase Create()
		{
			return	new Activated();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return	SKILL_TYPE.ACTIVATED_BATTLE;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC , Card.gameObject , Card.GetCardEffectRot() );
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		public override bool IsRunning(Player current_player, Player target_player)
		{
			if (m_State != STATE.NONE){ return true; }		// フローが動作中。
			return false;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			m_StateInfo = state_info;

			if( m_State == STATE.NONE )
			{
				if( !IsEnableSkill( current_player , target_player ) )
				{
					return	SetReady( false );
				}

				// バトルフェイズでなければ失敗。
				if(state_info.Phase != Battle.StateInfo.PHASE.BATTLE){ return SetReady(false); }

				// スキルを発動できる場合は何かしらの成功が約束される。
				if( current_player.HandCard.Count <= 0 ) { return SetReady( false ); }

				return SetReady( true );
			}
			else
			{
				// While running, the skill stays not ready until the end of the turn, then returns
				// true without calling SetReady.
				if( !IsEndTurn(state_info) )
				{
					return	SetReady( false );
				}

				return	true;
			}
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if (m_State != STATE.NONE){ Stop(); return false; }		// フローが動作中。
			
			// The owner is kept for UP_PARAM and Stop, which act on m_CurrentPlayer rather than on
			// the player passed to each call.
			m_CurrentPlayer = current_player;

			PlayLogInfo = log;
			// プレイヤーの選択を待つ
			m_State = STATE.CONNECT_WAITING;

			SetReady( false );
			return true;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{	// フローを更新。
			bool is_end = false;


			switch (m_State)
			{
			case STATE.HAND_TO_DROP:
				if (m_MultiHandToDrop.UpdateFlow( Info , current_player ))
				{
					int num_a = 0;
					int num_b = 0;

					// The two counts are independent, so a drop card whose CharaID contains both
					// strings adds to both.
					for (int i = 0; i < current_player.DropCard.Count; i++)
					{
						if (CardTable.IsContainChar(current_player.DropCard[i].CharaID, TARGET_CHARA_ID))
						{
							num_a++;
						}
						if (CardTable.IsContainChar(current_player.DropCard[i].CharaID, TARGET_CHARA_ID_2))
						{
							num_b++;
						}
					}

					// END is the default. Only when both counts are 2 or more on the owner's
					// current turn does the flow go to UP_PARAM, so a drop pile with 2 of one and
					// 1 of the other ends the skill.
					m_State = STATE.END;
					if (num_a >= 2 && num_b >= 2)
					{
						if (IsCurrentTurn(m_StateInfo, current_player))
						{
							m_State = STATE.UP_PARAM;
						}
					}
				}
				break;

			case STATE.UP_PARAM:
				// The 5000 field power is applied in both branches; the branch only decides the
				// second bonus. UP_PARAM finishes in a single tick.
				CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM , current_player.HeroCard.Card );

				// When IsAttack holds for this card, strike rises by one and m_IsUpParamAttack
				// lets Stop subtract it again.
				if (IsAttack(current_player, Card.Info))
				{
					m_IsUpParamAttack = true;
					EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());

					// 変身している場合、ストライクアップでは算出しない。
					CheckUpdateStrikeParam( m_CurrentPlayer , STRIKE_UP_PARAM );
					Info.Strike += STRIKE_UP_PARAM;
					Info.IsUpdateParam = true;
				}
				else
				{
					// ここでプレイヤーフィールドパワーをアップします。
					m_IsUpParam = true;
					EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_UPPDER_FIELD , current_player.HeroCard.Card.gameObject , current_player.HeroCard.Card.GetCardEffectRot() );
					DSM.Play("SE", "20_skill_powerup");

					// ここで初めてスキルが実行されたという情報が登録されます。
					SkillBase.ExecutedInfo executed_info = new SkillBase.ExecutedInfo();
					executed_info.CardInfo = current_player.HeroCard;
					// The index is taken before Add, so it is the slot where the new skill lands.
					m_AddSkillIndex = current_player.HeroCard.SkillList.Count;

					// ここでスキルを取得します。
					Attack skill = new Attack();
					skill.ID = ID;
					skill.Card = current_player.HeroCard.Card;
					skill.Index = current_player.HeroCard.SkillList.Count + 1;
					skill.TextLabel = "Battle_Skill_0062_AddSkillText";
					skill.Info = current_player.HeroCard;
					current_player.HeroCard.SkillList.Add(skill);
					
					ExecutedList.Add(executed_info);
				}

				m_State = STATE.END;
				break;

			case STATE.CONNECT_WAITING:
				// CPUの場合は思考ルーチンを動かすのじゃ。
				if(Setting.Instance.m_IsPvp == false)
				{
					// 戦えるかどうかをCPUに聞く。
					PlayLogInfo cpu_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
					
					// 戦えるならそうしちゃえばいいのよん。
					if(cpu_log != null)
					{
						// CPUのプレイログを自分の中に記録。
						PlayLog.Instance.AddLog(cpu_log);
					}
				}

				// 相手の時間を進める。
				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( target_player.HeroCard.PlayerType );
				}

				// プレイヤーの選択を聞く。
				PlayLogInfo log = PlayLog.Instance.GetLog();

				if(log != null)
				{
					// 相手の時間を止める。
					ChessClock.Instance.StopTime();

					if( log.LogType == PlayLogInfo.TYPE.SKILL )
					{
						PlayLogInfo = log;

						// A value of -1 ends the flow without discarding, so the drop-pile check
						// never runs.
						if( PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] != -1 )
						{
							m_MultiHandToDrop.Clear();
							m_MultiHandToDrop.m_SelectHandIndex.Add(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1]);
							m_MultiHandToDrop.StartFlow(false, HAND_DROP);

							m_State = STATE.HAND_TO_DROP;
						}
						else
						{
							m_State = STATE.END;
						}
					}
					else
					{
						phase.CommonPlayLogSetting(log);
					}
				}
				break;

			case STATE.FADE_OUT:
				if(!Field.Instance.m_FieldUI.IsFadeActive())
				{
					m_State = STATE.END;
				}
				break;

			case STATE.END:
				is_end = true;
				break;
			}

			return is_end;
		}

		public override void Stop()
		{
			// Boosts are reversed only when Stop runs in END. A Stop from any other state just
			// resets to NONE and leaves both flags untouched.
			if(m_State == STATE.END)
			{
				if(m_IsUpParam == true)
				{
					CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, Card);

					// スキルがなくなったという情報を設定
					if (ExecutedList.Count > 0)
					{
						for (int i = ExecutedList.Count - 1; i >= 0; i--)
						{
							var data = ExecutedList[i].CardInfo;

							// The added skill goes together with the power, whether Stop runs at turn
							// end or earlier, since the flag cleared below ends the effect.
							// スキルを消す
							m_CurrentPlayer.HeroCard.SkillList.RemoveAt(m_AddSkillIndex);
							ExecutedList.RemoveAt(i);
						}
					}
					m_IsUpParam = false;
				}

				else if(m_IsUpParamAttack == true)
				{
					// Power and strike both come down by the amounts UP_PARAM added.
					CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, Card);

					// 変身している場合、ストライクアップでは算出しない。
					CheckUpdateStrikeParam( m_CurrentPlayer , STRIKE_UP_PARAM );
					Info.Strike -= STRIKE_UP_PARAM;
					Info.IsUpdateParam = true;

					m_IsUpParamAttack = false;
				}
			}

			// フローを止める。
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		// スキルAIを使った時のログを記録
		public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
		{
			base.AIPlayLog(ai_log , current_player , target_player );
			
			// 手札を捨てる記録をおこなう
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = -1;

			// 手札を選ぶ
			List<CardInfo> hand_list = new List<CardInfo>(current_player.HandCard);
		
			// ソート。
			hand_list.Sort( asl );
			// Indexing [0] needs at least one hand card, which IsExecute's hand-count test
			// requires. Sorting with asl, which negates Power's CompareTo, puts the strongest card
			// first, so a hand of 3000, 10000 and 5000 picks the PosIndex of the 10000 card.
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = hand_list[0].PosIndex;
		}
	}
	////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 攻撃の時ストライク＋１
	/// </summary>
	public class Attack : DefaultAttack
	{
		private const int STRIKE_UP_PARAM = 1;

		public static new SkillBase Create()
		{
			Attack skill_base = new Attack();
			skill_base.SetParam( 0 , 0 , TARGET_TYPE.LEADER , 0 , DRAW_TYPE.HAND );
			return	skill_base;
		}

		/// <summary>
		/// Each call raises Strike by one and each Stop lowers it by one, so the two calls must
		/// pair for Strike to end unchanged.
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC , Card.gameObject , Card.GetCardEffectRot() );

			CheckUpdateStrikeParam( aip , STRIKE_UP_PARAM );
			Info.Strike += STRIKE_UP_PARAM;
			Info.IsUpdateParam = true;
		}

		public override void Stop()
		{
			CheckUpdateStrikeParam( aip , STRIKE_UP_PARAM );
			Info.Strike -= STRIKE_UP_PARAM;
			Info.IsUpdateParam = true;

			base.Stop();
		}

		/// <summary>
		/// Reports the same one-strike rise that PlaySkillEffect applies.
		/// </summary>
		public override int ExpectationStrike()	// 予測ストライク増加量を返す
		{
			return STRIKE_UP_PARAM;
		}
	}
}
