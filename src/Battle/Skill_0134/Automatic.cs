/*
 * Automatic skill that lets the owner drop this card to raise the current attack card's power by
 * UP_PARAM, when that attacker contains the TARGET_CARD_CHARAID character. IsExecute captures the
 * attacker while the skill is idle. Start sends the playing side to a yes/no confirm and the other
 * side to wait for the answer in the log. Update then steps a state machine through confirm, drop
 * and power-up. The answer is written into PlayLogInfo so the other client can replay it through
 * CONNECT_WAITING, and Stop reverts the power-up only if it was applied.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0134
{
    public class Automatic : SkillBase
    {
        /// <summary>
        /// Update moves through these states. UP_WAITING and END both report completion, but only
        /// UP_WAITING means a power-up is active that Stop must remove.
        /// </summary>
        protected enum STATE
        {
            NONE,
            FADE,
            CONFIRM,
            CONFIRM_WAIT,
            THIS_DROP_IN,
            THIS_DROP,
            UP_PARAM,
            UP_WAITING,
            CONNECT_WAITING,
            CLOSE,
            END,
        };

        private enum SELECT_TYPE
        {
            NO  = 0,
            YES = 1,
        };

        public enum SKILL_PARAM_0134
        {
            /// <summary>
            /// Starts right after the shared parameter slots, so this skill's answer does not
            /// overwrite a base entry in PlayLogInfo.Param.
            /// </summary>
            SELECT_CONFIRM = SkillData.SKILL_PARAM_NUM,
        };

        private const string TARGET_CARD_CHARAID = "ミスター・サタン";
        /// <summary>
        /// The same amount is added by CommonFieldPowerUp and subtracted by CommonFieldPowerDown,
        /// so the two calls cancel out.
        /// </summary>
        private const int UP_PARAM = 10000;

        private STATE m_State;

        /// <summary>
        /// The attacker captured by IsExecute. The power-up, its removal and IsPowerUpTarget all
        /// use it.
        /// </summary>
        private CardInfo m_TargetCard;

        private Player m_CurrentPlayer;

        private BattleToDrop m_ThisToDrop = new BattleToDrop();

        public Automatic() { }

        public static SkillBase Create()
        {
            return new Automatic();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        /// <summary>
        /// True while the skill sits in the first state of either the local confirm path or the
        /// remote wait path.
        /// </summary>
        public override bool IsPlayEffect()
        {
            return m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Vector3.zero );
        }

        public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
        {
            // While idle, the skill is ready only if this card is in the character position and
            // the current attack card contains the target character. That attack card is then kept
            // as the target.
            if( m_State == STATE.NONE )
            {
                if( Info.Position != CardInfo.POSITION.CHARACTER )
                {
                    return false;
                }
                if( current_player.AttackCard == null || !CardTable.IsContainChar(current_player.AttackCard.CharaID, TARGET_CARD_CHARAID) )
                {
                    return false;
                }
                m_TargetCard = current_player.AttackCard;
                return true;
            }
            // Once running, the skill continues only while the battle phase still applies to the
            // captured target.
            if( !IsCurrentBattlePhase( state_info, current_player, m_TargetCard ))
            {
                return false;
            }
            return true;
        }

        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            m_CurrentPlayer = current_player;
            if( m_State == STATE.NONE )
            {
                // The playing side gets the confirm dialog; the other side waits for the choice to
                // arrive in the log.
                m_State = ( StateInfo.IsPlayPlayer() ? STATE.FADE : STATE.CONNECT_WAITING );
                return true;
            }
            else
            {
                // A Start call while the skill is already active resets it, removing any power-up,
                // and refuses.
                Stop();
                return false;
            }
        }

        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool    result  = false;
			
			switch (m_State) 
			{
				case STATE.FADE:
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
                    PlayLogInfo = new PlayLogInfo(StateInfo);
                    PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					m_State		= STATE.CONFIRM;
					break;

				case STATE.CONFIRM:
					// 確認テキスト表示
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Skill_Confirm" ));
					// 効果表示ウィンドウを表示
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
					// はい・いいえ表示
					Field.Instance.m_FieldUI.SetConfirmButtonActive( true );
					// 時計が止まっていたら
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true )
					{
						// 時計を動かす
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}

					// Red answers no: the NO choice is logged and the skill closes without
					// dropping or powering up. Both callbacks stop the clock and change the state
					// from outside Update.
					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() => {
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						PlayLogInfo.Param[(int)SKILL_PARAM_0134.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog( PlayLogInfo );
						m_State = STATE.CLOSE;
					});

					// Blue answers yes: the YES choice is logged and the drop flow begins on the
					// next update.
					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() => {
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						PlayLogInfo.Param[(int)SKILL_PARAM_0134.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
						PlayLog.Instance.AddLog( PlayLogInfo );
						m_State = STATE.THIS_DROP_IN;
					});
					// No case handles CONFIRM_WAIT, so Update keeps returning false until one of
					// the button callbacks changes the state.
					m_State = STATE.CONFIRM_WAIT;
                    break;

                case STATE.THIS_DROP_IN:
					// フェードアウトする
					Field.Instance.m_FieldUI.FadeOut();
					// The dialog is hidden before the drop starts. The drop flow receives this
					// card's index in the owner's character list.
					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					// ドロップ開始
					m_ThisToDrop.StartFlow( 
						false, 
						current_player.CharacterCard.IndexOf(Info), 
						StateInfo.IsBattleChange );
					m_State = STATE.THIS_DROP;
                    break;

                case STATE.THIS_DROP:
					// The power-up is held back until the drop flow reports it has finished.
					if( m_ThisToDrop.UpdateFlow( Info, current_player ) == true )
					{
						m_State = STATE.UP_PARAM;
					}
                    break;

                case STATE.UP_PARAM:
					// Uses m_CurrentPlayer saved in Start, the same player Stop later uses for the
					// power-down. UP_WAITING then counts as done for Update.
					CommonFieldPowerUp( m_CurrentPlayer, UP_PARAM, m_TargetCard.Card );
					m_State = STATE.UP_WAITING;
                    break;

                case STATE.CONNECT_WAITING:
					// ログに送信しておく(対人戦以外)
					if( Setting.Instance.m_IsPvp == false )
					{
						// Outside PvP, a log entry with a NO answer is added under
						// current_player's ID.
						PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
						log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						log.LogType = PlayLogInfo.TYPE.SKILL;
						log.Param[(int)SKILL_PARAM_0134.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog( log );
					}

					// 時計が止まっていたら
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true )
					{
						// 時計を動かす
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}

					// 相手のLOGがあるか
					PlayLogInfo target_log = PlayLog.Instance.GetLog();
					// Only a SKILL log settles the wait: YES replays the drop and power-up, any
					// other value ends the skill. A log of any other type stops the clock but
					// leaves the state unchanged.
					if( target_log != null )
					{
						// 時計を止める
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						if( target_log.LogType == PlayLogInfo.TYPE.SKILL )
						{
							PlayLogInfo = target_log;
							if( PlayLogInfo.Param[(int)SKILL_PARAM_0134.SELECT_CONFIRM] == (int)SELECT_TYPE.YES )
							{
								m_State = STATE.THIS_DROP_IN;
							}
							else
							{
								m_State = STATE.END;
							}
						}
					}
                    break;

				case STATE.CLOSE:
					// フェードアウトする
					Field.Instance.m_FieldUI.FadeOut( null, 0.2f );
					// After NO, a shorter fade is used and the skill goes straight to END, so Stop
					// has no power-up to revert.
					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					m_State = STATE.END;
					break;

                case STATE.UP_WAITING:
				case STATE.END:
					result = true;
                    break;
            }
            return result;
        }

        public override void Stop()
        {
            // Only UP_WAITING means the bonus was applied. Clearing the target afterwards stops
            // IsPowerUpTarget from matching a stale card.
            if( m_State == STATE.UP_WAITING )
            {
                CommonFieldPowerDown( m_CurrentPlayer, UP_PARAM, m_TargetCard.Card );
                m_TargetCard = null;
            }
            m_State = STATE.NONE;
        }

        public override bool IsPowerUpTarget( CardInfo info )
        {
            // Matches by UID, so it is true only for the captured attacker and false whenever no
            // target is held.
            if( m_TargetCard != null && m_TargetCard.UID == info.UID )
            {
                return true;
            }
            return false;
        }
    };
}
