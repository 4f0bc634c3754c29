/*
 * Builds an attack skill that draws one card, then sends every opposing battle character of cost 1
 * or less to that player's drop pile, dealing one barricade damage instead to any target that has
 * a barricade. Update advances one state per call: draw, wait for the hand, mark targets, start
 * the staggered drops, wait for movement and barricade callbacks, move the lists, then wait for
 * the fade before restoring layers and reporting completion. IsExecute checks the attack
 * conditions only while idle, and only the battle phase while running.
 */
using UnityEngine;

namespace Battle.Skill_0259
{
	/*
	 * 効果：相手のバトルエリアにいるコスト１以下のキャラすべてを控え室に置く。
	 * 
	 * 攻撃時、カードを１ドローする
	 */
	public class Attack : DefaultAttack
	{
		private	const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 0;

		private const int LEVEL_BORDER = 1;
		private STATE m_State = STATE.NONE;
		/// <summary>
		/// m_BarricadeNum counts hits issued in DROP, and m_BarricadeCnt counts their callbacks;
		/// both are zeroed in Start, and DROP_MOVE waits until they match.
		/// </summary>
		private int m_BarricadeNum;
		private int m_BarricadeCnt;

		public	enum STATE
		{
			NONE = 0,

			DRAW,
			MOVE_WAIT,
			FADE,	
			DROP,
			DROP_MOVE,
			END,
		}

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
		 * エフェクト再生
		 */
		public override bool IsPlayEffect()
		{
			// True only between Start and the first Update call, because that call leaves DRAW.
			return (m_State == STATE.DRAW);
		}

		/*
		 * スキル実行可能であるか
		 */
		public	override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}
			return false;
		}

		/*
		 * 攻撃スキルを実行出来るか取得
		 * state_info : 状態
		 * current_player : 手番プレイヤー
		 * target_player : 対象プレイヤー
		 * *戻り値 : trueであれば実行可能
		 */
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// スキル未実行時
			if( m_State == STATE.NONE )
			{
				// 例外処理
				if( !IsExecuteAttackSkill( state_info, current_player ) )
				{
					return false;
				}

				// 発動できるか
				if( !IsEnableSkill( current_player, target_player ) )
				{
					return false;
				}

				// ターゲット判定
				switch( m_TargetType )
				{
				case TARGET_TYPE.LEADER:
					if( !IsLeaderAttack( current_player, target_player ) )
					{
						return false;
					}
					break;
				case TARGET_TYPE.BATTLE:
					if( !IsBattleAttack( current_player, target_player ) )
					{
						return false;
					}
					break;
				}
		
				m_StateInfo = state_info;
				aip = current_player;
			}
			else
			{
				// バトルフェイズでなければ実行しない
				if( !IsCurrentBattlePhase( state_info, current_player, null ) )
				{
					return false;
				}
			}

			return true;
		}

		/*
		 * スキル実行開始
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			aip = current_player;
			m_BarricadeNum = 0;
			// The counters are zeroed before the state check, so a refused Start also clears them
			// before Stop.
			m_BarricadeCnt = 0;
			if( m_State == STATE.NONE )
			{
				m_State = STATE.DRAW;
				return true;
			}
			Stop();
			return false;
		}

		/*
		 * アップデート
		 * 戻り値：処理完了ならtrue
		 */
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_finish = false;

			switch( m_State )
			{
			case STATE.DRAW:
				// 手札に１枚追加
				current_player.Deck.Draw( current_player.HandCard, 1 );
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

				m_State = STATE.MOVE_WAIT;
				break;

			case STATE.MOVE_WAIT:
				bool is_move = false;
				for( int i = 0; i < current_player.HandCard.Count; i++ )
				{
					if( current_player.HandCard[i].IsState( CardInfo.STATE.MOVE ) )
					{
						is_move = true;
						break;
					}
				}

				// 移動が終わったら次へ
				if( !is_move )
				{
					m_State = STATE.FADE;
				}
				break;


			case STATE.FADE:
				int select_cnt = 0;
				for( int i = 0; i < target_player.CharacterCard.Count; i++ )
				{
					// ターゲット変更
					target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
					// A cost above 1 gets DIM, marking the card as not targeted; every character
					// is raised to BattleTop first and restored in END.
					if( target_player.CharacterCard[i].Cost <= LEVEL_BORDER )
					{
						select_cnt++;
					}
					else
					{
						target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
					}
				}

				if( select_cnt > 0 )
				{
					// 背景を暗くする
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					Field.Instance.m_HandScrollList.End();

					m_State = STATE.DROP;
				}
				else
				{
					// With no targets, no fade is started and END can finish as soon as no
					// character is moving.
					m_State = STATE.END;
				}
				break;

			case STATE.DROP:
				// Targets are staggered 0.6 s apart: with three targets the effects start at 0,
				// 0.6 and 1.2 s, and each card's removal follows 0.3 s after its own effect.
				float delay = 0f;
				for( int i = 0;  i < target_player.CharacterCard.Count; i++ )
				{
					if( !target_player.CharacterCard[i].IsState( CardInfo.STATE.DIM ) )
					{
						if( !target_player.CharacterCard[i].IsBarricadeEffected() )
						{
							// エフェクト
							EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_BREAK, target_player.CharacterCard[i].Card.gameObject.transform.position, target_player.CharacterCard[i].Card.GetCardEffectRot(), 1f , LayerMask.NameToLayer( "BattleTop" ), delay);
							DSM.PlayDelayed("SE","22_skill_attack",0.3f+delay);

							target_player.CharacterCard[i].Position = CardInfo.POSITION.DROP;
							// PosIndex uses the character's list index i, not a count of dropped
							// cards: with 3 cards in the drop pile, targets at character slots 0
							// and 2 get positions 3 and 5.
							target_player.CharacterCard[i].PosIndex = target_player.DropCard.Count + i;
							target_player.CharacterCard[i].SetState( CardInfo.STATE.CONTROL, false );
							// The drop is driven by the card's MOVE flag, which DROP_MOVE waits
							// on, and SetDelay below holds it until its effect has played.
							target_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
							target_player.CharacterCard[i].SetState( CardInfo.STATE.REST, false );

							// 削除時間設定
							target_player.CharacterCard[i].Card.SetDelay( 0.3f + delay );
						}
						else
						{
							target_player.CharacterCard[i].BarricadeDamage( 1, delay, delay + Defines.BARRICADE_BREAK_TIME, delegate {
								m_BarricadeCnt++;
							});
							m_BarricadeNum++;
						}
						delay += 0.6f;
					}
				}
				m_State = STATE.DROP_MOVE;
				break;

			case STATE.DROP_MOVE:
				// 移動が終わるまで待ち
				bool is_target_move = false;
				for( int i = 0; i < target_player.CharacterCard.Count; i++)
				{
					if( target_player.CharacterCard[i].IsState( CardInfo.STATE.MOVE ) )
					{
						is_target_move = true;
						break;
					}
				}

				// 移動が終わったら次へ
				if( !is_target_move && m_BarricadeCnt >= m_BarricadeNum )
				{
					// 背景を黒くしない
					Field.Instance.m_FieldUI.FadeOut();

					// キャラ移動
					target_player.AppendList( target_player.DropCard, target_player.CharacterCard, CardInfo.POSITION.DROP );
					target_player.TrimList( target_player.CharacterCard, CardInfo.POSITION.CHARACTER );
					for( int i = 0; i < target_player.CharacterCard.Count; i++ )
					{
						target_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
						target_player.CharacterCard[i].IsUpdateParam = true;
					}
					Field.Instance.DropParamUpdate( target_player.DropCard.Count, target_player.HeroCard.PlayerType );

					m_State = STATE.END;
				}
				break;

			case STATE.END:
				// フェードが終わるまで待機
				if( Field.Instance.m_FieldUI.IsFadeActive() )
				{
					break;
				}

				// 相手の移動が完了するまで待機
				bool is_end = false;
				for( int i = 0; i < target_player.CharacterCard.Count; i++ )
				{
					if( target_player.CharacterCard[i].IsState( CardInfo.STATE.MOVE ) )
					{
						is_end = true;
						break;
					}
				}
				if( !is_end )
				{
					// 攻撃後処理
					{
						// ターゲット変更
						for( int i = 0; i < target_player.CharacterCard.Count; i++ )
						{
							// Every character was raised to BattleTop in FADE, so each one is
							// returned to Default here and its DIM mark cleared.
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
							target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
							target_player.CharacterCard[i].IsUpdateParam = true;
						}
					}

					is_finish = true;
				}
				break;
			}

			return is_finish;
		}

		/*
		 * スキル実行終了
		 */
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		/*
		 * スキルリセット
		 */
		public override void Reset()
		{
			Stop();
		}
	}
}
