/*
 * Tracks the player's character-area cards for which CardTable.IsFeatureOozaru holds, and moves
 * one deck card into energy when such a card arrives there from the hand. IsExecute builds
 * ExecutedList. On its first call it only records the placement turn and marks the cards already
 * present as END. On later calls it adds a newly played card and reports that there is work to do.
 * Start then advances entry states, promotes the first DRAW_ENERGY entry to RUN and purges DELETE
 * entries, after which Update runs the DeckDrawToEnergy flow. m_State is shared across these calls
 * and only returns to NONE when IsEndTurn holds.
 */
using System.Collections.Generic;

namespace Battle.Skill_0454
{
    public class Automatic : SkillBase
    {
        // ドロー枚数
        private const int DRAW_NUM = 1;

        // ステート
        private enum STATE
        {
            NONE = 0,           // 何もしてない状態
            DRAW_ENERGY,        // 1枚をエネルギーの1番目に置く
            DRAW_WAIT,          // 移動待ち
        }

        // 実行時のステート
        private enum EXE_STATE
        {
            NONE = 0,                                   // 待機中
            DRAW_ENERGY,                                // 1枚をエネルギーの1番目に置く
            RUN,                                        // 実行中
            END,                                        // 終了した   
            DELETE,                                     // リストから削除
        }

        /// <summary>
        /// Goes to DRAW_ENERGY when Start picks a target and to DRAW_WAIT once the flow starts. It
        /// stays at DRAW_WAIT after the draw completes until IsExecute sees the turn end, and
        /// IsExecute reads it to decide whether a new card gets a draw.
        /// </summary>
        private STATE m_State;                          // ステート
        /// <summary>
        /// Zero means IsExecute has not made its first pass yet. That pass stores state_info.Turn
        /// here and registers the existing cards without drawing.
        /// </summary>
        private int m_PlaceTurn;                       // 配置されたターン
        private Player m_CurrentPlayer;                 // 自分プレイヤー
        private CardInfo m_TargetCard;                  // 実行対象のカード

        // デッキから1枚をエネルギーに置く
        private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

        /// <summary>
        /// IsExecute saves this before any check on every call, so Start reads the phase from the
        /// latest IsExecute call.
        /// </summary>
        private StateInfo m_StateInfo;

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        public Automatic()
        {
        }

        // 作成用
        public static SkillBase Create()
        {
            return new Automatic();
        }

        // スキルタイプを返す 
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        // スキル実行中か
        public override bool IsPlayEffect()
        {
            // ドローとエネルギー移動の時にtrue
            if (m_State == STATE.DRAW_ENERGY)
            {
                return true;
            }

            return false;
        }

        // スキル発生演出を再生する
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new UnityEngine.Vector3(0f, 0f, 0f));
        }

        // スキル実行分岐
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            m_StateInfo = state_info;

            // スキルが有効か
            if (!IsEnableSkill(current_player, target_player))
            {
                return false;
            }

            // 自分のターンが終わったら設置されたフラグを折る
            if (IsEndTurn(state_info))
            {
                // Clearing m_State at turn end re-arms the skill: the next card played from the
                // hand gets DRAW_ENERGY instead of END.
                m_State = STATE.NONE;
            }

            // 配置されていない場合
            if (m_PlaceTurn == 0)
            {
                // On the first pass, cards already on the field are stored as END so they never
                // trigger a draw. They stay in the list until they leave the character and bullet
                // positions.
                m_PlaceTurn = state_info.Turn;

                // 配置時に必要スキルを持つカードはスキルを終了状態にする
                for (int i = 0; i < current_player.CharacterCard.Count; i++)
                {
                    CardInfo card_info = current_player.CharacterCard[i];
                    if (!CardTable.IsFeatureOozaru(card_info.FeatureID))
                    {
                        continue;
                    }

                    ExecutedInfo add_info = new ExecutedInfo();
                    add_info.State = (int)EXE_STATE.END;
                    add_info.CardInfo = card_info;
                    this.ExecutedList.Add(add_info);
                }

                // The first pass always returns false, so it never starts a draw, even if a card
                // has just come from the hand.
                return false;
            }

            // キャラクターエリアに配置されたワイルドサイヤマンを探して実行リストに登録
            for (int i = 0; i < current_player.CharacterCard.Count; i++)
            {
                CardInfo card_info = current_player.CharacterCard[i];
                if (!CardTable.IsFeatureOozaru(card_info.FeatureID))
                {
                    continue;
                }
                // Only cards whose previous position was the hand count as newly played; cards
                // that arrived from anywhere else are ignored.
                if (card_info.PrePosition != CardInfo.POSITION.HAND)
                {
                    continue;
                }

                bool find = false;
                // The match is by UID against entries in any state, so a card that is still in
                // ExecutedList is not registered a second time.
                for (int e_i = 0; e_i < this.ExecutedList.Count; e_i++)
                {
                    if (card_info.UID == this.ExecutedList[e_i].CardInfo.UID)
                    {
                        // 登録済みなら処理は行わない
                        find = true;
                        break;
                    }
                }

                if (find == false)
                {
                    ExecutedInfo add_info = new ExecutedInfo();
                    // Example: the first card played this turn gets DRAW_ENERGY. Start moves
                    // m_State to DRAW_ENERGY and Update moves it to DRAW_WAIT, so a second card
                    // played in the same turn gets END and draws nothing.
                    add_info.State = (m_State == STATE.NONE ? (int)EXE_STATE.DRAW_ENERGY : (int)EXE_STATE.END);
                    add_info.CardInfo = card_info;
                    this.ExecutedList.Add(add_info);

                    // 実行対象発見
                    return true;
                }
            }

            // 実行リストを参照
            for (int i = 0; i < this.ExecutedList.Count; i++)
            {
                // With no new card, this returns true if an entry still waits to draw, a running
                // entry reaches the END phase or has left the character and bullet positions, or a
                // finished entry has left them. Start can then update or purge those entries.
                switch (this.ExecutedList[i].State)
                {
                    case (int)EXE_STATE.DRAW_ENERGY:
                        return true;

                    case (int)EXE_STATE.RUN:
                        if( m_StateInfo.Phase == StateInfo.PHASE.END )
                        {
                            return true;
                        }
                        else if( this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER &&
                            this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET )
                        {
                            return true;
                        }
                        break;

                    case (int)EXE_STATE.END:
                        if (this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER &&
                            this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                        {
                            return true;
                        }
                        break;
                }
            }

            return false;
        }

        // スキル実行を開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            // ステートを調整
            for (int i = 0; i < this.ExecutedList.Count; i++)
            {
                // A RUN entry becomes DELETE when its card is no longer in the character or bullet
                // position, or END once the phase is END. Leaving the area takes priority over the
                // phase check.
                if (this.ExecutedList[i].State == (int)EXE_STATE.RUN)
                {
                    bool bExitCharacterArea = false;

                    // ターンエンドしたら強制終了
                    if (this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER && 
                        this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                    {
                        bExitCharacterArea = true;
                    }

                    if (bExitCharacterArea || m_StateInfo.Phase == StateInfo.PHASE.END)
                    {
                        this.ExecutedList[i].State = bExitCharacterArea ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
                    }
                }
                else if (this.ExecutedList[i].State == (int)EXE_STATE.END)
                {
                    bool bExitCharacterArea = false;

                    // ターンエンドしたら強制終了
                    if (this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER &&
                        this.ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                    {
                        bExitCharacterArea = true;
                    }

                    // END entries are dropped only when the card leaves. After that its UID is
                    // gone from the list, so the card can be registered again if it is later
                    // played from the hand.
                    if (bExitCharacterArea)
                    {
                        this.ExecutedList[i].State = (int)EXE_STATE.DELETE;
                    }
                }
            }

            // 実行対象のステートを調べる
            for (int i = 0; i < this.ExecutedList.Count; i++)
            {
                // Only the first DRAW_ENERGY entry is started per call. Later ones stay waiting,
                // and IsExecute keeps returning true for them.
                if (this.ExecutedList[i].State == (int)EXE_STATE.DRAW_ENERGY)
                {
                    // 該当カードを実行中の状態に
                    this.ExecutedList[i].State = (int)EXE_STATE.RUN;
                    m_State = STATE.DRAW_ENERGY;
                    m_TargetCard = this.ExecutedList[i].CardInfo;
                    break;
                }
            }

            // 削除
            for (int i = this.ExecutedList.Count - 1; 0 <= i; i--)
            {
                // Iterating backwards keeps the remaining indices valid while entries are removed.
                if (this.ExecutedList[i].State == (int)EXE_STATE.DELETE)
                {
                    this.ExecutedList.Remove(this.ExecutedList[i]);
                }
            }

            // True hands control to Update. When no waiting entry was found, m_State keeps its
            // previous value and no new draw begins.
            return (m_State == STATE.DRAW_ENERGY);
        }

        // スキル実行更新 このスキルが終了したらreturn true
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;
            switch (m_State)
            {
                case STATE.DRAW_ENERGY:
                    // The first Update only starts the one-card flow. DRAW_WAIT then polls
                    // UpdateFlow each call and reports completion when it returns true.
                    m_DeckDrawToEnergy.StartFlow(DRAW_NUM);
                    m_State = STATE.DRAW_WAIT;
                    break;

                case STATE.DRAW_WAIT:
                    if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
                    {
                        result = true;
                    }
                    break;
            }

            return result;
        }
    }
}
