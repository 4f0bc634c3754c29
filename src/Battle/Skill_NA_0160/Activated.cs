/*
 * Runs an activated main-phase skill. It sends its own card from the battle area to the drop pile,
 * then runs the DropToHand flow on matching cards picked from the drop pile. IsExecute decides
 * whether activation is allowed, and Start picks the path. Update then steps m_State through
 * THIS_DROP, BATTLE_DROP, DROP_BATTLE and END. The non-operating side instead waits in
 * CONNECT_WAITING for the skill log. The chosen count and card indices travel in PlayLogInfo.Param
 * slots named by SKILL_PARAM_SUB, which AIPlayLog fills for the computer side.
 */
using System.Collections.Generic;


namespace Battle.Skill_NA_0160
{
	//=========================================
	//[自分]元気玉
	//=========================================
	//メインフェイズに発動可能。
	//ドロップの、系統=Brのキャラの、名前違い2体をバトルゾーンへ。
	//系統=Br
	/// <summary>
	/// 起動型スキル
	/// </summary>
	public class Activated : SkillBase
	{
		/// <summary>
		/// Phases of one activation. NONE means idle, so IsRunning reports true in every other
		/// state, and Stop or Reset bring it back here.
		/// </summary>
		private enum STATE
		{
			NONE ,
			THIS_DROP,			//自身のカードを一旦ドロップに置く
			BATTLE_DROP,		//自身のカードがドロップに置かれるのを待つ
			DROP_BATTLE ,		//ドロップに置いた後の処理
			CONNECT_WAITING,	//ネット同期待ち
			FADE_OUT,			//フェードアウト
			END ,
		}

		STATE m_State;

		const int SELECT_NUM = 1;

		/// <summary>
		/// A drop-pile card is selectable when its CharaID contains either of these two chara IDs.
		/// </summary>
		private string TARGET_CHARA_ID = "孫悟空:Br";
		private string TARGET_CHARA_ID_2 = "ベジータ:Br";

		/// <summary>
		/// Indices into PlayLogInfo.Param. The two target slots must stay adjacent, because both
		/// the replay in Update and AIPlayLog address them as SELECT_TARGET_INDEX_1 plus an offset.
		/// </summary>
		public enum SKILL_PARAM_SUB { //実行時の選択結果格納に使用するスロット番号保存用
			SELECT_NUM = 3,	//選んだ枚数スロット番号
			SELECT_TARGET_INDEX_1 = 4,	//選んだ１体目のIndex
			SELECT_TARGET_INDEX_2 = 5	//選んだ２体目のIndex
		}

		/// <summary>
		/// 操作用クラス
		/// </summary>
		BattleToDrop m_BattleToDrop = new BattleToDrop();
		DropToHand m_DropToHand = new DropToHand();
		Player m_CurrentPlayer;
		Player m_TargetPlayer;

		//コンストラクタ
		public Activated(){
		}

		/// <summary>
		/// Skillの生成
		/// </summary>
		public static SkillBase Create(){
			return new Activated();
		}

		/// <summary>
		/// スキルタイプの取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		/// <summary>
		/// スキル演出を行う
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,this.Card.gameObject, this.Card.GetCardEffectRot());
		}

		/// <summary>
		/// カード演出を行うか？
		/// </summary>
		public override bool IsPlayEffect()
		{
			return true;
		}

		/// <summary>
		/// スキルの実行中か
		/// </summary>
		public override bool IsRunning(Player current_player, Player target_player)
		{
			if (m_State != STATE.NONE) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// 起動判定
		/// </summary>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE)
			{
				//スキルの無効判定
				if (!IsEnableSkill(current_player, target_player)) {
					return SetReady(false);
				}

				// フェイズCheck
				if (state_info.Phase != Battle.StateInfo.PHASE.MAIN) {
					return SetReady(false);
				}

				//現在ターンのプレイヤーか？
				if (!IsCurrentTurn(state_info, current_player)) {
					return SetReady(false);
				}

				// キャラカードであるかCheck
				if (Info.Position != CardInfo.POSITION.CHARACTER) {
					return SetReady(false);
				}

				// At least one selectable drop card is required. With an empty drop pile the loop
				// never runs and SetReady(false) is returned.
				bool hit = false;
				for (int i = 0; i < current_player.DropCard.Count; i++)
				{
					if (IsSelectableCard(current_player.DropCard[i]))
					{
						hit = true;
						break;
					}
				}
				if (!hit)
				{
					return SetReady(false);
				}

				return SetReady(true);
			}
			//選択をキャンセルした時の処理
			Reset();
			return true;
		}

		/// <summary>
		/// スキル処理開始
		/// </summary>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Start only acts from NONE. Calling it while a run is in progress stops the skill and
			// returns false.
			if(m_State == STATE.NONE)
			{
				PlayLogInfo = log;

				// The operating player drives the flow at once. The other side waits for the skill
				// log, which decides whether the drop happens at all.
				if (IsOperationPlayer(this.StateInfo, current_player))
				{
					m_State = STATE.THIS_DROP;
				}
				else {
					m_State = STATE.CONNECT_WAITING;
				}

				SetReady(false);
				return true;
			}
			Stop();
			return false;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;

			switch (m_State)
			{
				case STATE.THIS_DROP:
					//一旦スキル発動したカードをドロップに置くフローを起動
					m_BattleToDrop.StartFlow(false, Info.PosIndex, true, false, false);
					m_State = STATE.BATTLE_DROP;
					break;
					
				case STATE.BATTLE_DROP:
					//自身のカードがドロップに置かれるのを待つ
					if (m_BattleToDrop.UpdateFlow(Card.Info, current_player)) {
						//対戦相手の選択を開始
						OpponentSelectIn(current_player, target_player);

						//自分側のstate操作
						for (int i = 0; i < current_player.CharacterCard.Count; i++)
						{
							current_player.CharacterCard[i].PosIndex = i;
							current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count;
							current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
							current_player.CharacterCard[i].SetState(CardInfo.STATE.CONTROL, false);
						}

						bool is_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

						//ドロップからバトルゾーンに2枚戻すフローを起動
						m_DropToHand.TypeClear();
						// For a log that is not the playing side's own, the selection is replayed
						// from the log instead of asked for. A SELECT_NUM of 2 reads indices from
						// slots 4 and 5.
						if (!is_player) {
							// 対戦相手のカード選択を読み込み
							m_DropToHand.m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_NUM];
							for (int i = 0; i < m_DropToHand.m_SelectNum; i++)
							{
								m_DropToHand.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + i]);
							}
						}

						m_DropToHand.StartFlow(is_player, current_player, target_player);

						m_State = STATE.DROP_BATTLE;
					}
					break;

				case STATE.DROP_BATTLE:
					//ドロップからバトルゾーンに2枚戻すフローを更新
					if (m_DropToHand.UpdateFlow(phase,StateInfo, Info)) {
						//対戦選択終了
						OpponentSelectEnd(current_player, target_player);

						m_State = STATE.END;
					}
					break;

				case STATE.CONNECT_WAITING:
					// Outside PvP, the thinking routine may supply the other side's log here so
					// that the wait below can end.
					if(!Setting.Instance.m_IsPvp)
					{
						//　置きカードの場合、仮置きでENDログが積まれる可能性がある
						PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
						if(ai_log != null)
						{
							PlayLog.Instance.AddLog(ai_log);
						}
					}

					// Keeps the clock running for the target player's side while the log is
					// awaited.
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(target_player.HeroCard.PlayerType);
					}

					PlayLogInfo log = PlayLog.Instance.GetLog();
					if(log != null)
					{
						//操作したプレイヤーのログが返ってきたら、時計を止める
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						if(log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = log;

							//発動実行ステートに変更する
							if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] > 0)
							{
								m_State = STATE.THIS_DROP;
							}
							else {
								m_State = STATE.END;
							}
						}
						else {
							// Logs of other types go to the phase's common handling, and waiting
							// continues on the next update.
							phase.CommonPlayLogSetting(log);
						}
					}
					break;
				case STATE.FADE_OUT:
					if (!Field.Instance.m_FieldUI.IsFadeActive())
					{
						m_State = STATE.END;
					}
					break;
				// Update keeps returning true in END until Stop or Reset sets the state back to
				// NONE.
				case STATE.END:
					result = true;
					break;
			}

			return result;
		}

		/// <summary>
		/// スキル発動 終了
		/// </summary>
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		/// <summary>
		/// リセット
		/// </summary>
		public override void Reset()
		{
			//スキルを終了
			Stop();
		}

		/// <summary>
		/// [テンプレ改修]相手思考処理
		/// </summary>
		public override void AIPlayLog(PlayLogInfo ai_log,Player current_player, Player target_player)
		{
			base.AIPlayLog(ai_log, current_player, target_player);

			// デフォルトでは発動させない
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] = 0;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = -1;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_2] = -1;

			// Works on a filtered copy, so the player's drop list is left as is. FindIndex indexes
			// this copy, which is why PosIndex is the value stored.
			List<CardInfo> drop_pile = new List<CardInfo>(current_player.DropCard);
			drop_pile.RemoveAll(info => !IsSelectableCard(info));

			// result1 takes the first of three SysIDs present, in the order checked, and result2
			// does the same for the next three.
			int result1 = -1;
			int ret = drop_pile.FindIndex(x => x.SysID == "154");
			if (ret != -1 && result1 == -1){
				result1 = drop_pile[ret].PosIndex;
			}
			ret = drop_pile.FindIndex(x => x.SysID == "155");
			if (ret != -1 && result1 == -1) {
				result1 = drop_pile[ret].PosIndex;
			}
			ret = drop_pile.FindIndex(x => x.SysID == "156");
			if (ret != -1 && result1 == -1) {
				result1 = drop_pile[ret].PosIndex;
			}

			int result2 = -1;
			ret = drop_pile.FindIndex(x => x.SysID == "157");
			if (ret != -1 && result2 == -1){
				result2 = drop_pile[ret].PosIndex;
			}
			ret = drop_pile.FindIndex(x => x.SysID == "158");
			if (ret != -1 && result2 == -1){
				result2 = drop_pile[ret].PosIndex;
			}
			ret = drop_pile.FindIndex(x => x.SysID == "159");
			if (ret != -1 && result2 == -1){
				result2 = drop_pile[ret].PosIndex;
			}

			// Found indices are packed from SELECT_TARGET_INDEX_1 upward. With only result2 = 7,
			// slot 4 gets 7, SELECT_NUM becomes 1 and slot 5 stays -1.
			if(result1 != -1 || result2 != -1){
				int num = 0;

				if (result1 != -1) {
					ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + num] = result1;
					++num;
				}
				if (result2 != -1) {
					ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + num] = result2;
					++num;
				}

				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] = num;
			}
		}

		protected bool IsSelectableCard(CardInfo info)
		{
			// A card passes when CardTable.IsContainChar finds either target chara ID in its
			// CharaID.
			if (!CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID) &&
				!CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID_2)
			)
			{
				return false;
			}

			return true;
		}
	}
}
