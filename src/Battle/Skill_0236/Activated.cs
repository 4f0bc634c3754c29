/*
 * Runs an activated main-phase skill that rests its own character card and, when the current
 * player's hero card Color is "2", starts the DeckDrawToEnergy flow with DRAW_NUM before
 * finishing. IsExecute marks the skill ready only in the main phase, on the owner's turn, for a
 * card in the character position that is not rested, and it records that turn. Start logs the play
 * and moves the state to REST. Update then advances one state per call and returns true only once
 * EXEC is reached, until Stop or Reset puts the state back to NONE.
 */
using UnityEngine;
using Battle;


//=============================================================================
// 《深緑の戦士・ベジット》専用スキル
//=============================================================================
namespace Battle.Skill_0236
{
	//============================================
	// アクティブスキル
	//============================================
	public class Activated : SkillBase
    {
		private const int			DRAW_NUM		= 1;					// ドローできる枚数

		private STATE m_State;                                              // ステート
		/// <summary>
		/// Turn captured when IsExecute marks the skill ready; while the skill is running,
		/// IsExecute compares the current turn against it.
		/// </summary>
		private int m_ExecTurn;												// 最終実行ターン
		/// <summary>
		/// Started in DRAW_ENERGY with DRAW_NUM and polled on each Update in DRAW_ENERGY_WAIT until
		/// it reports done.
		/// </summary>
		private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

		public Activated( ) : base(){

		}

		public static SkillBase Create(){
			return new Activated();
		}
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}
		public override void PlaySkillEffect()
		{
			// セットアップエフェクト
			EffectManager.Instance.Play(
				EffectManager.EFFECT.SKILL_EXEC,
				Card.gameObject,
				Card.GetCardEffectRot(),
				0
			);
		}
		public override bool IsPlayEffect(){
			return false;
		}

		// 実行中かどうか.
		public override bool IsRunning( Player current_player , Player target_player ){
			if( m_State != STATE.NONE ){
				return true;
			}
			return false;
		}

		// 実行できるかどうか.
		public override bool IsExecute( StateInfo state_info , Player current_player , Player target_player ){
			if( m_State == STATE.NONE ){

				// メインフェイズでなければスキップ
				if( state_info.Phase != StateInfo.PHASE.MAIN ){
					return SetReady( false );
				}

				// 現在のプレイヤーでなければスルー
				if( !this.IsCurrentTurn( state_info , current_player ) ){
					return SetReady( false );
				}
				// キャラクターでなければスルー
				if( this.Info.Position != CardInfo.POSITION.CHARACTER ){
					return SetReady( false );
				}

				//  レストでなければ実行
				if( !this.Info.IsState( CardInfo.STATE.REST ) ){
					m_ExecTurn = state_info.Turn;
					return SetReady( true );
				}
			}
			else{
				// While running, a matching turn clears readiness, and any other turn returns true
				// without calling SetReady.
				if( m_ExecTurn == state_info.Turn ){
					return SetReady( false );
				}
				else{
					return true;
				}
			}
			return SetReady( false );
		}
		// 開始.
		public override bool Start( Player current_player , Player target_player, PlayLogInfo log )
		{

			// 実行処理へ移行
			if( m_State == STATE.NONE ){
				
				m_State = STATE.REST;
				this.PlayLogInfo = log;
				if (PlayLog.Instance.IsPlayPlayerLog (this.PlayLogInfo))
				{
					PlayLog.Instance.AddLog (this.PlayLogInfo);
				}
				SetReady( false );
				return true;
			}
			else{
				// Calling Start on a running skill stops it and returns false instead of
				// restarting it.
				Stop();
			}

			return false;
		}

		// 更新.
		public override bool Update( PhaseBase phase , Player current_player, Player target_player )
		{
			bool result = false;

			switch( m_State )
			{
				// レスト（シェイクあり）
				case STATE.REST:
					Info.SetState( CardInfo.STATE.REST , true );
					// MOVE is set together with REST so that REST_WAIT can hold until the card's
					// movement flag clears.
					Info.SetState( CardInfo.STATE.MOVE , true );
					m_State = STATE.REST_WAIT;
					break;
				// レスト（シェイクあり)完了待ち
				case STATE.REST_WAIT:
					if( Info.IsState( CardInfo.STATE.MOVE ) == false ){
						// Hero Color "2" adds the draw-to-energy step; any other value goes
						// straight to EXEC.
						if( current_player.HeroCard.Color == "2" ){
							m_State = STATE.DRAW_ENERGY;
						}
						else{
							m_State = STATE.EXEC;
						}
					}
					break;
				// ドローしてエネルギーへ
				case STATE.DRAW_ENERGY:
					m_DeckDrawToEnergy.StartFlow( DRAW_NUM );
					m_State = STATE.DRAW_ENERGY_WAIT;
					break;
				// ドローしてエネルギーへ終了待ち
				case STATE.DRAW_ENERGY_WAIT:
					if( m_DeckDrawToEnergy.UpdateFlow( phase, current_player, target_player ) ){
						m_State = STATE.EXEC;
					}
					break;
				// 実行
				case STATE.EXEC:
					// EXEC is never left here, so every later Update returns true until Stop
					// resets the state.
					result = true;
					break;
			}

			return result;
		}
		// 停止.
		public override void Stop()
		{
			m_State = STATE.NONE;
			return;
		}

		public override void Reset()
		{
			Stop();
		}

		//--------------------------
		// 独自
		//--------------------------
		private enum STATE
        {
            NONE,               // なし
			REST,				// レスト（シェイクあり）
			REST_WAIT,			// レスト（シェイクあり）完了待ち
			DRAW_ENERGY,		// ドローしてエネルギーへ
			DRAW_ENERGY_WAIT,	// ドローしてエネルギーへ終了待ち
			EXEC,				// 実行
		}
	}
}
