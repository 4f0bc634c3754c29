/*
 * Placement skill that, when its card is placed, lets the owner put one hand card onto the
 * character area. That card must cost at most TARGET_COST and pass CardTable.IsFeatureSaiyajin.
 * Its skills are held back while the effect lasts, then two cards are drawn and interrupt skills
 * are checked. IsExecute arms PLACE_EXEC, Start picks SELECT, END or CONNECT_WAITING, and Update
 * runs the remaining states frame by frame. The placed card's skills are parked in
 * m_TargetSkillList and handed back by IsExecute. For a player not operating locally, the choice
 * arrives as a skill play log, which outside PvP is requested from the thinking routine.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_NA_0174 {
    using DefaultPlace = Battle.DefaultPlace;
    // ウィス
    public class Automatic : DefaultPlace
    {
        /// <summary>
        /// This param slot carries the hand index chosen for placement. A value of -1 means no card
        /// is placed, which HAND_TO_BATTLE and FADE_OUT turn into END.
        /// </summary>
        public enum SKILL_PARAM_SUB
        {
            SELECT_INDEX = 3,
        }

        private enum STATE
        {
            NONE = 0,

            PLACE,      //手札から舞台に置くシーン.
            PLACE_EXEC, //手札から舞台に置くシーン.

            SELECT,
            HAND_TO_BATTLE, //手札からバトル
            FADE_OUT,
            INVALID_SKILL,
            DRAW,           //追加２ドロー 
            DRAW_WAIT,
            SKILL_CHECK,
            SKILL_UPDATE,

            CONNECT_WAITING,

            END,
        }

        private STATE m_State;
        private Player m_TargetPlayer;      //起動時 
        private CardInfo m_TargetCard;      //配置されたカード
        /// <summary>
        /// Holds the placed card's skills while that card's own list is empty.
        /// </summary>
        private List<SkillBase> m_TargetSkillList;          //配置中はスキルリストを上書きしてしまう為
        private HandToBattle m_HandToBattle = new HandToBattle();
        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();
        private SkillFlow m_SkillFlow = new SkillFlow();

        /// <summary>
        /// The cost ceiling is shared by three places: the Start check, HandToBattle's TargetLevel
        /// and the AI filter in GetSummonCardList.
        /// </summary>
        private const int TARGET_COST = 2;
        private const int DRAW_NUM = 2;

        /// <summary>
        /// This is the top score of the AI ranking in GetCardScore.
        /// </summary>
        private const int MAX_SCORE = 10;
        private static Dictionary<string, int> aws;

        //*************************************************
        // 生成
        //*************************************************
        public static SkillBase Create()
        {
            Automatic new_skill = new Automatic();

            return new_skill;
        }

        protected override bool IsSkillExecute()
        {
            if (! IsPlaceSkill(StateInfo))
            {
                return false;
            }

            return true;
        }

        public override bool IsPlayEffect()
        {
            return true;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // m_TargetPlayer is set only in INVALID_SKILL, so skills are handed back only after a
            // card was actually placed. Either exit condition marks each saved skill AlreadyDone,
            // re-adds it to the card and nulls m_TargetCard, so the return happens once. For
            // example, if two skills are saved and the card leaves the effect area, the first
            // block restores both and the turn-end block then skips.
            if (m_TargetPlayer != null)
            {
                //効果終了チェック
                if (IsEffectExitPos(m_TargetCard) && m_TargetCard != null)
                {
                    //設置中にリストを上書きしているため終了時にもとのスキルリストへ戻す
                    for (int i = 0; i < m_TargetSkillList.Count; i++)
                    {
                        m_TargetSkillList[i].AlreadyDone();
                        m_TargetCard.SkillList.Add(m_TargetSkillList[i]);
                    }

                    m_TargetCard = null;
                }

                //ターン終了時
                if (IsEndTurn(state_info) && m_TargetCard != null)
                {
                    for (int i = 0; i < m_TargetSkillList.Count; i++)
                    {
                        m_TargetSkillList[i].AlreadyDone();
                        m_TargetCard.SkillList.Add(m_TargetSkillList[i]);
                    }
                    m_TargetCard = null;
                }
            }

            if (m_State == STATE.NONE)
            {
                // 条件チェック.
                if (! IsPlaceSkill(state_info))
                {
                    return false;
                }

                // PLACE_EXEC is the state that Start consumes.
                m_State = STATE.PLACE;
                m_State = STATE.PLACE_EXEC;
                return true;
            }
            
            // IsExecute keeps reporting ready until Start moves the state on.
            if (m_State == STATE.PLACE_EXEC)
            {
                return true;
            }

            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.PLACE_EXEC)
            {
                // For the operating player the default is END. It becomes SELECT when any hand
                // card passes both the feature and cost checks, then drops back to END if the
                // character area already holds CHARA_PLACE_MAX or more. For example, a full area
                // with a qualifying card in hand still ends.
                if (IsOperationPlayer(StateInfo, current_player)) {
                    m_State = STATE.END;
                  
                    // 実行可能なカードをチェック.
                    foreach (CardInfo card in current_player.HandCard)
                    {
                        if (CardTable.IsFeatureSaiyajin(card.FeatureID))
                        {
                            if (card.Cost <= TARGET_COST)
                            {
                                m_State = STATE.SELECT;
                                break;
                            }
                        }
                    }
                    if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
                    {
                        m_State = STATE.END;
                    }
                } else {
                    // The other side's choice is awaited as a play log.
                    m_State = STATE.CONNECT_WAITING;
                }

                // Start returns true in every PLACE_EXEC case, so the skill starts even when the
                // next Update just ends it.
                return true;
            }

            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;

            switch (m_State)
            {
                // 配置するカード選択.
                case STATE.SELECT:
                    {
                        bool touch_escape = true;       //キャンセルフラグ

                        // HandToBattle is limited to the TARGET_LEVEL filter at level 2, which
                        // matches the checks in Start and GetSummonCardList.
                        m_HandToBattle.SetTargetType(HandToBattle.TYPE.TARGET_LEVEL);
                        m_HandToBattle.TargetLevel = TARGET_COST;
                        m_HandToBattle.StartFlow(touch_escape);
                        m_State = STATE.HAND_TO_BATTLE;
                    }
                    break;

                // 配置選択.
                case STATE.HAND_TO_BATTLE:
                    {
                        // Once UpdateFlow reports done, the remote side goes straight to the index
                        // check. The local side first fades the field UI and waits in FADE_OUT. An
                        // index of -1 ends the skill without drawing or hiding any skills.
                        if (m_HandToBattle.UpdateFlow(Info, current_player))
                        {
                            bool operation = IsOperationPlayer(StateInfo, current_player);
                            if (!operation)
                            {
                                //配置できるカードがない場合は終了
                                if (m_HandToBattle.m_SelectHandIndex == -1)
                                {
                                    m_State = STATE.END;
                                }
                                else
                                {
                                    m_State = STATE.INVALID_SKILL;
                                }
                            }
                            else
                            {
                                Field.Instance.m_FieldUI.FadeOut(null, 0f);
                                m_State = STATE.FADE_OUT;
                            }
                        }
                    }
                    break;

                case STATE.FADE_OUT:
                    {
                        // When the fade finishes, the same -1 check as the remote branch is
                        // applied.
                        if (!Field.Instance.m_FieldUI.IsFadeActive())
                        {
                            //配置できるカードがない場合は終了
                            if (m_HandToBattle.m_SelectHandIndex == -1)
                            {
                                m_State = STATE.END;
                            }
                            else
                            {
                                m_State = STATE.INVALID_SKILL;
                            }
                        }
                    }
                    break;

                // 無効化対象からスキル外す.
                case STATE.INVALID_SKILL:
                    {
                        // Recording the player here is what enables the skill-list hand-back in
                        // IsExecute.
                        m_TargetPlayer = current_player;

                        //配置したカード
                        int last = current_player.CharacterCard.Count - 1;
                        // The placed card is taken as the last CharacterCard entry; with three
                        // characters after placement, index 2 is used.
                        m_TargetCard = current_player.CharacterCard[last];
                        //配置中はSKILLリストを上書きしているため
                        m_TargetSkillList = new List<SkillBase>(m_TargetCard.SkillList);
                        // The skills were copied into a new list just above, so clearing the
                        // card's list leaves the saved copy intact.
                        m_TargetCard.SkillList.Clear();

                        m_State = STATE.DRAW;
                    }
                    break;

                case STATE.DRAW:
                    {
                        // DRAW_NUM cards are drawn through DeckDrawToHand, and DRAW_WAIT polls
                        // until UpdateFlow reports done.
                        m_DeckDrawToHand.StartFlow(DRAW_NUM);
                        m_State = STATE.DRAW_WAIT;
                    }
                    break;

                case STATE.DRAW_WAIT:
                    {
                        if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
                        {
                            m_State = STATE.SKILL_CHECK;
                        }
                    }
                    break;

                case STATE.SKILL_CHECK:
                    {
                        // For the non-operating player, the skill ends without checking interrupts
                        // when the target player's hero SysID is one of the two listed values.
                        if (! IsOperationPlayer(StateInfo, current_player)) {
                            if (target_player.HeroCard.SysID == "134" ||
                                target_player.HeroCard.SysID == "135") {
                                m_State = STATE.END;
                                break;
                            }
                        }

                        // If an interrupt skill applies, its appear counter is started and
                        // SKILL_UPDATE polls UpdateCounter until it finishes; otherwise the skill
                        // ends.
                        if (m_SkillFlow.CheckInterruptSkill(StateInfo, current_player, target_player)){
                            m_SkillFlow.StartAppearCounter(phase, StateInfo, current_player, target_player);
                            m_State = STATE.SKILL_UPDATE;
                        } else {
                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.SKILL_UPDATE:
                    {
                        if (m_SkillFlow.UpdateCounter()){
                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    {
                        // Outside PvP, the thinking routine builds the other side's log and queues
                        // it. In PvP nothing is queued here, and this state only polls PlayLog.
                        if (!Setting.Instance.m_IsPvp) {
                            PlayLogInfo log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player,this);
                            if (log != null){
                                PlayLog.Instance.AddLog(log);
                            }
                        }

                        // While waiting, the chess clock is started for the current player's side
                        // if it is stopped.
                        if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_player.HeroCard.PlayerType);
                        }
                        // One log is taken per frame, and any log stops the clock. A skill log
                        // replays its hand index through HandToBattle with cancel off and rejoins
                        // HAND_TO_BATTLE. Any other log type goes to the phase's common handling
                        // while waiting continues.
                        PlayLogInfo result_log = PlayLog.Instance.GetLog();
                        if (result_log != null){
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            if(result_log.LogType == PlayLogInfo.TYPE.SKILL){
                                PlayLogInfo = result_log;

                                m_HandToBattle.StartFlow(false);
                                m_HandToBattle.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX];

                                m_State = STATE.HAND_TO_BATTLE;

                            }else{
                                phase.CommonPlayLogSetting(result_log);
                            }
                        }
                    }
                    break;

                //---------------------------------------------
                case STATE.END:
                    {
                        // END returns true on every Update, because the state is not reset here.
                        result = true;
                    }
                    break;
            }

            return result;
        }


        //*************************************************
        //ログ保存用
        //*************************************************
        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);

            // The choice defaults to -1, so a full area or an empty candidate list results in no
            // placement.
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX] = -1;

            if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
            {
                return;
            }

            List<CardInfo> select_card_list = GetSummonCardList(current_player.HandCard);
            // The negated comparison sorts candidates by descending score; scores 3, 10 and 0 come
            // out as 10, 3, 0. The loop below keeps only the first card's PosIndex.
            select_card_list.Sort((CardInfo x, CardInfo y) => -GetCardScore(x).CompareTo(GetCardScore(y)));

            foreach (CardInfo card_info in select_card_list)
            {
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX] = card_info.PosIndex;
                break;
            }
        }

        //コストが２以下
        //特徴にサイヤ人を持つカードに限る
        private List<CardInfo> GetSummonCardList(List<CardInfo> hand_card)
        {
            List<CardInfo> summon_card_info = new List<CardInfo>();

            foreach (CardInfo card_info in hand_card)
            {
                if (card_info.Cost > TARGET_COST) {
                    continue;
                }

                if (! CardTable.IsFeatureSaiyajin(card_info.FeatureID)) {
                    continue;
                }

                summon_card_info.Add(card_info);
            }

            return summon_card_info;
        }

        // カードにスコアを与える
        private int GetCardScore(CardInfo card_info)
        {
            int score = 0;

            // This is a fixed ranking by SysID from MAX_SCORE down to 3. Any unlisted ID scores 0
            // and sorts last.
            switch (card_info.SysID)
            {
                case "176":
                score = MAX_SCORE; break;
                case "180": score = 9; break;
                case "170": score = 8; break;
                case "178": score = 7; break;
                case "171": score = 6; break;
                case "181": score = 5; break;
                case "182": score = 4; break;
                case "177": score = 3; break;
            }

            return score;
        }
    }
}
