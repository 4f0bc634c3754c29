/*
 * Defines skill 0597: an activated main-phase skill that runs a LifeToDrop flow with a count of 1
 * and then lets the player break an opposing character whose Cost is at most 2, plus Attack and
 * Evolution variants that only pass constants to their base classes. The activated skill is a
 * state machine driven by Update. Start moves NONE to LIFE_DRAW. LIFE_DRAW waits for the life flow
 * and marks the targets. CHARA_BREAK runs TargetCharaToBreak. FADEOUT waits for the field fade and
 * restores every character's layer and DIM state. END reports completion. The chosen character
 * index is written into PlayLogInfo while the log is being recorded, and read back from it and
 * pushed into the break flow otherwise.
 */
using UnityEngine;

namespace Battle.Skill_0597
{
    public class Activated : SkillBase
    {
        public enum SKILL_PARAM_0597
        {
            /// <summary>
            /// Param slot for the chosen character index; -1 is stored when no character was
            /// picked.
            /// </summary>
            SELECT_CHARACTER_INDEX = PlayLog.SKILL_PARAM_COMMON_3,     // 対象にしたキャラクターのindex
        }

        private enum STATE
        {
            NONE,             // なし
            LIFE_DRAW,          // ライフドロップ
            CHARA_BREAK,        // カードを破壊
            FADEOUT,
            END,                // 終了
        }
        /// <summary>
        /// IsRunning returns false only in NONE, and Stop returns the skill here.
        /// </summary>
        private STATE m_State = STATE.NONE;

        /// <summary>
        /// Turn recorded when activation was allowed; while the skill is not NONE, IsExecute
        /// refuses activation again in this same turn.
        /// </summary>
        private int m_ExecTurn = 0;
        /// <summary>
        /// Highest Cost a target may have: characters of Cost 0, 1 or 2 become selectable, and any
        /// of Cost 3 or more are dimmed.
        /// </summary>
        private const    int LEVEL_BORDER = 2 ;

        // 選択が必要なフローのラッパーを保持
        private LifeToDrop      m_LifeToDrop = new LifeToDrop();
        /// <summary>
        /// Its m_SelectCharaIndex[0] carries the chosen index in on replay and out when recording.
        /// </summary>
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

		public Activated(){
		}

		/// <summary>
		/// Hides the base factory so that this skill's namespace yields an Activated instance.
		/// </summary>
		public static new SkillBase Create()
		{
			return new Activated();
		}

        public override Battle.SkillBase.SKILL_TYPE GetSkillType(){
            return Battle.SkillBase.SKILL_TYPE.ACTIVATED_MAIN;
        }

        // スキルエフェクト
        public override void PlaySkillEffect(){
            EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
        }

        /// <summary>
        /// Returns false in every state, so this skill never asks the caller to play the skill
        /// effect.
        /// </summary>
        public override bool IsPlayEffect(){
            return false;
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
        /// When idle, activation needs the skill enabled, the MAIN phase and the current player's
        /// turn, and each failed check returns through SetReady(false). When not idle, a call in
        /// the m_ExecTurn turn returns through SetReady(false), and a call in any other turn
        /// returns true without touching the ready flag.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player){
            if( m_State==STATE.NONE ){
                if( !IsEnableSkill( current_player, target_player ) ){
                    return SetReady( false );
                }
                if( state_info.Phase != StateInfo.PHASE.MAIN ){
                    return SetReady( false );
                }
                // ターンプレイヤーじゃなかったら終了
                if( !IsCurrentTurn( state_info, current_player ) ){
                    return SetReady( false );
                }

                // Stored before reporting ready, so later calls in this turn are refused once the
                // skill is running.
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
                this.PlayLogInfo = log;
                // While recording, if the player has exactly one life card, -1 is stored as the
                // target and the entry is added here; the life flow below still starts afterwards.
                if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true && current_player.LifeCard.Count == 1 ){
                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0597.SELECT_CHARACTER_INDEX ] = -1;
                    // ライフ数・選択対象で条件を満たさなかったことをログに格納
                    PlayLog.Instance.AddLog( this.PlayLogInfo );
                }

                // ドロップ時の選択中のFlowを起動
                m_LifeToDrop.StartFlow( 1 );

                // 状態遷移を LIFE_DRAW にして抜ける
                m_State = STATE.LIFE_DRAW;

                // Clears the ready flag once the skill has begun.
                SetReady( false );
                return true;
            }

            // 止める
            Stop();

            // Reached only when Start is called outside NONE: the Stop above resets the state, and
            // false tells the caller nothing started.
            return false;
        }
        /// <summary>
        /// スキルの実行.
        ///   root from Field.ExecuteSkill()
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player){
            // Update returns true only from END; every other state returns false, so the caller
            // keeps calling it.
            bool ret = false;
            switch( m_State ){
                case STATE.LIFE_DRAW:
                    // フローを進める
                    if( m_LifeToDrop.UpdateFlow( phase, current_player, target_player )==true ){
                        // Counts opposing characters with Cost <= LEVEL_BORDER. For example, costs
                        // 1, 2 and 4 give targetnum 2: two cards move to the BattleTop layer and
                        // the third is dimmed.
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
                            // On replay (false), the logged index is pushed into the break flow
                            // before it starts, so the flow repeats the recorded choice.
                            bool playlog = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );
                            if( playlog == false ){
                                m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0597.SELECT_CHARACTER_INDEX ];
                            }

                            // フローのスタート
                            Field.Instance.m_FieldUI.FadeIn( 0.4f );
                            // The break flow is started with a count of 1.
                            m_TargetCharaToBreak.StartFlow(playlog, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
                            m_State = STATE.CHARA_BREAK;
                        }
                        else {
                            // With no eligible target, -1 is logged and the state goes straight to
                            // FADEOUT, which also undoes the dimming done above.
                            if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0597.SELECT_CHARACTER_INDEX ] = -1;
                                // ライフ数・選択対象で条件を満たさなかったことをログに格納
                                PlayLog.Instance.AddLog( this.PlayLogInfo );
                            }

                            m_State = STATE.FADEOUT;
                        }
                    }
                    break;

		        case STATE.CHARA_BREAK:
                    // フローを進める
                    if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player )==true ){
                        // Once the break flow finishes, the chosen index is stored and the single
                        // log entry for this path is added.
                        if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0597.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                            PlayLog.Instance.AddLog( this.PlayLogInfo );
                        }

                        // カードのフェードアウト
				        Field.Instance.m_FieldUI.FadeOut( null , 0.0f );
                        m_State = STATE.FADEOUT;
                    }
                    break;

                case STATE.FADEOUT:
                    // カードのフェードアウト終了後
    			    if( Field.Instance.m_FieldUI.IsFadeActive() == false ){
	    		        // Resets every opposing character, not only the ones that were changed, so
	    		        // none stays on BattleTop or dimmed.
	    		        for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ ){
                            // 選択できないようにしていたレイヤーを戻す
		    		        target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
                            // 選択できるようにキャラのDIMを戻す
                            target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
                        }

                        m_State = STATE.END ;
                    }
                    break;

                // Update returns true on every call while the state is END, until Stop resets it.
                case STATE.END:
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
            // Passes 1 and 5000 to DefaultAttack as its draw and power-up values, with the leader
            // as the target and the hand as the draw type.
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
