/*
 * Runs a placed skill in two stages. When IsPlaceSkill passes, IsExecute moves to PLACE_EXEC and
 * Start enters PRESSURE. Update then flags the other cards returned from the player's deck that
 * share this card's SysID with the PRESSURE state, and waits in EXEC. At turn end IsExecute fires
 * again, and Start calls Stop, which clears those flags and holds the skill in END until Reset.
 */
using System.Collections.Generic;


namespace Battle.Skill_NA_0161
{
	//=========================================
	//じっと見守る神の界王
	//=========================================
	//系統=Br
	/// <summary>
	/// 配置型スキル
	/// </summary>
	public class Place : DefaultPlace
	{
		private enum STATE
		{
			NONE,
			PLACE,
			PLACE_EXEC,
			PRESSURE,
			EXEC,
			END
		}

		STATE			m_State;

		/// <summary>
		/// 引く枚数
		/// </summary>
		const int DRAW_NUM = 1;

		protected Player m_CurrentPlayer;

		//コンストラクタ
		public Place(){
		}

		/// <summary>
		/// Skillの生成
		/// </summary>
		public static SkillBase Create()
		{
			return new Place();
		}

		/// <summary>
		/// スキル起動判定
		/// </summary>
		protected override bool IsSkillExecute()
		{
			// 起動判定
			if (!IsPlaceSkill(StateInfo)){
				return false;
			}

			return true;
		}

		/// <summary>
		/// エフェクト再生フラグ
		/// </summary>
		protected override bool IsPlayEffectState()
		{
			// The effect plays only while in PRESSURE, that is, between Start and the first
			// Update.
			return m_State == STATE.PRESSURE;
		}

		/// <summary>
		/// 起動判定
		/// </summary>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE)
			{
				//起動判定
				if (!IsPlaceSkill(state_info)){
					return false;
				}
				m_State = STATE.PLACE;

				m_State = STATE.PLACE_EXEC;

				return true;
			}else
			if(m_State == STATE.PLACE_EXEC)
			{
				return true;
			}else
			if(m_State == STATE.EXEC)
			{
				// In EXEC the skill fires again only at turn end, and that second Start clears the
				// flags.
				if (IsEndTurn(state_info)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// スキル処理開始
		/// </summary>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Stored for Stop, which receives no player argument.
			m_CurrentPlayer = current_player;

			if(m_State == STATE.PLACE_EXEC)
			{
				m_State = STATE.PRESSURE;
				return true;
			}else
			if(m_State == STATE.EXEC)
			{
				Stop();
				return false;
			}
			return false;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;

			switch(m_State)
			{
				case STATE.PRESSURE:
					List<CardInfo> info_list = current_player.Deck.GetCard(CardInfo.POSITION.NONE);
					for(int i=0;i<info_list.Count;i++)
					{
						// This card itself and any card in the character position are skipped, so
						// only same-SysID cards elsewhere get the flag.
						if(info_list[i].UID == Info.UID)
						{
							continue;
						}

						if(info_list[i].Position == CardInfo.POSITION.CHARACTER)
						{
							continue;
						}

						if(info_list[i].SysID == Info.SysID)
						{
							info_list[i].SetState(CardInfo.STATE.PRESSURE, true);
						}
					}

					m_State = STATE.EXEC;
					break;

				case STATE.EXEC:
					result = true;
					break;
			}
			return result;
		}

		/// <summary>
		/// 終了
		/// </summary>
		public override void Stop()
		{
			// Clearing skips only this card, so same-SysID cards in the character position are
			// cleared as well, unlike in Update.
			m_State = STATE.END;

			List<CardInfo> info_list = m_CurrentPlayer.Deck.GetCard(CardInfo.POSITION.NONE);
			for(int i=0;i<info_list.Count;i++)
			{
				if(info_list[i].UID == Info.UID)
				{
					continue;
				}
				if(info_list[i].SysID == Info.SysID)
				{
					info_list[i].SetState(CardInfo.STATE.PRESSURE,false);
				}
			}
		}

		/// <summary>
		/// リセット
		/// </summary>
		public override void Reset()
		{
			m_State = STATE.NONE;
		}

		/// <summary>
		/// 再開制御
		/// </summary>
		public override void AlreadyDone()
		{
			// Resuming goes straight to END, where IsExecute returns false until Reset sets NONE.
			m_State = STATE.END;
		}
	}
}
