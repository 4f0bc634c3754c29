/*
 * A main-phase activated skill for a character on the field: it moves one life card to the hand,
 * calls CommonFieldPowerUp with 5000 and attaches a Critical skill to the card, and Stop undoes
 * the power and the Critical skill. Activated runs Start and then Update through LIFE_TO_HAND with
 * LifeDrawToHand, POWER_UP, FADE_OUT and END, and keeps reporting running until Stop resets it to
 * NONE. While the flow is not NONE, IsExecute answers true only at turn end, and a Start call in
 * that state runs Stop instead of beginning again. Critical is a plain DefaultCritical that
 * Activated creates and appends to the card's skill list.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_NA_0171
	{
        public class Activated : SkillBase
        {
            //---------------------------------------------------------------------
			/// <summary>
			/// 状態遷移ステップ
			/// </summary>
			//---------------------------------------------------------------------
			private enum STATE
            {
                NONE            = 0, // 無効値
                LIFE_TO_HAND    = 1, // ライフを手札へ
                POWER_UP        = 2, // パワーアップ
                CONNECT_WAITING = 3, // 接続待機
                FADE_OUT        = 4, // フェードアウト
                END             = 5, // 終了
            }

            //---------------------------------------------------------------------
			/// <summary>
			/// スキル固有定義
			/// </summary>
			//---------------------------------------------------------------------
            private const int LIFE_NUM = 1; // 手札に加える数
            /// <summary>
            /// The same value goes to CommonFieldPowerUp in POWER_UP and to CommonFieldPowerDown in
            /// Stop, so the raise and the undo match.
            /// </summary>
            private const int POWER_UP_PARAM = 5000; // 加えるパワー

            LifeDrawToHand m_LifeDrawToHand = new LifeDrawToHand(); // ライフ1ドロー

            //---------------------------------------------------------------------
            /// <summary>
            /// 状態を保持する変数たち
            /// </summary>
            //---------------------------------------------------------------------
            private STATE m_State; // 状態
            /// <summary>
            /// Kept from Start because Stop has no player parameter and needs one for
            /// CommonFieldPowerDown.
            /// </summary>
            private Player m_CurrentPlayer; // 自分のプレイヤー
            /// <summary>
            /// Set in POWER_UP; Stop undoes the power and the added skill only when this is true
            /// and the state is END.
            /// </summary>
            private bool m_IsUpParam; // 発動成功してるかフラグ
            private StateInfo m_StateInfo; // エンドフェイズまでスキルが発動しない時の対策用フラグ
            /// <summary>
            /// Position in Info.SkillList that the Critical skill lands at, captured before the
            /// Add; Stop removes by this position.
            /// </summary>
            private int m_AddSkillIndex; // 重複発動防止用

            /// <summary>
            /// Activated インスタンス作成
            /// </summary>
            //---------------------------------------------------------------------
            public Activated()
            {
            }

            //---------------------------------------------------------------------
            /// <summary>
            /// Activated インスタンス作成
            /// </summary>
            //---------------------------------------------------------------------
            public static SkillBase Create()
            {
                Activated instance = new Activated();
                return instance;
            }

            //---------------------------------------------------------------------
			/// <summary>
			/// スキルタイプ取得
			/// </summary>
			//---------------------------------------------------------------------
			public override SKILL_TYPE GetSkillType()
			{
                return SKILL_TYPE.ACTIVATED_MAIN;
			}

            //---------------------------------------------------------------------
            /// <summary>
            /// スキルエフェクト再生
            /// </summary>
            //---------------------------------------------------------------------
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
            }

		    //---------------------------------------------------------------------
		    /// <summary>
		    /// スキルエフェクト再生
		    /// </summary>
		    //---------------------------------------------------------------------
		    public override bool IsPlayEffect()
		    {
                return false;
		    }

            //---------------------------------------------------------------------
            /// <summary>
            /// スキル進行中か判定
            /// </summary>
            //---------------------------------------------------------------------
            public override bool IsRunning(Player current_player, Player target_player)
			{
				// END also counts as running, so a finished flow stays running until Stop or Reset
				// sets NONE.
				if (m_State != STATE.NONE)
				{
					return true;
				}

				return false;
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// 効果を発動できるか
			/// </summary>
			//---------------------------------------------------------------------
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
                // The state of the last check. Stop does not read it: it removes the added skill
                // whenever it lowers the power.
                m_StateInfo = state_info;

                // While idle the checks run in order: common activated limits, MAIN phase, the
                // owner's turn, the card on the character area, then the life count; the first
                // failure decides.
                if (m_State == STATE.NONE)
				{
					// 起動型共通制限
					if (IsEnableSkill(current_player, target_player) == false)
					{
						return SetReady(false);
					}
					// フェイズ
					if (state_info.Phase != StateInfo.PHASE.MAIN)
					{
						return SetReady(false);
					}
                    // ターン判定
                    if (IsCurrentTurn(state_info, current_player) == false)
                    {
                        return SetReady(false);
                    }
                    // 場にいるか
					if (Info.Position != CardInfo.POSITION.CHARACTER)
					{
						return SetReady(false);
					}
                    // わたしのライフが2枚以上あるかな
                    if (current_player.LifeCard.Count <= 1)
                    {
                        return SetReady(false);
                    }

					// Reached only with two or more life cards, e.g. 2 passes and 1 fails, so
					// drawing LIFE_NUM leaves at least one.
					return SetReady(true);
				}
                else
                {
                    // Once started, the skill reports true only at turn end; if Start is then
                    // called, it finds a state other than NONE, calls Stop and returns false.
                    if (IsEndTurn(state_info) == false)
                    {
                        return SetReady(false);
                    }
                }

				return true;
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// スキル開始時処理
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				if (m_State == STATE.NONE)
				{
					PlayLogInfo = log;
                    m_CurrentPlayer = current_player;
                    // Mathf.Min keeps the draw within the life count, e.g. 3 lives give Min(3, 1)
                    // = 1.
                    m_LifeDrawToHand.StartFlow(Mathf.Min(current_player.LifeCard.Count, LIFE_NUM));
                    m_State = STATE.LIFE_TO_HAND;
                    SetReady(false);

                    return true;
				}
				else
				{
					Stop();
				}

				// false means no new flow began; Stop has already run.
				return false;
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// スキル進行中
            /// 終了時はtrueを返す
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;

				switch (m_State)
				{
				case STATE.LIFE_TO_HAND:
                    // Stays in LIFE_TO_HAND until LifeDrawToHand reports the draw finished.
                    if (m_LifeDrawToHand.UpdateFlow(phase, current_player, target_player) == true)
                    {
                        m_State = STATE.POWER_UP;
                    }
					break;

                case STATE.POWER_UP: // 相棒力アップ
                    // The flag is set first so Stop knows the power was raised.
                    m_IsUpParam = true;
                    CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM, this.Card);
                    EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_UPPDER_FIELD, Info.Card.gameObject, Info.Card.GetCardEffectRot());
                    DSM.Play("SE", "20_skill_powerup");

                    // // 重複発動防止
                    {
                        SkillBase.ExecutedInfo executedInfo = new SkillBase.ExecutedInfo();
                        executedInfo.CardInfo = Info;

                        // Captured before the Add, so it is the new skill's position while Index
                        // is one higher; e.g. with 3 skills it lands at position 3 and gets Index
                        // 4.
                        m_AddSkillIndex = Info.SkillList.Count;

                        Battle.Skill_NA_0171.Critical passiveSkill = new Critical();
                        passiveSkill.ID = ID;
                        passiveSkill.Card = Info.Card;
                        passiveSkill.Index = Info.SkillList.Count + 1;
                        passiveSkill.TextLabel = "Battle_Skill_0171_AddSkillText";
                        passiveSkill.Info = Info;

                        // One skill and one ExecutedList entry are added together, which is the
                        // pairing Stop's loop counts on.
                        Info.SkillList.Add(passiveSkill);
                        ExecutedList.Add(executedInfo);
                    }                    
                    m_State = STATE.FADE_OUT;
                    break;

                case STATE.CONNECT_WAITING: // 接続待機
                    break;

                case STATE.FADE_OUT: // カットイン終了待ち
                    // Waits for the field fade to finish before END.
                    if (Field.Instance.m_FieldUI.IsFadeActive() == false)
                    {
                        m_State = STATE.END;
                    }
                    break;

				case STATE.END: // 終了
					// END returns true on every call; only Stop moves it back to NONE.
					ret = true;
					break;

				default:
					break;
				}

				return ret;
			}

            //---------------------------------------------------------------------
            /// <summary>
            /// 効果停止
            /// </summary>
            //---------------------------------------------------------------------
            public override void Stop()
            {
                // Only a flow that reached END with the power raised is undone; from any other
                // state Stop just returns to NONE.
                if (m_State == STATE.END && m_IsUpParam == true) // 発動成功したかな
                {
                    CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, Card);

                    // エンドターンで消えるようにする
                    if (ExecutedList.Count > 0)
                    {
                        // One RemoveAt per ExecutedList entry; after a single POWER_UP there is
                        // one entry, so only the Critical skill is removed.
                        for (int i = ExecutedList.Count - 1; i >= 0; i--)
                        {
                            // The added skill goes together with the power, whether Stop runs at
                            // turn end or earlier, since the flag cleared below ends the effect.
                            // Removes by the saved position, so this is correct only if
                            // nothing before that position was added or removed since.
                            Info.SkillList.RemoveAt(m_AddSkillIndex);
                            ExecutedList.RemoveAt(i);
                        }
                    }

                    m_IsUpParam = false;
                }

                // Always back to NONE, so IsRunning turns false and IsExecute runs its full checks
                // again.
                m_State = STATE.NONE;
            }

            //---------------------------------------------------------------------
            /// <summary>
            /// リセット
            /// </summary>
            //---------------------------------------------------------------------
            public override void Reset()
            {
                // Reset is Stop; a second call finds NONE and changes nothing further.
                Stop();
            }

        }

        //---------------------------------------------------------------------
        /// <summary>
        /// クリティカルスキル
        /// </summary>
        //---------------------------------------------------------------------
        public class Critical : DefaultCritical
        {
            //---------------------------------------------------------------------
            /// <summary>
            /// インスタンス作成
            /// </summary>
            //---------------------------------------------------------------------
            public Critical()
            {
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// Critical インスタンス作成
            /// </summary>
            //---------------------------------------------------------------------
            public static SkillBase Create()
            {
                // Activated does not use this factory; it builds Critical with new and sets ID,
                // Card, Index, TextLabel and Info itself.
                Critical instance = new Critical();
                return instance;
            }
        }



    }
}
