/*
 * Runs a bullet skill that discards all of the owner's energy cards to the drop pile and then
 * draws that many cards from the deck to hand. It applies only when the hero SysID matches
 * TARGET_SYS_ID. IsExecute arms the skill, Start caches the owner and enters IN, and Update runs
 * IN, ENERGY_TO_DROP, DECK_DRAW and END. With no energy, the skill goes straight to END and
 * nothing is drawn.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0590
{
	//ッ「[ONE'sTwilight]ＮＡＮＡ　ＬＶ６-２」
	public class Bullet : DefaultBullet
	{
		//ステートタイプ.
		enum STATE
		{
			NONE = 0,
			BULLET_PLACE = 1,
			BULLET_EXEC = 2,
			IN = 3,
			ENERGY_TO_DROP = 4,
			DECK_DRAW = 5,
			END = 6,
		}
		STATE m_State = STATE.NONE;
		
		readonly string TARGET_SYS_ID = "570";
		
		/// <summary>
		/// Assigned only in Start, so IsSkillExecute depends on Start having run first, because it
		/// reads the hero through this field.
		/// </summary>
		Player m_CurrentPlayer;
		
		EnergyToDrop m_EnergyToDrop = new EnergyToDrop();
		DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();
		
		//生成
		public static SkillBase Create()
		{
			return	new Bullet();
		}
		
		//侵入を置けるかチェック.
		protected override bool IsSkillExecute()
		{
			//キャラクターにいるか.
			if( IsBulletSkill( StateInfo ) == false )
			{
				return false;
			}
			
			//戦場優愛LV6　SysIDなものか
			if( m_CurrentPlayer.HeroCard.SysID != TARGET_SYS_ID )
			{
				return false;
			}
			
			return true;
		}
		
		//演出再生ができる状態かチェック.
		protected override bool IsPlayEffectState()
		{
			if( m_State == STATE.IN )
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
				if( IsBulletSkill( state_info  ) == false )
				{
					return false;
				}
				
				// Arming happens inside IsExecute, and later calls keep returning true until Start
				// advances the state.
				m_State = STATE.BULLET_EXEC;
				
				return true;
			}
			else
			if( m_State == STATE.BULLET_EXEC )
			{
				return true;
			}
			
			return false;
		}
		
		//フェイズ処理
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			
			if( m_State == STATE.BULLET_EXEC )
			{
				m_State = STATE.IN;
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
			case STATE.IN:
				{
					//エナジーがあるか
					if( current_player.EnergyCard.Count > 0 )
					{
						//Energyを全て破棄する。
						m_EnergyToDrop.TypeClear();

						// Every energy card is preselected by its PosIndex, so no player choice is
						// involved, and StartFlow is called with false.
						m_EnergyToDrop.m_SelectNum = current_player.EnergyCard.Count;
						for( int i = 0; i < current_player.EnergyCard.Count; i++ )
						{
							m_EnergyToDrop.AddSelectIndex( current_player.EnergyCard[i].PosIndex );
						}
						
						m_EnergyToDrop.StartFlow( false, current_player, target_player, false );
						m_State = STATE.ENERGY_TO_DROP;
					}
					else
					{
						m_State = STATE.END;
					}
				}
				break;
			case STATE.ENERGY_TO_DROP:
				{
					//ドロップしたエナジーの枚数分、デッキからドローする
					if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) == true )
					{
						// The draw count reuses the drop count: dropping 3 energy cards draws 3
						// cards.
						m_DeckDrawToHand.StartFlow( m_EnergyToDrop.m_SelectNum );
						m_State = STATE.DECK_DRAW;
					}
				}
				break;
			case STATE.DECK_DRAW:
				{
					//デッキドロー
					if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ) == true )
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
			//アクティブに切り替え.
			m_State = STATE.END;
		}
		
		//フェイズの初期化処理
		public override void Reset()
		{
			m_State = STATE.NONE;
		}
	}
}
