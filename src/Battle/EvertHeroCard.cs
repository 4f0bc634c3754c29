/*
 * Plays the flip of the current player's hero card when it switches evert state on or off, and
 * changes the battle music to match. StartFlow records the hero card and the requested state.
 * UpdateFlow's START step applies the state through SetEvert, starts the rotate and bounce tweens
 * and begins fading out the music. The rotation's completion callback moves the flow to MOVE_COMP.
 * UpdateFlow then finishes the card and, in END, swaps the music track and returns true.
 */
using UnityEngine;

namespace Battle
{
	//ヒーローを召喚する演出　（進化になる状態へ　or　戻す演出）
	public class EvertHeroCard : SkillFlowBase
	{
		public EvertHeroCard() { }

		enum STATE
		{
			NONE,
			START,
			WAIT,
			MOVE_COMP,
			END
		}
		STATE m_State = STATE.NONE;

		const float ROTATE_TIME = 0.5f;

		Player m_CurrentPlayer;
		Defines.PLAYER m_PlayerType;
		Card m_Card;
		CardInfo m_CardInfo;
		CardInfo.STATE m_EvertState;
		/// <summary>
		/// True when the evert state is being switched on, false when it is being switched back.
		/// </summary>
		bool m_IsEnable;

		float m_WaitTime;

		public void StartFlow(Player current_player, Defines.PLAYER player_type, CardInfo info, CardInfo.STATE evert_state, bool is_enable )
		{
			m_CurrentPlayer = current_player;
			m_PlayerType = player_type;
			m_Card = m_CurrentPlayer.HeroCard.Card;
			m_CardInfo = info;
			m_EvertState = evert_state;
			m_IsEnable = is_enable;
			m_State = STATE.START;
		}

		public bool UpdateFlow(Player current_player, Player target_player)
		{
			bool is_update_ok = false;

			switch(m_State)
			{
				case STATE.START:
					m_CurrentPlayer.SetEvert( m_EvertState, m_IsEnable );
					// Existing tweens on the card are cancelled first so earlier rotations or
					// moves do not fight the new ones.
					LeanTween.cancel( m_Card.gameObject );
					// Rotates half a turn around the local up axis, with the direction mirrored
					// for P1. While the rotation plays the state is WAIT, which has no case, so
					// nothing happens until the callback sets MOVE_COMP.
					LTDescr tween = LeanTween.rotateAroundLocal( m_Card.gameObject, Vector3.up, (m_PlayerType == Defines.PLAYER.P1) ? -180 : 180, ROTATE_TIME ).setEase( LeanTweenType.easeOutExpo ).setOnComplete( () => {
						m_State = STATE.MOVE_COMP;
						m_WaitTime= Time.realtimeSinceStartup;
					});


					//EnableEvert
					{
						Vector3 move_pos = m_Card.transform.position;
						// The card is pushed 40 units along its forward axis, backward when
						// enabling, over 0.25 s and brought back in a second 0.25 s tween. The two
						// tweens together match the 0.5 s rotation.
						Vector3 move_offset = m_Card.transform.forward*40;
						if( m_IsEnable ) { move_offset *= -1.0f; }
						DSM.Play("SE","69_CardFly");
						m_Card.SetMoveTween( move_pos + move_offset, 0.25f, 0.0f, false );
						m_Card.SetMoveTween( move_pos, 0.25f, 0.25f, false );
					}

					//BGM
					if( m_IsEnable )
					{
						//変身
						if( !target_player.HeroCard.IsEvert() )
						{
							//発動者の進化ヒーローのみ覚醒BGMに変更
							DSM.FadeOutSlot( 0.75f, Setting.Instance.m_BattleBgmPlayID );
						}
					}
					else
					{
						//戻る
						if( !current_player.HeroCard.IsEvert() && !target_player.HeroCard.IsEvert() )
						{
							DSM.FadeOutSlot( 0.75f, Setting.Instance.m_BattleBgmPlayID );
						}
					}

					m_State = STATE.WAIT;
					break;

				case STATE.MOVE_COMP:
					m_Card.ChangeCooperation( m_IsEnable );
					m_CardInfo.SetState( CardInfo.STATE.CONTROL, false );
					m_Card.GetCardInfo(false).SetState( CardInfo.STATE.CONTROL, false );
					{
						m_Card.SetSortingLayer( "Card" );
					}
					m_State = STATE.END;
					break;

				case STATE.END:
					// Holds the music change until real time has advanced past the moment the
					// rotation finished.
					if( (Time.realtimeSinceStartup - m_WaitTime) <= 0.00f ) { break; }
				
					//BGM
					if( m_IsEnable )
					{
						//変身
						if( !target_player.HeroCard.IsEvert() )
						{
							//発動者の進化ヒーローのみ覚醒BGMに変更
							DSM.Stop( Setting.Instance.m_BattleBgmPlayID );
							Setting.Instance.m_BattleBgmPlayID = DSM.Play( "BGM", "48_kakuseiBGM" );
							DSM.FadeInSlot( 1.00f, Setting.Instance.m_BattleBgmPlayID );
							Setting.Instance.m_IsEvolutionBgm = true;
							Field.Instance.SetCooperationAfterAnim(true);
						}
					}
					else
					{
						//戻る
						if( !current_player.HeroCard.IsEvert() && !target_player.HeroCard.IsEvert() )
						{
							//元の通常曲に戻す
							DSM.Stop( Setting.Instance.m_BattleBgmPlayID );
							Setting.Instance.m_BattleBgmPlayID = DSM.PlayLoopOnly( "BGM", "01_battle01" );
							DSM.FadeInSlot( 1.00f, Setting.Instance.m_BattleBgmPlayID );
							Setting.Instance.m_IsEvolutionBgm = false;
							Field.Instance.SetCooperationAfterAnim(false);
						}
					}

					is_update_ok = true;
					break;
			}

			return is_update_ok;
		}
	}
}
