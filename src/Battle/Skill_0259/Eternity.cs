/*
 * Keeps a field-wide power boost of POWER_UP_PARAM active for the owner while the opponent has no
 * character cards. IsExecute gates activation. Start records the owning player and marks the skill
 * executing, and Update applies the boost. A later IsExecute call removes the boost through Stop
 * when the turn ends or the opponent gets a character card again, and Reset removes it the same
 * way if the skill is still executing.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0259
	{
		public class Eternity : SkillBase
		{
			//====================================================
			//【定数】
			//スクリプトパラメータ
			private const int POWER_UP_PARAM = 8000;	//パワー値
			/// <summary>
			/// Set by Start and used by both Update and Stop, so the boost is added and removed for
			/// this stored player rather than for the players passed to those calls.
			/// </summary>
			Player m_CurrentPlayer;

			//スキル内部状態
			bool m_IsExecute;
			bool m_IsPlayEffect;

			/*
			 * コンストラクタ
			 */
			public Eternity(): base()
			{
			}

			public static SkillBase Create()
			{
				return new Eternity ();
			}

			//=========================================================================================
			/*
			 * 効果発動条件
			 */
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ETERNITY;
			}
		
			//スキルの演出中状態
			public override bool IsPlayEffect()
			{
				return m_IsPlayEffect;
			}

			//スキルの発動演出
			public override void PlaySkillEffect(){
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Vector3.zero, 0.0f);
			}

			/*
			 * 現在動作中のスキル
			 */
			public override bool IsRunning(Player current_player, Player target_player)
			{
				return m_IsExecute;
			}

			/*
			 * スキル発動判定
			 */
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// While not executing, this is the activation test. While executing, it only
				// checks the release conditions and always returns false.
				if (!m_IsExecute) {
					//スキルが有効か
					if (!IsEnableSkill ( current_player, target_player)) {
						return false;
					}
					//カレントターン判定
					if (!IsCurrentTurn (state_info, current_player)) {
						return false;
					}
					//終了ターン判定
					if (IsEndTurn (state_info)) {
						return false;
					}

					//相手のキャラカードがいなければ発動
					if (target_player.CharacterCard.Count > 0){
						return false;
					}

					m_IsPlayEffect = true;
					return true;
				}
				//発動状態から解除
				else {
					// Release happens on the end turn, or as soon as the opponent has at least one
					// character card; Stop undoes the boost before the flag is cleared.
					if(IsEndTurn(state_info) || target_player.CharacterCard.Count > 0){
						Stop ();
						m_IsExecute = false;
					}
				}

				return false;
			}

			/*
			 * スキル解決開始
			 * スキルデッキに登録されたもの
			 */
			public override bool Start (Player current_player, Player target_player, PlayLogInfo log = null)
			{
				m_IsExecute = true;
				m_CurrentPlayer = current_player;

				return true;
			}

			/*
			 * スキル解決
			 * スキルデッキに登録されたもの
			 */
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool result = true;

				// Stop subtracts this same constant, so the up and down amounts change together.
				CommonFieldPowerUp (m_CurrentPlayer, POWER_UP_PARAM, null);

				return result;
			}

			/*
			 * スキル解決中断
			 */
			public override void Stop ()
			{
				CommonFieldPowerDown (m_CurrentPlayer, POWER_UP_PARAM, null, false);

				m_IsExecute = false;
			}

			/*
			 * 現スキル発動状態を初期化
			 */
			public override void Reset()
			{
				//解決状態には強制解除
				if (m_IsExecute) {
					// Stop is skipped when the skill is not executing, so the power-down only runs
					// for a skill that Start has put into the executing state.
					Stop ();
				}

				//変数初期化
				m_IsExecute = false;
			}
		}
	}
}
