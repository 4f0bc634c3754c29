/*
 * Runs a main-phase activated skill that discards two energy cards, then breaks characters of Cost
 * at most BORDER_LEVEL (1), first on the opposing side and then on the player's own side. Start
 * chooses the path: this side goes to IN and picks the energies through the on-screen list, while
 * the replay of the other side goes to CONNECT_WAITING and moves the logged energies. Both paths
 * meet at TARGET_CHARA_BREAK_IN. Update then steps through the opposing break, the own break, OUT
 * and END, and returns true once the fade has ended. Only the energy picks are written to the log.
 */
using System;
using UnityEngine;

namespace Battle.Skill_0129 {
	/// <summary>
	/// 起動型メインスキル0129の実装
	/// </summary>
	public class Activated : SkillBase
	{
		/// <summary>
		/// スキルパラメータ
		/// </summary>
		public enum SKILL_PARAM_0129 : int { 
			/// <summary>
			/// These are Param slots 3 and 4, addressed as SELECT_ENERGY_INDEX + i for i = 0 and 1.
			/// </summary>
			SELECT_ENERGY_INDEX		= 3,	//! 選択したエナジーのインデックス
			SELECT_ENERGY_INDEX_2	= 4,	//! 選択したエナジーのインデックス
		};
		
		/// <summary>
		/// エナジーに必要な枚数
		/// </summary>
		private const int ENERGY_NUM = 2;	
		
		/// <summary>
		/// レベル条件
		/// </summary>
		private const int BORDER_LEVEL = 1;	
		
		/// <summary>
		/// スキル関連の状態
		/// </summary>
		enum STATE : int {
			/// <summary>
			/// IsRunning treats every value except NONE as running.
			/// </summary>
			NONE,					//!< なにもしてない
			CONNECT_WAITING,		//!< 通信相手用、無くなったエナジーを動かす
			CONNECT_MOVE,			//!< 通信相手用、無くなったエナジーが移動しているの待つ
			IN,
			SELECT,					//!< ドロップするエナジーを選択中
			TARGET_CHARA_BREAK_IN,	//!< キャラを破壊開始
			TARGET_CHARA_BREAK,		//!< 相手のキャラクターを破壊中
			CURRENT_CHARA_BREAK_IN,	//!< キャラ破壊待機
			CURRENT_CHARA_BREAK,	//!< 自分のキャラクターを破壊中
			OUT,					//!< スキル終了
			END,					//終了
		}
		/// <summary>
		/// スキル状態
		/// </summary>
		private STATE	m_State   = STATE.NONE;

		/// <summary>
		/// 対象のカードを破壊する処理のクラス
		/// </summary>
		private TargetCharaToBreak	m_TargetCharaToBreak = new TargetCharaToBreak();
		
		/// <summary>
		/// キャラを破壊する処理のクラス（自分のキャラクター用）
		/// </summary>
		private BattleToBreak	m_BattleToBreak = new BattleToBreak();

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
				// From NONE, the checks must pass in order. ENERGY_NUM cards are discarded later,
				// so with a single energy card the skill is not ready.
				if( IsEnableSkill(current_player,target_player) == false ){
					return SetReady(false);
				}

				if( state_info.Phase != StateInfo.PHASE.MAIN ){
					return SetReady( false );
				}
				if( IsCurrentTurn( state_info, current_player ) == false ){
					return SetReady( false );
				}
				if( current_player.EnergyCard.Count < ENERGY_NUM ){
					return SetReady( false );
				}
				return SetReady( true );
			}
			//相手ターンエンドになったら終了
			if( IsEndTurn(state_info) == false ){
				// While running, the skill reports not ready until IsEndTurn holds, and then
				// returns true.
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
				// The ready flag is cleared, then the path is chosen: IN when this side makes the
				// choices, and CONNECT_WAITING when replaying the log.
				SetReady(false);
			
				//通信相手側がカード操作中かどうか
				m_State = (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true) ? STATE.IN : STATE.CONNECT_WAITING;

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
			//通信相手用、無くなったエナジーを動かす
			case STATE.CONNECT_WAITING:
				// In the replay path, each logged energy card is marked as moving to DROP, with
				// PosIndex placed after the drop pile. For example, with 5 cards already dropped,
				// the cards get 5 and 6.
				for(int i=0;i< ENERGY_NUM; i++){
					int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0129.SELECT_ENERGY_INDEX+i];
					Card card = current_player.EnergyCard[index].Card;
					card.Info.Position = CardInfo.POSITION.DROP;
					card.Info.PosIndex = current_player.DropCard.Count + i;
					card.Info.SetState(CardInfo.STATE.CONTROL,false);
					card.Info.SetState(CardInfo.STATE.HIDE,false);
					card.Info.SetState(CardInfo.STATE.MOVE,true);
				}
				m_State = STATE.CONNECT_MOVE;
				break;
				
			//通信相手用、無くなったエナジーが移動しているの待つ
			case STATE.CONNECT_MOVE:
				//消えたカードが移動してるかチェックして
				bool flag = false;
				// Waits until no card in the energy list that is positioned at DROP is still
				// moving. Both replayed cards are checked, since they remain in EnergyCard until
				// the list update in TARGET_CHARA_BREAK_IN.
				for(int i=0;i< current_player.EnergyCard.Count;i++){
					if( (current_player.EnergyCard[i].Position == CardInfo.POSITION.DROP) &&
						current_player.EnergyCard[i].IsState(CardInfo.STATE.MOVE) == true
					){
							flag = true;
							break;
					}
				}
				//全部フラグなくなったら終了
				if( flag == false ){
					m_State = STATE.TARGET_CHARA_BREAK_IN;	//キャラクター破壊へ
				}
				break;
			//選択開始
			case STATE.IN:
				//確認ウィンドウの文言をセットして
				//選択開始
				Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
				Field.Instance.m_FieldUI.SetConfirmWindowActive(true,null);
				//ドロップ対象のエナジーを選択するFLOWを開始
				Field.Instance.m_SelectCardListFlow.TypeClear();
				Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
				// The list is asked for ENERGY_NUM (2) energy cards.
				Field.Instance.m_SelectCardListFlow.NeedNum = ENERGY_NUM;
				Field.Instance.m_SelectCardListFlow.In(phase,current_player,Info.PlayerType,CardInfo.POSITION.ENERGY);
					
				Field.Instance.m_HandScrollList.End();
				m_State = STATE.SELECT;	//ドロップ先を選択へ
				break;
				
			//ドロップするカードを選択中
			case STATE.SELECT:
				//選択終了したら
				if( Field.Instance.m_SelectCardListFlow.Update() == true ){
					//確認ウィンドウ消して
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false,null);
						
					//外に出す演出開始
					Field.Instance.m_SelectCardListFlow.OutDrop(delegate(){
						//通信相手側のカードを操作してるように表示にする為、情報書き込み
						if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true){	
							for( int i=0;i<ENERGY_NUM;i++){
								//選択したエナジーのインデックスをプレイログ情報に保存して
								this.PlayLogInfo.Param[(int)SKILL_PARAM_0129.SELECT_ENERGY_INDEX+i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
							}
							// The log is added here, before any character is broken, with only the
							// two energy slots filled.
							PlayLog.Instance.AddLog(this.PlayLogInfo);
						}

						// The move to the break step waits for OutDrop to run this callback.
						m_State = STATE.TARGET_CHARA_BREAK_IN;	//キャラクター破壊へ
					});
				}
				break;
				
			//キャラクター破壊へ
			case STATE.TARGET_CHARA_BREAK_IN:
				//選択したエナジーカードをドロップ情報に入れて
				//エナジー情報から除外
				int setNum = current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );	
				// Both the local path and the replay path reach this state, so the list update and
				// the counter refresh run once for either side.
				int	trimNum = current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );				
					
				//エナジー数の表示を修正して
				Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );
					
				//ドロップ数の表示を修正する
				Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
					
				////////////////////
				// 対象のキャラを壊す
				
				//対象のキャラのイメージをONにして
				int charaCard		= 0;
				// Opposing characters with Cost of 1 or less are raised and counted, and the
				// others are dimmed. For example, costs 1, 3 and 0 give charaCard 2, with the Cost
				// 3 character dimmed.
				for(int i=0;i< target_player.CharacterCard.Count;i++){
					//レベル条件以下なら破壊できるので枠を上げて
					if( target_player.CharacterCard[i].Cost <= BORDER_LEVEL ){
						target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
						charaCard++;
					}else{
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,true);
					}
				}
				//破壊できるキャラクターがいるかで判定
				if( charaCard > 0 )
				{
					//背景フェードイン開始しておいて
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					
					// The PosIndex of every character that is not dimmed is preloaded into the
					// selection, and the flow is told to expect charaCard characters, so it starts
					// with all eligible ones already selected.
					int index = 0;
					for(int i=0;i< target_player.CharacterCard.Count; i++ ){
						//暗くなっていないキャラは最初から選択されている
						if(	!target_player.CharacterCard[i].IsState(CardInfo.STATE.DIM) ){
							m_TargetCharaToBreak.m_SelectCharaIndex[index] = target_player.CharacterCard[i].PosIndex;
							index++;
						}
					}
					//破壊するキャラの選択FLOWを開始する
					m_TargetCharaToBreak.StartFlow(false,charaCard,false,StateInfo.IsBattleChange);
					m_State = STATE.TARGET_CHARA_BREAK;	//対象のキャラを破壊中
				}else{
					//相手がいないの場合は何もせず終わる
					m_State = STATE.CURRENT_CHARA_BREAK_IN;	//自分のキャラの破壊処理へ
				}
				break;
				
			//相手のキャラクターを壊す
			case STATE.TARGET_CHARA_BREAK:
				//自分のキャラクター選択へ
				if( m_TargetCharaToBreak.UpdateFlow(Info,current_player,target_player ) == true ){
					m_State = STATE.CURRENT_CHARA_BREAK_IN;
				}
				break;
			
			//これをやらないと自分のキャラを選択する時に相手に影響が出てそのキャラ以外が暗くなったまま
			case STATE.CURRENT_CHARA_BREAK_IN: 
				// This runs after the opposing break and also when there was no opposing target,
				// so the opposing side is restored before the own side is marked.
				for(int i=0;i< target_player.CharacterCard.Count; i++ ){
					target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );			
					target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,false);
				}
				
				//自分
				int	current_num = 0;
				// Own characters qualify only when their Cost is 1 or less and IsPlayerSkillBreak
				// accepts them; the rest are dimmed.
				for(int i=0;i< current_player.CharacterCard.Count; i++ ){
					//レベル条件以下で破壊できるのなら
					if( current_player.CharacterCard[i].Cost <= BORDER_LEVEL && IsPlayerSkillBreak( current_player, current_player.CharacterCard[i] ) == true ){
						//イメージをONにする
						current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
						current_num++;
					}else{
						current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,true);
					}
				}
				//破壊できるキャラクターがいるかで判定
				if( current_num > 0 )
				{
					//背景フェードイン開始しておいて
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					
					// As on the opposing side, every character that is not dimmed is preloaded,
					// and current_num is given as the count.
					int index = 0;
					for(int i=0;i< current_player.CharacterCard.Count; i++ ){
						//暗くなっていないキャラは最初から選択されている
						if(!current_player.CharacterCard[i].IsState(CardInfo.STATE.DIM) ){
							m_BattleToBreak.m_SelectCharaIndex[index] = current_player.CharacterCard[i].PosIndex;
							index++;
						}
					}
					//破壊するキャラの選択FLOWを開始する
					m_BattleToBreak.StartFlow(false,current_num,false,StateInfo.IsBattleChange);
					m_State = STATE.CURRENT_CHARA_BREAK;	//対象のキャラを破壊中
				}else{
					//なにもなかった無しで終了
					m_State = STATE.OUT;
				}
				break;
			//自分のキャラクターを壊す
			case STATE.CURRENT_CHARA_BREAK:
				//破壊が終わったら終了へ
				if( m_BattleToBreak.UpdateFlow(Info,current_player,target_player ) == true ){
					m_State = STATE.OUT;
				}
				break;
				
			//外に出す
			case STATE.OUT:
				//背景フェードアウト
				Field.Instance.m_FieldUI.FadeOut(null, 0);
				
				//自分のキャラも戻しておく
				for(int i=0;i< current_player.CharacterCard.Count; i++ ){
					// Own characters are restored once the fade-out has begun. END then waits for
					// that fade before returning true.
					current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
					current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,false);
				}
				
				//終了待ち
				m_State = STATE.END;
				break;
				
			//終了待ち
			case STATE.END:
				//フェードが終わったら
				if( Field.Instance.m_FieldUI.IsFadeActive() == false ){
					// Until the fade ends, Update keeps returning false in END.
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
			// Stop only resets the state; layers and dim flags are cleared only by the states that
			// reach OUT.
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
