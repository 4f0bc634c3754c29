/*
 * Main-phase activated skill that is ready when it is the current player's turn, this card is in
 * the character area and the hand holds a color "2" card. Start begins a HandToEnergy flow for a
 * color "2" card. Update then fades the field in, waits for that flow, lifts every opponent
 * character to the BattleTop layer, runs TargetCharaToBreak for one of them, and waits for the
 * fade-out before restoring their layers. On the playing player's own log the choices are written
 * to Param slots 3 and 4 and the log is added; otherwise they are read from those slots to drive
 * the flows.
 */
using UnityEngine;
using Battle;

// Leisure Wear (5)
// Cost (3)
// 【起】 このカードが場にある場合、自身の手札に対象色のカードがあれば発動できる。
//        自身の手札からカード1枚をエネルギーへ置く。
//        その後、相手の場のキャラ1体を選んでブレイクする。
namespace Battle.Skill_0034
{
public class Activated : SkillBase
{
	/// <summary>
	/// Indexes into PlayLogInfo.Param where the chosen hand card and the chosen opponent character
	/// are stored.
	/// </summary>
	public enum SKILL_PARAM_0034{
		SELECT_HAND_INDEX = 3,
		SELECT_CHARACTER_INDEX= 4,
	}


	private STATE m_State = STATE.NONE;

	/// <summary>
	/// Turn in which readiness was last found; while the skill runs, IsExecute on that same turn
	/// clears readiness and on a later turn returns true.
	/// </summary>
	private int				m_ExecTurn;
	private StateInfo		m_StateInfo;

	private HandToEnergy	m_HandToEnergy = new HandToEnergy();
	private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

	public static SkillBase Create()
	{
		return new Activated();
	}

	// 特殊な呼び出し条件判定
	public override SKILL_TYPE GetSkillType()
	{
		return SKILL_TYPE.ACTIVATED_MAIN;
	}

	public override void PlaySkillEffect()
	{
		EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
	}

	public override bool IsPlayEffect()
	{
		return false;
	}
	
	public override bool IsRunning( Player current_player, Player target_player )
	{
		// Any state other than NONE counts as running, that is from Start until Stop or Reset.
		if( m_State != STATE.NONE ){
			return true;
		}
		return false;
	}

	//--------------------------------------------------------------------------------------
	// スキルの発動タイプの取得
	//--------------------------------------------------------------------------------------
	public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
	{
		if( m_State == STATE.NONE ){
			// スタートフェイズでは発動なし
			if( state_info.Phase != StateInfo.PHASE.MAIN ){
				return SetReady( false );
			}
			// 先攻のプレイヤーの最初であれば発動なし
			if( IsCurrentTurn( state_info, current_player ) == false ){
				return SetReady( false );
			}
			// キャラで場にいなければ発動できない
			if( Info.Position != CardInfo.POSITION.CHARACTER ){
				return SetReady( false );
			}
			// 手札に対象色のカードがあるか
			for( int i = 0; i < current_player.HandCard.Count; i ++ ){
				if( current_player.HandCard[ i ].Color == "2" ){
					m_ExecTurn = state_info.Turn;
					m_StateInfo = state_info;
					return SetReady( true );
				}
			}
			return SetReady( false );
		}
		else if( m_ExecTurn == state_info.Turn ){
			return SetReady( false );
		}

		return true;
	}
	
	//--------------------------------------------------------------------------------------
	// 実質的な処理開始
	//--------------------------------------------------------------------------------------
	public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
	{
		// Calling Start while already running calls Stop and returns false, dropping the skill
		// back to NONE.
		if( m_State == STATE.NONE ){
			PlayLogInfo = log;
			
			bool	is_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

			// When the log is not the playing player's own, the hand choice is taken from the log
			// before the flow starts.
			if( is_play_log == false ){
				m_HandToEnergy.m_SelectHandIndex		= PlayLogInfo.Param[ (int)SKILL_PARAM_0034.SELECT_HAND_INDEX ];
			}
			m_HandToEnergy.StartFlow( "2", is_play_log );

			m_State = STATE.FADE;
			SetReady( false );
			return true;
		}
		Stop();
		return false;
	}

	//--------------------------------------------------------------------------------------
	// 実質的な処理
	//--------------------------------------------------------------------------------------
	public override bool Update( PhaseBase phase, Player current_player, Player target_player )
	{	
		bool	is_end = false;

		switch( m_State ){
			case STATE.FADE:
				// The fade-in is issued once and the state advances in the same call.
				Field.Instance.m_FieldUI.FadeIn( 0.4f );
				m_State = STATE.HAND_ENERGY;
				break;
			case STATE.HAND_ENERGY:
				if( m_HandToEnergy.UpdateFlow( Info, current_player ) ){
					// プレイログ
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){						
						PlayLogInfo.Param[ (int)SKILL_PARAM_0034.SELECT_HAND_INDEX ] = m_HandToEnergy.m_SelectHandIndex;
					}
					// ブレイクキャラターゲット
					int		breakable_num = 0;
					// Every opponent character is raised to the BattleTop layer, so breakable_num
					// always equals CharacterCard.Count; zero characters skips the break step.
					for( int i = 0; i < target_player.CharacterCard.Count; i ++ ){
						target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
						breakable_num ++;
					}

					if( breakable_num > 0 ){
						bool	is_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_log == false ){
							m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ] = PlayLogInfo.Param[ (int)SKILL_PARAM_0034.SELECT_CHARACTER_INDEX ];
						}
						m_TargetCharaToBreak.StartFlow( is_play_log, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
						m_State = STATE.CHARA_BREAK;
					}
					else{
						// -1 marks that no character was chosen; the log is added here because the
						// CHARA_BREAK branch, which otherwise adds it, is skipped.
						PlayLogInfo.Param[ (int)SKILL_PARAM_0034.SELECT_CHARACTER_INDEX ] = -1;
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						Field.Instance.m_FieldUI.FadeOut( null, 0 );
						m_State = STATE.EXEC;
					}
				}
				break;
			case STATE.CHARA_BREAK:
				if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) ){
					// プレイログ
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){						
						PlayLogInfo.Param[ (int)SKILL_PARAM_0034.SELECT_CHARACTER_INDEX ] = m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					Field.Instance.m_FieldUI.FadeOut( null, 0 );
					m_State = STATE.EXEC;
				}
				break;
			case STATE.EXEC:
				// Ends only after the fade-out finishes, then puts the opponent's characters back
				// on the Default layer.
				if( Field.Instance.m_FieldUI.IsFadeActive() == false ){
					for( int i = 0; i < target_player.CharacterCard.Count; i ++ ){
						target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer("Default") );
					}
					is_end = true;
				}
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

	// ステート
	enum STATE{
		NONE,
		FADE,
		HAND_ENERGY,
		CHARA_BREAK,
		EXEC,
	}
}
}
