/*
 * Defines skill 0598, which has two parts. The first is an activated main-phase skill: the player
 * picks one energy card through EnergyToDrop and then breaks an opposing character of Cost 3 or
 * less. The second is an Attack that replaces DefaultAttack's draw step: it reveals the top deck
 * card, and only moves that card to the hand and allows the power-up when the card's Color equals
 * a fixed code. The activated skill is a state machine. Start sets ENERGY_TO_DROP_IN, where the
 * next Update configures and starts the energy flow. ENERGY_TO_DROP waits for that flow, logs the
 * chosen energy and marks the targets. CHARA_BREAK runs TargetCharaToBreak, FADEOUT restores every
 * character, and END reports completion. Selections are written to PlayLogInfo while recording and
 * replayed from it otherwise.
 */
using UnityEngine;

namespace Battle.Skill_0598
{
    public class Activated : SkillBase
    {
        public enum SKILL_PARAM_0598
        {
            /// <summary>
            /// Number of energy cards chosen; the indices follow it in consecutive Param slots
            /// starting at SELECT_ENERGY_INDEX.
            /// </summary>
            SELECT_ENERGY_NUM = PlayLog.SKILL_PARAM_COMMON_3,         // 選択したエネルギーの枚数
            /// <summary>
            /// First of num consecutive slots; with num 1, only this slot is used.
            /// </summary>
            SELECT_ENERGY_INDEX = PlayLog.SKILL_PARAM_COMMON_4,           // 対象にしたエネルギーのindex
            /// <summary>
            /// Chosen character index, or -1 when no character had a low enough Cost.
            /// </summary>
            SELECT_CHARACTER_INDEX = PlayLog.SKILL_PARAM_COMMON_5,     // 対象にしたキャラクターのindex
        }

        private enum STATE
        {
            NONE,                   // なし
            /// <summary>
            /// Set by Start; the first Update in this state sets up and launches the energy flow,
            /// then moves to ENERGY_TO_DROP.
            /// </summary>
            ENERGY_TO_DROP_IN,      // ドロップ選択開始
            ENERGY_TO_DROP,         // ドロップ選択中
            CHARA_BREAK,        // カードを破壊
            FADEOUT,
            END,                    // 終了
        }
        /// <summary>
        /// IsRunning returns false only in NONE.
        /// </summary>
        private STATE m_State = STATE.NONE;

        /// <summary>
        /// Turn recorded when activation was allowed; while the skill is not NONE, IsExecute
        /// refuses a second activation in that turn.
        /// </summary>
        private int m_ExecTurn = 0;
        /// <summary>
        /// Number of energy cards the player must choose when playing live (the NUM_NEED selection
        /// type).
        /// </summary>
        private const    int SELECT_ENERGY_NUM   = 1;
        /// <summary>
        /// Highest Cost a selectable character may have: characters of Cost 3 or less qualify, and
        /// Cost 4 or more are dimmed.
        /// </summary>
        private const    int LEVEL_BORDER        = 3 ;

        // 選択が必要なフローのラッパーを保持
        private EnergyToDrop    m_EnergyToDrop = new EnergyToDrop();
        /// <summary>
        /// Its m_SelectCharaIndex[0] carries the character choice in on replay and out when
        /// recording.
        /// </summary>
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

		public Activated(){
		}

		/// <summary>
		/// Hides the base factory so that this namespace yields an Activated instance.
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
        /// Always false, so the caller is never asked to play the skill effect for this skill.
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
        /// When idle, activation needs the skill enabled, the MAIN phase, the current player's turn
        /// and at least one energy card; each failed check returns through SetReady(false). When
        /// not idle, a call in the m_ExecTurn turn is refused, and a call in any other turn returns
        /// true.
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
                // エナジーが1枚もない
                if( current_player.EnergyCard.Count < 1 ){
                    return SetReady( false );
                }

                // Saved before SetReady(true), so the same-turn guard in the else branch can apply
                // once the skill is running.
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

            // Only stores the log and switches state; the energy flow is configured and started by
            // the next Update call.
            if( m_State == STATE.NONE ){
                this.PlayLogInfo = log ;
                // ドロップ選択開始
                m_State = STATE.ENERGY_TO_DROP_IN;

                SetReady( false );
                return true;
            }

            // 止める
            Stop();

            // Reached when Start is called outside NONE: the skill has been stopped back to NONE,
            // and nothing was started.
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
                case STATE.ENERGY_TO_DROP_IN:
                    // Called before either branch, so the setup below starts from a cleared type.
                    m_EnergyToDrop.TypeClear();
                    // When recording, the player must pick exactly SELECT_ENERGY_NUM cards. On
                    // replay, the logged count and indices are loaded instead; for example, a
                    // logged count of 1 adds only Param[SELECT_ENERGY_INDEX].
                    bool playlog = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );
                    if( playlog == true ){
                        m_EnergyToDrop.SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.NUM_NEED );
                        m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM ;
                    }
                    else {
                        int num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0598.SELECT_ENERGY_NUM];
                        m_EnergyToDrop.m_SelectNum = num;
                        for( int i = 0; i < num; ++i ){
                            m_EnergyToDrop.AddSelectIndex( this.PlayLogInfo.Param[(int)SKILL_PARAM_0598.SELECT_ENERGY_INDEX+i] );
                        }
                    }

                    // ドロップ時の選択中のFlowを起動
                    m_EnergyToDrop.StartFlow( playlog, current_player, target_player );

                    // 状態遷移を ENERGY_TO_DROP にして抜ける
                    m_State = STATE.ENERGY_TO_DROP;
                    // The energy flow is now running, and the next Update polls it in
                    // ENERGY_TO_DROP.
                    break;

                case STATE.ENERGY_TO_DROP:
                    // Waits for the energy flow. Once it is done and the log is being recorded,
                    // the count and each index are copied into the log slots in order.
                    if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info )==true ){

                        // The variable declared in the previous case is shared by the whole switch
                        // but not assigned on this path, so it is set again here.
                        playlog = PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo );
                        if( playlog == true ){
                            int num = m_EnergyToDrop.m_SelectNum ;
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0598.SELECT_ENERGY_NUM] = num;
                            for( int i=0; i < num; ++i ){
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0598.SELECT_ENERGY_INDEX+i] = m_EnergyToDrop.m_SelectIndex[i];
                            }
                        }

                        // Counts characters with Cost <= 3. For example, costs 2, 3 and 5 give
                        // targetnum 2: two cards are lifted to BattleTop and one is dimmed.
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
                            if( playlog == false ){
                                m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0598.SELECT_CHARACTER_INDEX];
                            }
                            // フローのスタート
                            Field.Instance.m_FieldUI.FadeIn( 0.4f );
                            // Starts the break flow with a count of 1 and moves to CHARA_BREAK.
                            m_TargetCharaToBreak.StartFlow(playlog, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
                            m_State = STATE.CHARA_BREAK;
                        }
                        else {
                            // With no eligible target, -1 is logged, DIM is cleared on every
                            // character, and the state jumps to END without FADEOUT. No layer was
                            // raised in this case, so none needs restoring.
                            if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0598.SELECT_CHARACTER_INDEX ] = -1;
                                // ライフ数・選択対象で条件を満たさなかったことをログに格納
                                PlayLog.Instance.AddLog( this.PlayLogInfo );
                            }
                            for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ ){
                                // 選択できるようにキャラのDIMを戻す
                                target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
                            }
                            m_State = STATE.END;
                        }
                    }
                    break;

		        case STATE.CHARA_BREAK:
                    // フローを進める
                    if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player )==true ){
                        // When the break flow ends, the choice is stored and the entry is added;
                        // the energy slots were filled earlier in ENERGY_TO_DROP.
                        if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) == true ){
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0598.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                            PlayLog.Instance.AddLog( this.PlayLogInfo );
                        }
                        // カードのフェードアウト
				        Field.Instance.m_FieldUI.FadeOut( null , 0.0f );
                        // The FADEOUT state waits for the fade started just above to finish.
                        m_State = STATE.FADEOUT;
                    }
                    break;

                case STATE.FADEOUT:
                    // カードのフェードアウト終了後
    			    if( Field.Instance.m_FieldUI.IsFadeActive() == false ){
	    		        // Resets layer and DIM on every opposing character, not only the ones
	    		        // changed in ENERGY_TO_DROP.
	    		        for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ ){
                            // 選択できないようにしていたレイヤーを戻す
		    		        target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
                            // 選択できるようにキャラのDIMを戻す
                            target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
                        }

                        m_State = STATE.END ;
                    }
                    break;

                // Stays in END, returning true on each call, until Stop resets the state.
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
    /// <summary>
    /// Uses DefaultAttack's parameters but overrides Update for the DRAW, MOVE_WAIT and UP states.
    /// </summary>
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;
        /// <summary>
        /// Power-up amount of 10000; it is applied in UP only when m_UpFlag was set by the revealed
        /// card.
        /// </summary>
        private const int POWER_UP_PARAM = 10000;

        /// <summary>
        /// Time.time when the reveal tweens started; MOVE_WAIT continues once more than one second
        /// has passed.
        /// </summary>
        private float   m_WaitTime = 0.0f;
        /// <summary>
        /// Top deck card being revealed, kept between the DRAW and MOVE_WAIT states.
        /// </summary>
        private Card    m_DrawingCard = null;

		public Attack(){
		}

		public static new SkillBase Create()
		{
			Attack skill = new Attack();
            // Passes 1 and 10000 as the draw and power-up values, with the leader as the target
            // and the hand as the draw type.
            skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
            return skill;
		}

	    /// <summary>
	    /// Moves m_DefState from DRAW to MOVE_WAIT to UP. It returns true once, on the call that
	    /// leaves UP for UP_WAITING; any state not handled here returns false.
	    /// </summary>
	    public override bool Update(PhaseBase phase, Player current_player, Player target_player)
	    {
            bool ret = false;

            switch( m_DefState ){
                case DEF_STATE.DRAW:
                    {
                        //カードの情報を取得
                        System.Collections.Generic.List<CardInfo> deck = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
                        // Takes the first entry of the DECK list; an empty list makes deck[0]
                        // throw an ArgumentOutOfRangeException.
                        m_DrawingCard = deck[0].Card;

                        // CONTROL is set on the card while the tweens run and is cleared again in
                        // MOVE_WAIT.
                        m_DrawingCard.Info.SetState(CardInfo.STATE.CONTROL,true);

                        //カードの処理
				        m_DrawingCard.SetMoveTween( new Vector3(0f , 0f , -300.0f) , 0.5f , 0.0f , false , null );
                        m_DrawingCard.SetRotateTween( new Vector3( 0.0f, 0.0f, 0.0f ) , 0.5f , 0.0f , false , null );
				        m_DrawingCard.SetScaleTween( new Vector3( 1.0f, 1.0f, 1.0f ) , 0.5f , 0.0f , null );

                        // Starts the wait; DRAW runs only once per draw because the state changes
                        // immediately.
                        m_WaitTime = Time.time;
                        m_DefState = DEF_STATE.MOVE_WAIT;
                    }
                    break;

                case DEF_STATE.MOVE_WAIT:
                    {
                        //１秒待つ
                        if( (Time.time - m_WaitTime) > 1.0f ){
                            // m_UpFlag is true only when the card's Color string equals "3". It
                            // decides both whether the card goes to the hand here and whether UP
                            // applies the power-up.
                            m_UpFlag = (m_DrawingCard.Info.Color == "3")? true : false;

                            if( m_UpFlag ){
                                // For a matching card: it is set to HAND and appended to the hand
                                // list, and then every hand card and every DECK card gets a fresh
                                // PosIndex and PosNum and is set to MOVE.
                                m_DrawingCard.Info.Position = CardInfo.POSITION.HAND;

                                m_DrawingCard.Info.SetState(CardInfo.STATE.CONTROL,false);
                                m_DrawingCard.Info.SetState(CardInfo.STATE.MOVE,true);
                                current_player.AppendList( current_player.HandCard, m_DrawingCard.Info );

                                // Renumbers the hand from 0 to Count-1. For example, with 4 cards
                                // after the append, PosIndex runs from 0 to 3 and every PosNum is
                                // 4.
                                for (int i=0; i < current_player.HandCard.Count; ++i) {
    		                        current_player.HandCard[i].PosIndex = i;
		                            current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                                    current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL,false);
                                    current_player.HandCard[i].SetState(CardInfo.STATE.MOVE,true);
                                }

                                // The DECK list is fetched again here and renumbered the same way
                                // as the hand.
                                System.Collections.Generic.List<CardInfo> deck = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
                                for (int i=0; i < deck.Count; ++i) {
    		                        deck[i].PosIndex = i;
		                            deck[i].PosNum = deck.Count;
                                    deck[i].SetState(CardInfo.STATE.CONTROL,false);
                                    deck[i].SetState(CardInfo.STATE.MOVE,true);
                                }

                                // Refreshes the deck count display for this player; a deck-out
                                // check follows.
                                Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType );

                                // デッキアウトチェック
                                phase.CheckDeckOut( current_player, target_player );

                            }else{
                                // For a non-matching card: it is only released from CONTROL and
                                // set to MOVE. Its Position and the hand list stay as they were,
                                // and no deck-out check runs.
                                m_DrawingCard.Info.SetState(CardInfo.STATE.CONTROL,false);
                                m_DrawingCard.Info.SetState(CardInfo.STATE.MOVE,true);
                                Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType );
                            }

                            // Both branches move on to UP.
                            m_DefState = DEF_STATE.UP;
                        }
                    }
                    break;

                case DEF_STATE.UP:
                    // The power-up uses m_UpParam only if it is positive and the card matched; in
                    // either case this step returns true.
                    if( m_UpParam > 0 && m_UpFlag ){
                        CommonFieldPowerUp( aip, m_UpParam );
                    }
	                ret = true;
                    m_DefState = DEF_STATE.UP_WAITING;
                    break;
            }

	        return ret;
	    }
    }
}
