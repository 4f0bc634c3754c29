/*
 * Moves its own card into energy once an attack-charge skill on that same card has fired while the
 * card sits in the character area. IsExecute accepts activation only from the idle NONE state.
 * Start then clears and launches the reused AddCardToEnergy flow and switches to OWN_ENERGY.
 * Update polls that flow each frame and moves to END when it reports done; on the next call it
 * returns true and drops back to NONE so the skill can trigger again. The skill effect is
 * requested only while the energy flow is running.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0682
{
	public class Automatic : SkillBase
	{
		protected enum STATE
		{
			NONE = 0,
			OWN_ENERGY,
			END,
		}

		private const int BORDER_LEVEL = 3;

		/// <summary>
		/// Idle in NONE; OWN_ENERGY while the energy flow runs; END lasts one Update before the
		/// return to NONE.
		/// </summary>
		private STATE m_State  = STATE.NONE;

		/// <summary>
		/// One flow object serves every activation, so Start clears it before each StartFlow.
		/// </summary>
		AddCardToEnergy m_AddCardToEnergy = new AddCardToEnergy();
		
		public static SkillBase Create()
		{
			Automatic entity = new Automatic();
			return entity;
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		public override bool IsPlayEffect()
		{
			if( m_State == STATE.OWN_ENERGY )
			{
				return true;
			}
			return false;
		}
		
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f) );
		}
		
		//====================================================================================
		//
		//	スキル発動条件判定
		//
		//------------------------------------------------------------------------------------
		//	aState_info		状態情報
		//	aCurrent_player	状態情報
		//	aTarget_player	状態情報
		//====================================================================================
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			switch( m_State )
			{
			case STATE.NONE:
				if( IsEnableSkill( current_player, target_player ) == false ) return false;
				// Only a card placed in the character area can trigger; a card in hand or
				// elsewhere returns false even after the charge has fired.
				if( Card.Info.Position != CardInfo.POSITION.CHARACTER ) return false;
				// Needs some ATTACK_CHARGE skill on this same card to report IsExecuted, as
				// checked by IsExecutedAttackCharge below.
				if( IsExecutedAttackCharge() == false ) return false;
				return true;

			default:
				return false;
			}
		}
		
		//====================================================================================
		//
		//	スキル開始時処理
		//
		//------------------------------------------------------------------------------------
		//	aCurrent_player	自プレイヤー	
		//	aTarget_player	プレイヤー
		//====================================================================================
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{
				m_State = STATE.OWN_ENERGY;

				m_AddCardToEnergy.Clear();
				// Passes a count of 1, an array holding only this card, and CHARACTER as the
				// position argument.
				m_AddCardToEnergy.StartFlow( Card.Info, false, 1, new Card[] { Card }, CardInfo.POSITION.CHARACTER );

				return true;
			}
			// A Start outside NONE cancels the running state and reports failure instead of
			// restarting the flow.
			Stop();
			return false;
		}

		//====================================================================================
		//	毎フレームの処理
		//
		//------------------------------------------------------------------------------------
		//	aPahse			フェーズ
		//	aCurrent_player	自プレイヤー	
		//	aTarget_player	プレイヤー
		//====================================================================================
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool end_flag = false;
			switch( m_State )
			{
				//エネルギー化確認
				case STATE.OWN_ENERGY:
					if( m_AddCardToEnergy.UpdateFlow( phase, StateInfo, Card.Info, current_player, target_player ) == true )
					{
						m_State = STATE.END;
					}
					break;

				case STATE.END:
					// Resetting here rather than in OWN_ENERGY adds one frame between the flow
					// finishing and Update reporting the end.
					m_State = STATE.NONE;
					end_flag = true;
					break;
			}
			return end_flag;
		}

		//====================================================================================
		//
		//	スキル終了時処理
		//
		//====================================================================================
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		//====================================================================================
		//
		//	リセット処理
		//
		//====================================================================================
		public override void Reset()
		{
			Stop();
		}

		//====================================================================================
		//
		//	アタック・チャージが発動済みか
		//
		//====================================================================================
		bool IsExecutedAttackCharge()
		{
			// Scans every skill on this card; the first attack-charge skill whose IsExecuted is
			// true makes this return true, and an empty list gives false.
			for( int i = 0; i < Card.Info.SkillList.Count; i++ )
			{
				SkillBase skill = Card.Info.SkillList[i];
				if( skill.GetSkillType() == SKILL_TYPE.ATTACK_CHARGE )
				{
					DefaultAttackCharge attack_charge = skill as DefaultAttackCharge;
					if( attack_charge.IsExecuted() )
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
