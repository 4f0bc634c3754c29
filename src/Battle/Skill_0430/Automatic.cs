/*
 * Automatic skill that draws DRAW_NUM card through DeckDrawToHand when this card is in the
 * character area, the hero passes IsFeatureKami, and some opposing card is a power-down target of
 * the owner's hero or character skills. IsExecute arms it by moving NONE to EXEC_WAIT, Start
 * begins the draw, and Update waits for the draw flow before reaching EXEC. Outside NONE and
 * EXEC_WAIT, IsExecute returns true only at the end of the turn, and Start then calls Stop to go
 * back to NONE. This keeps the skill from being armed again until that end-of-turn pass.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Battle.Skill_0430
{
	/*
	 [自] このカードがキャラエリアにいて、あなたのヒーローが[神]で、
	 あなたのスキルでパワーを下げられる相手のカードがある時、山札からカードを１枚引く。
	*/

	public class Automatic : SkillBase
	{
		const int DRAW_NUM	= 1;

		//---------------------------------------------------
		// 変数
		//---------------------------------------------------
		enum STATE 
		{
			NONE = 0,
			EXEC_WAIT,
			DRAW,
			HAND_MOVE,
			EXEC,
		};
		STATE		m_State;
		int 		m_ExecTurn;
		DeckDrawToHand		m_DeckDrawToHand = new DeckDrawToHand();

		//--------------------------------------------------
		//--------------------------------------------------
		public Automatic()
		{
		}

		//--------------------------------------------------
		//--------------------------------------------------
		public static SkillBase Create()
		{
			return new Automatic();
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		//--------------------------------------------------------
		//--------------------------------------------------------
		public override bool IsPlayEffect()
		{
			// The effect is requested only while the draw is in progress.
			return ( m_State == STATE.DRAW );
		}

		//--------------------------------------------------------
		//--------------------------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject );
		}
		
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( Info.Position != CardInfo.POSITION.CHARACTER )
				{
					return false;
				}

				if( !CardTable.IsFeatureKami( current_player.HeroCard.FeatureID ) )
				{
					return false;
				}
				//相手のパワーを下げるスキルの対象がいる
				if( !IsTargetPowerDownBattleArea( current_player, target_player ) )
				{
					return false;
				}

				m_ExecTurn = state_info.Turn;
				m_State = STATE.EXEC_WAIT;
				return true;
			}
			else if(m_State == STATE.EXEC_WAIT)
			{
				return true;
			}

			// Reached in DRAW or EXEC: only the end of the turn lets Start reset the skill.
			if( !IsEndTurn( state_info ) ) return false;
			return true;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.EXEC_WAIT )
			{
				m_State = STATE.DRAW;
				m_DeckDrawToHand.StartFlow( DRAW_NUM );
				return true;
			}
			else
			{
				// Start in any state but EXEC_WAIT only resets to NONE and returns false.
				Stop();
			}

			return false;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool end = false;

			switch( m_State )
			{
				case STATE.DRAW:
				{
					// UpdateFlow returns true when the draw has finished; until then the state
					// stays DRAW.
					if( m_DeckDrawToHand.UpdateFlow( phase , current_player, target_player ) )
					{
						m_State = STATE.EXEC;
					}
				}
				break;
				
				case STATE.EXEC: 
					end = true;
					break;
			}


			return end;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override void Reset()
		{
			Stop();
		}

		//----------------------------------------------------------
		/// <summary>
		/// 相手のエリアに自分のスキルでパワーを下げる対象のカードがあるか
		/// </summary>
		/// <returns>
		/// trueならあり
		/// </returns>
		//----------------------------------------------------------
		bool IsTargetPowerDownBattleArea(Player current_player,Player target_player)
		{
			// Checks the opponent's character, drop and energy lists in that order and stops at
			// the first hit.
			if( IsTargetSkillPowerDown(target_player.CharacterCard , current_player) )
			{
				return true;
			}
			if( IsTargetSkillPowerDown( target_player.DropCard, current_player ) )
			{
				return true;
			}
			if( IsTargetSkillPowerDown( target_player.EnergyCard, current_player ) )
			{
				return true;
			}
			return false;
		}
		//----------------------------------------------------------
		//返却値	trueなら対象あり
		//引数		cardlist		カードリスト
		//			skill_player	所持スキルプレイヤー
		//注釈			指定したカードリストにパワーダウンの対象があるかチェックする
		//----------------------------------------------------------
		bool IsTargetSkillPowerDown( List<CardInfo>card_list,Player skill_player  )
		{
			// For each card, every skill on the owner's hero and then on each owner's character is
			// asked; for example, 3 opposing cards and 4 skills in total make at most 12 calls. An
			// empty list returns false.
			foreach( CardInfo card in card_list )
			{
				//ヒーローの対象だけ
				foreach( SkillBase skill in skill_player.HeroCard.SkillList )
				{
					if( skill.IsPowerDownTarget( card ) )
					{
						return true;
					}				
				}
				//キャラの対象
				for ( int chara_num = 0 ; chara_num < skill_player.CharacterCard.Count ; ++chara_num )
				{
					foreach( SkillBase skill in skill_player.CharacterCard[chara_num].SkillList )
					{
						if( skill.IsPowerDownTarget( card ) )
						{
							return true;
						}				
					}
				}
			}
			return false;
		}
	}
}
