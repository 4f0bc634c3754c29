/*
 * Runs a main-phase activated skill for a card in the character position, driven one state per
 * Update call from NONE back to END. IsExecute offers it only when the hand holds a card for each
 * listed character name, and Start either prepares an on-screen pick or loads the pick from a
 * received play log. The local path dims non-matching hand cards, lets the player toggle two picks
 * by touch, writes their hand positions to the log and fades out. Both paths then reveal the two
 * cards one at a time, and if the hero's feature check passes they draw one card, wait for the
 * hand to settle and add field power. Stop removes that power only if POWER_UP ran, using the
 * player saved by Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    namespace Skill_0114
    {
        /// <summary>
        /// Character skill: reveal two named characters from hand, draw one if the hero has the
        /// required feature, then raise field power by 10000 until Stop.
        /// </summary>
        public class Activated : SkillBase
        {
            /// <summary>
            /// Indexes into PlayLogInfo.Param; the two hand slots must stay adjacent, since both
            /// Start and HAND_SELECT reach the second one as SELECT_HAND_INDEX_1 + 1.
            /// </summary>
            public enum SKILL_PARAM_0114
            {
                SELECT_NUM    = 3,
                SELECT_HAND_INDEX_1 = 4,
                SELECT_HAND_INDEX_2 = 5,
            }

            private const int POWER_UP_PARAM = 10000;
            /// <summary>
            /// Bounds the touch selection, the confirm check and the number of cards revealed in
            /// OPEN and OPEN_WAIT.
            /// </summary>
            private const int SELECT_NUM = 2;
            private const int DRAW_NUM = 1;

            /// <summary>
            /// NONE is the only idle value; IsRunning reports true for every other state, and Start
            /// proceeds only from NONE.
            /// </summary>
            private STATE m_State = STATE.NONE;
            private StateInfo m_StateInfo = null;

            /// <summary>
            /// Saved by Start so that Stop, which receives no players, lowers power for the same
            /// player that POWER_UP raised it for.
            /// </summary>
            private Player m_CurrentPlayer = null;
            /// <summary>
            /// Hand cards are matched against these names through CardTable, not compared as text.
            /// </summary>
            private List<string> m_SelectCharaName    = new List<string>{ "孫悟天", "トランクス" };
            private string[] m_SelectCharID = new string[SELECT_NUM];
            /// <summary>
            /// Chosen cards in pick order; entry i is logged to slot SELECT_HAND_INDEX_1 + i and
            /// revealed when m_OpenCnt equals i.
            /// </summary>
            private List<Card> m_SelectCard    = new List<Card>();

            /// <summary>
            /// Index of the card being revealed, advanced in OPEN_WAIT from 0 up to SELECT_NUM.
            /// </summary>
            private int m_OpenCnt    = 0;
            /// <summary>
            /// Time.time taken when a reveal tween starts; OPEN_WAIT measures the hold from it.
            /// </summary>
            private float m_WaitTime;
            /// <summary>
            /// Raised by a new pick in HAND_SELECT and lowered by CancelSelectCard; confirming
            /// needs it equal to SELECT_NUM.
            /// </summary>
            private int m_SelectNum = 0;
            /// <summary>
            /// Set only in POWER_UP, so it tells Stop whether there is power to take back.
            /// </summary>
            private bool m_IsExecuted = false;

            private enum STATE
            {
                NONE = 0,
                FADE,
                HAND_SELECT,
                DETAIL,
                OUT_WAIT,
                OPEN,
                OPEN_WAIT,
                DECK_DRAW,
                MOVE_WAIT,
                POWER_UP,
                END,
            };

            public Activated() {}

            public static SkillBase Create() {
                return new Skill_0114.Activated();
            }

            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0f);
            }

            public override bool IsPlayEffect()
            {
                return false;
            }

            public override bool IsRunning(Player current_player, Player target_player)
            {
                if( m_State != STATE.NONE ) return true;

                return false;
            }

            /// <summary>
            /// The checks run in order and the first failing one returns SetReady(false).
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                if( m_State == STATE.NONE ){
                    if( IsEnableSkill(current_player, target_player) == false )               return SetReady(false);
                    if( state_info.Phase != StateInfo.PHASE.MAIN )                            return SetReady(false);
                    if( IsCurrentTurn(state_info, current_player) == false )                  return SetReady(false);
                    if( this.Info.Position != CardInfo.POSITION.CHARACTER )                   return SetReady(false);
                    // With cards in hand, each named character must be present; an empty hand
                    // does not pass, since Start then reads the hand.
                    if( current_player.HandCard.Count == 0 )                                  return SetReady(false);
                    if( current_player.HandCard.Count > 0 ){
                            // Each name is tested on its own over the whole hand, so one missing
                            // name is enough to refuse the skill.
                            for( int i = 0 ; i < m_SelectCharaName.Count ; i++ ){
                                if( IsExistListCharName(current_player.HandCard, m_SelectCharaName[i]) == false ) return SetReady(false);
                            }
                    }
                    // The state info is kept only when the skill is offered.
                    m_StateInfo = state_info;
                    return SetReady(true);
                }
                else{
                    // Once running, the skill stays ready only when the turn has ended or this
                    // card has left its effect position.
                    if( IsEndTurn(state_info) == false && IsEffectExitPos(this.Info) == false ){
                        return SetReady(false);
                    }
                }

                return true;
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Calling Start from any state other than NONE falls through to Stop and reports
                // failure.
                if( m_State == STATE.NONE ){
                    this.PlayLogInfo = log;
                    m_CurrentPlayer = current_player;
                    // Per-run values are cleared so a second use does not reuse the previous run's
                    // picks, count or reveal index.
                    m_IsExecuted = false;
                    m_OpenCnt = 0;
                    m_SelectNum = 0;
                    m_SelectCard.Clear();

                    // True when this client makes the choice itself; false when the choice arrives
                    // in a log from the other side.
                    bool is_play_log = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                    if( is_play_log == false ){
                        // On replay the two hand indexes come from the log, starting at slot 4,
                        // and must still point at the same cards in this hand.
                        m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0114.SELECT_NUM];

                        for( int i = 0 ; i < m_SelectNum ; i++ ){
                            // Example: Param[3] = 2, Param[4] = 0, Param[5] = 3 selects
                            // HandCard[0] and HandCard[3] of this player's hand.
                            int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0114.SELECT_HAND_INDEX_1 + i];
                            m_SelectCard.Add(current_player.HandCard[index].Card);
                        }
                    }

                    // A replayed selection skips the selection screen and goes straight to
                    // revealing the cards.
                    m_State = is_play_log ? STATE.FADE : STATE.OPEN;

                    // Marked not ready right away so the skill is not offered again while it runs.
                    SetReady(false);

                    return true;
                }

                Stop();
                return false;
            }
        
            /// <summary>
            /// Returns true only from END; every other state returns false until the flow reaches
            /// it.
            /// </summary>
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool result = false;

                switch( m_State ){
                    case STATE.FADE:

                        // Every hand card is raised to the BattleTop layer, and only those
                        // matching neither listed name are dimmed, leaving just the candidates
                        // selectable.
                        Field.Instance.m_FieldUI.FadeIn(0.4f);

                        for( int i = 0 ; i < current_player.HandCard.Count ; i++ ){
                            bool is_find = false;
                            current_player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                            //特定条件に合わないカードはdimする
                            for( int j = 0 ; j < m_SelectCharaName.Count ; j++ ){
                                if( IsCardCharacter( current_player.HandCard[i], m_SelectCharaName[j]) ){
                                    is_find = true;
                                    break;
                                }
                            }
                            if( is_find == false ){
                                current_player.HandCard[i].SetState( CardInfo.STATE.DIM, true);
                                current_player.HandCard[i].IsUpdateParam = true;
                            }
                        }

                        // The confirm window opens with the next button left INVALID; HAND_SELECT
                        // switches it to DECIDE once two cards are chosen.
                        Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
                        Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
                        Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
                        Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );

                        m_State = STATE.HAND_SELECT;
                        break;

                    case STATE.HAND_SELECT:

                        // The clock runs for this card's player while choosing and is stopped once
                        // the choice is confirmed.
                        if( ChessClock.Instance.IsStop() ){
                            ChessClock.Instance.CountStart(this.Info.PlayerType);
                        }

                        // Only the first touch is read, and only its Ended state acts, so a tap
                        // counts once when released.
                        TouchScreen.TouchInfo info = TouchScreen.Instance.GetTouchInfo(0);
                        TouchScreen.TouchState state = info.state;
                    
                        switch(state){
                            case TouchScreen.TouchState.Ended:
                                // A touch that hits no card gives null and changes no selection,
                                // though the button state below is still refreshed.
                                Card select_card = GetTouchCard(info.pos);
                                
                                if( select_card != null ){
                                    // The touched card must be an undimmed hand card with the same
                                    // UID; dimmed cards, including those dimmed by AddSelectCard,
                                    // cannot be picked.
                                    for( int i = 0 ; i < current_player.HandCard.Count ; i++ ){
                                        //ダンディングでないならば

                                        if( current_player.HandCard[i].IsState(CardInfo.STATE.DIM) == false && 
                                            select_card.Info.UID == current_player.HandCard[i].UID ){

                                            //最大選択数まで選択可能
                                            if( m_SelectNum < SELECT_NUM && m_SelectCard.Count <= m_SelectNum ){
                                                // Tapping a card already chosen releases it instead
                                                // of adding it again.
                                                bool is_select = false;

                                                for( int j = 0; j < m_SelectNum; j++  ){
                                                    if( m_SelectCard[j].Info.UID == select_card.Info.UID ){
                                                        CancelSelectCard(select_card, current_player);
                                                        m_SelectCard.Remove( select_card );

                                                        is_select = true;
                                                        break;
                                                    }
                                                }
                                                // The enclosing check already holds m_SelectNum
                                                // below SELECT_NUM, so a new pick always raises the
                                                // count here.
                                                if( is_select == false ){
                                                    AddSelectCard( select_card, current_player );
                                                    m_SelectCard.Add( select_card );
                                                    if( m_SelectNum < SELECT_NUM ){
                                                        m_SelectNum++;
                                                    }
                                                }
                                            }
                                            else{
                                                //選択済みであれば外す
                                                for( int j = 0; j < m_SelectNum; j++  ){
                                                    // With two cards already chosen, a tap can only
                                                    // release one of them; any other card is ignored.
                                                    if( m_SelectCard[j].Info.UID == select_card.Info.UID ){
                                                        CancelSelectCard(select_card, current_player);
                                                        m_SelectCard.Remove( select_card );
                                                        break;
                                                    }
                                                }
                                            }                                        
                                            break;
                                        }
                                    }
                                }
                                // Example: after the second pick m_SelectNum is 2 and the button
                                // becomes DECIDE; releasing one drops it to 1 and back to INVALID.
                                if( m_SelectNum >= SELECT_NUM ){
                                    Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
                                }
                                else{
                                    Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
                                }
                                break;
                        }

                        // The choice is confirmed only with exactly two cards chosen; checking the
                        // state keeps a late click from repeating it after the fade has begun.
                        if( Field.Instance.m_IsNextClick && m_SelectNum == SELECT_NUM && m_State == STATE.HAND_SELECT ){
                            Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

                            // Hand layers and dimming set in FADE are restored before the fade-out
                            // begins.
                            for( int i = 0 ; i < current_player.HandCard.Count ; i++ ){
                                current_player.HandCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                current_player.HandCard[i].SetState( CardInfo.STATE.DIM, false);
                                current_player.HandCard[i].IsUpdateParam = true;
                            }

                            ChessClock.Instance.StopTime();

                            // Selection frames are removed from the chosen cards as well, since
                            // the reveal moves them on their own.
                            for( int i = 0 ; i < m_SelectNum ; i++ ){
                                SetSelectFrame( false, m_SelectCard[i] );
                                m_SelectCard[i].Info.IsUpdateParam = true;
                            }

                            // The count goes to Param[3] and the positions to the slots after it,
                            // matching how Start reads them back.
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0114.SELECT_NUM] = m_SelectNum;

                            for( int i = 0 ; i < m_SelectNum ; i++ ){
                                // Hand positions are logged instead of card IDs, so the replay
                                // depends on the same hand order on both clients.
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0114.SELECT_HAND_INDEX_1 + i] = m_SelectCard[i].Info.PosIndex;
                            }
                            // The log is sent before the reveal starts, so the other client can
                            // replay the same picks.
                            PlayLog.Instance.AddLog(this.PlayLogInfo);

                            // Set before FadeOut so that OPEN, written by the callback, is not
                            // overwritten if the callback runs at once.
                            m_State = STATE.OUT_WAIT;

                            // OUT_WAIT holds the state machine until the fade-out callback moves
                            // it to OPEN.
                            Field.Instance.m_FieldUI.FadeOut(() => {
                                m_State = STATE.OPEN;
                            });
                        }
                        break;
                    // The same reveal path serves both the local choice and a replayed log.
                    case STATE.OPEN:
                        // Each reveal waits until no chosen card is still moving.
                        if( IsMoveCardArray(m_SelectCard) == true ) break;
                    
                        // The card is taken under control and tweened over 0.5 seconds to z -300
                        // with zero rotation and unit scale.
                        m_SelectCard[m_OpenCnt].Info.SetState( CardInfo.STATE.CONTROL, true );
                        m_SelectCard[m_OpenCnt].Info.IsUpdateParam = true;
                        m_SelectCard[m_OpenCnt].SetMoveTween( new Vector3(0f, 0f, -300f), 0.5f );
                        m_SelectCard[m_OpenCnt].SetRotateTween( new Vector3(0f, 0f, 0f), 0.5f );
                        m_SelectCard[m_OpenCnt].SetScaleTween( new Vector3(1f, 1f, 1f), 0.5f );
                        m_WaitTime = Time.time;
                        m_State = STATE.OPEN_WAIT;
                        break;
                    case STATE.OPEN_WAIT:
                        // Each revealed card stays up for more than one second before it goes back
                        // to the hand; two cards take at least two seconds.
                        if( Time.time - m_WaitTime > 1.0f ){
                            // Dropping control and setting MOVE sends the card back to its hand
                            // slot.
                            m_SelectCard[m_OpenCnt].Info.SetState( CardInfo.STATE.CONTROL, false );
                            m_SelectCard[m_OpenCnt].Info.SetState( CardInfo.STATE.MOVE, true );
                            m_SelectCard[m_OpenCnt].Info.IsUpdateParam = true;
                            m_OpenCnt++;

                            // Example: after the first card m_OpenCnt is 1, below 2, so OPEN
                            // reveals the second; after it, 2 leads on to the feature check.
                            if( m_OpenCnt < SELECT_NUM ){
                                m_State = STATE.OPEN;
                            }
                            else {
                                // The draw step happens only when the hero has the required
                                // feature; otherwise the skill ends without drawing and without
                                // the power bonus.
                                if ( CardTable.IsFeatureSaiyajin( current_player.HeroCard.FeatureID ) == true ){
                                    m_State = STATE.DECK_DRAW;
                                }else{
                                    m_State = STATE.END;
                                }
                            }
                        }
                        break;
                    case STATE.DECK_DRAW:
                        // The draw waits until both revealed cards have settled back into the
                        // hand.
                        if( IsMoveCardArray(m_SelectCard) == true ) break;

                        current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);
                        // After the draw every hand card gets its index i and the new hand size,
                        // and is set moving to its new slot.
                        for( int i=0; i<current_player.HandCard.Count; i++ ){
                            current_player.HandCard[i].PosIndex = i;
                            current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                            current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                            current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                        }
                        // The deck count on the field is refreshed for this hero's side.
                        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType);

                        // Checked right after drawing, while the draw's effect on the deck is
                        // current.
                        phase.CheckDeckOut(current_player, target_player);

                        m_State = STATE.MOVE_WAIT;
                        break;
                    case STATE.MOVE_WAIT:
                        // Waits on the whole hand, not just the revealed cards, since the draw
                        // moves every card.
                        bool is_wait = false;

                        for( int i=0; i<current_player.HandCard.Count; i++ ){
                            if( current_player.HandCard[i].IsState(CardInfo.STATE.MOVE) == true ){
                                is_wait = true;
                                break;
                            }
                        }

                        // Power is added only after every hand card has finished moving after the
                        // draw.
                        if( is_wait == true ) break;

                        m_State = STATE.POWER_UP;
                        break;
                    case STATE.POWER_UP:
                        // Power and m_IsExecuted change in the same step, so Stop undoes exactly
                        // one raise.
                        CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM);
                        m_IsExecuted = true;
                        m_State = STATE.END;
                        break;
                    case STATE.END:
                        // END keeps returning true on each call until Stop sets the state back to
                        // NONE.
                        result = true;
                        break;
                }

                return result;
            }

            public override void Stop()
            {
                // Power is removed only if it was added, so stopping a skill that ended without
                // drawing changes nothing.
                if( m_IsExecuted ){
                    CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, null);
                    m_IsExecuted = false;
                }

                // Back to NONE, so IsRunning reports false and Start can run again.
                m_State = STATE.NONE;
            }

            public override void Reset()
            {
                Stop();
            }

            /// <summary>
            /// Returns true at the first card CardTable ties to the name, and false for an empty
            /// list.
            /// </summary>
            private bool IsExistListCharName( List<CardInfo> card_list, string char_name)
            {
                for( int ci = 0 ; ci < card_list.Count ; ci++ ){
                    if( CardTable.IsContainChar( card_list[ci].CharaID, char_name ) == true )
                        return true;
                }
            
                return false;
            }

            /// <summary>
            /// Single-card form of the name test, used by FADE to decide which hand cards stay
            /// undimmed.
            /// </summary>
            private bool IsCardCharacter( CardInfo card, string char_name )
            {

                if( CardTable.IsContainChar( card.CharaID, char_name ) == true )
                    return true;
                return false;
            }

            /// <summary>
            /// Releasing a card lowers the count and undims the other hand cards with the same
            /// character that selecting it had dimmed.
            /// </summary>
            private Card CancelSelectCard( Card card, Player current_player ){
                SetSelectFrame( false, card );
                // Only the count is changed here; removing the card from m_SelectCard is left to
                // the caller. It always returns null.
                m_SelectNum--;
                // Only dimmed, unselected cards with the released card's CharaID are undimmed.
                for( int i = 0 ; i < current_player.HandCard.Count ; i++ ){
                    //ダンディング状態
                    if( current_player.HandCard[i].IsState(CardInfo.STATE.DIM) == false )continue;
                    //選択状態
                    if( current_player.HandCard[i].IsState(CardInfo.STATE.SELECT) )      continue;

                    if( current_player.HandCard[i].CharaID == card.Info.CharaID ){
                        current_player.HandCard[i].SetState( CardInfo.STATE.DIM, false );
                        current_player.HandCard[i].IsUpdateParam = true;
                    }
                }
                return null;
            }

            /// <summary>
            /// Selecting a card dims the other undimmed hand copies of the same character, so one
            /// character cannot fill both picks.
            /// </summary>
            private Card AddSelectCard( Card card, Player current_player ){
                // The return value is not used by the caller in HAND_SELECT.
                SetSelectFrame( true, card );
                for( int i = 0 ; i < current_player.HandCard.Count ; i++ ){
                    //ダンディング状態
                    if( current_player.HandCard[i].IsState(CardInfo.STATE.DIM) )        continue;
                    //選択状態
                    if( current_player.HandCard[i].IsState(CardInfo.STATE.SELECT) )     continue;

                    if( current_player.HandCard[i].CharaID == card.Info.CharaID ){
                        current_player.HandCard[i].SetState( CardInfo.STATE.DIM, true );
                        current_player.HandCard[i].IsUpdateParam = true;
                    }
                }
                return card;
            }
            /// <summary>
            /// True while any card in the list is still in MOVE; an empty list gives false.
            /// </summary>
            private bool IsMoveCardArray( List<Card>card_list){
                for(int i = 0; i < card_list.Count ; i++){
                    if( card_list[i].Info.IsState( CardInfo.STATE.MOVE ) == true ){
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
