/*
 * A placement skill run as a state machine across IsExecute, Start and Update. Update raises the
 * field power and, if the opponent leads in life by two or more, moves one deck card to life and
 * shuffles the life, then parks in UP_PARAM_WAIT while the boost lasts. At turn end or when the
 * effect leaves play, IsExecute fires again and Start calls Stop, whose PowerReset takes the boost
 * back.
 */
using UnityEngine;
using Battle;

namespace Battle
{
	namespace Skill_0640
	{
		public class Place : DefaultPlace
		{
			// @ 配置時
			// ・自分のフィールドのキャラクターのパワー＋5000。
			// ・さらに、相手のライフが自分のライフより2枚以上多いなら、自分の山札の上から1枚をライフに置き、自分のライフをシャッフルする。

			private enum STATE
			{
				NONE,
				UP_PARAM,
				DRAW_TO_LIFE,
				UP_PARAM_WAIT,
				END,
			};
			private STATE m_State = STATE.NONE;

			private const int POWER_UP_PARAM = 5000;	// パワーアップ値
			private const int LIFE_DIFF_BORDER = 2;		// ライフ差判定数
			private const int DRAW_PARAM = 1;	// ライフに置く枚数

			// パラメータ
			private Player m_CurrentPlayer;
			private DeckDrawToLife m_DeckDrawToLife = new DeckDrawToLife ();

			// コンストラクタ
			public Place()
			{
			}

			// 自身の生成
			public static SkillBase Create(){
				return new Place();
			}

			protected override bool IsSkillExecute()
			{
				if(IsPlaceSkill(StateInfo) == false){
					return false;
				}

				return true;
			}

			protected override bool IsPlayEffectState(){
				return m_State == STATE.UP_PARAM;
			}

			// 直列実行か
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				// 直列
				if( m_State == STATE.NONE ){
					if(IsPlaceSkill(state_info) == false){
						return false;
					}

					return true;
				}else if( m_State == STATE.UP_PARAM_WAIT ){
					// @ ターンエンド時又はキャラ場外時
					// ・パワーアップの効果が消える。
					if( IsEndTurn(state_info) == true || IsEffectExitPos(Info) == true ){
						return true;
					}
				}
				return false;
			}

			// スキルの実行
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;
				// 直列
				if( m_State == STATE.NONE ){
					m_State = STATE.UP_PARAM;
					return true;
				}else if( m_State == STATE.UP_PARAM_WAIT ){
					// Second trigger returns false so no new run starts, and Stop undoes the
					// boost.
					Stop();
					return false;
				}
				return false;
			}

			// スキル効果更新処理
			public override bool Update(PhaseBase phase,  Player current_player, Player target_player )
			{
				bool is_end = false;
				switch( m_State ){
				case STATE.UP_PARAM:
					CommonFieldPowerUp (current_player, POWER_UP_PARAM);
					// Opponent life minus own life: 5 against 3 gives 2, which meets the border
					// and adds one card to life, while 4 against 3 gives 1 and goes straight to
					// waiting.
					int life_diff = target_player.LifeCard.Count - current_player.LifeCard.Count;
					if (life_diff >= LIFE_DIFF_BORDER) {
						m_DeckDrawToLife.StartFlow (DRAW_PARAM);
						m_State = STATE.DRAW_TO_LIFE;
					} else {
						m_State = STATE.UP_PARAM_WAIT;
					}
					break;
				case STATE.DRAW_TO_LIFE:
					if (m_DeckDrawToLife.UpdateFlow (phase, current_player, target_player)) {
						LifeShuffle(current_player);
						m_State = STATE.UP_PARAM_WAIT;
					}
					break;
				case STATE.UP_PARAM_WAIT:
				case STATE.END:
					is_end = true;
					break;
				}
				return is_end;
			}

			// スキルの終了
			public override void Stop()
			{
				PowerReset();
				m_State = STATE.END;
			}

			// スキルのリセット
			public override void Reset()
			{
				Stop();
				m_State = STATE.NONE;
			}

			public override void AlreadyDone ()
			{
				// UP_PARAM_WAIT is kept so the active boost can still be removed later.
				if (m_State != STATE.UP_PARAM_WAIT) {
					m_State = STATE.END;
				}
			}

			private void PowerReset(){
				// Power is only taken back from UP_PARAM_WAIT; from any other state Stop just sets
				// END.
				if (m_State == STATE.UP_PARAM_WAIT) {
					CommonFieldPowerDown (m_CurrentPlayer, POWER_UP_PARAM);
					m_State = STATE.END;
				}
			}
		}
	}
}
