/*
 * Two skills and a co-op reset factory for one card. The automatic skill runs only on its owner's
 * turn. The acting client picks at most one skill-less, level-bounded card from the drop pile to
 * move to battle, and the other client replays that pick from the play log through
 * PlayLogInfo.Param. The activated skill works from the hero slot in the battle or defense phase
 * while a bullet with TARGET_SYS_ID is present. It sends exactly one such bullet to energy and
 * then adds 15000 field power, which PowerReset later takes back. Both skills are state machines:
 * IsExecute gates them, Start enters the first working state, and Update advances one step per
 * call until it returns true.
 */
using Battle;
using LitJson;
using UnityEngine;

namespace Battle.Skill_0625 {
    /// <summary>
    /// Moves NONE → CHECK → EXEC_WAIT → FADE → DROP_TO_BATTLE, directly or through CONNECT_WAITING,
    /// and then to END; Stop sends it back to NONE from any state.
    /// </summary>
    public class Automatic : SkillBase {
        public enum SELECT_TYPE {
            NO = 0,
            YES = 1,
        }

        /// <summary>
        /// Layout of PlayLogInfo.Param: the character count is at slot 3, its indices start at 4,
        /// the drop count is at 5, and drop indices start at 6. MaxNum is SELECT_NUM (1), so the
        /// character list uses at most slot 4 and never reaches the drop count at 5.
        /// </summary>
        public enum SKILL_PARAM_0625 {
            SELECT_CHARACTER_NUM = 3,
            SELECT_CHARACTER_INDEX = 4,
            SELECT_DROP_NUM = 5,
            SELECT_DROP_INDEX = 6,
        }

        private enum STATE {
            NONE = 0,
            CHECK,
            EXEC_WAIT,
            FADE,
            DROP_TO_BATTLE,
            CONNECT_WAITING,
            END,
        }
        private STATE m_State;
        private DropToBattle m_DropToBattle = new DropToBattle();
        private const int TARGET_LEVEL_BORDER = 1;
        private const int SELECT_NUM = 1;

        public static SkillBase Create() {
            return new Automatic();
        }

        public override SKILL_TYPE GetSkillType() {
            return SKILL_TYPE.AUTOMATIC;
        }

        /// <summary>
        /// The effect shows on the acting client right after Start (FADE) and on the waiting client
        /// while it waits for the choice (CONNECT_WAITING).
        /// </summary>
        public override bool IsPlayEffect() {
            return (m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING);
        }

        public override void PlaySkillEffect() {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0, 0, 0), 0.0f);
        }

        /// <summary>
        /// From NONE, an enabled skill moves to CHECK, and only on the owner's turn does it go on
        /// to EXEC_WAIT and report true. EXEC_WAIT keeps reporting true until Start consumes it.
        /// CHECK and every later state report true only once the skill is no longer enabled. A
        /// Start call then sees a state other than EXEC_WAIT, calls Stop and returns to NONE.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {

            switch (m_State) {
                case STATE.NONE:
                    if (IsEnableSkill(current_player, target_player) == false) {
                        return false;
                    }
                    // Once in CHECK, later calls skip the NONE branch. A skill that became enabled
                    // off-turn therefore does not start when the turn changes; it leaves CHECK
                    // only through the disabled path or through Stop or Reset.
                    m_State = STATE.CHECK;

                    if (IsCurrentTurn(state_info, current_player) == false) {
                        return false;
                    }
                    // 自ターンならスタート
                    m_State = STATE.EXEC_WAIT;
                    return true;

                case STATE.EXEC_WAIT:
                    return true;
            }

            if (IsEnableSkill(current_player, target_player) == false) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only EXEC_WAIT advances to FADE. Any other state is cleared through Stop and reported as
        /// not started.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {

            if (m_State == STATE.EXEC_WAIT) {
                m_State = STATE.FADE;
                return true;
            }
            Stop();
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
            bool isEnd = false;
            // True only on the client whose play player is the card's owner; that client makes the
            // choice, and the other client replays it.
            bool isPlayPlayerLog = (StateInfo.PlayPlayerID == current_player.Info.ID);

            switch (m_State) {
                case STATE.FADE:
                    // An empty drop pile leaves nothing to pick, so the flow is skipped and the
                    // next Update call returns true from END.
                    if (current_player.DropCard.Count <= 0) {
                        m_State = STATE.END;
                        break;
                    }
                    m_DropToBattle.TypeClear();
                    if (isPlayPlayerLog) {
                        PlayLogInfo = new PlayLogInfo(StateInfo);
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                        // Allows 0 to SELECT_NUM (1) cards, only targets without a skill, at level
                        // border TARGET_LEVEL_BORDER (1). MinNum 0 lets the player pick nothing.
                        m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                        m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
                        m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
                        m_DropToBattle.SelectCardListFlow.MinNum = 0;
                        m_DropToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
                        m_DropToBattle.SelectCardListFlow.TargetLevelBorder = TARGET_LEVEL_BORDER;
                        // The true flag starts the interactive selection. The replay path passes
                        // false only after loading the indices from the log.
                        m_DropToBattle.StartFlow(true, current_player, target_player);
                        m_State = STATE.DROP_TO_BATTLE;
                    } else {
                        m_State = STATE.CONNECT_WAITING;
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    // Outside PvP no remote client sends a log, so a SKILL log stamped with the
                    // current player's ID is queued on each pass, giving GetLog below something to
                    // read.
                    if (Setting.Instance.m_IsPvp == false) {
                        PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
                        log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        log.LogType = PlayLogInfo.TYPE.SKILL;
                        PlayLog.Instance.AddLog(log);
                    }

                    // The clock runs for this card's player while waiting and is stopped as soon
                    // as any log arrives.
                    if (ChessClock.Instance.IsStop()) {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    PlayLogInfo getlog = PlayLog.Instance.GetLog();
                    if (getlog != null) {
                        ChessClock.Instance.StopTime();
                        // Only a SKILL log carries the choice. Any other log goes to
                        // phase.CommonPlayLogSetting, and the state stays CONNECT_WAITING so the
                        // next Update reads again.
                        if (getlog.LogType == PlayLogInfo.TYPE.SKILL) {
                            PlayLogInfo = getlog;
                            // For example, Param[3]=1, Param[4]=2 and Param[5]=0 replays one
                            // selected character at index 2 and no drop indices.
                            int num = PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_CHARACTER_NUM];
                            m_DropToBattle.m_SelectNum = num;
                            for (int i = 0 ; i < num ; i++) {
                                m_DropToBattle.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_CHARACTER_INDEX + i]);
                            }
                            int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_DROP_NUM];
                            for (int i = 0 ; i < drop_num ; i++) {
                                m_DropToBattle.AddDropIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_DROP_INDEX + i]);
                            }
                            m_DropToBattle.StartFlow(false, current_player, target_player);
                            m_State = STATE.DROP_TO_BATTLE;
                        }
                        else {
                            phase.CommonPlayLogSetting(getlog);
                        }
                    }
                    break;

                case STATE.DROP_TO_BATTLE:
                    if (m_DropToBattle.UpdateFlow(phase, StateInfo, Info) == true) {
                        // 保存していたログを保存する
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {

                            int num = m_DropToBattle.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_CHARACTER_NUM] = num;
                            for (int i = 0 ; i < num ; i++) {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_CHARACTER_INDEX + i] = m_DropToBattle.m_SelectIndex[i];
                            }

                            int drop_num = m_DropToBattle.m_DropNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_DROP_NUM] = drop_num;
                            for (int i = 0 ; i < drop_num ; i++) {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_DROP_INDEX + i] = m_DropToBattle.m_DropIndex[i];
                            }

                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                    isEnd = true;
                    break;
            }
            return isEnd;
        }

        /// <summary>
        /// Resets unconditionally; Reset relies on this.
        /// </summary>
        public override void Stop() {
            m_State = STATE.NONE;
        }

        public override void Reset() {
            Stop();
        }
    }

    /// <summary>
    /// Stays out of NONE, so IsRunning is true, from Start until Stop sees END. That span covers
    /// the whole time the power boost is applied.
    /// </summary>
    public class Activated : SkillBase {
        public enum SKILL_PARAM_0625 {
            SELECT_BULLET_NUM = 3,
            SELECT_BULLET_INDEX = 4,
        }

        private enum STATE {
            NONE = 0,
            BULLET_TO_ENERGY_IN,
            BULLET_TO_ENERGY,
            UP_PARAM,
            UP_WAITING,
            END,
        }
        private STATE m_State;
        private Player m_CurrentPlayer;
        private Player m_TargetPlayer;
        private BulletToEnergy m_BulletToEnergy = new BulletToEnergy();
        /// <summary>
        /// BattleFieldPowerUp adds this amount and PowerReset subtracts the same amount, so the net
        /// change after a full cycle is zero.
        /// </summary>
        private const int POWER_UP_PARAM = 15000;
        private const int SELECT_NUM = 1;
        private string TARGET_SYS_ID = "639";

        public static SkillBase Create() {
            return new Activated();
        }

        public override SKILL_TYPE GetSkillType() {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        public override void PlaySkillEffect() {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0.0f);
        }

        public override bool IsPlayEffect() {
            return false;
        }

        public override bool IsRunning(Player current_player, Player target_player) {
            if (m_State != STATE.NONE) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// In NONE the skill is ready only when all of these hold: it is enabled, the phase is
        /// BATTLE or DEFENSE, the turn matches, the card is the hero, and a matching bullet exists.
        /// In DEFENSE the turn check uses target_player instead of current_player.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {

            switch (m_State) {
                case STATE.NONE:
                    if (IsEnableSkill(current_player, target_player) == false) {
                        return SetReady(false);
                    }
                    if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE) {
                        return SetReady(false);
                    }
                    if (state_info.Phase != StateInfo.PHASE.DEFENSE) {
                        if (IsCurrentTurn(state_info, current_player) == false) {
                            return SetReady(false);
                        }
                    }
                    else {
                        if (IsCurrentTurn(state_info, target_player) == false) {
                            return SetReady(false);
                        }
                    }
                    if (Info.Position != CardInfo.POSITION.HERO) {
                        return SetReady(false);
                    }

                    // This is the same SysID the bullet selection later requires, so readiness
                    // implies at least one valid pick exists.
                    for (int i = 0 ; i < current_player.BulletCard.Count ; i++) {
                        if (current_player.BulletCard[i].SysID == TARGET_SYS_ID) {
                            return SetReady(true);
                        }
                    }
                    return SetReady(false);

                // While running, the owner's battle phase removes the boost and sets END. In END,
                // the end of the turn reports true, and Start then takes its non-NONE branch,
                // where Stop turns END into NONE.
                default:
                    if (IsCurrentBattlePhase(state_info, current_player)) {
                        PowerReset();
                    }
                    if (m_State == STATE.END && IsEndTurn(state_info) == true) {
                        return true;
                    }
                    return SetReady(false);
            }
        }

        /// <summary>
        /// The players are kept for PowerReset, which is reached from IsExecute and Reset, where
        /// these players are not passed in.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;
            if (m_State == STATE.NONE) {
                PlayLogInfo = log;
                m_State = STATE.BULLET_TO_ENERGY_IN;
                SetReady(false);
                return true;
            }
            Stop();
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
            bool isEnd = false;
            // ログを取っていいか
            bool isDrawLog = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

            switch (m_State) {
                case STATE.BULLET_TO_ENERGY_IN:
                    m_BulletToEnergy.TypeClear();
                    if (isDrawLog) {
                        // Requires exactly NeedNum (1) bullet, limited to cards with
                        // TARGET_SYS_ID.
                        m_BulletToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                        m_BulletToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                        m_BulletToEnergy.SelectCardListFlow.NeedNum = SELECT_NUM;
                        m_BulletToEnergy.SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
                    }
                    else{
                        // For replay, a log with Param[3]=1 and Param[4]=0 selects the bullet at
                        // index 0.
                        int num = PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_BULLET_NUM];
                        m_BulletToEnergy.m_SelectNum = num;
                        for (int i = 0 ; i < num ; i++) {
                            m_BulletToEnergy.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_BULLET_INDEX + i]);
                        }
                    }
                    m_BulletToEnergy.StartFlow(isDrawLog, current_player, target_player, SelectCardToEnergy.TYPE.DEFAULT);
                    m_State = STATE.BULLET_TO_ENERGY;
                    break;

                case STATE.BULLET_TO_ENERGY:
                    if (m_BulletToEnergy.UpdateFlow(phase, StateInfo, Info) == true) {
                        // 保存していたログを保存する
                        if (isDrawLog) {

                            int num = m_BulletToEnergy.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_BULLET_NUM] = num;
                            for (int i = 0 ; i < num ; i++) {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0625.SELECT_BULLET_INDEX + i] = m_BulletToEnergy.m_SelectIndex[i];
                            }

                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                        m_State = STATE.UP_PARAM;
                    }
                    break;

                // The boost is applied once. UP_WAITING then makes Update report finished while
                // keeping the state, so PowerReset can later recognise and undo the boost.
                case STATE.UP_PARAM:
                    BattleFieldPowerUp(StateInfo, current_player, target_player, POWER_UP_PARAM);
                    m_State = STATE.UP_WAITING;
                    break;

                case STATE.UP_WAITING:
                case STATE.END:
                    isEnd = true;
                    break;
            }
            return isEnd;
        }

        /// <summary>
        /// Only END is cleared. A Stop call while the boost is active leaves UP_WAITING in place,
        /// so the boost is still removed later.
        /// </summary>
        public override void Stop() {
            switch (m_State) {
                case STATE.END:
                    m_State = STATE.NONE;
                    break;
            }
        }

        /// <summary>
        /// The boost is undone before clearing, because PowerReset acts only while the state is
        /// still UP_WAITING.
        /// </summary>
        public override void Reset() {
            PowerReset();
            m_State = STATE.NONE;
        }

        private void PowerReset() {
            if (m_State == STATE.UP_WAITING) {
                BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null, false);
                m_State = STATE.END;
            }
        }
    }

    public class ResetCoop : DefaultResetCoop {
        /// <summary>
        /// `new` hides DefaultResetCoop.Create, so calling Create on this type yields a ResetCoop.
        /// </summary>
        public static new SkillBase Create() {
            return new ResetCoop();
        }
    }
}
