/*
 * Runs a main-phase activated skill as a state machine that advances one step per Update call:
 * IsExecute requires the main phase, the owner's turn and this card in the character area, and
 * Start moves to FADE. Updates first drop this card from the battle area. If the leader passes
 * CardTable.IsFeatureKami, the player may take at most one matching deck card within the power
 * border. Excess battle cards are then dropped to make room, the pick is placed in the character
 * area, the deck is shuffled and one card is drawn. The local player's choices go into
 * PlayLogInfo.Param, and a replay reads them back in CONNECT_MOVE.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0446
{
    /// <summary>
    /// スキル0446：起動メイン(老界王神)
    /// </summary>
    public class Activated : SkillBase
    {
        // 起動メインスキル0446のデータ配置
        public enum SKILL_PARAM_0309
        {
            /// <summary>
            /// Slot indexes into PlayLogInfo.Param, covering slots 3 to 6: the number of deck cards
            /// taken, their deck PosIndex, the number of battle cards to drop, and the dropped
            /// indexes from SELECT_DROP_INDEX onward.
            /// </summary>
            SELECT_DECK_NUM = 3,
            SELECT_DECK_INDEX,
            SELECT_DROP_NUM,
            SELECT_DROP_INDEX
        }

        // 状態
        private enum STATE
        {
            NONE = 0,

            FADE,
            HAND_DROP,
            DECK_SELECT,
            DECK_SELECT_OUT,
            /// <summary>
            /// BATTLE_DROP_CHECK and BATTLE_DROP form a loop that drops one battle card per pass
            /// while the area would overflow; DECK_SELECT_OUT and END have no case in Update, which
            /// idles in them.
            /// </summary>
            BATTLE_DROP_CHECK,
            BATTLE_DROP,
            DECK_MOVE,
            CONNECT_MOVE,
            EXEC,
            DRAW,
            DRAW_WAIT,
            END
        }

        // パラメータ
        private const int SELECT_NUM = 1;
        private const string TARGET_CARD_CHARAID = "老界王神";
        /// <summary>
        /// Passed as TargetPowerBorder together with the TARGET_POWER_BORDER condition on the deck
        /// list.
        /// </summary>
        private const int TARGET_CARD_POWER = 5000;

        // 内部変数
        private STATE m_State = STATE.NONE;
        private int m_ExecTurn = 0;
        private StateInfo m_StateInfo;
        private int m_SelectNum = 0;
        private int m_DropNum = 0;
        /// <summary>
        /// Number of battle drops done so far; it is also the offset of the next drop slot in the
        /// log and in m_DropIndex.
        /// </summary>
        private int m_DropCnt = 0;
        private Card[] m_SelectCard = new Card[SELECT_NUM];
        /// <summary>
        /// Per-card flag so the placement effect and sound play only once per card in EXEC; Start
        /// clears it.
        /// </summary>
        private bool[] m_MoveEnd = new bool[SELECT_NUM];
        /// <summary>
        /// Battle indexes read from the log on replay and consumed in order by BATTLE_DROP_CHECK.
        /// </summary>
        private int[] m_DropIndex = new int[SELECT_NUM];
        // 自身ドロップデータ
        private BattleToDrop m_ThisToDrop = new BattleToDrop();

        // 戦場ドロップデータ
        private BattleToDrop m_BattleToDrop = new BattleToDrop();

        /// <summary>
        /// 実行生成
        /// </summary>
        public Activated()
        {
        }

        public static SkillBase Create()
        {
            return new Activated();
        }

        // スキルの種別取得
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        // エフェクト再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, (this.Card.gameObject), (this.Card.GetCardEffectRot()));
        }

        /// <summary>
        /// エフェクトを再生するかどうか
        /// </summary>
        public override bool IsPlayEffect()
        {
            return false;
        }

        /// <summary>
        /// スキルの発動中判定
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if(m_State!=STATE.NONE){
            	return true;
            }
            return false;
        }

        /// <summary>
        /// スキルの発動チェック
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // While idle, the phase, turn and position checks must all pass; no hand or deck
            // condition is checked.
            if (m_State == STATE.NONE)
            {
            	if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
            		return SetReady(false);
            	}
            	if (!IsCurrentTurn(state_info, current_player))
                {
            		return SetReady(false);
            	}
            	// キャラクターエリアにある場合のみ
            	if (Info.Position == CardInfo.POSITION.CHARACTER)
                {
                    // The turn and the state info are recorded only when the check succeeds.
                    m_ExecTurn = state_info.Turn;
                    m_StateInfo = state_info;

            		return SetReady(true);
            	}
                return SetReady(false);
            }
            else
            {
                // 発動したターンは発動できない
                if (m_ExecTurn == state_info.Turn)
                {
            		return SetReady(false);
            	}
            }
            // A running skill outside its activation turn reports true without calling SetReady.
            return true;
        }

        /// <summary>
        /// スキルの実行開始
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Starting again while running stops the skill and returns false.
            if (m_State == STATE.NONE)
            {
        		for (int i = 0; i < SELECT_NUM; i++)
                {
            			// Cleared on each Start so the EXEC effect plays again for the new
            			// placement.
            			m_MoveEnd[i] = false;
            	}

            	this.PlayLogInfo = log;

            	// 現在の状態から
            	m_State = STATE.FADE;
            	SetReady(false);
            	return true;
            }

            Stop();
            return false;
        }

        /// <summary>
        /// スキルのメイン処理更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;
            switch (m_State)
            {
                case STATE.FADE:
                    {
                        // FADE lasts one frame: it starts dropping this card itself, located by
                        // its index in CharacterCard, and HAND_DROP then polls that flow.
                        m_ThisToDrop.StartFlow(false, current_player.CharacterCard.IndexOf(Info), this.StateInfo.IsBattleChange, true);

        		        m_State = STATE.HAND_DROP;
                    }
                    break;
                case STATE.HAND_DROP:
                    {
                        if (m_ThisToDrop.UpdateFlow(Info, current_player))
                        {
                            // リーダーが神の特徴を持たない場合は選択せずに終了
                            if (!CardTable.IsFeatureKami(current_player.HeroCard.FeatureID))
                            {
                                // Without the feature no card is chosen: the log is added as it
                                // stands, and the machine skips DECK_MOVE and DRAW. It goes to
                                // DRAW_WAIT, which only waits for hand cards to stop moving.
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    PlayLog.Instance.AddLog(this.PlayLogInfo);
                                }
                                m_State = STATE.DRAW_WAIT;
                                // Leaves the switch here, skipping the selection setup below.
                                break;
                            }

                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                // デッキから1枚選択
                                Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                                // 選択リストの初期化
                                Field.Instance.m_SelectCardListFlow.TypeClear();
                                // 枚数指定の条件を追加
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                // 指定キャラの条件を追加
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                                // 指定ﾊﾟﾜｰ以下の条件を追加
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_POWER_BORDER);

                                // 条件を指定(枚数, キャラ名)
                                Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                                // MinNum 0 allows confirming with no pick; the flow still passes
                                // through DECK_MOVE, which shuffles, and DRAW, which draws a card.
                                Field.Instance.m_SelectCardListFlow.MinNum = 0;
                                Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CARD_CHARAID, 1);
                                Field.Instance.m_SelectCardListFlow.TargetPowerBorder = TARGET_CARD_POWER;
                                // 次へボタンを決定に変更
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);

                                // リストを閲覧
                                Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);

                                // デッキ閲覧開始
                                m_State = STATE.DECK_SELECT;
                            }
                            else
                            {
                                // ログの値から探す
                                m_State = STATE.CONNECT_MOVE;
                            }
                        }
                    }
                    break;
                case STATE.DECK_SELECT:
                    {
            		    if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()){
            			    SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
            		    }
                        // デッキ選択
                        if (Field.Instance.m_SelectCardListFlow.Update())
                        {
            			    SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                            // 正しい結果を取得
               				Field.Instance.m_SelectCardListFlow.Out(delegate()
               				{
                		        // The callback resets all four slots to 0 or -1 before filling
                		        // them, so a declined pick logs a count of 0 and an index of -1.
                		        this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_NUM] = 0;
                		        this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_INDEX] = -1;
                		        this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_NUM] = 0;
                		        this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_INDEX] = -1;

        			            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
        			            this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_NUM] = m_SelectNum;
        			            for (int i = 0; i < m_SelectNum; i++)
        			            {
        				            m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
        				            this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
        			            }

        			            // The logged drop count is the overflow. Example: choosing one
        			            // card while the area already holds CHARA_PLACE_MAX cards logs a
        			            // drop count of 1; with room to spare the count stays 0.
        			            if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
        			            {
        				            this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
        			            }

        			            m_DropCnt = 0;
        			            // BATTLE_DROP_CHECK recomputes the overflow itself rather than
        			            // reading the logged count.
        			            m_State = STATE.BATTLE_DROP_CHECK;
                            });                            

                            m_State = STATE.DECK_SELECT_OUT;
                        }
                    }
                    break;
                case STATE.CONNECT_MOVE:
                    {
        		        // Replay path: the logged deck PosIndex is used directly as an index into
        		        // the current deck list, and the logged drop indexes are copied into
        		        // m_DropIndex.
        		        m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_NUM];
        		        List<CardInfo> card_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
        		        for (int i = 0; i < m_SelectNum; i++)
                        {
        			        int index = PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DECK_INDEX + i];
        			        m_SelectCard[i] = card_list[index].Card;
        		        }

        		        for (int i = 0; i < PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_NUM]; i++)
                        {
        			        m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_INDEX + i];
        		        }

        		        m_DropCnt = 0;
                        m_State = STATE.BATTLE_DROP_CHECK;
                    }
                    break;
                case STATE.BATTLE_DROP_CHECK:
                    {
                        // Rechecked after every drop, so drops repeat until m_SelectNum plus the
                        // area count no longer exceeds CHARA_PLACE_MAX.
                        if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
                        {
        		            m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
        		            // The local player chooses the card to drop, while a replay passes the
        		            // logged index for this drop number.
        		            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
        			            // ドロップ選択
        			            m_BattleToDrop.StartFlow(true, 0, this.StateInfo.IsBattleChange);
        		            }
                            else
                            {
                                m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], this.StateInfo.IsBattleChange);
                            }
        		
        		            m_State = STATE.BATTLE_DROP;
        	            }
                        else
                        {
        		            m_State = STATE.DECK_MOVE;
        	            }
                    }
                    break;
                case STATE.BATTLE_DROP:
                    {
                        if (m_BattleToDrop.UpdateFlow(Info, current_player))
                        {
        			        if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo)){
        				        // The chosen battle index is logged at SELECT_DROP_INDEX plus the
        				        // drop count, once the drop flow reports completion.
        				        this.PlayLogInfo.Param[(int)SKILL_PARAM_0309.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
        			        }
                            
                            m_DropCnt++;
        			        m_State = STATE.BATTLE_DROP_CHECK;
        		        }
                    }
                    break;
                case STATE.DECK_MOVE:
                    {
        		        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                        // For the local player the log is added here, after any drop indexes have
                        // been written.
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo)){
        			        PlayLog.Instance.AddLog(this.PlayLogInfo);
        		        }

                        // カードを移動
        		        for (int i = 0; i < m_SelectNum; i++)
                        {
        			        m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
        			        m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
        			        m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
        			        m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
        			        // PosIndex and PosNum come from the area count before the append.
        			        // Example: with 3 cards in the area and one pick, the card gets
        			        // PosIndex 3 and PosNum 4 with a delay of 0 seconds; a second card
        			        // would wait 0.5 seconds.
        			        m_SelectCard[i].Info.PosIndex = (current_player.CharacterCard.Count + i);
        			        m_SelectCard[i].Info.PosNum = (current_player.CharacterCard.Count + m_SelectNum);
        			        float delay = (i * 0.5f);
        			        m_SelectCard[i].SetDelay(delay);
        			        current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
        		        }

        		        // 移動させたらシャッフルしてあげる
        		        if (m_SelectNum > 0)
        		        {
        			        // The deck-out check runs only when a card actually left the deck,
        			        // while the shuffle and renumbering below run every time.
        			        phase.CheckDeckOut(current_player, target_player);
        		        }
        		        current_player.Deck.Shuffle();
        		        List<CardInfo> list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
        		        for (int i = 0; i < list.Count; i++)
                        {
        			        list[i].PosIndex = i;
        			        list[i].PosNum = list.Count;
        			        list[i].SetState(CardInfo.STATE.MOVE, true);
        			        list[i].SetState(CardInfo.STATE.CONTROL, false);
        		        }
        		        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);

        		        m_State = STATE.EXEC;
                        	
                    }
                    break;
                case STATE.EXEC:
                    {
        		        // 移動のステートが完了したら終了
        		        bool is_playing = false;
        		        // A card still flagged MOVE keeps the machine in EXEC; a card that has
        		        // stopped gets the aura effect and the set sound once, guarded by
        		        // m_MoveEnd.
        		        for (int i = 0; i < m_SelectNum; i++)
                        {
        			        if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                            {
        				        is_playing = true;
        			        }
                            else if (!m_MoveEnd[i])
                            {
                                // エフェクト再生
                                EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot());
                                
                                // SE
                                DSM.Play("SE", "18_cardset");
        				        m_MoveEnd[i] = true;
        			        }
        		        }
        		        // 発動中の場合はここまでにして. 終了したら以降の処理を行う
        		        if (!is_playing)
                        {
                            m_State = STATE.DRAW;
                        }
                    }
                    break;
                case STATE.DRAW:
                    {
                        // While IsDeckMove reports true, the draw is put off to a later frame.
                        if (IsDeckMove(current_player))
                        {
                            break;
                        }
		                // デッキを1枚引く
		                current_player.Deck.Draw(current_player.HandCard, 1);
		                // After the one-card draw, every hand card is renumbered and flagged MOVE,
		                // and the deck counter is refreshed before the deck-out check.
		                for (int i = 0; i < current_player.HandCard.Count; i++)
                        {
			                current_player.HandCard[i].PosIndex = i;
			                current_player.HandCard[i].PosNum = current_player.HandCard.Count;
			                current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
			                current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
		                }
                        
		                Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
                        phase.CheckDeckOut(current_player, target_player);

                        m_State = STATE.DRAW_WAIT;
                    }
                    break;
                case STATE.DRAW_WAIT:
                    {
		                // 移動待ち
		                bool is_move = false;
		                // Update returns true only on the frame when no hand card is moving; END
		                // has no case, so later calls return false until Stop or Reset sets NONE.
		                for (int i = 0; i < current_player.HandCard.Count; i++)
                        {
			                if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
                            {
				                is_move = true;
				                break;
			                }
		                }
		
		                if (!is_move)
                        {
			                ret = true;
                            m_State = STATE.END;
                        }
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// スキルの実行停止
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        /// <summary>
        /// スキルのリセット処理
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
    }
}
