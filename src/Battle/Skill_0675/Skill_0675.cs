using UnityEngine;

namespace Battle.Skill_0675
{
	/// <summary>
	/// スキル実装クラス(永続:場にいるキャラのパワーアップ10000)
	/// </summary>
	public class Eternity : SkillBase
	{
		private const int POWER_UP_PARAM = 10000;	//永続アップするパワー

		private bool m_IsExecute = false;   //実行しているかどうか
		private Player m_CurrentPlayer;
		private Player m_TargetPlayer;

		/// <summary>
		/// 生成
		/// </summary>
		/// <returns></returns>
		public static SkillBase Create()
		{
			var skill = new Eternity();
			return skill;
		}

		/// <summary>
		/// スキルタイプ取得
		/// </summary>
		/// <returns></returns>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;
		}

		public override bool IsPlayEffect()
		{
			return m_IsExecute;
		}

		/// <summary>
		/// スキル演出再生
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0.0f,0.0f,0.0f), 0.0f);
		}

		/// <summary>
		/// スキルを実行するかどうか
		/// </summary>
		/// <param name="state_info"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player)
		{
			//実行済み、新しくは実行不可
			if (m_IsExecute)
			{
				// The bonus is removed at the end of the turn or when the card leaves the
				// character position.
				if (IsEndTurn(state_info) || (Card.Info.Position != CardInfo.POSITION.CHARACTER))
				{
					Stop();
					m_IsExecute = false;
				}
				return false;	//毎回実行しない
			}

			//実行可能状態でないなら帰る
			if (!IsEnableSkill(current_player, target_player))
			{
				return false;
			}

			//場に出ていないなら帰る
			if (Card.Info.Position != CardInfo.POSITION.CHARACTER)
			{
				return false;
			}

            if (IsEndTurn(state_info))
            {
                return false;
            }

            // The bonus starts only on the opponent's turn, never at the end of a turn.
            return IsCurrentTurn(state_info, target_player);
		}

		/// <summary>
		/// スキル開始
		/// </summary>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <param name="log"></param>
		/// <returns>成功すればtrue、失敗したらfalse</returns>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			m_TargetPlayer = target_player;
			// The bonus is applied once per activation. A repeated Start is refused until Stop
			// clears the flag.
			if (!m_IsExecute)
			{
				m_IsExecute = true;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// スキル実行
		/// </summary>
		/// <param name="phase"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			//即終了させる
			bool is_end = true;

			// パワーアップ実行
			BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null );
			
			return is_end;
		}

		/// <summary>
		/// スキルを止める
		/// </summary>
		public override void Stop()
		{
			//パワーダウンさせる
			BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null, false );
			m_IsExecute = false;
		}
	}
	
	/// <summary>
	/// スキル実装クラス(防御)
	/// </summary>
	public class Deffense : DefaultDeffense
	{
		/// <summary>
		/// 生成
		/// </summary>
		/// <returns></returns>
		public static SkillBase Create()
		{
			var skill = new Deffense();
			return skill;
		}
	}
}
