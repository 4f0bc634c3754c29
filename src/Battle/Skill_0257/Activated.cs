/*
 * Runs a main-phase activated skill as a state machine, one step per Update call. It sends two of
 * the current player's energy cards to the drop pile, then has two of the opponent's battle
 * characters chosen and dropped. IsExecute decides whether the skill may start, Start picks the
 * first state, and Update is called repeatedly until it returns true. When PlayLog.IsPlayPlayerLog
 * reports true, the player picks cards through the selection UI and the picks are written into
 * PlayLogInfo.Param; otherwise the picks are read back from those same Param slots. Stop and Reset
 * return the state to NONE, which IsRunning reports as idle.
 */
using UnityEngine;

namespace Battle.Skill_0257
{
	/*
	 * スキル：発動(メイン)
	 * 効果：エナジー２枚を控え室に置く
	 * 　　　相手のバトルゾーンからキャラ２枚を控え室に置く
	 */
	public class Activated : SkillBase
	{
		/// <summary>
		/// States in the order Update walks them. The CONNECT_ENERGY_* pair is the path that reads
		/// picks from the log, the ENERGY_* trio is the interactive path, and both paths join at
		/// CHARA_DROP_IN.
		/// </summary>
		protected enum STATE
		{
			NONE = 0,

			CONNECT_ENERGY_WAITING,	// 移動待ち
			CONNECT_ENERGY_MOVE,	// 移動
			ENERGY_IN,				// エナジー選択
			ENERGY_SELECT,			// エナジー選択中
			/// <summary>
			/// No Update case handles this state, so Update returns false while it waits for the
			/// OutDrop callback set in ENERGY_SELECT to move on to CHARA_DROP_IN.
			/// </summary>
			ENERGY_SELECT_OUT,		// エナジー選択完了
			CHARA_DROP_IN,			// キャラ破棄準備
			CHARA_DROP_SELECT,		// キャラ破棄選択
			CHARA_DROP,				// キャラ破棄実行中
			EXEC,					// 終了処理
		}
		private STATE m_State = STATE.NONE;		// ステート
		/// <summary>
		/// Set to 0 in CHARA_DROP_IN and read only as an offset into the character Param slots when
		/// the opponent has no character.
		/// </summary>
		private int m_DropCnt;					// 破棄カウント
		private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();	// キャラ破棄ターゲット

		// スキルパラメータ
		public enum SKILL_PARAM_0257
		{
			/// <summary>
			/// Starting at 3 places the energy picks in Param[3] and Param[4] and the character
			/// picks in Param[5] and Param[6]; each second slot is reached as the first slot plus
			/// the loop index.
			/// </summary>
			SELECT_ENERGY_INDEX = 3,		// 選択項目(エナジーINDEX)
			SELECT_ENERGY_INDEX_2,			// 選択項目(エナジーINDEX：２つ目)
			SELECT_CHARACTER_INDEX,			// 選択項目(キャラINDEX)
			SELECT_CHARACTER_INDEX_2,		// 選択項目(キャラINDEX：２つ目)
		}
		private const int ENERGY_NUM = 2;
		private const int DROP_NUM = 2;

		/*
		 * コンストラクタ
		 */
		public	Activated(){}

		/*
		 * スキルインスタンス生成
		 */
		public static SkillBase Create()
		{
			return new Activated();
		}

		/*
		 * スキルタイプ取得
		 */
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		/*
		 * エフェクト再生
		 */
		public override bool IsPlayEffect()
		{
			return false;
		}

		/*
		 * エフェクト再生
		 */
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		/*
		 * スキル実行可能であるか
		 */
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}
			return false;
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
			// スキル未実行時
			if( m_State == STATE.NONE )
			{
				// メインフェーズ
				if( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return SetReady( false );
				}

				// 現在のプレイヤー以外は実行しない
				if( !IsCurrentTurn( state_info, current_player ) )
				{
					return SetReady( false );
				}

				// 発動できない場合は実行しない
				if( !IsEnableSkill( current_player, target_player ) )
				{
					return SetReady( false );
				}

				// エナジー数チェック
				if( current_player.EnergyCard.Count < ENERGY_NUM )
				{
					return SetReady( false );
				}

				// 実行OK
				return SetReady( true );
			}

			// ターン終了ならば次へ
			if( !IsEndTurn( state_info ) )
			{
				return SetReady( false );
			}

			return true;
		}

		/*
		 * スキル実行開始
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{
				PlayLogInfo = log;
				SetReady( false );
				// A recorded player activation goes to the selection UI; otherwise the energy
				// picks come from the log, and ENERGY_IN and ENERGY_SELECT are skipped.
				m_State = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ? STATE.ENERGY_IN : STATE.CONNECT_ENERGY_WAITING;
				return true;
			}
			// Starting while already running is refused and resets the state to NONE.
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
			case STATE.CONNECT_ENERGY_WAITING:
				// エナジーからエナジー破棄移動
				for( int i = 0; i < ENERGY_NUM; i++ )
				{
					// Param[3 + i] holds an index into EnergyCard as it was stored at selection
					// time.
					int index = PlayLogInfo.Param[(int)SKILL_PARAM_0257.SELECT_ENERGY_INDEX + i];
					Card card = current_player.EnergyCard[index].Card;	// エナジーから控え室へ移動
					card.Info.Position = CardInfo.POSITION.DROP;
					// Gives consecutive slots after the current drop pile; for example, a drop
					// pile of 5 cards puts the two energy cards at positions 5 and 6.
					card.Info.PosIndex = current_player.DropCard.Count + i;
					card.Info.SetState( CardInfo.STATE.CONTROL, false );
					card.Info.SetState( CardInfo.STATE.HIDE, false );
					card.Info.SetState( CardInfo.STATE.MOVE, true );
				}
				m_State = STATE.CONNECT_ENERGY_MOVE;
				break;
				
			case STATE.CONNECT_ENERGY_MOVE:
				bool is_move = false;
				// Waits until no energy card still carries MOVE; the lists themselves are changed
				// only in CHARA_DROP_IN.
				for( int i = 0; i < current_player.EnergyCard.Count; i++ )
				{
					if( current_player.EnergyCard[i].IsState( CardInfo.STATE.MOVE ) )
					{
						is_move = true;
						break;
					}
				}

				// 移動が終わったら次へ
				if( !is_move )
				{
					m_State = STATE.CHARA_DROP_IN;
				}
				break;

			case STATE.ENERGY_IN:
				// ヘルプ文専用
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Drop" ) );
				// 選択
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true, null );
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );

				Field.Instance.m_SelectCardListFlow.TypeClear();
				Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
				// Selection requires exactly DROP_NUM cards from the ENERGY position; both
				// constants are 2, matching the count IsExecute checked.
				Field.Instance.m_SelectCardListFlow.NeedNum = DROP_NUM;
				Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY );
				Field.Instance.m_HandScrollList.End();

				m_State = STATE.ENERGY_SELECT;
				break;

			case STATE.ENERGY_SELECT:
				if( Field.Instance.m_SelectCardListFlow.Update() )
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false, null );
					// OutDrop finishes later. Its callback stores the chosen indices in Param[3]
					// and Param[4] and advances to CHARA_DROP_IN, while the state set just below
					// keeps Update idle in the meantime.
					Field.Instance.m_SelectCardListFlow.OutDrop( () => {
						// ログ保存
						for( int i = 0; i < DROP_NUM; i++ )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0257.SELECT_ENERGY_INDEX + i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
						}

						m_State = STATE.CHARA_DROP_IN;
					});
					m_State = STATE.ENERGY_SELECT_OUT;
				}
				break;

			case STATE.CHARA_DROP_IN:
				// エナジーを控え室へ移動
				current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );
				current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );
				Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, current_player.HeroCard.PlayerType );
				Field.Instance.DropParamUpdate( current_player.DropCard.Count, current_player.HeroCard.PlayerType );

				m_DropCnt = 0;
				m_State = STATE.CHARA_DROP_SELECT;
				break;

			case STATE.CHARA_DROP_SELECT:
				// 移動が終わるまで待ち
				bool is_target_move = false;
				// Character cards that are still moving must settle before selection starts, so
				// this state repeats each call until no character carries MOVE.
				for( int i = 0; i < target_player.CharacterCard.Count; i++)
				{
					if( target_player.CharacterCard[i].IsState( CardInfo.STATE.MOVE ) )
					{
						is_target_move = true;
						break;
					}
				}
				if( is_target_move )
				{
					break;
				}

				int cnt = 0;
				// Every opposing character is raised to the BattleTop layer so it shows above the
				// fade; cnt therefore equals CharacterCard.Count.
				for( int i = 0; i < target_player.CharacterCard.Count; i++ )
				{
					// ターゲット変更
					target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
					cnt++;
				}

				if( cnt > 0 )
				{
					// 背景を暗くする
					if( !Field.Instance.m_FieldUI.IsFadeActive() )
					{
						Field.Instance.m_FieldUI.FadeIn( 0.4f );
					}

					// ターゲット選択
					bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					// On the log path the targets are preloaded from Param[5] and Param[6]; on the
					// recorded path StartFlow lets the player choose.
					if( !is_play_log )
					{
						for( int i = 0; i < DROP_NUM; i++ )
						{
							m_TargetCharaToDrop.m_SelectCharaIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0257.SELECT_CHARACTER_INDEX + i];
						}
					}
					m_TargetCharaToDrop.StartFlow( is_play_log, DROP_NUM, true, StateInfo.IsBattleChange, false );
					m_State = STATE.CHARA_DROP;
				}
				else
				{
					// 背景を黒くしない
					if( Field.Instance.m_FieldUI.IsFadeActive() )
					{
						Field.Instance.m_FieldUI.FadeOut();
					}

					// ログ無しにする
					PlayLogInfo.Param[(int)SKILL_PARAM_0257.SELECT_CHARACTER_INDEX + m_DropCnt] = -1;
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					m_State = STATE.EXEC;
				}
				break;

			case STATE.CHARA_DROP:
				if( m_TargetCharaToDrop.UpdateFlow( Info, current_player, target_player ) )
				{
					// ログ保存
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// On the recorded path the choices are copied into Param[5] and Param[6]
						// before the log entry is added below.
						for( int i = 0; i < DROP_NUM; i++ )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0257.SELECT_CHARACTER_INDEX + i] = m_TargetCharaToDrop.m_SelectCharaIndex[i];
						}
					}

					// 選択したキャラのレイヤーを戻す
					for( int i = 0; i < DROP_NUM; i++ )
					{
						// An index of -1 means that slot was not filled, so there is no card to
						// reset; the remaining characters are reset in EXEC.
						if( m_TargetCharaToDrop.m_SelectCharaIndex[i] != -1 )
						{
							m_TargetCharaToDrop.m_SelectCard[i].SetLayer( LayerMask.NameToLayer( "Default" ) );
						}
					}

					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					// 暗くするのを解除
					Field.Instance.m_FieldUI.FadeOut();

					m_State = STATE.EXEC;
				}
				break;

			case STATE.EXEC:
				// フェードが終わるまで待機
				if( !Field.Instance.m_FieldUI.IsFadeActive() )
				{
					// 攻撃後処理
					{
						// ターゲット変更
						for( int i = 0; i < target_player.CharacterCard.Count; i++ )
						{
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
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
