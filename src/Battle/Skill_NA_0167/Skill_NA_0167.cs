/*
 * Defines two skills for one card. Eternity only adds a factory to SkillBase. Automatic fires
 * while the card is in the bullet zone, the current player's hero color is "1" and the drop holds
 * at least SPARKING_NUM cards. It then draws DRAW_NUM card from the deck through DeckDrawToHand:
 * Start launches the draw, and Update polls it until END, which returns true.
 */
namespace Battle
{
	namespace Skill_NA_0167
	{
		/********************************************************************
		 * 永遠
		 ********************************************************************/
		public class Eternity : SkillBase
		{
			//----------------------------------------------------------------
			/**
			 * 永遠からスキルクラスを生成
			 *
			 * @param    無し
			 * @return   作成したクラス
			 */
			//----------------------------------------------------------------
			public static SkillBase Create()
			{
				return new Eternity();
			}
		}

		/********************************************************************
		 * 自動
		 ********************************************************************/
		public class Automatic : SkillBase
		{
			// 発動に必要なドロップの枚数
			public const int SPARKING_NUM = 5;
			// 引く枚数
			private const int DRAW_NUM = 1;

			// ステータス
			private enum STATE
			{
				NONE = 0,			// 何もしていない
				DRAW,				// 山札から引く
				END,				// 終了
			}

			// 現在のステータス
			private STATE		m_State = STATE.NONE;

			// スキル実行者
			private Player		m_CurrentPlayer = null;

			// 山札から手札に引く共通処理
			private DeckDrawToHand	m_DeckDrawToHand = new DeckDrawToHand();

			//----------------------------------------------------------------
			/**
			 * 自動からスキルクラスを生成
			 *
			 * @param    無し
			 * @return   作成したクラス
			 */
			//----------------------------------------------------------------
			public static SkillBase Create()
			{
				return new Automatic();
			}

			// スキルタイプを取得する
			//
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.AUTOMATIC;
			}

			// スキルエフェクト
			// スキルの発動時のエフェクトを表示
			//
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(
					EffectManager.EFFECT.SKILL_EXEC,
					Card.gameObject,
					Card.GetCardEffectRot(),
					0.0f );
			}

			public override bool IsPlayEffect()
			{
				return true;
			}

			// 実行可能かチェック
			//
			public override bool IsExecute(
										StateInfo state_info,
										Player current_player,
										Player target_player )
			{
				// The checks run only while idle. Returning true does not change the state; Start
				// does that.
				if( m_State == STATE.NONE ){
					// バレットに存在しなければ実行しない
					if( Info.Position != CardInfo.POSITION.BULLET ){
						return false;
					}
					// ヒーローの色が"1"でなければ実行しない
					if( current_player.HeroCard.Color != "1" ){
						return false;
					}
					// ドロップの枚数が足りなければ実行しない
					if( current_player.DropCard.Count < SPARKING_NUM ){
						return false;
					}
					return true;
				}

				// While running, leaving the bullet zone resets the skill to NONE; otherwise it
				// keeps reporting false.
				if( Info.Position != CardInfo.POSITION.BULLET ){
					Reset();
				}
				return false;
			}

			// スキルの開始
			// 実行可能ならtrue、不可能ならfalse
			//
			public override bool Start(
										Player current_player,
										Player target_player,
										PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;

				// The draw is only launched from NONE; a Start call while running stops the skill
				// instead.
				if( m_State == STATE.NONE ){
					PlayLogInfo = log;

					m_DeckDrawToHand.StartFlow( DRAW_NUM );

					m_State = STATE.DRAW;
					return true;
				}

				Stop();
				return false;
			}

			// スキルのアップデート
			//
			public override bool Update(
										PhaseBase phase,
										Player current_player,
										Player target_player )
			{
				bool	retval = false;

				switch( m_State )
				{
				// 山札から引く
				case STATE.DRAW:
					// Stays in DRAW until the draw flow reports completion.
					if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ) ){
						m_State = STATE.END;
					}
					break;

				// スキル終了
				case STATE.END:
					// END returns true on every Update until Reset.
					retval = true;
					break;
				}

				return retval;
			}

			// スキルの停止
			//
			public override void Stop()
			{
				// Stop and Reset have the same effect here: the state returns to NONE.
				Reset();
			}

			//----------------------------------------------------------------
			/**
			 * スキルをリセット
			 *
			 * @param    無し
			 * @return   無し
			 */
			//----------------------------------------------------------------
			public override void Reset()
			{
				m_State = STATE.NONE;
			}
		}
	}
}
