/*
 * An activated main-phase skill that rests its own card and then lets one of the opponent's
 * unrested characters with cost at most LEVEL_BORDER be chosen through a TargetCharaToRest flow.
 * IsExecute decides readiness from phase, turn owner, card position and rest state, and records
 * the turn. Start switches the state machine to REST and, for an AI player, fills in the choice in
 * the play log. Update is then polled, advancing one state per call until EXEC returns true. The
 * chosen position index travels through PlayLogInfo.Param: the playing side writes it after the
 * flow, and the other side reads it before the flow, so both resolve the same target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0320
{
    public class Activated : SkillBase
    {
        /// <summary>
        /// Index into PlayLogInfo.Param holding the chosen opponent character's position index; -1
        /// is written when no character qualifies.
        /// </summary>
        protected enum SKILL_PARAM_0237
        {
            SELECT_CHARACTER_INDEX = 3,      // 選択したキャラのInex
        }


        /// <summary>
        /// Steps of the Update state machine; NONE means idle, and every other value makes
        /// IsRunning report true.
        /// </summary>
        enum STATE
        {
            NONE = 0,   //  なんもしてない
            REST,
            REST_WAIT,
            CHARA_REST,
            EXEC,       // つかわれた
        }

        private const int DRAW_NUM = 1;
        /// <summary>
        /// Inclusive cost limit for target characters: cost 2 qualifies, cost 3 does not.
        /// </summary>
        private const int LEVEL_BORDER = 2;

        STATE m_State;

        /// <summary>
        /// Turn number stored when IsExecute last reported the skill ready; while the skill is
        /// running it is compared to refuse readiness on that same turn.
        /// </summary>
        int m_ExecTurn;

        /// <summary>
        /// Owns the target selection and is reused across activations, so on the replay side its
        /// slot 0 index is overwritten before each StartFlow.
        /// </summary>
        TargetCharaToRest m_TargetCharaToRest = new TargetCharaToRest();

        //----------------------------------------------------------------------
        //	メソッド：Create関数
        //	力      ：
        //	返り値  ：なし
        //	解説    ：
        //----------------------------------------------------------------------
        public static SkillBase Create()
        {
            return ( new Activated() );
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        //----------------------------------
        // スキル発動のエフェクトを再生する
        //
        //----------------------------------
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot() );
        }

        //----------------------------------
        // スキル発動の演出が必要かどうか
        //
        // return bool
        //----------------------------------
        public override bool IsPlayEffect()
        {
            return false;
        }

        //----------------------------------
        // スキルを実行しているかどうか
        //
        // return bool
        //----------------------------------
        public override bool IsRunning( Player current_player, Player target_player )
        {
            // Update never moves the state back to NONE, so this stays true after completion until
            // Stop or Reset is called.
            return m_State == STATE.NONE ? false : true;
        }

        //----------------------------------
        // スキルを実行できるかどうか
        //
        //----------------------------------
        public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
        {
            // While idle, the skill is offered only in the main phase, on the current player's
            // turn, while the card sits in the character area; each refusal also clears the ready
            // flag through SetReady.
            if ( m_State == STATE.NONE )
            {
                if ( state_info.Phase != StateInfo.PHASE.MAIN )
                {
                    return SetReady( false );
                }

                if ( IsCurrentTurn( state_info, current_player ) == false )
                {
                    return SetReady( false );
                }

                if ( this.Info.Position != CardInfo.POSITION.CHARACTER )
                {
                    return SetReady( false );
                }

                // A card that is already rested cannot be rested again, so readiness also requires
                // it to be unrested.
                if ( Info.IsState( CardInfo.STATE.REST ) == false )
                {
                    m_ExecTurn = state_info.Turn;

                    return SetReady( true );
                }
                else
                {
                    return SetReady( false );
                }
            }
            else
            {
                // While running, readiness is refused on the turn it was marked ready; otherwise
                // this returns true without touching the ready flag.
                if ( m_ExecTurn == state_info.Turn )
                {
                    return SetReady( false );
                }
            }

            return ( true );

        }

        //----------------------------------
        // スキルの実行を開始するかどうか
        //
        // return bool
        //----------------------------------
        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            // Starting is only valid from NONE; a Start call while the skill is already running
            // stops it instead and returns false.
            if ( m_State == STATE.NONE )
            {
                // スキルを開始する
                m_State = STATE.REST;
                this.PlayLogInfo = log;

                // Must run before Update reads the log, because for an AI player it writes the
                // target choice into the log that REST_WAIT later reads back.
                SetAILog( current_player, target_player, log );

                SetReady( false );

                return ( true );
            }
            else
            {
                Stop();
            }

            return ( false );

        }

        //----------------------------------
        // スキルの実行を更新する
        //
        // return bool	完了したらtrue
        //----------------------------------
        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool ret = false;

            // True when this side plays the log and must record the choice; false when the choice
            // is taken from PlayLogInfo.
            bool is_player_log = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );

            switch( m_State )
            {
                // Rests the card and flags it as moving, so REST_WAIT holds until the MOVE flag is
                // cleared elsewhere.
                case STATE.REST:
                    Info.SetState( CardInfo.STATE.REST, true );
                    Info.SetState( CardInfo.STATE.MOVE, true );

                    m_State = STATE.REST_WAIT;
                    break;

                case STATE.REST_WAIT:
                    if ( Info.IsState( CardInfo.STATE.MOVE ) == false )
                    {
                        int num = 0;

                        // Each opponent character becomes a candidate lifted to the BattleTop
                        // layer when its cost (negative values counted as 0) is within
                        // LEVEL_BORDER and it is unrested; otherwise it is marked DIM.
                        for ( int i = 0; i < target_player.CharacterCard.Count; i++ )
                        {
                            CardInfo info = target_player.CharacterCard[i];

                            if ( System.Math.Max( 0,info.Cost ) <= LEVEL_BORDER && info.IsState( CardInfo.STATE.REST ) == false )
                            {
                                info.Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
                                num++;
                            }
                            else
                            {
                                info.SetState( CardInfo.STATE.DIM, true );
                            }
                        }

                        // With at least one candidate, the field fades in and the selection flow
                        // starts; with none, the skill skips straight to EXEC.
                        if ( num > 0 )
                        {
                            Field.Instance.m_FieldUI.FadeIn();

                            // On the replay side, the flow is seeded with the index decided by the
                            // playing side before it starts.
                            if ( is_player_log == false )
                            {
                                m_TargetCharaToRest.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0237.SELECT_CHARACTER_INDEX];
                            }

                            m_TargetCharaToRest.Card = this.Card;

                            m_TargetCharaToRest.StartFlow( is_player_log, false );

                            m_State = STATE.CHARA_REST;
                        }
                        else
                        {
                            // The playing side still logs the activation, with -1 meaning no
                            // target was available.
                            if ( is_player_log == true )
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0237.SELECT_CHARACTER_INDEX] = -1;
                                PlayLog.Instance.AddLog( PlayLogInfo );
                            }

                            m_State = STATE.EXEC;
                        }
                    }

                    break;

                case STATE.CHARA_REST:
                    // UpdateFlow is polled each call until it reports the selection finished; only
                    // then is the result logged, so the log holds the final choice.
                    if ( m_TargetCharaToRest.UpdateFlow( Info, current_player, target_player ) )
                    {

                        if ( is_player_log == true )
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0237.SELECT_CHARACTER_INDEX] = m_TargetCharaToRest.m_SelectCharaIndex[0];
                            PlayLog.Instance.AddLog( PlayLogInfo );
                        }

                        m_State = STATE.EXEC;
                    }

                    break;

                case STATE.EXEC:
                    // Waits for the field fade to finish, then returns every opponent character
                    // card to the Default layer, undoing the BattleTop lift, and reports
                    // completion.
                    if ( Field.Instance.m_FieldUI.IsFadeActive() == false )
                    {
                        for ( int i = 0; i < target_player.CharacterCard.Count; i++ )
                        {
                            target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
                        }

                        ret = true;

                    }
                    break;

            }

            return ( ret );

        }

        //----------------------------------
        // スキルの実行を中止する
        //
        //----------------------------------
        public override void Stop()
        {
            // Returning to NONE is what lets IsExecute and Start treat the skill as idle again.
            m_State = STATE.NONE;
        }


        //----------------------------------
        // スキルをリセットします
        //
        //----------------------------------
        public override void Reset()
        {
            Stop();
        }

        //----------------------------------
        // AIの評価値処理
        //
        //----------------------------------
        public override void AutoSkillEvaluationData( Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data )
        {
            // Adds a fixed 5 points to the card's AI score when IsUseAISkill finds a usable
            // target.
            if ( IsUseAISkill(ai_player, target_player) == true )
            {
                data.card_point += 5.0f;
            }
        }

        public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList( Player ai_player, Player target_player, bool is_last )
        {
            // Returns a single evaluation entry worth 5 points, or null rather than an empty list
            // when the skill is not worth using.
            if ( IsUseAISkill(ai_player, target_player) == true )
            {
                var list = new List<ThinkingRoutineBase.EvaluationData>();
                var eva = new ThinkingRoutineBase.EvaluationData();

                eva.SetDefault( ai_player );
                eva.card_point = 5.0f;
                list.Add( eva );
            
                return list;
            }

            return null;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// AIが使用すべきか
        /// </summary>
        //--------------------------------------------------------------------------------
        private bool IsUseAISkill( Player ai_player, Player target_player )
        {
            var is_ai_skill = false;

            // Worth using only when this card is unrested and at least one opponent character is
            // unrested with cost within LEVEL_BORDER; the loop keeps scanning after a match, but
            // the result is the same.
            if ( Info.IsState ( CardInfo.STATE.REST ) == false )
            {
                for ( int i=0; i<target_player.CharacterCard.Count; i++ )
                {
                    if ( target_player.CharacterCard[i].Cost <= LEVEL_BORDER && target_player.CharacterCard[i].IsState(CardInfo.STATE.REST) == false )
                    {
                        is_ai_skill = true;
                    }

                }
            }

            return is_ai_skill;
        }

        void SetAILog( Player current_player, Player target_player, PlayLogInfo log )
        {
            // The target is chosen here only when the log belongs to the current player and that
            // player is an AI.
            if ( log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI() == true )
            {
                int value = 0;

                for ( int i = 0; i < target_player.CharacterCard.Count; i++ )
                {
                    if ( target_player.CharacterCard[i].Cost <= LEVEL_BORDER && target_player.CharacterCard[i].IsState( CardInfo.STATE.REST ) == false )
                    {
                        // Keeps the eligible character with the highest Power, with the first one
                        // winning ties; a running best of 0 is replaced by any later eligible
                        // card. Example: eligible powers 3000, 5000 and 5000 select the position
                        // index of the first 5000.
                        if ( value == 0 || value < target_player.CharacterCard[i].Power )
                        {
                            log.Param[(int)SKILL_PARAM_0237.SELECT_CHARACTER_INDEX] = target_player.CharacterCard[i].PosIndex;
                            value = target_player.CharacterCard[i].Power;
                        }
                    }
                }
            }
        }
    }
}
