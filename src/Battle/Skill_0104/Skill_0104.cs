/*
 * DefDropActivated is a main-phase activated skill, shared with Skill_0105, that drops one of the
 * player's hand cards and then one opponent character. An opponent character is eligible when its
 * cost, clamped at 0, is at most m_LevelBorder. Start prepares HandToDrop, and Update runs FADE,
 * HAND_DROP, CHARA_DROP (skipped when nothing is eligible), FADEOUT and END. The playing side
 * writes both indices into its PlayLogInfo and sends it once; the other side reads the same slots
 * to replay the choices.
 */
using UnityEngine;

namespace Battle.Skill_0104 {
	/**
	 * @brief アタック:04弾(リズ)
	 */
	public class Attack : DefaultAttack {
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;
		public Attack() {
			
		}
		public static SkillBase Create() {
			Attack _obj = new Attack();
			_obj.SetParam( DRAW_PARAM , POWER_UP_PARAM , TARGET_TYPE.LEADER , 0 , DRAW_TYPE.HAND );
			return _obj;
		}
	}	//class Attack

	/**
	 * @brief 起動:04弾(リズ)
	 */
	public class Activated : DefDropActivated {
		private const int LEVEL_BORDER = 1;
		
		public Activated() {
		}
		public static SkillBase Create() {
			Activated _obj = new Activated();
			// Border 1: only opponent characters with cost 1 or lower can be picked.
			_obj.SetParam( LEVEL_BORDER );
			return _obj;
		}
	}	//class Activated
	
	/**
	 * @brief 起動:手札ドロップ＆キャラドロップ共通
	 */
	public class DefDropActivated : SkillBase {
		/** スキル固有パラメータ */
		public enum SKILL_PARAM_0104 {
			/// <summary>
			/// PlayLogInfo.Param slots 3 and 4 carry the chosen hand index and character index
			/// between the two sides.
			/// </summary>
			SELECT_HAND_INDEX		= 3 ,	// カードのインデックス
			SELECT_CHARACTER_INDEX		,	// カードのインデックス
		}
		
		private const int DROP_NUM = 1;

		//制御状態
		private enum STATE {
			NONE = 0 ,						//使用しない
			FADE ,							//フェードイン
			HAND_DROP ,						//ハンドドロップ選択
			CHARA_DROP ,					//キャラドロップ選択
			FADEOUT ,						//フェードアウト
			END ,							//終了
		}
		
		private STATE				m_State;		//制御管理
		private int      			m_ExecTurn;
		private StateInfo			m_StateInfo;
		
		private int					m_LevelBorder;
		private HandToDrop			m_HandToDrop = new HandToDrop();
		private TargetCharaToDrop	m_TargetCharaToDrop = new TargetCharaToDrop();
		
		public DefDropActivated() {
		}
		/// <summary>
		/// Called from subclass Create methods; it is the only place m_LevelBorder is set.
		/// </summary>
		protected void SetParam( int level_border ) {
			m_LevelBorder = level_border;
		}
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_MAIN; }
		/**
		 *	@brief	スキルエフェクト演出
		 */
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC , Card.gameObject , Card.GetCardEffectRot() , 0.0f );
		}
		public override bool IsPlayEffect() { return false; }
		/// <summary>
		/// True in every state but NONE, including END, so the skill counts as running until Stop
		/// or Reset.
		/// </summary>
		public override bool IsRunning( Player current_player , Player target_player ) {
			if( m_State != STATE.NONE ) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// The first check returns false without touching the ready flag; every later refusal goes
		/// through SetReady(false).
		/// </summary>
		public override bool IsExecute( StateInfo state_info , Player current_player , Player target_player ) {
			if( m_State == STATE.NONE ) {
				//発動判定
				if( IsEnableSkill( current_player , target_player ) == false )
					return false;
				if( state_info.Phase != StateInfo.PHASE.MAIN ) {
					return SetReady( false );
				}
				if( IsCurrentTurn( state_info , current_player ) == false ) {
					//相手のターンには使えない
					return SetReady( false );
				}
				if( Info.Position != CardInfo.POSITION.HERO ) {
					return SetReady( false );
				}
				// A hand card is required because the flow always starts with a hand drop.
				if( current_player.HandCard.Count > 0 ) {
					m_ExecTurn = state_info.Turn;
					m_StateInfo = state_info;
					return SetReady( true );
				}
				return SetReady( false );
			} else {
				//同一ターンに複数回起動しない
				if( m_ExecTurn == state_info.Turn ) {
					return SetReady( false );
				}
				return true;
			}
		}
		public override bool Start( Player current_player , Player target_player , PlayLogInfo log ) {
			if( m_State == STATE.NONE ) {
				// IsPlayPlayerLog on this log decides which side is local; the replaying side
				// presets its index from slot 3.
				PlayLogInfo = log;
				
				//手札はキーを記録しない
				bool is_play = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ); 
				if( is_play == false ) {
					m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0104.SELECT_HAND_INDEX];
				}
				m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
				m_HandToDrop.StartFlow( is_play );
				
				//多重起動防止
				m_State = STATE.FADE;

				//起動スキルはゲージアップ
				SetReady( false );
				return true;
			}
			// Reached when Start is called outside NONE, the later-turn path from IsExecute.
			Stop();
			return false;
		}
		public override bool Update( PhaseBase phase, Player current_player , Player target_player ) {
			bool result = false;
			switch( m_State ) {
			case STATE.FADE:
				Field.Instance.m_FieldUI.FadeIn( 0.4f );
				
				m_State = STATE.HAND_DROP;
				break;
			case STATE.HAND_DROP:
				if( m_HandToDrop.UpdateFlow( Info , current_player ) == true ) {
					// The hand index is only written here; the log is sent after the character
					// step or the no-target branch.
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) {
						//送信は即行
						PlayLogInfo.Param[(int)SKILL_PARAM_0104.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
					}
					
					//キャラドロップ
					int draw_num = 0;
					// Eligible cards move to the BattleTop layer and the rest are dimmed. Example:
					// border 1, costs 0, 1, 3, -2 gives draw_num 3 (-2 clamps to 0) and dims the
					// cost-3 card.
					for( int p = 0; p < target_player.CharacterCard.Count; p++ ) {
						if( Mathf.Max( 0 , target_player.CharacterCard[p].Cost) <= m_LevelBorder) {
							target_player.CharacterCard[p].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
							draw_num++;
						} else {
							target_player.CharacterCard[p].SetState( CardInfo.STATE.DIM , true );
						}
					}
					if( draw_num > 0 ) {
			 			//キャラクターカードがあったらドロップ
						bool is_play = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play == false ) {
							// Only index 0 is used because StartFlow is asked for one character.
							m_TargetCharaToDrop.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0104.SELECT_CHARACTER_INDEX];
						}
						m_TargetCharaToDrop.StartFlow( is_play , 1 , false , StateInfo.IsBattleChange );
						m_State = STATE.CHARA_DROP;
					} else {
						//選択対象のキャラクターがいなかったら
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) {
							//送信は即行
							PlayLogInfo.Param[(int)SKILL_PARAM_0104.SELECT_CHARACTER_INDEX] = -1;
							// Slot 4 holds -1 so the replaying side knows no character was picked.
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						Field.Instance.m_FieldUI.FadeOut( null , 0.0f );
						m_State = STATE.FADEOUT;
					}
				}
				break;
			case STATE.CHARA_DROP:
				if( m_TargetCharaToDrop.UpdateFlow( Info , current_player , target_player ) == true ) {
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) {
						//送信は即行
						PlayLogInfo.Param[(int)SKILL_PARAM_0104.SELECT_CHARACTER_INDEX] = m_TargetCharaToDrop.m_SelectCharaIndex[0];
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					// -1 means no character was chosen, so there is no card whose layer needs
					// restoring.
					if( m_TargetCharaToDrop.m_SelectCharaIndex[0] != -1 ) {
						m_TargetCharaToDrop.m_SelectCard[0].SetLayer( LayerMask.NameToLayer("Default") );
					}
					Field.Instance.m_FieldUI.FadeOut( null , 0.0f );
					m_State = STATE.FADEOUT;
				}
				break;
			case STATE.FADEOUT:
				// Waits for the fade to finish, then restores layer and DIM on every opponent
				// character, whichever were changed.
				if( Field.Instance.m_FieldUI.IsFadeActive() == false ) {
					//@memo 複数の判定で使用するので、最後にリフレッシュ
					for( int p = 0; p < target_player.CharacterCard.Count; p++ ) {
						target_player.CharacterCard[p].Card.SetLayer( LayerMask.NameToLayer("Default") );
						target_player.CharacterCard[p].SetState( CardInfo.STATE.DIM , false );
					}
					
					m_State = STATE.END;
				}
				break;
			case STATE.END:
				result = true;
				break;
			}
			return result;
		}
		/// <summary>
		/// Only clears the state; this skill leaves no lasting effect to undo.
		/// </summary>
		public override void Stop() {
			m_State = STATE.NONE;
		}
		public override void Reset() {
			Stop();
		}
	}	//class DefDropActivated

	/**
	 * @brief 進化:04弾(リズ)
	 */
	public class Evolution : DefaultEvolution {
		private const int DRAW_NUM = 1;
		private const int LIFE_BORDER = 3;
		
		public Evolution() {
			
		}
		
		public static SkillBase Create() {
			Evolution _obj = new Evolution();
			// Passes life border 3 and draw 1 to hand to the evolution base class.
			_obj.SetParam( LIFE_BORDER , DRAW_NUM , TYPE.HAND );
			return _obj;
		}
	}	//class Evolution
}	//namespace Battle.Skill_0104
