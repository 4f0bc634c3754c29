/*
 * Automatic skill that fires on its owner's turn when this card stands as an upgraded character.
 * If the opponent has no characters, it first takes DROP_NUM (2) cards from their life to the drop
 * pile. It then marks other same-SysID cards of the owner's deck list that are not in the
 * character area with PRESSURE. The marks last until IsExecute sees the end of turn and calls
 * Stop, which clears them and parks the skill in END. Reset returns the skill to NONE so it can
 * fire again.
 */
using System.Collections.Generic;

namespace Battle.Skill_NA_0162
{
	public class Automatic : SkillBase
	{
		private enum STATE
		{
			NONE,
			LIFE_DROP,
			PRESSURE,
			EXEC,
			END
		}

		private const int DROP_NUM = 2;

		private Automatic.STATE m_State;

		private Player m_CurrentPlayer;

		private LifeToDrop m_LifeToDrop = new LifeToDrop();

		public static SkillBase Create()
		{
			return new Automatic();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, base.Card.gameObject, base.Card.GetCardEffectRot(), 0f);
		}

		public override bool IsPlayEffect()
		{
			return this.m_State != Automatic.STATE.NONE;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (this.m_State == Automatic.STATE.NONE)
			{
				return this.Info.Position == CardInfo.POSITION.CHARACTER && base.IsCurrentTurn(state_info, current_player) && this.Info.IsState(CardInfo.STATE.UPGRADE);
			}
			// Only the EXEC state reacts to the end of turn; while the skill is active it never
			// asks to run again.
			if (this.m_State == Automatic.STATE.EXEC && base.IsEndTurn(state_info))
			{
				this.Stop();
			}
			return false;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			this.m_CurrentPlayer = current_player;
			if (this.m_State == Automatic.STATE.NONE)
			{
				if (target_player.GetCharacterCardCount() <= 0)
				{
					this.m_LifeToDrop.StartFlow(DROP_NUM);
					this.m_State = Automatic.STATE.LIFE_DROP;
				}
				else
				{
					this.m_State = Automatic.STATE.PRESSURE;
				}
				return true;
			}
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;
			switch (this.m_State)
			{
			case Automatic.STATE.LIFE_DROP:
				if (this.m_LifeToDrop.UpdateFlow(phase, target_player, current_player))
				{
					this.m_State = Automatic.STATE.PRESSURE;
				}
				break;
			case Automatic.STATE.PRESSURE:
			{
				// This card itself and any card already in the character area are left unmarked.
				List<CardInfo> card_list = current_player.Deck.GetCard(CardInfo.POSITION.NONE);
				for (int i = 0; i < card_list.Count; i++)
				{
					if (card_list[i].UID != this.Info.UID)
					{
						if (card_list[i].Position != CardInfo.POSITION.CHARACTER)
						{
							if (card_list[i].SysID == this.Info.SysID)
							{
								card_list[i].SetState(CardInfo.STATE.PRESSURE, true, true);
							}
						}
					}
				}
				this.m_State = Automatic.STATE.EXEC;
				break;
			}
			case Automatic.STATE.EXEC:
				result = true;
				break;
			}
			return result;
		}

		/// <summary>
		/// Relies on m_CurrentPlayer having been set by Start. Unlike the marking step, it does not
		/// check position, so it clears PRESSURE from every same-SysID card other than this one.
		/// </summary>
		public override void Stop()
		{
			this.m_State = Automatic.STATE.END;
			List<CardInfo> card_list = this.m_CurrentPlayer.Deck.GetCard(CardInfo.POSITION.NONE);
			for (int i = 0; i < card_list.Count; i++)
			{
				if (card_list[i].UID != this.Info.UID)
				{
					if (card_list[i].SysID == this.Info.SysID)
					{
						card_list[i].SetState(CardInfo.STATE.PRESSURE, false, true);
					}
				}
			}
		}

		public override void Reset()
		{
			this.m_State = Automatic.STATE.NONE;
		}

		/// <summary>
		/// In END, IsExecute returns false and Update does nothing, so the skill stays idle until
		/// Reset.
		/// </summary>
		public override void AlreadyDone()
		{
			this.m_State = Automatic.STATE.END;
		}
	}
}
