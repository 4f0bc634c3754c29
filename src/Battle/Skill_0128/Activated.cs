/*
 * Runs a main-phase activated skill for a card in the character position. It puts one hand card
 * into the energy zone, then breaks one opposing character whose Cost is no greater than the
 * energy count. Start prepares the hand-to-energy flow and moves to FADE. Update then advances one
 * state per call through HAND_ENERGY and, when a target exists, CHARA_BREAK, reaching EXEC, which
 * returns true once the fade has ended. This side writes its choices into PlayLogInfo.Param and
 * adds the log, while the replay of the other side reads them back.
 */
using UnityEngine;

namespace Battle.Skill_0128 {
	/// <summary>
	/// 起動型メインスキル0128の実装
	/// </summary>
	public class Activated : SkillBase
	{
		/// <summary>
		/// スキルパラメータ
		/// </summary>
		public enum SKILL_PARAM_0128 : int { 
			/// <summary>
			/// These are slots 3 and 4 of PlayLogInfo.Param. SELECT_CHARACTER_INDEX is set to -1
			/// when no character was breakable.
			/// </summary>
			SELECT_HAND_INDEX		= 3,		//! 選択した手札のインデックス
			SELECT_CHARACTER_INDEX	= 4,	//! 選択したキャラクターのインデックス
		};
		
		/// <summary>
		/// スキル関連の状態
		/// </summary>
		enum STATE : int {
			NONE,					//!< なにもしてない
			FADE,					//!< フェードイン
			HAND_ENERGY,			//!< 手札をエナジーチャージ中
			CHARA_BREAK,			//!< キャラクター破壊中
			EXEC,					//!< 効果発動
		}
		/// <summary>
		/// スキル状態
		/// </summary>
		private STATE	m_State   = STATE.NONE;
		
		/// <summary>
		/// 発動したターン
		/// </summary>
		private	int		m_ExecTurn = 0;
		
		/// <summary>
		/// 手札をエナジーにする処理のクラス
		/// </summary>
		private HandToEnergy	m_HandToEnergy = new HandToEnergy();
		
		/// <summary>
		/// 対象のカードを破壊する処理のクラス
		/// </summary>
		private TargetCharaToBreak	m_TargetCharaToBreak = new TargetCharaToBreak();

		/// <summary>
		/// 生成
		/// </summary>
		/// <returns>生成したスキルのインスタンス</returns>
		public static SkillBase Create()
		{
			return new Activated();
		}
		
		/// <summary>
		/// スキルの種類を取得する
		/// </summary>
		/// <returns>スキルの種類</returns>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;	 
		}
		
		/// <summary>
		/// スキルエフェクト再生
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );		
		}
		
		/// <summary>
		/// スキルエフェクト再生有無
		/// </summary>
		/// <returns>再生無し</returns>
		public override bool IsPlayEffect()
		{
			return false;
		}

		/// <summary>
		/// スキル実行中判断
		/// </summary>
		/// <param name="current_player">現プレイヤー</param>
		/// <param name="target_player">対象プレイヤー</param>
		/// <returns>状態がNONE以外（何かやってる場合）は実行中</returns>
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ){
				return true;
			}
			return false;
		}

		/// <summary>
		/// スキル実行有無
		/// </summary>
		/// <param name="state_info">ステート情報</param>
		/// <param name="current_player">自身プレイヤー</param>
		/// <param name="target_player">対象プレイヤー</param>
		/// <returns>実行する=true</returns>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			//ステータスはじめ
			if( m_State == STATE.NONE ){
				// The checks require, in order, the MAIN phase, this player's turn, this card
				// placed as a character and a non-empty hand. The turn of a passing check is kept
				// for the running check below.
				if( state_info.Phase != StateInfo.PHASE.MAIN ){
					return SetReady( false );
				}
				if( IsCurrentTurn( state_info, current_player ) == false ){
					return SetReady( false );
				}
				if( Info.Position != CardInfo.POSITION.CHARACTER ){
					return SetReady( false );
				}
				if (current_player.HandCard.Count > 0) {
					m_ExecTurn = state_info.Turn;	//実行ターンを入れておく
					return SetReady( true );
				}
				return SetReady( false );
			}
			// While running, the skill reports not ready in the turn it was checked in, and true
			// afterwards.
			if (m_ExecTurn == state_info.Turn) {
				return SetReady( false );
			}
			return true;
		}

		/// <summary>
		/// スキル実行
		/// </summary>
		/// <param name="current_player">現在のプレイヤー</param>
		/// <param name="target_player">対象のプレイヤー</param>
		/// <param name="log">プレイログ情報</param>
		/// <returns>実行開始したら=true、そうでなかったら=false</returns>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{	
			if( m_State == STATE.NONE ){
				this.PlayLogInfo = log;
				
				//通信相手側がカード操作中かどうか
				bool play_player = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
				// Start runs the hand-to-energy flow itself, presetting the logged hand index when
				// replaying, so FADE only has to begin the background fade.
				if( play_player == false ){
					//通信相手側の場合選択するカードを操作してるように表示
					m_HandToEnergy.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0128.SELECT_HAND_INDEX];
				}
				
				//手札からエナジーにするフローを開始
				m_HandToEnergy.StartFlow(null,play_player);

				//フェードイン開始
				m_State = STATE.FADE;

				return true;
			}
			Stop();
			return false;
		}

		/// <summary>
		/// スキル実行中処理
		/// </summary>
		/// <param name="phase">フェーズ管理クラス</param>
		/// <param name="current_player">現プレイヤー</param>
		/// <param name="target_player">対象プレイヤー</param>
		/// <returns>trueの場合処理終了</returns>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			//返す値
			bool	return_flag = false;

			switch( m_State )
			{
			//フェードイン開始
			case STATE.FADE:	
				//背景フェードイン開始しておいて
				Field.Instance.m_FieldUI.FadeIn(0.4f);
				//エナジーにセットへ
				m_State = STATE.HAND_ENERGY;
				break;
				
			//エナジーにセット開始
			case STATE.HAND_ENERGY:
				//手札からエナジーの処理中
				if(m_HandToEnergy.UpdateFlow(Info,current_player) == true)
				{		
					//通信相手用プレイログ作成中の場合は、プレイログ書いたり
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true ){
						//選択したカードのインデックスをプレイログ情報に保存して
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0128.SELECT_HAND_INDEX] = m_HandToEnergy.m_SelectHandIndex;
					}
					
					//対象のキャラのイメージをONにして
					int charaCard		= 0;
					// The energy count is taken once the hand-to-energy flow reports done. For
					// example, with 3 energies, characters of Cost 3 or less are raised and
					// counted, while a Cost 4 one is dimmed.
					int energyCard		= current_player.EnergyCard.Count;
					for(int i=0;i< target_player.CharacterCard.Count;i++){
						//エナジーカードの数以下なら破壊できるので枠を上げて
						if( target_player.CharacterCard[i].Cost <= energyCard ){
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
							charaCard++;
						}else{
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,true);
						}
					}
					//破壊できるキャラクターがいるかで判定
					if( charaCard > 0 )
					{
						//通信相手側がカード操作中かどうか
						bool play_player = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
						// When replaying, the logged character index is preset so the break flow
						// shows the recorded choice.
						if( play_player == false ){
							//通信相手側の場合選択するカードを操作してるように表示
							m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0128.SELECT_CHARACTER_INDEX];
							m_State = STATE.CHARA_BREAK;	//対象のキャラを破壊中
						}
						//破壊するキャラの選択FLOWを開始する
						m_TargetCharaToBreak.StartFlow(play_player,1,false,StateInfo.IsBattleChange);
						m_State = STATE.CHARA_BREAK;	//対象のキャラを破壊中
					}else{
						//対象がいないの場合は何もせず終わる
						if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true ){
							//キャラの選択は無しだったのプレイログてきとーし
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0128.SELECT_CHARACTER_INDEX] = -1;
					
							//プレイログ追加
							PlayLog.Instance.AddLog(this.PlayLogInfo);
						}
						//背景フェードアウト
						Field.Instance.m_FieldUI.FadeOut(null, 0);
						
						// With no breakable character, this side logs -1 and adds the log, and the
						// fade-out starts here because CHARA_BREAK is skipped. EXEC then waits for
						// this fade.
						m_State = STATE.EXEC;	//効果発動へ
					}
				}
				break;
				
			//対象のキャラクターを壊す
			case STATE.CHARA_BREAK:
				//対象キャラのイメージをONにして、追加先を表示して
				if( m_TargetCharaToBreak.UpdateFlow(Info,current_player,target_player ) == true )
				{
					//通信相手側がカード操作中かどうか
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true ){
						//通信相手用にプレイログを追加して
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0128.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
						// The log is added once per run, either here or in the no-target branch.
						PlayLog.Instance.AddLog(this.PlayLogInfo);
					}
					//背景フェードアウト
					Field.Instance.m_FieldUI.FadeOut(null, 0);
					
					//発動する
					m_State = STATE.EXEC;
				}
				break;
				
			//効果発動
			case STATE.EXEC:
				//フェード完全に終わらないと、対象位置のカード参照できないし、通信相手用プレイログがデタラメになる
				if( Field.Instance.m_FieldUI.IsFadeActive() == false ){
					//選択したキャラを戻す処理
					for(int i=0;i< target_player.CharacterCard.Count;i++){
						// Both marks set in HAND_ENERGY are cleared for every opposing character,
						// whether it was raised or dimmed.
						target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,false);
					}
					return_flag = true;
				}
				break;
			}
			return return_flag;
		}
		
		/// <summary>
		/// 中断処理
		/// </summary>
		public override void Stop()
		{
			// Stop only resets the state; nothing on the cards is undone.
			m_State = STATE.NONE;
		}
		
		/// <summary>
		/// リセット処理
		/// </summary>
		public override void Reset()
		{
			Stop();
		}
	}
}
