/*
 * Holds two always-on skills that track their card's place in the character row. The first marks
 * its card OWN_NO_BREAK while the card stays in the CHARACTER position and clears the mark through
 * Stop once it leaves. The second qualifies on its owner's turn, outside turn end, while the card
 * is in the CHARACTER position and the owner has at most one character. Start stores the player,
 * Update adds 15000 power through CommonFieldPowerUp and finishes at once, and Stop takes the same
 * amount back. Its IsExecute calls Stop when the turn ends, a second character appears or the card
 * leaves.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0131
    {
        /// <summary>
        /// ETERNITY
        /// </summary>
        public class Eternity1 : SkillBase
        {
            /// <summary> 実行しているか </summary>
            private bool m_IsExecute;
            /// <summary> エフェクトを鳴らすかどうかのフラグ </summary>
            private bool m_IsPlayEffect;

            /// <summary>
            /// コンクストラクタ
            /// </summary>
            public Eternity1() : base() { }

            /// <summary>
            /// スキル 生成
            /// </summary>
            /// <returns>生成したスキル</returns>
            public static SkillBase Create()
            {
                // No SetParam call is made; the skill needs no parameters.
                Eternity1 ret = new Eternity1();
                return ret;
            }

            //**************************************************
            // SkillEternity override
            //**************************************************
            public override SKILL_TYPE GetSkillType()
            {
                // Reports the skill as an always-on skill.
                return SKILL_TYPE.ETERNITY;
            }

            /// <summary>
            /// エフェクトの再生がされるかどうか
            /// </summary>
            /// <returns>再生がされるならtrue</returns>
            public override bool IsPlayEffect()
            {
                // Set to true when IsExecute reports the skill can start, and to false when the
                // card leaves the character position.
                return m_IsPlayEffect;
            }

            /// <summary>
            /// 独自のスキルエフェクト再生
            /// </summary>
            public override void PlaySkillEffect()
            {
                // スキルが使用されたエフェクトの再生
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject);
            }

            /// <summary>
            /// スキルが実行中か
            /// </summary>
            /// <param name="currentPlayer">プレイヤー</param>
            /// <param name="targetPlayer">相手</param>
            /// <returns>実行中ならtrue</returns>
            public override bool IsRunning(Player currentPlayer, Player targetPlayer)
            {
                // True from Start until Stop.
                return m_IsExecute;
            }

            /// <summary>
            /// 実行できるかをチェックし、
            /// </summary>
            /// <param name="stateInfo">状態</param>
            /// <param name="currentPlayer">自プレイヤー</param>
            /// <param name="targetPlayer">相手プレイヤー</param>
            /// <returns>実行できるならtrue</returns>
            public override bool IsExecute(StateInfo stateInfo, Player currentPlayer, Player targetPlayer)
            {
                // While not yet running, the only condition is the card's position.
                if (!m_IsExecute)
                {

                    // キャラカードの前列のみ
                    if (Info.Position != CardInfo.POSITION.CHARACTER)
                    {
                        // Away from the CHARACTER position the skill never starts.
                        return false;
                    }

                    // The effect is flagged to play just as the skill reports it can start.
                    m_IsPlayEffect = true;
                    return true;
                }
                // 退場時
                else if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    // Leaving the CHARACTER position while running clears the effect flag and
                    // lifts the no-break mark through Stop.
                    m_IsPlayEffect = false;
                    Stop();
                }

                // A running skill never reports ready again, so Start is not repeated while the
                // card stays in place.
                return false;
            }

            /// <summary>
            /// スキル の開始
            /// </summary>
            /// <param name="currentPlayer">起動したプレイヤー</param>
            /// <param name="targetPlayer">相手</param>
            /// <param name="log">実行開始されたログ</param>
            /// <returns>開始に成功した場合 true </returns>
            public override bool Start(Player currentPlayer, Player targetPlayer, PlayLogInfo log)
            {
                m_IsExecute = true;
                // Marks the card OWN_NO_BREAK for as long as the skill runs.
                Info.SetState(CardInfo.STATE.OWN_NO_BREAK, true);

                // Returns false even though the skill is now running and the mark is set.
                return false;
            }

            /// <summary>
            /// スキルの停止
            /// </summary>
            public override void Stop()
            {
                // Clears the no-break mark that Start set and marks the skill idle.
                Info.SetState(CardInfo.STATE.OWN_NO_BREAK, false);
                m_IsExecute = false;
            }

            /// <summary>
            /// リセット
            /// </summary>
            public override void Reset()
            {
                // Reset goes through Stop, so it also clears the mark.
                Stop();
            }
        }

        /// <summary>
        /// ETERNITY
        /// </summary>
        public class Eternity2 : SkillBase
        {
            /// <summary> パワーアップ値 </summary>
            private const int POWER_UP_PARAM = 15000;

            /// <summary> プレイヤー </summary>
            private Player m_CurrentPlayer;
            /// <summary> 実行しているか </summary>
            private bool m_IsExecute;
            /// <summary> エフェクトを鳴らすかどうかのフラグ </summary>
            private bool m_IsPlayEffect;

            /// <summary>
            /// コンクストラクタ
            /// </summary>
            public Eternity2() : base() { }

            /// <summary>
            /// スキル 生成
            /// </summary>
            /// <returns>生成したスキル</returns>
            public static SkillBase Create()
            {
                // No SetParam call is made; the power value is the class constant.
                Eternity2 ret = new Eternity2();
                return ret;
            }

            //**************************************************
            // SkillEternity override
            //**************************************************
            /// <summary>
            /// SKILL_TYPEを返す
            /// </summary>
            public override SKILL_TYPE GetSkillType()
            {
                // Reports the skill as an always-on skill.
                return SKILL_TYPE.ETERNITY;
            }

            /// <summary>
            /// エフェクトの再生がされるかどうか
            /// </summary>
            /// <returns>再生がされるならtrue</returns>
            public override bool IsPlayEffect()
            {
                // Set to true when IsExecute reports the skill can start.
                return m_IsPlayEffect;
            }

            /// <summary>
            /// 独自のスキルエフェクト再生
            /// </summary>
            public override void PlaySkillEffect()
            {
                // スキルが使用されたエフェクトの再生
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject);
            }

            /// <summary>
            /// スキルが実行中か
            /// </summary>
            /// <param name="currentPlayer">プレイヤー</param>
            /// <param name="targetPlayer">相手</param>
            /// <returns>実行中ならtrue</returns>
            public override bool IsRunning(Player currentPlayer, Player targetPlayer)
            {
                // True from Start until Stop runs its guarded branch.
                return m_IsExecute;
            }

            /// <summary>
            /// 実行できるかをチェックし、
            /// </summary>
            /// <param name="stateInfo">状態</param>
            /// <param name="currentPlayer">自プレイヤー</param>
            /// <param name="targetPlayer">相手プレイヤー</param>
            /// <returns>実行できるならtrue</returns>
            public override bool IsExecute(StateInfo stateInfo, Player currentPlayer, Player targetPlayer)
            {
                // Every condition below must hold before the skill reports it can start.
                if (!m_IsExecute)
                {

                    // 自分のターンでない場合
                    if (!IsCurrentTurn(stateInfo, currentPlayer))
                    {
                        return false;
                    }

                    // ターンエンド時
                    if (IsEndTurn(stateInfo))
                    {
                        return false;
                    }

                    // キャラカードの前列のみ
                    if (Info.Position != CardInfo.POSITION.CHARACTER)
                    {
                        return false;
                    }

                    // 自分のキャラが2体以上いる場合
                    if (currentPlayer.CharacterCard.Count > 1)
                    {
                        // Two or more characters block the start. For example, a count of 1 passes
                        // and a count of 2 fails.
                        return false;
                    }

                    m_IsPlayEffect = true;
                    // The effect is flagged to play just as the skill reports it can start.
                    return true;
                }
                // ターンが変わった場合
                else if (IsEndTurn(stateInfo) || currentPlayer.CharacterCard.Count > 1 || Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    // The same three conditions that block a start also end a running skill. Stop
                    // removes the power and clears m_IsExecute before the line below clears it
                    // again.
                    Stop();
                    m_IsExecute = false;
                }

                // A running skill never reports ready again, so Start is not repeated while the
                // conditions hold.
                return false;
            }

            /// <summary>
            /// スキル の開始
            /// </summary>
            /// <param name="currentPlayer">起動したプレイヤー</param>
            /// <param name="targetPlayer">相手</param>
            /// <param name="log">実行開始されたログ</param>
            /// <returns>開始に成功した場合 true </returns>
            public override bool Start(Player currentPlayer, Player targetPlayer, PlayLogInfo log)
            {
                m_IsExecute = true;
                // The player is kept so Update and Stop act on the same player as Start, whatever
                // players they are later passed.
                m_CurrentPlayer = currentPlayer;

                // Returns true, which lets Update apply the power-up.
                return true;
            }

            /// <summary>
            /// スキル の更新
            /// </summary>
            /// <param name="phase">フェーズ</param>
            /// <param name="currentPlayer">更新する更新するプレイヤー</param>
            /// <param name="targetPlayer">相手</param>
            /// <returns>スキル終了したら true </returns>
            public override bool Update(PhaseBase phase, Player currentPlayer, Player targetPlayer)
            {
                bool isEnd = true;

                // パワーアップ
                CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM);

                // Always true, so the power-up is applied in a single Update call.
                return isEnd;
            }

            /// <summary>
            /// スキルの停止
            /// </summary>
            public override void Stop()
            {

                // The guard makes sure only the first Stop after a Start removes the 15000. A
                // later Stop or Reset finds m_IsExecute false and does nothing.
                if (m_IsExecute)
                {
                    // パワーダウン
                    CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM);

                    // Cleared only after the power has been removed.
                    m_IsExecute = false;
                }
            }

            /// <summary>
            /// リセット
            /// </summary>
            public override void Reset()
            {
                // Reset goes through Stop, so it also removes the power when the skill is running.
                Stop();
            }
        }
    }
}
