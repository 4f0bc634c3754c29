/*
 * Implements a card's main-phase activated skill and sets up its attack and cooperation
 * parameters. After Start, Activated's Update fades the field in and runs HandToDrop to discard
 * one card from the owner's hand. It then lifts every opponent character to the BattleTop layer
 * and, if any exist, runs TargetCharaToBreak to move one of them to energy, restoring the Default
 * layer at the end. The side that owns the play log chooses and records the hand index in Param
 * slot 3 and the character index in slot 4, sending a single log; the other side replays both.
 * IsExecute keeps a used skill unready for the rest of the turn in which it became ready.
 */
namespace Battle.Skill_0593
{
    /// <summary>
    /// 何かが、確かに始まろうとしている
    /// 【何かが、確かに始まろうとしている】
    /// ■発動スキル：
    /// 自分の主要ターンのみ発動可能
    /// "･手札を１枚捨て札にする。
    /// "･手札を捨てたなら、相手の場にいる全てのキャラカードが
    /// 他のカードに隠れないようにし、 相手の場にいるキャラカード
    /// １枚を選んでこのカードの下敷きにし、エネルギーにおく。
    /// 
    /// ■通常攻撃
    /// "・カードを１枚引く。
    /// "・キャラは「攻撃色」になる。
    /// "・相手プレイヤーへのダメージは＋５０００する。
    /// 
    /// ■通常共闘
    /// "・キャラは「攻撃色」になる。
    /// "・相手プレイヤーへのダメージする。
    /// </summary>
    public class Activated : SkillBase
    {
        /// <summary>
        /// FADE runs once to set up the discard; HAND_DROP and CHARA_BREAK wait for their flows to
        /// finish; EXEC restores the layers and ends. EXEC persists until Stop.
        /// </summary>
        private enum STATE
        {
            NONE = 0,
            FADE,
            HAND_DROP,
            CHARA_BREAK,
            EXEC,
        }
        //状態
        private STATE m_State;
        //発動ターン
        private int m_ExecTurn;

        //スキルのパラメータ順
        public enum SKILL_PARAM_0593
        {
            /// <summary>
            /// Slot 3 holds the index of the discarded hand card; slot 4 holds the index of the
            /// opponent character moved to energy, and is left unwritten when the opponent has no
            /// characters.
            /// </summary>
            SELECT_HAND_INDEX = 3,
            SELECT_CHARACTER_INDEX = 4,
        }
        //手札を1枚捨て札へ
        private HandToDrop m_HandToDrop = new HandToDrop();
        //相手の場のキャラカードを1枚破棄へ
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

        /// <summary>
        ///	インスタンス取得
        /// </summary>
        public static SkillBase Create()
        {
            return new Activated();
        }

        /// <summary>
        ///	スキルのタイプを取得
        /// </summary>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }


        /// <summary>
        /// エフェクト再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(
                 EffectManager.EFFECT.SKILL_EXEC,
                 Card.gameObject, Card.GetCardEffectRot());
        }

        /// <summary>
        /// エフェクト再生フラグを取得
        /// </summary>
        public override bool IsPlayEffect()
        {
            return (false);
        }

        /// <summary>
        ///	スキル実行中判定
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///	スキル発動可能チェック
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return SetReady(false);
                }
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }
                if (IsCurrentTurn(state_info, current_player) == false)
                {
                    return SetReady(false);
                }
                if (Info.Position != CardInfo.POSITION.HERO)
                {
                    return SetReady(false);
                }

                // Requires a non-empty hand because the first step discards from it. m_ExecTurn is
                // overwritten with the current turn on each ready check while the skill is idle.
                if (current_player.HandCard.Count > 0)
                {
                    m_ExecTurn = state_info.Turn;
                    return SetReady(true);
                }

                return SetReady(false);
            }

            // A used skill stays blocked for the rest of the recorded turn. On any other turn it
            // returns true, so a following Start call stops it back to NONE and the skill can be
            // armed again.
            if (m_ExecTurn == state_info.Turn)
            {
                return SetReady(false);
            }

            return true;
        }

        /// <summary>
        ///	スキル開始
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;

                SetReady(false);
                m_State = STATE.FADE;
                return true;
            }

            Stop();
            return false;
        }

        /// <summary>
        ///	フェーズ更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool end = false;

            // Decides which side chooses interactively and which side replays the indices from
            // PlayLogInfo.
            bool active_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

            switch (m_State)
            {
                case STATE.FADE:
                    {
                        Field.Instance.m_FieldUI.FadeIn();

                        // The replaying side takes the hand index recorded by the choosing side
                        // before the flow starts.
                        if (active_player == false)
                        {
                            m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0593.SELECT_HAND_INDEX];
                        }
                        //手札を1枚捨て札へ
                        m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                        m_HandToDrop.StartFlow(active_player);
                        m_State = STATE.HAND_DROP;
                    }
                    break;

                //手札を1枚捨て札へ
                case STATE.HAND_DROP:
                    {
                        if (m_HandToDrop.UpdateFlow(Info, current_player) == true)
                        {
                            if (active_player == true)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0593.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                            }

                            // cnt ends equal to the opponent's character count. Putting all of
                            // those cards on BattleTop keeps every candidate from being hidden
                            // under other cards while the choice is made.
                            int cnt = 0;
                            for (int i = 0; i < target_player.CharacterCard.Count; i++)
                            {
                                target_player.CharacterCard[i].Card.SetLayer(UnityEngine.LayerMask.NameToLayer("BattleTop"));
                                ++cnt;
                            }
                            if (cnt > 0)
                            {
                                if (active_player == false)
                                {
                                    m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0593.SELECT_CHARACTER_INDEX];
                                }
                                //相手の場にいるキャラカード１枚をこのカードの下敷きにし、エネルギーにおく。
                                m_TargetCharaToBreak.StartFlow( active_player, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                                m_State = STATE.CHARA_BREAK;
                            }
                            else
                            {
                                // With no characters to take, the log is sent now carrying only
                                // the hand index, because CHARA_BREAK will not run.
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == true)
                                {
                                    PlayLog.Instance.AddLog(PlayLogInfo);
                                }

                                Field.Instance.m_FieldUI.FadeOut();
                                m_State = STATE.EXEC;
                            }
                        }
                    }
                    break;

                //相手の場にいるキャラカード１枚をこのカードの下敷きにし、エネルギーにおく。
                case STATE.CHARA_BREAK:
                    {
                        if (m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player) == true)
                        {
                            // The single log carries both indices, so the replaying side receives
                            // them together.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == true)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0593.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }
                            Field.Instance.m_FieldUI.FadeOut();
                            m_State = STATE.EXEC;
                        }

                    }
                    break;

                case STATE.EXEC:
                    //エネルギーに置いた後、レイヤーを戻す
                    for (int i = 0; i < target_player.CharacterCard.Count; i++)
                    {
                        target_player.CharacterCard[i].Card.SetLayer(UnityEngine.LayerMask.NameToLayer("Default"));
                    }
                    end = true;
                    break;
            }

            return end;
        }

        /// <summary>
        /// 強制停止
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
    };

    /// <summary>
    /// 今君の祈りが、聞こえた！
    /// 【今君の祈りが、聞こえた！】
    /// 通常攻撃
    /// ・カードを１枚引く。
    /// ・キャラは「攻撃色」になる。
    /// ・相手プレイヤーへのダメージは＋５０００する。
    /// 
    /// </summary>
    public class Attack : DefaultAttack
    {
        //攻撃力アップ値
        const int POWER_UP_PARAM = 5000;
        //ドロー数
        const int DRAW_PARAM = 1;

        /// <summary>
        ///	インスタンス取得
        /// </summary>
        public static SkillBase Create()
        {
            Attack attack = new Attack();
            attack.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
            return attack;
        }
    };

    /// <summary>
    /// テレパシー共闘
    /// 【テレパシー共闘】
    /// 通常共闘
    /// ・キャラは「攻撃色」になる。
    /// ・相手プレイヤーへのダメージする。
    /// 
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
            cooperation.SetParam(DRAW_NUM, TYPE.HAND);
            return cooperation;
        }
    };
}
