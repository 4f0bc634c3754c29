/*
 * A placement skill that raises the power of the player's field characters and, when the card
 * placed to battle contains a given character name, breaks one opponent character. IsExecute moves
 * NONE to PLACE, Start moves PLACE to UP_PARAM, and Update walks the states down to EXEC. The
 * executor picks the target in a TargetCharaToBreak flow and logs the choice, while the other side
 * waits in CONNECT_WAIT for that log and replays it. EXEC holds the boost until turn end or the
 * effect leaving, when Start calls Stop to take it back.
 */
using UnityEngine;
using Battle;

namespace Battle
{
	namespace Skill_0642
	{
		public class Place : DefaultPlace
		{
			// @ 配置時
			// ・自分のフィールドのキャラクターのパワー＋7000。
			// ・さらに、バトルに配置されたカードが「魔導師バビディ」を含むなら、相手のキャラクターを1枚選んで破棄する。

			private enum STATE
			{
				NONE,
				PLACE,
				UP_PARAM,
				CHARA_BREAK_IN,
				CHARA_BREAK,
				CONNECT_WAIT,
				EXEC,
				END,
			};
			private STATE m_State = STATE.NONE;
			private const int POWER_UP_PARAM = 7000;	// パワーアップ値

			public enum SKILL_PARAM_0642
			{
				/// <summary>
				/// Log parameter slot read for the replayed target index in CONNECT_WAIT.
				/// </summary>
				SELECT_CHARACTER_INDEX = 3,				// 選択したキャラ
			}

			// フロー
			private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

			// パラメータ
			private Player m_CurrentPlayer;

			// コンストラクタ
			public Place()
			{
			}

			// 自身の生成
			public static SkillBase Create(){
				return new Place();
			}

			protected override bool IsSkillExecute()
			{
				if(IsPlaceSkill(StateInfo) == false){
					return false;
				}

				return true;
			}

			protected override bool IsPlayEffectState(){
				return m_State == STATE.UP_PARAM;
			}

			// 直列実行か
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				if( m_State == STATE.NONE ){
					if(IsPlaceSkill(state_info) == false){
						return false;
					}
					m_State = STATE.PLACE;
					return true;
				}else if( m_State == STATE.PLACE ){
					// PLACE keeps answering true until Start consumes it.
					return true;
				}else if( m_State == STATE.EXEC ){
					// @ ターンエンド時又はキャラ場外時
					// ・スキル効果中の場合、そのターン中終了する。パワーアップの効果が消える。
					if( IsEndTurn(state_info) == true || IsEffectExitPos(Info) == true ){
						return true;
					}
				}
				return false;
			}

			// スキルの実行
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;
				if( m_State == STATE.PLACE ){
					m_State = STATE.UP_PARAM;
					return true;
				}else if( m_State == STATE.EXEC ){
					Stop();
					return false;
				}
				return false;
			}

			// スキル効果更新処理
			public override bool Update(PhaseBase phase,  Player current_player, Player target_player )
			{
				bool is_end = false;
				switch( m_State ){
				case STATE.UP_PARAM:
					CommonFieldPowerUp (m_CurrentPlayer, POWER_UP_PARAM);
					// IsAction may return null, in which case no break happens and the skill goes
					// straight to EXEC.
					CardInfo battle_card = Info.IsAction(CardInfo.ACT_TYPE.PLACE_BATTLE);
					if (battle_card != null && CardTable.IsContainChar(battle_card.CharaID, "魔導師バビディ")) {
						m_State = STATE.CHARA_BREAK_IN;
					} else {
						m_State = STATE.EXEC;
					}
					break;
				case STATE.CHARA_BREAK_IN:
					// 相手フィールドのキャラを最前面に表示する
					int target_num = 0;
					// Every opponent character is lifted to the BattleTop layer, so target_num
					// ends equal to the character count; EXEC puts them all back on Default.
					for( int i = 0; i < target_player.CharacterCard.Count; ++i ){
						target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						++target_num;
					}
					// 自分が実行者の場合は破棄対象を選択
					if (target_num > 0) {
						// Only the player recorded as the executor chooses; any other player waits
						// in CONNECT_WAIT for the logged choice.
						if (StateInfo.PlayPlayerID == current_player.Info.ID) {
							Field.Instance.m_FieldUI.FadeIn(0.4f);
							// ログ情報登録
							PlayLogInfo = new PlayLogInfo(StateInfo);
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
							// The replay in CONNECT_WAIT uses the same arguments apart from the
							// first, which is true here for the interactive choice.
							m_TargetCharaToBreak.StartFlow (true, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
							m_State = STATE.CHARA_BREAK;
						} else {
							m_State = STATE.CONNECT_WAIT;
						}
					} else {
						m_State = STATE.EXEC;
					}
					break;
				case STATE.CONNECT_WAIT:
					// Outside PvP a skill log with NUM set to -1 is added on each pass before
					// polling.
					if(!Setting.Instance.m_IsPvp){
						PlayLogInfo wait_log = new PlayLogInfo ();
						wait_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						wait_log.LogType = PlayLogInfo.TYPE.SKILL;
						wait_log.Param [(int)PlayLogInfo.SKILL_PARAM.NUM] = -1;
						PlayLog.Instance.AddLog (wait_log);
					}
					// 待機
					if( ChessClock.Instance.IsStop() ){
						ChessClock.Instance.CountStart( Info.PlayerType );
					}
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if( log != null ){
						// ログ情報の設定
						ChessClock.Instance.StopTime();
						if( log.LogType == PlayLogInfo.TYPE.SKILL ){
							PlayLogInfo = log;
							m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0642.SELECT_CHARACTER_INDEX];
							m_TargetCharaToBreak.StartFlow (false, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
							m_State = STATE.CHARA_BREAK;
						}else{
							// Logs of other types are passed to the phase and the wait continues
							// on the next Update.
							phase.CommonPlayLogSetting( log );
						}
					}
					break;
				case STATE.CHARA_BREAK:
					// 破棄するキャラクターの選択
					if (m_TargetCharaToBreak.UpdateFlow (Info, current_player, target_player)) {
						// Only the executing side records the chosen index and adds the log.
						if (PlayLog.Instance.IsPlayPlayerLog (PlayLogInfo)) {
							PlayLogInfo.Param [(int)PlayLogInfo.SKILL_PARAM.NUM] = m_TargetCharaToBreak.m_SelectCharaIndex [0];
							PlayLog.Instance.AddLog (PlayLogInfo);
						}
						Field.Instance.m_FieldUI.FadeOut (null);
						m_State = STATE.EXEC;
					}
					break;
				case STATE.EXEC:
					for( int i = 0; i < target_player.CharacterCard.Count; ++i ){
						target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
					}
					is_end = true;
					break;
				}
				return is_end;
			}

			// スキルの終了
			public override void Stop()
			{
				// 実行中ならパワーリセット
				if (m_State == STATE.EXEC) {
					// EXEC is the only state holding the boost, so Stop from earlier states sets
					// END without changing power.
					CommonFieldPowerDown (m_CurrentPlayer, POWER_UP_PARAM);
				}
				m_State = STATE.END;
			}


			// スキルのリセット
			public override void Reset()
			{
				Stop();
				m_State = STATE.NONE;
			}

			public override void AlreadyDone ()
			{
				// EXEC is kept so a later Stop can still remove the boost.
				if (m_State != STATE.EXEC) {
					m_State = STATE.END;
				}
			}
		}
	}
}
