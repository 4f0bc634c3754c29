/*
 * Placement skill that, when its card is placed, bounces every opposing character holding a
 * BLOCKER skill back to its owner's hand. IsExecute moves the machine from NONE to PLACE_EXEC and
 * saves the state info. Update then resets the flags of those cards, calls the opponent's list
 * helpers with HAND and CHARACTER positions, renumbers the hand, and waits in HAND_MOVE until no
 * hand card is still moving. Stop and Reset return to NONE, and AlreadyDone jumps straight to
 * EXEC.
 */
using UnityEngine;

namespace Battle.Skill_NA_0129
{
	// 【配置】
	// このキャラを配置した時、相手のキャラスペースにあるガードスキルを持つすべてのキャラを、相手の手札に戻す。
	public class Place : DefaultPlace
	{
		private enum STATE
		{
			NONE,

			PLACE,
			PLACE_EXEC,
			HAND_MOVE,		// 動きが終了するまで待つ。
			EXEC,
		};

		// パラメータインデックス[0始まり]
		protected enum SKILL_PARAM_0460 : int
		{
			SELECT_INDEX		= 3,
		};
		// --------------------------------------------------
		private TargetCharaToHand m_TargetCharaToHand = new TargetCharaToHand();
		// --------------------------------------------------
		private const int SELECT_NUM = 1;

		private STATE m_State = STATE.NONE;	// ステート
		private Player m_CurrentPlayer;
		private int m_SelectNum = 0;
		private Card m_SelectCard = null;
		/// <summary>
		/// Saved in IsExecute; Update reads it.
		/// </summary>
		private StateInfo m_StateInfo;
		// --------------------------------------------------
		// コンストラクタ
		public Place()
		{
		}

		public static SkillBase Create()
		{
			return new Place();
		}

		// スキル実行可能
		protected override bool IsSkillExecute()
		{
			if(!IsPlaceSkill(StateInfo)){
				return false;
			}
			return true;
		}

		// エフェクト中かどうか
		protected override bool IsPlayEffectState()
		{
			return m_State == STATE.PLACE_EXEC;
		}

		// カード配置スキルならtrueを返す
		public override bool IsExecute(StateInfo state_info,Player current_player,Player target_player)
		{
			// Passes through PLACE to PLACE_EXEC in a single call, so Start sees PLACE_EXEC right
			// away.
			if(m_State == STATE.NONE){
				// 実行可能か
				if(!IsPlaceSkill(state_info)){
					return false;
				}
				m_State = STATE.PLACE;

				m_StateInfo = state_info;

				m_State = STATE.PLACE_EXEC;
				return true;
			}
			return false;
		}

		// スキルの発動
		public override bool Start(Player current_player,Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			// Start only confirms the state IsExecute set; it changes nothing.
			if(m_State == STATE.PLACE_EXEC){
				return true;
			}
			return false;
		}

		// 各スキルの発動
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			bool is_play_player = m_StateInfo.IsPlayPlayer();
			switch( m_State ){
			case STATE.PLACE_EXEC:
				for(int i=0;i<target_player.CharacterCard.Count;i++){
					// Character slots can be empty, so null entries are skipped.
					if(target_player.CharacterCard[i]!= null)	// 歯抜け注意
					{
						// 相手のガードキャラを外す
						bool is_block = false;
						// A character counts as a guard if any one of its skills reports BLOCKER.
						for(int j=0;j<target_player.CharacterCard[i].SkillList.Count;j++){
							if(target_player.CharacterCard[i].SkillList[j].GetSkillType() == SKILL_TYPE.BLOCKER){// ガードスキルチェック
								is_block = true;
								break;
							}
						}
						Card card = target_player.CharacterCard[i].Card;
						if(is_block){
							// Clears the opponent's attacking card and the owner's target card
							// when either is the bounced card, matched by UID.
							if(target_player.AttackCard != null
							&& target_player.AttackCard.UID == card.Info.UID)
							{
								target_player.AttackCard = null;
							}
							if(current_player.TargetCard != null
							&& current_player.TargetCard.UID == card.Info.UID)
							{
								current_player.TargetCard = null;
							}
							SetSelectFrame(false, card, 0);
							card.Info.SetState(CardInfo.STATE.CONTROL,false);
							// The position is changed to HAND here, while the list calls wait
							// until after the loop, so CharacterCard is not altered while it is
							// being indexed.
							card.Info.Position	= CardInfo.POSITION.HAND;
							card.Info.SetState(CardInfo.STATE.SELECT,false);

							card.Info.SetState(CardInfo.STATE.REST,false);
							card.Info.SetState(CardInfo.STATE.MOVE,true);
						}
					}
				}
				target_player.AppendList(target_player.HandCard, target_player.CharacterCard,CardInfo.POSITION.HAND );
				target_player.TrimList(target_player.CharacterCard, CardInfo.POSITION.CHARACTER);
				
				// 手札を、0〜に並び変える
				int move_num = 0;
				// Gives each hand card whose position is HAND a new index from 0. For example,
				// four such cards get PosIndex 0 to 3, and PosNum is set to HandCard.Count.
				for(int i=0;i<target_player.HandCard.Count;i++){
					if(target_player.HandCard[i].Position == CardInfo.POSITION.HAND){
						target_player.HandCard[i].PosIndex =  move_num++;		// 移動後、
						target_player.HandCard[i].PosNum = target_player.HandCard.Count;
						target_player.HandCard[i].SetState(CardInfo.STATE.MOVE,true);
					}
				}

				// 移動開始
				m_State = STATE.HAND_MOVE;
				break;

			case STATE.HAND_MOVE:
				{
					bool is_move = false;
					// Stays in HAND_MOVE while any hand card still has MOVE set.
					for(int i=0;i<target_player.HandCard.Count;i++){
						if(target_player.HandCard[i].IsState(CardInfo.STATE.MOVE)){
							is_move = true;
						}
					}
					// 動き終わったら終了　EXECに移項
					if(is_move){
						break;
					}
					m_State = STATE.EXEC;
				}
				break;
				// ------------------------------------------------------
			case STATE.EXEC:					// 最後
				is_end = true;
				break;
			}
			return is_end;
		}

		// 行動終了処理
		// ターン終了時などに強制的に終了する処理
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		// リセット
		// デッキを戻すときの処理
		public override void Reset()
		{
			Stop();
		}

		// 行動終了処理
		public override void AlreadyDone()
		{
			// Skips the work and lets the next Update finish.
			m_State = STATE.EXEC;
		}
	}
}
