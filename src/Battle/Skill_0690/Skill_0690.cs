/*
 * Defines this card's skills as state machines that the battle phase drives through repeated
 * Update calls, each returning true once its flow is finished. Attack waits until its defense
 * state is UP. It then lets the player send one of their own field characters to the drop through
 * BattleToDrop, then one opponent character through TargetCharaToDrop. The acting player writes
 * each choice into PlayLogInfo.Param, and a player replaying a received log reads the choices back
 * from it. Automatic adds a 10000 field power-up when its conditions hold and removes it at turn
 * end. Evolution only configures its base class.
 */
using UnityEngine;

//*********************************************************************************

// 悟空：ゴールド④『悟空』
namespace Battle.Skill_0690{
	//*********************************************************************************
	// 通常攻撃LV1
	// 自分の手札1枚を1攻撃力、クリティカル値+1、ドロップへ送る。相手のフィールドにいるキャラ1枚のコスト分のカードを相手の手札からドロップへ送る。自身が手札からのプレイ、もしくは進化手段としてキャラになった場合、自分のドロップにあるなら1枚を山札からドローに読み替える。自身光臨の場合、フィールドから本体から離れているタマシイ1枚を山札からドローに読み替える。
	// 必須PARAM＝ドローPARAM＝1
	//*********************************************************************************
	public class Attack : DefaultAttack
	{
		/// <summary>
		/// Passed as the first argument of SetParam in Create, with TARGET_TYPE.NONE and
		/// DRAW_TYPE.HAND.
		/// </summary>
		const int DRAW_PARAM		= 1;
		/// <summary>
		/// Number of opponent characters chosen, and also the number of consecutive Param slots
		/// read and written from SELECT_ENEMY_CHARACTER_INDEX onward.
		/// </summary>
		private const int ENEMY_DROP_NUM = 1;

		/// <summary>
		/// Slots in PlayLogInfo.Param that carry this skill's choices between players. With
		/// ENEMY_DROP_NUM at 1, the enemy choice fills only slot 4 and never reaches the
		/// own-character slot 3.
		/// </summary>
		public enum SKILL_PARAM_0690{
			SELECT_OWN_CHARACTER_INDEX	= 3,//自分のキャラ選択
			SELECT_ENEMY_CHARACTER_INDEX	= 4,//相手のキャラ選択
		}

		public static SkillBase Create(){
			Attack ret = new Attack();
			ret.SetParam(DRAW_PARAM, 0, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
			return ret;
		}
		
		//===============================================================
		// ローカル関数
		//===============================================================
		BattleToDrop			m_BattleToDrop = new BattleToDrop();
		/// <summary>
		/// The two helper flows keep their own selection results (m_DropIndex, m_SelectCharaIndex,
		/// m_SelectCard), which Update reads only after the matching UpdateFlow returns true.
		/// </summary>
		TargetCharaToDrop		m_TargetCharaToDrop = new TargetCharaToDrop();
		
		/// <summary>
		/// The active player runs IN, OWN_CHARA_DROP, ENEMY_IN, ENEMY_CHARA_DROP and EXEC in order.
		/// The other player starts in CONNECT_WAITING and joins at IN once the SKILL log arrives.
		/// </summary>
		private enum STATE {
			IN,
			CONNECT_WAITING,
			OWN_CHARA_DROP,
			ENEMY_IN,
			ENEMY_CHARA_DROP,
			EXEC,
		}
		STATE m_State = STATE.IN;
		
		//===============================================================
		
		//------------------------------------
		// 通常攻撃、攻撃力有無の状態
		//------------------------------------
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log){
			// The starting state is chosen only while the defense state is still NONE. The turn
			// player begins selecting, and the other side waits for that player's log.
			if( m_DefState == DEF_STATE.NONE ){
				m_State = IsActiveTurnPlayer(StateInfo, current_player) ? STATE.IN : STATE.CONNECT_WAITING;
			}
			return base.Start( current_player, target_player, log );
		}
		
		//------------------------------------
		// 通常攻撃の実行 
		//--------------------------------------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ){
			bool is_end = false;

			// Until the base flow reaches DEF_STATE.UP, only the base Update runs and false is
			// returned, so none of the selection steps below start early.
			if( m_DefState != DEF_STATE.UP ){
				base.Update( phase, current_player, target_player );		// 攻撃力ないので復帰待ち
				return is_end;
			}

			switch( m_State ){
			//--------------------------------------
			case STATE.IN:
				// Only the turn player creates a fresh log here. A waiting player reaches IN with
				// PlayLogInfo already replaced by the log received in CONNECT_WAITING.
				if( IsActiveTurnPlayer( StateInfo, current_player ) ){
					PlayLogInfo = new PlayLogInfo( StateInfo );
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
				}
				{
					// Every own character is highlighted, so num ends equal to
					// CharacterCard.Count. Zero means there is nothing to send, and the own-drop
					// step is skipped.
					int num = 0;
					for( int i = 0; i < current_player.CharacterCard.Count; i++ ){
						current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );	// 光らせる
						num++;
					}
					if( num > 0 && !current_player.IsBroryControll ){
						bool is_play = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play ){
							Field.Instance.m_FieldUI.FadeIn( 0.4f );
						}
						// When replaying, the index already recorded in slot 3 drives the flow.
						// When playing, the slot's current value is passed in and then overwritten
						// once the flow completes.
						m_BattleToDrop.StartFlow( is_play, PlayLogInfo.Param[(int)SKILL_PARAM_0690.SELECT_OWN_CHARACTER_INDEX], StateInfo.IsBattleChange, true, true );
						m_State = STATE.OWN_CHARA_DROP;
					}else{
						m_State = STATE.ENEMY_IN;
					}
				}
				break;

			//--------
			case STATE.OWN_CHARA_DROP:
				if( m_BattleToDrop.UpdateFlow( Card.Info, current_player ) ){
					// Only the choosing player writes the index. The log is not added yet; that
					// happens after the opponent step or in the branch where the opponent has no
					// characters.
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
						PlayLogInfo.Param[(int)SKILL_PARAM_0690.SELECT_OWN_CHARACTER_INDEX] = m_BattleToDrop.m_DropIndex;
					}
					m_State = STATE.ENEMY_IN;
				}
				break;

			//--------
			case STATE.ENEMY_IN:
				// Own highlights are cleared before the opponent's characters are lit, so only one
				// side sits on the BattleTop layer at a time.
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
						// For a replay, the recorded indices are copied into the flow before
						// StartFlow so it reproduces the other player's choice.
						if( !is_play ){
							for( int i = 0; i < ENEMY_DROP_NUM; i++ ){
								m_TargetCharaToDrop.m_SelectCharaIndex[i] =			PlayLogInfo.Param[(int)SKILL_PARAM_0690.SELECT_ENEMY_CHARACTER_INDEX + i];
							}
						}
						m_TargetCharaToDrop.StartFlow( is_play, ENEMY_DROP_NUM, false, StateInfo.IsBattleChange, true );
						m_State = STATE.ENEMY_CHARA_DROP;
					}else{
						// When the opponent has no characters, the log is still added here, so the
						// own-drop choice recorded earlier goes out without an enemy selection.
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
					// This is the skill's only AddLog on the path where opponent characters exist,
					// and it runs after every choice is in Param.
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
						for( int i = 0; i < ENEMY_DROP_NUM; i++ ){
							PlayLogInfo.Param[(int)SKILL_PARAM_0690.SELECT_ENEMY_CHARACTER_INDEX + i] = m_TargetCharaToDrop.m_SelectCharaIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					for( int i = 0; i < ENEMY_DROP_NUM; i++ ){
						// An index of -1 means nothing was selected in that slot, so there is no
						// card whose layer needs resetting.
						if( m_TargetCharaToDrop.m_SelectCharaIndex[i] != -1 ){
							m_TargetCharaToDrop.m_SelectCard[i].SetLayer( LayerMask.NameToLayer("Default") );	// 光らせるやめる
						}
					}
					m_State = STATE.EXEC;
				}
				break;

			//--------
			case STATE.CONNECT_WAITING:
				// Playerすべてのログが出そろうのを待つ
				if( !Setting.Instance.m_IsPvp ){
					// Outside PvP, a SKILL log carrying the current player's ID is added on each
					// Update in this state, so GetLog below can return it. In PvP the log comes
					// from the other player.
					PlayLogInfo log = new PlayLogInfo( m_StateInfo.Clone() );
					log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					log.LogType = PlayLogInfo.TYPE.SKILL;
					PlayLog.Instance.AddLog( log );
				}
				// The chess clock runs for this card's PlayerType while waiting and stops as soon
				// as any log is returned.
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ){
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
				}
				{
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if( log != null ){
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						// A SKILL log becomes PlayLogInfo and restarts the flow at IN in replay
						// mode. Any other log type goes to phase.CommonPlayLogSetting, and waiting
						// continues.
						if( log.LogType == PlayLogInfo.TYPE.SKILL ){
							PlayLogInfo = log;
							m_State = STATE.IN;
						}else{
							phase.CommonPlayLogSetting( log );
						}
					}
				}
				break;
				
			//--------
			case STATE.EXEC:
				// Clears the highlight that ENEMY_IN set on every opponent character, and also
				// runs when the enemy selection was skipped.
				for( int i = 0; i < target_player.CharacterCard.Count; i++ ){
					target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );		// 光らせるやめる
				}
				Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
				is_end = true;
				break;
			}

			return is_end;
		}

		//--------------------------------------------------------------
		public override void Stop(){
			// Rewinds to IN so the next Start begins from the selection flow, then lets the base
			// class reset its own state.
			m_State = STATE.IN;
			base.Stop();
		}
	}

	//*********************************************************************************
	// エクストラ
	//“自分ターンの間、自身のスキルA（自然）を使う時、自身のテキストに記載されているコストを２つ減らして使用出来る”
	//常時発動する効果なので使用時でなく効果レンジの対象キャラにAutomaticを発動。
	//*********************************************************************************
	public class Automatic : SkillBase
	{
		/// <summary>
		/// Moves NONE to UP_PARAM in Start, to UP_WAITING after the bonus is applied, and back to
		/// NONE in Stop.
		/// </summary>
		protected enum STATE {
			NONE,
			UP_PARAM,			// パワーアップ
			UP_WAITING,			// パワーアップ稼動中
		}
		STATE m_State;

		/// <summary>
		/// The same amount goes to CommonFieldPowerUp and CommonFieldPowerDown, so whatever was
		/// added is removed exactly.
		/// </summary>
		const int UP_PARAM = 10000;		// 適当に大きい数
		
		//===============================================================
		
		public static SkillBase Create(){
			return new Automatic();
		}		
		
		//------------------------------------
		public override SKILL_TYPE GetSkillType(){ return SKILL_TYPE.AUTOMATIC; }

		//------------------------------------
		public override bool IsPlayEffect(){ return (m_State == STATE.UP_PARAM); }
		/// <summary>
		/// IsPlayEffect is true only in UP_PARAM, that is between Start and the first Update, so
		/// the effect is tied to applying the bonus.
		/// </summary>
		public override void PlaySkillEffect(){
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0,0,0), 0.0f );
		}
		
		//------------------------------------
		Player m_CurrentPlayer;		// ローカルワーク

		//------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ){
			// In NONE this decides whether to apply the bonus. In any other state it returns true
			// only at turn end, and Start then takes the removal path.
			if( m_State == STATE.NONE ){
				if( !IsEnableSkill( current_player, target_player ) ){ return false; }	// 戦闘中区間
				// フィールド効果
				if( Info.Position != CardInfo.POSITION.HERO ){ return false; }				// 本体にある
				if( !IsSkillDrop( current_player, target_player ) ){ return false; }		// 条件：悟空の③の効果でドロップに送られているかどうか
				return true;
			}else{
				// ターン終了時にはずす
				if( IsEndTurn( state_info ) ){ return true; }
				return false;
			}
		}
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ){
			// Kept because Stop takes no arguments and must power down the same player that
			// received the bonus.
			m_CurrentPlayer = current_player;
			if( m_State == STATE.NONE ){
				m_State = STATE.UP_PARAM;
				return true;
			}else{
				// The second Start call of a cycle removes the bonus and returns false, so no
				// Update flow runs.
				Stop();
				return false;
			}
		}

		//------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ){
			bool is_end = false;
			switch( m_State ){
			case STATE.UP_PARAM:
				// The bonus is applied once; the next Update in UP_WAITING ends the flow.
				CommonFieldPowerUp( m_CurrentPlayer, UP_PARAM, null/*no change npc name*/);		// 自キャラパワーアップ（敵側は＋１万）
				m_State = STATE.UP_WAITING;
				break;
				
			case STATE.UP_WAITING:
				is_end = true;
				break;
			}

			return is_end;
		}
		//--------------------------------------------------------------------
		public override void Stop(){
			CommonFieldPowerDown( m_CurrentPlayer, UP_PARAM, null/*no change npc name*/, false );	// 自キャラパワーダウン（敵側は-１万）
			m_State = STATE.NONE;	// ローカルワークの初期化
		}

		//-------------------------------------------------------------
		// 悟空の③の効果でドロップに送られているかどうか
		//-------------------------------------------------------------
		bool IsSkillDrop( Player current_player, Player target_player ){
			// Checks both players' drops, and a match in either one is enough.
			bool is_own = IsDropCheckPlayer( current_player, current_player );			// 自分
			bool is_enemy = IsDropCheckPlayer( current_player, target_player );			// 相手
			bool result = is_own || is_enemy;
			return result;
		}

		/// <summary>
		/// Returns true for the first card in check_player's drop that meets all of these: its DROP
		/// action belongs to the same PlayerType as current_player's hero, it is not an extra card,
		/// it still has a DROPING action, and it came from CHARACTER or HAND.
		/// </summary>
		bool IsDropCheckPlayer( Player current_player, Player check_player ){
			for( int i = 0; i < check_player.DropCard.Count; i++ ){	// ドロップ
				CardInfo card = check_player.DropCard[ i ];
				CardInfo action = card.IsAction( CardInfo.ACT_TYPE.DROP );
				if( action != null && action.PlayerType == current_player.HeroCard.PlayerType  && !card.IsExtraCard() ){	// ドロップ後行動中/カード数増えない
					if( action.IsAction( CardInfo.ACT_TYPE.DROPING ) == null ){ continue; }	// ドロップ中のカード
					if( card.PrePosition != CardInfo.POSITION.CHARACTER && card.PrePosition != CardInfo.POSITION.HAND){ continue; }	// キャラor手札
					return true;
				}
			}
			return false;
		}

	}//class

	//*********************************************************************************
	// 進化条件
	// 光臨と同じく自分の手札1枚を1攻撃力、クリティカル値+1、ドロップへ送る。自分のドロップに【タマシイ】がいる場合、ドロップにいるそのキャラを最大1枚「孫悟空属性2」にして相手のターンまで手札（２枚目以降は本体から離れているタマシイ）へ戻す。自分の本体LIFEが1以下の時、山札からドローに読み替える。
	// 必須PARAM＝ドローPARAM＝1　LIFE_BORDER＝2
	//*********************************************************************************
	public class Evolution : DefaultEvolution
	{
		const int DRAW_PARAM = 1;		// ドローパラメータ
		const int LIFE_BORDER = 2;		// LIFEボーダー
		
		// 必須の、カード固有メソッド
		public static SkillBase Create(){
			Evolution ret = new Evolution();
			// This SetParam takes the life border first and the draw parameter second, with
			// TYPE.HAND.
			ret.SetParam( LIFE_BORDER, DRAW_PARAM, TYPE.HAND );
			return ret;
		}
	}
}
