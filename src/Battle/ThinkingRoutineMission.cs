/*
 * Chooses an AI player's move in each phase of a mission battle: mulligan, charge, main, battle,
 * bullet, defense, counter and blocker. Each phase is a coroutine that fills a PlayLogInfo,
 * yields, then sets m_State to END. MainLog builds m_AttackPlanList once per turn, pairing own
 * cards with enemy characters or the hero and reserving hand bullets through IsUseBulletBreak.
 * BattleLog and BulletLog later read those plans to pick attacks and the bullets to play.
 * Candidates are scored as GetEvaluation of a hypothetical EvaluationData minus a baseline from
 * the unchanged state. DefenseLog computes a guard level and a cheapest covering card combination
 * once, then emits one card per call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 思考ルーチン　ミッション
	/// </summary>
	public class ThinkingRoutineMission : ThinkingRoutineBase {
		/// <summary>
		/// Threshold of 5000 used three ways below. A hand card needs at least this AssumedPower to
		/// be played with bullet help in MainLog. A free hand card must have exactly this Power to
		/// be fired as a finishing bullet in BulletLog. GetDefensePoint subtracts it from the power
		/// surplus before applying a penalty.
		/// </summary>
		const int USE_BULLET_DEF_ATTACK = 5000;

		/// <summary>
		/// One bullet reserved for an attack: the card and the zone it was in when reserved, so
		/// BulletLog can check that it is still there before playing it.
		/// </summary>
		class BulletPlan
		{
			public CardInfo.POSITION position;		// 防御の時はいらない
			public CardInfo info;
		}

		/// <summary>
		/// Planned attack by one of the AI's cards against a target, made in MainLog and read by
		/// BattleLog and BulletLog within the same turn. position and target_position record where
		/// attacker and target were when planned. Later phases compare them with the cards' current
		/// Position to see whether the plan still applies.
		/// </summary>
		class AttackPlan
		{
			/// <summary>
			/// Bullets beyond ten are refused by AddBullet with an error log rather than written
			/// past the end of bullet_plan.
			/// </summary>
			const int BULLET_PLAN_MAX = 10;
			public CardInfo.POSITION position;
			public CardInfo info;

			public CardInfo.POSITION target_position;           // 防御の時はいらない
			public CardInfo target_info;                        // 防御の時はいらない

			/// <summary>
			/// Number of filled entries in bullet_plan; setting it to 0 discards the reserved
			/// bullets from the plan without touching the array or the cards' states.
			/// </summary>
			public int bullet_index;									// バレット数
			public BulletPlan[] bullet_plan = new BulletPlan[ BULLET_PLAN_MAX ];	// バレットプラン
			public int attack_power;                            // 攻撃力

			/// <summary>
			/// All ten BulletPlan slots are created up front so AddBullet only has to assign
			/// fields.
			/// </summary>
			public AttackPlan() {
				for( int i = 0; i < bullet_plan.Length; ++i ) {
					bullet_plan[ i ] = new BulletPlan();
				}
				attack_power = 0;
			}
			public void AddBullet( CardInfo.POSITION position, CardInfo info ) {
				if( bullet_index < BULLET_PLAN_MAX ) {
					bullet_plan[ bullet_index ].position = position;
					bullet_plan[ bullet_index ].info = info;
					++bullet_index;
				} else {
					Debug.LogError( "Invalid Bullet Plan" );
				}
			}
			/// <summary>
			/// Adds the attacker's AssumedPower plus the Power of each reserved bullet to
			/// attack_power. It accumulates rather than resets, so it must run once per plan and
			/// after all AddBullet calls. For example, AssumedPower 4000 with bullets of 1000 and
			/// 2000 gives 7000.
			/// </summary>
			public void CalcAttackPower() {
				attack_power += info.AssumedPower;
				for( int i = 0; i < bullet_index; ++i ) {
					attack_power += bullet_plan[ i ].info.Power;
				}
			}
		}

		/// <summary>
		/// A candidate defense combination: the first index entries of info_array are the chosen
		/// cards, in the order DefenseLog will play them.
		/// </summary>
		public class DefenseSelectData
		{
			public CardInfo[] info_array;
			public int index;

			/// <summary>
			/// num is the capacity and Add does no bounds check. GetDefensSelectList sizes it to
			/// the candidate count, and DefenseCheck never adds the same card twice, so it cannot
			/// overflow.
			/// </summary>
			public DefenseSelectData( int num ) {
				info_array = new CardInfo[ num ];
				index = 0;
			}
            /// <summary>
            /// Copy constructor that gives each search branch in DefenseCheck its own array, so
            /// extending one branch does not change its siblings.
            /// </summary>
            public DefenseSelectData( DefenseSelectData data )
            {
                info_array = new CardInfo[ data.info_array.Length ];
                for( int i = 0; i < data.info_array.Length; ++i ) {
                    info_array[ i ] = data.info_array[ i ];
                }
                index = data.index;
            }
            public void Add( CardInfo info ) {
				info_array[ index ] = info;
				++index;
			}
			/// <summary>
			/// Matches by UID, looking only at the filled entries.
			/// </summary>
			public bool IsExist( CardInfo info ) {
				for( int i = 0; i < index; ++i ) {
					if( info_array[ i ].UID == info.UID ) {
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Only hand cards count toward cost; characters used for defense add nothing, so a
			/// combination of two field characters costs 0.
			/// </summary>
			public int GetTotalCost() {
				int cost = 0;

				for( int i = 0; i < index; ++i ) {
					if( info_array[ i ].Position == CardInfo.POSITION.HAND ) {
						cost += info_array[ i ].Cost;
					}
				}
				return cost;
			}
		}

		/// <summary>
		/// Guard levels. The integer value of the first four is passed to GetGuardTypeData to fetch
		/// their thresholds, and NONE means no level has been chosen for the current defense yet.
		/// </summary>
		enum GUARD {
			EASY = 0,
			NORMAL,
			HARD,
			PERFECT,

			NONE
		}

		/// <summary>
		/// Turn number for which m_AttackPlanList was built. MainLog clears the plans and the
		/// USE_ATTACK flags when the turn changes.
		/// </summary>
		int m_AttackTurn;
		List<AttackPlan> m_AttackPlanList = new List<AttackPlan>();
		/// <summary>
		/// Field cap for AI characters used in place of 4 when the opponent's hero has SysID "26"
		/// and has not evolved.
		/// </summary>
		const int CHARA_PLACE_BREAK_NUM = 2;

		/// <summary>
		/// m_GuardType, m_DefenseSelectData and m_DefenseSelectIndex persist across DefenseLog
		/// calls within one defense. They are reset when the AI has no bullet cards out.
		/// </summary>
		GUARD m_GuardType;
		DefenseSelectData m_DefenseSelectData;
		int m_DefenseSelectIndex;


		public ThinkingRoutineMission() {
		}

		/// <summary>
		/// Only presizes the plan list; no state is cleared here.
		/// </summary>
		protected override void Init() {
            m_AttackPlanList.Capacity = 5;
		}

		/// <summary>
		/// マリガン確認ログ準備
		/// </summary>
		protected override IEnumerator PrepareLog( PlayLogInfo log ) {
			log.LogType = PlayLogInfo.TYPE.MULLIGAN;
            // One flag per REDRAW_TYPE value, recording which types already have a kept card.
            bool[] type_flag = new bool[ (int)REDRAW_TYPE.NUM ];
            // A card is kept only if it is the first one seen with its redraw_type; cards whose
            // type is NONE or repeats an earlier one are flagged for redraw. For types A, A, B,
            // NONE, the cards at 1 and 3 are flagged.
            for ( int i = 0; i < m_AIPlayer.HandCard.Count; ++i )
            {
                AICardScoreData score_data = Field.Instance.m_MissionData.GetAICardScore( m_AIPlayer.HandCard[ i ].SysID );
                if( type_flag[ (int)score_data.redraw_type ] || score_data.redraw_type == REDRAW_TYPE.NONE ) {
                    log.SetFlag( i, true );
                } else {
                    type_flag[ (int)score_data.redraw_type ] = true;
                }
            }
			yield return null;
			m_State = STATE.END;
		}
		/// <summary>
		/// チャージ確認ログ準備
		/// </summary>
		protected override IEnumerator ChargeLog( PlayLogInfo log ) {
			log.LogType = PlayLogInfo.TYPE.CHARGE;

            // ミッションでは優先度が決まっているので、その順番に従って選択（優先が間違わないようにする）
            bool isEnergyCharge = false;
            // Charges only while the AI has fewer than 4 energy cards and more than 2 hand cards;
            // otherwise the log becomes NON_CHARGE.
            if( m_AIPlayer.EnergyCard.Count < 4 && m_AIPlayer.HandCard.Count > 2 ) {
                isEnergyCharge = true;
            }

            if( isEnergyCharge ) {
                float score = 0.0f;
                int index = -1;
                // Picks the hand card with the lowest energy_score, and on ties keeps the
                // earliest, since only a strictly lower score replaces it. index is -1 only before
                // the first card, so the hand of 3 or more cards always yields a choice.
                for ( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                    AICardScoreData score_data = Field.Instance.m_MissionData.GetAICardScore( m_AIPlayer.HandCard[ i ].SysID );
                    if( index == -1 || score > score_data.energy_score ) {
                        score = score_data.energy_score;
                        index = i;
                    }
                }
                if( index >= 0 ) {
                    log.SetFlag( index, true );
                }
            } else {
                log.LogType = PlayLogInfo.TYPE.NON_CHARGE;
            }
			yield return null;
			m_State = STATE.END;
		}
		protected override IEnumerator MainLog( PlayLogInfo log, SkillFlow skill_flow ) {
			log.LogType = PlayLogInfo.TYPE.MAIN_END;

			// Routine list and evaluation data are shared base-class state, so they are reset
			// before scoring. base_score values the unchanged position, and every candidate below
			// is scored as its gain over it.
			ClearRoutineDataList();

			m_EvaluationData.Clear();
			m_EvaluationData.SetDefault( m_AIPlayer );
			float base_score = GetEvaluation( m_EvaluationData );
            
			// Plans are kept for the whole turn, so repeated MainLog calls in one turn add to
			// them. A new turn drops them and clears USE_ATTACK on the AI's characters.
			if( m_AttackTurn != m_StateInfo.Turn ) {
				m_AttackPlanList.Clear();
				m_AttackTurn = m_StateInfo.Turn;
				for( int i = 0; i < m_AIPlayer.CharacterCard.Count; ++i ) {
					m_AIPlayer.CharacterCard[ i ].SetState( CardInfo.STATE.USE_ATTACK, false );
				}
			}

			// 今切り可能
			for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; ++i ) {
				// BREAK_CHECK marks targets already examined by the placement loop further down;
				// clearing it on each call lets that loop consider every target again.
				m_TargetPlayer.CharacterCard[ i ].SetState( CardInfo.STATE.BREAK_CHECK, false );
			}
			// For each own character that is not rested and has no plan yet, this first tries to
			// plan an attack on an enemy character that needs breaking, and otherwise on the hero.
			for( int i = 0; i < m_AIPlayer.CharacterCard.Count; ++i ) {
                if( m_AIPlayer.CharacterCard[ i ].IsState( CardInfo.STATE.REST ) ) {
                    continue;
                }

				bool already_attack = false;
				for( int j = 0; j < m_AttackPlanList.Count; ++j ) {
					if( m_AttackPlanList[ j ].info.UID == m_AIPlayer.CharacterCard[ i ].UID ) {
						already_attack = true;
						break;
					}
				}
				if( already_attack ) {
					continue;
				}

				bool battle_break = false;
                // With m_IsMissionWeekness set, no character targets are planned and every
                // attacker falls through to the hero check.
                if( !Setting.Instance.m_IsMissionWeekness ) {
                    for( int j = 0; j < m_TargetPlayer.CharacterCard.Count; ++j ) {
                        if( !m_TargetPlayer.CharacterCard[ j ].IsState( CardInfo.STATE.BREAK_DONE ) ) {
                            // 切る必要のないキャラは対象外
                            if( !IsNeedTargetBreak( m_TargetPlayer.CharacterCard[ j ] ) ) {
                                continue;
                            }

                            AttackPlan data = new AttackPlan();
                            data.position = CardInfo.POSITION.CHARACTER;
                            data.info = m_AIPlayer.CharacterCard[ i ];
                            data.target_position = CardInfo.POSITION.CHARACTER;
                            data.target_info = m_TargetPlayer.CharacterCard[ j ];
                            // Enough power alone breaks the target. Otherwise IsUseBulletBreak
                            // must cover the shortfall: target 6000 against AssumedPower 4000
                            // needs 2000, and on success the bullets are already reserved into
                            // data. Marking the target BREAK_DONE keeps later attackers from
                            // planning the same target.
                            if( m_AIPlayer.CharacterCard[ i ].AssumedPower >= m_TargetPlayer.CharacterCard[ j ].Power ) {
                                m_TargetPlayer.CharacterCard[ j ].SetState( CardInfo.STATE.BREAK_DONE, true );
                                data.info.SetState( CardInfo.STATE.USE_ATTACK, true );

                                data.CalcAttackPower();
                                m_AttackPlanList.Add( data );
                            } else if( IsUseBulletBreak( m_TargetPlayer.CharacterCard[ j ].Power - m_AIPlayer.CharacterCard[ i ].AssumedPower, data ) ) {
                                data.CalcAttackPower();
                                m_AttackPlanList.Add( data );
                                data.info.SetState( CardInfo.STATE.USE_ATTACK, true );
                                m_TargetPlayer.CharacterCard[ j ].SetState( CardInfo.STATE.BREAK_DONE, true );
                            }

                            // Stops at the first target this attacker was paired with. Targets
                            // already BREAK_DONE were skipped by the outer check, so this only
                            // fires for a pairing made just now.
                            if( m_TargetPlayer.CharacterCard[ j ].IsState( CardInfo.STATE.BREAK_DONE ) ) {
                                battle_break = true;
                                break;
                            }
                        }
                    }
                }
				if( battle_break ) {
					continue;
				}

				{
					// Hero attack plan, added only when the character's AssumedPower alone reaches
					// the hero's Power; no bullets are reserved for it.
					AttackPlan data = new AttackPlan();
					data.position = CardInfo.POSITION.CHARACTER;
					data.info = m_AIPlayer.CharacterCard[ i ];
					data.target_position = CardInfo.POSITION.HERO;
					data.target_info = m_TargetPlayer.HeroCard;
					if( m_AIPlayer.CharacterCard[ i ].AssumedPower >= m_TargetPlayer.HeroCard.Power ) {
						data.CalcAttackPower();
						m_AttackPlanList.Add( data );
					}
				}
			}

			// バトル対象がまだ生きているか
			bool is_battle_target = false;
            // True when some enemy character still needs breaking and no plan covers it yet; this
            // decides which hand-out strategy runs below.
            if( !Setting.Instance.m_IsMissionWeekness ) {
                for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; ++i ) {
                    if( !m_TargetPlayer.CharacterCard[ i ].IsState( CardInfo.STATE.BREAK_DONE ) && IsNeedTargetBreak( m_TargetPlayer.CharacterCard[ i ] ) ) {
                        is_battle_target = true;
                        break;
                    }
                }
            }

            // 場の上限が来てなければ手札を場に置く
            int place_max = 4;
            // An opponent hero with SysID "26" that has not evolved lowers the AI's field cap to
            // CHARA_PLACE_BREAK_NUM.
            if( m_TargetPlayer.HeroCard.SysID == "26" ) {      // ノーマルモンスター対策
                if( !m_TargetPlayer.HeroCard.Card.IsEvolution() ) {
                    place_max = CHARA_PLACE_BREAK_NUM;
                }
            }

			if( m_AIPlayer.CharacterCard.Count < place_max )
            {
				// バトルターゲットを破壊できるように出す
                if( is_battle_target ) {
                    // 大きいキャラ順に破壊できるかチェック
                    int select_power;
                    int select_index;
                    // Each pass picks the strongest target that is unexamined and still needs
                    // breaking, then marks it BREAK_CHECK. The loop ends after one pass per such
                    // target plus a final pass where select_power stays 0. Targets with Power 0
                    // are never picked. select_index is taken from PosIndex and used to index
                    // CharacterCard.
                    do {
                        select_power = 0;
                        select_index = 0;
                        for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; ++i ) {
                            if( !m_TargetPlayer.CharacterCard[ i ].IsState( CardInfo.STATE.BREAK_DONE ) && !m_TargetPlayer.CharacterCard[ i ].IsState( CardInfo.STATE.BREAK_CHECK ) && IsNeedTargetBreak( m_TargetPlayer.CharacterCard[ i ] ) ) {
                                if( select_power < m_TargetPlayer.CharacterCard[ i ].Power ) {
                                    select_power = m_TargetPlayer.CharacterCard[ i ].Power;
                                    select_index = m_TargetPlayer.CharacterCard[ i ].PosIndex;
                                }
                            }
                        }

                        if( select_power != 0 ) {
                            m_TargetPlayer.CharacterCard[ select_index ].SetState( CardInfo.STATE.BREAK_CHECK, true );
                            // Each unused hand card that can break the selected target is scored
                            // as HAND_OUT_BREAK, either by its own AssumedPower or, with at least
                            // USE_BULLET_DEF_ATTACK, with free bullets from hand. The bullet check
                            // passes null and the card's UID, so it only tests feasibility without
                            // counting the card itself; bullets are reserved later if this action
                            // is chosen.
                            for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                                if( !m_AIPlayer.HandCard[ i ].IsUse()) {
                                    if( m_AIPlayer.HandCard[ i ].AssumedPower >= m_TargetPlayer.CharacterCard[ select_index ].Power )
                                    {
                                        // break_point is set after SetEvaluationDataHandOut
                                        // because that call clears the evaluation data.
                                        if( SetEvaluationDataHandOut( ref m_EvaluationData, m_AIPlayer.HandCard[ i ], false )) {
											m_EvaluationData.break_point = GetBreakPoint( m_AIPlayer.HandCard[ i ], m_TargetPlayer.CharacterCard[ select_index ] );

											SetMainRoutineData( m_AIPlayer.HandCard[ i ], ACT_TYPE.HAND_OUT_BREAK, GetEvaluation( m_EvaluationData ) - base_score, m_TargetPlayer.CharacterCard[ select_index ] );
										}
                                    }
                                    else if( m_AIPlayer.HandCard[ i ].AssumedPower >= USE_BULLET_DEF_ATTACK && IsUseBulletBreak( m_TargetPlayer.CharacterCard[ select_index ].Power - m_AIPlayer.HandCard[ i ].AssumedPower, null, m_AIPlayer.HandCard[ i ].UID ) ) {
                                        if( SetEvaluationDataHandOut( ref m_EvaluationData, m_AIPlayer.HandCard[ i ], false )) {
											m_EvaluationData.break_point = GetBreakPoint( m_AIPlayer.HandCard[ i ], m_TargetPlayer.CharacterCard[ select_index ] );

											SetMainRoutineData( m_AIPlayer.HandCard[ i ], ACT_TYPE.HAND_OUT_BREAK, GetEvaluation( m_EvaluationData ) - base_score, m_TargetPlayer.CharacterCard[ select_index ] );
										}
                                    }
                                }
                            }
                        }
                    } while( select_power != 0 );

                    // 他のキャラ出し
                    for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                        // Also scores a plain HAND_OUT for every unused affordable hand card,
                        // including those already scored as HAND_OUT_BREAK, so a card can appear
                        // under both options.
                        if (!m_AIPlayer.HandCard[i].IsUse()) {
                            if (SetEvaluationDataHandOut(ref m_EvaluationData, m_AIPlayer.HandCard[i], false)) {
                                SetMainRoutineData(m_AIPlayer.HandCard[i], ACT_TYPE.HAND_OUT, GetEvaluation(m_EvaluationData) - base_score, null);
                            }
                        }
                    }
                } else {
                    // With no character target left, a card whose AssumedPower reaches the hero's
                    // Power gets a strike value in life_point and records the hero as target, so
                    // choosing it creates an attack plan.
                    for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                        if( !m_AIPlayer.HandCard[ i ].IsUse() ) {
                            if( SetEvaluationDataHandOut( ref m_EvaluationData, m_AIPlayer.HandCard[ i ], false ) ) {
                                if( m_AIPlayer.HandCard[ i ].AssumedPower >= m_TargetPlayer.HeroCard.Power ) {
                                    m_EvaluationData.life_point = GetStrikePoint( m_AIPlayer.HandCard[ i ], m_AIPlayer.HandCard[ i ].AssumedPower, m_TargetPlayer.HeroCard.Power );
                                    SetMainRoutineData( m_AIPlayer.HandCard[ i ], ACT_TYPE.HAND_OUT, GetEvaluation( m_EvaluationData ) - base_score, m_TargetPlayer.HeroCard );
                                } else {
                                    SetMainRoutineData( m_AIPlayer.HandCard[ i ], ACT_TYPE.HAND_OUT, GetEvaluation( m_EvaluationData ) - base_score, null );
                                }
                            }
                        }
                    }
                }
			}

			// アクティブスキル発動チェック
			SkillBase active_skill = skill_flow.IsExecuteActiveSkill( m_AIPlayer.HeroCard.Card, m_AIPlayer );
			// Each EvaluationData offered by the hero's active skill becomes a separate
			// R_ACTIVE_SKILL_USE candidate carrying the skill's Index.
			if( active_skill != null ) {
				List<EvaluationData> list = active_skill.GetEvaluationDataList( m_AIPlayer, m_TargetPlayer );
				if( list != null ) {
					for( int i = 0; i < list.Count; ++i ) {
						SetMainSkillRoutineData( m_AIPlayer.HeroCard, ACT_TYPE.R_ACTIVE_SKILL_USE, GetEvaluation( list[ i ] ) - base_score, null, active_skill.Index );
					}
				}
			}
			// Same for each field character's active skill, recorded as B_ACTIVE_SKILL_USE against
			// that character.
			for( int i = 0; i < m_AIPlayer.CharacterCard.Count; ++i ) {
				active_skill = skill_flow.IsExecuteActiveSkill( m_AIPlayer.CharacterCard[ i ].Card, m_AIPlayer );
				if( active_skill != null ) {
					List<EvaluationData> list = active_skill.GetEvaluationDataList( m_AIPlayer, m_TargetPlayer );
					if( list != null ) {
						for( int j = 0; j < list.Count; ++j ) {
							SetMainSkillRoutineData( m_AIPlayer.CharacterCard[ i ], ACT_TYPE.B_ACTIVE_SKILL_USE, GetEvaluation( list[ j ] ) - base_score, null, active_skill.Index );
						}
					}
				}
			}

			// 進化発動チェック
			SkillBase evolution_skill = skill_flow.IsExecuteEvolutionSkill( m_AIPlayer.HeroCard.Card, m_AIPlayer );
			if( evolution_skill != null ) {
				List<EvaluationData> list = evolution_skill.GetEvaluationDataList( m_AIPlayer, m_TargetPlayer );
				if( list != null ) {
					for( int j = 0; j < list.Count; ++j ) {
						SetMainRoutineData( m_AIPlayer.HeroCard, ACT_TYPE.R_EVOLUTION, GetEvaluation( list[ j ] ) - base_score, null );
					}
				}
			}

			// ログ選択
			float max_score = GetMaxRoutinePoint();
			// パッシブの進化チェック
			if( max_score <= 0.0f ) {
				// When nothing scored above 0, the hero's evolution skill is queried again with
				// the extra true argument, giving another set of R_EVOLUTION candidates.
				SkillBase pas_evolution_skill = skill_flow.IsExecuteEvolutionSkill( m_AIPlayer.HeroCard.Card, m_AIPlayer );
				if( pas_evolution_skill != null ) {
					List<EvaluationData> list = pas_evolution_skill.GetEvaluationDataList( m_AIPlayer, m_TargetPlayer, true );
					if( list != null ) {
						for( int j = 0; j < list.Count; ++j ) {
							SetMainRoutineData( m_AIPlayer.HeroCard, ACT_TYPE.R_EVOLUTION, GetEvaluation( list[ j ] ) - base_score, null );
						}
					}
				}
			}
			yield return null;

			// Read again because the passive evolution step may have added entries.
			float max_point = GetMaxRoutinePoint();
			
			int act_routine_index = -1;

			Debug.Log( "max_point = " + max_point );
			// Ties at max_point are broken by type priority: hero active skill, then evolution,
			// then character active skill, then playing a card. Within one type the earliest entry
			// wins, and points are compared by exact equality with max_point. When max_point is
			// not above 0, nothing is chosen and the log stays MAIN_END.
			if( max_point > 0.0f ) {
				// アクティブ
				if( act_routine_index < 0 ) {
					for( int i = 0; i < m_RoutineIndex; ++i ) {
						if( m_RoutineDataList[ i ].type != ACT_TYPE.R_ACTIVE_SKILL_USE ) {
							continue;
						}
						if( m_RoutineDataList[ i ].point == max_point ) {
							act_routine_index = i;
							break;
						}
					}
				}
				// 進化
				if( act_routine_index < 0 ) {
					for( int i = 0; i < m_RoutineIndex; ++i ) {
						if( m_RoutineDataList[ i ].type != ACT_TYPE.R_EVOLUTION ) {
							continue;
						}
						if( m_RoutineDataList[ i ].point == max_point ) {
							act_routine_index = i;
							break;
						}
					}
				}
				// バトルアクティブ
				if( act_routine_index < 0 ) {
					for( int i = 0; i < m_RoutineIndex; ++i ) {
						if( m_RoutineDataList[ i ].type != ACT_TYPE.B_ACTIVE_SKILL_USE ) {
							continue;
						}
						if( m_RoutineDataList[ i ].point == max_point ) {
							act_routine_index = i;
							break;
						}
					}
				}
				// 場
				if( act_routine_index < 0 ) {
					for( int i = 0; i < m_RoutineIndex; ++i ) {
						if( m_RoutineDataList[ i ].type != ACT_TYPE.HAND_OUT && m_RoutineDataList[ i ].type != ACT_TYPE.HAND_OUT_BREAK ) {
							continue;
						}
						if( m_RoutineDataList[ i ].point == max_point ) {
							act_routine_index = i;
							break;
						}
					}
				}

            }

			if( act_routine_index >= 0 ) {
				switch( m_RoutineDataList[ act_routine_index ].type ) {
				case ACT_TYPE.HAND_OUT:
				case ACT_TYPE.HAND_OUT_BREAK:
					// Playing a card from hand also creates its attack plan for this turn, so
					// BattleLog can use it once the card is on the field.
					AttackPlan data = new AttackPlan();
					data.position = CardInfo.POSITION.CHARACTER;
					data.info = m_RoutineDataList[ act_routine_index ].card;
                    if( m_RoutineDataList[ act_routine_index ].target_card != null ) {
                        data.target_position = m_RoutineDataList[ act_routine_index ].target_card.Position;
                        data.target_info = m_RoutineDataList[ act_routine_index ].target_card;
                    }
					// For HAND_OUT_BREAK the card and its target are marked now. Bullets are
					// reserved only when the card's own power is short: target 7000 against a card
					// of 5000 reserves bullets for 2000.
					if( m_RoutineDataList[ act_routine_index ].type == ACT_TYPE.HAND_OUT_BREAK ) {
						m_RoutineDataList[ act_routine_index ].card.SetState( CardInfo.STATE.USE_ATTACK, true );
						m_RoutineDataList[ act_routine_index ].target_card.SetState( CardInfo.STATE.BREAK_DONE, true );
						// バレットチェック
						if( m_RoutineDataList[ act_routine_index ].card.AssumedPower < m_RoutineDataList[ act_routine_index ].target_card.Power ) {
							IsUseBulletBreak( m_RoutineDataList[ act_routine_index ].target_card.Power - m_RoutineDataList[ act_routine_index ].card.AssumedPower, data, m_RoutineDataList[ act_routine_index ].card.UID );
						}
					}
                    // A plain HAND_OUT without a target creates no plan.
                    if( data.target_info != null ) {
                        data.CalcAttackPower();
                        m_AttackPlanList.Add( data );
                    }
					log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
					m_RoutineDataList[ act_routine_index ].card.SetState( CardInfo.STATE.SELECT, true );
					// Param[0] and Param[1] identify the hand card; MaxScoreEnergySelect then
					// flags one energy card per point of cost.
					log.Param[ 0 ] = (int)CardInfo.POSITION.HAND;
					log.Param[ 1 ] = m_RoutineDataList[ act_routine_index ].card.PosIndex;
					MaxScoreEnergySelect( ref log, m_RoutineDataList[ act_routine_index ].card.Cost );
					break;

				// For the hero only the zone and the skill index are written; Param[1] is left as
				// it is.
				case ACT_TYPE.R_ACTIVE_SKILL_USE:
					log.Param[ 0 ] = (int)CardInfo.POSITION.HERO;
					log.Param[ 2 ] = m_RoutineDataList[ act_routine_index ].skill_index;
					log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
					break;

				case ACT_TYPE.B_ACTIVE_SKILL_USE:
					log.Param[ 0 ] = (int)CardInfo.POSITION.CHARACTER;
					log.Param[ 1 ] = m_RoutineDataList[ act_routine_index ].card.PosIndex;
					log.Param[ 2 ] = m_RoutineDataList[ act_routine_index ].skill_index;
					log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
					break;

				// Evolution needs no parameters; only the log type is set.
				case ACT_TYPE.R_EVOLUTION:
					log.LogType = PlayLogInfo.TYPE.EVOLUTION;
					break;
				}
			}

			yield return null;
			m_State = STATE.END;
		}
		protected override IEnumerator BattleLog( PlayLogInfo log, SkillFlow skill_flow ) {
			log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;

			// Same baseline as MainLog: each battle option is scored as its gain over the
			// unchanged position.
			ClearRoutineDataList();

			m_EvaluationData.Clear();
			m_EvaluationData.SetDefault( m_AIPlayer );
			float base_score = GetEvaluation( m_EvaluationData );

			// 攻撃リストアップ
			for( int i = 0; i < m_AttackPlanList.Count; ++i ) {
				// 場のキャラのみ
				if( m_AttackPlanList[ i ].position == m_AttackPlanList[ i ].info.Position ) {
					// Only plans whose attacker is still in its planned zone are used; a hand-out
					// plan qualifies once the card is on the field. Rested attackers and hero
					// targets are skipped in this pass.
					if( m_AttackPlanList[ i ].info.IsState( CardInfo.STATE.REST ) ) {
						continue;
					}
					if( m_AttackPlanList[ i ].target_info.Position == CardInfo.POSITION.HERO ) {
						continue;
					}

					// バトル
					if( m_AttackPlanList[ i ].target_position == m_AttackPlanList[ i ].target_info.Position &&
						m_AttackPlanList[ i ].attack_power >= m_AttackPlanList[ i ].target_info.Power )
                    {
                        // A battle is offered only while the target is still where it was planned
                        // and the plan's attack_power, bullets included, reaches the target's
                        // Power. It is scored with GetBreakPoint, and the target's PosIndex is
                        // stored as the routine index.
                        m_EvaluationData.Clear();
                        m_EvaluationData.SetDefault( m_AIPlayer );
                        m_EvaluationData.break_point = GetBreakPoint( m_AttackPlanList[ i ].info, m_AttackPlanList[ i ].target_info );
						SetBattleRoutineData( m_AttackPlanList[ i ].info, ACT_TYPE.B_BATTLE_ATTACK, GetEvaluation( m_EvaluationData ) - base_score, m_AttackPlanList[ i ].target_info.PosIndex );
					}
				}
			}
			// 攻撃するキャラが居ない時だけリーダー攻撃をチェック
			if( m_RoutineIndex == 0 ) {
				// Leader attacks are considered only when no battle attack was recorded above.
				for( int i = 0; i < m_AttackPlanList.Count; ++i ) {
					if( m_AttackPlanList[ i ].position == m_AttackPlanList[ i ].info.Position ) {
						if( m_AttackPlanList[ i ].info.IsState( CardInfo.STATE.REST ) ) {
							continue;
						}
						if( m_AttackPlanList[ i ].target_info.Position == CardInfo.POSITION.HERO ) {	// ヒーローだとcard情報がないので
							// Hero targets are refreshed to the current HeroCard so that Power and
							// Position are current when compared.
							m_AttackPlanList[ i ].target_info = m_TargetPlayer.HeroCard;
						}

						// リーダー
						if( m_AttackPlanList[ i ].target_info.Position == CardInfo.POSITION.HERO &&
							m_AttackPlanList[ i ].target_position == m_AttackPlanList[ i ].target_info.Position &&
							m_AttackPlanList[ i ].attack_power >= m_AttackPlanList[ i ].target_info.Power )
						{
                            // A planned leader attack stays valid when the target is the hero and
                            // attack_power reaches its Power.
                            m_EvaluationData.Clear();
                            m_EvaluationData.SetDefault( m_AIPlayer );
                            m_EvaluationData.life_point = GetStrikePoint( m_AttackPlanList[ i ].info, m_AttackPlanList[ i ].info.AssumedPower, m_AttackPlanList[ i ].target_info.Power );
							SetBattleRoutineData( m_AttackPlanList[ i ].info, ACT_TYPE.B_LEADER_ATTACK, GetEvaluation( m_EvaluationData ) - base_score, m_AttackPlanList[ i ].target_info.PosIndex );
						}
						else if( m_AttackPlanList[ i ].info.AssumedPower >= m_TargetPlayer.HeroCard.Power ) {
							// Otherwise a plan whose attacker alone reaches the hero's Power is
							// turned on the hero. bullet_index is reset to 0 so BulletLog plays
							// none of its reserved bullets.
							m_AttackPlanList[ i ].bullet_index = 0;
                            m_EvaluationData.Clear();
                            m_EvaluationData.SetDefault( m_AIPlayer );
                            m_EvaluationData.life_point = GetStrikePoint( m_AttackPlanList[ i ].info, m_AttackPlanList[ i ].info.AssumedPower, m_TargetPlayer.HeroCard.Power );
							SetBattleRoutineData( m_AttackPlanList[ i ].info, ACT_TYPE.B_LEADER_ATTACK, GetEvaluation( m_EvaluationData ) - base_score, 0 );
						}
					}
				}
			}

			// バトル攻撃をチェック」
			bool is_battle_attack = false;
			// is_battle_attack and pre_act_routine_index decide whether the hero's own attack,
			// R_ATTACK, is also offered.
			for( int i = 0; i < m_RoutineIndex; ++i ) {
				if( m_RoutineDataList[ i ].type == ACT_TYPE.B_BATTLE_ATTACK ) {
					is_battle_attack = true;
					break;
				}
			}

			int pre_act_routine_index = GetActRoutineIndex( GetMaxRoutinePoint() );
			// 攻撃するキャラが居ない時だけ場アタックとリーダー攻撃をチェック
			if( m_RoutineIndex == 0 || !is_battle_attack || pre_act_routine_index < 0 )
            {
				// 場アタックチェック
				if( !m_AIPlayer.HeroCard.IsState( CardInfo.STATE.REST ) )
                {
                    // The hero attacks only when not rested, scored by the strike value of the
                    // hero's Power against the opponent hero.
                    m_EvaluationData.Clear();
                    m_EvaluationData.SetDefault( m_AIPlayer );
                    m_EvaluationData.life_point = GetStrikePoint( m_AIPlayer.HeroCard, m_AIPlayer.HeroCard.Power, m_TargetPlayer.HeroCard.Power );
					SetBattleRoutineData( m_AIPlayer.HeroCard, ACT_TYPE.R_ATTACK, GetEvaluation( m_EvaluationData ) - base_score, 0 );
				}
			}
			//進化
			SkillBase evolution_skill = skill_flow.IsExecuteEvolutionSkill( m_AIPlayer.HeroCard.Card, m_AIPlayer );
			// Evolution takes over the whole step when any option beats the baseline; the routine
			// list is then ignored because LogType is no longer BATTLE_SELECT.
			if( evolution_skill != null ) {
				List<EvaluationData> e_list = evolution_skill.GetEvaluationDataList( m_AIPlayer, m_TargetPlayer );
				if( e_list != null ) {
					for( int i = 0; i < e_list.Count; ++i ) {
						if( GetEvaluation( e_list[ i ] ) - base_score > 0.0f ) {
							log.LogType = PlayLogInfo.TYPE.EVOLUTION;
							break;
						}
					}
				}
			}
			yield return null;

			if( log.LogType == PlayLogInfo.TYPE.BATTLE_SELECT ) {
				float max_score = GetMaxRoutinePoint();
				// GetActRoutineIndex maps the best point to a routine entry; a negative result
				// leaves Param unwritten.
				int act_routine_index = GetActRoutineIndex( max_score );

				if( act_routine_index >= 0 ) {
					switch( m_RoutineDataList[ act_routine_index ].type ) {
					case ACT_TYPE.R_ATTACK:
						log.Param[ 0 ] = (int)CardInfo.POSITION.HERO;
						log.Param[ 1 ] = 0;
						log.Param[ 2 ] = (int)CardInfo.POSITION.HERO;
						log.Param[ 3 ] = 0;
						break;

					case ACT_TYPE.B_BATTLE_ATTACK:
						log.Param[ 0 ] = (int)CardInfo.POSITION.CHARACTER;
						log.Param[ 1 ] = m_RoutineDataList[ act_routine_index ].card.PosIndex;
						log.Param[ 2 ] = (int)CardInfo.POSITION.CHARACTER;
						// index holds the target PosIndex passed to SetBattleRoutineData.
						log.Param[ 3 ] = m_RoutineDataList[ act_routine_index ].index;
						break;

					case ACT_TYPE.B_LEADER_ATTACK:
						log.Param[ 0 ] = (int)CardInfo.POSITION.CHARACTER;
						log.Param[ 1 ] = m_RoutineDataList[ act_routine_index ].card.PosIndex;
						log.Param[ 2 ] = (int)CardInfo.POSITION.HERO;
						log.Param[ 3 ] = 0;
						break;
					}
				}
				// Param[0] still 0 is taken to mean no attacker was chosen, which ends the battle
				// step.
				if( log.Param[ 0 ] == 0 ) {
					log.LogType = PlayLogInfo.TYPE.BATTLE_END;
				}
			}

			yield return null;
			m_State = STATE.END;
		}
		protected override IEnumerator BulletLog( PlayLogInfo log, SkillFlow skill_flow ) {
			log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;

			m_EvaluationData.Clear();
			// With no attacking card nothing is evaluated and Param is not written.
			if( m_AIPlayer.AttackCard != null ) {
                m_EvaluationData.SetDefault( m_AIPlayer );

				float base_score = GetEvaluation( m_EvaluationData );
				// 進化
				SkillBase pre_evolution_skill = skill_flow.IsExecuteEvolutionSkill( m_AIPlayer.HeroCard.Card, m_AIPlayer );
				if( pre_evolution_skill != null ) {
					List<EvaluationData> e_list = pre_evolution_skill.GetEvaluationDataList( m_AIPlayer, m_TargetPlayer );
					if( e_list != null ) {
						for( int i = 0; i < e_list.Count; ++i ) {
							if( GetEvaluation( e_list[ i ] ) - base_score > 0.0f ) {
								log.LogType = PlayLogInfo.TYPE.EVOLUTION;
								break;
							}
						}
					}
				}
				if( log.LogType == PlayLogInfo.TYPE.BATTLE_BULLET ) {
					// アクティブ
					SkillBase pre_act_skill = skill_flow.IsExecuteActiveSkill( m_AIPlayer.HeroCard.Card, m_AIPlayer );
					if( pre_act_skill != null ) {
						List<EvaluationData> e_list = pre_act_skill.GetEvaluationDataList( m_AIPlayer, m_TargetPlayer );
						if( e_list != null ) {
							for( int i = 0; i < e_list.Count; ++i ) {
								if( GetEvaluation( e_list[ i ] ) - base_score > 0.0f ) {
									log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
									log.Param[ 0 ] = (int)CardInfo.POSITION.HERO;
									log.Param[ 2 ] = pre_act_skill.Index;
									break;
								}
							}
						}
					}
				}
				if( log.LogType == PlayLogInfo.TYPE.BATTLE_BULLET ) {
					switch( m_AIPlayer.AttackCard.Position ) {
					// 場に居るキャラ
					case CardInfo.POSITION.CHARACTER:
						// バレットがある場合はバレット発動
						for( int i = 0; i < m_AttackPlanList.Count; ++i ) {
							if( m_AttackPlanList[ i ].info.UID == m_AIPlayer.AttackCard.UID ) {
								for( int j = 0; j < m_AttackPlanList[ i ].bullet_index; ++j ) {
									if( m_AttackPlanList[ i ].bullet_plan[ j ].info.Position == m_AttackPlanList[ i ].bullet_plan[ j ].position ) {
										log.Param[ 0 ] = (int)m_AttackPlanList[ i ].bullet_plan[ j ].position;
										log.Param[ 1 ] = m_AttackPlanList[ i ].bullet_plan[ j ].info.PosIndex;
										break;
									}
								}
								break;
							}
						}
						break;
					// 元のヒーロー　or 2回バトル
					case CardInfo.POSITION.HERO:
						// 1回限定の場合は
                        if( m_AIPlayer.HeroCard.SysID != "416" && m_AIPlayer.HeroCard.SysID != "417" )
                        {
                            // バレットで倒せる時は倒す
                            if( m_TargetPlayer.LifeCard.Count <= 5 ) {
                                // For a hero attacker whose SysID is neither "416" nor "417", when
                                // the opponent has 5 or fewer life cards, this takes the first
                                // unused free hand card with Power exactly USE_BULLET_DEF_ATTACK
                                // and a positive bullet_score.
                                for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                                    if( !m_AIPlayer.HandCard[ i ].IsUse() && m_AIPlayer.HandCard[ i ].Cost <= 0 && m_AIPlayer.HandCard[ i ].Power == USE_BULLET_DEF_ATTACK ) {
                                        AICardScoreData score_data = Field.Instance.m_MissionData.GetAICardScore( m_AIPlayer.HandCard[ i ].SysID );
                                        if( score_data.bullet_score > 0.0f ) {
                                            log.Param[ 0 ] = (int)CardInfo.POSITION.HAND;
                                            log.Param[ 1 ] = m_AIPlayer.HandCard[ i ].PosIndex;
                                            break;
                                        }
                                    }
                                }
                            }
                            // バレット（ペイコスト）で倒せる場合は倒す
                            if( m_TargetPlayer.LifeCard.Count <= 3 ) {
                                // At 3 or fewer life cards a second scan takes the first unused
                                // card costing at most 2 that the selectable energy can pay, with
                                // a positive bullet_score. It runs after the first scan, so when
                                // both find a card, this one's Param values are the ones left.
                                for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                                    if( !m_AIPlayer.HandCard[ i ].IsUse() && m_AIPlayer.HandCard[ i ].Cost <= 2 && m_AIPlayer.HandCard[ i ].Cost <= m_AIPlayer.GetSelectableEnergyCount() ) {
                                        AICardScoreData score_data = Field.Instance.m_MissionData.GetAICardScore( m_AIPlayer.HandCard[ i ].SysID );
                                        if( score_data.bullet_score > 0.0f ) {
                                            log.Param[ 0 ] = (int)CardInfo.POSITION.HAND;
                                            log.Param[ 1 ] = m_AIPlayer.HandCard[ i ].PosIndex;
                                            MaxScoreEnergySelect( ref log, m_AIPlayer.HandCard[ i ].Cost );
                                            break;
                                        }
                                    }
                                }
                            }
                        }
						break;
					}
				}
			}

			yield return null;
			m_State = STATE.END;
		}
		protected override IEnumerator DefenseLog( PlayLogInfo log, SkillFlow skill_flow ) {
			log.LogType = PlayLogInfo.TYPE.DEFENSE_END;
			// No bullets out marks the start of a new defense, so the guard level, the chosen
			// combination and its cursor are reset.
			if( m_AIPlayer.BulletCard.Count <= 0 ) {
				m_GuardType = GUARD.NONE;
				m_DefenseSelectData = null;
				m_DefenseSelectIndex = 0;
			}

			m_EvaluationData.Clear();
			m_EvaluationData.SetDefault( m_AIPlayer );
			float base_score = GetEvaluation( m_EvaluationData );

			// This check always runs because LogType was just set. Hero active skill comes before
			// evolution, and each later step runs only if no earlier one changed LogType.
			if( log.LogType == PlayLogInfo.TYPE.DEFENSE_END ) {
				// アクティブ
				SkillBase pre_act_skill = skill_flow.IsExecuteActiveSkill( m_AIPlayer.HeroCard.Card, m_AIPlayer );
				if( pre_act_skill != null ) {
					List<EvaluationData> list = pre_act_skill.GetEvaluationDataList( m_AIPlayer, m_TargetPlayer );
					if( list != null ) {
						for( int i = 0; i < list.Count; ++i ) {
							if( GetEvaluation( list[ i ] ) - base_score > 0.0f ) {
								log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
								log.Param[ 0 ] = (int)CardInfo.POSITION.HERO;
								log.Param[ 2 ] = pre_act_skill.Index;
								break;
							}
						}
					}
				}
			}
			// 進化発動チェック
			if( log.LogType == PlayLogInfo.TYPE.DEFENSE_END ) {
				SkillBase evolution_skill = skill_flow.IsExecuteEvolutionSkill( m_AIPlayer.HeroCard.Card, m_AIPlayer );
				if( evolution_skill != null ) {
					List<EvaluationData> list = evolution_skill.GetEvaluationDataList( m_AIPlayer, m_TargetPlayer );
					if( list != null ) {
						for( int i = 0; i < list.Count; ++i ) {
							if( GetEvaluation( list[ i ] ) - base_score > 0.0f ) {
								log.LogType = PlayLogInfo.TYPE.EVOLUTION;
								break;
							}
						}
					}
				}
			}

			if( log.LogType == PlayLogInfo.TYPE.DEFENSE_END ) {
				// Strike of the attacking card, or 0 when there is none.
				int strike = m_TargetPlayer.AttackCard != null ? m_TargetPlayer.AttackCard.Strike : 0;
				// バレットの必要数チェック
				if( m_GuardType == GUARD.NONE ) {
					// 自分のライフに応じて
					CommonScoreData common_data = Field.Instance.m_MissionData.GetCommonScore( m_AIPlayer.LifeCard.Count );
					// Life 6 or 7 leaves the level NONE, so it is evaluated again on the next
					// call. Life 5 starts EASY and rises to NORMAL when opponent life or strike
					// meets the common score thresholds. Life 4 guards only at NORMAL against a
					// strong strike. Any other count takes HARD or PERFECT: life 2 against strike
					// 2 gives PERFECT, and life 3 against strike 1 gives HARD.
					switch( m_AIPlayer.LifeCard.Count ) {
					case 6:
					case 7:
						break;
					case 5:
						// 防御値が少ない、敵ライフの数が多い、相手の攻撃力が強い時は
						m_GuardType = GUARD.EASY;
						if( m_TargetPlayer.LifeCard.Count >= common_data.defense_target_life ) {
							m_GuardType = GUARD.NORMAL;
						}
						if( strike >= common_data.defense_target_strike ) {
							m_GuardType = GUARD.NORMAL;
						}
                        break;
					case 4:
						// 相手の攻撃力が強い時は
						if( strike >= common_data.defense_target_strike ) {
							m_GuardType = GUARD.NORMAL;
						}
						break;
					default:
						// ライフを守る - 1 でドンピシャの場合と付け足す場合（HARD）を出しておく
						m_GuardType = m_AIPlayer.LifeCard.Count - strike <= 0 ? GUARD.PERFECT : GUARD.HARD;
						break;
					}

					// 相手の攻撃力で足りない分
					int target_power = 0;
					// Incoming power is the attacker's Power plus each enemy bullet's ComboPower,
					// and lack_power is how far it exceeds TargetTotalPower. Attack 6000 plus a
					// 2000 bullet against a total of 5000 gives 3000.
					if( m_TargetPlayer.AttackCard != null ) {
						target_power += m_TargetPlayer.AttackCard.Power;
					}
					for( int i = 0; i < m_TargetPlayer.BulletCard.Count; ++i ) {
						target_power += m_TargetPlayer.BulletCard[ i ].ComboPower;
					}
					int lack_power = target_power - m_TargetPlayer.TargetTotalPower;
					// A -1 in any GuardTypeData field disables that condition. max_lack_power must
					// be strictly greater than the shortfall, and max_cost bounds the cost of
					// candidate cards.
					if( m_GuardType != GUARD.NONE && lack_power >= 0 ) {
						GuardTypeData guard_data = Field.Instance.m_MissionData.GetGuardTypeData( (int)m_GuardType );
						// 条件が満たされれば防御リスト作成
						if( guard_data.need_hand_num == -1 || m_AIPlayer.HandCard.Count + m_AIPlayer.CharacterCard.Count >= guard_data.need_hand_num ) {
							if( guard_data.need_energy_num == -1 || m_AIPlayer.GetSelectableEnergyCount() >= guard_data.need_energy_num ) {
								if( guard_data.max_lack_power == -1 || lack_power < guard_data.max_lack_power ) {
									m_DefenseSelectData = GetDefensSelectList( lack_power, guard_data.max_cost );
								}
							}
						}
					}
				}

				// Emits one card per call and advances m_DefenseSelectIndex; once all are emitted,
				// the log stays DEFENSE_END.
				if( m_DefenseSelectData != null && m_DefenseSelectIndex < m_DefenseSelectData.index ) {
					log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
					CardInfo card = m_DefenseSelectData.info_array[ m_DefenseSelectIndex ];
					switch( card.Position ) {
					case CardInfo.POSITION.HAND:
						// The card's current PosIndex is looked up by UID in its zone; when it is
						// no longer there, Param[0] is not written here.
						for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
							if( m_AIPlayer.HandCard[ i ].UID == card.UID ) {
								log.Param[ 0 ] = (int)m_AIPlayer.HandCard[ i ].Position;
								log.Param[ 1 ] = m_AIPlayer.HandCard[ i ].PosIndex;
							}
						}
						MaxScoreEnergySelect( ref log, card.Cost );
						break;
					case CardInfo.POSITION.CHARACTER:
						for( int i = 0; i < m_AIPlayer.CharacterCard.Count; ++i ) {
							if( m_AIPlayer.CharacterCard[ i ].UID == card.UID ) {
								log.Param[ 0 ] = (int)m_AIPlayer.CharacterCard[ i ].Position;
								log.Param[ 1 ] = m_AIPlayer.CharacterCard[ i ].PosIndex;
							}
						}
						break;
					}
					m_DefenseSelectIndex++;
				}
				if( log.Param[ 0 ] == 0 ) {
					log.LogType = PlayLogInfo.TYPE.DEFENSE_END;
				}
			}
			yield return null;
			m_State = STATE.END;
		}
		protected override IEnumerator CounterAttackLog( PlayLogInfo log, SkillFlow skill_flow ) {
			// Param[2] becomes 1 only when a counter card is chosen.
			log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
			log.Param[ 2 ] = 0;

			List<int> select_cost_index = null;
			bool isUse = false;
			// Scans the whole hand without stopping, so the last card with an attack counter skill
			// and a payable cost is chosen, along with its payment list. Param[1] is the hand list
			// index i, not PosIndex.
			for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
				if( m_AIPlayer.HandCard[ i ].IsOwnCounterSkill( DefaultCounterBase.COUNTER_TYPE.ATTACK ) && m_AIPlayer.IsOKPayCost( m_AIPlayer.HandCard[ i ] ) ) {
					select_cost_index = m_AIPlayer.GetPayCostCardList( m_AIPlayer.EnergyCard, m_AIPlayer.HandCard[ i ], false );
					if( select_cost_index.Count > 0 || m_AIPlayer.HandCard[ i ].Cost <= 0 ) {
						log.Param[ 2 ] = 1;
						log.Param[ 0 ] = (int)CardInfo.POSITION.HAND;
						log.Param[ 1 ] = i;
						isUse = true;
					}
				}
			}

			// ペイコストを置く
			if( isUse ) {
				// Flags the energy positions from the payment list; for a zero-cost card the list
				// may be empty.
				for( int i = 0; i < select_cost_index.Count; ++i ) {
					log.SetFlag( select_cost_index[ i ], true );
				}
			}
			yield return null;
			m_State = STATE.END;
		}
		protected override IEnumerator CounterPlaceLog( PlayLogInfo log, SkillFlow skill_flow ) {
			// Takes no action at this step.
			yield return null;
			m_State = STATE.END;
		}
		protected override IEnumerator BlockerSkillLog( PlayLogInfo log, SkillFlow skill_flow ) {
			// Always declines the blocker skill by leaving Param[2] at 0.
			log.LogType = PlayLogInfo.TYPE.BLOCKER_EXEC;
			log.Param[ 2 ] = 0;
			yield return null;
			m_State = STATE.END;
		}

		/// <summary>
		/// 場、手札アタック強リスト追加
		/// </summary>
		/// <returns>エナジーが足りてたらtrue</returns>
		bool SetEvaluationDataHandOut( ref EvaluationData eva_data, CardInfo info, bool is_bullet ) {
			// Fills eva_data with the position after playing info. Returns false without touching
			// eva_data when the selectable energy cannot pay the cost.
			int cost = info.Cost;

			// プレイできるなら
			if( cost <= m_AIPlayer.GetSelectableEnergyCount() ) {
				eva_data.Clear();
				eva_data.life_num = m_AIPlayer.LifeCard.Count;

				// リストにあげたカードの値でコピー最低限
				eva_data.energy_num = m_AIPlayer.GetSelectableEnergyCount() - cost;
				eva_data.hand_num = m_AIPlayer.HandCard.Count - 1;
				eva_data.battle_num = m_AIPlayer.CharacterCard.Count;	// バレット出しは関係ないので足さない

				// A card played as a character adds one to battle_num and its AssumedPower to
				// battle_power; as a bullet it adds its Power to bullet_power instead.
				if( !is_bullet ) {
					eva_data.battle_num++;
				}
				int power = 0;
				for( int i = 0; i < m_AIPlayer.CharacterCard.Count; ++i ) {
					power += m_AIPlayer.CharacterCard[ i ].AssumedPower;
				}
				eva_data.battle_power = power + ( !is_bullet ? info.AssumedPower : 0 );
				power = 0;
				for( int i = 0; i < m_AIPlayer.BulletCard.Count; ++i ) {
					power += m_AIPlayer.BulletCard[ i ].ComboPower;
				}
				eva_data.bullet_power = power + ( is_bullet ? info.Power : 0 );
				AICardScoreData score_data = Field.Instance.m_MissionData.GetAICardScore( info.SysID );
				// card_point comes from the card's score row, at the column GetCardScoreIndex
				// picks for the AI player.
				eva_data.card_point = score_data.main_evaluation_score[ Field.Instance.m_MissionData.GetCardScoreIndex( m_AIPlayer ) ];
				
				// Each of the card's skills may then adjust eva_data through
				// AutoSkillEvaluationData.
				for( int j = 0; j < info.SkillList.Count; ++j ) {
					info.SkillList[ j ].AutoSkillEvaluationData( m_AIPlayer, m_TargetPlayer, ref eva_data );
				}
				return true;
			}
			return false;
		}
		float GetBreakPoint( CardInfo info, CardInfo target_info ) {
			float rtn = 0.0f;
			// Value of breaking target_info with info. It is the target's Power in thousands times
			// point_battle_power, plus point_battle_num and break_score for the AI's life count,
			// minus the attacker's excess power in thousands. Target 6000 against attacker 7000
			// gives 6 minus 1, that is 5 times point_battle_power, before the constant terms.
			int lack_power = info.AssumedPower - target_info.Power;

			rtn += target_info.Power / 1000.0f * point_battle_power;
			rtn += point_battle_num;
			rtn += Field.Instance.m_MissionData.GetCommonScore( m_AIPlayer.LifeCard.Count ).break_score;
			rtn -= lack_power / 1000.0f * point_battle_power;

			return rtn;
		}
		float GetStrikePoint( CardInfo info, int power, int target_power ) {
			float rtn = 0.0f;

            // Adds life_score once per point of Strike, using the opponent's life count minus the
            // hits already counted, never below 1. Strike 2 against 3 life adds the scores for 3
            // and 2; against 1 life, both hits use the score for 1.
            for( int i = 0; i < info.Strike; ++i )
            {
                int life_num = m_TargetPlayer.LifeCard.Count - i <= 0 ? 1 : m_TargetPlayer.LifeCard.Count - i;
                rtn += Field.Instance.m_MissionData.GetCommonScore( life_num ).life_score;
            }
			return rtn;
		}
		float GetDefensePoint( CardInfo info, int power, int target_power ) {
			float rtn = 0.0f;
			// Same strike sum as GetStrikePoint, minus a penalty for power exceeding target_power
			// by more than USE_BULLET_DEF_ATTACK. Power 12000 against 6000 is 1000 over, which
			// subtracts 1 times point_battle_power.
			int lack_power = power - target_power;
			lack_power -= USE_BULLET_DEF_ATTACK;

            for( int i = 0; i < info.Strike; ++i )
            {
                int life_num = m_TargetPlayer.LifeCard.Count - i <= 0 ? 1 : m_TargetPlayer.LifeCard.Count - i;
                rtn += Field.Instance.m_MissionData.GetCommonScore( life_num ).life_score;
            }
			if( lack_power > 0 ) {
				rtn -= lack_power / 1000.0f * point_battle_power;
			}
			return rtn;
		}

		void MaxScoreEnergySelect( ref PlayLogInfo log, int cost ) {
			// For each point of cost, flags the unflagged eligible energy card with the highest
			// energy_score, with earlier cards winning ties. If no card qualifies, index stays 0
			// and flag 0 is set.
			for( int i = 0; i < cost; ++i ) {
				float max = -999.0f;
				int index = 0;
				for( int j = 0; j < m_AIPlayer.EnergyCard.Count; ++j ) {
					if( log.IsFlag( j ) ) {
						continue;
					}
					if( m_AIPlayer.EnergyCard[ j ].IsSelectableEnergy() ) {
						continue;
					}
					AICardScoreData score_data = Field.Instance.m_MissionData.GetAICardScore( m_AIPlayer.EnergyCard[ j ].SysID );
					if( max < score_data.energy_score ) {
						max = score_data.energy_score;
						index = j;
					}
				}
				log.SetFlag( index, true );
			}
		}

		/// <summary>
		/// バレットを使って切れる選択ができるか
		/// </summary>
		bool IsUseBulletBreak( int lack_power, AttackPlan attack_plan, int uid = 0 ) {
			// 手札のバレットを集計
			int total_power = 0;
			// Free bullets are unused hand cards of cost 0. low_power and max_power are the
			// smallest and largest of their Power values, both 0 when there are none.
			int low_power = 0;
			int max_power = 0;

			// まず、最低値以上のバレットを探して充てる
			// 次に最大値で足りるか調べて充てる
			// 足りない場合は一番小さいのから充てる

			for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
				// バレット確認
				if( m_AIPlayer.HandCard[ i ].Cost != 0 || m_AIPlayer.HandCard[ i ].IsUse() ) {
					continue;
				}
				total_power += m_AIPlayer.HandCard[ i ].Power;
				if( low_power == 0 || low_power > m_AIPlayer.HandCard[ i ].Power ) {
					low_power = m_AIPlayer.HandCard[ i ].Power;
				}
				if( max_power < m_AIPlayer.HandCard[ i ].Power ) {
					max_power = m_AIPlayer.HandCard[ i ].Power;
				}
			}
			// Bullets 1000, 2000 and 4000 with a shortfall of 3000 take the 4000 card; a shortfall
			// of 5500 takes all three. uid keeps the attacking card out of the picks. Only with a
			// non-null attack_plan are cards marked USE_BULLET and added to it; with null the call
			// only tests.
			if( total_power >= lack_power ) {
				// 1枚でいけるかどうか調べる(一番小さい値から探す）
				if( low_power >= lack_power ) {
					// low_power already covers the shortfall, so the first free bullet with that
					// Power is used.
					for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                        if( m_AIPlayer.HandCard[ i ].UID == uid ) {
                            continue;
                        }
						// バレット確認
						if( m_AIPlayer.HandCard[ i ].Cost != 0 || m_AIPlayer.HandCard[ i ].IsUse() ) {
							continue;
						}
						if( m_AIPlayer.HandCard[ i ].Power == low_power ) {
							if( attack_plan != null ) {
								m_AIPlayer.HandCard[ i ].SetState( CardInfo.STATE.USE_BULLET, true );
								attack_plan.AddBullet( CardInfo.POSITION.HAND, m_AIPlayer.HandCard[ i ] );
							}
							return true;
						}
					}
				}
				// 最大値の1枚でいけるか調べる
				else if( max_power >= lack_power ) {
					for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                        if( m_AIPlayer.HandCard[ i ].UID == uid ) {
                            continue;
                        }
						// バレット確認
						if( m_AIPlayer.HandCard[ i ].Cost != 0 || m_AIPlayer.HandCard[ i ].IsUse() ) {
							continue;
						}
						if( m_AIPlayer.HandCard[ i ].Power == max_power ) {
							if( attack_plan != null ) {
								m_AIPlayer.HandCard[ i ].SetState( CardInfo.STATE.USE_BULLET, true );
								attack_plan.AddBullet( CardInfo.POSITION.HAND, m_AIPlayer.HandCard[ i ] );
							}
							return true;
						}
					}
				}
				// 2枚で足りるか調べる
				else if( low_power + max_power >= lack_power ) {
					// 小さい値から充てる
					for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                        if( m_AIPlayer.HandCard[ i ].UID == uid ) {
                            continue;
                        }
						if( m_AIPlayer.HandCard[ i ].Cost != 0 || m_AIPlayer.HandCard[ i ].IsUse() ) {
							continue;
						}
						// This stops right after placing the smallest card, and the loop below
						// then places the largest card.
						if( m_AIPlayer.HandCard[ i ].Power == low_power ) {
							if( attack_plan != null ) {
								m_AIPlayer.HandCard[ i ].SetState( CardInfo.STATE.USE_BULLET, true );
								attack_plan.AddBullet( CardInfo.POSITION.HAND, m_AIPlayer.HandCard[ i ] );
							}
							break;
						}
					}
					// 大きい値を充てる
					for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                        if( m_AIPlayer.HandCard[ i ].UID == uid ) {
                            continue;
                        }
						if( m_AIPlayer.HandCard[ i ].Cost != 0 || m_AIPlayer.HandCard[ i ].IsUse() ) {
							continue;
						}
						if( m_AIPlayer.HandCard[ i ].Power == max_power ) {
							if( attack_plan != null ) {
								m_AIPlayer.HandCard[ i ].SetState( CardInfo.STATE.USE_BULLET, true );
								attack_plan.AddBullet( CardInfo.POSITION.HAND, m_AIPlayer.HandCard[ i ] );
							}
							return true;
						}
					}
				} else {
					// 2枚以上必要な場合
					bool is_battle_break = false;
					int use_bullet_power = 0;
					// Every free bullet is added, even after use_bullet_power reaches lack_power,
					// so success here reserves all of them.
					for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
                        if( m_AIPlayer.HandCard[ i ].UID == uid ) {
                            continue;
                        }
						if( m_AIPlayer.HandCard[ i ].Cost != 0 || m_AIPlayer.HandCard[ i ].IsUse() ) {
							continue;
						}
						use_bullet_power += m_AIPlayer.HandCard[ i ].Power;
						if( attack_plan != null ) {
							m_AIPlayer.HandCard[ i ].SetState( CardInfo.STATE.USE_BULLET, true );
							attack_plan.AddBullet( CardInfo.POSITION.HAND, m_AIPlayer.HandCard[ i ] );
						}

						if( use_bullet_power >= lack_power ) {
							is_battle_break = true;
						}
					}
					if( is_battle_break ) {
						return true;
					}
					// On failure the plan's bullet list is emptied.
					if( attack_plan != null ) {
						attack_plan.bullet_index = 0;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Lists candidate defenders, enumerates their combinations through DefenseCheck, and
		/// returns the one with the lowest hand cost, or null when none exceeds lack_power.
		/// </summary>
		DefenseSelectData GetDefensSelectList( int lack_power, int max_cost ) {
			// 検索をかける防御出来るカードを列挙
			List<CardInfo> card_list = new List<CardInfo>();

			for( int i = 0; i < m_AIPlayer.HandCard.Count; ++i ) {
				// Hand cards must cost strictly less than max_cost; field characters are filtered
				// the same way.
				if( m_AIPlayer.HandCard[ i ].IsPossibleBullet( false ) && m_AIPlayer.HandCard[ i ].Cost < max_cost ) {
					card_list.Add( m_AIPlayer.HandCard[ i ] );
				}
			}
			for( int i = 0; i < m_AIPlayer.CharacterCard.Count; ++i ) {
				if( m_AIPlayer.CharacterCard[ i ].IsPossibleBullet( true ) && m_AIPlayer.CharacterCard[ i ].Cost < max_cost ) {
					card_list.Add( m_AIPlayer.CharacterCard[ i ] );
				}
			}

			// 検索
			List<DefenseSelectData> list = new List<DefenseSelectData>();
            // Each candidate starts its own search. A hand card must be payable and its cost is
            // deducted from the energy budget, while a character uses no energy.
            for( int i = 0; i < card_list.Count; ++i )
            {
                if( card_list[ i ].Position == CardInfo.POSITION.HAND ) {
                    if( card_list[ i ].Cost <= m_AIPlayer.GetSelectableEnergyCount() )
                    {
                        DefenseSelectData select_data = new DefenseSelectData( card_list.Count );
                        select_data.Add( card_list[ i ] );

                        int select_power = card_list[ i ].Power;
                        int rest_energy = m_AIPlayer.GetSelectableEnergyCount() - card_list[ i ].Cost;
                        DefenseCheck( list, card_list, select_data, lack_power, select_power, rest_energy );
                    }
                } else {
                    DefenseSelectData select_data = new DefenseSelectData( card_list.Count );
                    select_data.Add( card_list[ i ] );

                    int select_power = card_list[ i ].Power;
                    int rest_energy = m_AIPlayer.GetSelectableEnergyCount();
                    DefenseCheck( list, card_list, select_data, lack_power, select_power, rest_energy );
                }
            }

            // 攻撃力が足りるリストから最小の物を比較して短い（コストが小さい方）方を選択
			int min = -1;
			int min_i = -1;
			int min_data_index = -1;
			// The first pass finds the lowest total hand cost, and the second prefers, at that
			// cost, the combination with fewest cards. Cost 2 with 3 cards, cost 2 with 2 cards
			// and cost 3 with 1 card select the cost-2, 2-card combination.
			for( int i = 0; i < list.Count; ++i ) {
				int cost = list[ i ].GetTotalCost();
				if( min == -1 || min > cost ) {
					min = cost;
					min_data_index = list[ i ].index;
					min_i = i;
				}
			}
			// 同じ値の場合、少ない枚数を使用
			for( int i = 0; i < list.Count; ++i ) {
				int cost = list[ i ].GetTotalCost();
				int index = list[ i ].index;
				if( min_data_index == -1 ) {
					min_data_index = index;
				}
				if( min == cost && min_data_index > index ) {
					min_data_index = index;
					min_i = i;
				}
			}
			// 防御するのに不要
			if( min_data_index > 0 && list.Count > 0 ) {
				return list[ min_i ];
			}
			return null;
		}
		void DefenseCheck( List<DefenseSelectData> list, List<CardInfo> card_list, DefenseSelectData select_data, int lack_power, int select_power, int rest_energy ) {
			// Records a combination once its power strictly exceeds lack_power; 3000 against a
			// shortfall of 3000 keeps extending. Otherwise it tries each candidate not yet in the
			// combination, hand cards only within rest_energy. IsExist bounds the depth by the
			// candidate count, but each set is reached in every order, so the work grows quickly
			// with the number of candidates.
			if( lack_power < select_power ) {
				list.Add( select_data );
			} else {
				for( int i = 0; i < card_list.Count; ++i ) {
					// 出来ないカードは飛ばす
					if( select_data.IsExist( card_list[ i ] ) ) {
						continue;
					}
					// コストで探索範囲を限定する
					if( card_list[ i ].Position == CardInfo.POSITION.HAND ) {
						if( card_list[ i ].Cost <= rest_energy ) {
							DefenseSelectData next_select = new DefenseSelectData( select_data );
							next_select.Add( card_list[ i ] );
							DefenseCheck( list, card_list, next_select, lack_power, select_power + card_list[ i ].Power, rest_energy - card_list[ i ].Cost );
						}
					} else {
						DefenseSelectData next_select = new DefenseSelectData( select_data );
						next_select.Add( card_list[ i ] );
						DefenseCheck( list, card_list, next_select, lack_power, select_power + card_list[ i ].Power, rest_energy );
					}
				}
			}
		}
		bool IsNeedTargetBreak( CardInfo info ) {
			// 休息状態の場合は攻撃能力がないので次に探す（サポートの場合は除外）
			if( info.IsState( CardInfo.STATE.REST ) ) {
				bool is_act_skill = false;
				// アクティブスキルの check
				for( int i = 0; i < info.SkillList.Count; ++i ) {
					switch( info.SkillList[ i ].GetSkillType() ) {
					case SKILL_TYPE.ACTIVATED_MAIN:
					case SKILL_TYPE.ACTIVATED_BATTLE:
					case SKILL_TYPE.ETERNITY:
						is_act_skill = true;
						break;
					}
				}
				if( !is_act_skill ) {
					return false;
				}
			}
			return true;
		}
	}
}
