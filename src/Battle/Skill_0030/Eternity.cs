/*
 * Lowers this card's cost by one while it is in the hand and the current player's hero card
 * matches TARGET_CARD_CHARAID, and restores the cost once the card leaves the hand. IsExecute
 * checks eligibility and watches for the card leaving, Start applies the reduction, and Stop or
 * Reset reverses it; m_IsExecute links them so the cost moves at most one step each way.
 */
using UnityEngine;
using Battle;

// Eternity
// ビルス
namespace Battle.Skill_0030
{
public class Eternity : SkillBase
{
	private const string		TARGET_CARD_CHARAID					= "ビルス";

	/// <summary>
	/// True while the one-point cost reduction is in effect; it pairs the decrement in Start with
	/// the increment in Stop.
	/// </summary>
	private bool	m_IsExecute;
	private bool	m_IsEffect;
	private StateInfo m_StateInfo;
	
	public static SkillBase Create()
	{
		return new Eternity();
	}

	//--------------------------------------------------------------------------------------
	// タイプの取得
	//--------------------------------------------------------------------------------------
	public override SKILL_TYPE GetSkillType()
	{
		return SKILL_TYPE.ETERNITY;
	}

	// override系
	public override bool IsPlayEffect()
	{
		return m_IsEffect;
	}

	public override void PlaySkillEffect()
	{
		if( m_IsEffect == true ){
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3( 0, 0, 0 ) );
		}
	}

	public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
	{
		m_IsEffect = false;
		m_StateInfo = state_info;
		
		// Once the reduction is applied this never returns true again; it only restores the cost
		// when the card is no longer in the hand.
		if( m_IsExecute == true ){
			if( Info.Position != CardInfo.POSITION.HAND ){
				Stop();
				m_IsExecute = false;
			}
			return false;
		}

		if( Info.Position != CardInfo.POSITION.HAND ){
			return false;
		}

		if( CardTable.IsContainChar( current_player.HeroCard.CharaID, TARGET_CARD_CHARAID ) == false ){
			return false;
		}

		return true;
	}

	public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
	{
		if( m_IsExecute == false ){
			// The effect plays only when the acting player of the StateInfo saved by IsExecute is
			// this current player.
			m_IsEffect = (m_StateInfo.PlayPlayerID == current_player.Info.ID );
			Info.Cost --;
			Info.IsUpdateParam = true;
			m_IsExecute = true;
		}

		return false;
	}

	public override void Stop()
	{
		Info.Cost ++;
		Info.IsUpdateParam = true;
		m_IsExecute = false;
	}
	
	//--------------------------------------------------------------------------------------
	// クリア
	//--------------------------------------------------------------------------------------
	public override void Reset()
	{
		// Stop is skipped when no reduction is active, otherwise the cost would end one above its
		// starting value.
		if( m_IsExecute == true ){
			Stop();
		}
		m_IsExecute = false;
	}
}
}
