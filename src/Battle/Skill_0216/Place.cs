/*
 * A placement skill that draws DRAW_NUM card when CardTable.IsContainChar finds m_TargetID in the
 * current player's hero. IsExecute moves from NONE to PLACE_EXEC, and Start turns that into DRAW.
 * Update draws, renumbers the hand and checks for deck-out, then waits in EXEC until no hand card
 * is moving. At a later turn end, IsExecute approves again in EXEC, and Start calls Stop to set
 * END. The skill then does nothing until Reset returns it to NONE.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0216
{
    /// <summary>
    /// 配置スキル処理.
    /// </summary>
    public class Place : DefaultPlace
    {
        /// <summary>
		/// ステート.
		/// </summary>
		private enum STATE
        {
            NONE = 0,   // なし.
            PLACE,      // 配置.
            PLACE_EXEC, // 配置実行.
            DRAW,       // ドロー.
            EXEC,       // 実行.
            END,        // フィニッシュ.
        }

        /// <summary>
		/// ドロー枚数.
		/// </summary>
		private const int DRAW_NUM = 1;
        /// <summary>
		/// ターゲットカードキャラ名.
		/// </summary>
		private const string TARGET_CARD_CHARAID = "バーダック";

        /// <summary>
        /// ステート.
        /// </summary>
        private STATE m_State;
		/// <summary>
		/// カレントプレイヤー.
		/// </summary>
        protected Player m_CurrentPlayer;
        private string m_TargetID = TARGET_CARD_CHARAID;

        /// <summary>
		/// キャラベースを生成する.
		/// </summary>
		/// <returns>キャラクターベースのインスタンス.</returns>
		public static SkillBase Create()
        {
            return new Place();
        }

        /// <summary>
        /// スキルが実行中かを返す.
        /// </summary>
        protected override bool IsSkillExecute()
        {
            // システムチェック.
            if (!IsPlaceSkill(StateInfo))
            {
                // This check reads m_CurrentPlayer, which is set only in Start.
                return false;
            }

            // フィールドチェック.
            if (!CardTable.IsContainChar(m_CurrentPlayer.HeroCard.CharaID, m_TargetID))
            {
                return false;
            }
            return true;
        }

        protected override bool IsPlayEffectState()
        {
            // The effect flag is tied to the DRAW step, which is the state Start sets.
            return m_State == STATE.DRAW;
        }

        /// <summary>
        /// スキルが実行可能かを返す.
        /// </summary>
        /// <param name="state_info">ステート情報.</param>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (!IsPlaceSkill(state_info))
                {
                    return false;
                }

                // PLACE is set before the hero check. If the hero lacks the target, the state
                // stays PLACE, which no branch accepts, so IsExecute returns false until Reset.
                m_State = STATE.PLACE;
                // 自分のヒーローに対象キャラがいるか.
                if (!CardTable.IsContainChar(current_player.HeroCard.CharaID, m_TargetID))
                {
                    return false;
                }

                m_State = STATE.PLACE_EXEC;
                return true;
            }
            else if (m_State == STATE.PLACE_EXEC)
            {
                // Approval repeats while the skill waits for Start to consume PLACE_EXEC.
                return true;
            }
            else if (m_State == STATE.EXEC)
            {
                // ターンの終了確認.
                if (IsEndTurn(state_info))
                {
                    // After the draw, the end of a turn brings Start back once so it can call
                    // Stop.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 効果の開始.
        /// </summary>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        /// <param name="log">The log.</param>
        public override bool Start(Player current_player , Player target_player , PlayLogInfo log)
        {
            // Saved for IsSkillExecute, which takes no player argument.
            m_CurrentPlayer = current_player;
            if (m_State == STATE.PLACE_EXEC)
            {
                m_State = STATE.DRAW;
                return true;
            }
            else if (m_State == STATE.EXEC)
            {
                Stop();
                return false;
            }
            return false;
        }

        /// <summary>
        /// スキルの更新.
        /// </summary>
        public override bool Update(PhaseBase phase , Player current_player , Player target_player)
        {
            bool isEnd = false;

            switch (m_State)
            {
                // ドロー.
                case STATE.DRAW:
                    current_player.Deck.Draw(current_player.HandCard , DRAW_NUM);

                    // Every hand card is reindexed and flagged as moving, and EXEC waits for those
                    // flags to clear.
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        current_player.HandCard[i].PosIndex = i;
                        current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                        current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL , false);
                        current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                    }

                    Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
                    phase.CheckDeckOut(current_player, target_player);
                    // DRAW runs once per activation before the skill moves to EXEC.
                    m_State = STATE.EXEC;
                    break;

                // 実行.
                case STATE.EXEC:
                    bool isExec = false;
                    // The skill finishes once no hand card carries the MOVE flag.
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
                        {
                            isExec = true;
                            break;
                        }
                    }

                    // 終了.
                    if (!isExec)
                    {
                        isEnd = true;
                    }
                    break;
            }

            return isEnd;
        }

        /// <summary>
        /// スキルの停止.
        /// </summary>
        public override void Stop()
        {
            // END has no case in IsExecute or Update, so the skill stays inert until Reset.
            m_State = STATE.END;
        }

        public override void Reset()
        {
            m_State = STATE.NONE;
        }

        public override void AlreadyDone()
        {
            // Marking the skill as already done leaves it in the same inert END state as Stop.
            m_State = STATE.END;
        }
    }
} // namespace Battle.Skill_0216
