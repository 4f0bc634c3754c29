/*
 * Automatic skill: when a character matching TARGET_CHARA_ID destroys an opposing character while
 * this card is in the character position, its owner picks one opposing battle-area character and
 * sends it to energy. IsExecute detects the trigger in one of two ways: IsBattleBreak checks the
 * current attacker, and IsSkillBreak checks a card in the opponent's energy that is still marked
 * as being broken. Start chooses the on-screen path (FADE) or the log-driven path
 * (CONNECT_WAITING). Update then runs TargetCharaToBreak, writing or reading the chosen index in
 * PlayLogInfo.Param, and ends in EXEC once the field fade is over.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0485
	{
		// オート発動 相手のバトルエリアのキャラ1枚を選択しエナジーへ送る
		// このカードが自分のバトルエリアにいる時、メタルクウラが相手のキャラを破壊した場合
		public class Automatic : SkillBase
		{
			/// <summary>
			/// Slot in PlayLogInfo.Param that carries the selected opposing character; -1 there
			/// records that no character could be chosen.
			/// </summary>
			public enum SKILL_PARAM_0485
			{
				SELECT_CHARACTER_INDEX = 3,	// 選択したキャラ
			}

			private enum STATE
			{
				NONE,
				FADE,
				CHRA_BREAK,					// 対象札を自壊
				CONNECT_WAITING,
				EXEC,		// 実行
			}
			
			private const int BREAK_NUM				= 1;		// 自壊する数

			private STATE m_State				= STATE.NONE;
			/// <summary>
			/// Turn on which the trigger was last detected; while the skill is not idle, IsExecute
			/// compares it with the current turn.
			/// </summary>
			private int m_ExecTurn				= 0;		// 発動中のターン
			private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();	// 自壊
			/// <summary>
			/// Names are matched by CardTable.IsContainChar against the destroying card's CharaID,
			/// so one entry is enough for any card whose CharaID contains it.
			/// </summary>
			private string[] TARGET_CHARA_ID	= new string[]{
				"メタルクウラ",		
			};

			public Automatic()
			{
			}

			public static new SkillBase Create()
			{
				return new Automatic();
			}

			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.AUTOMATIC;
			}
			public override bool IsPlayEffect()
			{
				// True only in the two entry states, so the effect plays right after Start and
				// before selection begins.
				return ((m_State == STATE.FADE) || (m_State == STATE.CONNECT_WAITING));
			}
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3( 0f, 0f, 0f ) ) ;
			}

			/// <summary>
			/// While not idle, this returns true only once the turn has changed, so a run left over
			/// from an earlier turn goes back to Start, whose non-idle branch calls Stop.
			/// </summary>
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				if (m_State == STATE.NONE)
				{
					if (Info.Position != CardInfo.POSITION.CHARACTER){
						return false;
					}
					if (IsBattleBreak(state_info, current_player, target_player) || IsSkillBreak(current_player,target_player)) {
						 m_ExecTurn = state_info.Turn;
						 return true;
					}
					return false;
				}
				else if (m_ExecTurn != state_info.Turn)
				{
					return true;
				}

				return false;
			}
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) 
			{
				if (m_State == STATE.NONE)
				{
					// The local player chooses on screen; for any other player the choice arrives
					// through the play log.
					m_State		= (StateInfo.IsPlayPlayer()) ? STATE.FADE : STATE.CONNECT_WAITING ;

					return true;
				}
				
				Stop();
				return false;
			}
			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{
				bool result		= false;

				switch( m_State )
				{
				case STATE.FADE:
					{
						PlayLogInfo = new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

						// Counts the opponent's characters; with zero, the FADE branch logs -1 and
						// goes straight to EXEC without starting a selection.
						int character_num		= 0;

						for( int i = 0; i < target_player.CharacterCard.Count; i ++ )
						{
							character_num ++;
						}

						// バトルキャラを取る処理へ
						if (character_num > 0) {
							Field.Instance.m_FieldUI.FadeIn(0.4f);
							for (int i = 0; i < target_player.CharacterCard.Count; i++) {
								// Raises every opposing character above the fade; the CHRA_BREAK
								// state puts them back on the Default layer.
								target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
							}
							// The first argument true runs the selection interactively, unlike the
							// replay call in CONNECT_WAITING, which passes false with a pre-filled
							// index; POSITION.ENERGY is where the broken card goes.
							m_TargetCharaToBreak.StartFlow(true, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
							m_State = STATE.CHRA_BREAK;
						}
						else {
							// 自壊対象なしの場合は終了
							PlayLogInfo.Param[(int)SKILL_PARAM_0485.SELECT_CHARACTER_INDEX] = -1;
							PlayLog.Instance.AddLog(PlayLogInfo);
							m_State = STATE.EXEC;
						}
						break;
					}
				case STATE.CONNECT_WAITING:
					// 思考AI
					if (!Setting.Instance.m_IsPvp) {
						// Outside PvP the AI choice is built here as a SKILL log stamped with this
						// player's ID and handed to SetAILog, which appends it for GetLog below to
						// read.
						PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
						log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						log.LogType = PlayLogInfo.TYPE.SKILL;
						SetAILog(current_player, target_player, log);
					}

					// The clock runs for this card's owner only while the skill waits for a log
					// entry, and stops once one arrives.
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					PlayLogInfo log_info		= PlayLog.Instance.GetLog();
					if( log_info != null )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						// スキルログのみ対象処理とする.
						if (log_info.LogType == PlayLogInfo.TYPE.SKILL) {
							PlayLogInfo = log_info;
							// Replay: the logged index is copied into the flow before
							// StartFlow(false, ...), so the same character is broken without any
							// UI.
							m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0485.SELECT_CHARACTER_INDEX];
							m_TargetCharaToBreak.StartFlow(false, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
							m_State = STATE.CHRA_BREAK;
						}
						else {
							phase.CommonPlayLogSetting(log_info);
						}
					}
					break;
				case STATE.CHRA_BREAK:
					// キャラクター選択
					if (m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player))
					{
						Field.Instance.m_FieldUI.FadeOut (null, 0f);
						for (int i = 0; i < target_player.CharacterCard.Count; i++) {
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
						}

						// Only the run that made the selection appends the log, so the replaying
						// side never logs the same choice twice.
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {
							PlayLogInfo.Param[(int)SKILL_PARAM_0485.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog (PlayLogInfo);
						}
						m_State = STATE.EXEC;
					}
					break;
				case STATE.EXEC:
					// Finishing waits for the fade to end, so the next skill or phase doesn't
					// start mid-transition.
					if( !Field.Instance.m_FieldUI.IsFadeActive() )
					{
						result			= true;
					}
					break;
				}

				return result;
			}
			public override void Stop()
			{
				m_State		= STATE.NONE;
			}
			public override void Reset ()
			{
				Stop ();
			}

			private bool IsBattleBreak (StateInfo state_info, Player current_player, Player target_player)
			{
				// The attacker must pass IsAttackBreakSkill, still be in the character position,
				// and match TARGET_CHARA_ID.
				if (!IsAttackBreakSkill (state_info, current_player, target_player, current_player.AttackCard)) {
					return false;
				}
				if (current_player.AttackCard.Position != CardInfo.POSITION.CHARACTER) {
					return false;
				}
				return IsTargetCard(current_player.AttackCard, TARGET_CHARA_ID);
			}
			/// <summary>
			/// Looks for an opposing energy card that came from the character position and carries
			/// a BREAK action from this player's side. The breaking card must still be in BREAKING,
			/// must not be this card, must still sit in the character position, and must match
			/// TARGET_CHARA_ID.
			/// </summary>
			private bool IsSkillBreak (Player current_player, Player target_player) {
				for (int i = 0; i < target_player.EnergyCard.Count; i++) {
					CardInfo burst_info = target_player.EnergyCard [i].IsAction (CardInfo.ACT_TYPE.BREAK);
					if (burst_info != null && burst_info.PlayerType == current_player.HeroCard.PlayerType && target_player.EnergyCard [i].PrePosition == CardInfo.POSITION.CHARACTER) {
						// まずbreakingしているか
						if (burst_info.IsAction (CardInfo.ACT_TYPE.BREAKING) == null)
							continue;
						// 自分自身は除外する
						if (burst_info.UID == Info.UID)
							continue;
						// 破壊完了する前にcharacterにあること
						if (burst_info.Position != CardInfo.POSITION.CHARACTER)
							continue;

						// 発動条件のチェック
						if (IsTargetCard(burst_info, TARGET_CHARA_ID)) {
							return true;
						}
					} // if
				} // for
				return false;
			}
			private bool IsTargetCard(CardInfo card, string[] target_chara_array){
				for (int j = 0; j < target_chara_array.Length; j++) {
					if (CardTable.IsContainChar (card.CharaID, target_chara_array [j])) {
						return true;
					}
				}
				return false;
			}
			/// <summary>
			/// For an AI player, scores each opposing character as (Power / 1000) *
			/// battle_power_score plus its reference_score and keeps the highest; for example,
			/// Power 5000 with battle_power_score 2 gives 10 before the reference score. Ties keep
			/// the earlier index, and if no score exceeds 0 the index stays 0. With no opposing
			/// characters the index is -1. For a non-AI player the log is appended without setting
			/// the index.
			/// </summary>
			private void SetAILog(Player current_player, Player target_player, PlayLogInfo log) {
				if (current_player.IsAI()) {
					log.Param[(int)SKILL_PARAM_0485.SELECT_CHARACTER_INDEX] = -1;
					if (target_player.CharacterCard.Count > 0) {
						// 基礎スコアの取得
						CommonScoreData common_data		= Field.Instance.m_MissionData.GetCommonScore (target_player.LifeCard.Count);
						float max_score					= 0f;
						int select_index				= 0;

						for (int i = 0; i < target_player.CharacterCard.Count; i++) {
							// スコアの取得
							float score					= (target_player.CharacterCard[i].Power / 1000) * common_data.battle_power_score;
							// 個別スコアの取得
							PlayerCardScoreData player_card_data	= Field.Instance.m_MissionData.GetPlayerCardScore (target_player.CharacterCard [i].SysID);
							// 参照値の加算
							score += player_card_data.reference_score;

							if (max_score < score) {
								max_score = score;
								select_index = i;
							}
						}
						log.Param[(int)SKILL_PARAM_0485.SELECT_CHARACTER_INDEX]	= select_index;
					}
				}
				PlayLog.Instance.AddLog( log );
			}
		}
	}
}
