/*
 * Runs a place skill that moves one deck card to energy, and a second one when the opponent's life
 * count exceeds the owner's by at least LIFE_DIFF_BORDER. Start computes the life gap once and
 * stores the result in m_IsOneMoreDraw. Update loops DRAW_ENERGY and ONE_MORE_CHECK, and clearing
 * the flag before the second draw caps the loop at two draws. AlreadyDone jumps to END, while Stop
 * and Reset return to NONE.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0587
{
	//「速水 奏 LV4-2」
	public class Place : DefaultPlace
	{
		//ステートタイプ.
		enum STATE
		{
			NONE = 0,
			PLACE = 1,
			DRAW_ENERGY = 2,
			ONE_MORE_CHECK = 3,
			END,
		}
		STATE m_State = STATE.NONE;

		readonly int DRAW_NUM = 1;
		readonly int LIFE_DIFF_BORDER = 2;
		
		/// <summary>
		/// Stored by Start, but not read by this skill's own methods.
		/// </summary>
		Player m_CurrentPlayer;

		bool m_IsOneMoreDraw = false;
		DeckDrawToEnergy	m_DeckDrawToEnergy = new DeckDrawToEnergy();
		
		//生成
		public static SkillBase Create()
		{
			return	new Place();
		}
		
		//侵入を置けるかチェック.
		protected override bool IsSkillExecute()
		{
			//キャラクターにいるか.
			if( IsPlaceSkill( StateInfo ) == false )
			{
				return false;
			}

			return true;
		}
		
		//演出再生ができる状態かチェック.
		protected override bool IsPlayEffectState()
		{
			if( m_State == STATE.DRAW_ENERGY )
			{
				return true;
			}
			
			return false;
		}

		//対象フェイズで実行できる処理が存在するか
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			//実行できる状態なのか？
			if( m_State == STATE.NONE )
			{
				//条件式が合っているのか?
				if( IsPlaceSkill( state_info ) == false )
				{
					return false;
				}

				// Arming happens inside IsExecute, and later calls keep returning true until Start
				// advances the state.
				m_State = STATE.PLACE;
				
				return true;
			}
			else
			if( m_State == STATE.PLACE )
			{
				return true;
			}
			
			return false;
		}

		//フェイズ処理
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			
			if( m_State == STATE.PLACE )
			{
				//2枚以上差
				int life_diff = target_player.LifeCard.Count - current_player.LifeCard.Count;
				m_IsOneMoreDraw = ( life_diff >= LIFE_DIFF_BORDER );

				m_DeckDrawToEnergy.StartFlow( DRAW_NUM );
				m_State = STATE.DRAW_ENERGY;
				return true;
			}
			
			return false;
		}
		
		//更新処理
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;

			switch( m_State )
			{
			case STATE.DRAW_ENERGY:
				{
					//デッキドロー
					if( m_DeckDrawToEnergy.UpdateFlow( phase, current_player, target_player ) == true )
					{
						//２枚め行くか.
						m_State = STATE.ONE_MORE_CHECK;
					}
				}
				break;
			case STATE.ONE_MORE_CHECK:
				{
					//もう一枚引く
					if( m_IsOneMoreDraw == true )
					{
						//チェックを外す
						m_IsOneMoreDraw = false;

						m_DeckDrawToEnergy.StartFlow( DRAW_NUM );
						m_State = STATE.DRAW_ENERGY;
					}
					else
					{
						m_State = STATE.END;
					}
				}
				break;
			case STATE.END:
				{
					is_end = true;
				}
				break;
			default:
				break;
			}
			
			return is_end;
		}
		
		//処理を強制的に終了させたい場合.
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		
		//フェイズの初期化処理
		public override void Reset()
		{
			Stop();
		}
		
		//自身のフェイズを終了させる処理.
		public override void AlreadyDone()
		{
			m_State = STATE.END;
		}
	}
}
