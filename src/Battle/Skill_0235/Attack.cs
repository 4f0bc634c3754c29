/*
 * Runs an attack skill that fires when the holder's hero matches the name checked in IsExecute,
 * and sends up to DROP_NUM of the opponent's rested battle-area characters to the drop area
 * through TargetCharaToDrop. The acting side chooses and writes the indices to the log, while the
 * other side waits in CONNECT_WAITING for a skill log and replays its indices. SELECT highlights
 * rested cards and dims the rest, and EXEC restores layers and dimming once the fade has ended.
 * IsExecute and Start must both run before Update, which compares their saved StateInfo and
 * player.
 */
using UnityEngine;

namespace Battle.Skill_0235
{
    public class Attack : SkillBase
    {
        protected enum STATE
        {
            NONE = 0,   // 停止中
            IN,         // 開始演出
            SELECT,     // 対象選択中.
            CHARA_DROP,     // キャラカード溢れチェック
            CONNECT_WAITING,// 通信待ち
            EXEC,       // スキル毎の処理のテンプレ
        }

        /// <summary>
        /// Values start at 3 so each member indexes PlayLogInfo.Param directly; the DROP_NUM chosen
        /// indices occupy slots 3 and 4.
        /// </summary>
        public enum SKILL_PARAM_0235
        {
            SELECT_CHARACTER_INDEX = 3, //ターゲットキャラのインデックス
            SELECT_CHARACTER_INDEX_2,
        }

        /// <summary>
        /// Number of opponent characters offered for dropping, and of log slots read and written.
        /// </summary>
        private const int DROP_NUM = 2;

        private STATE m_State;
        private Player m_CurrentPlayer;

        /// <summary>
        /// Saved by IsExecute; Update reads its PlayPlayerID, and CONNECT_WAITING clones it for the
        /// queued log.
        /// </summary>
        private StateInfo m_StateInfo;
        private int m_DropCnt;
        /// <summary>
        /// Drop sub-flow whose m_SelectCharaIndex array carries the chosen indices to and from the
        /// log.
        /// </summary>
        private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();

        /// <summary>
        /// インスタンスを作成します.
        /// </summary>
        /// <returns> インスタンス.</returns>
        public static SkillBase Create()
        {
            return new Attack();
        }

        /// <summary>
        /// スキル種類を返します.
        /// </summary>
        /// <returns>スキル種類.</returns>
        public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ATTACK; }

        /// <summary>
        /// 演出を再生するか.
        /// </summary>
        /// <returns></returns>
        public override bool IsPlayEffect()
        {
            // True only in IN, before Update has run once.
            return (m_State == STATE.IN);
        }

        /// <summary>
        /// スキルの演出を再生します.
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        /// <summary>
        /// スキル効果中か.
        /// </summary>
        /// <returns>スキル効果中ならtrue.</returns>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            return m_State != STATE.NONE;
        }

        /// <summary>
        /// 実行出来るか.
        /// </summary>
        /// <param name="state_info">状態情報.</param>
        /// <param name="current_player">カード保持者プレイヤー.</param>
        /// <param name="target_player">対戦プレイヤー.</param>
        /// <returns>実行出来るならtrue.</returns>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Only a stopped skill checks the trigger; the StateInfo is saved here for Update,
            // which compares its PlayPlayerID with the holder's ID.
            if (m_State == STATE.NONE)
            {
                // 現在のヒーロー状態でスキルを発動可能であること
                if (!IsExecuteAttackSkill(state_info, current_player))
                {
                    return false;
                }
                //ヒーローがウイスなら発動
                if (!CardTable.IsContainChar(current_player.HeroCard.CharaID, "ウイス"))
                {
                    return false;
                }
                m_StateInfo = state_info;
                return true;
            }
            // Once running, it stays executable only during the holder's battle phase.
            if (!IsCurrentBattlePhase(state_info, current_player))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// スキル効果を開始.
        /// </summary>
        /// <param name="current_player">カード保持者プレイヤー.</param>
        /// <param name="target_player">対戦プレイヤー.</param>
        /// <param name="log">ログ情報.</param>
        /// <returns>処理を実施した場合trueを返します.falseの場合、同フレームでUpdateを行ないません.</returns>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            // Only a stopped skill starts; a Start while already running stops it and returns
            // false.
            if (m_State == STATE.NONE)
            {
                m_State = STATE.IN;

                return true;
            }

            Stop();
            return false;
        }

        /// <summary>
        /// スキル効果の更新.
        /// </summary>
        /// <param name="phase">フェイズ情報.</param>
        /// <param name="current_player">カード保持者プレイヤー.</param>
        /// <param name="target_player">対戦プレイヤー.</param>
        /// <returns>スキル効果が完了した場合trueを返します.</returns>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            // Decides the path on each call: true when the saved state's acting player is the
            // holder.
            var is_play_player = (m_StateInfo.PlayPlayerID == m_CurrentPlayer.Info.ID);

            switch (m_State)
            {
                // スキル実行開始.
                case STATE.IN:
                    // The acting side creates a fresh skill log from the saved state; a replaying
                    // side waits for the other player's log instead.
                    if (is_play_player)
                    {
                        PlayLogInfo = new PlayLogInfo(m_StateInfo);
                        PlayLogInfo.LogType = Battle.PlayLogInfo.TYPE.SKILL;
                    }
                    m_State = (is_play_player) ? STATE.SELECT : STATE.CONNECT_WAITING;
                    break;
                case STATE.CONNECT_WAITING:
                    // プレイログ.
                    if (!Setting.Instance.m_IsPvp)
                    {
                        // Outside PvP a skill log for the holder with both indices -1 is queued,
                        // so the poll below receives a log to replay.
                        PlayLogInfo tmpinfo = new PlayLogInfo(m_StateInfo.Clone());
                        tmpinfo.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        tmpinfo.LogType = Battle.PlayLogInfo.TYPE.SKILL;
                        tmpinfo.Param[(int)SKILL_PARAM_0235.SELECT_CHARACTER_INDEX] = -1;
                        tmpinfo.Param[(int)SKILL_PARAM_0235.SELECT_CHARACTER_INDEX + 1] = -1;
                        PlayLog.Instance.AddLog(tmpinfo);
                    }

                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }

                    // Polls one log per call while the clock runs; a SKILL log is adopted and
                    // replayed from SELECT, while any other log type goes to
                    // phase.CommonPlayLogSetting and polling continues.
                    PlayLogInfo log = PlayLog.Instance.GetLog();
                    if (log != null)
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                        if (log.LogType == Battle.PlayLogInfo.TYPE.SKILL)
                        {
                            PlayLogInfo = log;
                            m_State = STATE.SELECT;
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(log);
                        }
                    }
                    break;
                case STATE.SELECT:
                    // Rested opponent characters are raised to the BattleTop layer and counted,
                    // and the others are dimmed; 2 rested out of 4 gives rest_num 2 and 2 dimmed
                    // cards.
                    int rest_num = 0;
                    for (int i = 0; i < target_player.CharacterCard.Count; i++)
                    {
                        if (target_player.CharacterCard[i].IsState(CardInfo.STATE.REST))
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                            rest_num++;
                        }
                        else
                        {
                            target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                        }
                    }

                    // With a target available, the screen fades in and the drop flow starts with
                    // DROP_NUM, a replaying side first loading the logged indices into it. With
                    // none, any fade is closed and the acting side logs -1 in both slots before
                    // going to EXEC.
                    if (rest_num > 0)
                    {
                        if (!Field.Instance.m_FieldUI.IsFadeActive())
                        {
                            Field.Instance.m_FieldUI.FadeIn(0.4f);
                        }
                        if (!is_play_player)
                        {
                            for (int i = 0; i < DROP_NUM; i++)
                            {
                                m_TargetCharaToDrop.m_SelectCharaIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0235.SELECT_CHARACTER_INDEX + i];
                            }
                        }
                        m_TargetCharaToDrop.StartFlow(is_play_player, DROP_NUM, true, true, false);
                        m_State = STATE.CHARA_DROP;
                    }
                    else
                    {
                        if (Field.Instance.m_FieldUI.IsFadeActive())
                        {
                            Field.Instance.m_FieldUI.FadeOut(null);
                        }
                        if (is_play_player)
                        {
                            for (int i = 0; i < DROP_NUM; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0235.SELECT_CHARACTER_INDEX + i] = -1;
                            }
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        m_State = STATE.EXEC;
                    }
                    break;
                case STATE.CHARA_DROP:
                    // When the drop flow finishes, the acting side copies the chosen indices into
                    // the log and adds it, and the fade is closed.
                    if (m_TargetCharaToDrop.UpdateFlow(Info, current_player, target_player))
                    {
                        if (is_play_player)
                        {
                            for (int i = 0; i < DROP_NUM; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0235.SELECT_CHARACTER_INDEX + i] = m_TargetCharaToDrop.m_SelectCharaIndex[i];
                            }
                        }
                        m_DropCnt++;

                        Field.Instance.m_FieldUI.FadeOut(null);
                        if (is_play_player)
                        {
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                        m_State = STATE.EXEC;
                    }
                    break;
                case STATE.EXEC:
                    // Waits for the fade to end, then returns the opponent's drop and battle-area
                    // cards to the Default layer and undims the battle area before reporting
                    // completion.
                    if(!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                        for (int i = 0; i < target_player.DropCard.Count; i++)
                        {
                            target_player.DropCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                        }
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                            target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                        }
                        ret = true;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// スキル効果停止.
        /// </summary>
        public override void Stop()
        {
            // Only the state is reset, which makes IsRunning false and lets IsExecute check the
            // trigger again.
            m_State = STATE.NONE;
        }

        /// <summary>
        /// カードの状態が復元される場合の処理を記述します.(滑りこみ成功、カットイン等で表を向いた場合等).
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
    }
}
