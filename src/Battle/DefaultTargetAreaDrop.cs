/*
 * Sends every card in the target player's chosen area (battle, bullet or both) to the drop pile,
 * while barricade cards only take one point of damage. Update moves through FADE, DROP, DROP_MOVE
 * and END. FADE counts targets and raises them to the BattleTop layer. DROP schedules staggered
 * break effects and moves. DROP_MOVE waits for moves and barricade callbacks, then subtracts the
 * dropped bullets' power from a battle total and moves the lists. m_TargetType comes from
 * SetParam; if it is never set, it is BATTLE, the enum's default value.
 */
using System;
using UnityEngine;

//----------------------
// スキル：指定エリアドロップ
// 概要：指定のエリアのパーツを全て捨て札に移動させます。（バリアパーツはダメージのみ）
//----------------------
namespace Battle
{
	public class DefaultTargetAreaDrop : SkillBase
	{
		//===========================================================
		// スキル情報
		//===========================================================
		protected enum STATE
		{
			NONE,			// なし
			FADE,			// フェードする
			DROP,			// ドロップする
			DROP_MOVE,		// ドロップの移動チェック
			END,			// 終了
		}

		protected enum TARGET_TYPE
		{
			BATTLE,
			BULLET,
			ALL,
		}

		protected STATE			m_State;
		/// <summary>
		/// Captured in IsExecute and read in DROP_MOVE to decide which side's power total is
		/// reduced.
		/// </summary>
		protected StateInfo		m_StateInfo;
		protected TARGET_TYPE	m_TargetType;
		protected Player 		m_CurrentPlayer;
		protected Player 		m_TargetPlayer;
		/// <summary>
		/// m_BarricadeNum counts barricade cards hit in DROP, and m_BarricadeCnt counts their
		/// finished damage callbacks; DROP_MOVE waits until the count reaches the number.
		/// </summary>
		private int 			m_BarricadeNum;
		private int 			m_BarricadeCnt;

		//---------------------------------------
		// スキルタイプを返す
		//---------------------------------------
		public override SKILL_TYPE GetSkillType() {
			return SKILL_TYPE.AUTOMATIC;
		}
		//---------------------------------------
		// スキルエフェクト再生
		//---------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
		}
		//---------------------------------------
		// スキル開始判定
		//---------------------------------------
		public override bool IsPlayEffect()
		{
			return ( m_State == STATE.FADE );
		}
		//----------------------------------------
		// スキル開始判定
		//----------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// The state info is stored on every call, even when the skill is already running.
			m_StateInfo = state_info;

			if( m_State == STATE.NONE )
			{
				return true;
			}
			return false;
		}
		//----------------------------------------
		// スキル処理を開始する
		//----------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			m_TargetPlayer  = target_player;
			// Counters are cleared on every Start call, including one that is rejected because the
			// state is not NONE.
			m_BarricadeNum = 0;
			m_BarricadeCnt = 0;

			if( m_State == STATE.NONE )
			{
				m_State = STATE.FADE;
				return true;
			}
			return false;
		}
		//----------------------------------------
		// 対象エリアを設定する
		//----------------------------------------
		protected void SetParam(TARGET_TYPE type)
		{
			m_TargetType = type;
		}

		//----------------------------------------
		// 更新処理
		//----------------------------------------
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool	complete = false;

			// メインステート・・・スキル処理開始
			switch( m_State )
			{
			case STATE.FADE:

				// 必要なパーツ数をカウント
				int iDropCnt = 0;
				// Only counting and relayering happen here; with zero targets the skill goes to
				// END without fading the field.
				if(m_TargetType == TARGET_TYPE.ALL || m_TargetType == TARGET_TYPE.BATTLE )
				{
					for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ )
					{
						target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop"));
						iDropCnt++;
					}
				}

				if(m_TargetType == TARGET_TYPE.ALL || m_TargetType == TARGET_TYPE.BULLET )
				{
					for( int i = 0 ; i < target_player.BulletCard.Count ; i++ )
					{
						target_player.BulletCard[i].Card.SetLayer( LayerMask.NameToLayer ("BattleTop"));
						iDropCnt++;
					}
				}

				if( iDropCnt > 0 )
				{
					// Fades the field, disables the next button and ends hand scrolling before the
					// drops play.
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					Field.Instance.m_HandScrollList.End();
					m_State = STATE.DROP;
				}
				// 無ければ終了
				else
				{
					m_State = STATE.END;
				}

				break;

			case STATE.DROP:

				// Each target adds 0.6 s, so the third card's break effect starts at 1.2 s and its
				// sound and move start at 1.5 s; bullet cards go first, and the delay carries over
				// into the battle loop.
				float delay = 0.0f;
				// バレット内
				if(m_TargetType == TARGET_TYPE.ALL || m_TargetType == TARGET_TYPE.BULLET )
				{
					for( int i = 0 ; i < target_player.BulletCard.Count ; i++ )
					{
						if( !target_player.BulletCard[i].IsBarricadeEffected() )
						{
							// エフェクト追加（必要ならtransform.positionに座標をいれる）
							EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_BREAK, target_player.BulletCard[i].Card.gameObject.transform.position, target_player.BulletCard[i].Card.GetCardEffectRot(),
								1.0f, LayerMask.NameToLayer("BattleTop"), delay);
							DSM.PlayDelayed("SE", "22_skill_attack", (0.3f + delay), false);

							// 捨て札に追加
							target_player.BulletCard[i].Position = CardInfo.POSITION.DROP;
							// PosIndex is DropCard.Count plus the card's index in its own list;
							// for example, with 5 cards in DropCard, the bullet at index 2 gets 7.
							target_player.BulletCard[i].PosIndex = target_player.DropCard.Count + i;
							target_player.BulletCard[i].SetState( CardInfo.STATE.CONTROL, false );
							target_player.BulletCard[i].SetState( CardInfo.STATE.MOVE, true );
							target_player.BulletCard[i].Card.SetDelay(0.3f + delay);
						}
						// バリアパーツの場合は1回だけ攻撃可能に
						else
						{
							// Barricade cards stay where they are; the callback bumps
							// m_BarricadeCnt when the damage finishes, and DROP_MOVE waits on it.
							target_player.BulletCard[i].BarricadeDamage( 1, delay, delay + Defines.BARRICADE_BREAK_TIME, ()=>{
								m_BarricadeCnt++;
							});
							m_BarricadeNum++;
						}

						// ディレイを足す
						delay += 0.6f;
					}
				}

				if(m_TargetType == TARGET_TYPE.ALL || m_TargetType == TARGET_TYPE.BATTLE )
				{
					for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ )
					{
						if( !target_player.CharacterCard[i].IsBarricadeEffected() )
						{
							// バトル中のパーツの場合、攻撃&ディフェンス中パーツから消す。
							if( target_player.AttackCard != null && target_player.AttackCard.UID == target_player.CharacterCard[i].UID)
							{
								// A dropped card that is target_player's attacker or
								// current_player's target is cleared from that slot.
								target_player.AttackCard = null;
							}
							else if( current_player.TargetCard != null && current_player.TargetCard.UID == target_player.CharacterCard[i].UID)
							{
								current_player.TargetCard = null;
							}

							// エフェクト追加（必要ならtransform.positionに座標をいれる）
							EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_BREAK, target_player.CharacterCard[i].Card.gameObject.transform.position, target_player.CharacterCard[i].Card.GetCardEffectRot(),
								1.0f, LayerMask.NameToLayer("BattleTop"), delay);
							DSM.PlayDelayed("SE", "22_skill_attack", (0.3f + delay), false);
						
							// 捨て札に追加
							target_player.CharacterCard[i].Position = CardInfo.POSITION.DROP;
							target_player.CharacterCard[i].PosIndex = target_player.DropCard.Count + i;
							target_player.CharacterCard[i].SetState( CardInfo.STATE.CONTROL, false );
							target_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
							// Battle cards also lose REST, which the bullet loop does not touch.
							target_player.CharacterCard[i].SetState( CardInfo.STATE.REST, false );
							target_player.CharacterCard[i].Card.SetDelay(0.3f + delay);
						}
						// バリアパーツの場合は1回だけ攻撃可能に
						else
						{
							target_player.CharacterCard[i].BarricadeDamage( 1, delay, delay + Defines.BARRICADE_BREAK_TIME, ()=>{
								m_BarricadeCnt++;
							});
							m_BarricadeNum++;
						}

						// ディレイを足す
						delay += 0.6f;
					}
				}

				// DROP runs once; polling starts on the next Update.
				m_State = STATE.DROP_MOVE;
				break;

			case STATE.DROP_MOVE:
				{
					// 移動中フラグ
					bool	isMove = false;

	
					// If any target card in either area still has MOVE, the state stays here for
					// another Update.
					if(m_TargetType == TARGET_TYPE.ALL || m_TargetType == TARGET_TYPE.BULLET )
					{
						// 移動中のカードがあるかチェック
						for( int i = 0 ; i < target_player.BulletCard.Count ; i++ )
						{
							if( target_player.BulletCard[i].IsState( CardInfo.STATE.MOVE ) )
							{
								isMove = true;
								break;
							}
						}
					}

					if(m_TargetType == TARGET_TYPE.ALL || m_TargetType == TARGET_TYPE.BATTLE )
					{
						// 移動中のカードがあるかチェック
						for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ )
						{
							if( target_player.CharacterCard[i].IsState( CardInfo.STATE.MOVE ) )
							{
								isMove = true;
								break;
							}
						}
					}
					// 全カードの移動が完了している場合
					if( !isMove && m_BarricadeCnt >= m_BarricadeNum )
					{
						// Reached only when no target card is moving and every barricade callback
						// has fired.
						Field.Instance.m_FieldUI.FadeOut(null, 0);
						// Sums ComboPower over bullet cards now marked DROP, so barricaded bullets
						// are not counted; for example, dropped bullets with 2 and 3 give 5.
						int deletePower = 0;
						for( int i = 0 ; i < target_player.BulletCard.Count ; i++ )
						{
							if( target_player.BulletCard[i].Position == CardInfo.POSITION.DROP )
							{
								deletePower += target_player.BulletCard[i].ComboPower;
							}
						}


						// バレットがドロップしたことにより、バトル中パーツの攻撃力を下げる。
						if( m_StateInfo.GetCurrentPlayerID() == current_player.Info.ID )
						{
							// When the state info's current player is current_player, the loss
							// goes to TargetTotalPower; otherwise it goes to
							// target_player.AttackTotalPower. The display tweens over 0.4 s while
							// the stored value changes at once, so 12 with 5 dropped becomes 7.
							LeanTween.value(this.Card.gameObject, current_player.TargetTotalPower, current_player.TargetTotalPower - deletePower, 0.4f).setOnUpdate( Field.Instance.PowerParamUpdate ).setOnUpdateParam( (int)target_player.HeroCard.PlayerType);
							current_player.TargetTotalPower = current_player.TargetTotalPower - deletePower;
						}
						else
						{
							LeanTween.value(this.Card.gameObject, target_player.AttackTotalPower, target_player.AttackTotalPower - deletePower, 0.4f).setOnUpdate( Field.Instance.PowerParamUpdate ).setOnUpdateParam( (int)target_player.HeroCard.PlayerType);
							target_player.AttackTotalPower = target_player.AttackTotalPower - deletePower;
						}

						if(m_TargetType == TARGET_TYPE.ALL || m_TargetType == TARGET_TYPE.BULLET )
						{
							// レイヤーを元に戻す
							for( int i = 0 ; i < target_player.BulletCard.Count ; i++ )
							{
								// Layers are reset for every card in the list before it is split,
								// including barricade cards that are not dropped.
								target_player.BulletCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
							}
							
							// Drop側の配列に移動させる
							target_player.AppendList( target_player.DropCard, target_player.BulletCard, CardInfo.POSITION.DROP );
							target_player.TrimList( target_player.BulletCard, CardInfo.POSITION.BULLET );
						}
						
						if(m_TargetType == TARGET_TYPE.ALL || m_TargetType == TARGET_TYPE.BATTLE )
						{
							// レイヤーを元に戻す
							for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ )
							{
								target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
							}
							
							// Drop側の配列に移動させる
							target_player.AppendList( target_player.DropCard, target_player.CharacterCard, CardInfo.POSITION.DROP );
							target_player.TrimList( target_player.CharacterCard, CardInfo.POSITION.CHARACTER );
						}

						// The drop pile count display is refreshed after both areas have been
						// processed.
						Field.Instance.DropParamUpdate( target_player.DropCard.Count, target_player.HeroCard.PlayerType);
					
						m_State = STATE.END;
					}
				}
				break;

			case STATE.END:

				// END reports completion on this and every later Update.
				complete = true;
				break;
			}

			return complete;
		}

	}
}
