/*
 * Gives cards that pass CardTable.IsFeatureOozaru a battle-field power boost while they hold the
 * hero or character position during the owner's turn. IsExecute adds newly matching cards to
 * ExecutedList in state UP_PARAM and reports whether any entry still needs work. Start takes the
 * boost back from running entries that have left those positions, moves waiting entries to EXEC
 * and removes deleted entries. Update then raises EXEC entries one at a time and marks each one
 * RUN. Stop undoes every RUN boost and empties the list, and IsExecute calls it at turn end. Entry
 * states are kept as ints cast from EXE_STATE.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0204
{
    /// <summary>
    /// 永遠の生命スキル処理.
    /// </summary>
    public class Eternity : SkillBase
    {
        /// <summary>
        /// BattleFieldPowerUp adds this amount and BattleFieldPowerDown removes it. Both must use
        /// the same constant so that a removal exactly cancels the earlier raise.
        /// </summary>
        private const int UP_PARAM = 5000;

        /// <summary>
        /// 実行状態.
        /// </summary>
        private enum EXE_STATE
        {
            /// <summary>
            /// Life of one ExecutedList entry: IsExecute registers it as UP_PARAM, Start moves it
            /// to EXEC, Update moves it to RUN once the boost is applied, and Start marks it DELETE
            /// when it leaves the field.
            /// </summary>
            NONE = 0,   // なし.
            UP_PARAM,   // パラメータ上昇.
            EXEC,       // 実行.
            RUN,        // 発動中.
            END,        // 終了.
            DELETE,     // 削除.
        }

        /// <summary>
        /// 状態.
        /// </summary>
        private enum STATE
        {
            /// <summary>
            /// Update's own steps. CHECK picks the next EXEC entry, UP_PARAM raises that entry and
            /// returns to CHECK, and NONE makes Update report that it has finished.
            /// </summary>
            NONE = 0,   // なし.
            CHECK,      // チェック.
            UP_PARAM,   // パラメータ上昇.
        }

        /// <summary>
        /// ステート.
        /// </summary>
        private STATE m_State;
        /// <summary>
        /// カレントプレイヤー.
        /// </summary>
        private Player m_CurrentPlayer;
        /// <summary>
        /// ターゲットプレイヤー.
        /// </summary>
        private Player m_TargetPlayer;
        /// <summary>
        /// ターゲットカード.
        /// </summary>
        private CardInfo m_TargetCard;
        /// <summary>
        /// 発動中フラグ.
        /// </summary>
        private bool m_IsExecute;
        /// <summary>
        /// スキルエフェクト再生.
        /// </summary>
        private bool m_IsPlayEffect;
        /// <summary>
        /// ステート情報.
        /// </summary>
        private StateInfo m_StateInfo = null;

        /// <summary>
		/// キャラベースを生成する.
		/// </summary>
		/// <returns>キャラクターベースのインスタンス.</returns>
		public static SkillBase Create()
        {
            return new Eternity();
        }

        /// <summary>
        /// スキルタイプを返す.
        /// </summary>
        /// <returns>The skill type.</returns>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ETERNITY;
        }

        /// <summary>
        /// エフェクト再生フラグ.
        /// </summary>
        public override bool IsPlayEffect()
        {
            return m_IsPlayEffect;
        }

        /// <summary>
        /// スキルエフェクトの再生.
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Vector3.zero);
        }

        /// <summary>
        /// スキルが実行可能かを返す.
        /// </summary>
        /// <param name="state_info">ステート情報.</param>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Saved here because Start, Update and Stop pass it to the power functions without
            // receiving it themselves.
            m_StateInfo = state_info;
            // Cleared on every check. Only Start sets it again, and only when it promotes at least
            // one entry.
            m_IsPlayEffect = false;

            if (!IsEnableSkill(current_player, target_player))
            {
                return false;
            }

            // お互いのターンではない.
            if (!IsCurrentTurn(state_info, current_player))
            {
                return false;
            }

            // ターンの終了確認.
            if (IsEndTurn(state_info))
            {
                // 発動中なら未発動にしておく.
                if (m_IsExecute)
                {
                    // At turn end every applied boost is removed and the list is emptied. Cards
                    // are then registered afresh on the next valid turn.
                    Stop();
                    m_IsExecute = false;
                }

                // 発動していない.
                return false;
            }

            // 大猿の特徴を持つヒーロー・キャラクターを登録.
            bool add = false;
            // The skill's own card is matched against the HERO position, and each character card
            // against CHARACTER. A card counts as new only if its UID is not already in the list.
            add = CheckExecutedList(Card.Info, (int)EXE_STATE.UP_PARAM, true);
            for (int i = 0; i < current_player.CharacterCard.Count; i++)
            {
                // Every character card is visited without stopping early, so all new matches are
                // registered in one pass.
                if (CheckExecutedList(current_player.CharacterCard[i], (int)EXE_STATE.UP_PARAM))
                {
                    add = true;
                }
            }

            if (add == true)
            {
                // Any newly registered card means Start must run to promote it.
                return true;
            }

            // 実行リストの確認.
            for (int i = 0; i < ExecutedList.Count; i++)
            {
                // With nothing new, work remains if an entry is still waiting (UP_PARAM or EXEC),
                // or if a RUN entry's card is no longer in the hero or character position so its
                // boost has to be removed.
                switch (ExecutedList[i].State)
                {
                    case (int)EXE_STATE.UP_PARAM:
                    case (int)EXE_STATE.EXEC:
                        return true;

                    case (int)EXE_STATE.RUN:
                        switch(ExecutedList[i].CardInfo.Position)
                        {
                            case CardInfo.POSITION.HERO:
                            case CardInfo.POSITION.CHARACTER:
                                break;
                            default:
                                return true;
                        }
                        break;
                }
            }

            // Nothing is waiting and every boosted card is still on the field.
            return false;
        }

        /// <summary>
		/// 効果の開始.
		/// </summary>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        /// <param name="log">The log.</param>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Saved so that Stop can remove boosts later, because Stop takes no player arguments.
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;

            // 実行リストの確認.
            for (int i = 0; i < ExecutedList.Count; i++)
            {
                if (ExecutedList[i].State == (int)EXE_STATE.RUN)
                {
                    bool del = false;
                    // Only RUN entries whose card has moved out of the hero and character
                    // positions are handled. Entries still on the field keep their boost.
                    switch (ExecutedList[i].CardInfo.Position)
                    {
                        case CardInfo.POSITION.HERO:
                        case CardInfo.POSITION.CHARACTER:
                            break;
                        default:
                            del = true;
                            break;
                    }

                    if (del == true)
                    {
                        // Removes exactly the UP_PARAM that Update added to this card.
                        BattleFieldPowerDown(m_StateInfo, current_player, target_player, UP_PARAM, ExecutedList[i].CardInfo.Card);
                        // This branch runs only when del is true, so the entry always becomes
                        // DELETE and is removed by the backward loop below.
                        ExecutedList[i].State = del == true ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
                    }
                }
            }

            bool add = false;
            for (int i = 0; i < ExecutedList.Count; i++)
            {
                if (ExecutedList[i].State == (int)EXE_STATE.UP_PARAM)
                {
                    // Promoted entries are the ones Update's CHECK step looks for. The effect flag
                    // and the CHECK state are set only if at least one entry was promoted here.
                    ExecutedList[i].State = (int)EXE_STATE.EXEC;
                    add = true;
                }
            }

            if (add == true)
            {
                m_IsExecute     = true;
                m_IsPlayEffect  = true;
                m_State         = STATE.CHECK;
            }

            // 削除対象.
            for (int i = ExecutedList.Count - 1; i >= 0; i--)
            {
                // The loop walks backwards so removing an entry does not shift entries that have
                // not been visited yet.
                if (ExecutedList[i].State == (int)EXE_STATE.DELETE)
                {
                    ExecutedList.Remove(ExecutedList[i]);
                }
            }

            // True when Update has entries to raise. A call that only removed boosts leaves
            // m_State as it was.
            return m_State == STATE.CHECK;
        }

        /// <summary>
        /// スキルの更新.
        /// </summary>
        /// <param name="phase">ベース.</param>
        /// <param name="current_player">カレントプレイヤー.</param>
        /// <param name="target_player">ターゲットプレイヤー.</param>
        /// <returns>処理が実行中なら true を返す.</returns>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool isEnd = false;

            switch (m_State)
            {
                // 上昇チェック.
                case STATE.CHECK:
                    // Cleared first so that, with no EXEC entry found, it stays null and the state
                    // becomes NONE.
                    m_TargetCard = null;
                    for (int i = 0; i < ExecutedList.Count; i++)
                    {
                        if (ExecutedList[i].State == (int)EXE_STATE.EXEC)
                        {
                            ExecutedList[i].State = (int)EXE_STATE.RUN;
                            m_TargetCard = ExecutedList[i].CardInfo;
                            // Only one entry is handled per CHECK pass. With three EXEC entries,
                            // CHECK and UP_PARAM alternate three times, then a fourth CHECK finds
                            // none and moves to NONE.
                            break;
                        }
                    }

                    m_State = m_TargetCard != null ? STATE.UP_PARAM : STATE.NONE;
                    break;

                // パラメータ上昇.
                case STATE.UP_PARAM:
                    // The entry was already marked RUN in CHECK, so a later Start or Stop will
                    // take this raise back.
                    BattleFieldPowerUp(m_StateInfo, current_player, target_player, UP_PARAM, m_TargetCard.Card);
                    m_State = STATE.CHECK;
                    break;

                // 終了.
                case STATE.NONE:
                    // Returning true here means the update work is finished.
                    isEnd = true;
                    break;
            }

            return isEnd;
        }

        /// <summary>
        /// スキルの停止.
        /// </summary>
        public override void Stop()
        {
            // Uses the players saved by Start. Entries that never reached RUN received no boost
            // and are only discarded.
            for (int i = 0; i < ExecutedList.Count; i++)
            {
                if (ExecutedList[i].State == (int)EXE_STATE.RUN)
                {
                    BattleFieldPowerDown(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, UP_PARAM, ExecutedList[i].CardInfo.Card);
                }
            }

            // Clearing also drops entries that were still waiting, so they are registered again on
            // a later check.
            ExecutedList.Clear();
            m_State = STATE.NONE;
            m_IsExecute = false;
        }

        /// <summary>
        /// リストをチェックして上昇フラグを返す.
        /// </summary>
        /// <returns>The executed list.</returns>
        /// <param name="info">カード情報.</param>
        /// <param name="exe_state">実行ステート.</param>
        /// <param name="isHero">ヒーローフラグ.</param>
        private bool CheckExecutedList(CardInfo info, int exe_state, bool isHero = false)
        {
            // isHero selects the position the card must currently hold in order to qualify.
            CardInfo.POSITION pos = isHero ? CardInfo.POSITION.HERO : CardInfo.POSITION.CHARACTER;

            // 大猿の特徴＆配置位置.
            if (CardTable.IsFeatureOozaru(info.FeatureID) && info.Position == pos)
            {
                // 登録済みか.
                bool isRegist = false;
                for (int i = 0; i < ExecutedList.Count; i++)
                {
                    // The UID comparison keeps a card from being registered twice, so its boost is
                    // applied only once.
                    if (info.UID == ExecutedList[i].CardInfo.UID)
                    {
                        isRegist = true;
                        break;
                    }
                }

                if (isRegist == false)
                {
                    ExecutedInfo ex = new ExecutedInfo();
                    ex.State        = exe_state;
                    ex.CardInfo     = info;
                    ExecutedList.Add(ex);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
		/// パワーアップ対象かを返す.
		/// </summary>
        /// <param name="info">カード情報.</param>
		public override bool IsPowerUpTarget(CardInfo info)
        {
            // Only cards whose boost is currently applied count as targets.
            return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
        }
    }
} // namespace Battle.Skill_0204
