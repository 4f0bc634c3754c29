/*
 * Defines three skills for one card. Activated is a main-phase skill for a card in the HERO
 * position. It runs HandToDrop to pick a hand card. Then, if the opponent has characters costing 3
 * or more, it runs TargetCharaToBreak to pick one. Both choices are recorded in a PlayLogInfo so
 * the other side can replay them. Attack extends DefaultAttack: after drawing, it lets the acting
 * player pick an opposing character costing 3 or less, or waits for that pick to arrive through
 * the play log. Eternity passes 5000 to CommonFieldPowerUp while the opposing character row is
 * empty.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0113
    {
        public class Activated : SkillBase
        {
            /// <summary>
            /// Indices into PlayLogInfo.Param where Activated stores its choices: the hand index at
            /// 3 and the character index at 4, which is -1 when nothing was selectable.
            /// </summary>
            public enum SKILL_PRAMA_0113
            {
                SELECT_HAND_INDEX    = 3,
                SELECT_CHARACTER_INDEX = 4,
            }

            /// <summary>
            /// Opposing characters with Cost of at least 3 are selectable in HAND_ENERGY; for
            /// example, costs 2, 3 and 5 give two targets, and the cost-2 card is dimmed.
            /// </summary>
            private const int LEVEL_BORDER = 3;

            private HandToDrop m_HandToDrop = new HandToDrop();
            private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

            /// <summary>
            /// NONE means idle, and any other value makes IsRunning true. Update advances from FADE
            /// to HAND_ENERGY, then to CHARA_BREAK (only when targets exist), then to EXEC. Only
            /// Stop returns the state to NONE.
            /// </summary>
            private STATE m_State = STATE.NONE;

            /// <summary>
            /// Turn recorded when the skill became ready, so that IsExecute can tell the activating
            /// turn from later ones.
            /// </summary>
            private int m_ExecTurn = 0;

            private enum STATE
            {
                NONE = 0,
                FADE,
                HAND_ENERGY,
                CHARA_BREAK,
                EXEC,
            };

            public Activated() {}

            public static SkillBase Create() {
                return new Skill_0113.Activated();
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

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // Idle branch: readiness requires an enabled skill, the MAIN phase, the owner's
                // turn, this card in the HERO position and at least one hand card; each failure is
                // reported through SetReady(false).
                if( m_State == STATE.NONE ){
                    if( IsEnableSkill(current_player, target_player) == false ) return SetReady(false);
                    if( state_info.Phase != StateInfo.PHASE.MAIN ) return SetReady(false);
                    if( IsCurrentTurn(state_info, current_player) == false ) return SetReady(false);
                    if( this.Info.Position != CardInfo.POSITION.HERO ) return SetReady(false);

                    if( current_player.HandCard.Count > 0 ){
                        m_ExecTurn = state_info.Turn;

                        return SetReady(true);
                    }

                    return SetReady(false);
                }
                else{
                    // Once started, the activating turn reports SetReady(false); any other turn
                    // falls through to return true.
                    if( this.m_ExecTurn == state_info.Turn )
                        return SetReady(false);
                }

                return true;
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Start only begins from NONE; a call while the skill is already running goes
                // through Stop, resetting to NONE, and returns false.
                if( m_State == STATE.NONE ){
                    this.PlayLogInfo = log;

                    // True when this log belongs to the locally playing player. Otherwise the
                    // choice is replayed, so the hand index is read from Param[3] before the flow
                    // starts.
                    bool is_play_log = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                    if( is_play_log == false ){
                        m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PRAMA_0113.SELECT_HAND_INDEX];
                    }

                    // HandToDrop receives the replay flag; the next Update then runs the FADE
                    // step.
                    m_HandToDrop.StartFlow(is_play_log);

                    m_State = STATE.FADE;

                    return true;
                }

                Stop();

                return false;
            }
        
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool result = false;

                switch( m_State ){
                    case STATE.FADE:
                        // The fade is given 0.4, and the state advances at once without waiting
                        // for the fade to finish.
                        Field.Instance.m_FieldUI.FadeIn(0.4f);

                        m_State = STATE.HAND_ENERGY;
                        break;

                    case STATE.HAND_ENERGY:
                        // UpdateFlow returns true once the hand selection finishes; until then the
                        // state stays HAND_ENERGY.
                        if( m_HandToDrop.UpdateFlow(this.Info, current_player) ){
                            if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){
                                // On the local side the chosen hand index is written back to
                                // Param[3]. The log is not added yet, because the character choice
                                // still has to join it.
                                this.PlayLogInfo.Param[(int)SKILL_PRAMA_0113.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                            }
                            
                            int target_chara_num = 0;

                            // Splits the opposing characters: those with Cost >= 3 move to the
                            // BattleTop layer and count as targets, and the rest are dimmed. EXEC
                            // later undoes both for every character.
                            for( int i=0; i<target_player.CharacterCard.Count; i++ ){
                                if( target_player.CharacterCard[i].Cost >= LEVEL_BORDER ){
                                    target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                    target_chara_num++;
                                }
                                else{
                                    target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                                }
                            }

                            if( target_chara_num > 0 ){
                                bool is_play_log = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                                if( is_play_log == false ){
                                    // On the non-local side, the recorded character index from
                                    // Param[4] is placed in slot 0 of the break flow.
                                    m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PRAMA_0113.SELECT_CHARACTER_INDEX];
                                }

                                // Exactly one character is selected; the replay flag and the
                                // battle-change setting are passed on.
                                m_TargetCharaToBreak.StartFlow(is_play_log, 1, false, this.StateInfo.IsBattleChange);

                                m_State = STATE.CHARA_BREAK;
                            }
                            else{
                                // With no selectable target, the local side stores -1 in Param[4]
                                // and adds the log here, because CHARA_BREAK will not run to add
                                // it.
                                if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){
                                    this.PlayLogInfo.Param[(int)SKILL_PRAMA_0113.SELECT_CHARACTER_INDEX] = -1;
                                    PlayLog.Instance.AddLog(this.PlayLogInfo);
                                }

                                Field.Instance.m_FieldUI.FadeOut();

                                m_State = STATE.EXEC;
                            }
                        }
                        break;

                    case STATE.CHARA_BREAK:
                        if( m_TargetCharaToBreak.UpdateFlow(this.Info, current_player, target_player) ){
                            if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){
                                // Local side records the selected index in Param[4] and adds the
                                // log, completing the entry that already carries Param[3].
                                this.PlayLogInfo.Param[(int)SKILL_PRAMA_0113.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            Field.Instance.m_FieldUI.FadeOut();

                            m_State = STATE.EXEC;
                        }
                        break;

                    case STATE.EXEC:
                        // Waits for the fade-out started in the previous step to finish. Then it
                        // restores the layer and dim state of all opposing characters and reports
                        // completion.
                        if( Field.Instance.m_FieldUI.IsFadeActive() == false ){
                            for( int i=0; i<target_player.CharacterCard.Count; i++ ){
                                target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                            }

                            result = true;
                        }
                        break;
                }

                return result;
            }

            public override void Stop()
            {
                // This is the only way back to NONE; Update's EXEC step returns true but leaves
                // the state at EXEC.
                m_State = STATE.NONE;
            }

            public override void Reset()
            {
                Stop();
            }
        }

        public class Attack : DefaultAttack
        {
            /// <summary>
            /// Attack stores its character selection at Param[3]; the non-PvP waiting path writes
            /// -1 there.
            /// </summary>
            public enum SKILL_PARAM_0113
            {
                SELECT_CHARACTER_INDEX    = 3,
            }

            private const int DRAW_PARAM = 1;
            private const int POWER_UP_PARAM = 0;
            /// <summary>
            /// Here the targets are characters with Cost &lt;= 3, the reverse of Activated's test.
            /// For example, costs 2, 3 and 5 give two targets, and the cost-5 card is dimmed.
            /// </summary>
            private const int LEVEL_BORDER = 3;

            private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();
            /// <summary>
            /// Not initialised, so it starts at DRAW, the enum's first value; Stop sets it back to
            /// DRAW.
            /// </summary>
            private STATE m_State;

            protected enum STATE
            {
                DRAW,
                CHARA_BREAK_WAIT,
                CHARA_BREAK,
                END,
            }

            public Attack() {}

            public static SkillBase Create() {
                var skill = new Skill_0113.Attack();

                // SetParam receives DRAW_PARAM 1, POWER_UP_PARAM 0, the LEADER target type, 0 and
                // the HAND draw type.
                skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);

                return skill;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool result = false;
                
                switch( m_State ){
                    case STATE.DRAW:
                        // Waits until m_DefState reaches DRAW, then performs the draw here instead
                        // of leaving it to DefaultAttack.
                        if( m_DefState == DefaultAttack.DEF_STATE.DRAW ){
                            // Draws m_DrawCard cards into the hand, then renumbers every hand
                            // card: PosIndex is its slot and PosNum is the new hand size. For
                            // example, 4 cards give PosIndex 0 to 3 and PosNum 4. Control is
                            // switched off and movement on for each card.
                            current_player.Deck.Draw(current_player.HandCard, m_DrawCard);
                            for( int i=0; i<current_player.HandCard.Count; i++ ){
                                current_player.HandCard[i].PosIndex = i;
                                current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                                current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                                current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                            }
                            Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType);

                            // Deck-out is checked right after the draw, before any target
                            // selection.
                            phase.CheckDeckOut(current_player, target_player);

                            int target_chara_num = 0;

                            for( int i=0; i<target_player.CharacterCard.Count; i++ ){
                                if( target_player.CharacterCard[i].Cost <= LEVEL_BORDER ){
                                    target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                    target_chara_num++;
                                }
                                else{
                                    target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                                }
                            }

                            if( target_chara_num > 0 ){
                                // Only the client whose PlayPlayerID matches the current player
                                // makes the choice, using a fresh SKILL log; the other side waits
                                // in CHARA_BREAK_WAIT for that log.
                                if( m_StateInfo.PlayPlayerID == current_player.Info.ID ){
                                    Field.Instance.m_FieldUI.FadeIn(0.4f);

                                    this.PlayLogInfo = new PlayLogInfo(m_StateInfo);
                                    this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                                    m_TargetCharaToBreak.StartFlow(true, 1, false, this.StateInfo.IsBattleChange);

                                    m_State = STATE.CHARA_BREAK;
                                }
                                else
                                    m_State = STATE.CHARA_BREAK_WAIT;
                            }
                            else
                                m_State = STATE.END;

                            // Set in every branch, so the DRAW step does not repeat on the next
                            // Update.
                            m_DefState = DefaultAttack.DEF_STATE.UP_WAITING;
                        }
                        break;

                    case STATE.CHARA_BREAK_WAIT:
                        // Without PvP, a SKILL log for the current player with Param[3] = -1 is
                        // added; this runs on every Update while the state waits.
                        if( Setting.Instance.m_IsPvp == false ){
                            PlayLogInfo log = new PlayLogInfo();
                            log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            log.LogType = PlayLogInfo.TYPE.SKILL;
                            log.Param[(int)SKILL_PARAM_0113.SELECT_CHARACTER_INDEX] = -1;

                            PlayLog.Instance.AddLog(log);
                        }

                        // The clock counts for this card's player type while the choice is pending
                        // and stops as soon as any log arrives.
                        if( ChessClock.Instance.IsStop() ){
                            ChessClock.Instance.CountStart(this.Info.PlayerType);
                        }

                        PlayLogInfo enemy_log = PlayLog.Instance.GetLog();

                        if( enemy_log != null ){
                            ChessClock.Instance.StopTime();

                            // A SKILL log supplies the character index and starts the break flow
                            // in replay mode. Any other log type goes to CommonPlayLogSetting, and
                            // the waiting continues.
                            if( enemy_log.LogType == PlayLogInfo.TYPE.SKILL ){
                                this.PlayLogInfo = enemy_log;

                                m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0113.SELECT_CHARACTER_INDEX];

                                m_TargetCharaToBreak.StartFlow(false, 1, false, m_StateInfo.IsBattleChange);

                                m_State = STATE.CHARA_BREAK;
                            }
                            else
                                phase.CommonPlayLogSetting(enemy_log);
                        }
                        break;

                    case STATE.CHARA_BREAK:
                        // Local side writes the chosen index to Param[3] and adds the log that the
                        // waiting side reads.
                        if( m_TargetCharaToBreak.UpdateFlow(this.Info, current_player, target_player) ){
                            if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ){
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0113.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            // Fade-out is started without waiting; END restores the characters on
                            // the next Update.
                            Field.Instance.m_FieldUI.FadeOut(null, 0f);

                            m_State = STATE.END;
                        }
                        break;

                    case STATE.END:
                        // Restores the layer and dim state of every opposing character, including
                        // on paths that never changed them, then reports completion.
                        for( int i=0; i<target_player.CharacterCard.Count; i++ ){
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                            target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                        }

                        result = true;
                        break;
                }

                return result;
            }

            /// <summary>
            /// Rewinds both this skill's state and m_DefState, so the next run starts again by
            /// waiting at DRAW.
            /// </summary>
            public override void Stop()
            {
                m_State = STATE.DRAW;
                m_DefState = DEF_STATE.NONE;
            }
        }

        /// <summary>
        /// Follows the same continuous pattern as the Eternity in Skill_0112: it is armed on the
        /// owner's turn while the opponent has no characters, and 5000 is applied by every Update
        /// and removed by Stop. Here the running check ends it only when the turn ends or when an
        /// opposing character appears.
        /// </summary>
        public class Eternity : SkillBase
        {
            private const int POWER_UP_PARAM = 5000;

            private Player m_CurrentPlayer = null;

            private bool m_IsExecute = false;
            private bool m_IsPlayEffect = false;

            public Eternity() {}
            public static SkillBase Create() {
                return new Skill_0113.Eternity();
            }
        
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ETERNITY;
            }

            public override bool IsPlayEffect()
            {
                return this.m_IsPlayEffect;
            }

            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0f, 0f, 0f), 0f);
            }

            public override bool IsRunning(Player current_player, Player target_player)
            {
                return m_IsExecute;
            }

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                if( !m_IsExecute ){
                    if( IsEnableSkill(current_player, target_player) == false )   return false;
                    if( IsCurrentTurn(state_info, current_player) == false )      return false;
                    if( IsEndTurn(state_info) == true )                           return false;

                    if( target_player.CharacterCard.Count > 0 )                   return false;

                    this.m_IsPlayEffect = true;

                    return true;
                }
                else{
                    // Ends on turn end or when any opposing character appears; Stop reverses the
                    // field change before the flag is cleared.
                    if( IsEndTurn(state_info) == true || target_player.CharacterCard.Count > 0 ){
                        Stop();
                        m_IsExecute = false;
                    }
                }

                return false;
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                m_IsExecute = true;
                this.m_CurrentPlayer = current_player;

                return true;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool result = true;

                // Reapplied with the player saved in Start on every call; the result is always
                // true.
                CommonFieldPowerUp(this.m_CurrentPlayer, POWER_UP_PARAM);

                return result;
            }

            public override void Stop()
            {
                // Power-down only runs if Start set m_IsExecute, so Reset on an idle skill changes
                // nothing.
                if( this.m_IsExecute ){
                    CommonFieldPowerDown(this.m_CurrentPlayer, POWER_UP_PARAM, null, false);

                    this.m_IsExecute = false;
                }
            }

            public override void Reset()
            {
                Stop();
            }
        }
    }
}
