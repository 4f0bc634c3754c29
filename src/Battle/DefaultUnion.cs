/*
 * Combines cards. It can run when its owner can pay m_CostList from energy cards, holds enough
 * hand cards, and has two other hand cards whose character IDs contain the first and second
 * entries of m_DropCharaList with equal Power. Subclasses fill in cost, drop count, draw count and
 * character IDs through the protected setters. Start optionally routes through a draw step. Update
 * then draws, waits for hand cards to stop moving, marks the card as UNION and runs a
 * PhaseBase.UnionEffectFlow until it reports done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//-----------------------
// スキル：ユニオン
//-----------------------

namespace Battle
{
	public class DefaultUnion : SkillBase
	{
		//----------------------------
		// 定数
		//----------------------------
		public enum LOG_SKILL_UNION : int
		{
			POSITION = 0,
			INDEX,
		}

		//===========================================================
		// スキル情報
		//===========================================================
		protected enum STATE
		{
			NONE,					// なし
			DRAW,					// ドロー時はドローする
			DRAW_WAIT,				// ドロー時はドローモーション待ち
			START,					// ドローモーション待ち終了
			EXEC,					// スキル演出
		}
		
		/// <summary>
		/// The hand must hold at least m_DropNum + 1 cards; for example, 2 drops need 3 cards,
		/// because the union card itself is in hand.
		/// </summary>
		protected int				m_DropNum;					// コストに支払えるコストの数
		/// <summary>
		/// A value greater than zero routes Start through DRAW; zero or less goes straight to
		/// START.
		/// </summary>
		protected int				m_DrawNum;					// ドロー枚数
		protected STATE				m_State;					// 現在の状態
		protected CardInfo.CostInfo m_CostList = new CardInfo.CostInfo();	// 支払いコスト
		
		protected List<int>			m_DropIndexList		= new List<int>();		// ドロップするカードのインデックス
		/// <summary>
		/// IsExecute reads entries 0 and 1, so at least two IDs must be added before it runs.
		/// </summary>
		protected List<string>		m_DropCharaList		= new List<string>();	// 選択できるカードのキャラID
		/// <summary>
		/// Created fresh in each Start.
		/// </summary>
		protected PhaseBase.UnionEffectFlow		m_UnionEffectFlow;
		/// <summary>
		/// Set only when IsExecute succeeds.
		/// </summary>
		protected Player			m_CurrentPlayer;

		//------------------------------
		// コストの取得
		//------------------------------
		public CardInfo.CostInfo CostList {
			get { return m_CostList; }
		}

		//------------------------------
		// 捨てるカードの配置情報を取得
		//------------------------------
		public List<int> DropIndexList {
			get { return m_DropIndexList; }
		}
		//------------------------------
		// コストに支払えるコストの数を取得
		//------------------------------
		public int DropNum {
			get { return m_DropNum; }
		}
		//------------------------------
		// コストに支払えるカードのキャラIDを取得
		//------------------------------
		public List<string> DropCharaList {
			get { return m_DropCharaList; }
		}
		//------------------------------
		// ドロー枚数を取得
		//------------------------------
		public int DrawNum {
			get { return m_DrawNum; }
		}



		//---------------------------------------
		// コストを設定する
		//---------------------------------------
		protected void SetCost( string colorID, int num ) {
			m_CostList.Set( colorID, num );
		}
		//---------------------------------------
		// コストを支払えるコストの数を設定する
		//---------------------------------------
		protected void SetDropNum( int num ) {
			m_DropNum = num;
		}
		//---------------------------------------
		// ドロー枚数を設定する
		//---------------------------------------
		protected void SetDrawNum( int num ) {
			m_DrawNum = num;
		}
		//---------------------------------------
		// 捨てるカードのキャラIDを追加する
		//---------------------------------------
		protected void AddDropCharaID( string chara_id ) {
			m_DropCharaList.Add( chara_id );
		}

		//----------------------------
		// スキルタイプを返す
		//----------------------------
		public override SKILL_TYPE GetSkillType() {
			return SKILL_TYPE.UNION;
		}
		//----------------------------
		// スキル開始判定
		//----------------------------
		public override bool IsPlayEffect() {
			return ( m_State == STATE.START );
		}
		//----------------------------
		// スキル開始判定
		//----------------------------
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )		return true;
			return false;
		}
		//----------------------------------------
		// スキル開始判定
		//----------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				// The owner is whichever side matches Info.PlayerID, so the checks work on either
				// player's turn.
				Player player = ( Info.PlayerID == current_player.Info.ID ) ? current_player : target_player;
	
				// 汎用条件
				if( !IsEnableSkill( current_player, target_player ) ) 			return SetReady( false );
				// コスト支払える
				if( !BattleUtility.IsExistPayCost( player.EnergyCard, CostList, true ) )		return SetReady( false );
				// 手札が足りている
				if( player.HandCard.Count < (m_DropNum + 1) ) 		return SetReady( false );	// （ユニオン自身のカードは除く）
				
				//----------------------------------
				// 特殊条件
				//----------------------------------
				bool	isComplete = false;
				// Copies of the hand filtered to cards whose CharaID contains the given ID,
				// excluding the union card by matching PosIndex.
				List<CardInfo> listDrop1 = new List<CardInfo>( player.HandCard );
				listDrop1.RemoveAll((CardInfo info) => {	
					return !CardTable.IsContainChar( info.CharaID, m_DropCharaList[0]) || (info.PosIndex == Info.PosIndex);	// 特殊なカードキャラID or 自身のカード
				});

				List<CardInfo> listDrop2 = new List<CardInfo>( player.HandCard );
				listDrop2.RemoveAll((CardInfo info) => {	
					return !CardTable.IsContainChar( info.CharaID, m_DropCharaList[1]) || (info.PosIndex == Info.PosIndex);	// 特殊なカードキャラID or 自身のカード
				});
				
				// 取り除けるカードがあれば実行可能
				for( int i = 0 ; i < listDrop1.Count ; i++ ) {
					for( int j = 0 ; j < listDrop2.Count ; j++ ) {
						if( listDrop1[i].Power == listDrop2[j].Power ) {
							isComplete = true;
							break;		// 残りはスキップ
						}
					}
				}
				
				if( !isComplete )		return SetReady( false );

				// プレイヤー情報を格納しておく
				m_CurrentPlayer = current_player;
				
				return SetReady( true );
			}
			return false;
		}
		//----------------------------------------
		// スキル処理を開始する
		//----------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{
				m_UnionEffectFlow = new PhaseBase.UnionEffectFlow();
				// The incoming play log is kept, and IsReady is cleared before the state changes.
				PlayLogInfo = log;

				// コスト利用フラグ
				IsReady = false;
				
				// ドロー枚数が０以上の場合ドローステートに遷移
				if( m_DrawNum > 0 ) {
					m_State = STATE.DRAW;
				}
				// ０以下はコスト払い開始
				else {
					m_State = STATE.START;
				}
				return true;
			}
			return false;
		}
		//----------------------------------------
		// 更新処理
		//----------------------------------------
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool complete = false;
	
			switch( m_State )
			{
				//-------------------------------
				// デッキからドロー
				//-------------------------------
				case STATE.DRAW: {
					// ドロー
					current_player.Deck.Draw( current_player.HandCard, m_DrawNum );
					
					// カード情報更新
					for( int i = 0 ; i < current_player.HandCard.Count ; ++i ) {
						// After drawing, every hand card is renumbered and set moving; for
						// example, 4 cards plus 2 drawn gives PosIndex 0 to 5 and PosNum 6.
						current_player.HandCard[i].PosIndex			= i;
						current_player.HandCard[i].PosNum			= current_player.HandCard.Count;
						current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
						current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
					}

					// デッキのカード残数を再描画
					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType );
					// デッキアウトチェック
					phase.CheckDeckOut( current_player, target_player );

					m_State = STATE.DRAW_WAIT;
					break;
				}
				
				//-------------------------------
				// カードが並び直るのを待つ
				//-------------------------------
				case STATE.DRAW_WAIT: {
					// ドロー中のカードがあるかチェック
					bool isDraw = false;
					// The state stays in DRAW_WAIT while any hand card still has MOVE.
					for( int i = 0 ; i < current_player.HandCard.Count ; ++i ) {
						if( current_player.HandCard[i].IsState( CardInfo.STATE.MOVE ) ) {
							isDraw = true;
							break;
						}
					}
					
					// ドローが終了
					if( !isDraw ) {
						m_State = STATE.START;
					}
					break;
				}
				
				//-------------------------------
				// 演出開始
				//-------------------------------
				case STATE.START: {
					// The card info returned by GetCardInfo(false) gets UNION set before the flow
					// is initialised with it.
					CardInfo	baseCardInfo = this.Card.GetCardInfo(false);
					baseCardInfo.SetState( CardInfo.STATE.UNION, true );

					m_UnionEffectFlow.Init( current_player, baseCardInfo );
					m_State = STATE.EXEC;
					break;
				}
	
				//-------------------------------
				// 演出再生中
				//-------------------------------
				case STATE.EXEC: {
					// Completion is decided by the effect flow alone.
					if( m_UnionEffectFlow.Update() )
					{
						complete = true;		// 終了が来たらTRUE
					}
					break;
				}
			}
			return complete;
		}
		//----------------------------------------
		// スキル処理を停止する
		//----------------------------------------
		public override void Stop() {

		}
		//----------------------------------------
		// スキルをリセットする
		//----------------------------------------
		public override void Reset() {

		}
		//----------------------------------------
		// 捨てるカードのリストをセットする
		//----------------------------------------
		public virtual void SetDropCardList()
		{

		}
	}
}
