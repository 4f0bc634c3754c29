/*
 * Defines three skills for this card. Activated is a main-phase skill, readied when its card is in
 * the hero position and the hand holds a card that CardTable.IsContainChar matches against
 * TARGET_CHARA_ID. It drops one such hand card through HandToDrop and draws DRAW_PARAM cards. If
 * the deck did not run out and the opponent has a character costing 2 or less, it moves one of
 * them to the energy position through TargetCharaToBreak. The choices are kept in Param slots 3
 * and 4, and the log is added once. Attack and Cooperation only set base parameters.
 */
using UnityEngine;

//*********************************************************************************

// 悟空：イマジン勝利⑥『悟空』
namespace Battle.Skill_0692{
	//*********************************************************************************
	// 【起動】
	// 自身のターン開始時にターンを行える場合、自分の手札から【孫悟空】を1枚選んでドロップへ送ったのちにその枚数分、自分の山札からドローする。相手フィールドにいるコスト2以下のキャラが存在するならば、山札ドローにより1枚でもカードがなくならない限り少ない相手のフィールドにいるLVの合計が3以下になるようにコストが2以下のキャラの下にE裏にして移動する。2枚以上あるならば、自分で選ぶ価値のみバランスが取れるように考慮し
	//*********************************************************************************
	public class Activated : SkillBase
	{
		const int DRAW_PARAM = 1;
		/// <summary>
		/// Compared against each opponent character's Cost: a cost-2 character is highlighted and
		/// selectable, while a cost-3 one is dimmed.
		/// </summary>
		const int TARGET_LEVEL_BORDER = 2;

		public enum SKILL_PARAM_0692{
			SELECT_HAND_INDEX		= 3,
			SELECT_CHARACTER_INDEX	= 4,
		}

		private enum STATE {
			NONE,
			FADE,
			HAND_DROP,
			DECK_DRAW,
			CHARA_BREAK,
			EXEC,
		}
		/// <summary>
		/// Used both for the readiness check in IsExecute and as the HandToDrop filter, so the card
		/// that enabled the skill is among those offered.
		/// </summary>
		readonly string TARGET_CHARA_ID = "孫悟空";
		HandToDrop				m_HandToDrop = new HandToDrop();
		DeckDrawToHand			m_DeckDrawToHand = new DeckDrawToHand();
		TargetCharaToBreak		m_TargetCharaToBreak = new TargetCharaToBreak();
		STATE m_State = STATE.NONE;
		int m_ExecTurn = 0;		// 起動した時のターン数
		
		// 必須の、カード固有メソッド
		public static SkillBase Create(){
			return new Activated();
		}

		//===============================================================
		
		//------------------------------------
		public override SKILL_TYPE GetSkillType(){ return SKILL_TYPE.ACTIVATED_MAIN; }

		//------------------------------------
		public override void PlaySkillEffect(){
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() , 0.0f);
		}
		public override bool IsPlayEffect(){ return false; }	// エフェクト演出区間をtrueに（常時エフェクトスキルのみ）

		//--------------------------------------
		public override bool IsRunning( Player current_player, Player target_player ){	// 起動中？連射禁止用
			if( m_State != STATE.NONE ){ return true; }	// 起動中
			return false;								// 起動中でないのでfalse
		}

		//------------------------------------
		// input state_info:スキル発動しているフェーズ情報
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ){
			if( m_State == STATE.NONE ){
				if( !IsEnableSkill( current_player, target_player ) ){ return SetReady( false ); }	// 戦闘中区間
				if( state_info.Phase != StateInfo.PHASE.MAIN ){ return SetReady( false ); }										// 条件：自フェイズ中

				if( !IsCurrentTurn( state_info, current_player ) ){ return SetReady( false ); }		// 条件：自分のターン

				if( Info.Position != CardInfo.POSITION.HERO ){ return SetReady( false ); }			// 本体にある
				for( int i = 0; i < current_player.HandCard.Count; i++ ){	// 手札にカードがあるならtrue
					if( CardTable.IsContainChar( current_player.HandCard[i].CharaID, TARGET_CHARA_ID ) ){	// 必須キャラ
						// Records the turn in which the skill became ready, which the running
						// branch compares against.
						m_ExecTurn = state_info.Turn;		// 起動ターン数
						return SetReady( true );
					}
				}
				return SetReady( false );
			}else{
				// ターンの最後なら終了
				if( m_ExecTurn == state_info.Turn ){
					// While the turn number still equals the recorded one, the skill reports not
					// ready. Once it differs, this returns true, and Start takes the Stop path.
					return SetReady( false );
				}
				return true;
			}
		}
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ){
			if( m_State == STATE.NONE ){
				PlayLogInfo = log;
				
				SetReady( false );
				m_State = STATE.FADE;
				return true;
			}else{
				Stop();
				return false;
			}
		}

		//------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ){
			bool is_end = false;
			
			// Computed once per Update before the switch and reused by every state.
			bool is_play = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

			switch( m_State ){
			case STATE.FADE:
				Field.Instance.m_FieldUI.FadeIn( 0.4f );
				if(!is_play)
				{
					// For a replay, the recorded hand index is set before StartFlow so the same
					// card is dropped.
					m_HandToDrop.m_SelectHandIndex	=	PlayLogInfo.Param[(int)SKILL_PARAM_0692.SELECT_HAND_INDEX];
				}
				m_HandToDrop.TargetType = HandToDrop.TARGET.CHARA;
				m_HandToDrop.CharaID = TARGET_CHARA_ID;
				
				m_HandToDrop.StartFlow( is_play );
				m_State = STATE.HAND_DROP;
				break;
				
			//--------------------------------------
			case STATE.HAND_DROP:
				if( m_HandToDrop.UpdateFlow( Info, current_player ) )
				{
					if( is_play ){
						PlayLogInfo.Param[(int)SKILL_PARAM_0692.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
					}
					Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
					
					// The draw starts only after the hand drop has finished and the fade has
					// closed.
					m_DeckDrawToHand.StartFlow(DRAW_PARAM);
					m_State = STATE.DECK_DRAW;
				}
				break;
			
			case STATE.DECK_DRAW:
				if(m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
				{
					int num_min_cost = 0;
					for( int i = 0; i < target_player.CharacterCard.Count; i++ ){
						if( target_player.CharacterCard[i].Cost <= TARGET_LEVEL_BORDER ){
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );	// 光らせる
							num_min_cost++;
						}else{
							target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );				// 元々光ってるキャラはDIM
						}
					}
					// Skips the break step when no opponent character qualifies or when the draw
					// ran out of deck.
					if( num_min_cost > 0 && !m_DeckDrawToHand.IsDeckOut ){
						Field.Instance.m_FieldUI.FadeIn(0.4f);

						if( !is_play ){
							m_TargetCharaToBreak.m_SelectCharaIndex[0] =	PlayLogInfo.Param[(int)SKILL_PARAM_0692.SELECT_CHARACTER_INDEX];
						}
						// Selects one character and moves it to POSITION.ENERGY; in a replay the
						// index preloaded above is used.
						m_TargetCharaToBreak.StartFlow( is_play, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
						m_State = STATE.CHARA_BREAK;
					}else{
						// On the skip path the log still goes out with the hand choice alone.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
						m_State = STATE.EXEC;
					}
				}
				break;

			//--------
			case STATE.CHARA_BREAK:
				if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) ){
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
						PlayLogInfo.Param[(int)SKILL_PARAM_0692.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
					m_State = STATE.EXEC;
				}
				break;
				
			//--------------------------------------
			case STATE.EXEC:
				// Undoes both marks from DECK_DRAW, the DIM state and the BattleTop layer, on
				// every opponent character.
				for( int i = 0; i < target_player.CharacterCard.Count; i++ ){
					target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );	// ディム属性消しておく
					target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );		// 光らせるやめる
				}

				is_end = true;
				break;
			}
			return is_end;
		}

		//--------------------------------------------------------------------
		public override void Stop(){	// 忘れずにリセット
			m_State = STATE.NONE;
		}

		//--------------------------------------------------------------------
		public override void Reset(){	// Stopよぶだけ
			// Reset has no extra work; it only clears the state through Stop.
			Stop();
		}
	}


	//*********************************************************************************
	// 通常攻撃LV1
	// 【光臨】の効果を持つ(『黒衣亡天/黒衣執天/黒衣龍天』を除く)
	// カードプレイ時、自分の手札1枚を1攻撃力、クリティカル値+1、ドロップへ送る。自分のドロップに魂がいる場合、本体が0ダメージでない限りさらにそのいずれかを1枚選んで手札へ戻す。自身光臨の場合、フィールドにいるいずれかのタマシイを本体の手前へ持ってくる。
	// 必須PARAM＝ドローPARAM＝1
	//*********************************************************************************
	public class Attack : DefaultAttack
	{
		const int DRAW_PARAM			= 1;
		/// <summary>
		/// Passed as the power-up argument to SetParam alongside the one-card draw.
		/// </summary>
		const int POWER_UP_PARAM		= 5000;

		// 必須の、カード固有メソッド
		public static SkillBase Create(){
			Attack ret = new Attack();
			ret.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND );
			return ret;
		}
	}

	//*********************************************************************************
	// 応援
	// 自分のターンの間、フィールドにいる自身を除く【タマシイ】1枚を応援する。相手ターンまで自分の本体LIFE+1。ドローが発生する場合、ドローせずに手札へ加える。
	// 必須PARAM＝ドローPARAM＝0
	// DRAW_NUM	＝　0
	//*********************************************************************************
	public class Cooperation : DefaultCooperation
	{
		/// <summary>
		/// Zero draw count, given to SetParam with DefaultCooperation.TYPE.HAND.
		/// </summary>
		public const int DRAW_NUM = 0;
		
		public static SkillBase Create(){
			Cooperation ret = new Cooperation();
			ret.SetParam( DRAW_NUM, DefaultCooperation.TYPE.HAND );	// 基本的にはDeckなのだが、必ず手札になるならHandでも！
			return ret;
		}
	}
}
