/*
 * Scripts the first beginner tutorial match as a fixed sequence instead of real AI choices, for
 * whichever side m_AIPlayer holds. SetUpPrepare lays out life, energy and one character from the
 * front of the deck. SetUpMain then picks a pair of per-turn delegates that SetUpMainStep and
 * IsCompleteMainStep forward to: on player turns each step first restricts or steers cards with
 * the TU_ flags, then waits for the goal action and clears them. On the enemy turn, MainLog writes
 * one prescribed action per call, advanced by m_EnemyTurn1Step. The dialog methods open numbered
 * pages keyed on the turn and on m_MainStep, which SetUpMainTutorialDialog must store first.
 */
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// チュートリアル：導入１
	/// </summary>
	public class ThinkingRoutineTutorial_Beginner1 : ThinkingRoutineBase
	{
		// 状態（ターン数）
		private enum TURN_STATE
		{
			/// <summary>
			/// Values are compared against m_StateInfo.Turn by casting, so their order matters: 0
			/// before any turn, then 1, 2 and 3 for the first player turn, the enemy turn and the
			/// second player turn.
			/// </summary>
			NONE_TURN = 0,		// 初期状態

			PLAYER_TURN_1,		// プレイヤーのターン１
			ENEMY_TURN_1,		// 敵のターン１
			PLAYER_TURN_2,		// プレイヤーのターン２
		}

		/// <summary>
		/// メインステップ　プレイヤー　ターン１
		/// </summary>
		private enum P_1_MAIN_STEP
		{
			/// <summary>
			/// Step numbers passed to SetUpMainStep and IsCompleteMainStep during the first player
			/// turn; NUM (4) is the step count SetUpMain returns for that turn.
			/// </summary>
			BATTLE_PLACE = 0,	// ヒーローを配置

			ATTACK_1,			// ウォータリーA　１体目を配置　ロックガーディアンの攻撃、弾スキルで無効化
			ATTACK_2,			// ウォータリーA　２体目を配置　ロックガーディアンの攻撃、相手ヒーローを攻撃。（霧隠れの効果で反撃スキル不可）

			ATTACK_3,			// 相手ヒーローを攻撃、体力を削る

			NUM,
		}

		/// <summary>
		/// メインステップ　敵　ターン１
		/// </summary>
		private enum E_1_MAIN_STEP
		{
			/// <summary>
			/// Unlike the player enums, this one is not driven by a step number from the caller:
			/// m_EnemyTurn1Step walks through it one value per MainLog call and stays at END.
			/// </summary>
			AWAKEN = 0,			// ウェイク

			BATTLE_PLACE_1,		// ロックガーディアンを配置
			ATTACK_1,			// ウォータリーAを攻撃。弾スキルで無効化
			ATTACK_2,			// ヒーローを攻撃、体力を削る

			BATTLE_PLACE_2,		// フラッシュドライバーを配置

			END,				// 終了

			NUM,
		}

		/// <summary>
		/// メインステップ　プレイヤー　ターン２
		/// </summary>
		private enum P_2_MAIN_STEP
		{
			/// <summary>
			/// NUM (4) is the step count SetUpMain returns for the second player turn.
			/// </summary>
			AWAKEN = 0,			// ウェイク

			ATTACK_1,			// フラッシュドライバーの攻撃、反撃スキルをロックガーディアンで発動

			UPGRADE,			// ニュートラルDをバトルプレイス、噴火のカマンボール

			ATTACK_2,			// 噴火のカマンボールで噴火、ヒーローを攻撃、体力を削る

			NUM,
		}

		// 初めの引き数
		private const int PLAYER_LIFE_NUM = 5;
		/// <summary>
		/// These counts set how many deck cards SetUpPrepare moves into life, energy and the
		/// character area, so the deck list must hold at least their sum (11 on the player side, 9
		/// on the enemy side) or the indexing there throws.
		/// </summary>
		private const int PLAYER_ENERGY_NUM = 5;
		private const int PLAYER_BATTLE_NUM = 1;
		private const int ENEMY_LIFE_NUM = 4;
		private const int ENEMY_ENERGY_NUM = 4;
		private const int ENEMY_BATTLE_NUM = 1;

		/// <summary>
		/// メインステップ設定のデリゲート
		/// </summary>
		private System.Action<int> m_SetUpMainStepFunc;

		/// <summary>
		/// メインステップの終了確認のデリゲート
		/// </summary>
		private System.Func<int, bool> m_IsCompleteMainStepFunc;

		/// <summary>
		/// メインステップ
		/// </summary>
		private int m_MainStep;

		/// <summary>
		/// 敵ターン１メインステップ
		/// </summary>
		private E_1_MAIN_STEP m_EnemyTurn1Step;

		/// <summary>
		/// 準備ログの作成
		/// </summary>
		/// <param name="log">ログ</param>
		protected override System.Collections.IEnumerator PrepareLog(PlayLogInfo log)
		{
			// 誰も何もしない

			yield return null;
		}

		/// <summary>
		/// チャージログの作成
		/// </summary>
		/// <param name="log">ログ</param>
		protected override System.Collections.IEnumerator ChargeLog(PlayLogInfo log)
		{
			// 誰も何もしない

			yield return null;
		}

		/// <summary>
		/// バトルログの作成
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="skill_flow">発動中のスキル情報</param>
		protected override System.Collections.IEnumerator BattleLog(PlayLogInfo log,SkillFlow skill_flow)
		{
			// 誰も何もしない

			yield return null;
		}

		/// <summary>
		/// 弾スキルログの作成
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="skill_flow">発動中のスキル情報</param>
		protected override System.Collections.IEnumerator BulletLog(PlayLogInfo log,SkillFlow skill_flow)
		{
			// ロックガーディアンの念力壁を使わせる
			log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
			// Only the log type and Param[0] are written. The log is filled before the first yield
			// so the caller can read it after one step; m_State becomes END only when the
			// coroutine is resumed once more, the same pattern the other filled logs follow.
			log.Param[0] = 0;

			yield return null;

			// このルーチンを終了
			m_State = STATE.END;
		}

		/// <summary>
		/// 防御ログの作成
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="skill_flow">発動中のスキル情報</param>
		protected override System.Collections.IEnumerator DefenseLog(PlayLogInfo log,SkillFlow skill_flow)
		{
			// When this side is PLAY the routine yields once and stops, leaving both the log and
			// m_State untouched.
			if(m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY)
			{
				// 攻撃側なら飛ばす
				yield return null;

				yield break;
			}

			// 対象のキャラクターを探す
			int chara_index = -1;
			// Only the first character with SysID "25" is considered: the loop breaks at it even
			// when it is resting, so chara_index stays -1 in that case and DEFENSE_END is written.
			for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
			{
				if(m_AIPlayer.CharacterCard[i].SysID == "25")
				{
					// レストしていなければご指名
					if(!m_AIPlayer.CharacterCard[i].IsState(CardInfo.STATE.REST))
					{
						chara_index = i;
					}
					break;
				}
			}

			if(chara_index != -1)
			{
				// ご指名
				log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
				// Param layout for the activated skill is area, index within that area, then the
				// counter type; a matching card at CharacterCard[1] gives Param[1] = 1.
				log.Param[0] = (int)CardInfo.POSITION.CHARACTER;
				log.Param[1] = chara_index;
				log.Param[2] = (int)DefaultCounterBase.COUNTER_TYPE.ATTACK;
			}
			else
			{
				// 防御しない
				log.LogType = PlayLogInfo.TYPE.DEFENSE_END;
			}

			yield return null;

			// このルーチンを終了
			m_State = STATE.END;
		}

		/// <summary>
		/// 反撃スキルログの作成
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="skill_flow">発動中のスキル情報</param>
		protected override System.Collections.IEnumerator CounterAttackLog(PlayLogInfo log,SkillFlow skill_flow)
		{
			yield return null;
		}

		/// <summary>
		/// 反撃スキルログの作成
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="skill_flow">発動中のスキル情報</param>
		protected override System.Collections.IEnumerator CounterPlaceLog(PlayLogInfo log,SkillFlow skill_flow)
		{
			yield return null;
		}

		/// <summary>
		/// ブロッカースキルログの作成
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="skill_flow">発動中のスキル情報</param>
		protected override System.Collections.IEnumerator BlockerSkillLog(PlayLogInfo log,SkillFlow skill_flow)
		{
			// 対象のキャラクターを探す
			for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
			{
				// Only the first character with SysID "25" is used; when there is none, no
				// parameter is written here and the routine still ends.
				if(m_AIPlayer.CharacterCard[i].SysID == "25")
				{
					log.Param[2] = 1;	// 発動する
					log.Param[0] = (int)CardInfo.POSITION.CHARACTER;
					log.Param[1] = i;

					break;
				}
			}

			yield return null;

			// このルーチンを終了
			m_State = STATE.END;
		}

		/// <summary>
		/// 準備のセットアップ
		/// </summary>
		public override void SetUpPrepare()
		{
			// コンボスキップ
			Setting.Instance.m_IsComboSkip = true;

			// Cards are taken from the front of the deck list in order, so the resulting layout
			// depends entirely on the deck order: life first, then energy, then the starting
			// character.
			if(m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY )
			{
				// ライフとエネルギーを初期化
				List<CardInfo> move_list = m_AIPlayer.Deck.GetCard(CardInfo.POSITION.DECK);
				// move_index runs across all three loops; on the player side it ends at 5 + 5 + 1
				// = 11.
				int move_index = 0;
				for(int i = 0;i < PLAYER_LIFE_NUM;++i)
				{
					move_list[move_index].Position = CardInfo.POSITION.LIFE;
					move_list[move_index].PosIndex = i;
					move_list[move_index].PosNum = PLAYER_LIFE_NUM;
					move_list[move_index].SetState(CardInfo.STATE.MOVE,true);
					m_AIPlayer.AppendList(m_AIPlayer.LifeCard,move_list[move_index]);
					move_index++;
				}
				for(int i = 0;i < PLAYER_ENERGY_NUM;++i)
				{
					move_list[move_index].Position = CardInfo.POSITION.ENERGY;
					move_list[move_index].PosIndex = i;
					move_list[move_index].PosNum = PLAYER_ENERGY_NUM;
					move_list[move_index].SetState(CardInfo.STATE.MOVE,true);
					m_AIPlayer.AppendList(m_AIPlayer.EnergyCard,move_list[move_index]);
					move_index++;
				}
				for(int i = 0;i < PLAYER_BATTLE_NUM;++i)
				{
					move_list[move_index].Position = CardInfo.POSITION.CHARACTER;
					move_list[move_index].PosIndex = i;
					move_list[move_index].PosNum = PLAYER_BATTLE_NUM;
					move_list[move_index].SetState(CardInfo.STATE.MOVE, true);
					// 最初からスキルは覚えているのでSkillListがクリアされてしまう。（ウェイク前は消しておく）
					move_list[move_index].SkillList.Clear();
					m_AIPlayer.AppendList(m_AIPlayer.CharacterCard, move_list[move_index]);
					move_index++;
				}
				// The next two deck cards, indices 11 and 12, are passed over and get no
				// TU_NON_SELECT flag; every card from index 13 on is made unselectable. A list
				// shorter than 13 simply marks nothing.
				move_index += 2;

				// その以外
				for ( int i = move_index;i < move_list.Count;++i )
				{
					move_list[i].SetState( CardInfo.STATE.TU_NON_SELECT,true );
				}
			}
			else
			{
				// ライフとエネルギーを初期化
				List<CardInfo> move_list = m_AIPlayer.Deck.GetCard(CardInfo.POSITION.DECK);
				// The enemy side uses the same front-of-deck order: indices 0-3 go to life, 4-7 to
				// energy and 8 to the character area.
				int move_index = 0;
				for(int i = 0;i < ENEMY_LIFE_NUM;++i)
				{
					move_list[move_index].Position = CardInfo.POSITION.LIFE;
					move_list[move_index].PosIndex = i;
					move_list[move_index].PosNum = ENEMY_LIFE_NUM;
					move_list[move_index].SetState(CardInfo.STATE.MOVE, true);
					m_AIPlayer.AppendList(m_AIPlayer.LifeCard, move_list[move_index]);
					move_index++;
				}
				for(int i = 0;i < ENEMY_ENERGY_NUM;++i)
				{
					move_list[move_index].Position = CardInfo.POSITION.ENERGY;
					move_list[move_index].PosIndex = i;
					move_list[move_index].PosNum = ENEMY_ENERGY_NUM;
					move_list[move_index].SetState(CardInfo.STATE.MOVE, true);
					m_AIPlayer.AppendList(m_AIPlayer.EnergyCard, move_list[move_index]);
					move_index++;
				}

				for(int i = 0;i < ENEMY_BATTLE_NUM;++i)
				{
					move_list[move_index].Position = CardInfo.POSITION.CHARACTER;
					move_list[move_index].PosIndex = i;
					move_list[move_index].PosNum = ENEMY_BATTLE_NUM;
					move_list[move_index].SetState(CardInfo.STATE.MOVE, true);
					// Unlike the player's starting character, the enemy's starts at rest, as does
					// the enemy hero below.
					move_list[move_index].SetState(CardInfo.STATE.REST, true);
                    // 最初からスキルは覚えているのでSkillListがクリアされてしまう。（ウェイク前は消しておく）
                    move_list[move_index].SkillList.Clear();
                    m_AIPlayer.AppendList(m_AIPlayer.CharacterCard, move_list[move_index]);
					move_index++;
				}
				m_AIPlayer.HeroCard.SetState(CardInfo.STATE.REST,true);
			}
		}

		public override bool IsPlayerCharge()
		{
			// もちかえり行わない
			return false;
		}

		/// <summary>
		/// メインのセットアップ
		/// </summary>
		public override int SetUpMain()
		{

			// Each branch installs the delegates that SetUpMainStep and IsCompleteMainStep call
			// and returns the step count. The enemy turn and any other turn return 0 and leave
			// both delegates as the last player turn set them.
			switch((TURN_STATE)m_StateInfo.Turn)
			{
				case TURN_STATE.PLAYER_TURN_1:
					m_SetUpMainStepFunc = SetUpMainStepPlayerTurn1;
					m_IsCompleteMainStepFunc = IsCompleteMainStepPlayerTurn1;
					return (int)P_1_MAIN_STEP.NUM;
				case TURN_STATE.PLAYER_TURN_2:
					m_SetUpMainStepFunc = SetUpMainStepPlayerTurn2;
					m_IsCompleteMainStepFunc = IsCompleteMainStepPlayerTurn2;
					return (int)P_2_MAIN_STEP.NUM;
			}

			// それ以外はダミー
			return 0;
		}

		/// <summary>
		/// メインログの作成
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="skill_flow">発動中のスキル情報</param>
		protected override System.Collections.IEnumerator MainLog(PlayLogInfo log,SkillFlow skill_flow)
		{
			// Only the enemy's first turn writes a main action; in any other turn the log is left
			// as received before the routine ends.
			switch((TURN_STATE)m_StateInfo.Turn)
			{
				case TURN_STATE.ENEMY_TURN_1:
					SetUpMainStepEnemyTurn1(log, skill_flow);
					break;
			}

			yield return null;

			// このルーチンを終了
			m_State = STATE.END;
		}

		/// <summary>
		/// メインステップのセットアップ
		/// </summary>
		/// <param name="step">ステップ番号</param>
		public override void SetUpMainStep(int step)
		{
			// Null until SetUpMain has handled a player turn, so calls before that do nothing.
			if(m_SetUpMainStepFunc != null)
			{
				m_SetUpMainStepFunc(step);
			}
		}

		/// <summary>
		/// メインステップの終了を調べる
		/// </summary>
		/// <param name="step">ステップ番号</param>
		public override bool IsCompleteMainStep(int step)
		{
			// With no delegate installed yet, every step reports incomplete.
			if(m_IsCompleteMainStepFunc != null)
			{
				return m_IsCompleteMainStepFunc(step);
			}

			// ダミー
			return false;
		}

		/// <summary>
		/// 共通チュートリアルステップのセットアップ
		/// </summary>
		/// <param name="phase">フェイズ</param>
		/// <param name="phase_state">フェイズステータス</param>
		public override bool SetUpCommonTutorialStep(StateInfo.PHASE phase,int phase_state)
		{
			// ライフとエネルギーとバトルは触れない
			if(m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY
				&& phase != StateInfo.PHASE.MAIN)
			{
				// Outside the main phase the playing side has every TU_ flag cleared; inside it
				// the step delegates manage the flags instead. The result is true in every case.
				ClearCardControlAll();
			}
			return true;
		}
		#region プレイヤーのターン１

		private void SetUpMainStepPlayerTurn1(int step)
		{
			switch((P_1_MAIN_STEP)step)
			{
				// Bans attacks by the own characters and hero and marks the hand card with SysID
				// "43"; if that card is not in hand, nothing is marked.
				case P_1_MAIN_STEP.BATTLE_PLACE:
					// ヒーローの攻撃は禁止する
					for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
					{
						m_AIPlayer.CharacterCard[i].SetState(CardInfo.STATE.TU_NON_ATTACK,true);
					}
					m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_NON_ATTACK,true);

					// ウォータリーAのみカードを触って良い
					{
						CardInfo ctrl_card = m_AIPlayer.HandCard.Find(delegate(CardInfo info)
						{
							return info.SysID == "43";
						});
						if(ctrl_card != null)
						{
							ctrl_card.SetState(CardInfo.STATE.TU_TARGET,true);
						}
					}
					break;
				// Own characters other than SysID "43" are barred from attacking and bullets while
				// "43" cards are marked; the opposing hero gets TU_NON_TARGET and the opponent's
				// "22" gets TU_TARGET. These flags stay until the checker sees a "43" at rest.
				case P_1_MAIN_STEP.ATTACK_1:
					// ウォータリーA以外は触らせない
					for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
					{
						if ( m_AIPlayer.CharacterCard[i].SysID != "43" )
						{
							m_AIPlayer.CharacterCard[i].SetState(CardInfo.STATE.TU_NON_ATTACK,true);
							m_AIPlayer.CharacterCard[i].SetState(CardInfo.STATE.TU_NON_BULLET, true);
						}
						else
						{
							m_AIPlayer.CharacterCard[i].SetState(CardInfo.STATE.TU_TARGET,true);
						}
					}
					m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_NON_ATTACK,true);
					m_TargetPlayer.HeroCard.SetState(CardInfo.STATE.TU_NON_TARGET,true);

				// ロックガーディアンのみ攻撃誘導
				{
					CardInfo ctrl_card = m_TargetPlayer.CharacterCard.Find(delegate(CardInfo info)
					{
						return info.SysID == "22";
					});
					if(ctrl_card != null)
					{
						ctrl_card.SetState(CardInfo.STATE.TU_TARGET,true );
					}
				}
					break;
				// Only the own hero is barred here; the own character with SysID "131" and the
				// opposing hero are highlighted, and the step ends when a "131" character rests.
				case P_1_MAIN_STEP.ATTACK_2:
					// ロックガーディアン、繰り返し攻撃できるトライマグを使わせない
					m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_NON_ATTACK,true);
					{
						CardInfo ctrl_card = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info)
						{
							return info.SysID == "131";
						});
						if(ctrl_card != null)
						{
							ctrl_card.SetState(CardInfo.STATE.TU_TARGET,true);
						}
					}
					// ヒーローは攻撃誘導する
					m_TargetPlayer.HeroCard.SetState(CardInfo.STATE.TU_TARGET,true);
					break;

				// Both heroes are highlighted; the step ends when the own hero goes to rest.
				case P_1_MAIN_STEP.ATTACK_3:
					m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_TARGET,true);
					// ヒーローは攻撃誘導する
					m_TargetPlayer.HeroCard.SetState(CardInfo.STATE.TU_TARGET,true);
					break;
			}

		}

		/// <summary>
		/// Each case checks for the action its setup step asked for and, once seen, lifts the bans
		/// set for that step and clears all TU_ flags before returning true; until then false is
		/// returned so the same step is checked again.
		/// </summary>
		private bool IsCompleteMainStepPlayerTurn1(int step)
		{
			switch((P_1_MAIN_STEP)step)
			{
				// Done only when the hand is empty, so every hand card must be played, not just
				// the marked one.
				case P_1_MAIN_STEP.BATTLE_PLACE:
					// 達成条件は手札にカードがなくなること
					if(m_AIPlayer.HandCard.Count == 0)
					{
						// ヒーローの攻撃禁止をクリア
						for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
						{
							m_AIPlayer.CharacterCard[i].SetState(CardInfo.STATE.TU_NON_ATTACK,false );
						}
						m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_NON_ATTACK,false );

						// 状態をクリア
						ClearCardControlAll();

						return true;
					}
					break;
				// Any own character with SysID "43" at rest ends the step; with none resting the
				// loop finishes and false is returned.
				case P_1_MAIN_STEP.ATTACK_1:
					// ウォータリーAがレストしたら
					for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
					{
						if (
								m_AIPlayer.CharacterCard[i].SysID == "43" 
							&& m_AIPlayer.CharacterCard[i].IsState(CardInfo.STATE.REST))
						{
							for ( int j = 0;j < m_AIPlayer.CharacterCard.Count;++j )
							{
								m_AIPlayer.CharacterCard[j].SetState( CardInfo.STATE.TU_NON_ATTACK,false );
								m_AIPlayer.CharacterCard[j].SetState( CardInfo.STATE.TU_NON_BULLET,false );
							}
							m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_NON_ATTACK,false);
							m_TargetPlayer.HeroCard.SetState(CardInfo.STATE.TU_NON_TARGET,false);

							// 状態をクリア
							ClearCardControlAll();

							return true;
						}
					}
					break;
				// Only the hero's attack ban needs lifting explicitly, since ATTACK_2 set no other
				// ban; ClearCardControlAll then removes the target marks.
				case P_1_MAIN_STEP.ATTACK_2:
					for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
					{
						if ( m_AIPlayer.CharacterCard[i].SysID == "131"
							&& m_AIPlayer.CharacterCard[i].IsState( CardInfo.STATE.REST ) )
						{
							m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_NON_ATTACK,false);

							// 状態をクリア
							ClearCardControlAll();

							return true;
						}
					}
					break;
				case P_1_MAIN_STEP.ATTACK_3:
					if(m_AIPlayer.HeroCard.IsState(CardInfo.STATE.REST))
					{
						// 状態をクリア
						ClearCardControlAll();

						return true;
					}
					break;
			}

			return false;
		}
		#endregion

		#region 敵のターン１
		/// <summary>
		/// Writes one scripted action into the log per call and advances m_EnemyTurn1Step; nothing
		/// in this class moves it back, so after END every later call writes MAIN_END.
		/// </summary>
		private void SetUpMainStepEnemyTurn1(PlayLogInfo log,SkillFlow skill_flow)
		{
			switch(m_EnemyTurn1Step)
			{
				// 覚醒
				case E_1_MAIN_STEP.AWAKEN:
					log.LogType = PlayLogInfo.TYPE.EVOLUTION;
					m_EnemyTurn1Step = E_1_MAIN_STEP.BATTLE_PLACE_1;
					break;

				// ロックガーディアンを配置
				case E_1_MAIN_STEP.BATTLE_PLACE_1:
					// Selects the first hand card with SysID "16" and flags the energy cards
					// GetPayCostCardList returns as payment; if no such card is in hand the log
					// type stays as received, yet the step still advances to ATTACK_1.
					for(int i = 0;i < m_AIPlayer.HandCard.Count;++i)
					{
						if(m_AIPlayer.HandCard[i].SysID == "16" )
						{
							log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
							m_AIPlayer.HandCard[i].SetState(CardInfo.STATE.SELECT, true);
							log.Param[0] = (int)CardInfo.POSITION.HAND;
							log.Param[1] = i;
							// 配置料のエネルギーへのフラグ設定
							{
								List<int> flag_list = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, m_AIPlayer.HandCard[i], false);
								for(int j = 0;j < flag_list.Count;++j)
								{
									log.SetFlag(flag_list[j], true);
								}
							}
							break;
						}
					}
					m_EnemyTurn1Step = E_1_MAIN_STEP.ATTACK_1;
					break;

				// ロックガーディアンでウォータリーの攻撃
				case E_1_MAIN_STEP.ATTACK_1:
					// Param layout is attacker area and index, then defender area and index; "16"
					// at CharacterCard[0] and "43" at the opponent's CharacterCard[2] give
					// (CHARACTER, 0) and (CHARACTER, 2). If either card is missing, the type is
					// BATTLE_SELECT but the parameters keep their earlier values.
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
					{
						if(m_AIPlayer.CharacterCard[i].SysID == "16")
						{
							for(int j = 0;j < m_TargetPlayer.CharacterCard.Count;++j)
							{
								if(m_TargetPlayer.CharacterCard[j].SysID == "43")
								{
									log.Param[0] = (int)CardInfo.POSITION.CHARACTER;
									log.Param[1] = i;
									log.Param[2] = (int)CardInfo.POSITION.CHARACTER;
									log.Param[3] = j;
									break;
								}
							}
							break;
						}
					}
					m_EnemyTurn1Step = E_1_MAIN_STEP.ATTACK_2;
					break;

				// ロックガーディアンでプレイヤーヒーローの攻撃
				case E_1_MAIN_STEP.ATTACK_2:
					// Hero positions use index 0 on both sides, with the same
					// attacker-then-defender layout.
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)CardInfo.POSITION.HERO;
					log.Param[1] = 0;
					log.Param[2] = (int)CardInfo.POSITION.HERO;
					log.Param[3] = 0;
					m_EnemyTurn1Step = E_1_MAIN_STEP.BATTLE_PLACE_2;
					break;

				// フラッシュドライバーを配置
				case E_1_MAIN_STEP.BATTLE_PLACE_2:
					// Same selection and payment flagging as BATTLE_PLACE_1, here for SysID "25",
					// and the step then moves to END.
					for(int i = 0;i < m_AIPlayer.HandCard.Count;++i)
					{
						if ( m_AIPlayer.HandCard[i].SysID == "25" )
						{
							log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
							m_AIPlayer.HandCard[i].SetState(CardInfo.STATE.SELECT,true );
							log.Param[0] = (int)CardInfo.POSITION.HAND;
							log.Param[1] = i;
							// 配置料のエネルギーへのフラグ設定
							{
								List<int> flag_list = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, m_AIPlayer.HandCard[i], false);
								for(int j = 0;j < flag_list.Count;++j)
								{
									log.SetFlag(flag_list[j], true);
								}
							}

							break;
						}
					}
					m_EnemyTurn1Step = E_1_MAIN_STEP.END;
					break;

				case E_1_MAIN_STEP.END:
					log.LogType = PlayLogInfo.TYPE.MAIN_END;
					break;
			}

		}
		#endregion

		#region プレイヤーのターン２
		private void SetUpMainStepPlayerTurn2(int step)
		{
			switch((P_2_MAIN_STEP)step)
			{
				// The whole hand is unselectable and no one may attack, leaving only the
				// highlighted own hero; the checker waits for that hero's EVOLUTION state.
				case P_2_MAIN_STEP.AWAKEN:
					// ヒーローの攻撃は禁止する
					for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
					{
						m_AIPlayer.CharacterCard[i].SetState( CardInfo.STATE.TU_NON_ATTACK,true );
					}
					m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_NON_ATTACK,true);
					// カードに触らせない
					for(int i = 0;i < m_AIPlayer.HandCard.Count;++i)
					{
						m_AIPlayer.HandCard[i].SetState(CardInfo.STATE.TU_NON_SELECT,true );
					}

					// ヒーローのみ攻撃誘導
					m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_TARGET,true);
					break;

				// Own characters may neither attack nor use bullets, the hand is locked and the
				// opponent's characters get TU_NON_TARGET, leaving the two heroes as the only
				// highlighted cards; the step ends when the own hero rests.
				case P_2_MAIN_STEP.ATTACK_1:
					// ヒーローの攻撃は禁止する
					for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
					{
						m_AIPlayer.CharacterCard[i].SetState( CardInfo.STATE.TU_NON_ATTACK,true );
						m_AIPlayer.CharacterCard[i].SetState( CardInfo.STATE.TU_NON_BULLET, true );
					}

					// カードに触らせない
					for(int i = 0;i < m_AIPlayer.HandCard.Count;++i)
					{
						m_AIPlayer.HandCard[i].SetState(CardInfo.STATE.TU_NON_SELECT,true );
					}

					// 攻撃スキルは発動させない
					for(int i = 0;i < m_TargetPlayer.CharacterCard.Count;++i)
					{
						m_TargetPlayer.CharacterCard[i].SetState(CardInfo.STATE.TU_NON_TARGET,true );
					}

					// ヒーローのみ攻撃誘導
					m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_TARGET,true);
					m_TargetPlayer.HeroCard.SetState(CardInfo.STATE.TU_TARGET,true );
					break;

				// The hand card with SysID "129" is the only one left selectable but gets
				// TU_NON_PLACE, and both it and the own character with SysID "131" are
				// highlighted; the step is done once a "129" card appears among the characters.
				case P_2_MAIN_STEP.UPGRADE:
					// ヒーローの攻撃は禁止する
					for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
					{
						m_AIPlayer.CharacterCard[i].SetState(CardInfo.STATE.TU_NON_ATTACK,true);
					}

					// ニュートラルD噴火のカマンボール以外は触らない
					for(int i = 0;i < m_AIPlayer.HandCard.Count;++i)
					{
						if ( m_AIPlayer.HandCard[i].SysID != "129" )
						{
							m_AIPlayer.HandCard[i].SetState(CardInfo.STATE.TU_NON_SELECT,true );
						}
						else
						{
							m_AIPlayer.HandCard[i].SetState(CardInfo.STATE.TU_NON_PLACE,true );
						}
					}

					// ニュートラルDのみ誘導
					{
						CardInfo ctrl_card = null;
						ctrl_card = m_AIPlayer.HandCard.Find(delegate(CardInfo info) 
							{return info.SysID == "129"; });
						if( ctrl_card != null)
						{
							ctrl_card.SetState(CardInfo.STATE.TU_TARGET,true );
						}
						ctrl_card = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info)
							{return info.SysID == "131"; });
						if( ctrl_card != null)
						{
							ctrl_card.SetState(CardInfo.STATE.TU_TARGET,true );
						}
					}
					break;

				// No attack ban is set on own characters in this step, so only the highlight on
				// the "129" character and the opposing hero steers the player, with the opponent's
				// characters again untargetable.
				case P_2_MAIN_STEP.ATTACK_2:
					// カードに触らせない
					for(int i = 0;i < m_AIPlayer.HandCard.Count;++i)
					{
						m_AIPlayer.HandCard[i].SetState(CardInfo.STATE.TU_NON_SELECT,true );
					}
					// 攻撃スキルは発動させない
					for(int i = 0;i < m_TargetPlayer.CharacterCard.Count;++i)
					{
						m_TargetPlayer.CharacterCard[i].SetState(CardInfo.STATE.TU_NON_TARGET,true );
					}

					// 噴火のカマンボールのみ誘導
					{
						CardInfo ctrl_card = null;

						ctrl_card = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info)
							{return info.SysID == "129"; });

						if(ctrl_card != null)
						{
							ctrl_card.SetState(CardInfo.STATE.TU_TARGET,true );
						}
					}
					m_TargetPlayer.HeroCard.SetState(CardInfo.STATE.TU_TARGET,true);
					break;
			}
		}

		/// <summary>
		/// Mirrors the first-turn checker: each case undoes its step's flags and clears all TU_
		/// flags once its goal state is seen, otherwise false.
		/// </summary>
		private bool IsCompleteMainStepPlayerTurn2(int step)
		{
			switch((P_2_MAIN_STEP)step)
			{
				case P_2_MAIN_STEP.AWAKEN:
					// EVOLUTION on the own hero is the goal of the AWAKEN step.
					if(m_AIPlayer.HeroCard.IsState(CardInfo.STATE.EVOLUTION))
					{
						// ヒーローの攻撃禁止をクリア
						for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
						{
							m_AIPlayer.CharacterCard[i].SetState(CardInfo.STATE.TU_NON_ATTACK,false );
						}
						m_AIPlayer.HeroCard.SetState(CardInfo.STATE.TU_NON_ATTACK,false );

						// 状態をクリア
						ClearCardControlAll();

						return true;
					}
					break;
				case P_2_MAIN_STEP.ATTACK_1:
					// 攻撃禁止とカード制限、誘導を解除
					if( m_AIPlayer.HeroCard.IsState(CardInfo.STATE.REST))
					{
						for ( int i = 0;i < m_AIPlayer.CharacterCard.Count;++i )
						{
							m_AIPlayer.CharacterCard[i].SetState( CardInfo.STATE.TU_NON_ATTACK,false );
							m_AIPlayer.CharacterCard[i].SetState( CardInfo.STATE.TU_NON_BULLET,false );
						}

						// カードに触らせない
						{
							for ( int i = 0;i < m_AIPlayer.HandCard.Count;++i )
							{
								m_AIPlayer.HandCard[i].SetState( CardInfo.STATE.TU_NON_SELECT,false );
							}
						}

						// 攻撃スキルは発動させない
						{
							for ( int i = 0;i < m_TargetPlayer.CharacterCard.Count;++i )
							{
								m_TargetPlayer.CharacterCard[i].SetState( CardInfo.STATE.TU_NON_TARGET,false );
							}
						}

						// 状態をクリア
						ClearCardControlAll();

						return true;
					}

					break;
				case P_2_MAIN_STEP.UPGRADE:
					// Becomes true as soon as any own character has SysID "129".
					bool isConic = false;

					// カードに触らせない
					for(int i = 0;i < m_AIPlayer.CharacterCard.Count;++i)
					{
						if ( m_AIPlayer.CharacterCard[i].SysID == "129" )
						{
							isConic = true;
							break;
						}
					}
					if ( isConic )
					{
						for ( int i = 0;i < m_AIPlayer.CharacterCard.Count;++i )
						{
							m_AIPlayer.CharacterCard[i].SetState( CardInfo.STATE.TU_NON_ATTACK,false );
						}
						for ( int i = 0;i < m_AIPlayer.HandCard.Count;++i )
						{
							if ( m_AIPlayer.HandCard[i].SysID != "129" )
							{
								m_AIPlayer.HandCard[i].SetState( CardInfo.STATE.TU_NON_SELECT,false );
							}
							else
							{
								m_AIPlayer.HandCard[i].SetState( CardInfo.STATE.TU_NON_PLACE,false );
							}
						}

						// 状態をクリア
						ClearCardControlAll();

						return true;
					}

					break;

				// ATTACK_2 has no goal check here, so it reports false.
				case P_2_MAIN_STEP.ATTACK_2:
				break;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// メインチュートリアルダイアログの設定
		/// </summary>
		public override bool SetUpMainTutorialDialog( int step )
		{
			// メインステップを保持
			m_MainStep = step;

			// m_MainStep, stored above, is what the battle, bullet and result dialog methods
			// switch on later, so this method must run for a step before those do. Each match
			// opens a numbered page of the current tutorial stage and returns its result;
			// unmatched cases fall through to false.
			switch((TURN_STATE)m_StateInfo.Turn)
			{
				case TURN_STATE.PLAYER_TURN_1:
				{
					switch((P_1_MAIN_STEP)step)
					{
						case P_1_MAIN_STEP.BATTLE_PLACE:
							return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage,1, true);
						case P_1_MAIN_STEP.ATTACK_1:
							return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage,2, true);
						case P_1_MAIN_STEP.ATTACK_2:
						case P_1_MAIN_STEP.ATTACK_3:
							break;
						// Any first-turn step not listed above lands here, such as NUM (4).
						default:
							return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage,7, true);
					}

				}break;
				case TURN_STATE.ENEMY_TURN_1:
				{
					// Keyed on m_EnemyTurn1Step rather than the step argument, so page 8 opens
					// only while it is still AWAKEN, before the first MainLog call advances it.
					switch(m_EnemyTurn1Step)
					{
						case E_1_MAIN_STEP.AWAKEN:
							return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 8, true);
					}

				}break;
				case TURN_STATE.PLAYER_TURN_2:
				{
					switch((P_2_MAIN_STEP)step)
					{
						case P_2_MAIN_STEP.AWAKEN:
							return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage,10, true);
						case P_2_MAIN_STEP.ATTACK_1:
							return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage,11, true);
						case P_2_MAIN_STEP.UPGRADE:
							return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage,13, true);
					}
				}break;
			}
			return false;
		}

		/// <summary>
		/// バトルチュートリアルダイアログの設定
		/// </summary>
		public override bool SetUpBattleTutorialDialog()
		{
			// Uses m_MainStep from the last SetUpMainTutorialDialog call; turns other than the
			// first player turn open nothing.
			switch((TURN_STATE)m_StateInfo.Turn)
			{
				case TURN_STATE.PLAYER_TURN_1:
				{
					switch((P_1_MAIN_STEP)m_MainStep)
					{
						case P_1_MAIN_STEP.ATTACK_1:
							return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 3, true);
						case P_1_MAIN_STEP.ATTACK_2:
							return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 5, true);
					}
				}break;
			}
			return false;
		}

		/// <summary>
		/// 弾チュートリアルダイアログの設定
		/// </summary>
		public override bool SetUpBulletTutorialDialog()
		{
			// Only the two attack steps of the second player turn open a page here; everything
			// else returns false.
			switch((TURN_STATE)m_StateInfo.Turn)
			{
				case TURN_STATE.PLAYER_TURN_2:
					switch((P_2_MAIN_STEP)m_MainStep)
					{
						case P_2_MAIN_STEP.ATTACK_1:
							return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage,12, true );
						case P_2_MAIN_STEP.ATTACK_2:
							return  Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage,14, true );
					}
					break;
			}
			return false;
		}

		/// <summary>
		/// 防御チュートリアルダイアログの設定
		/// </summary>
		public override bool SetUpDefenseTutorialDialog()
		{
			// ダミー

			return false;
		}

		/// <summary>
		/// リザルトチュートリアルダイアログの設定
		/// </summary>
		public override bool SetUpResultTutorialDialog()
		{
			// Like the battle dialog, the player-turn branch depends on m_MainStep from
			// SetUpMainTutorialDialog.
			switch((TURN_STATE)m_StateInfo.Turn)
			{	
				case TURN_STATE.PLAYER_TURN_1:
					{
						switch((P_1_MAIN_STEP)m_MainStep)
						{
							case P_1_MAIN_STEP.ATTACK_1:
								return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 4, true);
							case P_1_MAIN_STEP.ATTACK_2:
								return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 6, true);
						}

						}break;
				case TURN_STATE.ENEMY_TURN_1:
				{
						switch(m_EnemyTurn1Step)
						{
						// m_EnemyTurn1Step holds BATTLE_PLACE_2 right after MainLog has written
						// the hero attack, so this page follows the result of that attack, not the
						// placement.
						case E_1_MAIN_STEP.BATTLE_PLACE_2:
								return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 9, true);
						}
				}break;
			}
			return false;
		}

		#region カードチュートリアル制御用のメソッドいろいろ
		/// <summary>
		/// カードチュートリアル有効化
		/// </summary>
		protected void SetCardControl(CardInfo card_info,bool control_enable)
		{
			// Enabling clears the five TU_NON_ flags and sets TU_TARGET; disabling does the
			// reverse, so each card ends in one of two complete states.
			card_info.SetState(CardInfo.STATE.TU_NON_ATTACK,!control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_TARGET,!control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_SELECT,!control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_BULLET,!control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_PLACE,!control_enable);
			card_info.SetState(CardInfo.STATE.TU_TARGET,control_enable);
		}
		
		protected void SetCardControl(List<CardInfo> card_list,bool control_enable)
		{
			foreach(CardInfo info in card_list)
			{
				SetCardControl(info,control_enable);
			}
		}
		
		protected void SetCardControlAll( bool control_enable )
		{
			// Gathers hero, hand, energy, character, bullet and drop cards of both sides; life and
			// deck lists are not included.
			List<CardInfo> card_list = new List<CardInfo>();

			// プレイヤー
			card_list.Add(m_AIPlayer.HeroCard);
			card_list.AddRange(m_AIPlayer.HandCard);
			card_list.AddRange(m_AIPlayer.EnergyCard);
			card_list.AddRange( m_AIPlayer.CharacterCard );
			card_list.AddRange(m_AIPlayer.BulletCard);
			card_list.AddRange(m_AIPlayer.DropCard);

			// 敵
			card_list.Add( m_TargetPlayer.HeroCard );
			card_list.AddRange( m_TargetPlayer.HandCard );
			card_list.AddRange( m_TargetPlayer.EnergyCard );
			card_list.AddRange( m_TargetPlayer.CharacterCard );
			card_list.AddRange( m_TargetPlayer.BulletCard );
			card_list.AddRange( m_TargetPlayer.DropCard );

			SetCardControl( card_list, control_enable );
		}

		protected void SetCardControlExcept(List<CardInfo> except_list,bool control_enable)
		{
			List<CardInfo> card_list = new List<CardInfo>();

			// プレイヤー
			card_list.Add(m_AIPlayer.HeroCard);
			card_list.AddRange(m_AIPlayer.HandCard);
			card_list.AddRange(m_AIPlayer.EnergyCard);
			card_list.AddRange(m_AIPlayer.CharacterCard);
			card_list.AddRange(m_AIPlayer.BulletCard);
			card_list.AddRange(m_AIPlayer.DropCard);

			// 敵
			card_list.Add(m_TargetPlayer.HeroCard);
			card_list.AddRange(m_TargetPlayer.HandCard);
			card_list.AddRange(m_TargetPlayer.EnergyCard);
			card_list.AddRange(m_TargetPlayer.CharacterCard);
			card_list.AddRange(m_TargetPlayer.BulletCard);
			card_list.AddRange(m_TargetPlayer.DropCard);

			// 例外リストにあるものを削除
			card_list.RemoveAll(delegate(CardInfo info){ return except_list.Find(delegate(CardInfo info2){ return info.UID == info2.UID; } ) != null; });

			SetCardControl( card_list, control_enable );
		}

		/// <summary>
		/// カードチュートリアル無効化
		/// </summary>
		protected void ClearCardControl( CardInfo card_info )
		{
			// Resets all six TU_ flags to false, unlike SetCardControl with false, which turns the
			// bans on.
			card_info.SetState( CardInfo.STATE.TU_NON_ATTACK, false );
			card_info.SetState( CardInfo.STATE.TU_NON_TARGET, false );
			card_info.SetState( CardInfo.STATE.TU_NON_SELECT, false );
			card_info.SetState( CardInfo.STATE.TU_NON_BULLET, false );
			card_info.SetState( CardInfo.STATE.TU_NON_PLACE, false );
			card_info.SetState( CardInfo.STATE.TU_TARGET, false );
		}

		protected void ClearCardControl( List<CardInfo> card_list )
		{
			foreach ( CardInfo info in card_list )
			{
				ClearCardControl( info );
			}
		}

		/// <summary>
		/// 全カードの状態をクリアする
		/// </summary>
		protected void ClearCardControlAll()
		{
			// Gathers the same areas as SetCardControlAll, so flags on cards reachable only
			// through the life or deck lists, such as the TU_NON_SELECT that SetUpPrepare puts on
			// deck cards, are left as they are.
			List<CardInfo> card_list = new List<CardInfo>();

			// プレイヤー
			card_list.Add( m_AIPlayer.HeroCard );
			card_list.AddRange( m_AIPlayer.HandCard );
			card_list.AddRange( m_AIPlayer.EnergyCard );
			card_list.AddRange( m_AIPlayer.CharacterCard );
			card_list.AddRange( m_AIPlayer.BulletCard );
			card_list.AddRange( m_AIPlayer.DropCard );

			// 敵
			card_list.Add( m_TargetPlayer.HeroCard );
			card_list.AddRange( m_TargetPlayer.HandCard );
			card_list.AddRange( m_TargetPlayer.EnergyCard );
			card_list.AddRange( m_TargetPlayer.CharacterCard );
			card_list.AddRange( m_TargetPlayer.BulletCard );
			card_list.AddRange( m_TargetPlayer.DropCard );

			ClearCardControl( card_list );
		}
		#endregion
	}
}
