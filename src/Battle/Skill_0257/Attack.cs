/*
 * Builds an attack skill on DefaultAttack that draws one card and may add 10000 power, using the
 * leader-target setup from Create. Update replaces the draw and power-up stages: it draws, waits
 * for the hand animation, repeats while m_DrawParamQueue has entries, then applies the power-up
 * once and reports completion.
 */
using UnityEngine;

namespace Battle.Skill_0257
{
	/*
	 * 効果：このカードが発動した次の自分の攻撃ステップの間、リーダーにパワー＋10000。
	 * 
	 * 攻撃時、カードを１ドローする
	 */
	public class Attack : DefaultAttack
	{
		private	const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 10000;

		/*
		 * コンストラクタ
		 */
		public	Attack(){}

		/*
		 * スキルインスタンス生成
		 */
		public static SkillBase Create()
		{
			Attack skill = new Attack();
			skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER );
			return skill;
		}

		/*
		 * アップデート
		 * 戻り値：処理完了ならtrue
		 */
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_finish = false;

			switch( m_DefState )
			{
			case DEF_STATE.DRAW:
				// 手札に１枚追加
				current_player.Deck.Draw( current_player.HandCard, m_DrawParam.m_Card );
				for( int i = 0; i < current_player.HandCard.Count; i++ )
				{
					current_player.HandCard[i].PosIndex = i;
					current_player.HandCard[i].PosNum = current_player.HandCard.Count;
					current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
					current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
				}

				// 山札パラメータ更新
				Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType );

				// デッキアウトチェック
				phase.CheckDeckOut( current_player, target_player );

				m_DefState = DEF_STATE.MOVE_WAIT;
				break;

			case DEF_STATE.MOVE_WAIT:
				bool is_move = false;
				if( m_DrawParam.m_Card > 0 )
				{
					for( int i = 0; i < current_player.HandCard.Count; i++ )
					{
						if( current_player.HandCard[i].IsState( CardInfo.STATE.MOVE ) )
						{
							is_move = true;
							break;
						}
					}
				}

				// 移動が終わったら次へ
				if( !is_move )
				{
					// Another queued draw loops back to DRAW; otherwise the power-up stage runs.
					m_DefState = (0 < m_DrawParamQueue.Count) ? DEF_STATE.DRAW : DEF_STATE.UP;
				}
				break;
				
			case DEF_STATE.UP:
				// The power-up applies only when the opponent has no character cards and m_UpParam
				// is positive; completion is reported either way.
				m_UpFlag = (target_player.CharacterCard.Count == 0);
				if( 0 < m_UpParam && m_UpFlag )
				{
					CommonFieldPowerUp( aip, m_UpParam );
				}
				is_finish = true;
				m_DefState = DEF_STATE.UP_WAITING;
				break;
			}
			return	is_finish;
		}
	}
}
