/*
 * Runs while this card sits in a character slot and a new bullet of the TARGET_CARD_CHARAID
 * character appears among its owner's bullets. The acting client then picks one opposing character
 * with cost at most 2 to send toward energy, and the other client replays that pick from the play
 * log. ExecutedList tracks each such bullet so that it triggers only once. IsExecute adds entries
 * and decides when to run, Start promotes a waiting entry and prunes entries whose card left the
 * bullet zone, and Update drives the highlight, selection, log recording and fade. Bullets already
 * present at the first check are recorded as spent and never trigger.
 */
using System.Collections.Generic;
using Battle;
using LitJson;
using UnityEngine;

namespace Battle.Skill_0628 {
    public class Automatic : SkillBase {
        public enum SKILL_PARAM_0628 {
            SELECT_CHARACTER_INDEX = 3,
        }

        /// <summary>
        /// BREAK_IN leads to CHARA_BREAK on the acting client, or to CHARA_BREAK_WAIT and then
        /// CHARA_BREAK on the other client, and then to EXEC. With no eligible target, BREAK_IN
        /// goes straight to EXEC.
        /// </summary>
        private enum STATE {
            NONE = 0,
            BREAK_IN,
            CHARA_BREAK,
            CHARA_BREAK_WAIT,
            EXEC,
        }
        private STATE m_State = STATE.NONE;
        /// <summary>
        /// Zero means no baseline has been taken in the character position since the last Reset.
        /// </summary>
        private int m_PlaceTurn;
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();
        private Player m_CurrentPlayer;
        private CardInfo m_TargetCard;
        /// <summary>
        /// Compared against each opposing character's cost, with negative costs treated as 0.
        /// </summary>
        private int TARGET_LEVEL_BORDER = 2;
        private const string TARGET_CARD_CHARAID = "トランクス";
        private bool m_IsClear;

        /// <summary>
        /// Entry lifecycle: EXEC_WAIT marks a new bullet awaiting Start, and RUN marks one that has
        /// started. END marks a baseline bullet that never runs. RUN and END entries become DELETE
        /// once their card leaves the bullet zone, and Start removes them.
        /// </summary>
        enum EXE_STATE {
            NONE,
            EXEC_WAIT,
            RUN,
            END,
            DELETE,
        }

        public static SkillBase Create() {
            return new Automatic();
        }


        public override SKILL_TYPE GetSkillType() {
            return SKILL_TYPE.AUTOMATIC;
        }

        public override bool IsPlayEffect() {
            return (m_State == STATE.BREAK_IN);
        }

        public override void PlaySkillEffect() {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0, 0, 0), 0.0f);
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
            // Entries are added only in the character position. The ExecutedList scan below still
            // runs when the card is elsewhere.
            if (Info.Position == CardInfo.POSITION.CHARACTER) {
                // The first check only records matching bullets as END and returns false, even
                // when such bullets exist.
                if (m_PlaceTurn == 0) {
                    m_PlaceTurn = state_info.Turn;

                    for (int i = 0 ; i < current_player.BulletCard.Count ; i++) {
                        if (CardTable.IsContainChar(current_player.BulletCard[i].CharaID, TARGET_CARD_CHARAID) == true && current_player.BulletCard[i].Position == CardInfo.POSITION.BULLET) {

                            bool isOwn = false;
                            for (int j = 0 ; j < ExecutedList.Count ; j++) {
                                // The UID match keeps one entry per bullet, so the same card is
                                // never queued twice.
                                if (current_player.BulletCard[i].UID == ExecutedList[j].CardInfo.UID) {
                                    isOwn = true;
                                    break;
                                }
                            }
                            if (isOwn == false) {

                                SkillBase.ExecutedInfo log = new SkillBase.ExecutedInfo();
                                log.State = (int)EXE_STATE.END;
                                log.CardInfo = current_player.BulletCard[i];
                                ExecutedList.Add(log);
                            }
                        }
                    }
                    return false;
                } else {

                    for (int i = 0 ; i < current_player.BulletCard.Count ; i++) {
                        if (CardTable.IsContainChar(current_player.BulletCard[i].CharaID, TARGET_CARD_CHARAID) == true && current_player.BulletCard[i].Position == CardInfo.POSITION.BULLET) {

                            bool isOwn = false;
                            for (int j = 0 ; j < ExecutedList.Count ; j++) {
                                if (current_player.BulletCard[i].UID == ExecutedList[j].CardInfo.UID) {
                                    isOwn = true;
                                    break;
                                }
                            }
                            if (isOwn == false) {

                                SkillBase.ExecutedInfo log = new SkillBase.ExecutedInfo();
                                log.State = (int)EXE_STATE.EXEC_WAIT;
                                log.CardInfo = current_player.BulletCard[i];
                                ExecutedList.Add(log);

                                // Only one new bullet is queued per call; any others are picked up
                                // on later calls.
                                return true;
                            }
                        }
                    }
                }
            }

            // EXEC_WAIT reports true. RUN or END entries whose card has left the bullet zone also
            // report true, so that Start gets a chance to prune them.
            for (int j = 0 ; j < ExecutedList.Count ; j++) {
                switch (ExecutedList[j].State) {
                    case (int)EXE_STATE.EXEC_WAIT: {
                            return true;
                        }
                    case (int)EXE_STATE.RUN:
                        if (ExecutedList[j].CardInfo.Position != CardInfo.POSITION.BULLET) {
                            return true;
                        }
                        break;
                    case (int)EXE_STATE.END:
                        if (ExecutedList[j].CardInfo.Position != CardInfo.POSITION.BULLET) {
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
            m_CurrentPlayer = current_player;

            // The first pass marks every RUN or END entry whose card is no longer a bullet as
            // DELETE.
            for (int i = 0 ; i < ExecutedList.Count ; i++) {
                if (ExecutedList[i].State == (int)EXE_STATE.RUN) {
                    bool isDelete = false;
                    if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET) {
                        isDelete = true;
                    }
                    if (isDelete) {
                        ExecutedList[i].State = (int)EXE_STATE.DELETE;
                    }
                } else if (ExecutedList[i].State == (int)EXE_STATE.END) {
                    bool isDelete = false;
                    if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET) {
                        isDelete = true;
                    }
                    if (isDelete) {
                        ExecutedList[i].State = (int)EXE_STATE.DELETE;
                    }
                }
            }

            // Only the first waiting entry is promoted. Others stay in EXEC_WAIT, and IsExecute
            // keeps reporting true for them.
            for (int i = 0 ; i < ExecutedList.Count ; i++) {
                if (ExecutedList[i].State == (int)EXE_STATE.EXEC_WAIT) {
                    ExecutedList[i].State = (int)EXE_STATE.RUN;
                    m_State = STATE.BREAK_IN;
                    m_TargetCard = ExecutedList[i].CardInfo;
                    break;
                }
            }
            // Removal runs backwards so that removing an entry does not shift entries that have
            // not been visited yet.
            for (int i = ExecutedList.Count - 1 ; i >= 0 ; i--) {
                if (ExecutedList[i].State == (int)EXE_STATE.DELETE) {
                    ExecutedList.Remove(ExecutedList[i]);
                }
            }

            // A call that only pruned entries returns false unless the state is already BREAK_IN.
            return (m_State == STATE.BREAK_IN);
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
            bool isEnd = false;

            switch (m_State) {

                case STATE.BREAK_IN:
                    int count = 0;
                    for (int i = 0 ; i < target_player.CharacterCard.Count ; i++) {
                        // For example, cost 2 or cost -1 (treated as 0) is raised to the BattleTop
                        // layer and counted, while cost 3 is dimmed.
                        if (System.Math.Max(0, target_player.CharacterCard[i].Cost) <= TARGET_LEVEL_BORDER) {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                            count++;
                        }
                        else {
                            target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                        }
                    }
                    if (count > 0) {
                        if (StateInfo.PlayPlayerID == current_player.Info.ID) {
                            Field.Instance.m_FieldUI.FadeIn(0.4f);

                            PlayLogInfo = new PlayLogInfo(StateInfo);
                            PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                            // The true flag starts the interactive pick. The replay path later
                            // passes the same arguments with false.
                            m_TargetCharaToBreak.StartFlow(true, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                            m_State = STATE.CHARA_BREAK;
                        } else {
                            m_State = STATE.CHARA_BREAK_WAIT;
                        }
                    } else {
                        m_State = STATE.EXEC;
                    }
                    break;

                case STATE.CHARA_BREAK_WAIT:
                    // Offline, a SKILL log with index -1 is queued on each pass so that GetLog
                    // below has a log to read.
                    if (Setting.Instance.m_IsPvp == false) {
                        PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
                        log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        log.LogType = PlayLogInfo.TYPE.SKILL;
                        log.Param[(int)SKILL_PARAM_0628.SELECT_CHARACTER_INDEX] = -1;
                        PlayLog.Instance.AddLog(log);
                    }
                    if (ChessClock.Instance.IsStop()) {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    PlayLogInfo getlog = PlayLog.Instance.GetLog();
                    if (getlog != null) {
                        ChessClock.Instance.StopTime();
                        if (getlog.LogType == PlayLogInfo.TYPE.SKILL) {
                            PlayLogInfo = getlog;
                            // The replayed index goes into slot 0 before the non-interactive flow
                            // starts.
                            m_TargetCharaToBreak.m_SelectCharaIndex[0]
                                = PlayLogInfo.Param[(int)SKILL_PARAM_0628.SELECT_CHARACTER_INDEX];
                            m_TargetCharaToBreak.StartFlow(false, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                            m_State = STATE.CHARA_BREAK;
                        }
                        else {
                            phase.CommonPlayLogSetting(getlog);
                        }
                    }
                    break;

                case STATE.CHARA_BREAK:
                    if (m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player) == true) {

                        // 保存していたログを保存する
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {
                            // The owning client records the final pick into the same slot that the
                            // replaying client reads from.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0628.SELECT_CHARACTER_INDEX] =
                                m_TargetCharaToBreak.m_SelectCharaIndex[0];

                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        // The fade-out starts here, and EXEC waits until it is no longer active.
                        Field.Instance.m_FieldUI.FadeOut(null, 0f);
                        m_State = STATE.EXEC;
                    }
                    break;

                case STATE.EXEC:
                    // Every opposing character is restored, both the ones raised to BattleTop and
                    // the dimmed ones, before the skill reports finished.
                    if (Field.Instance.m_FieldUI.IsFadeActive() == false) {
                        for (int i = 0 ; i < target_player.CharacterCard.Count ; i++) {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                            target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                        }
                        isEnd = true;
                    }
                    break;
            }
            return isEnd;
        }

        /// <summary>
        /// Only m_PlaceTurn is cleared, so the next check in the character position takes a fresh
        /// baseline. ExecutedList and m_State keep their values.
        /// </summary>
        public override void Reset() {
            m_PlaceTurn = 0;
        }
    }
}
