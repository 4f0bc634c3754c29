/*
 * Sets up two skills. Attack reuses DefaultAttack with a one-card draw, no power increase and the
 * leader as target. Activated is a state machine that makes the player discard one hand card
 * through HandToDrop. It then raises battle-field power by DEFAULT_POWER_UP, plus BONUS_POWER_UP
 * when a TARGET_CHARA_NAME card is in the drop pile. While the skill runs, IsExecute takes the
 * boost back through PowerReset when IsCurrentBattlePhase holds. The local side logs the discarded
 * hand index, and the remote side replays it from the same param slot.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace Battle.Skill_0513
{
    // 攻撃時
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;       // 引く枚数
        private const int POWER_UP_PARAM = 0;   // パワー上昇値

        public Attack() { }
        public static SkillBase Create()
        {
            Attack attack = new Attack();
            // Passes DRAW_PARAM and POWER_UP_PARAM to DefaultAttack together with the LEADER
            // target and the HAND draw type.
            attack.SetParam(
                DRAW_PARAM, POWER_UP_PARAM,
                DefaultAttack.TARGET_TYPE.LEADER, 0,
                DefaultAttack.DRAW_TYPE.HAND);

            return attack;
        }
    }

	// 発動時
	public class Activated : SkillBase
	{
        // スキル状態
        private enum STATE : int
        {
            NONE = 0,
            IN,                             // スキル開始処理
            HAND_DROP,                      // 手札からのドロップ処理
            UP,                             // パワーアップ処理
            UP_WAITING,                     // パワーアップ処理の待ち
        }
        private STATE m_State;
        // スキルのパラメータ
        public enum SKILL_PARAM_0513 : int
        {
            /// <summary>
            /// Param slot for the discarded hand index; the local side writes it after the discard,
            /// and Start reads it back on the remote side.
            /// </summary>
            SELECT_HAND_INDEX = 3,      // 手札からのドロップ選択カードindex
        }

        // 通常のパラメータ
        private const int DROP_NUM = 1;
        private const int DEFAULT_POWER_UP = 10000;                                     // デフォルトのパワー上昇値
        private const int BONUS_POWER_UP = 5000;                                        // ボーナスのパワー上昇値
        private readonly string TARGET_CHARA_NAME = "孫悟空";     // ターゲットとなるキャラ名

        HandToDrop m_HandToDrop = new HandToDrop();     // 手札からのドロップに使う処理
        /// <summary>
        /// Stored in Start because PowerReset, called from IsExecute, must work on the same players
        /// the boost was applied to.
        /// </summary>
        private Player m_CurrentPlayer;                 // 更新にカレントプレイヤーの扱いの必要が出てきた為
        private Player m_TargetPlayer;                  // 更新に参照プレイヤーの扱いの必要が出てきた為

        private int m_UpParam;                          // パワー量
        /// <summary>
        /// True from the boost in UP until its removal, so PowerReset subtracts m_UpParam at most
        /// once.
        /// </summary>
        private bool m_IsUpParam;                       // パワー量の状態

        public Activated() { }
        public static SkillBase Create()
        {
            Activated activated = new Activated();
            return activated;
        }


        // スキルエフェクト発動タイミングの検査
        public override bool IsPlayEffect(){ return (m_State == STATE.IN); }

        // スキルタイプの取得
        public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_BATTLE; }

        // スキルのエフェクト発動
        public override void PlaySkillEffect()
        {
            if (m_State == STATE.IN)
            {
                EffectManager.Instance.Play(
                    EffectManager.EFFECT.SKILL_EXEC,
                    Card.gameObject, Card.GetCardEffectRot(), 0f);
            }
        }


        // スキル実行中判知
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE) { return true; }

            return false;
        }

        // スキル実行検査
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // The skill can start only on the owning side's turn (the target player's turn during
            // defense), with the card in the character or hero position, during the battle or
            // defense phase, and with at least DROP_NUM hand cards.
            if (m_State == STATE.NONE)
            {
                // 自然条件検査
                if (!IsEnableSkill(current_player, target_player)) { return SetReady(false); }
                
                // 所属のターン検査
                if (StateInfo.Phase != StateInfo.PHASE.DEFENSE)
                {
                    if(!IsCurrentTurn(state_info, current_player)) { return SetReady(false); }
                }
                else
                {
                    if(!IsCurrentTurn(state_info, target_player)) { return SetReady(false); }
                }

                
                // カードがキャラクタにいる検査
                if (Info.Position != CardInfo.POSITION.CHARACTER &&
                   Info.Position != CardInfo.POSITION.HERO)
                {
                    return SetReady(false);
                }

                // フィールドフェーズ検査
                // バトルフェーズか妨害フェーズのみ
                if (state_info.Phase != StateInfo.PHASE.BATTLE &&
                   state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return SetReady(false);
                }

                // 手札が1枚以上ある検査
                if (current_player.HandCard.Count < DROP_NUM)
                {
                    return SetReady(false);
                }

                return SetReady(true);
            }
            else
            {
                // バトルフェーズ　終了時
                if (IsCurrentBattlePhase(state_info, current_player, null))
                {
                    // パワーの下げ処理
                    PowerReset();
                }

                // ターン終了検査
                if (!IsEndTurn(state_info)) { return SetReady(false); }

                // Reached only after IsEndTurn holds; earlier calls while running return false
                // with ready cleared, and any call where IsCurrentBattlePhase holds first removes
                // the boost.
                return true;
            }

        }
        // ロジック開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // The players are stored even when Start is refused, so PowerReset always works with
            // the latest pair.
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;

            if (m_State == STATE.NONE)
            {
                // Cleared so that a new run never subtracts a boost left over from an earlier run.
                m_IsUpParam = false;

                SetReady(false);
                PlayLogInfo = log;

                bool is_player_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

                if (!is_player_log)
                {
                    // On replay, the hand index comes from the log before StartFlow, so HandToDrop
                    // already has the logged choice when its flow starts.
                    m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0513.SELECT_HAND_INDEX];
                }

                // 手札ドロップの準備
                m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                m_HandToDrop.StartFlow(is_player_log);
                m_State = STATE.IN;
                return true;
            }
            else
            {
                Stop();
                return false;
            }
        }
        // ロジック更新
        public override bool Update(
            PhaseBase phase, Player current_player, Player target_player)
        {
			bool isStop = false;
            switch (m_State)
            {
                // スキル開始時
                case STATE.IN:
                    // Fades the field UI in for the discard step; HAND_DROP fades it out once the
                    // discard is done.
                    Field.Instance.m_FieldUI.FadeIn(0.4f);
                    m_State = STATE.HAND_DROP;
                    break; 

                // 手札からのドロップ処理
                case STATE.HAND_DROP:
                    // 手札ドロップ処理の終了判知
                    if (m_HandToDrop.UpdateFlow(Info, current_player))
                    {
                        // The index is logged only after UpdateFlow reports that the discard has
                        // finished.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            // 手札からのドロップの取得
                            PlayLogInfo.Param[(int)SKILL_PARAM_0513.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                            // ログの記録
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
                        m_State = STATE.UP;
                    }
                    break;

                // パワーアップの設定と開始
                case STATE.UP:
                    // ボーナスの判知
                    SetPowerUpParam(current_player);

                    // パワーアップ
                    BattleFieldPowerUp(
                        StateInfo, current_player, target_player,
                        m_UpParam, null);
                    // Marks the boost as applied so PowerReset can undo it with the same
                    // m_UpParam.
                    m_IsUpParam = true;

                    m_State = STATE.UP_WAITING;
                    break;

                // パワーアップ処理の待ち
                case STATE.UP_WAITING:

                    // The power change is applied in one step, so this state ends the skill on the
                    // next Update.
                    isStop = true;

                    break;
            }
            return isStop;
        }
        // ロジック停止
        public override void Stop()
        {
            SetReady(false);
            m_State = STATE.NONE;
        }

        // パワーを下げる
        private void PowerReset()
        {
            // The flag prevents a double subtraction and leaves power unchanged when the UP step
            // was never reached.
            if (m_IsUpParam)
            {
                BattleFieldPowerDown(
                    StateInfo, m_CurrentPlayer, m_TargetPlayer,
                    m_UpParam, null, false);

                m_IsUpParam = false;
            }
        }

        // アップパラメータに値を設定
        private void SetPowerUpParam(Player current_player)
        {
            // With no TARGET_CHARA_NAME card in the drop pile the boost is 10000; with one it is
            // 15000. It is computed in UP, so the drop pile is read after the discard flow has
            // finished.
            m_UpParam = DEFAULT_POWER_UP;

            // ドロップを参照してキャラボーナス値を足す
            if (IsCharaExistInList(TARGET_CHARA_NAME, current_player.DropCard)) 
            {
                m_UpParam += BONUS_POWER_UP;
            }
        }
        // 孫悟空特性の検査
        private bool IsCharaExistInList(string char_name, List<CardInfo> check_list)
        {
            // Returns true at the first card whose CharaID matches according to
            // CardTable.IsContainChar, and false for an empty list.
            for (int i = 0; i < check_list.Count; ++i)
            {
                if (CardTable.IsContainChar(check_list[i].CharaID, char_name, null)) 
                {
                    return true;
                }
            }
            return false;
        }
    }
}
