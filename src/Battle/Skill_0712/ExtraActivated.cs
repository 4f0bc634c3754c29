/*
 * Implements an extra skill, used from hand or the extra zone in the owner's main phase, that
 * draws in sequence. Start launches DeckDrawToHand for HAND_DRAW_PARAM cards. When that flow
 * reports done, Update starts DeckDrawToLife for LIFE_DRAW_PARAM cards and then shuffles the life
 * with LifeShuffle. END returns true once and resets the state to NONE.
 */
using UnityEngine;

namespace Battle.Skill_0712
{
	//エキストラ
	//デッキからハンドに1枚、ライフに1枚加えてライフをシャッフルする。
	public class ExtraActivated : SkillBase
	{
		private enum STATE
		{
			NONE,
			DRAW_TO_HAND,
			DRAW_TO_LIFE,
			END,			// 終了
		}

		/// <summary>
		/// Both draw counts are passed to their flow's StartFlow.
		/// </summary>
		private const int HAND_DRAW_PARAM = 1;	//指定枚数
		private const int LIFE_DRAW_PARAM = 1;	//指定枚数

		private STATE						m_State				= STATE.NONE;

		private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();
		private DeckDrawToLife m_DeckDrawToLife = new DeckDrawToLife();

		public static SkillBase Create()
		{
			return (new ExtraActivated());
		}

		//スキルのタイプを返す
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.EXTRA;
		}
		//エフェクトの再生
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject,this.Card.GetCardEffectRot());
		}

		//エフェクトを再生するか
		public override bool IsPlayEffect()
		{
			return true;
		}


		public override bool IsRunning(Player current_player, Player target_player)
		{
			//CutInステップ以降発動中扱い
			if( m_State != STATE.NONE)
			{
				return true;
			}
			return false;
		}
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{

			//待機中
			if( m_State == STATE.NONE)
			{
				//カウント中でない場合はスキルが使えない
				if (false == IsEnableSkill(current_player, target_player))
				{
					return SetReady(false);
				}

				//こちらの手番以外は何もしない
				if (false == IsCurrentTurn(state_info, current_player))
				{
					return SetReady(false);
				}

				//メインフェイズ以外の場合は特性を使えない
				if (StateInfo.PHASE.MAIN != state_info.Phase)
				{
					return SetReady(false);
				}

				//手札に入っていること
				if ( CardInfo.POSITION.HAND != Info.Position && CardInfo.POSITION.EXTRA != Info.Position)
				{
					return SetReady(false);
				}

				return SetReady(true);
			}

			return SetReady(false);
		}
		
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if( m_State == STATE.NONE )
			{
				SetReady(false);
				m_DeckDrawToHand.StartFlow(HAND_DRAW_PARAM);

				m_State = STATE.DRAW_TO_HAND;

				return true;
			}
			// Calling Start in any state other than NONE stops the skill and returns false.
			Stop();
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool ret = false;
			switch (m_State)
			{
			case STATE.DRAW_TO_HAND:
				if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
				{
					// The life draw starts only after the hand draw flow reports completion, so
					// the two flows never run in the same frame.
					m_DeckDrawToLife.StartFlow( LIFE_DRAW_PARAM );

					m_State = STATE.DRAW_TO_LIFE;
				}
				break;
			case STATE.DRAW_TO_LIFE:
				if(m_DeckDrawToLife.UpdateFlow(phase, current_player, target_player))
				{
					//ライフシャッフル処理
					this.LifeShuffle(current_player);

					// The shuffle runs after the life draw finishes, so the newly added card is
					// included.
					m_State = STATE.END;
				}
				break;
			case STATE.END:

				ret = true;
				// Returning to NONE makes IsRunning false, so the skill can be offered again.
				m_State = STATE.NONE;

				break;
			}
			
			return ret;
		}

		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		public override void Reset()
		{
			this.Stop();
		}
	}
}
