/*
 * Applies a continuous power boost. After Start, every Update call adds POWER_UP_PARAM per
 * character of the given player to the stored player's field and adds that amount to m_UpParam.
 * Stop subtracts the whole running total and clears the running flag. IsExecute calls Stop itself
 * once a boost exists and IsCurrentBattlePhase holds.
 */
using UnityEngine;

namespace Battle
{
namespace Skill_0734
{
//======================================================
// エタニティFORK
//======================================================
public class ExtraActivated : SkillBase
{
	/// <summary>
	/// Boost per character. Example: 3 characters add 15000 in one Update.
	/// </summary>
	const int POWER_UP_PARAM = 5000;

	/// <summary>
	/// Captured in Start; every boost and its removal go to this player.
	/// </summary>
	Player m_CurrentPlayer;
	bool m_IsExecute;
	/// <summary>
	/// Running total added so far, so Stop can subtract exactly that amount.
	/// </summary>
	int m_UpParam;

	//-----------------------------------
	// カード生成
	//-----------------------------------
	public static SkillBase Create()
	{
		return new ExtraActivated();
	}

	//-----------------------------------
	// 
	//-----------------------------------
	public override SKILL_TYPE GetSkillType()
	{
		return SKILL_TYPE.EXTRA;
	}
	
	//-----------------------------------
	// スキルエフェクト
	//-----------------------------------
	public override void PlaySkillEffect()
	{
		EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,Card.gameObject,Card.GetCardEffectRot(),0.0f);
	}

	public override bool IsPlayEffect()
	{
		return( true );
	}

	//-----------------------------------
	// スキル発動判定
	//-----------------------------------
	public override bool IsRunning( Player current_player, Player target_player )
	{
		return( m_IsExecute );
	}

	//-----------------------------------
	// スキルの開始判定
	//-----------------------------------
	public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
	{
		//パワーアップ中にバトルフェイズになった場合
		if( ( m_UpParam > 0 )&&
			IsCurrentBattlePhase( state_info, current_player, null ) )
		{
			// Removes the boost and clears the running flag; the skill is not offered in this
			// call.
			Stop();
			return false;
		}

		if( !m_IsExecute )
		{
			if( !IsEnableSkill( current_player, target_player ) )
			{
				return( SetReady( false ) );
			}
		
			// Offered only in the BATTLE or DEFENSE phase.
			if( ( state_info.Phase != StateInfo.PHASE.BATTLE )&&
				( state_info.Phase != StateInfo.PHASE.DEFENSE ) )
			{
				return( SetReady( false ) );
			}

			if( state_info.Phase != StateInfo.PHASE.DEFENSE )
			{
				if( !IsCurrentTurn( state_info, current_player ) )
				{
					return( SetReady( false ) );
				}
			}
			else
			{
				//フェイズが確定出ないのでDefensePhaseを無視
				if( !IsCurrentTurn( state_info, target_player ) )
				{
					return( SetReady( false ) );
				}
			}

			if( ( Info.Position != CardInfo.POSITION.HAND )&&
				( Info.Position != CardInfo.POSITION.EXTRA ) )
			{
				return( SetReady( false ) );
			}
	
			return( SetReady( true ) );
		}
		
		// Already running, so it is not offered again.
		return( SetReady( false ) );
	}

	//-----------------------------------
	// 
	//-----------------------------------
	public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
	{
		m_CurrentPlayer = current_player;

		if( !m_IsExecute )
		{
			this.PlayLogInfo = log;	//エフェクト実行のため

			SetReady( false );

			m_IsExecute = true;
			return( true );
		}

		// A Start while the skill is running removes the boost, and false is returned.
		Stop();

		return( false );
	}

	//-----------------------------------
	// 
	//-----------------------------------
	public override bool Update( PhaseBase phase, Player current_player, Player target_player )
	{
		bool result = true;
		// Returns true on every call. m_UpParam grows each time, so two Updates with 2 characters
		// add 20000 in total.
		int new_param = POWER_UP_PARAM * GetTargetNum( current_player );

		if( new_param > 0 )
		{
			CommonFieldPowerUp( m_CurrentPlayer, new_param, m_CurrentPlayer.HeroCard.Card );
			m_UpParam += new_param;
		}
	
		return( result );
	}

	//-----------------------------------
	// 停止
	//-----------------------------------
	public override void Stop()
	{
		// Subtracts the accumulated amount once and zeroes it, so a second Stop subtracts nothing.
		if( m_UpParam > 0 )
		{
			CommonFieldPowerDown( m_CurrentPlayer, m_UpParam, m_CurrentPlayer.HeroCard.Card );
			m_UpParam = 0;
		}

		m_IsExecute = false;
	}
	
	//-----------------------------------
	// リセット
	//-----------------------------------
	public override void Reset()
	{
		// Clears only the flag; m_UpParam and the boost already applied are left as they are.
		m_IsExecute = false;
	}

	//-----------------------------------
	// 
	//-----------------------------------
	int GetTargetNum( Player current_player )
	{
		// Counts every character of the player, with no filter.
		int total = 0;

		total += current_player.CharacterCard.Count;

		return( total );
	}
}
}
}
