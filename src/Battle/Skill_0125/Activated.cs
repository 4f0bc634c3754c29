/*
 * Runs a main-phase activated skill for a card in the hero position as a state machine driven by
 * Update. It discards one hand card and then two energy cards, raises this card's Strike by one
 * and marks it non-active, and finally lets the player pick an opposing character to break.
 * IsExecute gates the start, Start moves m_State from NONE to FADE, and each Update call handles
 * one state, returning true from EXEC once the background fade has ended. When this side is
 * acting, each choice is written into PlayLogInfo.Param at the SKILL_PARAM_0125 slots and the log
 * is added; when replaying the other side, the same slots are read back to drive the shown
 * selections.
 */
using System;
using UnityEngine;

namespace Battle.Skill_0125 {
	/// <summary>
	/// 起動型メインスキル0125の実装
	/// </summary>
	public class Activated : SkillBase
	{
		/// <summary>
		/// スキルパラメータ
		/// </summary>
		public enum SKILL_PARAM_0125 : int { 
			SELECT_HAND_INDEX		= 3,	//! 選択した手札のインデックス
			/// <summary>
			/// These values are indices into PlayLogInfo.Param. The two energy slots must stay
			/// adjacent, because the energy loops use Param[SELECT_ENERGY_INDEX_1 + i] for i = 0
			/// and 1, which gives slots 4 and 5.
			/// </summary>
			SELECT_ENERGY_INDEX_1	= 4,	//! 選択したエナジーのインデックス１
			SELECT_ENERGY_INDEX_2	= 5,	//! 選択したエナジーのインデックス２
			SELECT_CHARACTER_INDEX	= 6,	//! 選択したキャラクターのインデックス
		};

		/// <summary>
		/// ドロップに必要な枚数
		/// </summary>
		private const int DROP_NUM = 2;	
		/// <summary>
		/// パワー上昇のパラメータ
		/// </summary>
		private const int UP_STRIKE_PARAM = 1;	
		/// <summary>
		/// スキル関連の状態
		/// </summary>
		enum STATE : int {
			/// <summary>
			/// IsRunning treats every value except NONE as running, and Start only begins from
			/// NONE.
			/// </summary>
			NONE,					//!< なにもしてない
			FADE,					//!< フェードイン
			HAND_DROP,				//!< 手札をドロップ中
			ENERGY_SELECT,			//!< ドロップするエナジーを選択中
			ENERGY_DROP,			//!< エナジーをドロップしてる所
			ENERGY_SELECT_CONNECT,	//!< 通信用エナジー選択フェーズ
			ENERGY_DROP_CONNECT,	//!< 通信用エナジードロップ開始
			UP_PARAM,				//!< パラメータを上げる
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
		/// 選択ナンバー
		/// </summary>
		private	int		m_SelectNum = 0;
		/// <summary>
		/// 選択中のカード
		/// </summary>
		private Card	m_SelectCard;
		/// <summary>
		/// 手札をドロップする処理のクラス
		/// </summary>
		private HandToDrop	m_HandToDrop = new HandToDrop();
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
				// From NONE, the checks run in order, and the first one that fails returns
				// SetReady(false), whose result IsExecute passes on.
				if( IsEnableSkill(current_player,target_player) == false ){
					return SetReady( false );
				}
				if( state_info.Phase != StateInfo.PHASE.MAIN ){
					return SetReady( false );
				}
				if( IsCurrentTurn( state_info, current_player ) == false ){
					return SetReady( false );
				}
				if( Info.Position != CardInfo.POSITION.HERO ){
					return SetReady( false );
				}
				// DROP_NUM energy cards are discarded later, so with only one energy card the
				// skill is refused here.
				if (current_player.EnergyCard.Count < DROP_NUM){
					return SetReady( false );
				}
				// An empty hand also refuses, since the first step discards a hand card. On
				// success the turn number is kept for the running check below.
				if (current_player.HandCard.Count > 0) {
					m_ExecTurn = state_info.Turn;	//実行ターンを入れておく
					return SetReady( true );
				}
				return SetReady( false );
			}
			// Once running, the skill reports not ready during the turn it was checked in, and
			// true in any later turn.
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
			// The skill starts only from NONE: it stores the log for the later reads and writes,
			// moves to FADE and clears the ready flag. Calling Start while already running resets
			// through Stop and returns false.
			if( m_State == STATE.NONE ){
				this.PlayLogInfo = log;
				m_State = STATE.FADE;
				SetReady(false);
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

			// Each call handles the current state once and usually advances it; only EXEC can make
			// the method return true.
			switch( m_State )
			{
			//フェードイン開始
			case STATE.FADE:	
				//背景フェードイン開始しておいて
				Field.Instance.m_FieldUI.FadeIn(0.4f);
				
				//通信相手側がカード操作中かどうか
				bool play_player = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
				// When the log belongs to the other side, the recorded hand index is preset so the
				// drop flow shows that card being picked.
				if( play_player == false ){
					//通信相手側の場合選択するカードを操作してるように表示
					m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0125.SELECT_HAND_INDEX];
				}
				
				//手札からドロップするフローを開始
				m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
				m_HandToDrop.StartFlow(play_player);
				
				m_State = STATE.HAND_DROP;	//手札からドロップ処理へ
				
				break;
			//エナジーをドロップ開始
			case STATE.HAND_DROP:
				//手札からドロップの処理中
				if(m_HandToDrop.UpdateFlow(Info,current_player) == true)
				{
					//背景フェードアウト
					Field.Instance.m_FieldUI.FadeOut(null, 0);
						
					//通信相手用プレイログ作成中の場合は、次はエナジー２枚ドロップなので、
					//フェードインやプレイログ書いたり
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true ){
						//選択したカードのインデックスをプレイログ情報に保存して
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0125.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
								
						// Only this side picks the energies through the on-screen list. The replay
						// path goes to ENERGY_SELECT_CONNECT and reads its picks from the log
						// instead.
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true,null);
					
						//ドロップ対象のエナジーを選択するFLOWを開始
						Field.Instance.m_SelectCardListFlow.TypeClear();
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
						// The list is asked for DROP_NUM (2) energy cards.
						Field.Instance.m_SelectCardListFlow.NeedNum = DROP_NUM;
						Field.Instance.m_SelectCardListFlow.In(phase,current_player,Info.PlayerType,CardInfo.POSITION.ENERGY);
					
						Field.Instance.m_HandScrollList.End();
						m_State = STATE.ENERGY_SELECT;	//ドロップするエナジーを選択へ
					}else{
						//通信相手の場合は別処理
						m_State = STATE.ENERGY_SELECT_CONNECT;
					}
				}
				break;
				
			//ドロップするカードを選択中
			case STATE.ENERGY_SELECT:
				//選択終了したら
				if( Field.Instance.m_SelectCardListFlow.Update() == true ){
					//確認ウィンドウ消して
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false,null);
						
					//外に出す演出開始
					Field.Instance.m_SelectCardListFlow.OutDrop(delegate(){
						//通信相手側のカードを操作してるように表示にする為、情報書き込み
						if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true){	
							// The picked indices go to Param slots 4 and 5, the same slots the
							// replay path reads in ENERGY_SELECT_CONNECT.
							for( int i=0;i<DROP_NUM;i++){
								m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
								//選択したエナジーのインデックスをプレイログ情報に保存して
								this.PlayLogInfo.Param[(int)SKILL_PARAM_0125.SELECT_ENERGY_INDEX_1+i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
							}
						}
						
						// The move to ENERGY_DROP waits for OutDrop to run this callback.
						m_State = STATE.ENERGY_DROP;	//エナジードロップへ
					});
				}
				break;
			//エナジー選択フェーズ通信用
			case STATE.ENERGY_SELECT_CONNECT:
				// In the replay path, each logged energy index is looked up in EnergyCard and that
				// card is marked as moving to DROP, with PosIndex placed after the current drop
				// pile. For example, with 3 cards already dropped, the two cards get 3 and 4. The
				// lists themselves are updated later, in ENERGY_DROP.
				for(int i=0;i<DROP_NUM;i++){
					int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0125.SELECT_ENERGY_INDEX_1+i];
					m_SelectCard = current_player.EnergyCard[index].Card;
					m_SelectCard.Info.Position = CardInfo.POSITION.DROP;
					m_SelectCard.Info.PosIndex = current_player.DropCard.Count + i;
					m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL,false);
					m_SelectCard.Info.SetState(CardInfo.STATE.HIDE,false);
					m_SelectCard.Info.SetState(CardInfo.STATE.MOVE,true);
				}
				m_State = STATE.ENERGY_DROP_CONNECT;
				break;
				
			//通信用ドロップ待機
			case STATE.ENERGY_DROP_CONNECT:
				//通信用に入ったカードのドロップ演出が終わったら
				if( m_SelectCard.Info.IsState(CardInfo.STATE.MOVE) == false ){
					// Only the last card handled by the replay loop is checked, because
					// m_SelectCard is left pointing at it.
					m_State = STATE.ENERGY_DROP;	//エナジードロップへ
				}
				break;
				
			//エナジーをドロップ
			case STATE.ENERGY_DROP:
				//選択したエナジーカードをドロップ情報に入れて
				//エナジー情報から除外
				int setNum = current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );	
				int	trimNum = current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );				
					
				//エナジー数の表示を修正して
				Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );
					
				//ドロップ数の表示を修正する
				Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
					
				m_State = STATE.UP_PARAM;	//パワー上昇へ
				break;
				
			//パワーアップ
			case STATE.UP_PARAM:
				/////////////////////////////
				//自身のスキルのパワーアップ
				Info.SetState(CardInfo.STATE.NON_ACTIVE,true); 	//行動不能にして
				// Strike rises by UP_STRIKE_PARAM (1) and the card is marked non-active. Stop
				// reverses both changes, but only when it is called in EXEC.
				Info.Strike += UP_STRIKE_PARAM;					//パワーを増加させて
				Info.IsUpdateParam = true;						//ステータス更新フラグを立てて
					
				//対象キャラのイメージをONにして
				int num = 0;
				// Every opposing character is raised to the BattleTop layer without a filter, so
				// num ends equal to CharacterCard.Count. With zero characters, the break step is
				// skipped.
				for(int i=0;i< target_player.CharacterCard.Count;i++){
					target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
					num++;
				}
					
				if( num > 0 )
				{
					//背景フェードイン開始しておいて
					Field.Instance.m_FieldUI.FadeIn(0.4f);		
				
					//通信相手側がカード操作中かどうか
					bool break_play_player = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
					// When replaying, the logged character index is preset so the break flow shows
					// the recorded choice.
					if( break_play_player == false ){
						//通信相手側の場合選択するカードを操作してるように表示
						m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0125.SELECT_CHARACTER_INDEX];
					}
				
					//破壊するキャラの選択FLOWを開始する
					m_TargetCharaToBreak.StartFlow(break_play_player,1,false,StateInfo.IsBattleChange);
					m_State = STATE.CHARA_BREAK;	//対象のキャラを破壊中
				}else{
					//対象がいないの場合は何もせず終わる
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true ){
						//キャラの選択は無しだったのプレイログてきとーし
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0125.SELECT_CHARACTER_INDEX] = -1;
					
						//プレイログ追加
						PlayLog.Instance.AddLog(this.PlayLogInfo);
					}
					// With nothing to break, this side logs -1 for the character slot and adds the
					// log here, because CHARA_BREAK, which normally adds it, is skipped.
					m_State = STATE.EXEC;	//効果発動へ
				}
				break;
				
			//対象のキャラクターを壊す
			case STATE.CHARA_BREAK:
				//対象キャラのイメージをONにして、追加先を表示して
				if( m_TargetCharaToBreak.UpdateFlow(Info,current_player,target_player ) == true ){
					//背景フェードアウト
					Field.Instance.m_FieldUI.FadeOut(null, 0);
						
					//通信相手側がカード操作中かどうか
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true ){
						//通信相手用にプレイログを追加して
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0125.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
						// The log is added once per run, either here or in UP_PARAM. Every choice
						// slot has been filled before that point.
						PlayLog.Instance.AddLog(this.PlayLogInfo);
					}
					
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
						// The layers raised in UP_PARAM go back to Default only after the fade
						// ends; until then Update keeps returning false.
						target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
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
			// Only in EXEC are the Strike bonus and the non-active mark withdrawn. A stop in any
			// earlier state only resets m_State.
			if( m_State == STATE.EXEC )
			{
				Info.SetState(CardInfo.STATE.NON_ACTIVE,false); //行動不能を解除して
				Info.Strike -= UP_STRIKE_PARAM;					//パワーを減少させて
				Info.IsUpdateParam = true;						//ステータス更新フラグを立てて
			}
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
