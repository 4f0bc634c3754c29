/*
 * Sets the active-attack state on its card once. IsExecute allows the skill while the card is in
 * the character position during its owner's turn, until Start sets m_IsExecute. Update then sets
 * CAN_ATTACK_ACTIVE and finishes at once.
 */
namespace Battle.Skill_NA_0160
{
	//=========================================
	//[ザマス]エタニティ
	//=========================================
	//系統=Br
	/// <summary>
	/// 系統スキル
	/// </summary>
	public class Eternity : SkillBase
	{
		/// <summary>
		/// Set by Start and never cleared in this class, so the skill runs at most once per
		/// instance.
		/// </summary>
		bool	m_IsExecute;

		//コンストラクタ
		public Eternity(){
		}

		/// <summary>
		/// Skillの生成
		/// </summary>
		public static SkillBase Create(){
			return new Eternity();
		}

		/// <summary>
		/// スキルタイプの取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;
		}

		/// <summary>
		/// カード演出を行うか？
		/// </summary>
		public override bool IsPlayEffect()
		{
			return true;
		}

		/// <summary>
		/// スキル演出を行う
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,this.Card.gameObject, this.Card.GetCardEffectRot());
		}

		/// <summary>
		/// 起動判定
		/// </summary>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(Info.Position != CardInfo.POSITION.CHARACTER)
			{
				return false;
			}

			if (!IsCurrentTurn(state_info, current_player)) {
				return false;
			}

			return !m_IsExecute;
		}

		/// <summary>
		/// スキル処理開始
		/// </summary>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_IsExecute = true;
			return true;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			// Returns true on the first call, so the state is set in a single update.
			Info.SetState(CardInfo.STATE.CAN_ATTACK_ACTIVE, true);

			return true;
		}
	}

}
