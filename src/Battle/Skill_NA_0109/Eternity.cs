
/*
 * Keeps this card counted as a defence-battle card while it rests during target_player's turn.
 * IsExecute allows a start only when the skill is idle, before the turn ends, and with the card
 * rested in the character position. Once the skill is active, IsExecute calls Stop when the turn
 * ends, when the card leaves its effect position, or when it stops resting. Start records the
 * player, Update sets the DEFFENCE_BATTLE state and the player's flag, and Stop clears both.
 */
namespace Battle.Skill_NA_0109
{
	//----------------------------------------------------
	//	名称		:	永遠
	//	効果		:	相手のターンの中でこのカードがレストしている時、
	//					防御場0に存在しているカードとして扱う。
	//	選択方法	:	
	//	補足		:	
	//----------------------------------------------------
	public class Eternity : SkillBase
	{
		/// <summary>
		/// True between Start and Stop; it switches IsExecute from the start checks to the end
		/// checks.
		/// </summary>
		private bool m_IsExecute;
		private Player m_CurrentPlayer;
		
		// 生成
		public static SkillBase Create()
		{
			return new Eternity();
		}
		
		// スキル種別を返す
		public override SKILL_TYPE GetSkillType()
		{ 
			return SKILL_TYPE.ETERNITY; 
		}
		
		public override bool IsPlayEffect()
        {
			return true;
        }

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(
				EffectManager.EFFECT.SKILL_EXEC,
				Card.gameObject,
				Card.GetCardEffectRot());
		}

		// 実行可能か判定
		public override bool IsExecute(StateInfo state_info,
								Player current_player,
								Player target_player)
		{
			if(m_IsExecute == false){
				if(IsEndTurn(state_info) == true){
					return false;
				}
				if(IsEnableSkill(current_player, target_player) == false){
					return false;
				}
				if(IsCurrentTurn(state_info, target_player) == false){
					return false;
				}
				if(Info.Position != CardInfo.POSITION.CHARACTER){
					return false;
				}
				if(Info.IsState(CardInfo.STATE.REST) == false){
					return false;
				}
				return true;
			}
			if(IsEndTurn(state_info) == true ||
				IsEffectExitPos(Info) == true ||
				Info.IsState(CardInfo.STATE.REST) == false){
				// 効果終了
				Stop();
			}
			return false;
		}

		// 実行
		public override bool Start(Player current_player,
							Player target_player,
							PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			if(m_IsExecute == false){
				m_IsExecute = true;
				return true;
			}
			return false;
		}

		public override bool Update(PhaseBase phase,
							Player current_player,
							Player target_player)
		{
			// Finishes in a single call, returning true after setting the card state and the
			// player's IsDeffenseBattlePlace flag.
			Info.SetState(CardInfo.STATE.DEFFENCE_BATTLE, true);
			m_CurrentPlayer.IsDeffenseBattlePlace = true;
			return true;
		}
		
		// 途中停止
		public override void Stop()
		{
			Info.SetState(CardInfo.STATE.DEFFENCE_BATTLE, false);
			if(m_CurrentPlayer != null){
				// The flag is recomputed rather than cleared, so it stays true while another
				// character card still has DEFFENCE_BATTLE. The null check covers a Stop or Reset
				// that comes before any Start.
				m_CurrentPlayer.IsDeffenseBattlePlace = IsExistDeffenseBattleCard(m_CurrentPlayer);
			}
			m_IsExecute = false;
		}
		
		// 強制初期化
		public override void Reset()
		{
			Stop();
		}
		
		private bool IsExistDeffenseBattleCard(Player player)
		{
			bool ret = false;
			foreach(CardInfo card_info in player.CharacterCard){
				if(card_info.IsState(CardInfo.STATE.DEFFENCE_BATTLE) == true){
					ret = true;
					break;
				}
			}
			return ret;
		}
	}
}
