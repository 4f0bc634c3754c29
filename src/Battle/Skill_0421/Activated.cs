/*
 * Implements a hero skill used in the battle or defense phase: the owner drops a hand card and
 * picks the opponent's hero or one of its characters. That card then loses power through
 * CommonFieldPowerDownTarget. IsExecute gates activation, Start opens the HandToDrop flow, and
 * Update walks the states from FADE to EXEC. When IsPlayPlayerLog is true, the picks come from
 * touch input and are written into PlayLogInfo.Param; otherwise they are read back from it. The
 * power is restored by PowerReset when IsCurrentBattlePhase holds, by Stop, or at the top of
 * IsExecute once IsEffectExitPos accepts the target.
 */
namespace Battle.Skill_0421
{
	public class Activated : SkillBase
	{
		// Param
		private const int POWER_DOWN_PARAM = 10000;

		public enum SKILL_PARAM_0421
		{
			/// <summary>
			/// These are slots in PlayLogInfo.Param: 3 holds the dropped hand index, 4 the target's
			/// CardInfo.POSITION, and 5 its PosIndex.
			/// </summary>
			SELECT_HAND_INDEX = 3,
			SELECT_POSITION,
            SELECT_INDEX,
		}

		/// <summary>
		/// After EXEC the state stays put until PowerReset sets END. END lasts until Start or Stop
		/// returns it to NONE.
		/// </summary>
		private enum STATE
		{
			NONE,
			FADE,
			HAND_DROP,
			SELECT_IN,
			SELECT,
			SELECT_WAITING,
			DETAIL,
			DECIDE,
			DECIDE_WAIT,
			POWER_DOWN,
			CONNECT_WAITING,
			EXEC,
			END
		}

		// 機能変数
		private STATE m_State = STATE.NONE;
		private HandToDrop m_HandToDrop = new HandToDrop();
		private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();

		//効果発動ターン
		private int m_ExecTurn;

        private Player m_CurrentPlayer;

        /// <summary>
        /// Holds the chosen card during selection and while its power stays lowered;
        /// IsPowerDownTarget reports its UID while it is set.
        /// </summary>
        private Card m_TargetCard;
        /// <summary>
        /// Holds the value returned by CommonFieldPowerDownTarget, which is passed to
        /// TargetUpAttackParam and AddUpPower when the power is restored.
        /// </summary>
        private int m_PowerDownParam;

		public Activated()
		{
		}

        public static SkillBase Create()
        {
            return new Activated();
        }

        public override bool IsPlayEffect()
        {
            return false;
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f);
        }

		public override bool IsRunning(Player current_player, Player target_player)
		{
			if (m_State != STATE.NONE)
			{
				return true;
			}

			return false;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
            // This runs before any state logic, so a target accepted by IsEffectExitPos gets its
            // power back even mid-flow. The state is left unchanged, so a later PowerReset finds
            // no target and does nothing.
            if (m_TargetCard != null && IsEffectExitPos(m_TargetCard.Info))
            {
                // パワーダウン
                TargetUpAttackParam(m_CurrentPlayer, m_PowerDownParam, m_TargetCard.Info);
                m_TargetCard.Info.AddUpPower(m_PowerDownParam);
                m_TargetCard.Info.IsUpdateParam = true;
                m_TargetCard = null;
            }

			if (m_State == STATE.NONE)
			{
                // バトルフェイズでない場合は終了
                if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return SetReady(false);
                }

                if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    // 現在のターンではない場合は終了
                    if (!IsCurrentTurn(StateInfo, current_player))
                    {
                        return SetReady(false);
                    }
                }
                else
                {
                    // 現在のターンではない場合は終了
                    if (!IsCurrentTurn(StateInfo, target_player))
                    {
                        return SetReady(false);
                    }
                }

                // 発動可能？
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

                // ステータスがリーダーでない場合は終了
                if (Info.Position != CardInfo.POSITION.HERO)
                {
                    return SetReady(false);
                }

                // 手札がない場合は終了
                if (current_player.HandCard.Count <= 0)
                {
                    return SetReady(false);
                }

				m_ExecTurn = state_info.Turn;

                return SetReady(true);
			}
			else
			{
                // While running, a phase accepted by IsCurrentBattlePhase restores the power, but
                // only if the flow has reached EXEC.
                if (IsCurrentBattlePhase(state_info, current_player))
                {
                    PowerReset();
                }

				// Returns true only at the end of the turn. The next Start then sends the non-NONE
				// state through Stop.
				if (!IsEndTurn(state_info))
                {
                    return SetReady(false);
                }

                return true;
			}
		}

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            // Only an idle skill starts. Otherwise Start resets through Stop, which also restores
            // power if EXEC was reached, and returns false.
            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;
                bool isPlayLog = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                // On replay, the dropped hand index comes from the log; in live play HandToDrop
                // chooses it.
                if (!isPlayLog)
                {
                    m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0421.SELECT_HAND_INDEX];
                }
                m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                m_HandToDrop.StartFlow(isPlayLog);
                m_State = STATE.FADE;

                SetReady(false);

                return true;
            }

            Stop();

            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool isEnd = false;

            switch (m_State)
            {
                case STATE.FADE:
                    Field.Instance.m_FieldUI.FadeIn(0.4f);

                    m_State = STATE.HAND_DROP;
                    break;
                case STATE.HAND_DROP:
                    if (m_HandToDrop.UpdateFlow(Info, current_player))
                    {
                        // Only live play writes the choice back, so that the log can reproduce it.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0421.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                        }

                        m_State = STATE.SELECT_IN;
                    }
                    break;
                case STATE.SELECT_IN:
                    bool isPlayLog = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

                    // Live play raises the opponent's hero and characters to the BattleTop layer
                    // and shows the confirm window for touch selection. Replay skips this and
                    // reads the logged target.
                    if (isPlayLog)
                    {
                        Field.Instance.m_FieldUI.FadeIn(0.4f);

                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);
                        Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_DOWN_Y);
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

                        target_player.HeroCard.Card.SetLayer(UnityEngine.LayerMask.NameToLayer("BattleTop"));
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(UnityEngine.LayerMask.NameToLayer("BattleTop"));
                        }

                        Field.Instance.m_HandScrollList.End();
                    }

                    m_State = isPlayLog ? STATE.SELECT : STATE.SELECT_WAITING;
                    break;
                case STATE.SELECT_WAITING:
                    // Example: Param[4] set to CHARACTER with Param[5] = 2 targets
                    // target_player.CharacterCard[2]. With HERO, Param[5] is ignored.
                    switch ((CardInfo.POSITION)PlayLogInfo.Param[(int)SKILL_PARAM_0421.SELECT_POSITION])
                    {
                        case CardInfo.POSITION.HERO:
                            m_TargetCard = target_player.HeroCard.Card;
                            break;
                        case CardInfo.POSITION.CHARACTER:
                            int charaIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0421.SELECT_INDEX];
                            m_TargetCard = target_player.CharacterCard[charaIndex].Card;
                            break;
                    }

                    if (m_TargetCard == null)
                    {
                        Debug.LogError("NotFound Skill0421 TargetCard");
                    }

                    m_State = STATE.DECIDE;
                    break;
                case STATE.SELECT:
                    // The owner's chess clock runs only while they are choosing, and it is stopped
                    // once the choice is confirmed.
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    
                    TouchScreen.TouchInfo touchInfo = TouchScreen.Instance.GetTouchInfo(0);

                    switch (touchInfo.state)
                    {
                        case TouchScreen.TouchState.Ended:
                            Card touchCard = GetTouchCard(touchInfo.pos);

                            if (touchCard != null)
                            {
                                // Only the opponent's hero or characters can be selected; touching
                                // anything else keeps the current choice.
                                if (touchCard.Info.UID == target_player.HeroCard.UID)
                                {
                                    UpdateSelectCard(touchCard);
                                }
                                else
                                {
                                    for (int i = 0; i < target_player.CharacterCard.Count; i++)
                                    {
                                        if (touchCard.Info.UID == target_player.CharacterCard[i].UID)
                                        {
                                            UpdateSelectCard(touchCard);
                                            break;
                                        }
                                    }
                                }

                                if (m_TargetCard != null)
                                {
                                    SetSelectFrame(true, m_TargetCard);
                                }
                            }

                            // The decide button is offered only while a target is held, and a
                            // click without a target is ignored below.
                            if (m_TargetCard != null)
                            {
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                            }
                            else
                            {
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                            }
                            break;
                    }

                    if (Field.Instance.m_IsNextClick && m_TargetCard != null)
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);

                        ChessClock.Instance.StopTime();

                        if (m_State == STATE.SELECT)
                        {
                            m_State = STATE.DECIDE;
                        }
                    }
                    break;
                case STATE.DECIDE:
                    // The fade-out callback restores the layers, clears the frame, writes the log
                    // and advances to POWER_DOWN.
                    Field.Instance.m_FieldUI.FadeOut(() =>
                        {
                            target_player.HeroCard.Card.SetLayer(UnityEngine.LayerMask.NameToLayer("Default"));
                            for (int i = 0; i < target_player.CharacterCard.Count; i++)
                            {
                                target_player.CharacterCard[i].Card.SetLayer(UnityEngine.LayerMask.NameToLayer("Default"));
                            }

                            SetSelectFrame(false, m_TargetCard);

                            Field.Instance.m_FieldUI.SetFadeActive(false);

                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // Position and index are logged only after confirmation, in the
                                // form SELECT_WAITING reads them on replay.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0421.SELECT_POSITION] = (int)m_TargetCard.Info.Position;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0421.SELECT_INDEX] = m_TargetCard.Info.PosIndex;

                                // プレイログに書き込み
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            m_State = STATE.POWER_DOWN;
                        });

                    // DECIDE_WAIT has no case in this switch, so Update does nothing until the
                    // callback above sets POWER_DOWN.
                    m_State = STATE.DECIDE_WAIT;
                    break;
                case STATE.POWER_DOWN:
                    // The helper's return value is kept instead of POWER_DOWN_PARAM (10000), so
                    // the restore adds back exactly what this call returned.
                    m_PowerDownParam = CommonFieldPowerDownTarget(StateInfo, current_player, target_player,
                        POWER_DOWN_PARAM, m_TargetCard, true);
                    m_State = STATE.EXEC;
                    break;
                // EXEC returns true on every Update and is left only through PowerReset or Stop.
                case STATE.EXEC:
                    isEnd = true;
                    break;
            }

            return isEnd;
        }

        public override void Stop()
        {
            // PowerReset must run before the reset, because it acts only while the state is still
            // EXEC.
            PowerReset();

            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }
        /// <summary>
        /// Lets other skills, such as the scan in Skill_0420.Automatic, see the held target. It
        /// returns false once the target is cleared.
        /// </summary>
        public override bool IsPowerDownTarget(CardInfo info)
        {
            if (m_TargetCard != null)
            {
                return (m_TargetCard.Info.UID == info.UID);
            }

            return false;
        }


        /// <summary>
        /// Toggles the selection: a different card replaces the previous one and clears its frame,
        /// while touching the selected card again deselects it.
        /// </summary>
        private void UpdateSelectCard(Card card)
        {
            if (m_TargetCard == null || m_TargetCard.Info.UID != card.Info.UID)
            {
                if (m_TargetCard != null)
                {
                    SetSelectFrame(false, m_TargetCard);
                }

                m_TargetCard = card;
            }
            else
            {
                SetSelectFrame(false, m_TargetCard);
                m_TargetCard = null;
            }
        }

        /// <summary>
        /// Acts only once the flow has reached EXEC, so a target that was picked but not yet
        /// powered down is left alone. Setting END afterwards blocks a second restore.
        /// </summary>
        private void PowerReset()
        {
            if (m_TargetCard != null && m_State == STATE.EXEC)
            {
                // パワーダウン
                TargetUpAttackParam(m_CurrentPlayer, m_PowerDownParam, m_TargetCard.Info);
                m_TargetCard.Info.AddUpPower(m_PowerDownParam);
                m_TargetCard.Info.IsUpdateParam = true;
                m_TargetCard = null;

                m_State = STATE.END;
            }
        }
    }
}
