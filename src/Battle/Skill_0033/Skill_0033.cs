/*
 * Placement skill that, when the card is placed and the current player's hero color is "2", runs a
 * DeckDrawToEnergy flow for one card. IsExecute moves NONE to PLACE to PLACE_EXEC, Start launches
 * the flow and enters DRAW_ENERGY, and Update polls the flow until it reports done, then ends from
 * END. IsExecute keeps returning true in PLACE_EXEC, so Start must follow it to move on. Stop and
 * Reset return to NONE for the next placement, and AlreadyDone skips to END.
 */
using UnityEngine;
using Battle;

// Leisure Wear (4)
// リーダー：青悟空
// 【配置】
// 【自】：このカードが、登場した時、カードを1枚引き、エネルギーへ置いても良い。
namespace Battle.Skill_0033
{
/// <summary>
/// Uses the shared LeaderBluePlace behaviour unchanged and only adds the factory.
/// </summary>
public class Place : LeaderBluePlace
{
	public static SkillBase Create()
	{
		return new Place();
	}
}

public class LeaderBluePlace : DefaultPlace
{
	private const int		DRAW_NUM							= 1;
	
	private STATE m_State = STATE.NONE;
	
	private Player				m_CurrentPlayer;

	private DeckDrawToEnergy 	m_DeckDrawToEnergy = new DeckDrawToEnergy();

	//--------------------------------------------------------------------------------------
	// 処理を実行すべきかのチェック
	//--------------------------------------------------------------------------------------
	protected override bool IsSkillExecute()
	{
		if( IsPlaceSkill( StateInfo ) == false ){
			return false;
		}

		// m_CurrentPlayer is assigned only in Start, so this color check depends on Start having
		// run first.
		if( m_CurrentPlayer.HeroCard.Color != "2" ){
			return false;
		}

		return true;
	}
	//--------------------------------------------------------------------------------------
	// エフェクトを再生中か
	//--------------------------------------------------------------------------------------
	protected override bool IsPlayEffectState()
	{
		return (m_State == STATE.DRAW_ENERGY );
	}

	//--------------------------------------------------------------------------------------
	// 呼び出せるかチェック
	//--------------------------------------------------------------------------------------
	public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
	{
		if( m_State == STATE.NONE ){
			// 発動できるかチェック
			if( IsPlaceSkill( state_info ) == false ){
				return false;
			}
			// PLACE is set before the color check, so a failed check leaves the state at PLACE,
			// where IsExecute returns false until Stop or Reset sets it back to NONE.
			m_State = STATE.PLACE;
			// 条件チェック
			if( current_player.HeroCard.Color != "2" ){
				return false;
			}
			// 発動決定
			m_State = STATE.PLACE_EXEC;
			return true;
		}
		else if( m_State == STATE.PLACE_EXEC ){
			// エフェクト開始
			return true;
		}
		return false;
	}
	
	//--------------------------------------------------------------------------------------
	// 実質的な処理開始
	//--------------------------------------------------------------------------------------
	public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
	{
		m_CurrentPlayer = current_player;

		// Only PLACE_EXEC starts the draw flow; from any other state Start returns false and
		// leaves the state unchanged.
		if( m_State == STATE.PLACE_EXEC ){
			m_DeckDrawToEnergy.StartFlow( DRAW_NUM );
			m_State = STATE.DRAW_ENERGY;
			return true;
		}
		return false;
	}
	
	//--------------------------------------------------------------------------------------
	// 実質的な処理
	//--------------------------------------------------------------------------------------
	public override bool Update( PhaseBase phase, Player current_player, Player target_player )
	{
		bool	is_end = false;

		switch( m_State ){
			case STATE.DRAW_ENERGY:
				// When the flow finishes the state becomes END, but completion is reported only on
				// the following Update call.
				if( m_DeckDrawToEnergy.UpdateFlow( phase, current_player, target_player ) ){
					m_State = STATE.END;
				}break;
			case STATE.END:
				is_end = true;
				break;
		}
		return is_end;
	}
	//--------------------------------------------------------------------------------------
	// クリア
	//--------------------------------------------------------------------------------------
	public override void Stop()
	{
		m_State = STATE.NONE;
	}
	//--------------------------------------------------------------------------------------
	// クリア
	//--------------------------------------------------------------------------------------
	public override void Reset()
	{
		Stop();
	}
	//--------------------------------------------------------------------------------------
	// 特殊クリア
	//--------------------------------------------------------------------------------------
	public override void AlreadyDone()
	{
		// Jumps straight to END, so the next Update reports completion without running the draw.
		m_State = STATE.END;
	}

	// ステート
	enum STATE{
		NONE,
		PLACE,
		PLACE_EXEC,
		DRAW_ENERGY,
		END,
	}
}
}
