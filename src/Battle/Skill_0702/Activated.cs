/*
 * Runs a main-phase activated skill for a card in the CHARACTER position: it draws one card from
 * life to hand, lets the player pick an opposing character to break, then raises field power until
 * the skill is stopped. Update walks the states NONE, LIFE_DRAW, CHARA_BREAK, FADEOUT and END, and
 * the chosen character index travels through PlayLogInfo so the other side can replay it. Once the
 * state leaves NONE, IsExecute returns true again at turn end or when IsEffectExitPos reports true
 * for the card. The next Start then calls Stop, which removes the power-up while the state is END.
 */
using UnityEngine;

//====================================
//スキル0702
namespace Battle
{
    namespace Skill_0702
    {


        /* 発動 */
        public class Activated : SkillBase
        {
            public enum SKILL_PARAM_0702
            {
                /// <summary>
                /// Slot 3 of the log's Param array holds the index of the chosen opposing
                /// character, and -1 means none was chosen.
                /// </summary>
                SELECT_CHARACTER_INDEX    = 3, //キャラクターインデックス
            }
            private enum STATE
            {
                NONE = 0,   
                LIFE_DRAW,
                CHARA_BREAK,
                FADEOUT,
                END
            }
            /// <summary>
            /// Added to field power when Update reaches END and removed by Stop, but only while the
            /// state is still END.
            /// </summary>
            private const int POWER_UP_PARAM   = 4000;

            /// <summary>
            /// Stays at END after the effect resolves, so IsRunning keeps returning true and the
            /// power-up stays until Stop runs.
            /// </summary>
            private STATE   m_State;
            /// <summary>
            /// Saved in Start so that Stop can remove the power-up from the same player that
            /// received it.
            /// </summary>
            private Player  m_CurrentPlayer;
        
            /// <summary>
            /// Both flow helpers are fields, so one instance of each is reused on every activation
            /// of this skill.
            /// </summary>
            LifeDrawToHand      m_LifeDrawToHand = new LifeDrawToHand();
            TargetCharaToBreak  m_TargetCharaToBreak = new TargetCharaToBreak();



            public Activated()
            {
            }

            public static SkillBase Create()
            {
                return new Activated();
            }

            public override SKILL_TYPE GetSkillType() {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            public override void PlaySkillEffect() {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f);
            }

            public override bool IsPlayEffect() {
                return false;
            }


            /// <summary>
            /// Every state other than NONE counts as running, END included, so the skill stays
            /// active until Stop resets it.
            /// </summary>
            public override bool IsRunning(Player current_player, Player target_player) {
                if(m_State != STATE.NONE) {
                    return true;
                }
                return false;
            }

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
                if(m_State == STATE.NONE) {
                   
                    if(state_info.Phase != StateInfo.PHASE.MAIN) {
                        // Each failed check also clears the ready flag through SetReady before
                        // returning.
                        return SetReady(false);
                    }

                    if(!IsCurrentTurn(state_info, current_player)) {
                        return SetReady(false);
                    }

                    if(Card.Info.Position != CardInfo.POSITION.CHARACTER) {
                        return SetReady(false);
                    }

                    return SetReady(true);
                }
                else {
                
                    // While running, the result is true only at turn end or when the card's info
                    // hits the exit check, and the ready flag is not set.
                    if(!IsEndTurn(state_info) && !IsEffectExitPos(Card.Info)) {
                        return SetReady(false);
                    }

                    // A true result here makes the following Start call fall through to Stop,
                    // which ends the skill.
                    return true;
                }
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
                m_CurrentPlayer = current_player;

                if(m_State == STATE.NONE) {
                    PlayLogInfo = log;

                    //ライフからドロー ログ設定
                    if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {
                         //ライフがあるから、その場合捨てない
                        if(current_player.LifeCard.Count == 1) {   
                            // When the player's own log is being recorded and only one life card
                            // remains, a log with no selected character is added before the draw.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0702.SELECT_CHARACTER_INDEX] = -1;
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                    }
                    
                    // Exactly one card is drawn from life to hand.
                    m_LifeDrawToHand.StartFlow(1);

                    m_State = STATE.LIFE_DRAW;
                    // The ready flag is cleared once the skill is running.
                    SetReady(false);
                    return true;
                }

                // Start called in any state other than NONE ends the skill instead of starting it.
                Stop();
                return false;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
                
                bool is_end = false;

                switch(m_State) {
                    case STATE.LIFE_DRAW:
                        if(m_LifeDrawToHand.UpdateFlow(phase, current_player, target_player)) {
                        
                            //前衛選択可能
                            int select_count = 0;
                            // Every opposing character is raised to the BattleTop layer for
                            // selection, so select_count ends equal to CharacterCard.Count.
                            for(int i=0;i<target_player.CharacterCard.Count; i++) {
                                target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                select_count++;
                            }

                            //キャラいないなら何もしない
                            if(select_count > 0) {
                                //ログから読んだ？
                                bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                                // When this is not the player's own recorded log, the index comes
                                // from the received log instead of a local choice.
                                if(!is_play_player_log ) { 
                                    int select_chara_index = PlayLogInfo.Param[(int)SKILL_PARAM_0702.SELECT_CHARACTER_INDEX];
                                    // Out-of-range indices fall back to -1. For example, with 2
                                    // characters an index of 5 becomes -1, while -1 itself passes
                                    // unchanged.
                                    if(select_chara_index < -1 || select_chara_index >= target_player.CharacterCard.Count) {
                                        select_chara_index = -1;
                                    }
                                    m_TargetCharaToBreak.m_SelectCharaIndex[0] = select_chara_index;
                                }
                        
                                Field.Instance.m_FieldUI.FadeIn(0.4f);
                                // The first argument is true only for a local choice, so a
                                // replayed break uses the preset index from m_SelectCharaIndex.
                                m_TargetCharaToBreak.StartFlow(is_play_player_log, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                                m_State = STATE.CHARA_BREAK;
                            }else {

                                //選択しないをログに残す
                                if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    // With no opposing characters, the player's own log records -1
                                    // and the skill goes straight to END without any fade.
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0702.SELECT_CHARACTER_INDEX] = -1;
                                    PlayLog.Instance.AddLog(PlayLogInfo);
                                }

                                m_State = STATE.END;
                            }

                        } 
                    break;

                    case STATE.CHARA_BREAK:
                        if(m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player)) {
                            //ログの設定
                            if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // The index actually broken is written back into slot 3 so the
                                // other side can replay the same choice.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0702.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            Field.Instance.m_FieldUI.FadeOut(null);
                            m_State = STATE.FADEOUT;
                        }
                        break;

                    case STATE.FADEOUT:
                        {
                            // Layers are restored only after the fade-out has finished.
                            if(!Field.Instance.m_FieldUI.IsFadeActive()) {

                                for(int i=0; i<target_player.CharacterCard.Count; i++) {
                                    target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                }

                                m_State = STATE.END;
                            }
                        }
                        break;

                     case STATE.END:
                        // Field power is raised on the same call that reports the end, and the
                        // state stays at END so that Stop can reverse it.
                        CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM, Card);
                        is_end = true;
                        break;
                }
                
                return is_end;
            }

            public override void Stop() {

                // The power-up is only removed at END, so a skill stopped part-way never removes
                // power it did not add.
                if(m_State == STATE.END) {
                    CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, Card, false);
                }

                m_State = STATE.NONE;
            }

            public override void Reset() {
                Stop();
            }
        }
    }
}
