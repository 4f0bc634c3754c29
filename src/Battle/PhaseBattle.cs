/*
 * Runs one battle phase of the card game as a state machine that is stepped once per call to
 * Update. Each step reads touch input or a play-log entry and moves m_State on, often parking in a
 * wait state that jumps to m_NextState once cards or animations settle. A phase runs automatic
 * start-of-phase skills, attack selection, an attack cut-in, counter and attack skills and one
 * blocker skill pass. It then loops while the attacker adds blocker cards from hand or field,
 * paying energy through m_EnergyPayFlow, until the next button or a log entry ends it. The
 * operating player acts through touches and the click handlers, the other side through PlayLog
 * entries, which the thinking routine fills when not in PVP.
 */
using UnityEngine;

namespace Battle {

	///////////////////////////////////////////////////
	///
	/// フィールド:戦闘フェーズ
	///
	/// 
	///////////////////////////////////////////////////
	public class PhaseBattle : PhaseBase {

		//!< ステート
		public enum STATE
		{
			// セットアップ
			BATTLE_SETUP_MOVE = 0x00,
			/// <summary>
			/// Values are written out because GetPhaseState hands them to callers as plain ints, so
			/// renumbering changes what outside code sees.
			/// </summary>
			BATTLE_SETUP = 0x01,
			SELECT_WAITING = 0x02,

			// 戦闘フェーズ開始スキル
			BATTLE_SKILL = 0x03,
			BATTLE_SKILL_WAIT = 0x04,
			BATTLE_SKILL_END = 0x05,

			// 攻撃カード選択
			SELECT = 0x06,
			SELECT_WAIT = 0x07,

			// エクストラ
			EXTRA_ENERGY_DROP = 0x08,
			EXTRA_MOVE = 0x09,
			EXTRA_SKILL_FLOW = 0x0A,

			// カード配置
			CHARA_SET = 0x0B,
			// エネルギードロップ
			ENERGY_DROP = 0x0C,

			// 攻撃プレートせりあげ演出
			SELECT_CUT_IN = 0x0D,
			SELECT_CUT_IN_WAIT = 0x0E,
			SELECT_CUT_IN_LOAD = 0x0F,
			SELECT_END = 0x10,

			// ブロッカー判定カード選択
			BULLET_TELOP = 0x11,
			BULLET_TELOP_WAIT = 0x12,
			BULLET_WAITING = 0x13,
			BULLET = 0x14,
			BULLET_DRAG = 0x15,
			BULLET_DRAG_RET = 0x16,
			BULLET_END = 0x17,

			// ブロッカー判定エネルギードロップ
			BULLET_ENERGY = 0x18,
			BULLET_ENERGY_DROP = 0x19,

			// 攻撃スキル
			ATTACK_SKILL_START = 0x1A,
			ATTACK_SKILL = 0x1B,
			ATTACK_SKILL_END = 0x1C,

			// 攻撃スキル(カウンター)
			COUNTER_ATTACK_SKILL_START = 0x1D,
			COUNTER_ATTACK_SKILL = 0x1E,

			// 攻撃スキル(ブロッカー)
			BLOCKER_SKILL_START = 0x1F,
			BLOCKER_SKILL = 0x20,

			// 待機系
			CARA_MOVE_WAIT = 0x21,
			BULLET_MOVE_WAIT = 0x22,
			HAND_MOVE_WAIT = 0x23,
			WAIT = 0x24,

			// その他
			END = 0x25, 
			/// <summary>
			/// END waits out any tutorial dialog and then moves to FINISH, the only state in which
			/// Update returns true.
			/// </summary>
			FINISH = 0x26, 
		}

		//!< 引数
		private enum DROP_PARAM
		{
			CHARA_INDEX,
		}

		/// <summary>
		/// Current state; wait states such as HAND_MOVE_WAIT and BULLET_MOVE_WAIT copy m_NextState
		/// into it once their condition holds.
		/// </summary>
		private STATE						m_State;					//!< 内部ステートマシン
		/// <summary>
		/// Return target for wait and skill states; the click handlers and CheckSkil save the
		/// current state here before running a skill.
		/// </summary>
		private STATE						m_NextState;				//!< 内部ステートマシン(次)
		private CardInfo					m_AttackCardInfo;			//!< 選択したカード情報
		private CardInfo					m_TargetCardInfo;			//!< ターゲットになっているカード
		private CardInfo					m_SelectCard;				//!< 選択中のカード
		/// <summary>
		/// Energy still to pay, as returned by InitCombo; above zero the placement route parks in
		/// WAIT instead of going on.
		/// </summary>
		private int							m_NeedEnergyNum;			//!< 必要解放エネルギー数

		// 共通
		private PhaseBase.EnergyPayFlow		m_EnergyPayFlow;		//!< エネルギー解放フロー
		private SkillFlow					m_SkillFlow;			//!< スキル発動シーケンス

		private bool						m_IsTarget;
		private bool						m_IsReset;
		private Vector3						m_StartPos;

		/// <summary>
		/// Card object chosen as a blocker, set from a tap, a drag release or a log entry.
		/// </summary>
		private Card						m_BulletCard;			//!< フィールドに配置するカード
		private Card						m_AttackCard;			//!< 攻撃カード
		private Card						m_TargetCard;			//!< ターゲットカード
		private Card						m_DropCard;				//!< ドロップエリアのカード
		private Card						m_MovingCard;			//!< 移動中のカード
		/// <summary>
		/// Set when a blocker placement took the extra-card route, so EXTRA_SKILL_FLOW returns to
		/// blocker selection instead of attack selection.
		/// </summary>
		private bool						m_IsExtraBullet;		//!< エクストラカードの配置かどうか
		/// <summary>
		/// Set when a log-driven blocker choice is placed as a character through CHARA_SET, so
		/// ENERGY_DROP returns to blocker selection afterwards.
		/// </summary>
		private bool						m_IsBulletBattle;		//!< ブロッカー判定の攻撃かどうか
		private PhaseBase.ExtraSkillUseFlow	m_ExtraSkillFlow;		//!< エクストラスキル使用シーケンス
		private PhaseBase.CounterSkillFlow	m_CounterSkillFlow;		//!< カウンタースキル使用シーケンス
		private PhaseBase.BlockerSkillFlow	m_BlockerSkillFlow;		//!< ブロッカースキル使用シーケンス

		/// <summary>
		/// Marks that the blocker skill flow has already run in this phase; Init clears it.
		/// </summary>
		private bool						m_IsBlockerCheck;		//!< ブロッカー判定済みかどうか

		// コンストラクタ
		public PhaseBattle()
		{
			// 共通
			m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();
			// The flows are built once and reused across phases; each run is prepared by its
			// Start, Init or InitCombo call.
			m_SkillFlow		= new SkillFlow();

			// 拡張フロー
			m_ExtraSkillFlow	= new PhaseBase.ExtraSkillUseFlow();

			// 共通フロー
			m_CounterSkillFlow	= new PhaseBase.CounterSkillFlow();
			m_BlockerSkillFlow	= new PhaseBase.BlockerSkillFlow();
		}

		/// <summary>
		/// 現在のステート状態を取得する
		/// 用途は画面遷移確認など柔軟性を要求する処理だけにすること
		/// </summary>
		public override int GetPhaseState()
		{
			return (int)m_State;
		}

		/// <summary>
		/// 攻撃or被対象に選出しているかどうか判定する
		/// </summary>
		public bool IsAttackTarget(CardInfo info)
		{
			// Compares UIDs against the cached Card objects, which are refreshed after skills and
			// at the end of Update; info must not be null.
			if (m_AttackCard != null && m_AttackCard.Info.UID == info.UID)
			{
				return true;
			}
			if (m_TargetCard != null && m_TargetCard.Info.UID == info.UID)
			{
				return true;
			}

			return false;
		}

		public override bool Init(bool is_play_player)
		{
			// Stores where to go after the automatic-skill check, SELECT for the operating player
			// and SELECT_CUT_IN otherwise, and then always begins in BATTLE_SKILL.
			base.Init(is_play_player);
			if (m_CurrentPlayer.IsOperationPlayer())
			{
				m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT, false);
				m_State = STATE.SELECT;
			}
			else
			{
				m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				m_State = STATE.SELECT_CUT_IN;
			}
			m_NextState = m_State;
			m_State = STATE.BATTLE_SKILL;
			// Requests a refresh of the cached attack and target cards at the end of the first
			// Update.
			IsUpdateTargetArraw = true;

			// 再戦攻撃した場合はパワーゼロ
			m_CurrentPlayer.AttackTotalPower = 0;
			// Power and strike restart at zero; SELECT_END fills them from the attacking card.
			m_CurrentPlayer.AttackStrike = 0;
			m_IsBlockerCheck = false;

			// END stays the outcome unless SELECT_END, an invalid attack or a pressure defense
			// replaces it.
			m_NextPhase = StateInfo.PHASE.END;			// 終了時の遷移先(仮設定)

			return true;
		}

		/// <summary>
		/// Runs one step per call; next is true on the frame the next button was pressed and is
		/// forwarded to the energy and skill flows. Most cases assign m_State once and break, so a
		/// chain of states takes one call per state. The return value is true only from FINISH.
		/// </summary>
		public override bool Update(bool next = false)
		{
			bool is_end			= false;	// 戻りパラメータ(このフェーズを終了)

			switch ( m_State )
			{
			// 選択思考ルーチン
			case STATE.SELECT_WAITING:
				// Outside PVP the thinking routine queues the opponent's decision as a log entry,
				// so CPU and remote choices both arrive through the same log read below.
				if (!Setting.Instance.m_IsPvp)
				{
					PlayLogInfo auto_log = Field.Instance.m_ThinkingRoutineManager.ThinkingBattle(m_CurrentPlayer, m_SkillFlow);
					if (auto_log != null)
					{
						PlayLog.Instance.AddLog(auto_log);
					}
				}
				// The chess clock runs only while a decision is awaited and is stopped as soon as
				// a log entry arrives.
				if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
				}

				// ログの読み込みで次へ
				PlayLogInfo play_log = PlayLog.Instance.GetLog();
				// GetLog yields null until a decision exists, so this state simply repeats each
				// frame.
				if (play_log != null)
				{
					// 時間を停止
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					// 頭のタイプで判定
					switch (play_log.LogType)
					{
					// 戦闘フェーズスキル
					case PlayLogInfo.TYPE.ACTIVATED_SKILL:
						// ユーザーが発動したスキルを発動
						if (play_log.Param[0] == 4)
						{
							// Param[0] picks the skill's owner: 4 means the hero card and 3 means
							// CharacterCard[Param[1]]; Param[2] is passed on to Start.
							m_SkillFlow.Start(m_CurrentPlayer.HeroCard.Card, play_log.Param[2], m_CurrentPlayer, play_log);
						}
						else if (play_log.Param[0] == 3)
						{
							int index = play_log.Param[1];
							m_SkillFlow.Start(m_CurrentPlayer.CharacterCard[index].Card, play_log.Param[2], m_CurrentPlayer, play_log);
						}

						// Once the skill ends, BATTLE_SKILL_END returns here through m_NextState.
						m_State = STATE.BATTLE_SKILL_WAIT;
						m_NextState = STATE.SELECT_WAITING;
						break;

					// 進化カード
					case PlayLogInfo.TYPE.EVOLUTION:
						// Evolution and cooperation restart the clock that was just stopped, so
						// time keeps running while their flows play.
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
						m_SkillFlow.EvolutionStart(m_CurrentPlayer.HeroCard.Card, m_CurrentPlayer, play_log);
						m_State = STATE.BATTLE_SKILL_WAIT;
						m_NextState = STATE.SELECT_WAITING;
						break;

					// 協力コード
					case PlayLogInfo.TYPE.COOPERATION:
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
						m_SkillFlow.CooperationStart(m_CurrentPlayer.HeroCard.Card, m_CurrentPlayer, play_log);
						m_State = STATE.BATTLE_SKILL_WAIT;
						m_NextState = STATE.SELECT_WAITING;
						break;

					// 戦闘フェーズ終了
					case PlayLogInfo.TYPE.BATTLE_END:
						// BATTLE_END, which AttackSelectLog writes when no attack or target card
						// exists, ends the phase with m_NextPhase as it currently stands.
						m_State = STATE.END;
						break;

					// その他
					default:
						CommonPlayLogSetting(play_log);
						break;
					}
				}
				break;

			// 戦闘フェーズのスキル
			case STATE.BATTLE_SKILL:
				// 自動発動スキルを確認
				if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
				{
					// あれば発動
					ClearHintFrame();
					// Hint frames are cleared at once, then AutoStart runs the skill that
					// CheckSkill found and BATTLE_SKILL_WAIT drives it to completion.
					m_SkillFlow.AutoStart();
					m_State = STATE.BATTLE_SKILL_WAIT;
				}
				else
				{
					// なければ次
					if (m_CurrentPlayer.IsOperationPlayer())
					{
						m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT, false);
					}
					else
					{
						m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
					}
					// Commits the candidate attack and target before leaving, so SELECT and
					// SELECT_CUT_IN work on the chosen pair; m_NextState is what Init or
					// ENERGY_DROP stored.
					SetCandidateAttackCard();
					m_State = m_NextState;
				}
				break;

			case STATE.BATTLE_SKILL_WAIT:
				// SkillFlow.Update returns true when its sequence is done, and End is called once
				// before moving on.
				if (m_SkillFlow.Update(this))
				{
					m_SkillFlow.End();
					m_State = STATE.BATTLE_SKILL_END;
				}
				break;

			case STATE.BATTLE_SKILL_END:
				// Candidates are committed again because a skill may have changed them, then the
				// cached Card and CardInfo pairs are refreshed. Unlike BATTLE_SKILL, this state
				// does not look for further automatic skills; it goes straight to m_NextState.
				SetCandidateAttackCard();
				
				// すぐに参照できるように参照を更新
				UpdateAttackParam();
				UpdateTargetParam();

				if (!m_StateInfo.IsPlayPlayer())
				{
					m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				}
				else
				{
					m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT, false);
				}

				m_State = m_NextState;
				m_TelopText = false;
				break;

			// 攻撃カード選択
			case STATE.SELECT:
				// チュートリアル
				if (IsTutorialDialog(-1))
				{
					// IsTutorialDialog holds this state while a tutorial dialog is open.
					break;
				}

				// 敵ターゲットの映像
				DSM.Play("SE", "25_TargetLockon");
				// Needs both m_AttackCard and m_TargetCard set; the arrow is placed and hidden,
				// and the lock-on animation is shown over the target instead.
				Field.Instance.m_TargetArrow.SetPos(m_AttackCard.transform.position, m_TargetCard.transform.position, false);
				Field.Instance.m_TargetArrow.ArrowEnable(false);
				Field.Instance.m_TargetAnim.SetRenderEnable(true, false);
				// The animation sits 5 units along negative z from the target card and copies its
				// rotation.
				Field.Instance.m_TargetAnim.transform.position = new Vector3(
						m_TargetCard.transform.position.x,
						m_TargetCard.transform.position.y,
						m_TargetCard.transform.position.z - 5.0f
					);
				Field.Instance.m_TargetAnim.transform.rotation = m_TargetCard.transform.rotation;		// 催促の回転で狂うので注意
				Field.Instance.m_TargetAnim.transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);
				// SELECT_CUT_IN waits for this animation to stop before loading the cut-in image.
				Field.Instance.m_TargetAnim.Play(80, 125, false);

				SetActiveChoice(false);
				m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				// ログを追加
				if (m_StateInfo.IsPlayPlayer())
				{
					// Only the play player records the selection here; the other side's choice has
					// come through the log.
					PlayLogInfo log = AttackSelectLog();
					PlayLog.Instance.AddLog(log);
				}
				Field.Instance.m_HandScrollList.End();

				// カードのステート
				m_CurrentPlayer.AttackCard.SetState(CardInfo.STATE.REST, true);
				m_CurrentPlayer.AttackCard.SetState(CardInfo.STATE.MOVE, true);
				SetNonAttack(false);
				SetNonTarget(false, null);
				
				// 補助カードのカットイン再生
				m_State = STATE.SELECT_CUT_IN;

				// テロップを消す
				if (m_State != STATE.SELECT && m_StateInfo.IsPlayPlayer())
				{
					SetTelopText(string.Empty);
					m_FieldUI.SetTelopWindowEnable(false);
					m_TelopText = false;
				}
				break;

			case STATE.SELECT_WAIT:
				//エネルギー解体
				if (!m_TelopText && m_StateInfo.IsPlayPlayer())
				{
					SetTelopText(StringTable.Instance.GetText("Phase_Main_01"));
					m_TelopText = true;
				}
				// The telop is shown once per entry, tracked by m_TelopText. CANCEL returns to
				// SELECT after hand and character cards settle; COMPLETE stops the clock and
				// continues to placement.
				EnergyPayFlow.ENERGY_PAY	flow_energy = m_EnergyPayFlow.Update(next, false);
				if ( flow_energy == EnergyPayFlow.ENERGY_PAY.CANCEL )
				{
					m_State = STATE.HAND_MOVE_WAIT;
					m_NextState = STATE.SELECT;
					m_TelopText = false;
				}
				else if ( flow_energy == EnergyPayFlow.ENERGY_PAY.COMPLETE )
				{
					// PVPのタイマーを一時的に停止
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					// CHARA_SET is the normal route; a card whose Type is "3" takes the
					// extra-ability route instead.
					m_State = STATE.CHARA_SET;
					m_TelopText = false;

					// エクストラカードならエクストラアビリティの発動確認
					if (m_SelectCard.Type == "3")
					{
						m_State = STATE.EXTRA_ENERGY_DROP;
					}
				}
				break;

			// エクストラアビリティの発動確認
			case STATE.EXTRA_ENERGY_DROP:
				// Also entered from BULLET_WAITING and BULLET_ENERGY, so m_SelectCard must already
				// be set when this runs.
				EnergyPayFlow.ENERGY_PAY	extra_flow_energy = m_EnergyPayFlow.Update(next, false);
				if ( extra_flow_energy == EnergyPayFlow.ENERGY_PAY.COMPLETE )
				{
					m_SelectCard.Position = CardInfo.POSITION.EXTRA;
					// EnergyDrop(true) sets m_State to EXTRA_MOVE, but the next line overrides it.
					// Example: with m_NeedEnergyNum 2 the phase parks in WAIT, with 0 it goes
					// straight to EXTRA_MOVE.
					PlayLogInfo ExtraLog = EnergyDrop(true);
					if (m_CurrentPlayer.IsOperationPlayer())
					{
						PlayLog.Instance.AddLog(ExtraLog);
					}
					m_State = m_NeedEnergyNum > 0 ? STATE.WAIT : STATE.EXTRA_MOVE;
					m_NextState = STATE.EXTRA_MOVE;
				}
				break;

			// エクストラカードの移動
			case STATE.EXTRA_MOVE:
				// CONTROL and SELECT are cleared and the card set moving before the extra skill
				// flow takes it over.
				m_SelectCard.SetState(CardInfo.STATE.CONTROL, false);
				m_SelectCard.SetState(CardInfo.STATE.SELECT, false);
				m_SelectCard.SetState(CardInfo.STATE.MOVE, true);
				m_ExtraSkillFlow.Init(this, m_StateInfo, m_SkillFlow, m_CurrentPlayer, m_TargetPlayer, m_CurrentPlayerType, m_SelectCard );
				m_State = STATE.EXTRA_SKILL_FLOW;
				break;

			case STATE.EXTRA_SKILL_FLOW:
				// 処理の終盤で操作
				if (m_ExtraSkillFlow.Update(next, false))
				{
					// When the extra flow reports done, m_IsExtraBullet decides the return:
					// blocker selection goes to BULLET or BULLET_WAITING, attack selection to
					// SELECT or SELECT_WAITING, by who operates the turn.
					m_TelopText = false;
					// ユーザーの操作かどうか
					if (m_CurrentPlayer.IsOperationPlayer())
					{
						m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT, false);
					}
					else
					{
						m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
					}

					// ブロッカー判定
					if (m_IsExtraBullet)
					{
						m_State = m_CurrentPlayer.IsOperationPlayer() ? STATE.BULLET : STATE.BULLET_WAITING;
					}
					else
					{
						m_State = m_CurrentPlayer.IsOperationPlayer() ? STATE.SELECT : STATE.SELECT_WAITING;
					}
				}
				break;

			// カード配置
			case STATE.CHARA_SET:
				{
					// Repeats until the energy flow reports COMPLETE again before the card is
					// placed.
					EnergyPayFlow.ENERGY_PAY	set_energy = m_EnergyPayFlow.Update(next, false);
					if ( set_energy == EnergyPayFlow.ENERGY_PAY.COMPLETE )
					{
						// 選択したカードを配置
						m_SelectCard.SetState(CardInfo.STATE.CONTROL, false);
						m_SelectCard.Position = CardInfo.POSITION.CHARACTER;
						// The new card takes the index after the last character, and PosNum counts
						// it on top of the list. Example: with 2 characters the new card gets
						// PosIndex 2 and every character gets PosNum 3.
						m_SelectCard.PosIndex = m_CurrentPlayer.CharacterCard.Count;
						m_SelectCard.PosNum = m_CurrentPlayer.CharacterCard.Count + 1;
						m_SelectCard.SetState(CardInfo.STATE.SELECT, false);
						m_SelectCard.SetState(CardInfo.STATE.MOVE, true);
						// ポジションを数えてフィールド自体すべてを更新
						for (int i = 0; i < m_CurrentPlayer.CharacterCard.Count; ++i)
						{
							m_CurrentPlayer.CharacterCard[i].PosNum = m_CurrentPlayer.CharacterCard.Count + 1;
							m_CurrentPlayer.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
						}

						// エフェクト再生
						EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard.Card.gameObject, m_SelectCard.Card.GetCardEffectRot(), 0.3f);
						DSM.PlayDelayed("SE", "18_cardset", 0.3f, false);

						// HAND_MOVE_WAIT holds until hand and character cards stop moving, then
						// ENERGY_DROP runs.
						m_State = STATE.HAND_MOVE_WAIT;
						m_NextState = STATE.ENERGY_DROP;
					}
					break;
				}

			// エネルギードロップ
			case STATE.ENERGY_DROP:
				// EnergyDrop builds the log entry for the payment; only the operating player
				// records it.
				PlayLogInfo energy_log = EnergyDrop(false);
				if (m_CurrentPlayer.IsOperationPlayer())
				{
					PlayLog.Instance.AddLog(energy_log);
				}
				// m_SelectCard is cleared here, so later states need a fresh selection before
				// reading it.
				m_SelectCard = null;
			
				// 待機状態に移行
				if (m_NeedEnergyNum > 0)
				{
					// With energy left to pay the phase parks in WAIT, which Update never leaves
					// by itself; otherwise BATTLE_SKILL checks for automatic skills caused by the
					// placement.
					m_State = STATE.WAIT;
				}
				else
				{
					m_State = STATE.BATTLE_SKILL;
				}
				// The return target depends on m_IsBulletBattle and on who operates the turn.
				// Example: a CPU placing during blocker selection returns to BULLET_WAITING.
				m_NextState = m_IsBulletBattle ?
					(m_CurrentPlayer.IsOperationPlayer() ? STATE.BULLET : STATE.BULLET_WAITING) :
					(m_CurrentPlayer.IsOperationPlayer() ? STATE.SELECT : STATE.SELECT_WAITING);
				break;

			// 演出 せり上がり
			case STATE.SELECT_CUT_IN:
				// Waits for the lock-on animation started in SELECT to finish.
				if (Field.Instance.m_TargetAnim.IsAnimPlaying())
				{
					break;
				}

				// 前回のカットイン画像を解放
				if (Field.Instance.m_CutInSprite != null)
				{
					// The previous cut-in sprite and its texture are unloaded before the next
					// load, so repeated attacks do not keep old assets in memory.
					Resources.UnloadAsset(Field.Instance.m_CutInSprite.texture);
					Resources.UnloadAsset(Field.Instance.m_CutInSprite);
				}

				Field.Instance.m_CutInSprite = null;
				// Example: an image ID "X_P" becomes "X", giving "image/cutin/Cutin_X" before
				// GetBuiltInFilePath. Resources.Load returns null when nothing is at the path, and
				// AttackCutInPlay then plays without swapping textures.
				string cut_in_image_id = m_CurrentPlayer.AttackCard.ImageID;
				cut_in_image_id = cut_in_image_id.Replace("_P", string.Empty);
				string cut_in_res_path = StringTable.Instance.GetBuiltInFilePath("image/cutin/Cutin_" + cut_in_image_id);
				Field.Instance.m_CutInSprite = Resources.Load<Sprite>(cut_in_res_path);
				// Loading and playing are split over two calls: this state loads, and
				// SELECT_CUT_IN_LOAD plays.
				m_State = STATE.SELECT_CUT_IN_LOAD;
				break;

			case STATE.SELECT_CUT_IN_LOAD:
				AttackCutInPlay(m_CurrentPlayer.AttackCard, Field.Instance.m_CutInSprite);
				SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

				m_State = STATE.SELECT_END;
				break;

			case STATE.SELECT_END:
				// Waits for the cut-in animation, then hides it and shows the battle area.
				if (Field.Instance.m_CutInAnim.IsAnimPlaying())
				{
					break;
				}
				Field.Instance.m_CutInAnim.SetRenderEnable(false, false);
				Field.Instance.m_OldBulletArea.SetActive(true);

				// When IsPlayPlayer is true the attacker's power goes to frame 0 and the target's
				// to frame 1; otherwise the two swap.
				if (m_StateInfo.IsPlayPlayer())
				{
					Field.Instance.m_BattleAreaFramePower[0].SetNumber(m_AttackCardInfo.Power);
					Field.Instance.m_BattleAreaFramePower[1].SetNumber(m_TargetCardInfo.Power);
				}
				else
				{
					Field.Instance.m_BattleAreaFramePower[1].SetNumber(m_AttackCardInfo.Power);
					Field.Instance.m_BattleAreaFramePower[0].SetNumber(m_TargetCardInfo.Power);
				}

				Field.Instance.BattleAreaFrameAlpha(0.0f);
				Field.Instance.m_BattleAreaFrame[0].SetActive(true);
				Field.Instance.m_BattleAreaFrame[1].SetActive(true);

				// Fades both battle area frames from alpha 0 to 1 over 0.5 seconds; the tween is
				// tied to m_OldBulletArea's game object.
				LeanTween.value(Field.Instance.m_OldBulletArea.gameObject, 0.0f, 1.0f, 0.5f)
					.setEase(LeanTweenType.easeOutExpo)
					.setOnUpdate(Field.Instance.BattleAreaFrameAlpha);

				// The totals start from the attacking card; BulletPlace later adds each blocker's
				// ComboPower to AttackTotalPower.
				m_CurrentPlayer.AttackTotalPower = m_AttackCardInfo.Power;
				m_CurrentPlayer.AttackStrike = m_AttackCardInfo.Strike;	// ストライク値を反映
				m_CurrentPlayer.TargetTotalPower = m_TargetCardInfo.Power;
				// With combo skip on, the phase ends into EFFECT instead of RESULT; later branches
				// may still replace this with RESULT.
				m_NextPhase = Setting.Instance.m_IsComboSkip ? StateInfo.PHASE.EFFECT : StateInfo.PHASE.RESULT;

				m_State = STATE.COUNTER_ATTACK_SKILL_START;
				break;

			// カウンタースキルフロー
			case STATE.COUNTER_ATTACK_SKILL_START:
				// The counter flow is started with COUNTER_TYPE.ATTACK for the current and target
				// players.
				m_CounterSkillFlow.Start(this, m_SkillFlow, m_StateInfo, DefaultCounterBase.COUNTER_TYPE.ATTACK, m_CurrentPlayer, m_TargetPlayer);
				m_State = STATE.COUNTER_ATTACK_SKILL;
				break;

			case STATE.COUNTER_ATTACK_SKILL:
				// Any finish state other than NONE ends the flow; m_IsOutsideFlow is reset and
				// automatic attack skills are checked next.
				if (m_CounterSkillFlow.Update(next) != CounterSkillFlow.FINISH_STATE.NONE)
				{
					PhaseBase.m_IsOutsideFlow = false;
					// ユーザーもしくはアクションによって攻撃カードが発生しないとき
					if (m_CurrentPlayer.ReqAttackInvalid)
					{
						// バトル失効
						m_State = STATE.ATTACK_SKILL_START;
					}
					else
					{
						// 次のフローへ移行
						m_State = STATE.ATTACK_SKILL_START;
					}
				}
				break;

			// ブロッカー判定のスタート
			case STATE.BLOCKER_SKILL_START:
				// Set before starting so the blocker skill flow runs once per phase;
				// ATTACK_SKILL_END reads it to go straight to blocker selection on later passes.
				m_IsBlockerCheck = true;
				m_BlockerSkillFlow.Start(this, m_SkillFlow, m_StateInfo, m_CurrentPlayer, m_TargetPlayer);
				m_State = STATE.BLOCKER_SKILL;
				break;

			case STATE.BLOCKER_SKILL:
				if (m_BlockerSkillFlow.Update(next) != BlockerSkillFlow.FINISH_STATE.NONE)
				{
					PhaseBase.m_IsOutsideFlow = false;
					// With combo skip the blocker selection is skipped; otherwise the phase cut-in
					// and selection follow, and IsCombo and IsBattleChange are set on the shared
					// state info.
					if ( Setting.Instance.m_IsComboSkip )
					{
						m_State = STATE.BULLET_END;
					}
					else
					{
						m_State = STATE.BULLET_TELOP;
						m_StateInfo.IsCombo = true;
						m_StateInfo.IsBattleChange = true;
					}
				}
				break;

			// 攻撃スキルフロー
			case STATE.ATTACK_SKILL_START:
				// 自動発動スキルを確認
				if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
				{
					// あれば発動
					m_SkillFlow.AutoStart();
					// A skill found by CheckSkill runs in ATTACK_SKILL; that state is also reused
					// for skills started during blocker selection, which then leave through
					// ATTACK_SKILL_END.
					m_State = STATE.ATTACK_SKILL;
				}
				else
				{
					// なければ次へ
					m_State = STATE.ATTACK_SKILL_END;
				}
				break;

			case STATE.ATTACK_SKILL:
				if (m_SkillFlow.Update(this))
				{
					m_SkillFlow.End();
					m_State = STATE.ATTACK_SKILL_END;
				}
				break;

			case STATE.ATTACK_SKILL_END:
				// すぐに参照できるように参照を更新
				UpdateAttackParam();
				UpdateTargetParam();

				// ユーザーもしくはアクションによって攻撃カードが発生しないとき
				if (m_CurrentPlayer.AttackCard == null ||
					m_CurrentPlayer.TargetCard == null)
				{
					// An absent attack or target card, caused by a skill or user action, marks the
					// attack invalid; the flag may also have been set earlier.
					m_CurrentPlayer.ReqAttackInvalid = true;
				}

				// スキル系で攻撃カードが消失した場合
				if (m_CurrentPlayer.ReqAttackInvalid)
				{
					// An invalid attack hides the arrow and battle frames and ends the phase into
					// RESULT.
					Field.Instance.m_TargetArrow.ArrowEnable(false);
					Field.Instance.m_BattleAreaFrame[0].SetActive(false);
					Field.Instance.m_BattleAreaFrame[1].SetActive(false);
					m_State = STATE.END;
					m_NextPhase = StateInfo.PHASE.RESULT;
					m_TelopText = false;

					break;
				}

				// On the first pass m_IsBlockerCheck is false and the blocker skill flow runs.
				// Later passes, after a blocker is placed or a skill is used during selection, go
				// straight back to blocker selection, or to BULLET_END with combo skip.
				if (m_IsBlockerCheck)
				{
					if (Setting.Instance.m_IsComboSkip)
					{
						m_State = STATE.BULLET_END;
					}
					else
					{
						m_State = STATE.BULLET_TELOP;

						// コンボダウンカット
						m_StateInfo.IsCombo = true;
						m_StateInfo.IsBattleChange = true;
					}
				}
				else
				{
					m_State = STATE.BLOCKER_SKILL_START;
				}
				m_TelopText = false;
				break;

			// ブロッカー判定テロップ開始
			case STATE.BULLET_TELOP:
				// 海賊の胡椒とロールバック対策を一旦強制更新しておく
				for (int i = 0; i < m_CurrentPlayer.HandCard.Count; ++i)
				{
					// Every hand and character card of both players is flagged for a parameter
					// refresh before blocker selection begins.
					m_CurrentPlayer.HandCard[i].IsUpdateParam = true;
				}
				for (int i = 0; i < m_CurrentPlayer.CharacterCard.Count; ++i)
				{
					m_CurrentPlayer.CharacterCard[i].IsUpdateParam = true;
				}
				for (int i = 0; i < m_TargetPlayer.HandCard.Count; ++i)
				{
					m_TargetPlayer.HandCard[i].IsUpdateParam = true;
				}
				for (int i = 0; i < m_TargetPlayer.CharacterCard.Count; ++i)
				{
					m_TargetPlayer.CharacterCard[i].IsUpdateParam = true;
				}

				// バトルフェイズカットインが過去に入っていなければ
				if (!m_StateInfo.IsBattleFlag)
				{
					// The phase cut-in text plays only while IsBattleFlag is unset, so later
					// passes through BULLET_TELOP skip it.
					m_FieldUI.PhaseCutInTextStart(StringTable.Instance.GetText("Phase_Attack"), StringTable.Instance.GetText("Phase_Attack_Sub"), m_CurrentPlayerType);
					m_StateInfo.IsBattleFlag = true;
				}

				m_State = STATE.BULLET_TELOP_WAIT;
				break;

			case STATE.BULLET_TELOP_WAIT:
				// Once the cut-in text finishes, the operating player gets touch selection and the
				// other side gets log reading.
				if (m_FieldUI.IsCutInTextFinish())
				{
					// ユーザーの操作かどうか
					if (m_CurrentPlayer.IsOperationPlayer())
					{
						m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT, false);
						m_State = STATE.BULLET;
					}
					else
					{
						m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
						m_State = STATE.BULLET_WAITING;
					}
				}
				break;

			// ブロッカー判定カード選択思考ルーチン
			case STATE.BULLET_WAITING:
				if (!Setting.Instance.m_IsPvp)
				{
					// Mirrors SELECT_WAITING with the blocker thinking routine; one decision
					// arrives as one log entry per frame.
					PlayLogInfo auto_log = Field.Instance.m_ThinkingRoutineManager.ThinkingBullet(m_CurrentPlayer, m_SkillFlow);
					if (auto_log != null)
					{
						PlayLog.Instance.AddLog(auto_log);
					}
				}
				if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
				}
				// ログから更新
				PlayLogInfo bullet_play_log = PlayLog.Instance.GetLog();
				if (bullet_play_log != null)
				{
					// 時間を停止
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					// Both route flags are cleared for each new decision, so a placement sets only
					// the one that applies.
					m_IsExtraBullet = false;
					m_IsBulletBattle = false;

					// 頭のタイプで判定
					switch (bullet_play_log.LogType)
					{
					// 追加ターゲット
					case PlayLogInfo.TYPE.BATTLE_SELECT:
						if (bullet_play_log.Param[0] == 2)
						{
							// Param[0] 2 takes HandCard[Param[1]], the layout EnergyDrop writes;
							// InitCombo returns the energy still to pay. A Type "3" card takes the
							// extra route; others are placed through CHARA_SET, with
							// m_IsBulletBattle bringing them back to blocker selection.
							int target_index = bullet_play_log.Param[1];
							m_SelectCard = m_CurrentPlayer.HandCard[target_index];
							m_NeedEnergyNum = m_EnergyPayFlow.InitCombo(this, m_CurrentPlayer, m_CurrentPlayerType, m_CurrentPlayer.HandCard[target_index], m_CurrentPlayer.HandCard[target_index].Card, false, bullet_play_log);

							// エクストラカードの配置か
							if (m_SelectCard.Type == "3")
							{
								m_IsExtraBullet = true;
								m_State = STATE.EXTRA_ENERGY_DROP;
							}
							else
							{
								m_IsBulletBattle = true;
								m_State = STATE.HAND_MOVE_WAIT;
								m_NextState = STATE.CHARA_SET;
							}
						}
						break;

					// ブロッカー判定
					case PlayLogInfo.TYPE.BATTLE_BULLET:
						// ターゲットが入っていない場合は直接終了
						if (bullet_play_log.Param[0] != 0)
						{
							// Param[0] 2 selects from hand and 3 from characters, both by
							// Param[1]; 0 goes straight to BULLET_END.
							if (bullet_play_log.Param[0] == 2)
							{
								m_SelectCard = m_CurrentPlayer.HandCard[bullet_play_log.Param[1]];
							}
							else if (bullet_play_log.Param[0] == 3)
							{
								m_SelectCard = m_CurrentPlayer.CharacterCard[bullet_play_log.Param[1]];
							}

							// The matching Card object is found by UID in m_CardList; if several
							// match the last one wins, and it stays null if none match.
							Card tmp_card = null;
							for (int i = 0; i < m_CardList.Count; ++i)
							{
								if (m_CardList[i].GetCardInfo(false).UID == m_SelectCard.UID)
								{
									tmp_card = m_CardList[i];
								}
							}
							m_BulletCard = tmp_card;
							m_NeedEnergyNum = m_EnergyPayFlow.InitCombo(this, m_CurrentPlayer, m_CurrentPlayerType, m_SelectCard, tmp_card, false, bullet_play_log);
							// As with a tap, the card moves first and energy is paid in
							// BULLET_ENERGY.
							m_State = STATE.BULLET_MOVE_WAIT;
							m_NextState = STATE.BULLET_ENERGY;
						}
						else
						{
							m_State = STATE.BULLET_END;
						}
						break;

					// スキル
					case PlayLogInfo.TYPE.ACTIVATED_SKILL:
						// ユーザーが発動したスキルを発動
						if (bullet_play_log.Param[0] == 4)
						{
							// Same owner rule as SELECT_WAITING: Param[0] 4 is the hero card and 3
							// is CharacterCard[Param[1]].
							m_SkillFlow.Start(m_CurrentPlayer.HeroCard.Card, bullet_play_log.Param[2], m_CurrentPlayer, bullet_play_log);
						}
						else if (bullet_play_log.Param[0] == 3)
						{
							int index = bullet_play_log.Param[1];
							m_SkillFlow.Start(m_CurrentPlayer.CharacterCard[index].Card, bullet_play_log.Param[2], m_CurrentPlayer, bullet_play_log);
						}

						// スキル再生が終了するまで待つ
						m_State = STATE.ATTACK_SKILL;
						m_NextState = STATE.BULLET_WAITING;
						break;

					// 進化カード
					case PlayLogInfo.TYPE.EVOLUTION:
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
						m_SkillFlow.EvolutionStart(m_CurrentPlayer.HeroCard.Card, m_CurrentPlayer, bullet_play_log);

						// スキル再生が終了するまで待つ
						m_State = STATE.ATTACK_SKILL;
						m_NextState = STATE.BULLET_WAITING;
						break;

					// 協力コード
					case PlayLogInfo.TYPE.COOPERATION:
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
						m_SkillFlow.CooperationStart(m_CurrentPlayer.HeroCard.Card, m_CurrentPlayer, bullet_play_log);

						// スキル再生が終了するまで待つ
						m_State = STATE.ATTACK_SKILL;
						m_NextState = STATE.BULLET_WAITING;
						break;

					// その他
					default:
						CommonPlayLogSetting(bullet_play_log);
						break;
					}
				}
				break;

			// ブロッカー判定カード選択
			case STATE.BULLET:
				// チュートリアル
				if (IsTutorialDialog(-1))
				{
					break;
				}

				// On first entry the telop text depends on whether the target is a hero, and hint
				// frames mark usable cards; m_TelopText keeps this from repeating every frame.
				if (!m_TelopText && m_StateInfo.IsPlayPlayer())
				{
					SetTelopText(StringTable.Instance.GetText(m_TargetCardInfo != null && m_TargetCardInfo.Position == CardInfo.POSITION.HERO ? "Phase_Attack_01" : "Phase_Attack_00"));
					m_FieldUI.SetTelopWindowEnable(true);
					UpdateBulletHintFrame(m_CurrentPlayer, true);
					m_TelopText			= true;

					m_IsExtraBullet		= false;
					m_IsBulletBattle	= false;
				}

				// 時間が動いていない場合は再生する
				if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
				}

				// 手札がWAIT状態かどうかを見てWAIT状態ならもとに戻すようにする
				if (!Field.Instance.m_HandScrollList.IsHandWait())
				{
					// The hand scroll list is restarted whenever it is not waiting, including
					// after an earlier End call.
					Field.Instance.m_HandScrollList.Start(m_CardList, m_CurrentPlayerType, true);
				}

				// タッチ情報を取得
				TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);

				// Began records a drag candidate, Moved turns it into a drag past a threshold, and
				// Ended or None completes a tap selection.
				switch (touch_info.state)
				{
				case TouchScreen.TouchState.Began:
					// 下のレイヤーで操作がないかを確認
					Card touch_bgcard = GetTouchCard(touch_info.pos);
					if (touch_bgcard != null)
					{
						CardInfo info = touch_bgcard.GetCardInfo(false);

						// 裏向きのカードでないか確認
						if (IsOpenCard(info))
						{
							// チョイス表示はオープンでも表示
							SetChoice(touch_bgcard, false);

							// 攻撃カード
							if (m_CurrentPlayer.AttackCard != null && m_CurrentPlayer.AttackCard.UID == info.UID)
							{
								// The attacking card itself cannot become a blocker.
								break;
							}

							// ブロッカー判定にできないステート
							if (info.IsState(CardInfo.STATE.TU_NON_BULLET))
							{
								break;
							}

							// フィールドの幻影秘密結社とかドロップ以外
							if (info.PlayerID == m_StateInfo.GetCurrentPlayerID() &&
								!info.IsState(CardInfo.STATE.REST) && 
								!info.IsState(CardInfo.STATE.PRESSURE) && 
								!info.IsState(CardInfo.STATE.DIM) && 
								!info.IsState(CardInfo.STATE.FIELD) && 
								info.Position == CardInfo.POSITION.CHARACTER)
							{
								// Only the current player's own field characters that are not
								// rested, pressured, dimmed or FIELD can be dragged. The start
								// point is the touch projected to the card's depth from the
								// camera.
								m_DragCard = touch_bgcard;
								m_StartTouchPos = m_MainCamera.ScreenToWorldPoint(new Vector3(
											touch_info.pos.x,
											touch_info.pos.y,
											System.Math.Abs(m_MainCamera.transform.position.z - m_DragCard.transform.position.z)
										));

								m_IsTouch = true;
							}
						}
					}
					break;

				case TouchScreen.TouchState.Moved:
					 // A drag starts only while the finger is still over the same card and has
					 // moved more than 5 world units from the start; the card is then lifted to
					 // the SelectCard sorting layer and the BattleTop layer.
					 if (m_IsTouch && m_DragCard != null)
					 {
						// ワールド空間の座標に変換
						Vector3 vec = m_MainCamera.ScreenToWorldPoint(new Vector3(
										touch_info.pos.x,
										touch_info.pos.y,
										System.Math.Abs(m_MainCamera.transform.position.z - m_DragCard.transform.position.z)
									));
						Vector3 dgs_vec = vec - m_StartTouchPos;

						Card select_card = GetTouchCard(touch_info.pos);
						if (select_card != null && select_card.Info.UID == m_DragCard.Info.UID && dgs_vec.magnitude > 5.0f )
						{
							m_DragCard = select_card;
							 
							m_DragCard.Info.SetState(CardInfo.STATE.NON_SELECT, true);
							m_DragCard.SetSortingLayer("SelectCard");
							m_DragCard.SetLayer(LayerMask.NameToLayer("BattleTop"));
							m_DragCard.Info.SetState(CardInfo.STATE.CONTROL, true);
							m_DragStartPos = m_DragCard.transform.position;
							SetActiveChoice(false);
							m_IsDragCard = true;
							m_State = STATE.BULLET_DRAG;
						}
					 }
					 break;

				case TouchScreen.TouchState.None:
				case TouchScreen.TouchState.Ended:
					{
						// On Ended the card under the finger is used; on None the card dragged
						// from the hand scroll list is used.
						Card select_card = (touch_info.state == TouchScreen.TouchState.None) ? Field.Instance.m_HandScrollList.GetDragCard() : GetTouchCard(touch_info.pos);
						if (select_card != null)
						{
							CardInfo info = select_card.GetCardInfo(false);
							if (IsOpenCard(info))
							{
								// チョイス表示はオープンでも表示
								SetChoice(select_card, false);
							}

							bool is_select = false;
							// A card is usable when it belongs to the current player, is
							// selectable and is not the attack card.
							if (info.PlayerID == m_StateInfo.GetCurrentPlayerID() &&
								info.IsSelectable())
							{
								// 攻撃カードで無い
								if (m_AttackCardInfo == null || (m_AttackCardInfo != null && m_AttackCardInfo.UID != info.UID))
								{
									is_select = true;
									switch (info.Position)
									{
									case CardInfo.POSITION.CHARACTER:
									case CardInfo.POSITION.HAND:
										// A tap that IsSkillTap accepts selects no blocker here.
										if (IsSkillTap(touch_info, info))
										{
											break;
										}

										// ブロッカー判定にできないステート
										if (info.IsState(CardInfo.STATE.TU_NON_BULLET))
										{
											break;
										}

										// フィールドの幻影秘密結社とかドロップ以外
										if (!info.IsState(CardInfo.STATE.REST) &&
											!info.IsState(CardInfo.STATE.PRESSURE) &&
											!info.IsState(CardInfo.STATE.FIELD))
										{
											SetActiveChoice(false);
											UpdateBulletHintFrame(m_CurrentPlayer, false);
											// Selection ends hand scrolling and sets up payment,
											// with m_NeedEnergyNum holding the remaining cost; the
											// card moves first, then BULLET_ENERGY collects the
											// energy.
											m_SelectCard							= info;
											Field.Instance.m_HandScrollList.End();

											m_BulletCard = select_card;
											DSM.Play("SE", "15_cardmove");
											m_NeedEnergyNum = m_EnergyPayFlow.InitCombo(this, m_CurrentPlayer, m_CurrentPlayerType, info, m_BulletCard, false, null);
											m_State = STATE.BULLET_MOVE_WAIT;
											m_NextState = STATE.BULLET_ENERGY;
										}
										break;

									// ドロップ
									case CardInfo.POSITION.DROP:
										// The drop list opens only when no shared UI state is
										// active, and m_CommonState then blocks a second opening.
										if (m_CommonState == COMMON_STATE.NONE)
										{
											SetActiveChoice(false);
											if (Field.Instance.m_CardListView.In(this, m_CurrentPlayer, Defines.PLAYER.PLAY, CardInfo.POSITION.DROP))
											{
												m_CommonState = COMMON_STATE.LIST_VIEW;
											}
										}
										break;
									}
								}
							}

							// ドロップ
							if (!is_select && info.Position == CardInfo.POSITION.DROP)
							{
								// Any drop card not taken by the branch above opens the list for
								// the ENEMY_1 side.
								if (m_CommonState == COMMON_STATE.NONE)
								{
									SetActiveChoice(false);
									if (Field.Instance.m_CardListView.In(this, m_CurrentPlayer, Defines.PLAYER.ENEMY_1, CardInfo.POSITION.DROP))
									{
										m_CommonState = COMMON_STATE.LIST_VIEW;
									}
								}
							}
						}
					}

					// Every release resets the scroll list's selection and the drag bookkeeping,
					// whatever was tapped.
					Field.Instance.m_HandScrollList.SelectReset();
					m_IsTouch = false;
					m_DragCard = null;
					break;
				}

				// 次へボタンが押されたら終了
				if (next && m_State == STATE.BULLET)
				{
					// The next button ends selection only if this call has not already moved to
					// another state; the play player logs a BATTLE_BULLET entry whose parameters
					// are left as PlayLogInfo creates them.
					SetActiveChoice(false);
					UpdateBulletHintFrame(m_CurrentPlayer, false);
					m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
					Field.Instance.m_HandScrollList.End();
					// ログを追加
					if (m_StateInfo.IsPlayPlayer())
					{
						PlayLogInfo log = BulletEndLog();
						PlayLog.Instance.AddLog(log);
					}

					// 時間を停止
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					m_State = STATE.BULLET_END;
				}

				// テロップを消す
				if (m_State != STATE.BULLET && m_StateInfo.IsPlayPlayer())
				{
					// Leaving BULLET for any reason hides the telop, so it is shown again on the
					// next entry.
					SetTelopText(string.Empty);
					m_FieldUI.SetTelopWindowEnable(false);
					m_TelopText = false;
				}
				break;

			// ブロッカー判定カード選択ドラッグ処理
			case STATE.BULLET_DRAG:
				// タッチ情報を取得
				TouchScreen.TouchInfo drag_info = TouchScreen.Instance.GetTouchInfo(0);
				TouchScreen.TouchState bullet_touch_no = drag_info.state;

				switch (bullet_touch_no)
				{
				// カードドラッグ中
				case TouchScreen.TouchState.Moved:
					// ワールド空間の座標に変換
					Vector3 vec = m_MainCamera.ScreenToWorldPoint(new Vector3(
									drag_info.pos.x,
									drag_info.pos.y,
									System.Math.Abs(m_MainCamera.transform.position.z - m_DragCard.transform.position.z)
								));
					Vector3 dgs_vec = vec - m_DragStartPos;
					dgs_vec = new Vector3(dgs_vec.x, dgs_vec.y, -30.0f);		// Zは固定値にしておく。画面に対する距離ベクトルが変化しないようにするため

					// The card eases toward the finger, covering 24 × deltaTime of the remaining
					// gap per frame. Example: at 60 frames per second that is 0.4 of the gap each
					// frame.
					Vector3 move = ((m_DragStartPos + dgs_vec) - m_DragCard.transform.position) * (24.0f * Time.deltaTime);
					m_DragCard.transform.position += move;
					// NON_SELECT is set while dragging and cleared only while the touch is over
					// the ComboArea_Player object.
					m_DragCard.Info.SetState(CardInfo.STATE.NON_SELECT, true);

					// コンボエリアだったらいつものように移動する
					GameObject area = GetTouchObject(drag_info.pos, "ComboArea_Player");
					if (area != null)
					{
						m_DragCard.Info.SetState(CardInfo.STATE.NON_SELECT, false);
					}
					break;

				// 使えるカード
				default:
					// Any touch state other than Moved counts as a release.
					m_DragCard.SetLayer(LayerMask.NameToLayer("Default"));

					// A selectable card becomes the blocker exactly as a tap would; any other card
					// tweens back to its start position.
					if (m_DragCard.Info.IsSelectable())
					{
						m_DragCard.Info.SetState(CardInfo.STATE.CONTROL, false);
						SetActiveChoice(false);
						UpdateBulletHintFrame(m_CurrentPlayer, false);
						m_SelectCard = m_DragCard.GetCardInfo(false);
						Field.Instance.m_HandScrollList.End();
						m_BulletCard = m_DragCard;
						DSM.Play("SE", "15_cardmove");
						m_NeedEnergyNum = m_EnergyPayFlow.InitCombo(this, m_CurrentPlayer, m_CurrentPlayerType, m_SelectCard, m_BulletCard, false, null);
						m_IsTouch = false;
						m_State = STATE.BULLET_MOVE_WAIT;
						m_NextState = STATE.BULLET_ENERGY;
					}
					// 使えないカード
					else
					{
						MoveCard(m_DragCard, m_DragStartPos,
							() =>
							{
								// 移動終了後にコントロールを戻す
								m_DragCard.Info.SetState(CardInfo.STATE.CONTROL, false);
								m_State = STATE.BULLET;
							});
						// BULLET_DRAG_RET has no case in Update, so nothing runs until MoveCard's
						// callback sets BULLET again.
						m_State = STATE.BULLET_DRAG_RET;
					}
					break;
				}
				break;
			
			// ブロッカー判定カード選択終了
			case STATE.BULLET_END:
				// チュートリアル
				if (IsTutorialDialog(-1))
				{
					break;
				}

				// 反撃封じ、貼り付けは攻撃終了
				if (m_TargetPlayer.IsPressureDeffense)
				{
					// If the defending player has IsPressureDeffense, the phase ends into RESULT
					// instead of the phase set in SELECT_END.
					m_NextPhase = StateInfo.PHASE.RESULT;
				}

				m_State = STATE.END;
				break;

			// ブロッカー判定エネルギードロップ
			case STATE.BULLET_ENERGY:
				//エネルギー解体
				if (!m_TelopText && m_StateInfo.IsPlayPlayer())
				{
					SetTelopText(StringTable.Instance.GetText("Phase_Main_01"));
					m_TelopText = true;
				}

				// CANCEL sends the card back and returns to BULLET once cards settle; COMPLETE
				// either enters the extra route or places the card as a blocker.
				EnergyPayFlow.ENERGY_PAY flow_bullet_energy = m_EnergyPayFlow.Update(next, false);
				if (flow_bullet_energy == EnergyPayFlow.ENERGY_PAY.CANCEL)
				{
					m_State = STATE.BULLET_MOVE_WAIT;
					m_NextState = STATE.BULLET;
					m_TelopText = false;
				}
				else if (flow_bullet_energy == EnergyPayFlow.ENERGY_PAY.COMPLETE)
				{
					// エクストラか
					if (m_SelectCard.Type == "3")
					{
						m_State = STATE.EXTRA_ENERGY_DROP;
						m_IsExtraBullet = true;
					}
					else
					{
						// フィールドにカードを配置
						BulletPlace();

						// After placement BULLET_ENERGY_DROP logs the payment and attack skills
						// are checked again, which loops back to blocker selection.
						m_SelectCard = null;
						m_State = STATE.BULLET_MOVE_WAIT;
						m_NextState = STATE.BULLET_ENERGY_DROP;
						m_TelopText = false;
					}
				}
				break;

			// ブロッカー判定エネルギードロップ
			case STATE.BULLET_ENERGY_DROP:
				// ログを登録
				PlayLogInfo bullet_log = PhaseBase.BulletEnergyDrop(PlayLogInfo.TYPE.BATTLE_BULLET, m_StateInfo, m_CurrentPlayer, m_EnergyPayFlow);
				// BulletEnergyDrop builds the BATTLE_BULLET entry from the energy flow; only the
				// operating player records it.
				if (m_CurrentPlayer.IsOperationPlayer())
				{
					PlayLog.Instance.AddLog(bullet_log);
				}
				// A new blocker can trigger automatic attack skills, so each placement passes
				// through ATTACK_SKILL_START again.
				m_State = STATE.ATTACK_SKILL_START;
				break;

			// カード移動待ち
			case STATE.CARA_MOVE_WAIT:
				// Unlike the other move waits, this one also waits for the hero card to stop
				// moving.
				if (!IsCardMove(m_CurrentPlayer.CharacterCard) && !m_CurrentPlayer.HeroCard.IsState(CardInfo.STATE.MOVE))
				{
					m_State = m_NextState;
				}
				break;

			// 手札と押し出し戦闘に出たカード移動待ち
			case STATE.BULLET_MOVE_WAIT:
				// While cards slide, the arrow and lock-on animation follow the attack and target
				// cards.
				if (m_AttackCard != null && m_TargetCard != null)
				{
					Field.Instance.m_TargetArrow.SetPos(m_AttackCard.transform.position, m_TargetCard.transform.position, false);
					Field.Instance.m_TargetAnim.transform.position = new Vector3(
							m_TargetCard.transform.position.x,
							m_TargetCard.transform.position.y,
							m_TargetCard.transform.position.z - 5.0f
						);
				}

				if (!IsCardMove(m_CurrentPlayer.CharacterCard) && !IsCardMove(m_CurrentPlayer.HandCard))
				{
					m_State = m_NextState;
				}
				break;

			// プレイヤーの手札移動待ち
			case STATE.HAND_MOVE_WAIT:
				if (!IsCardMove(m_CurrentPlayer.HandCard) && !IsCardMove(m_CurrentPlayer.CharacterCard))
				{
					m_State = m_NextState;
				}
				break;

			case STATE.WAIT:
				// WAIT only keeps the arrow on the cards; Update never changes the state from
				// here.
				if (m_AttackCard != null && m_TargetCard != null)
				{
					Field.Instance.m_TargetArrow.SetPos(m_AttackCard.transform.position, m_TargetCard.transform.position, false);
					Field.Instance.m_TargetAnim.transform.position = new Vector3(
							m_TargetCard.transform.position.x,
							m_TargetCard.transform.position.y,
							m_TargetCard.transform.position.z - 5.0f
						);
				}
				break;

			// 遷移
			case STATE.END:
				// チュートリアル
				if (IsTutorialDialog(-1))
				{
					break;
				}

				// FINISH takes one more Update call before it reports the end.
				m_State = STATE.FINISH;
				break;

			// このフェーズを終了
			case STATE.FINISH:
				is_end = true;
				break;
			}

			// 表示の更新を行うべきならUpdate後の状態を見て実行
			// 同ステートでも行うのでここあたりで
			if (IsUpdateTargetArraw)
			{
				// Runs after the switch so a state change in this call shows at once; the arrow
				// moves here only for character-versus-character attacks. Clearing the flag makes
				// each request refresh once.
				UpdateAttackParam();
				UpdateTargetParam();
				
				// キャラ同士の攻撃の場合のみ矢印の位置を更新
				if (m_AttackCard != null && m_TargetCard != null &&
					m_AttackCard.Info.Position == CardInfo.POSITION.CHARACTER && m_TargetCard.Info.Position == CardInfo.POSITION.CHARACTER)
				{
					Field.Instance.m_TargetArrow.SetPos(m_AttackCard.transform.position, m_TargetCard.transform.position, false);
					Field.Instance.m_TargetAnim.transform.position = new Vector3(
							m_TargetCard.transform.position.x,
							m_TargetCard.transform.position.y,
							m_TargetCard.transform.position.z - 5.0f
						);
				}
				
				IsUpdateTargetArraw = false;
			}
			return is_end;
		}

		public override StateInfo.PHASE End()
		{
			// Clears the shared choice card, the cached infos and both route flags. Returns
			// m_NextPhase: END from Init, EFFECT or RESULT from SELECT_END, or RESULT from the
			// invalid-attack and pressure branches.
			PhaseBase.m_ChoiceCard = null;

			m_AttackCardInfo = null;
			m_TargetCardInfo = null;
			m_IsExtraBullet = false;
			m_IsBulletBattle = false;
			return m_NextPhase;
		}

		public override void Clear()
		{
			base.Clear();
		}

		/// <summary>
		/// 攻撃することができるかどうか
		/// </summary>
		private bool IsActiveCard()
		{
			// アクティブカードがあるかどうか
			if (!m_CurrentPlayer.HeroCard.IsState(CardInfo.STATE.HIDE) &&
				!m_CurrentPlayer.HeroCard.IsState(CardInfo.STATE.REST))
			{
				// True when the hero is neither hidden nor rested, or when any character is not
				// rested; with no characters only the hero check applies.
				return true;
			}
			for (int character_index = 0; character_index < m_CurrentPlayer.CharacterCard.Count; ++character_index)
			{
				if (!m_CurrentPlayer.CharacterCard[character_index].IsState(CardInfo.STATE.REST))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// ブロッカー判定が終わった
		/// </summary>
		private void BulletPlateComplete()
		{
			m_State = STATE.COUNTER_ATTACK_SKILL_START;
		}

		/// <summary>
		/// エナジーのクリック処理
		/// </summary>
		override public void EnergyClick(GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data)
		{
			// Energy viewing is allowed only in SELECT or BULLET, when not targeting, for the play
			// player and with no shared UI open.
			switch (m_State)
			{
			case STATE.SELECT:
			case STATE.BULLET:
				// ターゲットに入っていないカードで演出が動いていないならできる
				if (!m_IsTarget && IsPlayPlayer() && m_CommonState == COMMON_STATE.NONE)
				{
					// エネルギー閲覧
					EnergyListView(btn_obj);
				}
				break;
			}
		}
		override public void LifeClick(GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data)
		{
			switch (m_State)
			{
			case STATE.SELECT:
			case STATE.BULLET:
				// ターゲットに入っていないカードで演出が動いていないならできる
				if (!m_IsTarget && IsPlayPlayer())
				{
					// プレイヤー情報閲覧
					PlayerInfoView(btn_obj);
				}
				break;
			}
		}
		
		override public void SkillClick(GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data)
		{
			switch (m_State)
			{
			case STATE.SELECT:
			case STATE.BULLET:
				// ターゲットに入っていないカードで演出が動いていないならできる
				if (!m_IsTarget && IsPlayPlayer())
				{
					// Starts a player-chosen skill and saves the current state. From SELECT it
					// runs through BATTLE_SKILL_WAIT and BATTLE_SKILL_END back to SELECT; from
					// BULLET it runs through ATTACK_SKILL and ATTACK_SKILL_END, which route back
					// by m_IsBlockerCheck.
					UpdateBulletHintFrame(m_CurrentPlayer, false);
					SkillExecute(m_SkillFlow, m_CurrentPlayer);
					m_NextState = m_State;
					m_State = (m_State == STATE.SELECT) ? STATE.BATTLE_SKILL_WAIT : STATE.ATTACK_SKILL;
				}
				break;
			}
		}

		override public void EvolutionClick(GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data)
		{
			switch (m_State)
			{
			case STATE.SELECT:
			case STATE.BULLET:
				// ターゲットに入っていないカードで演出が動いていないならできる
				if (!m_IsTarget && IsPlayPlayer())
				{
					// Same state routing as SkillClick, driving the evolution flow instead.
					UpdateBulletHintFrame(m_CurrentPlayer, false);
					EvolutionExecute(m_SkillFlow, m_CurrentPlayer);
					m_NextState = m_State;
					m_State = (m_State == STATE.SELECT) ? STATE.BATTLE_SKILL_WAIT : STATE.ATTACK_SKILL;
				}
				break;
			}
		}

		override public void CooperationClick(GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data)
		{
			switch (m_State)
			{
			case STATE.SELECT:
			case STATE.BULLET:
				// ターゲットに入っていないカードで演出が動いていないならできる
				if (!m_IsTarget && IsPlayPlayer())
				{
					// Same state routing as SkillClick, driving the cooperation flow instead.
					UpdateBulletHintFrame(m_CurrentPlayer, false);
					CooperationExecute(m_SkillFlow, m_CurrentPlayer);
					m_NextState = m_State;
					m_State = (m_State == STATE.SELECT) ? STATE.BATTLE_SKILL_WAIT : STATE.ATTACK_SKILL;
				}
				break;
			}
		}

		//--------------------------------------------------
		// プレイログ

		/// <summary>
		/// CPUモードログ判定選択ログ
		/// </summary>
		private PlayLogInfo AttackSelectLog()
		{
			// Param[0] to Param[3] hold the attacker's position and index, then the target's
			// position and index; if either card is absent the entry becomes BATTLE_END, which
			// SELECT_WAITING turns into END.
			PlayLogInfo log = new PlayLogInfo(m_StateInfo);

			// 攻撃、被攻撃カードが潰れた場合はバトル終了のログにする
			if (m_AttackCardInfo != null && m_TargetCardInfo != null)
			{
				log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
				log.Param[0]	= (int)m_AttackCardInfo.Position;
				log.Param[1]	= m_AttackCardInfo.PosIndex;
				log.Param[2]	= (int)m_TargetCardInfo.Position;
				log.Param[3]	= m_TargetCardInfo.PosIndex;
			}
			else
			{
				log.LogType = PlayLogInfo.TYPE.BATTLE_END;
			}
			return log;
		}

		/// <summary>
		/// CPUモードログ作成
		/// 判定フェーズの終了
		/// </summary>
		private PlayLogInfo BulletEndLog()
		{
			// Only the type is set; no blocker fields are written.
			PlayLogInfo log = new PlayLogInfo(m_StateInfo);
			log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;

			return log;
		}

		//--------------------------------------------------

		/// <summary>
		/// バトルステージでのSelect開始時のエネルギードロップ
		/// </summary>
		/// <param name="is_extra">エクストラカードの判定カードの配置かどうか</param>
		private PlayLogInfo EnergyDrop(bool is_extra)
		{
			// Param[0] is fixed to 2, the value BULLET_WAITING reads as a hand card, before
			// CommonEnergyDrop fills in the rest for BATTLE_SELECT.
			PlayLogInfo log = new PlayLogInfo(m_StateInfo);
			log.Param[0] = 2;

			PhaseBase.CommonEnergyDrop(ref log, PlayLogInfo.TYPE.BATTLE_SELECT, m_CurrentPlayer, m_SelectCard, m_EnergyPayFlow, is_extra);
			// For the extra route m_State becomes EXTRA_MOVE, though EXTRA_ENERGY_DROP then
			// reassigns it. Otherwise m_NextState is chosen as in ENERGY_DROP, and a caller
			// already in WAIT is moved to BATTLE_SKILL.
			if (is_extra)
			{
				m_State = STATE.EXTRA_MOVE;
			}
			else
			{
				m_NextState = m_IsBulletBattle ?
					(m_CurrentPlayer.IsOperationPlayer() ? STATE.BULLET : STATE.BULLET_WAITING) :
					(m_CurrentPlayer.IsOperationPlayer() ? STATE.SELECT : STATE.SELECT_WAITING);

				// 何も残っていなければ二重でスキル処理を通さない
				if (m_State == STATE.WAIT)
				{
					m_State = STATE.BATTLE_SKILL;
				}
			}

			return log;
		}

		/// <summary>
		/// カードをフィールドに配置
		/// </summary>
		private void BulletPlace()
		{
			// is_cara is read before Position is overwritten with BULLET.
			bool is_cara = (m_SelectCard.Position == CardInfo.POSITION.CHARACTER);

			m_SelectCard.SetState(CardInfo.STATE.CONTROL, false);
			m_SelectCard.SetState(CardInfo.STATE.SELECT, false);

			// ブロッカー判定は必ず配置
			m_SelectCard.Position	= CardInfo.POSITION.BULLET;
			// Example: with 2 blockers already placed, the new one gets PosIndex 2, is added, and
			// the loop sets PosNum 3 on all three.
			m_SelectCard.PosIndex	= m_CurrentPlayer.BulletCard.Count;
			m_SelectCard.PosNum		= m_CurrentPlayer.BulletCard.Count + 1;
			m_SelectCard.SetState(CardInfo.STATE.MOVE, true);
			m_SelectCard.IsUpdateParam = true;
			m_CurrentPlayer.BulletCard.Add(m_SelectCard);

			// ポジションを数えてフィールド自体すべてを更新
			for (int i = 0; i < m_CurrentPlayer.BulletCard.Count; ++i)
			{
				m_CurrentPlayer.BulletCard[i].PosNum = m_CurrentPlayer.BulletCard.Count;
				m_CurrentPlayer.BulletCard[i].SetState(CardInfo.STATE.MOVE, true);
			}

			// キャラクターカードだったらキャラクターも訂正
			if (is_cara)
			{
				// Remaining field characters are renumbered from 0, skipping the moved card, and
				// PosNum counts one less than the list. Example: 4 characters with the second
				// moved give indices 0, 1, 2 and PosNum 3.
				int num = 0;
				for (int i = 0; i < m_CurrentPlayer.CharacterCard.Count; ++i)
				{
					if (m_CurrentPlayer.CharacterCard[i].Position == CardInfo.POSITION.CHARACTER)
					{
						m_CurrentPlayer.CharacterCard[i].PosIndex = num++;
						m_CurrentPlayer.CharacterCard[i].PosNum = m_CurrentPlayer.CharacterCard.Count - 1;
					}
				}
			}

			// The blocker's ComboPower is added to the attack total and the display tweens from
			// old to new. Example: 5000 plus 2000 animates to 7000.
			int beforePower					= m_CurrentPlayer.AttackTotalPower;
			m_CurrentPlayer.AttackTotalPower += m_SelectCard.ComboPower;
			Field.Instance.PowerParamUpdateTween((int)m_CurrentPlayerType, beforePower, m_CurrentPlayer.AttackTotalPower);
		}

		/// <summary>
		/// カードを移動アニメで移動する
		/// </summary>
		private void MoveCard(Card card, Vector3 returnPos, System.Action finishProc, float sec = Defines.DEFAULT_CARD_MOVE_TIME)
		{
			// Returns the card to the Card sorting layer, clears NON_SELECT and tweens position,
			// rotation and scale toward returnPos. The move tween's callback clears m_IsDragCard
			// and then runs finishProc when it is not null.
			card.SetSortingLayer("Card");
			card.Info.SetState(CardInfo.STATE.NON_SELECT, false);
			card.SetMoveTween(returnPos, sec, 0.0f, true,
				() =>
				{
					m_IsDragCard					= false;
					if (finishProc != null)
					{
						finishProc();
					}
				});
			card.SetRotateTween(card.GetPositionRotate(card.Info, returnPos), sec, 0.0f);
			card.SetScaleTween(card.GetPositionScale(card.Info), sec, 0.0f);
		}

		/// <summary>
		/// システム側で配置を自動的に変更
		/// </summary>
		private void ChangeBattleFormation()
		{
		}

		/// <summary>
		/// 攻撃確定の演出カットイン再生
		/// </summary>
		private void AttackCutInPlay(CardInfo info, Sprite cut_in_sprite)
		{
			// 演出の差し込むパーツを見つける
			Texture cut_tex = cut_in_sprite != null ? cut_in_sprite.texture : null;

			// Each part whose resource name contains "Cut_ST1-01F" gets a new copy of its material
			// with the cut-in texture and UVs over the full texture; with no sprite loaded the
			// parts stay as they are.
			SsSprite cut_sprite = Field.Instance.m_CutInAnim.GetSsSprite();
			SsPart[] parts = cut_sprite.GetParts();
			for (int i = 0; i < parts.Length; ++i)
			{
				if (parts[i] == null)						continue;
				if (parts[i]._res == null)					continue;

				if (cut_tex != null && parts[i]._res.Name.Contains("Cut_ST1-01F"))
				{
					Material m = new Material(parts[i].GetMaterial());
					m.SetTexture("_MainTex", cut_tex);
					parts[i].ChangeMaterial(m);
					parts[i].SetUVs(0, 0, cut_tex.width, cut_tex.height, cut_tex.width, cut_tex.height);
				}
			}

			// ResetPlay restarts the animation, and SELECT_END waits for it to stop.
			Field.Instance.m_CutInAnim.SetRenderEnable(true, false);
			Field.Instance.m_CutInAnim.ResetPlay(false);
			DSM.Play("SE", "57_AttackCutin");
		}

		/// <summary>
		/// 攻撃カードのパラメータを更新
		/// </summary>
		private void UpdateAttackParam()
		{
			// Caches the Card and its Info for the player's attack card, or sets both to null when
			// there is none.
			if (m_CurrentPlayer.AttackCard == null)
			{
				m_AttackCard = null;
				m_AttackCardInfo = null;
			}
			else
			{
				m_AttackCard = m_CurrentPlayer.AttackCard.Card;
				m_AttackCardInfo = m_AttackCard.Info;
			}
		}

		/// <summary>
		/// ターゲットカードのパラメータを更新
		/// </summary>
		private void UpdateTargetParam()
		{
			// Same as UpdateAttackParam, for the player's target card.
			if (m_CurrentPlayer.TargetCard == null)
			{
				m_TargetCard = null;
				m_TargetCardInfo = null;
			}
			else
			{
				m_TargetCard = m_CurrentPlayer.TargetCard.Card;
				m_TargetCardInfo = m_TargetCard.Info;
			}
		}

		/// <summary>
		/// 選択可能なカードの枠表示
		/// </summary>
		private void UpdateAttackHintFrame(Player player, bool enable)
		{
			// Every hand card is undimmed and every hand and character card is flagged for refresh
			// before frames are handed out.
			for (int i = 0; i < player.HandCard.Count; ++i)
			{
				player.HandCard[i].SetState(CardInfo.STATE.DIM, false);
				player.HandCard[i].IsUpdateParam = true;
			}
			for (int i = 0; i < player.CharacterCard.Count; ++i)
			{
				player.CharacterCard[i].IsUpdateParam = true;
			}

			if (enable)
			{
				// Frames come from the pooled Field.Instance.m_HintFrame array in hint_index order
				// and are parented to each eligible card, so the pool needs at least as many
				// frames as there are eligible cards.
				int hint_index = 0;
				for (int i = 0; i < player.HandCard.Count; ++i)
				{
					// 攻撃条件を満たしているか
					bool check = true;
					if (player.HandCard[i].Type == "3")
					{
						check = false;
						for (int j = 0; j < player.HandCard[i].SkillList.Count; ++j)
						{
							check = player.HandCard[i].SkillList[j].IsReady;
						}
					}
					else if (!player.HandCard[i].IsBattlePhasePlace)
					{
						check = false;
					}

					// A hand card gets a frame when it passes check, its combo cost can be paid
					// and it lacks TU_NON_SELECT; otherwise it is dimmed.
					if (check &&
						player.IsOKPayComboCost(player.HandCard[i]) &&
						!player.HandCard[i].IsState(CardInfo.STATE.TU_NON_SELECT))
					{
						Field.Instance.m_HintFrame[hint_index].gameObject.SetActive(true);
						LeanTween.cancel(Field.Instance.m_HintFrame[hint_index].gameObject);
						LeanTween.value(Field.Instance.m_HintFrame[hint_index].gameObject, 0.0f, 1.0f, 0.2f)
							.setOnUpdate(Field.Instance.m_HintFrame[hint_index].SetAlpha);
						Field.Instance.m_HintFrame[hint_index].transform.SetParent( player.HandCard[i].Card.transform, false );
						++hint_index;
					}
					else
					{
						player.HandCard[i].SetState(CardInfo.STATE.DIM, true);
						player.HandCard[i].IsUpdateParam = true;
					}
				}

				for (int i = 0; i < player.CharacterCard.Count; ++i)
				{
					// 攻撃可能条件に合致しているか
					if (!player.CharacterCard[i].IsState(CardInfo.STATE.REST) &&
						!player.CharacterCard[i].IsState(CardInfo.STATE.NON_ATTACK) &&
						!player.CharacterCard[i].IsState(CardInfo.STATE.TU_NON_SELECT))
					{
						// Characters need to be neither rested, NON_ATTACK nor TU_NON_SELECT.
						Field.Instance.m_HintFrame[hint_index].gameObject.SetActive(true);
						LeanTween.cancel(Field.Instance.m_HintFrame[hint_index].gameObject);
						LeanTween.value(Field.Instance.m_HintFrame[hint_index].gameObject, 0.0f, 1.0f, 0.2f)
							.setOnUpdate(Field.Instance.m_HintFrame[hint_index].SetAlpha);
						Field.Instance.m_HintFrame[hint_index].transform.SetParent(player.CharacterCard[i].Card.transform, false);
						++hint_index;
					}
				}

				// ヒーローカードが攻撃可能なら枠を表示
				if (!player.HeroCard.IsState(CardInfo.STATE.REST) &&
					!player.HeroCard.IsState(CardInfo.STATE.TU_NON_SELECT))
				{
					// The hero's frame uses the next index without advancing it.
					Field.Instance.m_HintFrame[hint_index].gameObject.SetActive(true);
					LeanTween.cancel(Field.Instance.m_HintFrame[hint_index].gameObject);
					LeanTween.value(Field.Instance.m_HintFrame[hint_index].gameObject, 0.0f, 1.0f, 0.2f)
						.setOnUpdate(Field.Instance.m_HintFrame[hint_index].SetAlpha);
					Field.Instance.m_HintFrame[hint_index].transform.SetParent(player.HeroCard.Card.transform, false);
				}
			}
			else
			{
				for (int i = 0; i < Field.Instance.m_HintFrame.Length; ++i)
				{
					LeanTween.cancel(Field.Instance.m_HintFrame[i].gameObject);
					// Turning off fades every pooled frame to 0 over 0.2 seconds;
					// setOnCompleteParam passes i, so each completion hides and reparents its own
					// frame under m_HintFrameRoot.
					LeanTween.value(Field.Instance.m_HintFrame[i].gameObject, Field.Instance.m_HintFrame[i].GetAlpha(), 0.0f, 0.2f)
						.setOnUpdate(Field.Instance.m_HintFrame[i].SetAlpha)
						.setOnCompleteParam(i)
						.setOnComplete(
						(object index) =>
						{
							Field.Instance.m_HintFrame[(int)index].gameObject.SetActive(false);
							Field.Instance.m_HintFrame[(int)index].SetLayer(LayerMask.NameToLayer("Default"));
							Field.Instance.m_HintFrame[(int)index].transform.SetParent(Field.Instance.m_HintFrameRoot.transform, false);
						});
				}
			}
		}

		/// <summary>
		/// 選択可能なカードの枠表示(判定ステージ用)
		/// </summary>
		private void UpdateBulletHintFrame(Player player, bool enable)
		{
			for (int i = 0; i < player.HandCard.Count; ++i)
			{
				player.HandCard[i].SetState(CardInfo.STATE.DIM, false);
				player.HandCard[i].IsUpdateParam = true;
			}
			for (int i = 0; i < player.CharacterCard.Count; ++i)
			{
				player.CharacterCard[i].IsUpdateParam = true;
			}

			if (enable)
			{
				// Frames are cleared at once before being reassigned, unlike the fade used when
				// turning them off.
				ClearHintFrame();

				int hint_index = 0;
				for (int i = 0; i < player.CharacterCard.Count; ++i)
				{
					// 攻撃対象とは判定はできない。
					if (player.AttackCard != null && player.AttackCard.UID == player.CharacterCard[i].UID)
					{
						// The attack card and TU_NON_BULLET cards are skipped; the remaining
						// checks are REST, PRESSURE, TU_NON_SELECT and FIELD.
						continue;
					}
					// ブロッカー判定にできないステート
					if (player.CharacterCard[i].IsState(CardInfo.STATE.TU_NON_BULLET))
					{
						continue;
					}

					// 攻撃可能条件に合致しているか
					if (!player.CharacterCard[i].IsState(CardInfo.STATE.REST) && 
						!player.CharacterCard[i].IsState(CardInfo.STATE.PRESSURE) &&
						!player.CharacterCard[i].IsState(CardInfo.STATE.TU_NON_SELECT) && 
						!player.CharacterCard[i].IsState(CardInfo.STATE.FIELD))
					{
						Field.Instance.m_HintFrame[hint_index].gameObject.SetActive(true);
						LeanTween.cancel(Field.Instance.m_HintFrame[hint_index].gameObject);
						LeanTween.value(Field.Instance.m_HintFrame[hint_index].gameObject, 0.0f, 1.0f, 0.2f)
							.setOnUpdate(Field.Instance.m_HintFrame[hint_index].SetAlpha);
						Field.Instance.m_HintFrame[hint_index].transform.SetParent(player.CharacterCard[i].Card.transform, false);
						++hint_index;
					}
				}

				for (int i = 0; i < player.HandCard.Count; ++i)
				{
					// 攻撃条件を満たしているか
					bool check = true;
					if (player.HandCard[i].Type == "3")
					{
						check = false;
						for (int j = 0; j < player.HandCard[i].SkillList.Count; ++j)
						{
							check = player.HandCard[i].SkillList[j].IsReady;
						}
					}

					// Hand cards also need a payable combo cost, and failing cards are dimmed;
					// IsBattlePhasePlace is not checked in this version.
					if (check &&
						player.IsOKPayComboCost(player.HandCard[i]) &&
						!player.HandCard[i].IsState(CardInfo.STATE.PRESSURE) &&
						!player.HandCard[i].IsState(CardInfo.STATE.TU_NON_SELECT) &&
						!player.HandCard[i].IsState(CardInfo.STATE.FIELD))
					{
						Field.Instance.m_HintFrame[hint_index].gameObject.SetActive(true);
						LeanTween.cancel(Field.Instance.m_HintFrame[hint_index].gameObject);
						LeanTween.value(Field.Instance.m_HintFrame[hint_index].gameObject, 0.0f, 1.0f, 0.2f)
							.setOnUpdate(Field.Instance.m_HintFrame[hint_index].SetAlpha);
						Field.Instance.m_HintFrame[hint_index].transform.SetParent(player.HandCard[i].Card.transform, false);
						++hint_index;
					}
					else
					{
						player.HandCard[i].SetState(CardInfo.STATE.DIM, true);
						player.HandCard[i].IsUpdateParam = true;
					}
				}
			}
			else
			{
				for (int i = 0; i < Field.Instance.m_HintFrame.Length; ++i)
				{
					LeanTween.cancel(Field.Instance.m_HintFrame[i].gameObject);
					LeanTween.value(Field.Instance.m_HintFrame[i].gameObject, Field.Instance.m_HintFrame[i].GetAlpha(), 0.0f, 0.2f)
						.setOnUpdate(Field.Instance.m_HintFrame[i].SetAlpha)
						.setOnCompleteParam(i)
						.setOnComplete(
						(object index) =>
						{
							Field.Instance.m_HintFrame[(int)index].gameObject.SetActive(false);
							Field.Instance.m_HintFrame[(int)index].SetLayer(LayerMask.NameToLayer("Default"));
							Field.Instance.m_HintFrame[(int)index].transform.SetParent(Field.Instance.m_HintFrameRoot.transform, false);
						});
				}
			}
		}

		/// <summary>
		/// 選択可能なカードの枠表示を全滅させる
		/// </summary>
		private void ClearHintFrame()
		{
			// 枠を全滅させてから始める
			for (int i = 0; i < Field.Instance.m_HintFrame.Length; ++i)
			{
				// Cancels tweens and hides and reparents every frame at once, so frames can be
				// reassigned within the same call.
				LeanTween.cancel(Field.Instance.m_HintFrame[i].gameObject);
				Field.Instance.m_HintFrame[i].SetAlpha(0.0f);

				Field.Instance.m_HintFrame[i].gameObject.SetActive(false);
				Field.Instance.m_HintFrame[i].SetLayer(LayerMask.NameToLayer("Default"));
				Field.Instance.m_HintFrame[i].transform.SetParent(Field.Instance.m_HintFrameRoot.transform, false);
			}
		}

		/// <summary>
		/// 選択枠を親になるように表示
		/// </summary>
		private void SetSelectFrame(Card card, int index = 0)
		{
			if (card != null)
			{
				// A card gets frame index at the BattleTop layer with the decide sound; null hides
				// that frame with the cancel sound.
				DSM.Play("SE", "13_decide");
				Field.Instance.m_SelectFrame[index].gameObject.SetActive(true);
				Field.Instance.m_SelectFrame[index].transform.localPosition = new Vector3(0.0f, -0.5f, 0.0f);
				Field.Instance.m_SelectFrame[index].SetLayer(LayerMask.NameToLayer("BattleTop"));
				Field.Instance.m_SelectFrame[index].transform.SetParent(card.transform, false);
			}
			else
			{
				DSM.Play("SE", "14_cancel");
				Field.Instance.m_SelectFrame[index].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// アタックできないカードをDimにする
		/// </summary>
		private void SetNonAttack(bool is_dim)
		{
			// Tints the front renderer of NON_ATTACK characters with alpha 0.3 when dimming and
			// 0.5 otherwise; renderer.material gives each card its own material instance.
			Color dim_color = is_dim ? new Color(1.0f, 1.0f, 1.0f, 0.3f) : new Color(1.0f, 1.0f, 1.0f, 0.5f);
			for (int i = 0; i < m_CurrentPlayer.CharacterCard.Count; ++i)
			{
				if (m_CurrentPlayer.CharacterCard[i].IsState(CardInfo.STATE.NON_ATTACK))
				{
					m_CurrentPlayer.CharacterCard[i].Card.m_Front.GetComponent<Renderer>().material.color = dim_color;
				}
			}

			// 守護強制も設定しておく
			SetDeffense(is_dim);
		}

		/// <summary>
		/// 守護となっている枠をスキルで殴れないようにするための設定
		/// </summary>
		private void SetDeffense(bool is_dim)
		{
			Color dim_color = is_dim ? new Color(1.0f, 1.0f, 1.0f, 0.3f) : new Color(1.0f, 1.0f, 1.0f, 0.5f);
			// The defender's hero is tinted when a defense placement is active and the hero lacks
			// DEFFENCE.
			if (m_TargetPlayer.IsDeffensePlace && !m_TargetPlayer.HeroCard.IsState(CardInfo.STATE.DEFFENCE))
			{
				m_TargetPlayer.HeroCard.Card.m_Front.GetComponent<Renderer>().material.color = dim_color;
				m_TargetPlayer.HeroCard.Card.m_Back.GetComponent<Renderer>().material.color = dim_color;
			}

			// 守護戦闘配置の場合は雑的に場所無差別で暗転
			for (int i = 0; i < m_TargetPlayer.CharacterCard.Count; ++i)
			{
				// A character is tinted if either defense placement applies and it lacks the
				// matching state; both checks set the same flag.
				bool is_set = false;
				if (m_TargetPlayer.IsDeffensePlace && !m_TargetPlayer.CharacterCard[i].IsState(CardInfo.STATE.DEFFENCE))
				{
					is_set = true;
				}
				if (m_TargetPlayer.IsDeffenseBattlePlace && !m_TargetPlayer.CharacterCard[i].IsState(CardInfo.STATE.DEFFENCE_BATTLE))
				{
					is_set = true;
				}

				if (is_set)
				{
					m_TargetPlayer.CharacterCard[i].Card.m_Front.GetComponent<Renderer>().material.color = dim_color;
				}
			}
		}

		/// <summary>
		/// ターゲット不可なカードをDimにする
		/// </summary>
		private void SetNonTarget(bool is_dim, CardInfo attack_info)
		{
			// Dimming asks IsAbleAttackTarget about each defender character; undimming only
			// restores characters in NON_TARGET.
			if (is_dim)
			{
				// ターゲットできない場合は指定必須なので強制で
				for (int i = 0; i < m_TargetPlayer.CharacterCard.Count; ++i)
				{
					if (!m_TargetPlayer.CharacterCard[i].IsAbleAttackTarget(m_CurrentPlayer, m_TargetPlayer, attack_info))
					{
						m_TargetPlayer.CharacterCard[i].Card.m_Front.GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
					}
				}
			}
			else
			{
				for (int i = 0; i < m_TargetPlayer.CharacterCard.Count; ++i)
				{
					if (m_TargetPlayer.CharacterCard[i].IsState(CardInfo.STATE.NON_TARGET))
					{
						m_TargetPlayer.CharacterCard[i].Card.m_Front.GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
					}
				}
			}
		}

		/// <summary>
		/// 温存状態を考慮して攻撃カードの確定を実行する
		/// </summary>
		private	void SetCandidateAttackCard()
		{
			// Copies the candidate pair into the player's actual attack and target and mirrors
			// them into the cached infos; the Card objects are refreshed separately by
			// UpdateAttackParam and UpdateTargetParam.
			m_CurrentPlayer.TargetCard = m_CurrentPlayer.CandidateTargetCard;
			m_CurrentPlayer.AttackCard = m_CurrentPlayer.CandidateAttackCard;
			m_TargetCardInfo = m_CurrentPlayer.TargetCard;
			m_AttackCardInfo = m_CurrentPlayer.AttackCard;
		}

		#region チュートリアル

		// チュートリアルのコールバック
		protected override bool CheckTutorialDialog(int step)
		{
			// SELECT uses the battle tutorial setup; BULLET, BULLET_END and END use the blocker
			// setup, and any other state has none.
			switch (m_State)
			{
			case STATE.SELECT:
				return Field.Instance.m_ThinkingRoutineManager.SetUpBattleTutorialDialog(m_CurrentPlayer);
			case STATE.BULLET:
			case STATE.BULLET_END:
			case STATE.END:
				return Field.Instance.m_ThinkingRoutineManager.SetUpBulletTutorialDialog(m_CurrentPlayer);
			}

			return false;
		}

		#endregion


		#region 外部フロー処理呼び出し

		public override void CheckSkil()
		{
			// Lets outside code trigger an automatic-skill check; if one fires, the current state
			// is saved in m_NextState and BATTLE_SKILL_WAIT runs the skill, returning through
			// BATTLE_SKILL_END.
			if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
			{
				// あれば発動
				m_SkillFlow.AutoStart();

				m_NextState = m_State;
				m_State = STATE.BATTLE_SKILL_WAIT;
			}
		}

		#endregion
	}
}
