/*
 * Runs a main-phase activated skill that sends one hand card to energy and then, if the current
 * player's leader Color string equals "2", breaks one opposing character card. IsExecute decides
 * readiness and remembers the turn. Start primes the HandToEnergy helper and enters FADE. Update
 * then walks FADE, HAND_ENERGY, an optional CHARA_BREAK and EXEC, writing the chosen positions
 * into PlayLogInfo.Param and adding the log only when it belongs to the local player. For an AI
 * owner, SetAILog prefills that log with a hand card and the best-scoring unbroken target, and the
 * two evaluation methods score the skill for the AI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0465
{
	//**********************************************************************************
	// 起動: 【メイン】自分の手札を1枚エネルギーに置く。自分のリーダーが対象の色ならば、相手のキャラカードを1枚選んでブレイクする。
	//**********************************************************************************
	public class Activated : SkillBase
	{
		//**********************************************************
		//! @enum SKILL_PARAM_0034
		//@brief スキルで使用するparam配列の要素番号定義
		//**********************************************************
		public enum SKILL_PARAM_0034
		{
			/// <summary>
			/// Indices into PlayLogInfo.Param. Slot 3 holds the hand position of the card sent to
			/// energy. Slot 4 holds the chosen opposing character position, or -1 whenever no break
			/// takes place.
			/// </summary>
			SELECT_HAND_INDEX		= 3,	//!< 選択した手札の位置
			SELECT_CHARACTER_INDEX	= 4,	//!< 選択したキャラカードの位置
		};


		//**********************************************************
		//! @enum STATE
		//@brief スキルのステート定義
		//**********************************************************
		private enum STATE
		{
			/// <summary>
			/// NONE means idle. IsRunning reports true for every other state, and only Stop or
			/// Reset bring the skill back here.
			/// </summary>
			NONE,             //!< 無し
			FADE,			  //!< フェード
			HAND_ENERGY,      //!< 手札からエネルギー
			CHARA_BREAK,      //!< 相手のキャラカードから自動でブレイク
			EXEC,             //!< 実行
		};


		//----------------------------------------
		// メンバ変数
		//----------------------------------------
		private STATE m_State = STATE.NONE;

		/// <summary>
		/// Turn number saved by IsExecute when it reports ready. While the skill is active it is
		/// compared against state_info.Turn.
		/// </summary>
		private int m_ExecTurn = 0;
		private StateInfo m_StateInfo = null;

		/// <summary>
		/// Helper flows that do the selection and card movement. HandToEnergy is started in Start
		/// and polled in HAND_ENERGY. TargetCharaToBreak is started and polled only on the break
		/// branch.
		/// </summary>
		private HandToEnergy	m_HandToEnergy		= new HandToEnergy();
		private TargetCharaToBreak m_TargetCharaToBreak	= new TargetCharaToBreak();



		//-----------------------------------------
		// コンストラクタ
		//-----------------------------------------
		public Activated()
		{
		}


		//-----------------------------------------
		// クラス作成
		//-----------------------------------------
		public static SkillBase Create()
		{
			return new Activated();
		}


		//-----------------------------------------
		// スキルのタイプを返す
		//-----------------------------------------
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}


		//-----------------------------------------
		// スキルエフェクト
		//-----------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot() );
		}


		//-----------------------------------------
		// 状態：エフェクト再生中か
		//-----------------------------------------
		public override bool IsPlayEffect()
		{
			// Reports no effect playback in any state, so nothing waits on this skill's effect.
			return false;
		}


		//-----------------------------------------
		// スキル実行中か判定
		//-----------------------------------------
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ){
				return true;
			}
			return false;
		}


		//-----------------------------------------
		// このスキルを使用できるか判定する
		//-----------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// 実行チェック中
			if( m_State == STATE.NONE ){

				// Readiness needs all of these: the main phase, the owner's turn, this card in the
				// CHARACTER position, and at least one hand card. Each failed check returns
				// through SetReady(false).
				if( state_info.Phase != StateInfo.PHASE.MAIN ){
					return SetReady( false );
				}
				if( !IsCurrentTurn( state_info, current_player ) ){
					return SetReady( false );
				}
				if( Info.Position != CardInfo.POSITION.CHARACTER ){
					return SetReady( false );
				}

				if( current_player.HandCard.Count > 0 ){
					// Remember the turn and state so that a later call while the skill is active
					// in the same turn can be refused.
					m_ExecTurn = state_info.Turn;
					m_StateInfo = state_info;
					return SetReady( true );
				}
				return SetReady( false );
			}


			// 1ターンに1回
			if( m_ExecTurn == state_info.Turn ){
				// While active, a call in the recorded turn reports not ready. A call in any other
				// turn returns true without touching SetReady.
				return SetReady( false );
			}
			return true;
		}


		//-----------------------------------------
		// スキル実行開始
		//-----------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Start only begins from NONE. If it is called mid-run, it stops the skill and returns
			// false.
			if( m_State == STATE.NONE ){

				this.PlayLogInfo = log;

				// SetAILog must run before the log is read, so that an AI owner's chosen hand
				// index is already in Param.
				SetAILog( current_player, target_player, log );

				// 自分のプレイヤーのスキルなら
				bool is_visible = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );
				if( !is_visible ){
					// When the log is not the local player's, the helper is fed the logged hand
					// index instead of asking the player for a choice.
					m_HandToEnergy.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0034.SELECT_HAND_INDEX];
				}

				// 開始
				m_HandToEnergy.StartFlow( null, is_visible );

				// FADE is entered with readiness cleared, so IsRunning now reports true.
				m_State = STATE.FADE;
				SetReady( false );
				return true;
			}
			// 途中からなら正常終了
			Stop();
			return false;
		}


		//-----------------------------------------
		// スキル実行中の状態遷移処理
		//-----------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;

			switch( m_State ){

			//-----------------------------------------
			case STATE.FADE:
				// FADE lasts a single Update: it starts a 0.4 fade-in and moves on at once. The
				// matching FadeOut runs on every path that reaches EXEC.
				Field.Instance.m_FieldUI.FadeIn( 0.4f );

				m_State = STATE.HAND_ENERGY;
				break;

			//-----------------------------------------
			case STATE.HAND_ENERGY:
				// UpdateFlow returns true once the hand card has gone to energy. Only then is the
				// local player's chosen hand index written back into the log.
				if( m_HandToEnergy.UpdateFlow( this.Info, current_player ) ){
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0034.SELECT_HAND_INDEX] = m_HandToEnergy.m_SelectHandIndex;
					}


					// リーダーの色が対象外ならブレイクせずに終了
					if( current_player.HeroCard.Color != "2" ){
						// The leader Color is compared as a string against "2". Any other value
						// logs -1 for the character slot, adds the log (local player only), fades
						// out and skips the break entirely.
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0034.SELECT_CHARACTER_INDEX] = -1;
						if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){
							PlayLog.Instance.AddLog( this.PlayLogInfo );
						}
						Field.Instance.m_FieldUI.FadeOut();
						// 実行
						m_State = STATE.EXEC;
						break;
					}


					// ブレイク可能なキャラカードの数(手前になっているカード)を数える
					int card_num = 0;
					// Every opposing character card is raised to the BattleTop layer and counted
					// with no filter, so card_num ends equal to CharacterCard.Count. EXEC puts all
					// of them back on Default.
					for( int i = 0; i < target_player.CharacterCard.Count; i++ ){
						target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
						card_num++;
					}

					// ブレイク可能なキャラカードが１枚でもあるか
					if( card_num > 0 ){
						// 自分のプレイヤーのログか
						bool is_visible = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );

						// 相手のキャラカードから自動でブレイク
						if( !is_visible ){
							// For a log that is not the local player's, the logged character index
							// preselects the target for the break flow.
							m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0034.SELECT_CHARACTER_INDEX];
						}
						// Starts the break flow over the opposing characters. Its completion is
						// polled in CHARA_BREAK.
						m_TargetCharaToBreak.StartFlow( is_visible, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );

						m_State = STATE.CHARA_BREAK;
					}
					// なければ
					else{
						// With no opposing characters, the skill ends the same way as the colour
						// miss: -1 is logged, the log is added for the local player, and the
						// fade-out starts.
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0034.SELECT_CHARACTER_INDEX] = -1;
						if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){
							PlayLog.Instance.AddLog( this.PlayLogInfo );
						}
						Field.Instance.m_FieldUI.FadeOut();
						// 実行
						m_State = STATE.EXEC;
					}
				}
				break;

			//-----------------------------------------
			case STATE.CHARA_BREAK:
				// When the break flow finishes, the local player's choice is stored in slot 4 and
				// the log is added. A run that is not local adds no log.
				if( m_TargetCharaToBreak.UpdateFlow( this.Info, current_player, target_player ) ){
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0034.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
						PlayLog.Instance.AddLog( this.PlayLogInfo );
					}

					Field.Instance.m_FieldUI.FadeOut();

					// 実行
					m_State = STATE.EXEC;
				}
				break;

			//-----------------------------------------
			case STATE.EXEC:
				// フェード中じゃなくなったら
				if( !Field.Instance.m_FieldUI.IsFadeActive() ){

					// キャラカードのレイヤーを戻す
					for( int i = 0; i < target_player.CharacterCard.Count; i++ ){
						// The layer reset waits until the fade is no longer active, so the cards
						// keep the BattleTop layer throughout the fade-out.
						target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					}

					// True tells the caller the skill is finished. m_State stays EXEC until Stop
					// or Reset, so IsRunning still reports true until then.
					is_end = true;
				}
				break;
			}

			return is_end;
		}


		//-----------------------------------------
		// スキル実行終了(途中終了時用)
		//-----------------------------------------
		public override void Stop()
		{
			// Stop only returns the state to NONE. Helper flows and card layers are left as they
			// are.
			m_State = STATE.NONE;
		}


		//-----------------------------------------
		// リセット
		//-----------------------------------------
		public override void Reset()
		{
			Stop();
		}


		//-----------------------------------------
		// AI用思考ルーチン
		//-----------------------------------------
		public override void AutoSkillEvaluationData( Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data )
		{
			// 未ブレイクのキャラカードがあるかどうかの判定
			if( IsUseAISkill( ai_player, target_player ) ){

				// ポイントを加算
				data.card_point += 5;
			}
		}


		//-----------------------------------------
		// AI用 評価データ作成
		//-----------------------------------------
		public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList( Player ai_player, Player target_player, bool is_last )
		{
			// 未ブレイクのキャラカードがあるかどうかの判定
			if( IsUseAISkill( ai_player, target_player ) ){

				// Returns a one-entry list with card_point 5 when IsUseAISkill passes, and null
				// otherwise, so callers must handle null.
				List<ThinkingRoutineBase.EvaluationData> data_list = new List<ThinkingRoutineBase.EvaluationData>();
				ThinkingRoutineBase.EvaluationData eval_data = new ThinkingRoutineBase.EvaluationData();
				eval_data.SetDefault(ai_player);
				eval_data.card_point = 5;
				data_list.Add( eval_data );
				return data_list;
			}
			return null;
		}

		//-----------------------------------------
		private bool IsUseAISkill( Player ai_player, Player target_player )
		{
			// 未ブレイクのキャラカードがあるかどうかの判定
			bool is_normal = false;
			// is_normal becomes true as soon as any opposing character card is not in BREAK_DONE.
			for( int i = 0; i < target_player.CharacterCard.Count; i++ ){
				if( !target_player.CharacterCard[i].IsState( CardInfo.STATE.BREAK_DONE ) ){
					is_normal = true;
				}
			}

			// コストが払える手札があるかどうかの判定
			bool is_low_cost = false;
			for( int i = 0; i < ai_player.HandCard.Count; i++ ){
				// A hand card qualifies when its cost is 0 or its cost exceeds the current energy
				// count. For example, with 3 energy, costs 0 and 4 qualify but cost 2 does not.
				if( ( ai_player.HandCard[i].Cost == 0 ) || ( ai_player.HandCard[i].Cost > ai_player.EnergyCard.Count ) ){
					is_low_cost = true;
				}
			}

			// Both checks must hold, so an empty hand or a board with every opposing character
			// broken gives false.
			return ( is_normal && is_low_cost );
		}

		//**************************************************************************
		// AIのログ上書き処理
		private void SetAILog( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Only logs played by an AI current_player are rewritten; any other log is left
			// untouched.
			if( log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI() ){
				// 元々のAIの特定条件をここで当てはめてあげる。
				// コスト０のカードがあればそれを。なければエネルギー枚数より高コストのカードを
				log.Param[(int)SKILL_PARAM_0034.SELECT_HAND_INDEX] = -1;
				// The loop keeps overwriting, so it ends on the last zero-cost hand card by
				// PosIndex. If there is none, the next loop takes the last card whose cost exceeds
				// the energy count. If neither exists, the slot stays -1.
				for( int i = 0; i < current_player.HandCard.Count; i++ ){
					if( current_player.HandCard[i].Cost == 0 ){
						log.Param[(int)SKILL_PARAM_0034.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;    // ここで設定したカードの index
					}
				}
				if( log.Param[(int)SKILL_PARAM_0034.SELECT_HAND_INDEX] == -1 ){
					for( int i = 0; i < current_player.HandCard.Count; i++ ){
						if( current_player.HandCard[i].Cost > current_player.EnergyCard.Count ){
							log.Param[(int)SKILL_PARAM_0034.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;    // ここで設定したカードの index
						}
					}
				}

				// 元々のAIの特定条件をここで当てはめてあげる。
				// 未ブレイクのキャラカードからみて、基本点数の最大値を求める。
				float max_point = 0;
				// The shared score table is looked up by the AI player's own life card count.
				CommonScoreData	common_data = Field.Instance.m_MissionData.GetCommonScore( current_player.LifeCard.Count );
				for( int i = 0; i < target_player.CharacterCard.Count; i++ ){
					if( !target_player.CharacterCard[i].IsState( CardInfo.STATE.BREAK_DONE ) ){
						PlayerCardScoreData card_data = Field.Instance.m_MissionData.GetPlayerCardScore( target_player.CharacterCard[i].SysID );
						// パワー評価値の計算
						float power_score = (target_player.CharacterCard[i].Power / 1000.0f) * common_data.battle_power_score;
						// 基本点数=パワー評価値+参考点
						float point = power_score + card_data.reference_score;

						// point is Power/1000 times battle_power_score plus reference_score. For
						// example, power 15000 with battle_power_score 2 and reference_score 4
						// gives 15×2+4 = 34. Because max_point starts at 0, a negative point never
						// raises it.
						if( point > max_point ){
							max_point = point;
						}
					}
				}
				// 未ブレイクのキャラカードから、基本点数が最大である最初のキャラカードを選ぶ。
				for( int i = 0; i < target_player.CharacterCard.Count; i++ ){
					if( !target_player.CharacterCard[i].IsState( CardInfo.STATE.BREAK_DONE ) ){
						PlayerCardScoreData card_data = Field.Instance.m_MissionData.GetPlayerCardScore( target_player.CharacterCard[i].SysID );
						// パワー評価値の計算
						float power_score = (target_player.CharacterCard[i].Power / 1000.0f) * common_data.battle_power_score;
						// 基本点数=パワー評価値+参考点
						float point = power_score + card_data.reference_score;

						// The second pass recomputes the same score and takes the first unbroken
						// card whose point equals the maximum. If every point is below zero, none
						// equals max_point 0 and the character slot keeps its earlier value.
						if( point == max_point ){
							log.Param[(int)SKILL_PARAM_0034.SELECT_CHARACTER_INDEX] = target_player.CharacterCard[i].PosIndex;
							break;
						}
					}
				}
			}
		}
	}
}
