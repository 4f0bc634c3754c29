/*
 * Runs a per-frame state machine that lays out the skill user's character and hand cards again,
 * waits for the selected card to stop moving, then plays its upgrade effect and finishes. Update
 * is polled repeatedly, returning false while work remains and true once END is reached.
 */
using UnityEngine;

namespace Battle
{
	public partial class PhaseBase
	{
		public partial class UnionEffectFlow
		{
			public enum STATE
			{
				NONE = 0,
				CARD_MOVE,
				EXEC_EFFECT,
				END,
			}
			
			//--------------------------------------------------------------------------

			/// <summary>
			/// 処理中フラグの更新
			/// </summary>
			public bool Update()
			{
				// ステートによって処理を分岐する
				switch( m_State )
				{
				case STATE.CARD_MOVE :

					// Setup runs on the pass where IsInit() is true, and later passes fall to the
					// wait below.
					if( IsInit() )
					{
						// 能力者
						for( int i = 0; i < m_SkillUser.CharacterCard.Count; i++ )
						{
							// Each card gets its slot and the list size, e.g. three cards get
							// PosIndex 0, 1, 2 and PosNum 3. MOVE is set so they animate there.
							m_SkillUser.CharacterCard[i].PosIndex = i;
							m_SkillUser.CharacterCard[i].PosNum = m_SkillUser.CharacterCard.Count;
							m_SkillUser.CharacterCard[i].SetState( CardInfo.STATE.CONTROL, false );
							m_SkillUser.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
							m_SkillUser.CharacterCard[i].SetState( CardInfo.STATE.SELECT, false );
						}
						// 手札
						for( int i = 0; i < m_SkillUser.HandCard.Count; i++ )
						{
							m_SkillUser.HandCard[i].PosIndex = i;
							m_SkillUser.HandCard[i].PosNum = m_SkillUser.HandCard.Count;
							m_SkillUser.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
							m_SkillUser.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
							m_SkillUser.HandCard[i].SetState( CardInfo.STATE.SELECT, false );
						}

					}
					else
					{
						// カードが移動終えるまで待つ
						if( m_SelectCardInfo.IsState( CardInfo.STATE.MOVE ) == true )break;

						m_SelectCardInfo.Card.SetUpgradeEffect( true );	// エフェクト再生
						SetFinish();									// 終了
					}

					break;

				case STATE.EXEC_EFFECT :

					// EXEC_EFFECT only finishes.
					SetFinish();								// 終了

					break;

				case STATE.END :

					return true;	// 処理終了
				}

				return false;
			}
			
			//--------------------------------------------------------------------------

			private void SetFinish()
			{
				SetState( STATE.END );
			}
		}
	}
}
