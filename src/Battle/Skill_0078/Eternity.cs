/*
 * Lowers by one the cost of each hand card whose character matches TARGET_CARD_CHARAID and passes
 * IsNonSkill, while this skill's card is in the character area. Each discounted card is recorded
 * by UID in ExecutedList. The entry is RUN while the card is in hand and END once it leaves, so
 * the discount can be undone and redone as the card moves. The first IsExecute arms the skill, and
 * Start applies the first discounts. Later IsExecute calls keep the discounts up to date and never
 * ask for Start again. When the skill card leaves the character area, every active discount is
 * restored and the list is cleared.
 */
using UnityEngine;
using Battle;

namespace Battle
{
	namespace Skill_0078
	{
		// 効果
		public class Eternity : SkillBase
		{
			/// <summary>
			/// RUN means the card is in hand with the discount applied. END means it left the hand
			/// and its cost was restored.
			/// </summary>
			private enum EXE_STATE
			{
				NONE,
				RUN,
				END
			}
			
			/*	対象カード		*/
			private	const	string	TARGET_CARD_CHARAID		= "ベジータ";
			
			/*	効果値		*/
			private	const	int		DOWN_PARAM		= 1;
			
			/// <summary>
			/// Set by the first IsExecute call in the character area and cleared only when the
			/// skill card leaves it.
			/// </summary>
			private bool m_IsExecute;
			
			public Eternity()
			{
			}

			static public SkillBase Create()
			{
				return new Eternity();
			}
		
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ETERNITY;
			}

			public override bool IsPlayEffect()
			{
				return m_IsExecute;
			}
			
			//	スキルエフェクトの再生
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0f,0f,0f), 0.0f);
			}
			
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				if ( this.Info.Position != CardInfo.POSITION.CHARACTER )
				{
					// Only RUN entries still carry the discount, so only they get their cost
					// raised back. END entries were already restored.
					for ( int i=0; i<ExecutedList.Count; i++ )
					{
						if ( ExecutedList[i].State == (int)EXE_STATE.RUN )
						{
							ExecutedList[i].CardInfo.Cost++;
							ExecutedList[i].CardInfo.IsUpdateParam = true;
						}
					}
					
					ExecutedList.Clear();
					m_IsExecute = false;
					
					return false;
				}
				else if ( m_IsExecute )
				{
					// Example: a hand card with cost 3 is discounted to 2. If it is played, its
					// entry goes to END and it costs 3 again. If it later returns to hand, the
					// entry goes back to RUN and it costs 2.
					for ( int i=0; i<ExecutedList.Count; i++ )
					{
						switch ( ExecutedList[i].State )
						{
						case (int)EXE_STATE.RUN:
							if ( ExecutedList[i].CardInfo.Position != CardInfo.POSITION.HAND )
							{
								ExecutedList[i].State = (int)EXE_STATE.END;
								ExecutedList[i].CardInfo.Cost++;
								ExecutedList[i].CardInfo.IsUpdateParam = true;
							}
							break;
						
						case (int)EXE_STATE.END:
							if ( ExecutedList[i].CardInfo.Position == CardInfo.POSITION.HAND )
							{
								ExecutedList[i].State = (int)EXE_STATE.RUN;
								ExecutedList[i].CardInfo.Cost--;
								ExecutedList[i].CardInfo.IsUpdateParam = true;
							}
							break;
						}
					}

					// Hand cards that arrived since the last call get discounted. Cards already in
					// the list are skipped by UID, including END entries, which the switch above
					// handles.
					for ( int i=0; i<current_player.HandCard.Count; i++ )
					{
						if ( CheckExecutedList(current_player.HandCard[i], (int)EXE_STATE.RUN) )
						{
							current_player.HandCard[i].Cost--;
							current_player.HandCard[i].IsUpdateParam = true;
						}
					}

					return false;
				}
				
				// Returns true only this once, so Start runs a single time per stay in the
				// character area.
				m_IsExecute = true;

				return true;
			}

			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				// Applies the first round of discounts and returns false, so no Update phase
				// follows.
				for ( int i=0; i<current_player.HandCard.Count; i++ )
				{
					if ( CheckExecutedList(current_player.HandCard[i], (int)EXE_STATE.RUN) )
					{
						current_player.HandCard[i].Cost--;
						current_player.HandCard[i].IsUpdateParam = true;
					}
				}

				return false;
			}
			
			private bool CheckExecutedList(CardInfo info, int exe_state)
			{
				// Returns true only when it adds a new entry. Duplicates by UID are never added
				// twice, so a card cannot be discounted twice.
				if ( CardTable.IsContainChar(info.CharaID, TARGET_CARD_CHARAID) && IsNonSkill(info) )
				{
					bool bSet = false;
					for ( int j=0; j<ExecutedList.Count; j++ )
					{
						if ( info.UID == ExecutedList[j].CardInfo.UID )
						{
							bSet = true;
							break;
						}
					}
				
					if ( !bSet )
					{
						SkillBase.ExecutedInfo exe_info = new SkillBase.ExecutedInfo();
						exe_info.State = exe_state;
						exe_info.CardInfo = info;
						ExecutedList.Add(exe_info);
						return true;
					}
				}
				
				return false;
			}
		}
	}
}
