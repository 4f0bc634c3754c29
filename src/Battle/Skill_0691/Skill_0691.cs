/*
 * Defines three skills for this card. Attack only sets a draw of 1 and a power-up of 5000 on
 * DefaultAttack. Activated is a battle skill usable from the hero position when the player holds
 * energy. It sends exactly one energy away through EnergyToDrop, then one own character through
 * BattleToDrop, then one opponent character through TargetCharaToDrop. Each choice is written into
 * PlayLogInfo.Param, and the log is added once, at the end of the flow. Automatic inherits the
 * previous card's field power-up skill unchanged.
 */
using UnityEngine;

//*********************************************************************************

// 悟空：スクラ・バーン④『悟空』
namespace Battle.Skill_0691{
	//*********************************************************************************
	// 【戦闘開始時】1枚ドロー
	//*********************************************************************************
	public class Attack : DefaultAttack
	{
		const int DRAW_PARAM			= 1;
		/// <summary>
		/// Passed as SetParam's second argument, after the draw count.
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
	// 【起動】
	// 自身【キャラ】1体の横にEを1枚置いて自分のドロップから【孫悟空】を最大2枚手札へ戻す。
	//最後の戦闘でないならターン終了時に相手の手札とドロップと相手のフィールドのキャラ1枚の下から孫悟空を1枚選ぶ。それぞれ1枚ならE2Dせずにそのまま手札へ戻す。戻した枚数が2枚以上の場合にそれぞれターン終了時に本体から離れているエナジーを戻す。本体についている1枚を選ぶとカードに鎖をつけて「孫悟空属性2」にした状態でフィールドにいる相手のキャラ1種類1枚の下に置く。(選択カードセレクト、留め切り選択、持ち替えあり、光らせる)
	//*********************************************************************************
	public class Activated : SkillBase
	{
		/// <summary>
		/// Exact energy count the playing player must pick, enforced through
		/// SelectCardList.TYPE.NUM_NEED.
		/// </summary>
		const int E2D_NUM = 1;
		const int OWN_DROP_NUM = 1;
		const int ENEMY_DROP_NUM = 1;
		
		/// <summary>
		/// Param layout: slot 3 holds the energy count, followed by the energy indices, then the
		/// own and enemy character indices. With one energy chosen, its index fills only slot 4,
		/// leaving 5 and 6 for the character choices.
		/// </summary>
		public enum SKILL_PARAM_0691{
			E2D_SELECT_NUM				= 3,
			E2D_SELECT_INDEX			= 4,
			SELECT_OWN_CHARACTER_INDEX	= 5,
			SELECT_ENEMY_CHARACTER_INDEX	= 6,
		}
		
		//===============================================================
		// ローカル関数
		//===============================================================
		public static SkillBase Create(){
			return new Activated();
		}

		//------------------------------------
		EnergyToDrop			m_EnergyToDrop = new EnergyToDrop();
		BattleToDrop			m_BattleToDrop = new BattleToDrop();
		TargetCharaToDrop		m_TargetCharaToDrop = new TargetCharaToDrop();

		//------------------------------------

		private enum STATE {
			NONE,
			E2D_IN,
			E2D,
			OWN_CHARA_DROP,
			ENEMY_IN,
			ENEMY_CHARA_DROP,
			EXEC,
		}
		/// <summary>
		/// NONE means idle. IsRunning reports every other state as running, which blocks starting
		/// the skill again.
		/// </summary>
		STATE m_State = STATE.NONE;
		
		//===============================================================

		//------------------------------------
		public override bool IsPlayEffect(){ return ( m_State == STATE.E2D_IN ); }	// エフェクト演出区間をtrueに（エフェクトスキルのみ）

		//------------------------------------
		public override SKILL_TYPE GetSkillType(){ return SKILL_TYPE.ACTIVATED_BATTLE; }
		/// <summary>
		/// Plays only while in E2D_IN, matching IsPlayEffect, and rotates the effect with the
		/// card's effect rotation.
		/// </summary>
		public override void PlaySkillEffect(){
			if( m_State == STATE.E2D_IN ){
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
			}
		}
		
		//--------------------------------------
		public override bool IsRunning( Player current_player, Player target_player ){	// 起動中？連射禁止用
			if( m_State != STATE.NONE ){ return true; }	// 起動中
			return false;								// 起動中でないのでfalse
		}

		//------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ){
			// In NONE this decides readiness through SetReady. Once running it returns true only
			// at turn end, and Start then resets the skill through Stop.
			if( m_State == STATE.NONE ){
				if( !IsEnableSkill( current_player, target_player ) ){ return SetReady( false ); }	// 戦闘中区間
				// Only BATTLE or DEFENSE qualify. BATTLE requires the current player's turn, and
				// DEFENSE requires the target player's turn.
				if( state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE ){ return SetReady( false ); }					// 条件：アタックフェイズかカウンターチェック区間
				if( state_info.Phase != StateInfo.PHASE.DEFENSE ){
					if( !IsCurrentTurn( state_info, current_player ) ){ return SetReady( false ); }		// 条件：自分のターン
				}else{
					if( !IsCurrentTurn( state_info, target_player ) ){ return SetReady( false ); }		// 条件：ディフェンスは相手ターンが条件
				}
				if( Info.Position != CardInfo.POSITION.HERO ){ return SetReady( false ); }			// 本体にある
				// At least one energy card is required because the energy step needs exactly
				// E2D_NUM picks.
				if( current_player.EnergyCard.Count < 1 ){ return SetReady( false ); }				// 条件：E1枚以上置かれていること
				return SetReady( true );
			}else{
				// ターン終了時
				if( !IsEndTurn( state_info ) ){ return SetReady( false ); }
				return true;
			}
		}
		/// <summary>
		/// Stores the log passed in and clears readiness before the energy step.
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ){
			if( m_State == STATE.NONE ){
				SetReady( false );
				PlayLogInfo = log;
				
				m_State = STATE.E2D_IN;
				return true;
			}else{
				Stop();
				return false;
			}
		}

		//------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ){
			bool is_end = false;
			switch( m_State ){
			//--------------------------------------
			case STATE.E2D_IN:
				{
					bool is_play = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					
					// エナジー絞りこみ
					m_EnergyToDrop.TypeClear();
					// The playing player picks live. A replay restores the recorded count and each
					// index into the flow before StartFlow.
					if(is_play)
					{
						m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
						m_EnergyToDrop.SelectCardListFlow.NeedNum = E2D_NUM;
					}
					else
					{
						int num = PlayLogInfo.Param[(int)SKILL_PARAM_0691.E2D_SELECT_NUM];
						m_EnergyToDrop.m_SelectNum = num;
						for( int i = 0; i < num; i++ ){
							m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0691.E2D_SELECT_INDEX + i] );
						}
					}
					
					//	エナジーどっかやる
					m_EnergyToDrop.StartFlow( is_play, current_player, target_player, false );

					m_State = STATE.E2D;
				}
				break;
				
			//--------
			case STATE.E2D:
				// Runs once the energy flow is finished; the acting player copies the count and
				// indices into Param before the character steps overwrite nothing earlier in the
				// array.
				if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Card.Info ) ){
					bool is_play = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( is_play ){
						int select_num = m_EnergyToDrop.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0691.E2D_SELECT_NUM] = select_num;
						for( int i = 0; i < select_num; i++ ){
							PlayLogInfo.Param[(int)SKILL_PARAM_0691.E2D_SELECT_INDEX + i] = m_EnergyToDrop.m_SelectIndex[i];
						}

					}
					int num = 0;
					for( int i = 0; i < current_player.CharacterCard.Count; i++ ){
						current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );	// 光らせる
						num++;
					}
					// Own-character selection is skipped when the player has no characters or
					// IsBroryControll is set, and the flow goes straight to ENEMY_IN.
					if( num > 0 && !current_player.IsBroryControll ){
						if( is_play ){
							Field.Instance.m_FieldUI.FadeIn( 0.4f );
						}
						m_BattleToDrop.StartFlow( is_play, PlayLogInfo.Param[(int)SKILL_PARAM_0691.SELECT_OWN_CHARACTER_INDEX], StateInfo.IsBattleChange, true, true );
						m_State = STATE.OWN_CHARA_DROP;
					}else{
						m_State = STATE.ENEMY_IN;
					}
				}
				break;
				
			//--------
			case STATE.OWN_CHARA_DROP:
				if( m_BattleToDrop.UpdateFlow( Card.Info, current_player ) ){
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
						PlayLogInfo.Param[(int)SKILL_PARAM_0691.SELECT_OWN_CHARACTER_INDEX] = m_BattleToDrop.m_DropIndex;
					}
					m_State = STATE.ENEMY_IN;
				}
				break;

			//--------
			case STATE.ENEMY_IN:
				for( int i = 0; i < current_player.CharacterCard.Count; i++ ){
					current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );		// 光らせるやめる
				}
				{
					int num = 0;
					for( int i = 0; i < target_player.CharacterCard.Count; i++ ){
						target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );	// 光らせる
						num++;
					}
					if( num > 0 ){
						bool is_play = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play ){
							Field.Instance.m_FieldUI.FadeIn( 0.4f );
						}
						if( !is_play ){
							for( int i = 0; i < ENEMY_DROP_NUM; i++ ){
								m_TargetCharaToDrop.m_SelectCharaIndex[i] =			PlayLogInfo.Param[(int)SKILL_PARAM_0691.SELECT_ENEMY_CHARACTER_INDEX + i];
							}
						}
						m_TargetCharaToDrop.StartFlow( is_play, ENEMY_DROP_NUM, false, StateInfo.IsBattleChange, true );
						m_State = STATE.ENEMY_CHARA_DROP;
					}else{
						// When the opponent has no characters, the log is added here so the energy
						// and own-character choices are still recorded.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						m_State = STATE.EXEC;
					}
				}
				break;

			//--------
			case STATE.ENEMY_CHARA_DROP:
				if( m_TargetCharaToDrop.UpdateFlow( Card.Info, current_player, target_player ) ){
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
						for( int i = 0; i < ENEMY_DROP_NUM; i++ ){
							PlayLogInfo.Param[(int)SKILL_PARAM_0691.SELECT_ENEMY_CHARACTER_INDEX + i] = m_TargetCharaToDrop.m_SelectCharaIndex[i];
						}
						// Single AddLog on the full path, made after the enemy index is written.
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					for( int i = 0; i < ENEMY_DROP_NUM; i++ ){
						if( m_TargetCharaToDrop.m_SelectCharaIndex[i] != -1 ){
							m_TargetCharaToDrop.m_SelectCard[i].SetLayer( LayerMask.NameToLayer("Default") );	// 光らせるやめる
						}
					}
					m_State = STATE.EXEC;
				}
				break;

			//--------
			case STATE.EXEC:
				for( int i = 0; i < target_player.CharacterCard.Count; i++ ){
					target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );		// 光らせるやめる
				}
				Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
				is_end = true;
				break;
			}

			return is_end;
		}

		//--------------------------------------------------------------------
		public override void Stop(){
			// Returning to NONE makes IsRunning false and sends IsExecute back to checking the
			// usage conditions.
			m_State = STATE.NONE;	// ローカルワークの初期化
		}

	}//class

	
	//*********************************************************************************
	// 【自動】
	// 自分のターンの間自身のスキルA（自然）のコストが2減る。
	//*********************************************************************************
	public class Automatic : Battle.Skill_0690.Automatic
	{
	}

}
