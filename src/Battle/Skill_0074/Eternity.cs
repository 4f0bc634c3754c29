/*
 * Keeps a running power boost on the owner's character and bullet cards whose character matches
 * one of the IDs in TARGET_CARD_CHARAID, and no skill, for as long as this skill's own card stays
 * in the character area. IsExecute finds new targets, records them in the inherited ExecutedList,
 * and decides whether Start must run. Start withdraws the boost from recorded cards that have left
 * play and queues new ones. Update then applies BattleFieldPowerUp to the queued cards one at a
 * time. Each ExecutedList entry carries an EXE_STATE value. The shared fields m_StateInfo and
 * m_IsClear are set in IsExecute and read later in Start and Update, so IsExecute must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle
{
	namespace Skill_0074
	{
		// 効果
		public class Eternity : SkillBase
		{
			/// <summary>
			/// Update's loop: CHECK picks the next queued card, UP_PARAM boosts it and goes back to
			/// CHECK, and NONE reports the work done.
			/// </summary>
			private enum STATE
			{
				NONE,
				CHECK,
				UP_PARAM,
			}
		
			/// <summary>
			/// Life of one ExecutedList entry: UP_PARAM when first found, EXEC once Start queues
			/// it, RUN after Update boosts it, then END or DELETE when Start withdraws the boost.
			/// </summary>
			private enum EXE_STATE
			{
				NONE,
				UP_PARAM,
				EXEC,
				RUN,
				END,
				DELETE,
			}

			/*	効果値		*/
			private	const	int	UP_PARAM	= 5000;

			private STATE m_State;
			private Player m_CurrentPlayer;
			private CardInfo m_TargetCard;
			private bool m_IsClear;
			private StateInfo m_StateInfo;

			private bool m_IsPlayEffect;

			/// <summary>
			/// A card qualifies if its character data contains any of these IDs, as checked by
			/// CardTable.IsContainChar.
			/// </summary>
			private string[] TARGET_CARD_CHARAID = new string[]{ "シュウ", "マイ" };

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
				return m_IsPlayEffect;
			}
			
			//	スキルエフェクトの再生
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0f,0f,0f), 0.0f);
			}
			
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// Kept because Update has no StateInfo parameter and Start's power-down also needs
				// it.
				m_StateInfo = state_info;

				m_IsPlayEffect = false;
				m_IsClear = false;
				// When the skill card has left the character area, a non-empty list sets
				// m_IsClear, and Start then withdraws every RUN boost and empties the list.
				if ( this.Info.Position != CardInfo.POSITION.CHARACTER )
				{
					m_IsClear = ExecutedList.Count > 0;
					return m_IsClear;
				}
				
				bool is_exec_update = false;
				// Neither loop stops at the first hit, so every new qualifying card gets
				// registered in the same pass.
				for ( int i=0; i<current_player.CharacterCard.Count; i++ )
				{
					if ( CheckExecutedList(current_player.CharacterCard[i], (int)EXE_STATE.UP_PARAM) )
					{
						is_exec_update = true;
					}
				}
				for ( int i=0; i<current_player.BulletCard.Count; i++ )
				{
					if ( CheckExecutedList(current_player.BulletCard[i], (int)EXE_STATE.UP_PARAM) )
					{
						is_exec_update = true;
					}
				}
				if ( is_exec_update )
				{
					return true;
				}

				// Example: a boosted RUN card is returned to HAND. Nothing new is added, but the
				// RUN case returns true, so Start can take its 5000 back off.
				for ( int i=0; i<ExecutedList.Count; i++ )
				{
					switch ( ExecutedList[i].State )
					{
					case (int)EXE_STATE.UP_PARAM:
					case (int)EXE_STATE.EXEC:
						return true;
					case (int)EXE_STATE.RUN:
						switch ( ExecutedList[i].CardInfo.Position )
						{
						case CardInfo.POSITION.DECK:
						case CardInfo.POSITION.HAND:
						case CardInfo.POSITION.ENERGY:
						case CardInfo.POSITION.LIFE:
						case CardInfo.POSITION.DROP:
							return true;
						}
						break;
					}
				}
				return false;
			}

			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				m_CurrentPlayer = current_player;
				// A RUN entry whose card sits in deck, hand, energy, life or drop loses its boost
				// and is marked DELETE. When clearing, every other RUN entry is also powered down
				// and marked END.
				for ( int i=0; i<ExecutedList.Count; i++ )
				{
					if ( ExecutedList[i].State == (int)EXE_STATE.RUN )
					{
						bool bDel = false;
						switch ( ExecutedList[i].CardInfo.Position )
						{
						case CardInfo.POSITION.DECK:
						case CardInfo.POSITION.HAND:
						case CardInfo.POSITION.ENERGY:
						case CardInfo.POSITION.LIFE:
						case CardInfo.POSITION.DROP:
							bDel = true;
							break;
						}
						
						if ( bDel || m_IsClear )
						{
							BattleFieldPowerDown(m_StateInfo, current_player, target_player, UP_PARAM, ExecutedList[i].CardInfo.Card, false);
							ExecutedList[i].State = bDel ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
						}
					}
				}

				// Every boost has already been withdrawn above, so dropping all entries leaves no
				// card still powered up.
				if ( m_IsClear )
				{
					ExecutedList.Clear();
					return false;
				}
				
				bool bUpdate = false;
				// Queues newly found cards for Update. Only entries still in UP_PARAM are
				// promoted, so cards already boosted are not boosted again.
				for ( int i=0; i<ExecutedList.Count; i++ )
				{
					if ( ExecutedList[i].State == (int)EXE_STATE.UP_PARAM )
					{
						ExecutedList[i].State = (int)EXE_STATE.EXEC;
						bUpdate = true;
					}
				}
				
				if ( bUpdate )
				{
					m_IsPlayEffect = true;
					m_State = STATE.CHECK;
				}
				
				// Walking backwards keeps Remove from shifting entries that have not been checked
				// yet. Once a removed card comes back to play, its UID is gone from the list, so
				// it can be registered and boosted again.
				for ( int i=ExecutedList.Count - 1; i>=0; i-- )
				{
					if ( ExecutedList[i].State == (int)EXE_STATE.DELETE )
					{
						ExecutedList.Remove(ExecutedList[i]);
					}
				}

				// True only when this call queued cards, unless m_State was left at CHECK earlier.
				return m_State == STATE.CHECK;
			}

			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;
				switch ( m_State )
				{
					case STATE.CHECK:
						// Takes the first EXEC entry and moves it to RUN before boosting it, so
						// each entry is picked once. When none are left, the state falls to NONE.
						m_TargetCard = null;
						for ( int i=0; i<ExecutedList.Count; i++ )
						{
							if ( ExecutedList[i].State == (int)EXE_STATE.EXEC )
							{
								ExecutedList[i].State = (int)EXE_STATE.RUN;
								m_TargetCard = ExecutedList[i].CardInfo;
								break;
							}
						}
					
						m_State = m_TargetCard != null ? STATE.UP_PARAM : STATE.NONE;
						break;
					
					case STATE.UP_PARAM:
						// Each boost takes two Update calls, CHECK and then UP_PARAM. For example,
						// three queued cards need six calls before NONE returns true.
						BattleFieldPowerUp(m_StateInfo, current_player, target_player, UP_PARAM, m_TargetCard.Card);
						m_State = STATE.CHECK;
						break;

					case STATE.NONE:
						ret = true;
						break;
				}
				
				return ret;
			}
			
			/// <summary>
			/// Adds a card once, keyed by UID, when it is in the character or bullet area, matches
			/// a target ID and passes IsNonSkill. Returns true only for a new entry.
			/// </summary>
			private bool CheckExecutedList(CardInfo info, int exe_state)
			{
				for ( int j=0; j<TARGET_CARD_CHARAID.Length; j++ )
				{
					if ( CardTable.IsContainChar(info.CharaID, TARGET_CARD_CHARAID[j]) && IsNonSkill(info) )
					{
						if ( info.Position == CardInfo.POSITION.CHARACTER
						 || info.Position == CardInfo.POSITION.BULLET )
						{
							bool bSet = false;
							for ( int k=0; k<ExecutedList.Count; k++ )
							{
								if ( info.UID == ExecutedList[k].CardInfo.UID )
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
					}
				}
				
				return false;
			}
			
			/// <summary>
			/// A card counts as boosted only while its entry is in RUN.
			/// </summary>
			public override bool IsPowerUpTarget(CardInfo info)
			{
				return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
			}
		}
	}
}
