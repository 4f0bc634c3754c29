/*
 * Makes a character-area card a defender during the opponent's battle phase. It sets the card's
 * DEFFENCE state and the player's IsDeffensePlace flag. While running, IsExecute returns true once
 * the card leaves the character area or the turn ends, and that second Start takes the Stop
 * branch. Stop clears the card's state and recomputes IsDeffensePlace from the defenders that
 * remain. Playing the effect plays it for every DEFFENSE skill on the player's character cards,
 * each at most once until its own Stop.
 */
using UnityEngine;

namespace Battle {
	/// <summary>デフォルトのディフェンスの実装</summary>
	public class DefaultDeffense : SkillBase {

		//-------------------------------------------------------
		// ローカル列挙型
		//-------------------------------------------------------
		private enum DEF_STATE {
			NONE,
			EXEC,
		}

		protected enum RETURN_TYPE {
			NONE,
			INSERT_LAST,
		}

		//-------------------------------------------------------
		// メンバ変数
		//-------------------------------------------------------
		private DEF_STATE	m_DefState;

		/// <summary>
		/// Keeps an effect from replaying for the same activation; Stop resets it.
		/// </summary>
		private bool m_IsPlayedEffect;

		/// <summary>
		/// Set by Start; PlaySkillEffect and Stop both read it, so Start must have run before
		/// either is called.
		/// </summary>
		private Player m_CurrentPlayer;

		//-------------------------------------------------------
		// メンバ関数
		//-------------------------------------------------------
		/// <summary>スキルタイプ取得</summary>
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.DEFFENSE; }

		/// <summary>エフェクト再生</summary>
		public override void PlaySkillEffect() {
			// Scans every skill on every character card of the player and plays the effect for
			// each DEFFENSE skill.
			for( int k = 0; k < m_CurrentPlayer.CharacterCard.Count; k++ ) {
				for( int i = 0; i < m_CurrentPlayer.CharacterCard[k].SkillList.Count; i++ ) {
					SkillBase skill = m_CurrentPlayer.CharacterCard[k].SkillList[i];
					if( skill.GetSkillType() == SKILL_TYPE.DEFFENSE ) {
						DefaultDeffense def_skill = skill as DefaultDeffense;
						def_skill.PlayEffect();
					}
				}
			}
		}

		/// <summary>エフェクトを再生するタイミングかどうか</summary>
		public override bool IsPlayEffect() { return (m_DefState == DEF_STATE.EXEC && m_IsPlayedEffect == false); }

		/// <summary>スキル発動条件</summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {
			if( m_DefState == DEF_STATE.NONE ) {
				// Fires only when it is not the current player's turn, in the battle phase, for a
				// character-area card that is not already defending.
				if( IsCurrentTurn( state_info, current_player ) ) {
					return false;
				}
				if( state_info.Phase != StateInfo.PHASE.BATTLE ) {
					return false;
				}
				if( Card.Info.Position != CardInfo.POSITION.CHARACTER ) {
					return false;
				}
				if( Card.Info.IsState( CardInfo.STATE.DEFFENCE ) ) {
					return false;
				}
				return true;
			} else {
				// True here means "call Start again", which takes the Stop branch.
				if( Card.Info.Position != CardInfo.POSITION.CHARACTER || IsEndTurn( state_info ) ) {
					return true;
				}
				return false;
			}
		}

		/// <summary>スキル開始</summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			m_CurrentPlayer = current_player;
            // The first Start sets the card and the player as defending; a Start while running
            // stops instead and returns false.
            if ( m_DefState == DEF_STATE.NONE) {
	            m_CurrentPlayer.IsDeffensePlace = true;
	            Card.Info.SetState( CardInfo.STATE.DEFFENCE, true );
				m_DefState = DEF_STATE.EXEC;
	            return true;
			}
			Stop();
			return false;
		}

		/// <summary>スキル処理の更新</summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			// Nothing runs per frame; the defending state persists until Stop.
			return true;
		}

		/// <summary>スキル停止</summary>
		public override void Stop() {
			// The card's own DEFFENCE state is cleared before the scan below, so the player flag
			// stays true only if another defender remains.
			Card.Info.SetState( CardInfo.STATE.DEFFENCE, false );
			m_CurrentPlayer.IsDeffensePlace = IsExistDeffenseCard( m_CurrentPlayer );
			m_IsPlayedEffect = false;
			m_DefState = DEF_STATE.NONE;
		}

		private bool IsExistDeffenseCard(Player player ) {
			for( int i = 0; i < player.CharacterCard.Count; i++ ) {
				if( player.CharacterCard[i].IsState( CardInfo.STATE.DEFFENCE ) == true ) {
					return true;
				}
			}
			return false;
		}

		public void PlayEffect() {
			// Plays the effect at most once until Stop resets the flag.
			if( m_IsPlayedEffect == false ) {
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
				m_IsPlayedEffect = true;
			}
		}
	}
}
