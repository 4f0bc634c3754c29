/*
 * Upgrades one of the owner's character cards into this card. It can run when the cost can be paid
 * from energy cards and some character card matches the configured character ID or system ID. The
 * caller must set TargetCard before Update reaches START. The upgrade then copies the target's
 * state into this card's info, calls SetUpgrade with the target's info, and runs a
 * PhaseBase.UpgradeEffectFlow. Update returns the state to NONE when the flow finishes.
 */
using UnityEngine;

//-----------------------
// スキル：アップグレード
//-----------------------
namespace Battle
{
	public class DefaultUpgrade : SkillBase
	{
		//----------------------------
		// 定数
		//----------------------------
		public enum TARGET_TYPE
		{
			CHARA_ID,		// キャラID指定
			SYS_ID,			// システムID指定（ユニークなデータ管理ID）
		}
		public enum LOG_SKILL_UPGRADE : int
		{
			POSITION = 0,
			INDEX,
			BASE_POSITION,
			BASE_INDEX
		}
		//===========================================================
		// スキル情報
		//===========================================================
		protected enum STATE
		{
			NONE,							// なし
			START,							// コスト支払い開始
			EXEC,							// コスト払い処理
		}
		
		/// <summary>
		/// Public and also exposed through TargetType; selects whether IsExecute compares against
		/// TargetName or TargetSysID.
		/// </summary>
		public TARGET_TYPE			m_TargetType;			// 強化可能フィルタリングタイプ、キャラID or システムID
		protected string		m_TargetName;			// 強化可能対象の指定（キャラID or カードのシステムID）
		/// <summary>
		/// Used only when m_TargetType is SYS_ID; m_TargetName is used only for CHARA_ID.
		/// </summary>
		protected string		m_TargetSysID;			// 強化可能対象の指定（キャラID or カードのシステムID）
		/// <summary>
		/// Not set anywhere in this class; Update dereferences it in START, so it must be assigned
		/// before then.
		/// </summary>
		public Card				TargetCard;
		protected STATE			m_State;				// 現在の状態
		
		protected CardInfo.CostInfo m_CostList = new CardInfo.CostInfo();	// 支払いコスト

		protected PhaseBase.UpgradeEffectFlow	m_UpgradeEffectFlow;




		//------------------------------
		// コストの取得
		//------------------------------
		public CardInfo.CostInfo CostList
		{
			get { return m_CostList; }
		}
		//------------------------------
		// 強化対象フィルターキャラIDの取得
		//------------------------------
		public string TargetName
		{
			get { return m_TargetName; }
		}
		//------------------------------
		// 強化対象フィルターシステムIDの取得
		//------------------------------
		public string TargetSysID
		{
			get { return m_TargetSysID; }
		}
		//------------------------------
		// 強化対象フィルタリング方法
		//------------------------------
		public TARGET_TYPE TargetType
		{
			get { return m_TargetType; }
		}



		//---------------------------------------
		// コストを設定する
		//---------------------------------------
		protected void SetCost( string colorID, int num )
		{
			m_CostList.Set( colorID, num );
		}
		//---------------------------------------
		// 強化対象フィルタリングタイプを設定する
		//---------------------------------------
		protected void SetTargetType( TARGET_TYPE type )
		{
			m_TargetType = type;
		}
		//---------------------------------------
		// 強化対象フィルターシステムIDを設定する
		//---------------------------------------
		protected void SetTargetSysID( string sys_id )
		{
			m_TargetSysID = sys_id;
		}
		//---------------------------------------
		// 強化対象フィルターキャラIDを設定する
		//---------------------------------------
		protected void SetTargetName( string name )
		{
			m_TargetName = name;
		}



		//----------------------------
		// スキルタイプを返す
		//----------------------------
		public override SKILL_TYPE GetSkillType() {
			return SKILL_TYPE.UPGRADE;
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
		public override bool IsRunning( Player current_player, Player target_player ) {
			if( m_State != STATE.NONE )		return true;
			return false;
		}
		//----------------------------------------
		// スキル開始判定
		//----------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE ) {
				// The owner is whichever side matches Info.PlayerID, so the target search runs on
				// that player's cards.
				Player player = ( Info.PlayerID == current_player.Info.ID ) ? current_player : target_player;

				// 汎用条件
				if( !IsEnableSkill( current_player, target_player ) )							return SetReady( false );
				// コスト支払える
				if( !BattleUtility.IsExistPayCost( player.EnergyCard, CostList, true ))			return SetReady( false );
				// 強化可能対象が存在する
				bool isExistTarget = false;
				// Scans the owner's CharacterCard for an exact string match; an empty list means
				// no target, and the skill is not ready.
				switch( m_TargetType ) {
					case TARGET_TYPE.CHARA_ID:
						for( int i = 0 ; i < player.CharacterCard.Count ; i++ ) {
							if( player.CharacterCard[i].CharaID == TargetName ) {
								isExistTarget = true;
								break;
							}
						}
						break;
					case TARGET_TYPE.SYS_ID:
						for( int i = 0 ; i < player.CharacterCard.Count ; i++ ) {
							if( player.CharacterCard[i].SysID == TargetSysID ) {
								isExistTarget = true;
								break;
							}
						}
						break;
				}
				if( isExistTarget == false )													return SetReady( false );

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
				m_UpgradeEffectFlow	= new PhaseBase.UpgradeEffectFlow();
				PlayLogInfo			= log;

				// コスト利用フラグ
				IsReady = false;		
				// Goes straight to START; IsPlayEffect is true only in this state, before the
				// first Update.
				m_State = STATE.START;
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
				// 演出開始
				//-------------------------------
				case STATE.START: {
					CardInfo baseCardInfo		= this.Card.GetCardInfo(false);
					CardInfo targetCardInfo		= TargetCard.GetCardInfo(false);
					
					// 内部情報の上書き
					baseCardInfo.State = targetCardInfo.State;
					baseCardInfo.SetUpgrade( targetCardInfo );
					
					m_UpgradeEffectFlow.Init( current_player, baseCardInfo, targetCardInfo );
					m_State = STATE.EXEC;
					break;
				}
	
				//-------------------------------
				// 演出再生中
				//-------------------------------
				case STATE.EXEC: {
					if( m_UpgradeEffectFlow.Update() )
					{
						complete = true;		// 終了が来たらTRUE
						// Returning to NONE lets IsExecute and Start accept the skill again; Stop
						// and Reset do nothing.
						m_State = STATE.NONE;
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
	}
}
