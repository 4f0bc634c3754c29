/*
 * Grants a temporary +POWER_UP_PARAM boost to a card found through this skill card's BREAK action
 * record, and takes it away later. IsExecute does two jobs on every call: it walks ExecutedList
 * and, for each RUN entry, calls CommonFieldPowerDown and removes the entry when the phase is END
 * or the card has left the CHARACTER, HERO and BULLET positions; then, if idle, it checks the
 * trigger and saves the target in m_TargetCard. Start stores the player, Update applies the boost
 * in a single call and registers the entry, and EXEC blocks retriggering until IsEndTurn returns
 * the state to NONE.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0533
{
	/// <summary>
	/// 自動
	/// あなたのカードが《ボージャック》の効果でブレイクした時、
	/// そのカードの能力値 ＋5000
	/// </summary>
	public class Automatic : SkillBase
	{
		/// <summary>
		/// モード切替
		/// </summary>
		enum STATE
		{
			NONE,	///< 停止
			UP_PARAM,///< 能力値の増加
			EXEC, ///< 実行済み
		};

		enum EXE_STATE
		{
			NONE,
			RUN,
		};

		/// <summary>
		/// Compared through CardTable.IsContainChar with the CharaID of the card found by the BREAK
		/// check.
		/// </summary>
		const string TARGET_CARD_CHARAID	= "ボージャック";
		const int POWER_UP_PARAM	= 5000;

		STATE m_State = STATE.NONE;
		
		/// <summary>
		/// Set in Start and reused by the later power-down in IsExecute, so the boost is removed
		/// through the player stored there.
		/// </summary>
		Player m_CurrentPlayer = null;
		CardInfo m_TargetCard = null;

		public Automatic()
		{

		}

		public static SkillBase Create()
		{
			return new Automatic();
		}

		/// <summary>
		/// スキルの種類を得る
		/// </summary>
		/// <returns>スキルの種類</returns>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		/// <summary>
		/// エフェクトを再生するか
		/// </summary>
		/// <returns>[true]エフェクト再生</returns>
		public override bool IsPlayEffect()
		{
			return (m_State==STATE.UP_PARAM);
		}

		/// <summary>
		/// スキルのエフェクトを再生する
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject );
		}

		/// <summary>
		/// スキルを実行するか
		/// </summary>
		/// <param name="state_info">場の情報</param>
		/// <param name="current_player">発動プレイヤー</param>
		/// <param name="target_player">相手プレイヤー</param>
		/// <returns>[true]実行する</returns>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player )
		{
			//スキルの能力が終わるタイミングを検知する

			//実行するのが1回だけじゃなく、終わりのタイミングを検知するのにこの処理をしている
			if (ExecutedList.Count > 0)
			{
				// Iterates from the end because entries that ended are removed inside the loop.
				for (var i = ExecutedList.Count - 1; i >= 0; --i)
				{
					if (ExecutedList[i].State != (int) EXE_STATE.RUN)
					{
						continue;
					}
					
					var end_flag	= false;
					if ( state_info.Phase == StateInfo.PHASE.END )
					{
						end_flag = true; // ターンが終わった
					}
					switch (ExecutedList[i].CardInfo.Position)
					{
						case CardInfo.POSITION.CHARACTER: // 何かのバトル入り。
						case CardInfo.POSITION.HERO:
						case CardInfo.POSITION.BULLET: // バトル入りSP魔貫砲。
							break;
						default:
							end_flag = true;  // もういない
							break;
					}

					if (end_flag)
					{
						// 終了した
						CommonFieldPowerDown(this.m_CurrentPlayer, POWER_UP_PARAM, ExecutedList[i].CardInfo.Card);
						
						ExecutedList.Remove( ExecutedList[i]);
					}
					else
					{
						// まだ継続中
					}
				}
			}

			
			// 共通処理でスキルが起動しているかチェック
			if ( m_State == STATE.NONE ) {

				// ブレイクしていない
				CardInfo break_card		= Info.IsAction( CardInfo.ACT_TYPE.BREAK );
				if ( break_card == null ) {
					return	false;
				}

				// 自分のカードでない
				if (break_card.PlayerType != Info.PlayerType) {
					return false;
				}

				// キャラが《ボージャック》でない
				if (!CardTable.IsContainChar(break_card.CharaID, TARGET_CARD_CHARAID)){
					return false;
				}

				CardInfo breaking_card = break_card.IsAction( CardInfo.ACT_TYPE.BREAKING);
				if (breaking_card == null) {
					return false;
				}
				


				this.m_TargetCard	= break_card;
				return true;
			}
			else {
				// While EXEC, new triggers are ignored until IsEndTurn resets the state.
				if ( IsEndTurn( state_info ) ) {
					m_State = STATE.NONE;
				}
			}

			return false;
		}

		/// <summary>
		/// スキルの開始処理
		/// </summary>
		/// <param name="current_player">発動プレイヤー</param>
		/// <param name="target_player">相手プレイヤー</param>
		/// <returns>[true]開始</returns>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Stored even when Start returns false, so a later power-down uses the most recent
			// player passed in.
			this.m_CurrentPlayer = current_player;
			if ( m_State == STATE.NONE ) {
				m_State =  STATE.UP_PARAM;

				return true;
			}

			return false;
		}

		/// <summary>
		/// スキルの更新処理
		/// </summary>
		/// <param name="current_player">発動プレイヤー</param>
		/// <param name="target_player">相手プレイヤー</param>
		/// <returns>[true]終了した</returns>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			// Completes in one call: the target is registered as RUN so IsPowerUpTarget and the
			// removal check in IsExecute can see it, then the boost is applied.
			bool ret = true;

			SkillBase.ExecutedInfo info = new SkillBase.ExecutedInfo();
			info.CardInfo = this.m_TargetCard;
			info.State = (int) EXE_STATE.RUN;
			ExecutedList.Add(info) ;

			// 対象カードの能力値を上げる
			CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM, m_TargetCard.Card);

			m_State = STATE.EXEC;
			
			return ret;
		}

		/// <summary>
		/// スキルの停止
		/// </summary>
		public override void Reset()
		{
			m_State = STATE.NONE;
		}

		/// <summary>
		/// パワーアップ対象か
		/// </summary>
		/// <param name="info">調べるカードの情報</param>
		/// <returns>[true]パワーアップ対象</returns>
		public override bool IsPowerUpTarget( CardInfo info )
		{
			// Only cards with a RUN entry in ExecutedList count, so a card stops counting once
			// IsExecute removes its entry.
			return IsExecutedListTarget( info, (int)EXE_STATE.RUN );
		}

		/// <summary>
		/// AIがスキルをONにするかの評価
		/// </summary>
		/// <param name="ai_player">自分のAIプレイヤー</param>
		/// <param name="target_player">敵プレイヤー</param>
		/// <param name="data">評価データ</param>
		public override void AutoSkillEvaluationData( Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data )
		{
			//自分のヒーローカードが進化状態なら、3ポイント追加
			if (ai_player.HeroCard.Card.IsEvolution())
			{
				// Adds 3 to the evaluation when this player's own hero card is evolved; otherwise
				// data is left unchanged.
				data.card_point += 3;
			}
		}
	}
}
