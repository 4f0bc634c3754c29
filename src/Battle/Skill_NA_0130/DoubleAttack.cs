/*
 * Added skill that, after its card has attacked, returns the card from rested to active once
 * during a main phase. IsExecute moves NONE to ATTACK_END_WAIT when the card is in the character
 * space and attacking, then reports ready during the MAIN phase. Start moves to ACTIVE, and Update
 * clears REST and CONTROL, sets MOVE and waits for MOVE to clear before END. Nothing here moves
 * END back to NONE, so each instance fires at most once after Start succeeds.
 */
using UnityEngine;

namespace Battle.Skill_NA_0130
{
	// 連続アタック
	// 追加スキル

	public class DoubleAttack : SkillBase
	{
		private enum STATE
		{
			NONE,

			ATTACK_END_WAIT,		// 攻撃終了待ち

			ACTIVE,			// 攻撃状態にする
			ACTIVE_WAIT,	// 攻撃状態が解除されるのを待つ

			END,

		}
		// --------------------------------------------------
		// ステート
		private STATE		m_State = STATE.NONE;	// ステート
		// 自分のデッキ
		private Player m_CurrentPlayer;
		// --------------------------------------------------
		public DoubleAttack()
		{
		}

		public static SkillBase Create()
		{
			DoubleAttack inst = new DoubleAttack();
			return inst;
		}
		// スキルタイプ
		// キャラ位置にいないと発動できない
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC,Card.gameObject,Card.GetCardEffectRot());
		}
		// エフェクト中かどうか
		public override bool IsPlayEffect()
		{
			return m_State == STATE.ACTIVE;	// エフェクト中
		}

		// スキル処理
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE){
				// スキル実行可能か
				if(!IsEnableSkill(current_player,target_player)){
					return false;
				}
				// スキル発動条件
				if(Info.Position != CardInfo.POSITION.CHARACTER){// キャラスペースに存在するときのみ
					return false;
				}
				// 攻撃状態か
				if(!IsAttack(current_player,Info)){
					return false;
				}
				// The call that makes this change still returns false, so readiness is reported on
				// a later check.
				m_State = STATE.ATTACK_END_WAIT;
			}else if(m_State ==  STATE.ATTACK_END_WAIT){
				// 攻撃状態の終了待ち
				// メインステートで始めなければならない。
				if(state_info.Phase != StateInfo.PHASE.MAIN){
					return false;
				}
				// カードがキャラスペースになかったら終了
				if(Info.Position != CardInfo.POSITION.CHARACTER){
					// Falls back to NONE if the card has left the character space or the skill is
					// disabled, so it can arm again on a later attack.
					m_State = STATE.NONE;
					return false;
				}
				// スキルが実行不能になる状態か
				if(!IsEnableSkill(current_player,target_player)){
					m_State = STATE.NONE;
					return false;
				}
				return true;
			}else{
				// In ACTIVE, ACTIVE_WAIT or END, a turn end forces END.
				if(IsEndTurn(state_info)){			// 次のターンになったらクリア
					m_State = STATE.END;
				}
			}
			return false;
		}
		// 行動開始
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			if(m_State == STATE.ATTACK_END_WAIT){
				m_State = STATE.ACTIVE;
				return true;
			}
			return false;
		}
		// 各スキルの発動
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			switch( m_State ){
			case STATE.ACTIVE:	// 表示スキル
				// Clearing REST and CONTROL and setting MOVE returns the card to the active state.
				Info.SetState(CardInfo.STATE.REST,false);
				Info.SetState(CardInfo.STATE.CONTROL,false);
				Info.SetState(CardInfo.STATE.MOVE,true);
				m_State = STATE.ACTIVE_WAIT;
				break;
			case STATE.ACTIVE_WAIT:
				// エフェクト終わるまで処理
				if(!Info.IsState(CardInfo.STATE.MOVE)){
					m_State = STATE.END;
				}
				break;
			case STATE.END:					// 最後
				is_end = true;
				break;
			}
			return is_end;
		}
		// 行動終了処理
		// ターン終了時などに強制的に終了する処理
		public override void Stop()
		{
		}
		// リセット
		// デッキを戻すときの処理
		public override void Reset()
		{
			Stop();
		}
	}
}
