/*
 * Holds three card skills. Attack draws one card, then sends every opposing battle character of
 * cost 1 or less to that player's energy zone, or deals barricade damage instead where a barricade
 * is present; Update advances one state per call and waits on card flags, tween callbacks and the
 * fade before finishing. Eternity adds 5000 power while it runs and removes it in Stop, which
 * IsExecute triggers once the card has evolved or the turn has ended. Evolution only supplies its
 * life border of 4, draw count 0 and hand type to DefaultEvolution.
 */
using UnityEngine;

namespace Battle.Skill_0258
{
	/*
	 * 効果：相手のバトルエリアにいるコスト１以下のキャラすべてをエナジーに置く。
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
		/// m_BarricadeNum counts barricade hits issued in BREAK, and m_BarricadeCnt counts their
		/// completion callbacks; BREAK_WAIT holds until the callbacks catch up.
		/// </summary>
		private int m_BarricadeNum;
		private int m_BarricadeCnt;

		public	enum STATE
		{
			NONE = 0,

			DRAW,
			MOVE_WAIT,
			FADE,	
			BREAK,
			BREAK_WAIT,
			BREAK_MOVE,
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
		
				// state_info and the current player are cached only when the idle checks pass;
				// once running, only the battle-phase check is made.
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
			// The counters are zeroed before the state check, so a refused Start also clears them
			// before Stop.
			m_BarricadeNum = 0;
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
					// Characters above cost 1 are marked DIM, which later steps read as not
					// targeted. Every character is raised to BattleTop whether targeted or not,
					// and all are restored in END.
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

					m_State = STATE.BREAK;
				}
				else
				{
					// With no targets, the fade and break stages are skipped; END still clears the
					// layers and DIM flags set above.
					m_State = STATE.END;
				}
				break;

			case STATE.BREAK:
					Info.AddActionLog( Info, CardInfo.ACT_TYPE.BREAKING );
				float delay = 0f;
				// Each target is staggered by 1.5 s. With three targets the effects start at 0,
				// 1.5 and 3.0 s, and the last scale-out starts at 3.0 + 1.8 s and lasts 0.2 s,
				// ending 5.0 s after this call.
				for( int i = 0;  i < target_player.CharacterCard.Count; i++ )
				{
					if( !target_player.CharacterCard[i].IsState( CardInfo.STATE.DIM ) )
					{
						// バリアが無い時
						if( !target_player.CharacterCard[i].IsBarricadeEffected() )
						{
							// エフェクト
							EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_BREAK, target_player.CharacterCard[i].Card.gameObject.transform.position, target_player.CharacterCard[i].Card.GetCardEffectRot(), 1f , LayerMask.NameToLayer( "BattleTop" ), delay);
							DSM.PlayDelayed("SE","22_skill_attack",0.3f+delay);

							Card card = target_player.CharacterCard[i].Card;
							card.Info.Position = CardInfo.POSITION.ENERGY;
							// CONTROL is set here and cleared only in the scale-out callback, so
							// BREAK_WAIT uses it as the still-animating flag; MOVE is cleared
							// while LeanTween moves and shrinks the card.
							card.Info.SetState( CardInfo.STATE.CONTROL, true );
							card.Info.SetState( CardInfo.STATE.MOVE, false );
							Vector3 pos = Field.Instance.m_FieldUI.GetEnergyPos(card.Info.PlayerType);
							LeanTween.move(card.gameObject,new Vector3(pos.x,pos.y,0f),0.3f).setEase(LeanTweenType.easeOutQuad).setDelay(1.5f+delay);
							LeanTween.scale(card.gameObject,new Vector3(0f,0f,0f),0.2f).setDelay(1.8f+delay).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
								card.Info.SetState( CardInfo.STATE.CONTROL, false );
								card.Info.SetState( CardInfo.STATE.HIDE, true );
								card.Info.SetState( CardInfo.STATE.REST, false );
								card.SetLayer(LayerMask.NameToLayer("Default"));
								card.Info.AddActionLog( Info, CardInfo.ACT_TYPE.BREAK );
							});
						}
						else
						{
							// A barricaded character is not moved; it takes one barricade damage
							// instead. m_BarricadeNum rises at once, and the callback raises
							// m_BarricadeCnt when the damage finishes.
							target_player.CharacterCard[i].BarricadeDamage( 1, delay, delay + Defines.BARRICADE_BREAK_TIME, delegate {
								m_BarricadeCnt++;
							});
							m_BarricadeNum++;
						}
						delay += 1.5f;
					}
				}
				m_State = STATE.BREAK_WAIT;
				break;

			case STATE.BREAK_WAIT:
				// 移動が終わるまで待ち
				bool is_target_move = false;
				for( int i = 0; i < target_player.CharacterCard.Count; i++)
				{
					if( target_player.CharacterCard[i].IsState( CardInfo.STATE.CONTROL ) )
					{
						is_target_move = true;
						break;
					}
				}

				// 移動が終わったら次へ
				if( !is_target_move && m_BarricadeCnt >= m_BarricadeNum )
				{
					m_State = STATE.BREAK_MOVE;
				}
				break;

			case STATE.BREAK_MOVE:
				// 背景を黒くしない
				Field.Instance.m_FieldUI.FadeOut();

				// キャラ移動
				target_player.AppendList( target_player.EnergyCard, target_player.CharacterCard, CardInfo.POSITION.ENERGY );
				target_player.TrimList( target_player.CharacterCard, CardInfo.POSITION.CHARACTER );
				for( int i = 0; i < target_player.CharacterCard.Count; i++ )
				{
					target_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
					target_player.CharacterCard[i].IsUpdateParam = true;
				}

				// エナジー数修正
				Field.Instance.m_FieldUI.SetEnergyNumber( target_player.EnergyCard.Count, target_player.HeroCard.PlayerType );

				m_State = STATE.END;
				break;

			case STATE.END:
				// フェードが終わるまで待機
				if( Field.Instance.m_FieldUI.IsFadeActive() )
				{
					break;
				}

				// 相手の移動が完了するまで待機
				bool is_end = false;
				// Waits for the fade and for every remaining character to drop MOVE, then restores
				// the Default layer and clears DIM on all of them.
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

	/*
	 * スキル：永遠
	 * 効果　：自分のターン中、パワー＋5000
	 */
	public class Eternity : SkillBase
	{
		private const int POWER_UP_PARAM = 5000;	// パワーアップ量

		/// <summary>
		/// Player passed to Start; both the power-up in Update and the power-down in Stop use it,
		/// so they act on the same side.
		/// </summary>
		private Player m_CurrentPlayer;	// 現在のプレイヤー
		private bool m_IsExecute;
		/// <summary>
		/// Set when IsExecute approves a start; IsPlayEffect returns it.
		/// </summary>
		private bool m_IsPlayEffect;

		public	Eternity(){}

		/*
		 * スキルインスタンス生成
		 */
		public static SkillBase Create()
		{
			return new Eternity();
		}

		/*
		 * スキルタイプ取得
		 */
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;
		}

		/*
		 * エフェクト再生
		 */
		public override bool IsPlayEffect()
		{
			return m_IsPlayEffect;
		}

		/*
		 * エフェクト再生
		 */
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3( 0f, 0f, 0f ) );
		}

		/*
		 * スキル実行可能であるか
		 */
		public override bool IsRunning( Player current_player, Player target_player )
		{
			return m_IsExecute;
		}

		/*
		 * スキル実行可能であるか
		 * state_info : 状態
		 * current_player : 手番プレイヤー
		 * target_player : 対象プレイヤー
		 * *戻り値 : trueであれば実行可能
		 */
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// 未実行時
			if( !m_IsExecute )
			{
				// 現在のプレイヤー以外は実行しない
				if( !IsCurrentTurn( state_info, current_player ) )
				{
					return false;
				}

				// ターン終了ならば次へ
				if( IsEndTurn( state_info ) )
				{
					return false;
				}

				// 発動できない場合は実行しない
				if( !IsEnableSkill( current_player, target_player ) )
				{
					return false;
				}

				m_IsPlayEffect = true;

				// 実行OK
				return true;
			}
			else
			{
				// While running, IsExecute never returns true; it only watches for evolution or
				// the end of turn and then calls Stop, which removes the 5000 power.
				if( Card.IsEvolution() || IsEndTurn( state_info ) )
				{
					Stop();
					m_IsExecute = false;
				}
			}

			// 実行しない
			return false;
		}

		/*
		 * スキル実行開始
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log = null )
		{
			m_IsExecute = true;
			m_CurrentPlayer = current_player;
			return true;
		}

		/*
		 * アップデート
		 * 戻り値：処理完了ならtrue
		 */
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	is_finish = true;
			// Applies the 5000 power to m_CurrentPlayer's field and finishes in the same call.
			CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM );
			return is_finish;
		}

		/*
		 * スキル実行終了
		 */
		public override void Stop()
		{
			CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM, null, false );
			m_IsExecute = false;
		}

		/*
		 * スキルリセット
		 */
		public override void Reset()
		{
			// Stop is called only while running, so a power-down is applied only after a Start.
			if( m_IsExecute )
			{
				Stop();
			}
			m_IsExecute = false;
		}
	}

	/*
	 * 進化(スキル)
	 * 自分のライフが４以下の時に手札２枚を控え室に置く
	 * その後、このカードの上にこのカードを置き→バトルゾーンに出す
	 * ＝置く動作を瞬間なしで行う
	 */
	public class Evolution : DefaultEvolution
	{
		private	const int DRAW_NUM = 0;
		private const int LIFE_BORDER = 4;

		/*
		 * コンストラクタ
		 */
		public	Evolution(){}

		/*
		 * スキルインスタンス生成
		 */
		public static SkillBase Create()
		{
			Evolution skill = new Evolution();
			// Passes LIFE_BORDER, DRAW_NUM and the hand type to DefaultEvolution; this class adds
			// nothing else.
			skill.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
			return skill;
		}
	}
}
