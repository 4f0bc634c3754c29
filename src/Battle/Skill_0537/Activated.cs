/*
 * Runs a hero-position activated skill that breaks one of the player's characters and then draws a
 * card. Start begins the BattleToBreak flow, handing it the logged character index when the log is
 * not the local player's. Update then steps through FADE, BATTLE_BREAK, DRAW and EXEC, one stage
 * per call. FADE raises the characters that can be broken and dims the rest. After the break, the
 * local log owner records the chosen index and sends the log, the field is restored, the draw
 * runs, and Update returns true.
 */
using UnityEngine;

namespace Battle.Skill_0537
{
    public class Activated : SkillBase
    {
        // パラメータ定義
        public enum SKILL_PARAM_0537
        {
            /// <summary>
            /// The Param slot that holds the broken character's index, written by the local owner
            /// and read on replay.
            /// </summary>
            SELECT_BREAK_INDEX = 3,
        }

        // 定数
        public const int BREAK_NUM = 1;
        public const int DRAW_NUM = 1;

        // 変数
        public enum STATE
        {
            NONE = 0,
            FADE,
            BATTLE_BREAK,
            DRAW,
            EXEC  //処理実行中
        }
        /// <summary>
        /// NONE means idle; IsRunning and Start key off it.
        /// </summary>
        private STATE m_State = STATE.NONE;
        private Player m_CurrentPlayer = null;
        private int m_SelectIndex;

        private BattleToBreak m_BattleToBreak = new BattleToBreak();  // バトル場からブレイクに移動するクラス
        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();     // デッキからドローするクラス

        public Activated()
        {
        }

        // このクラス生成（ファクトリから呼ばれる）
        public static SkillBase Create()
        {
            return new Activated();
        }

        // スキルタイプの取得（継承先で個別に実装する必要あり）
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        // 使用時のスキルエフェクト再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        // 内部で使用エフェクトを再生するか
        public override bool IsPlayEffect()
        {
            return false;
        }

        // 動作中か
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE) return true;
            return false;
        }

        // 実行可能か
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // ステートチェック
            if (m_State == STATE.NONE)
            {
                // While idle, readiness also needs at least one character that IsPlayerSkillBreak
                // accepts; with no characters it is false.
                if (!IsEnableSkill(current_player, target_player)) return SetReady(false);
                if (state_info.Phase != StateInfo.PHASE.MAIN) return SetReady(false);
                if (!IsCurrentTurn(state_info, current_player)) return SetReady(false);
                if (Card.Info.Position != CardInfo.POSITION.HERO) return SetReady(false);


                // 選べるカードがあるか判定
                if (current_player.CharacterCard.Count > 0)
                {
                    // Returns ready at the first eligible character.
                    foreach (CardInfo info in current_player.CharacterCard)
                    {
                        if (IsPlayerSkillBreak(current_player, info))
                        {
                            return SetReady(true);
                        }
                    }
                }
                return SetReady(false);
            }
            else
            {
                if (!IsEndTurn(state_info)) { return SetReady(false); }
            }
            return true;
        }

        // 実行開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;

                bool is_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                // Replay path: the flow is given the logged index in advance, instead of letting
                // the player pick.
                if (!is_player)
                    m_BattleToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0537.SELECT_BREAK_INDEX];

                // Starts breaking BREAK_NUM characters; is_player decides whether the flow waits
                // for a player choice.
                m_BattleToBreak.StartFlow(is_player, BREAK_NUM, false, this.StateInfo.IsBattleChange);
                SetReady(false);
                m_State = STATE.FADE;
                
                return true;
            }
            Stop();
            return false;
        }

        // 実行更新
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;
            switch (m_State)
            {
                case STATE.FADE:
                    // フェードイン
                    Field.Instance.m_FieldUI.FadeIn(0.4f);

                    // 寝返させないカード以外を暗くして背面にする
                    for (int i = 0; i < current_player.CharacterCard.Count; i++)
                    {
                        CardInfo info = current_player.CharacterCard[i];
                        if (IsPlayerSkillBreak(current_player, info))
                        {
                            // Eligible characters move to the BattleTop layer above the fade; the
                            // others are dimmed.
                            current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                        }
                        else
                        {
                            current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                        }
                    }

                    Field.Instance.m_HandScrollList.End();
                    m_State = STATE.BATTLE_BREAK;
                    break;

                case STATE.BATTLE_BREAK:
                    if (m_BattleToBreak.UpdateFlow(Info, current_player, target_player))
                    {
                        // Only the local owner writes the chosen index and sends the log once the
                        // break is done.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0537.SELECT_BREAK_INDEX] = m_BattleToBreak.m_SelectCharaIndex[0];
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        // フェードを抹消
                        Field.Instance.m_FieldUI.FadeOut();

                        // 寝返カードを戻す
                        for (int i = 0; i < current_player.CharacterCard.Count; i++)
                        {
                            // Puts every character back on the Default layer and clears the dim,
                            // undoing FADE.
                            current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                            current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                        }

                        // The draw starts only after the break flow finishes.
                        m_DeckDrawToHand.StartFlow(DRAW_NUM);
                        m_State = STATE.DRAW;
                    }
                    break;

                case STATE.DRAW:
                    if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
                    {
                        m_State = STATE.EXEC;
                    }
                    break;

                case STATE.EXEC:
                    {
                        // Finishes on the Update call after the draw completes.
                        result = true;  //終了
                    }
                    break;
                default: break;
            }

            return result;
        }

        // 中断
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        // リセット
        public override void Reset()
        {
            // Unlike Stop alone, Reset also forces a return to idle.
            Stop();
        }

    }
}
