/*
 * Implements a placement skill that, when the current player's hero card Color is "2", has one of
 * the target player's characters rested, chosen among those that are not rested and cost at most
 * LEVEL_BORDER. IsExecute moves the state from NONE to PLACE_EXEC and keeps the StateInfo, Start
 * stores both players and switches to IN, and Update drives the rest. The playing side picks
 * through TargetCharaToRest and logs the chosen PosIndex; the other side waits in CONNECT_WAIT for
 * that log and replays it, with SetAILog filling the choice outside PvP.
 */
using System;
using UnityEngine;
using Battle;

//=============================================================================
// 《生き様を示す》専用スキル
//=============================================================================
namespace Battle.Skill_0237
{
	//============================================
	// PLACE
	//============================================
	public class Place : DefaultPlace {

		protected enum SKILL_PARAM_0237{
			/// <summary>
			/// Slot in PlayLogInfo.Param that carries the chosen character's PosIndex between the
			/// two sides; -1 means no choice was found.
			/// </summary>
			SELECT_CHARACTER_INDEX			= 3,			// 選んだキャラクター
		}

		private const int LEVEL_BORDER = 2;		// レベルボーダー

		private STATE m_State;                                              // ステート
		private StateInfo m_StateInfo;                                      // ステート情報

		private Player m_CurrentPlayer;                                     // キャスト側
		private Player m_TargetPlayer;                                      // ターゲット側

		private TargetCharaToRest m_TargetCharaToRest = new TargetCharaToRest( );
		/// <summary>
		/// PosIndex of the last eligible character seen in the IN scan, or -1 when none qualifies.
		/// </summary>
		private int m_AISelect;

		public Place( ) : base(){

		}

		public static SkillBase Create(){
			return new Place();
		}
		protected override bool IsSkillExecute()
		{

			// Relies on m_CurrentPlayer and m_TargetPlayer, which are only set in Start, so this
			// check depends on Start having run.
			if (!IsPlaceSkill (this.StateInfo)) {
				return false;
			}

			if (!IsPlaceCheck (m_CurrentPlayer, m_TargetPlayer)) {
				return false;
			}


			return true;
		}

		// エフェクトプレイしていい状態か.
		protected override bool IsPlayEffectState(){
			return m_State == STATE.IN;
		}

		// 実行できるかどうか
		public override bool IsExecute( StateInfo state_info , Player current_player , Player target_player ){
			if( m_State == STATE.NONE ){
				if (!IsPlaceSkill (state_info)) {
					return false;
				}

				// 配置
				m_State = STATE.PLACE;

				// The state was set to PLACE just above, so if this check fails, later calls fall
				// through to false until Stop resets the state to NONE.
				if (IsPlaceCheck (current_player, target_player)) {
					m_State = STATE.PLACE_EXEC;

					m_StateInfo = state_info;

					return true;
				}

			} else if (m_State == STATE.PLACE_EXEC) {

				if (IsPlaceCheck (current_player, target_player)) {
					m_StateInfo = state_info;
					return true;
				}
			}

			return false;
		}
		private bool IsPlaceCheck(Player current_player , Player target_player){
			if (current_player.HeroCard.Color != "2") {
				return false;
			}


			return true;
		}
		// 開始.
		public override bool Start( Player current_player , Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			m_TargetPlayer = target_player;

			if (m_State == STATE.PLACE_EXEC) {
				m_State = STATE.IN;

				return true;
			}

			return false;
		}

		// 更新.
		public override bool Update( PhaseBase phase , Player current_player, Player target_player )
		{
			bool result = false;

			// m_StateInfo comes from IsExecute; is_play_player separates the side that chooses
			// locally from the side that waits for the log.
			bool is_play_player = m_StateInfo.IsPlayPlayer();
			switch(m_State)
			{
				// 実行確認
				case STATE.IN:
					if (is_play_player) {
						this.PlayLogInfo = new PlayLogInfo( m_StateInfo );
						this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					}


					// 置ける場所を決める
					int set_index_num = 0;
					m_AISelect = -1;
					for( int i = 0 ; i < target_player.CharacterCard.Count ; i ++ ){
						// Cost is clamped at 0 before the compare, so cost -1 counts as 0 and
						// qualifies while cost 3 does not. Qualifying cards are raised to the
						// BattleTop layer and all others are dimmed.
						if( Math.Max( 0 , target_player.CharacterCard[ i ].Cost ) <= LEVEL_BORDER && !target_player.CharacterCard[ i ].IsState( CardInfo.STATE.REST ) ){
							target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							m_AISelect = target_player.CharacterCard[ i ].PosIndex;

							set_index_num ++;
						}else{
							target_player.CharacterCard[ i ].SetState( CardInfo.STATE.DIM , true );
						}
					}

					// 置ける場所がある
					if( set_index_num > 0 ){


						if (is_play_player) {
							
							Field.Instance.m_FieldUI.FadeIn( 0.4f );							

							m_TargetCharaToRest.Card = Card;
							m_TargetCharaToRest.StartFlow( is_play_player, false , 1 );
							m_State = STATE.CHARA_REST;
						} else {
							m_State = STATE.CONNECT_WAIT;
						}
					}
					else{
						// With no qualifying character, selection and logging are skipped and the
						// state goes straight to cleanup.
						m_State = STATE.EXEC;
					}
					break;

				case STATE.CONNECT_WAIT:

					// Outside PvP the opponent's choice is produced locally: the StateInfo is
					// cloned into a skill log, stamped with the current player's ID, filled by
					// SetAILog and queued, so GetLog below picks it up.
					if (!Setting.Instance.m_IsPvp) {
						PlayLogInfo ai_log = new PlayLogInfo (this.m_StateInfo.Clone ());
						ai_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						ai_log.LogType = PlayLogInfo.TYPE.SKILL;

						SetAILog (current_player, target_player, ai_log);
						PlayLog.Instance.AddLog (ai_log);
					}

					//対戦時必要処理
					//チェスクロック稼働開始
					if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()){
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}
					PlayLogInfo connect_log = PlayLog.Instance.GetLog();
					if( connect_log != null )
					{
						//チェスクロック停止
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						// Logs of any other type are handed to the phase while the state stays, so
						// polling continues until a skill log arrives.
						if( connect_log.LogType == PlayLogInfo.TYPE.SKILL )
						{
							this.PlayLogInfo = connect_log;
							// The recorded PosIndex is copied into slot 0 before StartFlow, so the
							// flow replays the other side's choice.
							m_TargetCharaToRest.m_SelectCharaIndex[ 0 ] = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0237.SELECT_CHARACTER_INDEX ];

							m_TargetCharaToRest.Card = Card;
							m_TargetCharaToRest.StartFlow( false , false , 1 );
							m_State = STATE.CHARA_REST;

						}
						else{
							phase.CommonPlayLogSetting( connect_log );
						}
					}
					break;

				case STATE.CHARA_REST:
					if( m_TargetCharaToRest.UpdateFlow( this.Info , current_player , target_player ) ){

						if (is_play_player) {
							// Only the playing side writes the selected index back into its log
							// and sends it.
							this.PlayLogInfo.Param [(int)SKILL_PARAM_0237.SELECT_CHARACTER_INDEX] = m_TargetCharaToRest.m_SelectCharaIndex [0];

							PlayLog.Instance.AddLog (this.PlayLogInfo);
						}

						m_State = STATE.EXEC;
					}
					break;
				case STATE.EXEC:
					// Cleanup waits for the fade to end, then returns every target character to
					// the Default layer and clears DIM, including those that were never dimmed.
					if( !Field.Instance.m_FieldUI.IsFadeActive () ){

						for( int i = 0 ; i < target_player.CharacterCard.Count ; i ++ ){
							target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
							target_player.CharacterCard[ i ].SetState( CardInfo.STATE.DIM , false );
						}

						result = true;
					}
					break;
			}

			return result;
		}

		// 停止.
		public override void Stop()
		{
			m_State = STATE.NONE;
			return;
		}

		public override void Reset()
		{
			Stop();
		}
		public override void AlreadyDone()
		{
			m_State = STATE.EXEC;
		}

		public override void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
		{
			// Adds 5 to the card's evaluation when at least one target character could be rested.
			if (IsUseAISkill (ai_player, target_player)) {
				data.card_point += 5;
			}
		}

		private bool IsUseAISkill(Player ai_player , Player target_player)
		{
			bool result = false;

			for ( int i = 0 ; i < target_player.CharacterCard.Count ; i ++ ){
				// Unlike the IN scan, this check also excludes BREAK_DONE cards and compares the
				// raw cost without clamping.
				if (target_player.CharacterCard [i].Cost <= LEVEL_BORDER &&
					!target_player.CharacterCard [i].IsState (CardInfo.STATE.REST) &&
					!target_player.CharacterCard [i].IsState (CardInfo.STATE.BREAK_DONE) ) {

					result = true;
				}
			}
			return result;

		}

		// プレイログを作り直す.
		private void SetAILog(Player current_player , Player target_player , PlayLogInfo log)
		{
			// A choice is only filled in when the log's play player is the current player and that
			// player is an AI.
			if (log.LogStateInfo.PlayPlayerID == current_player.Info.ID) {
				if (current_player.IsAI ()) {
					log.Param[ (int)SKILL_PARAM_0237.SELECT_CHARACTER_INDEX ] = -1;

					int power = 0;

					// パワーが高いキャラを指定する
					for( int i = 0 ; i < target_player.CharacterCard.Count ; i ++ ){
						if (target_player.CharacterCard [i].Cost <= LEVEL_BORDER &&
							!target_player.CharacterCard [i].IsState( CardInfo.STATE.REST ) &&
							!target_player.CharacterCard [i].IsState (CardInfo.STATE.BREAK_DONE) ) {

							// Keeps the highest Power, and ties keep the earlier card. While power
							// is still 0, any later eligible card replaces the pick, so powers 0
							// then 3000 pick the second card, and 3000 then 5000 also pick the
							// second.
							if (power == 0 || power < target_player.CharacterCard [i].Power) {
								log.Param [(int)SKILL_PARAM_0237.SELECT_CHARACTER_INDEX] = target_player.CharacterCard [i].PosIndex;
								power = target_player.CharacterCard [i].Power;
							}
						}
					}

					// 高ければ残ってるキャラを指定する
					if( log.Param[(int)SKILL_PARAM_0237.SELECT_CHARACTER_INDEX] == -1 ){
						// Runs only when the first scan found no candidate: it repeats the same
						// scan without the BREAK_DONE filter, and power is still 0 at this point.
						for( int i = 0 ; i < target_player.CharacterCard.Count ; i ++ ){
							if (target_player.CharacterCard [i].Cost <= LEVEL_BORDER &&
								!target_player.CharacterCard [i].IsState( CardInfo.STATE.REST )) {
								
								if (power == 0 || power < target_player.CharacterCard [i].Power) {
									log.Param [(int)SKILL_PARAM_0237.SELECT_CHARACTER_INDEX] = target_player.CharacterCard [i].PosIndex;
									power = target_player.CharacterCard [i].Power;
								}
							}
						}
					}
				}
			}
		}

		private enum STATE
		{
			NONE,				// なし
			PLACE,				// 配置
			PLACE_EXEC,			// 配置実行
			IN,					// 実行確認
			CHARA_REST,			// キャラをレストにする
			CONNECT_WAIT,		// 通信待ち
			EXEC				// 実行
		}

	}

}
