/*
 * Plays the upgrade animation. Init calls the player's ChangeList on the two cards, trims the list
 * at the selected card's earlier position, moves the target to the upgrade position and parents it
 * under the selected card. Update is then polled each frame. It returns false until the selected
 * card has stopped moving and its upgrade effect has started, then true.
 */
using UnityEngine;


namespace Battle
{
	public partial class PhaseBase
	{
		//--------------------------------------------------------------------------
		/// <summary>
		/// 進化演出のフロー制御
		/// </summary>
		public class UpgradeEffectFlow
		{
			private const float EVOL_SWIPE_ROT = 180f;

			public enum STATE
			{
				NONE = 0,
				CARD_MOVE,
				EXEC_EFFECT,
				END,
			}
			
			private STATE m_State = STATE.NONE;
			private STATE m_NextState = STATE.NONE;
			/// <summary>
			/// SetState sets this and IsInit consumes it, so CARD_MOVE's setup runs once.
			/// </summary>
			protected bool m_IsInit;

			private Player m_SkillUser;
			private CardInfo m_SelectCardInfo;
			private CardInfo m_TargetCardInfo;
			private DefaultUpgrade m_UpgradeSkill;

			protected void SetState( STATE st )
			{
				m_IsInit = true;
				m_State = st;
			}
			
			protected bool IsInit()
			{
				bool is_init = m_IsInit;
				m_IsInit = false;
				return is_init;
			}

			//--------------------------------------------------------------------------

			/// <summary>
			/// 初期化
			/// </summary>
			public void Init( Player player, CardInfo selectCard, CardInfo targetCard )
			{
				m_SkillUser = player;
				m_SelectCardInfo = selectCard;
				m_TargetCardInfo = targetCard;

				m_SelectCardInfo.SetState( CardInfo.STATE.CONTROL, false );

				// The position is read before ChangeList, and the list at that position is what
				// gets trimmed.
				CardInfo.POSITION position = m_SelectCardInfo.Position;
				player.ChangeList( m_TargetCardInfo, m_SelectCardInfo ); // 進化なのでリストを変えておくだけ

				player.TrimListAndMove( player.GetCardList( position ), position );
				player.ToMoveUpgradePosition( m_TargetCardInfo );
				// Parenting makes the target card follow the selected card's transform from here
				// on.
				m_TargetCardInfo.Card.transform.parent = m_SelectCardInfo.Card.transform;
				m_TargetCardInfo.SetState( CardInfo.STATE.UPGRADE_ROOT, true );

				SetState( STATE.CARD_MOVE );
			}
			
			//--------------------------------------------------------------------------
			
			/// <summary>
			/// 処理中フラグの更新
			/// </summary>
			public bool Update( )
			{
				// ステートによって処理を分岐する
				switch( m_State )
				{
				case STATE.CARD_MOVE :

					// Both cards start moving on the first pass. Later passes wait for the
					// selected card alone.
					if( IsInit() )
					{
						m_SelectCardInfo.SetState( CardInfo.STATE.MOVE, true );
						m_TargetCardInfo.SetState( CardInfo.STATE.MOVE, true );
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
