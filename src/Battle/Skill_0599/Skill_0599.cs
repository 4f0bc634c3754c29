/*
 * Defines skill 0599: an activated skill usable in the BATTLE or DEFENSE phase from the HERO
 * position, plus Attack and Evolution variants that only pass constants to their bases. The
 * activated skill runs a HandToDrop flow and then lets the player break an opposing character of
 * Cost 1 or less. Start sets FADE. The next Update fades the field in and starts HandToDrop.
 * HAND_DROP waits for that flow, logs the hand index, and lifts eligible characters to BattleTop
 * while dimming the rest. CHARA_BREAK runs TargetCharaToBreak, and END restores every character
 * and returns true. Choices are written to PlayLogInfo while recording and fed back into the flows
 * on replay.
 */
using UnityEngine;

namespace Battle.Skill_0599
{
    public class Activated : SkillBase
    {
        public enum SKILL_PARAM_0599
        {
            /// <summary>
            /// Index of the card chosen in the hand flow.
            /// </summary>
            SELECT_HAND_INDEX = PlayLog.SKILL_PARAM_COMMON_3,             // 対象にしたカードのindex
            /// <summary>
            /// Chosen character index, or -1 when no character qualified.
            /// </summary>
            SELECT_CHARACTER_INDEX = PlayLog.SKILL_PARAM_COMMON_4,     // 対象にしたキャラクターのindex
        }

        private enum STATE
        {
            NONE,           // なし
            FADE,           // フェード
            HAND_DROP,      // ドロップ
            CHARA_BREAK,    // カードを破壊
            END,            // 終了
        }
        /// <summary>
        /// IsRunning returns false only in NONE.
        /// </summary>
        private STATE m_State = STATE.NONE;

        /// <summary>
        /// Turn recorded when activation was allowed; while the skill is running, it blocks a
        /// second activation in that turn.
        /// </summary>
        private int m_ExecTurn = 0;
        private const int DROP_NUM = 1 ;
        private const int SELECT_NUM = 1 ;
        /// <summary>
        /// Highest Cost a target may have: only characters of Cost 0 or 1 become selectable.
        /// </summary>
        private const int LEVEL_BORDER = 1 ;

        // 選択が必要なフローのラッパーを保持
        private HandToDrop      m_HandToDrop      = new HandToDrop();
        /// <summary>
        /// Its m_SelectCharaIndex[0] carries the character choice in on replay and out when
        /// recording.
        /// </summary>
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

		public Activated(){
		}

		public static new SkillBase Create()
		{
			return new Activated();
		}

        public override Battle.SkillBase.SKILL_TYPE GetSkillType(){
            // The skill type is ACTIVATED_BATTLE, which matches the BATTLE/DEFENSE check in
            // IsExecute.
            return Battle.SkillBase.SKILL_TYPE.ACTIVATED_BATTLE;
        }

        // スキルエフェクト
        public override void PlaySkillEffect(){
            EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
        }

        public override bool IsPlayEffect(){
            // True only in FADE, which is the window between Start and the first Update.
            return (m_State == STATE.FADE) ;
        }

        /// <summary>
        /// スキルの発動中かどうか.
        /// これが false でなくなったらカードが .Update() を呼ばれるように
        /// なるので初期値のfalse は維持するようにしてください.
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player){
            if( m_State == STATE.NONE ){
                return false ;
            }

            return true;
        }

        /// <summary>
        /// When idle, activation needs the skill enabled, the BATTLE or DEFENSE phase, the correct
        /// turn owner, the card in the HERO position and at least one hand card. When running, a
        /// call in the same turn is refused, and a call in any other turn returns true.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player){
            if( m_State==STATE.NONE ){
                if( !IsEnableSkill( current_player, target_player ) ){
                    return SetReady( false );
                }
                if( state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE  ){
                    return SetReady( false );
                }

                // ターンプレイヤーじゃなかったら終了
                if( state_info.Phase != StateInfo.PHASE.DEFENSE ){
	                // Outside DEFENSE the current player must own the turn; in DEFENSE the target
	                // player must own it instead.
	                if( !IsCurrentTurn( state_info, current_player )) {
		                return SetReady( false );
	                }
                }
                else {
	                if( !IsCurrentTurn( state_info, target_player )) {
		                return SetReady( false );
	                }
                }

                // 手札の手動発動のとき
                if( Info.Position != CardInfo.POSITION.HERO ){
                    return SetReady( false );
                }

                // 捨てられる手札がなによね
                if( current_player.HandCard.Count < 1 ){
                    return SetReady( false );
                }

                // Saved only after every check has passed.
                m_ExecTurn = state_info.Turn;

                return SetReady( true );
            }
            else {
                if( m_ExecTurn == state_info.Turn ){
                    return SetReady( false );	// 同じターンに２回発動しない
                }
            }

            return true;
        }
        /// <summary>
        /// スキル発動開始.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log){

            if( m_State == STATE.NONE ){
                // Only stores the log and sets FADE; the fade and the hand flow begin on the next
                // Update.
                this.PlayLogInfo = log ;
                // ドロップ選択開始
                m_State = STATE.FADE;

                SetReady( false );
                return true;
            }

            // 止める
            Stop();

            // Reached when Start is called outside NONE: the skill has been stopped back to NONE
            // and reports that nothing started.
            return false;
        }
        /// <summary>
        /// スキルの実行.
        ///   root from Field.ExecuteSkill()
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player){
            // Update returns true only from END.
            bool ret = false;
            switch( m_State ){
                case STATE.FADE:
                    // On replay, the logged hand index is loaded into the flow. TargetType is set
                    // to NONE in both modes before the flow starts.
                    bool playlog = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );
                    if( playlog == false ){
                        m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0599.SELECT_HAND_INDEX];
                    }
			        m_HandToDrop.TargetType = HandToDrop.TARGET.NONE ;

                    // フェードイン
                    Field.Instance.m_FieldUI.FadeIn( 0.4f );

                    // フローのスタート
			        m_HandToDrop.StartFlow( playlog );

                    // 状態遷移を HAND_DROP にして抜ける
                    m_State = STATE.HAND_DROP;
                    // The hand flow is now running, and HAND_DROP polls it.
                    break;

                case STATE.HAND_DROP:
                    // Once the hand flow finishes, the chosen hand index is stored while
                    // recording; the log entry is added later, after the character step.
                    if( m_HandToDrop.UpdateFlow( Info, current_player )==true ){
                        if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                            // 捨てたカードのindexをログに格納
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0599.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex ;
                        }


                        // Counts characters with Cost <= 1. For example, costs 0, 1 and 3 give
                        // targetnum 2: two cards are lifted and one is dimmed.
                        int targetnum = 0;
	                    for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ ){
		                    if( target_player.CharacterCard[i].Cost <= LEVEL_BORDER ){
                                // 対象キャラのレイヤーを変更して選択できるようにする
		                        target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
                                ++targetnum;
		                    }
		                    else {
                                // 対象外のキャラを選択できないようにする
			                    target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
		                    }
                        }
                        // 選択対象となるカードがある場合
                        if( targetnum > 0 ){
                            // On replay, the logged character index is pushed into the break flow
                            // before it starts.
                            playlog = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );
                            if( playlog == false ){
                                m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0599.SELECT_CHARACTER_INDEX];
                            }

                            // フローのスタート
                            m_TargetCharaToBreak.StartFlow(playlog, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                            // The break flow was started with a count of 1; CHARA_BREAK polls it.
                            m_State = STATE.CHARA_BREAK;
                        }
                        else {
                            // With no eligible target, -1 is logged together with the hand index,
                            // the field fades out, and END restores the dimmed cards.
                            if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0599.SELECT_CHARACTER_INDEX ] = -1;
                                // ライフ数・選択対象で条件を満たさなかったことをログに格納
                                PlayLog.Instance.AddLog( this.PlayLogInfo );
                            }
                            // フェードアウト
				            Field.Instance.m_FieldUI.FadeOut( null , 0.0f );
                            m_State = STATE.END;
                        }
                    }
                    break;

		        case STATE.CHARA_BREAK:
                    // フローを進める
                    if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player )==true ){
                        // Once the break flow finishes, the chosen character is stored and the
                        // single log entry for this activation is added.
                        if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0599.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0]; 
                            PlayLog.Instance.AddLog( this.PlayLogInfo );
                        }
                        // フェードアウト
				        Field.Instance.m_FieldUI.FadeOut( null , 0.0f );
                        // END does not wait for the fade to end before restoring characters.
                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                    // 選択できないようにしていたレイヤーを戻す
	    	        for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ ){
		    	        target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
                        // 選択できるようにキャラのDIMを戻す
                        target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
                    }

                    ret = true;
                    break;
            }
            return ret;
        }


        // スキルの停止(Resetで使用しないこと！)
        public override void Stop(){

            // Only m_State is reset; m_ExecTurn keeps its value.
            m_State = STATE.NONE ;
        }

        // やり直し(Undo)のためのリセット
        public override void Reset(){

            Stop();
        }
    }
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000;

		public Attack(){
		}

		public static new SkillBase Create()
		{
			Attack skill = new Attack();
            // Passes 1 and 5000 as the draw and power-up values, with the leader as the target and
            // the hand as the draw type.
            skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
            return skill;
		}
    }

    public class Evolution : DefaultEvolution
    {
        private const    int LIFE_BORDER = 3;
        private const    int DRAW_NUM = 1 ;

		public Evolution(){
		}

		public static new SkillBase Create()
		{
			Evolution skill = new Evolution();
            // Passes 3, 1 and TYPE.HAND to DefaultEvolution's SetParam.
            skill.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
			return skill;
		}
    }
}
