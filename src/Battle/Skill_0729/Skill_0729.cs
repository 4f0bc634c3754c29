//============================================
//【場】自分のライフカードが相手より少ないなら、ドロップのカードを１枚まで場に出す。
//【起】自分の場のキャラ１体を破壊。その後、相手の場のＣｏｓｔ２以下のキャラ１体をドロップ
//============================================
using UnityEngine;
using LitJson;
using System;
namespace Battle
{
	namespace Skill_0729
	{
		/// <summary>
		/// Skill that, once placed, may move up to one card from its player's drop pile onto the
		/// field: IsExecute moves NONE to PLACE_EXEC, Start moves PLACE_EXEC to DROP_TO_BATTLE_IN,
		/// and Update walks through selection or waiting until EXEC, where it reports done.
		/// </summary>
		public class Place : DefaultPlace
		{
			/// <summary>
			/// Shared by IsExecute, Start and Update; Stop and Reset return it to NONE, and
			/// AlreadyDone jumps straight to EXEC.
			/// </summary>
			private STATE m_State = STATE.NONE;

		    private Player m_CurrentPlayer = null;
			private Player m_TargetPlayer = null;
			/// <summary>
			/// Created once and reused for every activation, so TypeClear is called before each new
			/// selection setup.
			/// </summary>
			private DropToBattle	m_DropToBattle = new DropToBattle();

			private enum STATE
			{
				NONE,
				PLACE,
				PLACE_EXEC,
				DROP_TO_BATTLE_IN,
				DROP_TO_BATTLE,
				CONNECT_WAITING,
				EXEC,
			};

			//スキルパラメータ
			public enum SKILL_PARAM_0729
			{
				/// <summary>
				/// Offsets into PlayLogInfo.Param: SELECT_NUM is slot 3, SELECT_INDEX 4,
				/// SELECT_DROP_NUM 5 and SELECT_DROP_INDEX 6 onward; the same layout is written
				/// after selection and read back when replaying the other side's log.
				/// </summary>
				SELECT_NUM	= 3,
				SELECT_INDEX,
				SELECT_DROP_NUM,
				SELECT_DROP_INDEX,
			};

			//選択Lv地点
			private const int TARGET_LEVEL_BORDER = 1;
			/// <summary>
			/// Upper bound of the selection; it is also the clamp for a received count, so at most
			/// one SELECT_INDEX slot is ever read.
			/// </summary>
			private const int SELECT_NUM = 1;

			static public SkillBase Create()
			{
				return new Place();
			}

			//効果発揮
			protected override bool IsSkillExecute()
			{
				//場スキルではない
				if(!IsPlaceSkill(StateInfo)) return false;

				// 自分のライフカード数が、相手のライフカード数以上の場合はスキルが発動しない
				if(m_CurrentPlayer.LifeCard.Count >= m_TargetPlayer.LifeCard.Count) return false;

				// Reached only when own life cards are strictly fewer than the opponent's: 2
				// against 3 fires, 3 against 3 does not.
				return true;
			}

			protected override bool IsPlayEffectState()
			{
				return true;
			}

			//実行チェック
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// Repeated checks while in PLACE_EXEC keep returning true so the skill stays
				// eligible until Start runs; every later state returns false.
				switch(m_State)
				{
				case STATE.NONE:
					//場カードではない
					if(!IsPlaceSkill(state_info)) return false;

					m_State = STATE.PLACE_EXEC;
					return true;
				case STATE.PLACE_EXEC:
					return true;
				}
				return false;
			}

			//開始
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				m_CurrentPlayer = current_player;
				m_TargetPlayer = target_player;
				// Players are stored even when Start refuses, and any state other than PLACE_EXEC
				// leaves m_State unchanged.
				if(m_State == STATE.PLACE_EXEC)
				{
					m_State = STATE.DROP_TO_BATTLE_IN;
					return true;
				}
				return false;
			}

			//更新
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool is_done = false;

				switch(m_State)
				{
				case STATE.DROP_TO_BATTLE_IN:
					// An empty drop pile skips selection and goes straight to EXEC without writing
					// a play log.
					if(current_player.DropCard.Count <= 0)
					{
						m_State = STATE.EXEC;
						break;
					}

					m_DropToBattle.TypeClear();

					// The active side selects locally; the other side waits in CONNECT_WAITING for
					// the log that describes the choice.
					bool is_active = IsActiveTurnPlayer( StateInfo, current_player );
					if(is_active)
					{
						// プレイログ用情報生成
						PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

						// NUM_MIN_MAX with MinNum 0 lets the player choose nothing, so the effect
						// is "up to one card".
						m_DropToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						m_DropToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL );
						m_DropToBattle.SelectCardListFlow.MinNum					= 0;
						m_DropToBattle.SelectCardListFlow.MaxNum					= SELECT_NUM;
						m_DropToBattle.SelectCardListFlow.TargetLevelBorder		= TARGET_LEVEL_BORDER;
				
						m_DropToBattle.StartFlow( is_active, current_player, target_player );
						m_State = STATE.DROP_TO_BATTLE;
					}
					else
					{
						m_State = STATE.CONNECT_WAITING;
					}
					break;
				case STATE.CONNECT_WAITING:
					//スキル効果をCPU対戦用に待機
					if(!Setting.Instance.m_IsPvp)
					{
						// Outside PvP, a log with SELECT_NUM 0 is added for the waiting side,
						// meaning no card chosen.
						PlayLogInfo play_log = new PlayLogInfo(StateInfo.Clone());
						play_log.LogStateInfo.PlayPlayerID	= current_player.Info.ID;
						play_log.LogType					= PlayLogInfo.TYPE.SKILL;
						play_log.Param[(int)SKILL_PARAM_0729.SELECT_NUM] = 0;
						PlayLog.Instance.AddLog(play_log);
					}

					// チェスクロック動作開始
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					//対戦相手側の動作を反映
					PlayLogInfo connect_play_log = PlayLog.Instance.GetLog();
					// A null log means nothing has arrived yet; the state stays unchanged and is
					// polled again on the next Update.
					if(connect_play_log != null)
					{
						// チェスクロック動作停止
						ChessClock.Instance.StopTime();

						if(connect_play_log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = connect_play_log;

							// A received count is clamped to 0..1, e.g. 5 becomes 1 and -2 becomes
							// 0, so the loop below reads at most Param[4].
							int num = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_NUM], 0, SELECT_NUM);
							m_DropToBattle.m_SelectNum	= num;
							for(int i=0; i<num; i++)
							{
								m_DropToBattle.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_INDEX + i]);
							}
							int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_DROP_NUM];
							for(int i=0; i<drop_num; i++)
							{
								m_DropToBattle.AddDropIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_DROP_INDEX + i]);
							}
							// Passing false replays the indexes loaded above instead of prompting
							// for a selection.
							m_DropToBattle.StartFlow(false, current_player, target_player);
							m_State = STATE.DROP_TO_BATTLE;
						}
						else
						{
							// 共通プレイログ判定
							phase.CommonPlayLogSetting(connect_play_log);
						}
						break;
					}
					break;
				case STATE.DROP_TO_BATTLE:
					// UpdateFlow returns true once the selection flow has finished.
					if(m_DropToBattle.UpdateFlow(phase, StateInfo, Info))
					{
						// プレイログ更新
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							int num = m_DropToBattle.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_NUM]	= num;
							for(int i=0; i<num; i++)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_INDEX + i]	= m_DropToBattle.m_SelectIndex[i];
							}
							int drop_num = m_DropToBattle.m_DropNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_DROP_NUM]	= drop_num;
							for(int i=0; i<drop_num; i++)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_DROP_INDEX + i]	= m_DropToBattle.m_DropIndex[i];
							}

							// プレイログに追加
							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						m_State = STATE.EXEC;
					}
					break;
				case STATE.EXEC:
					// EXEC reports done on every Update until Stop or Reset returns the state to
					// NONE.
					is_done = true;
					break;
				}
				return is_done;
			}

			public override void Stop()
			{
				m_State = STATE.NONE;
			}

			public override void Reset()
			{
				Stop();
			}
			
			public override void AlreadyDone()
			{
				// Skips straight to EXEC so the next Update reports done immediately.
				m_State = STATE.EXEC;
			}
		}

	/// <summary>
	/// Main-phase activated skill that destroys one of its player's characters and may then drop an
	/// opponent character of Cost 2 or less; Start sets FADE, and Update goes FADE, BATTLE_BREAK,
	/// then CHARA_DROP or directly END, finishing once the fade is over.
	/// </summary>
	public class Activated : SkillBase
	{
		private STATE m_State = STATE.NONE;

		//起動地点
		private const int TARGET_LEVEL_BORDER = 2;
		/// <summary>
		/// Selects the own character to destroy; index 0 of m_SelectCharaIndex holds the choice,
		/// and -1 there means nothing was chosen.
		/// </summary>
		private BattleToBreak m_BattleToBreak = new BattleToBreak();

		private TargetCharaToDrop	m_TargetCharaToDrop = new TargetCharaToDrop();

		//実効ターン
		private int m_ExecTurn = 0;
		//遷移状態
		private enum STATE
		{
			NONE,

			FADE,
			BATTLE_BREAK,
			CHARA_DROP,
			END,
		};

		//スキルパラメータ
		public enum SKILL_PARAM_0729
		{
			/// <summary>
			/// Param slots used by this skill: 3 holds the destroyed own character's index and 4
			/// the dropped opponent character's index, or -1.
			/// </summary>
			SELECT_INDEX			= 3,
			SELECT_CHARACTER_INDEX,
		};

		static public SkillBase Create()
		{
			return new Activated();
		}

		//スキルタイプ設定
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		//スキル発動エフェクト
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		//カード演出が必要かチェック
		public override bool IsPlayEffect()
		{
			return false;
		}

		//実行中フラグ
		public override bool IsRunning(Player current_player, Player target_player)
		{
			// True from Start until Stop, whatever step Update has reached.
			if(m_State != STATE.NONE) return true;

			return false;
		}

		//実行チェック
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			switch(m_State)
			{
			case STATE.NONE:
				// In NONE the skill is ready only in the main phase, on its owner's turn, with the
				// card in the character position, and with at least one own character passing
				// IsPlayerSkillBreak.
				if(state_info.Phase != StateInfo.PHASE.MAIN) return SetReady(false);
				if(!IsCurrentTurn(state_info, current_player)) return SetReady(false);//ターンチェック

				if(Info.Position != CardInfo.POSITION.CHARACTER) return SetReady(false);//キャラクター判定

				bool is_break = false;

				// 選択対象のカードが居るかチェック
				for(int i=0; i<current_player.CharacterCard.Count; i++)
				{
					if(IsPlayerSkillBreak(current_player, current_player.CharacterCard[i]))
					{
						is_break = true;
						break;
					}
				}

				//破壊対象が1体もいないので無効
				if(is_break == false)	return SetReady(false);

				return SetReady(true);
			default:
				// Once running, readiness is cleared in every phase except END, where true is
				// returned without touching the ready flag.
				if(state_info.Phase != StateInfo.PHASE.END) return SetReady(false);
				return true;
			}
		}

		//スキル開始時初期化
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			//実行ステートではなければ終了
			if(m_State != STATE.NONE)
			{
				// A second Start while still running stops the skill and refuses instead of
				// restarting it.
				Stop();
				return false;
			}

			m_State = STATE.FADE;

			PlayLogInfo = log;
			IsReady	= false;
			Info.IsUpdateParam = true;

			// ローカル以外なら選択ログを取得
			bool is_play_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

			if(is_play_log == false)
			{
				// When replaying another player's log, slot 3 supplies the preselected index for
				// the break flow.
				m_BattleToBreak.m_SelectCharaIndex[0]  = PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_INDEX];
			}
			m_BattleToBreak.StartFlow( is_play_log, 1, false, StateInfo.IsBattleChange );

			return true;
		}

		//スキル更新
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_done = false;

			switch(m_State)
			{
			case STATE.FADE:
				// フェード開始
				Field.Instance.m_FieldUI.FadeIn(0.4f);

				//破壊できるカードを前面に出す
				//場
				for( int i = 0; i < current_player.CharacterCard.Count; ++i)
				{
					if(IsPlayerSkillBreak(current_player, current_player.CharacterCard[i]))
					{
						current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
					}
					else
					{
						current_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true);
					}
				}

				//Lvリストは非表示
				Field.Instance.m_HandScrollList.End();

				m_State = STATE.BATTLE_BREAK;
				break;
			case STATE.BATTLE_BREAK:
				if(m_BattleToBreak.UpdateFlow( Info, current_player, target_player))
				{
					// プレイログに選択情報を保存
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						// Slot 3 is recorded now, but the log is only added later, after slot 4 is
						// known.
						PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_INDEX]	= m_BattleToBreak.m_SelectCharaIndex[0];
					}

					for(int i=0; i<current_player.CharacterCard.Count; i++)
					{
						current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					}

					// Counts opponent characters with Cost at most TARGET_LEVEL_BORDER, e.g. costs
					// 1, 3 and 2 give num 2; the drop step runs only if num is above 0 and an own
					// character was actually chosen.
					int num = 0;
					// 2以下のキャラクターを調べる
					for(int i=0; i<target_player.CharacterCard.Count; ++i)
					{
						if(target_player.CharacterCard[i].Cost <= TARGET_LEVEL_BORDER) num = num +1 ;
					}

					// 選択肢がある
					if(num > 0 && m_BattleToBreak.m_SelectCharaIndex[0] != -1)
					{
						// 相手の2以下のカードを前面に出す
						// 場
						for(int i=0; i<target_player.CharacterCard.Count; ++i)
						{
							if(target_player.CharacterCard[i].Cost <= TARGET_LEVEL_BORDER)
							{
								target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							}
							else
							{
								target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true);
							}
						}

						bool is_play_chara_to_drop = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
						if(	is_play_chara_to_drop == false)
						{
							// When replaying, slot 4 supplies the preselected opponent index.
							m_TargetCharaToDrop.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_CHARACTER_INDEX];
						}
						m_TargetCharaToDrop.StartFlow( is_play_chara_to_drop, 1, false, StateInfo.IsBattleChange );

						m_State = STATE.CHARA_DROP;
					}
					else
					{
						// 破壊できるキャラクターが居なくて select_index を-1にしていた場合
						// select_char_index を-1にする
						PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_CHARACTER_INDEX]	= -1;

						// Slot 4 is set to -1 before the owner adds the log, so a replay skips the
						// drop step too.
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						// フェードアウト開始
						Field.Instance.m_FieldUI.FadeOut(
						null,
						0.0f);
						m_State = STATE.END;
					}
				}
				break;
			case STATE.CHARA_DROP:
				if(m_TargetCharaToDrop.UpdateFlow( Info, current_player, target_player))
				{
					// プレイログに選択情報を保存
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						// One log carries both slot 3 and slot 4, added only by the owner after
						// both selections.
						PlayLogInfo.Param[(int)SKILL_PARAM_0729.SELECT_CHARACTER_INDEX] = m_TargetCharaToDrop.m_SelectCharaIndex[0];
						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					// カードに当たりがなくなったので元に戻す
					if(m_TargetCharaToDrop.m_SelectCharaIndex[0] != -1)
					{
						// Only the selected card's layer is reset here; the END step resets layer
						// and dim on every opponent character.
						m_TargetCharaToDrop.m_SelectCard[0].SetLayer( LayerMask.NameToLayer( "Default" ) );
					}

					// フェードアウト開始
					Field.Instance.m_FieldUI.FadeOut(
					null,
					0.0f);
					m_State = STATE.END;

				}
				break;
			case STATE.END:
				// フェードが終了してたら
				if(!Field.Instance.m_FieldUI.IsFadeActive())
				{
					//メインフェード用に元に戻す
					for(int i=0; i<target_player.CharacterCard.Count; i++)
					{
						target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,false);
					}

					is_done	= true;
				}
				break;
			}
			return is_done;
		}

		//中断
		public override void Stop()
		{
			// Returning to NONE makes IsRunning false and lets the next Start begin a new
			// activation.
			m_State = STATE.NONE;
		}

		//全リセット通知
		public override void Reset()
		{
			Stop();
		}
	}

	}
}
