/*
 * Implements two skills for one card. Eternity keeps a running cost reduction: after Start, each
 * IsExecute call made while the skill stays enabled re-scans ExecutedList and the owner's hand. It
 * lowers by DOWN_PARAM the cost of each card whose SysID matches TARGET_SYSID while that card is
 * in hand, and gives the amount back when the card leaves. When the skill becomes disabled, it
 * restores every still-reduced card and clears the list. Cooperation only configures
 * DefaultCooperation with a zero draw count.
 */
namespace Battle.Skill_0591
{
    /// <summary>
    /// 永遠の願い不滅の愛
    /// 【永遠の願い不滅の愛】
    /// ■カード登場時、
    /// 手札の「女王陛下の執事 クラウス」のコストを－２する。
    /// ■パートナースキル
    /// </summary>
    public class Eternity : SkillBase
    {
        /// <summary>
        /// RUN means the listed card currently carries the DOWN_PARAM reduction; END means it left
        /// the hand and its cost was already given back. NONE is not used by this class.
        /// </summary>
        enum EXE_STATE
        {
            NONE = 0,
            RUN,
            END,
        };

        //費用を下げるキャラの参照するsys_id
        const string TARGET_SYSID = "610";
        //コスト下げ基本値
        const int DOWN_PARAM = 2;

        /// <summary>
        /// Set by Start and cleared only when the skill becomes disabled; while true, IsExecute
        /// maintains the reductions instead of reporting the skill as ready.
        /// </summary>
        bool m_IsExecute;

        /// <summary>
        ///	インスタンス取得
        /// </summary>
        public static SkillBase Create()
        {
            return new Eternity();
        }

        /// <summary>
        /// スキルのタイプを取得
        /// </summary>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ETERNITY;
        }

        /// <summary>
        /// エフェクト再生フラグを取得
        /// </summary>
        public override bool IsPlayEffect()
        {
            return (m_IsExecute);
        }

        /// <summary>
        /// エフェクト再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject);
        }

        /// <summary>
        ///	スキル発動可能チェック
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Disabled: only RUN entries are undone, because END entries already had their cost
            // restored (a card reduced from 5 to 3 goes back to 5). Emptying the list lets a later
            // Start register cards from scratch.
            if (IsEnableSkill(current_player, target_player) == false)
            {
                for (int i = 0; i < ExecutedList.Count; ++i)
                {
                    if (ExecutedList[i].State == (int)EXE_STATE.RUN)
                    {
                        ExecutedList[i].CardInfo.Cost += DOWN_PARAM;
                        ExecutedList[i].CardInfo.IsUpdateParam = true;
                    }
                }
                ExecutedList.Clear();

                m_IsExecute = false;
                return false;
            }
            // While active this branch always returns false, so the skill reports ready only once
            // and afterwards just tracks hand changes.
            if (m_IsExecute == true)
                {
                    //リストの存在チェック
                    for (int i = 0; i < ExecutedList.Count; ++i)
                    {
                        switch (ExecutedList[i].State)
                        {
                            case (int)EXE_STATE.RUN:
                                // Example: a card at cost 3 leaves the hand, becomes END and
                                // returns to 5; if it later comes back to hand, the END case
                                // lowers it to 3 again and marks it RUN.
                                if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.HAND)
                                {
                                    ExecutedList[i].State = (int)EXE_STATE.END;
                                    ExecutedList[i].CardInfo.Cost += DOWN_PARAM;
                                    ExecutedList[i].CardInfo.IsUpdateParam = true;
                                }
                                break;
                            case (int)EXE_STATE.END:
                                if (ExecutedList[i].CardInfo.Position == CardInfo.POSITION.HAND)
                                {
                                    ExecutedList[i].State = (int)EXE_STATE.RUN;
                                    ExecutedList[i].CardInfo.Cost -= DOWN_PARAM;
                                    ExecutedList[i].CardInfo.IsUpdateParam = true;
                                }
                                break;
                        }
                    }
                    //手札の存在チェック
                    for (int i = 0; i < current_player.HandCard.Count; ++i)
                    {
                        if (CheckExecutedList(current_player.HandCard[i], (int)EXE_STATE.RUN) == true)
                        {
                            current_player.HandCard[i].Cost -= DOWN_PARAM;
                            current_player.HandCard[i].IsUpdateParam = true;
                        }
                    }
                    return false;
                }
            
            // Enabled and not yet started: reports the skill as executable.
            return true;
        }

        /// <summary>
        ///	スキル開始
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Start applies the first reduction to matching cards already in hand; cards arriving
            // later are handled by IsExecute.
            m_IsExecute = true;

            for (int i = 0; i < current_player.HandCard.Count; ++i)
            {
                if (CheckExecutedList(current_player.HandCard[i], (int)EXE_STATE.RUN) == true)
                {
                    current_player.HandCard[i].Cost -= DOWN_PARAM;
                    current_player.HandCard[i].IsUpdateParam = true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds info to ExecutedList with state exe_state and returns true only when its SysID
        /// equals TARGET_SYSID and no entry has the same UID; callers lower the cost only on true,
        /// so duplicates are never reduced again.
        /// </summary>
        private bool CheckExecutedList(CardInfo info, int exe_state)
        {
            if (info.SysID == TARGET_SYSID)
            {
                bool exist = false;
                for (int i = 0; i < ExecutedList.Count; ++i)
                {
                    if (info.UID == ExecutedList[i].CardInfo.UID)
                    {
                        exist = true;
                        break;
                    }
                }
                if (exist == false)
                {
                    ExecutedInfo eI = new ExecutedInfo();
                    eI.State = exe_state;
                    eI.CardInfo = info;
                    ExecutedList.Add(eI);
                    return true;
                }
            }
            return false;
        }            
    };

    /// <summary>
    /// 交動ー共闘ー
    /// 【交動ー共闘ー】
    /// 通常共闘
    /// "・キャラは「攻撃色」になる。
    /// "・相手プレイヤーへのダメージする。
    /// </summary>
    public class Cooperation : DefaultCooperation
    {
        //ドロー数
        public const int DRAW_NUM = 0;

        /// <summary>
        ///	インスタンス取得
        /// </summary>
        public static SkillBase Create()
        {
            Cooperation cooperation = new Cooperation();
            cooperation.SetParam(DRAW_NUM,TYPE.HAND);
            return cooperation;
        }
    };
}
