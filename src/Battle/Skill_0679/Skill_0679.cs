/*
 * Defines an attack skill with a power-up of 2000 and a battle-phase activated skill. Activated
 * starts by moving this card from the character area to energy. If the owner's hero matches the
 * target character literal, it then shows the top HEAD_DRAW_NUM deck cards. The player may take up
 * to one matching card to battle, and the remaining shown cards are moved to the deck's tail. Each
 * stage is a state of Update, advanced when its flow object reports completion. Choices are
 * written into PlayLogInfo.Param on the deciding client and read back elsewhere, and the record is
 * logged when the sequence ends.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using LitJson;
using System;

namespace Battle.Skill_0679
{
    public class Attack : DefaultAttack
    {
        private const int POWER_UP_PARAM = 2000;

        public Attack()
            : base()
        {

        }

        public new static SkillBase Create()
        {
            Attack skill = new Attack();
            // First argument 0, power-up 2000, TARGET_TYPE.NONE, 0 and DRAW_TYPE.HAND make up this
            // attack's setup.
            skill.SetParam(0, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
            return skill;
        }
    }

    public class Activated : SkillBase
    {
        /// <summary>
        /// Number of top deck cards shown; it also caps how many cards are later returned to the
        /// tail.
        /// </summary>
        private const int HEAD_DRAW_NUM = 3;
        /// <summary>
        /// At most this many target-character cards may be taken to battle, with zero allowed.
        /// </summary>
        private const int SELECT_NUM = 1;

        /// <summary>
        /// Param slots: deck count 3, deck index 4, drop count 5, drop indices from 6, tail indices
        /// 7 to 9.
        /// </summary>
        public enum SKILL_PARAM_0679 : int
        {
            SELECT_DECK_NUM = 3,
            SELECT_DECK_INDEX_1,

            SELECT_DROP_NUM,
            SELECT_DROP_INDEX,

            SELECT_TAIL_INDEX_1,
            SELECT_TAIL_INDEX_2,
            SELECT_TAIL_INDEX_3,
        }

        /// <summary>
        /// OWN_BREAK moves this card to energy, DECK_TO_BATTLE runs the top-of-deck pick,
        /// DECK_TO_TAIL returns the rest, and END resets to NONE and reports completion.
        /// </summary>
        private enum STATE
        {
            NONE = 0,

            OWN_BREAK,
            DECK_TO_BATTLE,

            DECK_TO_TAIL,

            END,
        }

        private STATE m_State;

        /// <summary>
        /// Compared with the owner's hero and also used as the pick filter for the shown cards.
        /// </summary>
        private readonly string TARGET_CHARA_ID = "魔人ブウ";
        private AddCardToEnergy m_AddCardToEnergy = new AddCardToEnergy();
        private DeckToBattle m_DeckToBattle = new DeckToBattle();
        private DeckToDeck m_DeckToDeck = new DeckToDeck();

        // 生成
        public new static SkillBase Create()
        {
            return new Activated();
        }

        //---------------------------------------------
        // スキル毎の共通処理

        // スキル種別の取得
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        // スキル発動エフェクトの再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
        }

        // スキル発動演出の再生可能判定
        public override bool IsPlayEffect()
        {
            return false;
        }

        // スキル動作実行中か判定
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        // スキル動作開始判定
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // There is no end-of-turn branch here; while running, IsExecute just clears ready and
            // returns that result.
            if (m_State == STATE.NONE)
            {
                // 設置状態でないなら失敗
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return SetReady(false);
                }

                // バトルフェイズではないなら失敗
                if (state_info.Phase != StateInfo.PHASE.BATTLE &&
                    state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return SetReady(false);
                }

                // カレントプレイヤーではないなら失敗
                if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    if (IsCurrentTurn(state_info, current_player) == false)
                    {
                        return SetReady(false);
                    }
                }
                else
                {
                    if (IsCurrentTurn(state_info, target_player) == false)
                    {
                        return SetReady(false);
                    }
                }

                // Start moves this card out of the character area, so it must be there to begin.
                if (this.Card.Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return SetReady(false);
                }

                return SetReady(true);
            }

            return SetReady(false);
        }

        // スキル動作開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                this.PlayLogInfo = log;

                // ブレイク
                m_AddCardToEnergy.Clear();
                // The break starts right away with a count of 1 and this card alone; Update waits
                // for it in OWN_BREAK.
                m_AddCardToEnergy.StartFlow(this.Card.Info, false, 1, new Card[] { this.Card }, CardInfo.POSITION.CHARACTER);

                m_State = STATE.OWN_BREAK;
                SetReady(false);
                return true;
            }
            else
            {
                Stop();
                return false;
            }

        }

        // スキル動作更新
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
            // 自分の攻撃するカードをエネルギー置き場へ移動
            case STATE.OWN_BREAK:
                {
                    // エネルギー行きが完了したか
                    if (m_AddCardToEnergy.UpdateFlow(phase, StateInfo, this.Card.Info, current_player, target_player) == true)
                    {
                        // 攻撃するカードからブレイクしたカードをリンク解除する処理
                        if (current_player.AttackCard != null && current_player.AttackCard.UID == this.Card.Info.UID)
                        {
                            current_player.AttackCard = null;
                        }

                        bool is_input = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                        // 対象キャラチェック
                        if (CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID, null) == true)
                        {
                            m_DeckToBattle.TypeClear();

                            if (is_input == true)
                            {
                                // The three SetSelectType calls set a min-max count, the head draw
                                // and the character filter: 0 to 1 card, from the top 3, of the
                                // target character.
                                m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
                                m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                                m_DeckToBattle.SelectCardListFlow.MinNum = 0;
                                m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
                                m_DeckToBattle.SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
                                m_DeckToBattle.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID, SELECT_NUM);
                            }
                            else
                            {
                                // Replay: restores the deck pick count and indices, then the drop
                                // indices from slot 6 onward.
                                int select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0679.SELECT_DECK_NUM];
                                m_DeckToBattle.m_SelectNum = select_num;
                                for (int i = 0; i < select_num; ++i)
                                {
                                    m_DeckToBattle.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_0679.SELECT_DECK_INDEX_1 + i]);
                                }

                                int drop_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0679.SELECT_DROP_NUM];
                                for (int i = 0; i < drop_num; ++i)
                                {
                                    m_DeckToBattle.AddDropIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_0679.SELECT_DROP_INDEX + i]);
                                }
                            }

                            // Shuffle is off so the deck order is kept for the tail step, which
                            // again selects from the top.
                            m_DeckToBattle.m_IsShuffle = false;
                            m_DeckToBattle.StartFlow(is_input, current_player, target_player);

                            m_State = STATE.DECK_TO_BATTLE;
                        }
                        else
                        {
                            // Hero does not match: only the break happens, the deciding client
                            // logs the record and the skill ends.
                            if (is_input == true)
                            {
                                // ログに登録
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            m_State = STATE.END;
                        }
                    }
                }
                break;

            case STATE.DECK_TO_BATTLE:
                {
                    if (m_DeckToBattle.UpdateFlow(phase, StateInfo, this.Card.Info) == true)
                    {
                        // ログに登録
                        bool is_input = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                        // Read on both paths because the tail count below depends on it.
                        int select_num = m_DeckToBattle.m_SelectNum;
                        if (is_input == true)
                        {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0679.SELECT_DECK_NUM] = select_num;
                            for (int i = 0; i < select_num; ++i)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0679.SELECT_DECK_INDEX_1 + i] = m_DeckToBattle.m_SelectIndex[i];
                            }

                            int drop_num = m_DeckToBattle.m_DropNum;
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0679.SELECT_DROP_NUM] = drop_num;
                            for (int i = 0; i < drop_num; ++i)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0679.SELECT_DROP_INDEX + i] = m_DeckToBattle.m_DropIndex[i];
                            }
                        }

                        // 山札が足りないなら足りない分は空
                        int rest_num = current_player.Deck.GetRestNum(false);
                        // Cards to return = min(remaining deck, 3) minus cards taken. With 10 left
                        // and 1 taken this gives 2; with 2 left and 1 taken it gives 1; with 1
                        // left and 1 taken it gives 0 and nothing goes to the tail.
                        int select_tail_num = ((rest_num < HEAD_DRAW_NUM) ? rest_num : HEAD_DRAW_NUM) - select_num;
                        if (select_tail_num > 0)
                        {
                            m_DeckToDeck.TypeClear();

                            m_DeckToDeck.m_IsShuffle = false;
                            // Two or more cards need an order, so the player picks it or the
                            // logged order is replayed; a single card needs no choice.
                            if (select_tail_num > 1)
                            {
                                if (is_input == true)
                                {
                                    m_DeckToDeck.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                                    m_DeckToDeck.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
                                    m_DeckToDeck.SelectCardListFlow.NeedNum = select_tail_num;
                                    m_DeckToDeck.SelectCardListFlow.HeadDrawNum = select_tail_num;
                                }
                                else
                                {
                                    // Replay reads the tail order from slots 7 onward; its count
                                    // is recomputed from the deck, not read from the log.
                                    m_DeckToDeck.m_SelectNum = select_tail_num;
                                    for (int i = 0; i < select_tail_num; ++i)
                                    {
                                        m_DeckToDeck.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_0679.SELECT_TAIL_INDEX_1 + i]);
                                    }
                                }

                                string text = StringTable.Instance.GetText("Battle_Confirm_Select_Insert_Tail");
                                m_DeckToDeck.StartFlow(is_input, current_player, target_player, text);
                            }
                            else
                            {
                                // Single card: index 0 of the cards at the deck position is chosen
                                // automatically without input.
                                List<CardInfo> deck_card = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                                if (deck_card.Count > 0)
                                {
                                    m_DeckToDeck.m_SelectNum = select_tail_num;
                                    for (int i = 0; i < select_tail_num; ++i)
                                    {
                                        m_DeckToDeck.AddSelectIndex(deck_card.IndexOf(deck_card[0]));
                                    }

                                    m_DeckToDeck.StartFlow(false, current_player, target_player);
                                }
                                else
                                {
                                    if (is_input == true)
                                    {
                                        // ログに登録
                                        PlayLog.Instance.AddLog(this.PlayLogInfo);
                                    }

                                    m_State = STATE.END;
                                }
                            }

                            m_State = STATE.DECK_TO_TAIL;
                        }
                        else
                        {
                            if (is_input == true)
                            {
                                // ログに登録
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            m_State = STATE.END;
                        }
                    }
                }
                break;

            case STATE.DECK_TO_TAIL:
                {
                    if (m_DeckToDeck.UpdateFlow(phase, StateInfo, this.Card.Info, false) == true)
                    {
                        // ログに登録
                        bool is_input = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                        // Only tail indices are written; replay derives their count from the deck
                        // and the battle pick.
                        int select_num = m_DeckToDeck.m_SelectNum;
                        if (is_input == true)
                        {
                            for (int i = 0; i < select_num; ++i)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0679.SELECT_TAIL_INDEX_1 + i] = m_DeckToDeck.m_SelectIndex[i];
                            }

                            // ログに登録
                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                        }

                        m_State = STATE.END;
                    }
                }
                break;

            case STATE.END:
                // Returns to NONE before reporting completion, so the skill is idle again once
                // Update returns true.
                m_State = STATE.NONE;
                is_end = true;
                break;
            }

            return is_end;
        }

        // スキル動作終了
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        // リセット
        public override void Reset()
        {
            m_State = STATE.NONE;
        }
    }
}
