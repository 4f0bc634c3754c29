
/*
 * Runs this card's on-attack effect as a state machine over m_DefState. It draws DRAW_PARAM cards
 * into the hand, waits for the hand's cards to stop moving, and then raises power by
 * POWER_UP_PARAM if IsTargetExist finds a qualifying card. Create stores the draw and power values
 * through SetParam. Update returns true only from UP, and then switches to UP_WAITING.
 */
namespace Battle.Skill_0125 {
	/// <summary>
	/// アタック時0125の実装
	/// </summary>
	public class Attack : DefaultAttack {
		/// <summary>
		/// ドロー枚数
		/// </summary>
		private const int DRAW_PARAM = 1;
		/// <summary>
		/// パワー上昇値
		/// </summary>
		private const int POWER_UP_PARAM = 10000;
		
		/// <summary>
		/// 生成
		/// </summary>
		/// <returns>生成したクラス</returns>
		public static SkillBase Create()
		{
			Attack instance = new Attack();
			instance.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
			return instance;
		}
		
		/// <summary>
		/// 更新処理
		/// </summary>
		/// <param name="phase">フェーズ管理クラス</param>
		/// <param name="current_player">現プレイヤー</param>
		/// <param name="target_player">対象プレイヤー</param>
		/// <returns>終了したらtrue</returns>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			//返す値
			bool	return_flag = false;
			
			switch( m_DefState ){
				case DEF_STATE.DRAW:
					//山札からドロー情報に入れて
					current_player.Deck.Draw( current_player.HandCard, m_DrawParam.m_Card );
					//カードの位置とインデックスを手札用に修正
					for( int i=0;i<current_player.HandCard.Count;i++ ){
						// Every hand card is renumbered 0 to Count-1 and given the new count, then
						// set moving. For example, a hand of 4 after the draw yields PosIndex 0 to
						// 3 and PosNum 4.
						current_player.HandCard[i].PosIndex		= i;
						current_player.HandCard[i].PosNum		= current_player.HandCard.Count;
						current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
						current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
					}
					//デッキ数の表示を修正する
					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType );
			
					//デッキから無くなったら負けフラグ立てておく
					phase.CheckDeckOut(current_player,target_player);
		
					m_DefState = DEF_STATE.MOVE_WAIT;
					break;
				case DEF_STATE.MOVE_WAIT:
					//移動終了判定
					bool end = false;
					// end becomes true while any hand card is still moving. UP is entered on the
					// first call where none are moving.
					for( int i=0;i< current_player.HandCard.Count;i++ ){
						if( current_player.HandCard[i].IsState( CardInfo.STATE.MOVE ) == true ){
							end = true;
							break;
						}
					}
					if( end == false ){
						m_DefState = DEF_STATE.UP;	//移動が終わったらパワーアップ
					}
					break;
				case DEF_STATE.UP:
					//条件を満たすキャラがいるかどうか
					m_UpFlag = IsTargetExist( current_player, target_player );

					//パワー上昇
					if( m_UpParam > 0 && m_UpFlag == true )
					{
						CommonFieldPowerUp( aip, POWER_UP_PARAM );
					}
					
					//効果発動終了したので切り替え
					return_flag = true;
					// This switch has no case for UP_WAITING, so every later call returns false.
					m_DefState = DEF_STATE.UP_WAITING;
					break;
			}
	
			return return_flag;
		}

		/// <summary>
		/// パワー上昇条件を満たすキャラがいるかどうか
		/// </summary>
		/// <param name="current_player">絵現プレイヤー</param>
		/// <param name="target_player">対象プレイヤー</param>
		/// <returns>条件を満たしてたらtrue</returns>
		private bool IsTargetExist( Player current_player, Player target_player ) {
			//同じ陣営も対象
			for( int i=0;i< current_player.CharacterCard.Count;i++){
				// The hero's Power is compared against each own character, then each opposing
				// character, then the opposing hero; the first value at least equal returns true.
				// For example, a hero at 5000 facing characters at 3000 and 6000 returns true at
				// 6000.
				if( current_player.HeroCard.Power <= current_player.CharacterCard[i].Power ){
					return true;
				}
			}
			//敵陣営も対象
			for( int i=0;i< target_player.CharacterCard.Count;i++){
				if( current_player.HeroCard.Power <= target_player.CharacterCard[i].Power ){
					return true;
				}
			}
			//勇者も対象
			return ( current_player.HeroCard.Power <= target_player.HeroCard.Power );
			
		}
	}
}
