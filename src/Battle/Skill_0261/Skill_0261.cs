/*
 * Two skills for one card. Attack only configures DefaultAttack. Automatic fires when the
 * attacking card matches a listed character and attacks the leader. It then lets a player choose
 * an opponent character card with cost at most TARGET_LEVEL_BORDER and breaks it through
 * TargetCharaToBreak. The acting side picks locally and logs the chosen index; the other side
 * waits for that log entry in CHARA_BREAK_WAIT and replays the same choice, and both finish in
 * EXEC.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0261
	{
		/*
		 * 【T2-040 アタック　基本スキル】
		 * このターン、このカードのパワー値＋5000。
		 */
		public class Attack : DefaultAttack
		{
			private const int DRAW_PARAM = 1;		//カードを引く枚数
			private const int POWER_UP_PARAM = 5000;	//パワー値

			public Attack () : base ()
			{
			}

			public static SkillBase Create ()
			{
				Attack skill = new Attack ();

				// All behaviour comes from DefaultAttack configured with these values.
				skill.SetParam (
					DRAW_PARAM,
					POWER_UP_PARAM,
					DefaultAttack.TARGET_TYPE.LEADER, 
					0, 
					DefaultAttack.DRAW_TYPE.HAND);

				return skill;
			}
		}


		/*
		 * 【T2-040 自動スキル(キャラクター切り札カード消滅)】
		 * バトルアタックで攻撃が成功したとき、相手の場にいるコスト3以下のキャラクター切り札を指定して、
		 * そのカードを破壊する。
		 */
		public class Automatic : SkillBase
		{
			//====================================================
			//【定数】
			//スクリプトパラメータ
			public enum SKILL_PARAM_0261
			{
				/// <summary>
				/// Log slot holding the opponent character index chosen for the break.
				/// </summary>
				SELECT_CHARACTER_INDEX = 3,
			};

			readonly string[] TARGET_CARD_CHARAID = {"ベジータ"};
			const int BREAK_NUM = 1;
			const int TARGET_LEVEL_BORDER = 3;		//キャラ指定コストボーダー

			protected enum STATE
			{
				NONE,
				AFTER_EVOL,
				BREAK_IN,
				CHARA_BREAK,
				CHARA_BREAK_WAIT,
				EXEC,
			};

			//スキル内部状態
			STATE m_State;
			StateInfo m_StateInfo;	//スキル開始時の状態
			int m_ExecTurn;			//スキル条件成立時のターン
			/// <summary>
			/// Stays 0 until the first IsExecute that passes the position and enable checks, and
			/// then holds that turn.
			/// </summary>
			int m_PlaceTurn;		//配置したターン
			bool m_IsBattleCancel;	//バトル追加削除

			TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak ();

			/*
			 * コンストラクタ
			 */
			public Automatic() : base()
			{
			}

			public static SkillBase Create()
			{
				return new Automatic ();
			}

			//効果発動条件
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.AUTOMATIC;
			}

			//発動演出中判定
			public override bool IsPlayEffect()
			{
				// Reports an effect in progress while the break starts and while waiting for the
				// other side's choice.
				return (m_State == STATE.BREAK_IN || m_State == STATE.CHARA_BREAK_WAIT);
			}

			//演出
			public override void PlaySkillEffect(){
				EffectManager.Instance.Play (EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Vector3.zero, 0.0f);
			}
		
			/*
			 * スキル発動判定
			 */
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				//ステート記録
				m_StateInfo = state_info;

				//ターン進行を見て記録
				if (m_State == STATE.NONE) {
					//ヒーローにいること
					if (Info.Position != CardInfo.POSITION.HERO) {
						return false;
					}
					//発動可能判定
					if (!IsEnableSkill (current_player, target_player)) {
						return false;
					}

					//配置初回ターン(進化後アタックした場合)
					if (m_PlaceTurn == 0) {
						//初回配置ターン取得
						m_PlaceTurn = state_info.Turn;
						//進化直後
						if (current_player.AttackCard != null) {
							//攻撃終了後に開始する
							m_State = STATE.AFTER_EVOL;
							return false;
						}
					}

					//アタック可能判定
					if (!IsAttack (current_player, current_player.AttackCard)) {
						// The skill fires only when the attacking card can attack, the attack
						// targets the leader, and the attacker's character ID contains one of
						// TARGET_CARD_CHARAID.
						return false;
					}
					if (!IsLeaderAttack (current_player, target_player)) {
						return false;
					}
					if (!IsTargetCharacter (current_player.AttackCard, TARGET_CARD_CHARAID)) {
						return false;
					}

					//記録
					m_ExecTurn = state_info.Turn;

					//発動
					return true;

				} else {
					// AFTER_EVOL ends when IsCurrentBattlePhase reports true. Other states return
					// to NONE once the turn differs from the turn the skill fired in.
					if (m_State == STATE.AFTER_EVOL) {
						//バトルフェイズ終了
						if(IsCurrentBattlePhase (state_info, current_player, null)){
							m_State = STATE.NONE;
						}
					} else {
						if (m_ExecTurn != state_info.Turn) {
							//条件不満
							m_State = STATE.NONE;
						}
					}
				}

				return false;
			}

			/*
			 * スキル解決開始
			 * スキルデッキに登録されたもの
			 */
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				if (m_State == STATE.NONE) {
					PlayLogInfo = log;
					// Start accepts only NONE, so a skill still waiting in AFTER_EVOL cannot
					// start.
					m_State = STATE.BREAK_IN;
					return true;
				}
				return false;
			}

			//更新
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool result = false;

				switch(m_State){
					//演出開始 
				case STATE.BREAK_IN:
					{
						//キャラが対象枚数いるなら発動
						int char_num = 0;
						for (int i = 0; i < target_player.CharacterCard.Count; ++i) {
							// Cost is clamped at 0 before the comparison. For example, costs -1, 3
							// and 4 give 0 and 3, which qualify and are raised to the BattleTop
							// layer, and 4, which is dimmed.
							if (System.Math.Max (0x0, target_player.CharacterCard [i].Cost) <= TARGET_LEVEL_BORDER) {
								target_player.CharacterCard [i].Card.SetLayer (LayerMask.NameToLayer ("BattleTop"));
								++char_num;
							} else {
								target_player.CharacterCard [i].SetState (CardInfo.STATE.DIM, true);
							}
						}

						//演出開始
						if (char_num > 0) {
							// The side whose turn state matches this card's owner picks locally;
							// the other side waits for the log.
							if (m_StateInfo.PlayPlayerID == current_player.Info.ID) {
								//ブレイク演出
								Field.Instance.m_FieldUI.FadeIn (0.4f);

								//ログデータ準備
								PlayLogInfo = new PlayLogInfo (m_StateInfo);
								PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
								//キャラ指定
								m_TargetCharaToBreak.StartFlow (
									true, 
									BREAK_NUM,
									false,
									StateInfo.IsBattleChange);
								m_State = STATE.CHARA_BREAK;
							}else{
								//相手の入力待ち
								m_State = STATE.CHARA_BREAK_WAIT;
							}
						} else {
							// With no eligible character the break is skipped, but EXEC still
							// restores the layers and dim state.
							m_State = STATE.EXEC;
						}
					}
					break;

					//相手キャラをブレイクする
				case STATE.CHARA_BREAK_WAIT:
					{
						//対人戦でなければ相手の入力ログを生成
						if (!Setting.Instance.m_IsPvp) {
							// Outside PvP, a choice of index 0 is generated and queued under the
							// acting player's ID, so the log read below finds it.
							PlayLogInfo log = new PlayLogInfo (m_StateInfo.Clone());
							log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							log.LogType = PlayLogInfo.TYPE.SKILL;
							log.Param [(int)SKILL_PARAM_0261.SELECT_CHARACTER_INDEX] = 0;
							PlayLog.Instance.AddLog (log);
						}

						//制御
						if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop ()) {
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart (Info.PlayerType);
						}

						//入力
						PlayLogInfo log2 = PlayLog.Instance.GetLog();
						// A log entry that is not a skill entry is passed to the phase's common
						// handling, and waiting continues.
						if (log2 != null) {
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime ();
							//スキル発動
							if (log2.LogType == PlayLogInfo.TYPE.SKILL) {
								PlayLogInfo = log2;
								// The logged index is copied into the breaker before its flow
								// starts with input disabled.
								m_TargetCharaToBreak.m_SelectCharaIndex [0] = PlayLogInfo.Param [(int)SKILL_PARAM_0261.SELECT_CHARACTER_INDEX];

								//コスト指定できないフローと同じなので共通で実装
								m_TargetCharaToBreak.StartFlow (
									false, 
									BREAK_NUM,
									false,
									StateInfo.IsBattleChange);
								m_State = STATE.CHARA_BREAK;
							} else {
								//通信スキップ
								phase.CommonPlayLogSetting (log2);
							}
						}
					}
					break;

					//カードを破壊
				case STATE.CHARA_BREAK:
					{
						//制御
						if (m_TargetCharaToBreak.UpdateFlow (Info, current_player, target_player)) {
							//発動したプレイヤー側
							if (PlayLog.Instance.IsPlayPlayerLog (PlayLogInfo)) {
								//ログ
								PlayLogInfo.Param [(int)SKILL_PARAM_0261.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex [0];
								// Only the acting side stores the chosen index and sends the log.
								PlayLog.Instance.AddLog (PlayLogInfo);
							}
							//演出終了
							Field.Instance.m_FieldUI.FadeOut (null, 0.0f);
							m_State = STATE.EXEC;
						}
					}
					break;

					//終了
				case STATE.EXEC:
					{
						// Finishing waits for the fade to end. Then every opponent character card
						// is put back on the Default layer and undimmed, including cards that were
						// never dimmed.
						if (!Field.Instance.m_FieldUI.IsFadeActive ()) {
							for (int i = 0; i < target_player.CharacterCard.Count; ++i) {
								target_player.CharacterCard [i].Card.SetLayer (LayerMask.NameToLayer ("Default"));
								target_player.CharacterCard [i].SetState (CardInfo.STATE.DIM, false);
							}
							result = true;
						}
					}
					break;
				}
					
				return result;
			}

			//初期化
			public override void Reset ()
			{
				//演出終了
				m_State = STATE.NONE;
			}

			/// <summary>
			/// Returns true when the card's character ID contains any listed name; an empty list
			/// returns false.
			/// </summary>
			bool IsTargetCharacter (CardInfo card, string[] char_name){
				for (int i = 0; i < char_name.Length; ++i) {
					if (CardTable.IsContainChar (card.CharaID, char_name [i], null)) {
						return true;
					}
				}
				return false;
			}
		}
	}
}
