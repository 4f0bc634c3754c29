/*
 * Defines skill 0600 and a matching Attack. The activated skill is a main-phase skill used from
 * the HERO position. It runs a HandToDrop flow, lets the player break an opposing character of
 * Cost 3 or less, and, when the current player has 2 or fewer life cards, lets them break one more
 * opposing character of any Cost. The Attack only passes constants to its base. Update walks FADE,
 * HAND_DROP, CHARA_BREAK, ONE_MORE_CHECK, ONE_MORE_BREAK and END, and it reaches ONE_MORE_CHECK
 * whether or not the first break had a target. Two TargetCharaToBreak instances keep the first and
 * the extra choice apart. All choices share one PlayLogInfo entry, which is added once, at the end
 * of whichever path runs.
 */
using UnityEngine;

namespace Battle.Skill_0600
{
    public class Activated : SkillBase
    {
        public enum SKILL_PARAM_0600
        {
            /// <summary>
            /// Index of the card chosen in the hand flow.
            /// </summary>
            SELECT_HAND_INDEX = PlayLog.SKILL_PARAM_COMMON_3,             // 対象にしたカードのindex
            /// <summary>
            /// Index of the first character broken; it is written only if the first break flow
            /// runs.
            /// </summary>
            SELECT_CHARACTER_INDEX = PlayLog.SKILL_PARAM_COMMON_4,     // 対象にしたキャラクターのindex
            /// <summary>
            /// Index of the extra character broken, or -1 when life was low enough but no character
            /// was there.
            /// </summary>
            SELECT_ONE_MORE_CHARA_INDEX = PlayLog.SKILL_PARAM_COMMON_5,     // ライフ2以下の場合の追加でブレイクするキャラクター
        }

        private enum STATE
        {
            NONE,           // なし
            FADE,           // フェード
            HAND_DROP,      // ドロップ
            CHARA_BREAK,    // カードを破壊
            /// <summary>
            /// Reached after the first break, or directly from HAND_DROP when no character had Cost
            /// &lt;= 3.
            /// </summary>
            ONE_MORE_CHECK, // ライフ2以下なら追加で破壊するフローの分岐
            ONE_MORE_BREAK, // カードを破壊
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
        /// Highest Cost for the first target: Cost 3 or less is selectable, and higher costs are
        /// dimmed.
        /// </summary>
        private const int LEVEL_BORDER = 3 ;
        /// <summary>
        /// The extra break happens when LifeCard.Count is at most this value; for example, 2 life
        /// cards qualify and 3 do not.
        /// </summary>
        private const int LIFE_BORDER = 2 ;

        // 選択が必要なフローのラッパーを保持
        private HandToDrop      m_HandToDrop      = new HandToDrop();
        // フェードインあり
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();
        // フェードなしBreak
        private TargetCharaToBreak m_OneMoreCharaToBreak = new TargetCharaToBreak();

		public Activated(){
		}

		public static new SkillBase Create()
		{
			return new Activated();
		}

        public override Battle.SkillBase.SKILL_TYPE GetSkillType(){
            // Declared ACTIVATED_MAIN, which matches the MAIN-only phase check in IsExecute.
            return Battle.SkillBase.SKILL_TYPE.ACTIVATED_MAIN;
        }

        // スキルエフェクト
        public override void PlaySkillEffect(){
            EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
        }

        public override bool IsPlayEffect(){
            // True only in FADE, between Start and the first Update.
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
        /// When idle, activation needs the skill enabled, the MAIN phase, the current player's
        /// turn, the card in the HERO position and at least one hand card. When running, a call in
        /// the same turn is refused, and a call in any other turn returns true.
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
                    // On replay, the logged hand index is loaded into the flow, and TargetType is
                    // set to NONE before the flow starts.
                    bool playlog = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );
                    if( playlog == false ){
                        m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0600.SELECT_HAND_INDEX];
                    }
			        m_HandToDrop.TargetType = HandToDrop.TARGET.NONE ;

                    // フェードイン
                    Field.Instance.m_FieldUI.FadeIn( 0.4f );

                    // フローのスタート
			        m_HandToDrop.StartFlow( playlog );

                    // 状態遷移を HAND_DROP にして抜ける
                    m_State = STATE.HAND_DROP;
                    break;

                case STATE.HAND_DROP:
                    // Once the hand flow finishes, the hand index is stored while recording; the
                    // entry is added later.
                    if( m_HandToDrop.UpdateFlow( Info, current_player )==true ){
                        if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                            // 捨てたカードのindexをログに格納
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0600.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex ;
                        }


                        // Counts characters with Cost <= 3. For example, costs 1, 3 and 6 give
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
                            // On replay, the logged first-target index is pushed into the first
                            // break flow.
                            playlog = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );
                            if( playlog == false ){
                                m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0600.SELECT_CHARACTER_INDEX];
                            }

                            // フローのスタート
                            m_TargetCharaToBreak.StartFlow(playlog, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                            // The first break flow was started with a count of 1; CHARA_BREAK
                            // polls it.
                            m_State = STATE.CHARA_BREAK;
                        }
                        else {
                            // With no eligible first target, the state goes straight to the life
                            // check, and the first-target slot is not written.
                            m_State = STATE.ONE_MORE_CHECK;
                        }
                    }
                    break;

		        case STATE.CHARA_BREAK:
                    // フローを進める
                    if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player )==true ){
                        if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                            // Stores the first choice without adding the entry; the single AddLog
                            // happens in ONE_MORE_CHECK or ONE_MORE_BREAK.
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0600.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0]; 
                        }
                        m_State = STATE.ONE_MORE_CHECK;
                    }
                    break;

                case STATE.ONE_MORE_CHECK:
                    // The extra break depends only on the current player's life count, not on the
                    // result of the first break.
                    if( current_player.LifeCard.Count <= LIFE_BORDER ){
                        // Lifts every opposing character to BattleTop and clears DIM, including
                        // characters dimmed in HAND_DROP for having Cost above 3. As a result,
                        // targetnum ends equal to CharacterCard.Count.
                        int targetnum = 0;
	                    for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ ){
                            // 対象キャラのレイヤーを変更し
		                    target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
                            // マスク(選択不可)を戻す 
			                target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
                            ++targetnum;
                        }

                        // 選択対象となるカードがある場合
                        if( targetnum > 0 ){
                            // On replay, the logged extra index is pushed into the second break
                            // flow.
                            playlog = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );
                            if( playlog == false ){
                                m_OneMoreCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0600.SELECT_ONE_MORE_CHARA_INDEX];
                            }

                            // フローのスタート
                            m_OneMoreCharaToBreak.StartFlow(playlog, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                            // The second flow was started with the same arguments as the first;
                            // ONE_MORE_BREAK polls it.
                            m_State = STATE.ONE_MORE_BREAK;
                        }
                        else {
                            if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                                // This -1 goes into the extra-target slot, not the first-target
                                // slot.
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0600.SELECT_ONE_MORE_CHARA_INDEX ] = -1;
                                // ライフ数・選択対象で条件を満たさなかったことをログに格納
                                PlayLog.Instance.AddLog( this.PlayLogInfo );
                            }
                            // フェードアウト
				            Field.Instance.m_FieldUI.FadeOut( null , 0.0f );
                            m_State = STATE.END;
                        }
                    } 
                    else {
                        // When life is above the border, the entry is added with the extra slot
                        // left unwritten, and the field fades out.
                        if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                            PlayLog.Instance.AddLog( this.PlayLogInfo );
                        }
                        // フェードアウト
				        Field.Instance.m_FieldUI.FadeOut( null , 0.0f );
                        m_State = STATE.END;
                    }
                    break;

		        case STATE.ONE_MORE_BREAK:
                    // フローを進める
                    if( m_OneMoreCharaToBreak.UpdateFlow( Info, current_player, target_player )==true ){
                        if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0600.SELECT_ONE_MORE_CHARA_INDEX] = m_OneMoreCharaToBreak.m_SelectCharaIndex[0]; 
                            PlayLog.Instance.AddLog( this.PlayLogInfo );
                        }
                        // フェードアウト
				        Field.Instance.m_FieldUI.FadeOut( null , 0.0f );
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
}
