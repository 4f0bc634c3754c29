/*
 * Holds two skills for one card. The attack skill only passes fixed values to DefaultAttack. The
 * automatic skill watches the holder's battle area: IsExecute compares CharacterCard with
 * ExecutedList and adds an entry for a newly placed character, Start advances every entry's
 * EXE_STATE, triggers at most one and purges DELETE entries, and Update then moves DRAW_NUM cards
 * from the deck to the energy area through DeckDrawToEnergy. IsExecute must run before Start,
 * which reads the phase from the StateInfo saved there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0233
{
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 8000;
        private const int ENERGY_BORDER = 3;

        /// <summary>
        /// インスタンスを作成します.
        /// </summary>
        /// <returns> インスタンス.</returns>
        public static SkillBase Create()
        {
            Attack skill = new Attack();

            // Same argument order as other DefaultAttack skills, with ENERGY_BORDER 3 passed where
            // the others pass 0.
            skill.SetParam(
                DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, ENERGY_BORDER, DefaultAttack.DRAW_TYPE.HAND
                );

            return skill;
        }
    }
}
namespace Battle.Skill_0233
{
    public class Automatic : SkillBase
    {
        /// <summary>
        /// Cards moved from the deck to the energy area each time the skill triggers.
        /// </summary>
        private const int DRAW_NUM = 1;

        /// <summary>
        /// 実行状態.
        /// </summary>
        private enum EXE_STATE
        {
            NONE = 0,       // なし.
            DRAW_ENERGY,    // エネルギー確保.
            RUN,            // 実行中.
            END,            // 終了.
            DELETE = 4,     // 判定リストから削除する直前の状態.
        };

        /// <summary>
        /// Skill-wide flow state: NONE at first and after IsEndTurn; Start sets DRAW_ENERGY and
        /// Update moves it to DRAW_WAIT, where it stays until the turn ends.
        /// </summary>
        private STATE m_State;

        /// <summary>
        /// Zero until the first IsExecute call, which records the turn and takes a snapshot of the
        /// battle area.
        /// </summary>
        private int m_PlaceTurn;
        private Player m_CurrentPlayer;
        private CardInfo m_TargetCard;
        private StateInfo m_StateInfo;
        private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

        private enum STATE
        {
            NONE = 0,
            DRAW_ENERGY,
            DRAW_WAIT,
        }

        /// <summary>
        /// インスタンスを作成します.
        /// </summary>
        /// <returns> インスタンス.</returns>
        public static SkillBase Create()
        {
            return new Automatic();
        }

        /// <summary>
        /// スキル種類を返します.
        /// </summary>
        /// <returns>スキル種類.</returns>
        public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.AUTOMATIC; }

        /// <summary>
        /// 演出を再生するか.
        /// </summary>
        /// <returns></returns>
        public override bool IsPlayEffect()
        {
            // True only between Start triggering an entry and the first Update.
            return (m_State == STATE.DRAW_ENERGY);
        }

        /// <summary>
        /// スキルの演出を再生します.
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0f, 0f, 0f));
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
            // 実行状態更新用に保存
            m_StateInfo = state_info;

            // 継続出来る条件を満たしているか.
            if (!IsEnableSkill(current_player, target_player))
            {
                return false;
            }

            if (IsEndTurn(state_info))
            {
                m_State = STATE.NONE;
            }

            // カード類の配置確認用.
            if (m_PlaceTurn == 0)
            {
                // First call: characters already on the field are registered as END, so they are
                // tracked but never become DRAW_ENERGY, and the call reports nothing to run.
                m_PlaceTurn = state_info.Turn;
                // 既に配置されているキャラは終了状態として登録する.
                for (int i = 0; i < current_player.CharacterCard.Count; i++)
                {
                    if (IsNonSkill(current_player.CharacterCard[i]))
                    {
                        ExecutedInfo executed_info = new ExecutedInfo();
                        executed_info.State = (int)EXE_STATE.END;
                        executed_info.CardInfo = current_player.CharacterCard[i];
                        ExecutedList.Add(executed_info);
                    }
                }
                return false;
            }
            // Looks for a character passing IsNonSkill whose UID is not in ExecutedList. It is
            // added as DRAW_ENERGY while m_State is NONE, otherwise as END, so once Start has
            // triggered, later arrivals that turn are only tracked; one new entry at most is added
            // per call.
            for (int i = 0; i < current_player.CharacterCard.Count; i++)
            {
                if (IsNonSkill(current_player.CharacterCard[i]))
                {
                    // 実行リストを検索.
                    bool exist = false;
                    for (int j = 0; j < ExecutedList.Count; j++)
                    {
                        if (current_player.CharacterCard[i].UID == ExecutedList[j].CardInfo.UID)
                        {
                            exist = true;
                            break;
                        }
                    }
                    if (exist == false)
                    {
                        // 新たに配置されたキャラ.
                        ExecutedInfo executed_info = new ExecutedInfo();
                        executed_info.State = (m_State == STATE.NONE) ? (int)EXE_STATE.DRAW_ENERGY : (int)EXE_STATE.END;
                        executed_info.CardInfo = current_player.CharacterCard[i];
                        ExecutedList.Add(executed_info);

                        return true;
                    }
                }
            }

            // フェイズ、戦闘エリアのポジション確認.
            for (int i = 0; i < ExecutedList.Count; i++)
            {
                switch (ExecutedList[i].State)
                {
                    case (int)EXE_STATE.DRAW_ENERGY:
                        {
                            return true;
                        }
                    case (int)EXE_STATE.RUN:
                        {
                            // エンドフェイズで状態を更新する.
                            if (state_info.Phase == Battle.StateInfo.PHASE.END)
                            {
                                return true;
                            }

                            if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                            {
                                return true;
                            }
                        }
                        break;
                    case (int)EXE_STATE.END:
                        {
                            if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                            {
                                return true;
                            }
                        }
                        break;
                }
            }

            return false;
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

            for (int i = 0; i < ExecutedList.Count; i++)
            {
                // ================================================
                // 実行状態を置き換え.
                // ================================================
                // 実行中を確認して,終了にする.
                if (ExecutedList[i].State == (int)EXE_STATE.RUN)
                {
                    // A RUN entry whose card left CHARACTER and BULLET becomes DELETE; one still
                    // in place becomes END in the END phase, so it stays tracked without
                    // triggering again.
                    bool overwrite = false;
                    // 最優先で配置場所から移動している場合は終了.
                    if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                    {
                        overwrite = true;
                    }
                    if (overwrite || m_StateInfo.Phase == Battle.StateInfo.PHASE.END)
                    {
                        ExecutedList[i].State = (overwrite) ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
                    }
                }
                // 終了状態で配置場所から移動している場合は,リストからの削除状態にする.
                else if (ExecutedList[i].State == (int)EXE_STATE.END)
                {
                    bool overwrite = false;
                    // 最優先で配置場所から移動している場合は終了.
                    if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                    {
                        overwrite = true;
                    }
                    if (overwrite)
                    {
                        ExecutedList[i].State = (int)EXE_STATE.DELETE;
                    }
                }
            }

            // Only the first DRAW_ENERGY entry is triggered per Start; any others keep waiting,
            // and IsExecute reports them on a later call.
            for (int i = 0; i < ExecutedList.Count; i++)
            {
                // ================================================
                // スキル発動.
                // ================================================
                if (ExecutedList[i].State == (int)EXE_STATE.DRAW_ENERGY)
                {
                    ExecutedList[i].State = (int)EXE_STATE.RUN;
                    m_State = STATE.DRAW_ENERGY;
                    m_TargetCard = ExecutedList[i].CardInfo;

                    break;
                }
            }

            // Walks backwards so removing an entry does not shift the entries still to be visited.
            for (int i = ExecutedList.Count - 1; i >= 0; --i)
            {
                // 実行リストから削除するカードを判定リストから削除.
                if (ExecutedList[i].State == (int)EXE_STATE.DELETE)
                {
                    ExecutedList.Remove(ExecutedList[i]);
                }
            }

            // True when m_State is DRAW_ENERGY, which is set above when an entry is triggered, so
            // Update runs in the same frame.
            return m_State == STATE.DRAW_ENERGY;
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

            switch (m_State)
            {
                case STATE.DRAW_ENERGY:
                    // デッキの上からカードを1枚取り出し、エネルギー置き場に置く.
                    m_DeckDrawToEnergy.StartFlow(DRAW_NUM);
                    m_State = STATE.DRAW_WAIT;
                    break;
                case STATE.DRAW_WAIT:
                    // Completes when the DeckDrawToEnergy flow reports done; m_State stays
                    // DRAW_WAIT afterwards.
                    if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
                    {
                        ret = true;
                    }
                    break;
            }

            return ret;
        }
    }
}
