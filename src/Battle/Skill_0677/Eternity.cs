/*
 * Gives a continuous boost of 2000 power for each of current_player's energy cards, kept in step
 * with the energy count while the card stays in the CHARACTER position. m_EnergyCnt holds the
 * energy count the applied boost covers. IsExecute returns true when energy has grown, so that
 * Update adds the difference. When energy shrinks, IsExecute lowers the boost right away, and when
 * the card leaves the position it calls Stop to remove the whole boost. Start only stores the
 * players and marks the skill as running.
 */
using UnityEngine;

namespace Battle.Skill_0677
{
    /// <summary>
    /// スキル実装クラス(永続:エナジーの枚数1枚ごとに、パワー+2000)
    /// </summary>
    public class Eternity : SkillBase
    {
        private const int POWER_UP_PARAM = 2000;    //これ×エナジーの数

        private bool m_IsExecute = false;   //実行しているかどうか
        private Player m_CurrentPlayer;
        private Player m_TargetPlayer;
        /// <summary>
        /// Must match the energy count behind the boost now applied, because both the raise and the
        /// lowering are computed from differences against it.
        /// </summary>
        private int m_EnergyCnt;     //今パワーアップさせてるエナジーの数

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
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
            if (m_IsExecute)
            {
                if ( Card.Info.Position != CardInfo.POSITION.CHARACTER )
                {
                    Stop();
                    m_IsExecute = false;
                    return false;
                }

                //エナジー増えないと作動しない
                if (m_EnergyCnt < current_player.EnergyCard.Count)
                {
                    // Growth is left to Update, which applies the difference once.
                    return true;
                }
				else if ( m_EnergyCnt > current_player.EnergyCard.Count ) //エナジー減ったら減らす
				{
					// Example: the boost covers 5 energy and 3 remain, so diff is 2, power drops
					// by 4000 and m_EnergyCnt becomes 3.
					int diff = m_EnergyCnt - current_player.EnergyCard.Count;
					int down_power = CalcUpPower( diff );
					BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, down_power, Card, false );
					m_EnergyCnt = current_player.EnergyCard.Count;
				}
				
                return false;
            }
            else
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }

                if (Card.Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return false;
                }

				// With no energy the boost would be 0, so the skill does not start.
				if( current_player.EnergyCard.Count <= 0 )
				{
					return false;
				}

                return true;
            }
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
            //実行判定はIsExecuteにまかせるので、必ず通る
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;
            m_IsExecute = true;
            return true;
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
			//増えたエナジーの分だけパワーアップ、一回だけ走ればいい
			bool is_end = true;
			
			// Example: m_EnergyCnt 2 and energy now 4 give diff 2, adding 4000; on the first run
			// m_EnergyCnt is 0, so the whole count is applied.
			int diff = current_player.EnergyCard.Count - m_EnergyCnt;
			int up_power = CalcUpPower( diff );
			BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, up_power, Card);
			m_EnergyCnt = current_player.EnergyCard.Count;
				
            return is_end;
        }

        /// <summary>
        /// スキルを止める
        /// </summary>
        public override void Stop()
        {
            //パワーダウンさせる
            int down_power = CalcUpPower( m_EnergyCnt );
            // Removes the whole boost, for example 6000 for 3 energy, then zeroes the count so the
            // next start applies the full amount again.
            BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, down_power, Card, false);
			m_EnergyCnt = 0;
            m_IsExecute = false;
        }
        
		private int CalcUpPower(int energy_cnt)
		{
			// Linear: 0 energy gives 0, and each card adds POWER_UP_PARAM.
			return POWER_UP_PARAM * energy_cnt;
		}
    }
}
