
/*
 * A skill that moves its own card info into the current player's character area as an extra
 * activation. IsExecute allows it only from the NONE state, from the hand or extra position, in
 * the owner's main phase, and while the character area is below Defines.CHARA_PLACE_MAX. Start
 * resets the ready flag and picks the first step. Update then advances m_State by one step per
 * call: an optional BattleToDrop flow, then placement, a wait for movement, and END. m_State is
 * the only progress shared across these calls, and IsRunning reads it.
 */
namespace Battle
{
    namespace Skill_NA_0150
    {
        // エクストラ
        public class ExtraActivated : SkillBase
        {
            // スキルパラメータ
            public enum SKILL_PARAM_NA_SUB
            {
                EXEC_ADD_SKILL = 3,     // 使用者側が追加したエフェクトスキル
            }

            // スキルの進捗ステート
            enum STATE
            {
                NONE = 0,
                BATTLE_DROP_IN,         // バトルドロップへの移動
                BATTLE_DROP,            // バトルゾーンからドロップ
                PLACE,                  // キャラクター置き場に配置
                PLACE_MOVE,             // キャラクター置き場に移動中
                EXEC,                   // 効果実行
                END,                    // 終了
            };

            /// <summary>
            /// Only the NONE state lets IsExecute and Start act. Update moves the state forward,
            /// and no shown method sets it back to NONE.
            /// </summary>
            STATE m_State = STATE.NONE;

            // バトルゾーンからドロップへのクラス
            private BattleToDrop m_BattleToDrop = new BattleToDrop();
            /// <summary>
            /// Set by Start to the PosIndex of the first character card in FIELD state, then passed
            /// to BattleToDrop.StartFlow. It keeps 0 when no such card exists, and then the drop
            /// path is skipped.
            /// </summary>
            private int m_FieldIndex = 0;

            // レジスタでインスタンス作成する為に取りあえず利用
            public static SkillBase Create()
            {
                return new ExtraActivated();
            }

            /*
             *  スキルタイプはエクストラ
             */
            public override SKILL_TYPE GetSkillType()
            {
                return (SKILL_TYPE.EXTRA);
            }

            // スキルの効果再生
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0f);
            }

            // スキルの効果再生するかどうか
            public override bool IsPlayEffect()
            {
                return true;
            }

            public override bool IsRunning(Player current_player, Player target_player)
            {
                // Both player arguments are ignored, so the result depends only on whether the
                // state machine has left NONE.
                if (this.m_State != STATE.NONE)
                {
                    return (true);
                }

                return (false);
            }

            // スキル発動できるかどうか
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // Every check returns through SetReady, so the skill's ready flag is updated as a
                // side effect of each evaluation.
                if (this.m_State == STATE.NONE)
                {
                    // 起動スキルの発動条件
                    if (!IsEnableSkill(current_player, target_player))
                    {
                        return (SetReady(false));
                    }

                    // エクストラのみ
                    if (Info.Position != CardInfo.POSITION.HAND && Info.Position != CardInfo.POSITION.EXTRA)
                    {
                        return (SetReady(false));
                    }

                    // 自分のターンのメインフェイズ
                    if (!IsMainPhase(state_info, current_player))
                    {
                        return (SetReady(false));
                    }

                    // キャラクター置き場にスキル以外 4（５）でもOK
                    if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
                    {
                        return (SetReady(false));
                    }

                    return (SetReady(true));
                }

                return (SetReady(false));
            }

            // 起動スキルの開始
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                if (this.m_State == STATE.NONE)
                {
                    // The log is kept for the whole run because the state machine finishes over
                    // later Update calls.
                    this.PlayLogInfo = log;

                    // 起動時イベントをキャンセルするため
                    SetReady(false);

                    bool is_find = false;

                    // The break keeps the earliest field card in list order, so only one card is
                    // sent to the drop.
                    for (int i = 0; i < current_player.CharacterCard.Count; i++)
                    {
                        if (current_player.CharacterCard[i].IsState(CardInfo.STATE.FIELD))
                        {
                            is_find = true;
                            this.m_FieldIndex = current_player.CharacterCard[i].PosIndex;
                            break;
                        }
                    }

                    // フィールドにキャラクターがいる？
                    this.m_State = is_find ? STATE.BATTLE_DROP_IN : STATE.PLACE;
                    
                    return (true);
                }

                // Start in any state other than NONE does nothing except call Stop and report
                // failure.
                Stop();

                return (false);
            }

            // 起動スキルの更新
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool is_end = false;

                switch (this.m_State)
                {
                    // 自身をドロップに移動
                    case STATE.BATTLE_DROP_IN:
                        {
                            // StartFlow is called exactly once, because the state changes in the
                            // same step. Later calls then only poll the flow.
                            this.m_BattleToDrop.StartFlow(false, this.m_FieldIndex, true, false, false);
                            this.m_State = STATE.BATTLE_DROP;
                        }
                        break;

                    // 自身をドロップへ移動 => キャラクター置き場へ移動
                    case STATE.BATTLE_DROP:
                        {
                            // UpdateFlow is polled on every Update, and placement begins only
                            // after it reports true.
                            if (this.m_BattleToDrop.UpdateFlow(Card.Info, current_player))
                            {
                                this.m_State = STATE.PLACE;
                            }
                        }
                        break;

                    // 状態の変更
                    case STATE.PLACE:
                        {
                            this.Info.SetState(CardInfo.STATE.CONTROL, false);
                            this.Info.SetState(CardInfo.STATE.MOVE, true);
                            this.Info.SetState(CardInfo.STATE.SELECT, false);

                            this.Info.Position = CardInfo.POSITION.CHARACTER;
                            // The index is the count before appending, so the card lands at the
                            // end of the list. For example, with 2 cards present it gets index 2.
                            this.Info.PosIndex = current_player.CharacterCard.Count;

                            current_player.AppendList(current_player.CharacterCard, this.Info, null);

                            // Every card is renumbered and flagged MOVE so that the whole row lays
                            // out again. For example, 3 cards get indices 0, 1 and 2, and each
                            // gets PosNum 3.
                            for (int i = 0; i < current_player.CharacterCard.Count; i++)
                            {
                                current_player.CharacterCard[i].PosIndex = i;
                                current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count;

                                current_player.CharacterCard[i].SetState(CardInfo.STATE.CONTROL, false);
                                current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
                                current_player.CharacterCard[i].SetState(CardInfo.STATE.SELECT, false);
                            }

                            this.m_State = STATE.PLACE_MOVE;
                        }
                        break;

                    // 移動中
                    case STATE.PLACE_MOVE:
                        {
                            // The wait ends only when this card's MOVE flag, set in PLACE, has
                            // been cleared elsewhere.
                            if (this.Info.IsState(CardInfo.STATE.MOVE) == false)
                            {
                                this.m_State = STATE.END;
                            }
                        }
                        break;

                    // 終了
                    case STATE.END:
                        {
                            // END does not change state, so every later Update keeps returning
                            // true.
                            is_end = true;
                        }
                        break;
                }

                return is_end;
            }

            // 起動スキルの停止
            public override void Stop()
            {

            }

            // 状態のリセット
            public override void Reset()
            {
                // Reset only delegates to Stop, whose body is empty, so m_State and m_FieldIndex
                // are left as they are.
                Stop();
            }

            /*
             *  発動できるフェーズ？
             */
            private bool IsMainPhase(StateInfo state_info, Player current_player)
            {
                // Both conditions must hold: it is this player's turn and the phase is MAIN.
                if (IsCurrentTurn(state_info, current_player) == false)
                {
                    return (false);
                }

                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return (false);
                }

                return (true);
            }
        }
	}
}
