/*
 * Tunes a judge-based AI for an advanced tutorial battle. Init overrides the inherited thinking
 * thresholds, and the score overrides raise, zero or replace card scores for a fixed list of
 * system IDs, for the "111" card, and for cards that CardTable.IsFeatureGinyu accepts. Activated
 * skills 0095 and 0096 share one decision path and one target-selection path, and skill 0108 gets
 * its own defense check. A static step counter, reset in Init, opens the first tutorial dialog
 * once, at the end phase.
 */
using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// AIの思考ルーチンクラス(チュートリアル上級用)
    /// </summary>
    public class ThinkingRoutineTutorial_Advanced : ThinkingRoutineJudgeBasedStandard
    {
        // スコアを優先するカードのシステムIDリスト
        protected List<string>    SpecialCardSysIDList;

        // 生成時の初期化
        public ThinkingRoutineTutorial_Advanced()
        {
            // Filled once per instance in the constructor; Init does not touch the list, so its
            // contents persist across Init calls.
            SpecialCardSysIDList = new List<string>();
            
            SpecialCardSysIDList.Add("103");
            SpecialCardSysIDList.Add("111");    // ギニュー隊長
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Init()
        {
            // The base runs first so that every assignment below replaces the base value.
            base.Init();

            // 思考パラメータを上書き
            ThinkingParam_MulliganLowCostBorderMin = 3;
            ThinkingParam_MulliganLowCostBorderMax = 3;
            ThinkingParam_EnergyLowBorder          = 6;
            ThinkingParam_EnergyHighBorder         = 6;
            ThinkingParam_EnergyMaxBorder          = 12;
            ThinkingParam_BulletHandCardBorder     = 4;
            ThinkingParam_BulletCharacterCardBorder = 4;
            ThinkingParam_DefenseHandCardBorder    = 4;
            ThinkingParam_DefenseCharacterCardBorder = 3;
            ThinkingParam_DefenseLifeBorder        = 3;

            // s_MainStep is static and shared by every instance; resetting it here brings the
            // dialog sequence back to TUTORIAL_1.
            s_MainStep = 0;
        }

        /// <summary>
        /// スキルを使用するかを判定(切り替え用)
        /// </summary>
        protected override bool JudgeUseSkillOther(PlayLogInfo log, SkillBase skill)
        {
            // Exact type comparison, so a subclass of these skill types falls through to the base
            // judgment.
            if (skill.GetType() == typeof(Skill_NA_0095.Activated))
            {
                return JudgeUseSkillLog_0095_Activated(log, skill as Skill_NA_0095.Activated);
            }
            else if (skill.GetType() == typeof(Skill_NA_0096.Activated))
            {
                return JudgeUseSkillLog_0096_Activated(log, skill as Skill_NA_0096.Activated);
            }
            else
            {
                return base.JudgeUseSkillOther(log, skill);
            }
        }
	
        /// <summary>
        /// カードのスコアを取得(引数に指定されたカードの情報を渡してください)
        /// </summary>
        protected override int GetCardScore( CardInfo card_info )
        {
            // Both bonuses add to the base score. A listed card that passes IsFeatureGinyu while a
            // "111" card is in hand goes from base 500 to 200500; a "111" card in hand counts as
            // that match, even for itself.
            int score   = base.GetCardScore(card_info);

            if (SpecialCardSysIDList.Find((string sys_id) => { return sys_id == card_info.SysID; }) != null)
            {
                score   += 100000;
            }

            if (CardTable.IsFeatureGinyu(card_info.FeatureID))
            {
                if (m_AIPlayer.HandCard.Find((CardInfo info) => { return info.SysID == "111"; }) != null)
                {
                    score   += 100000;
                }
            }

            return score;
        }

        /// <summary>
        /// カードのスコアを取得(チャージ用)
        /// </summary>
        protected override int GetCardScoreForCharge( CardInfo card_info )
        {
            int score   = base.GetCardScoreForCharge(card_info);

            // Applies only when the energy count is at least the card's free cost, and then sets
            // the score to 0 outright, discarding the base value.
            if (m_AIPlayer.EnergyCard.Count >= card_info.CostColor.FreeCost)
            {
                if (SpecialCardSysIDList.Find((string sys_id) => { return sys_id == card_info.SysID; }) != null)
                {
                    score   = 0;
                }

                if (CardTable.IsFeatureGinyu(card_info.FeatureID))
                {
                    if (m_AIPlayer.HandCard.Find((CardInfo info) => { return info.SysID == "111"; }) != null)
                    {
                        score   = 0;
                    }
                }
            }

            return score;
        }

        /// <summary>
        /// カードのスコアを取得(メイン用)
        /// </summary>
        protected override int GetCardScoreForMain( CardInfo card_info )
        {
            int score   = base.GetCardScoreForMain(card_info);

            // With base 800, the "111" card gets 100800 if any field character passes
            // IsFeatureGinyu; otherwise it gets 0 if another qualifying card is in hand; with
            // neither, it keeps 800.
            if (card_info.SysID == "111")
            {
                int ginyu_count = m_AIPlayer.CharacterCard.FindAll((CardInfo info) => { return CardTable.IsFeatureGinyu(info.FeatureID) == true; }).Count;
                int ginyu_hand  = m_AIPlayer.HandCard.FindAll((CardInfo info) => { return CardTable.IsFeatureGinyu(info.FeatureID) == true && info.SysID != "111"; }).Count;

                if (ginyu_count >= 1)
                {
                    score   += 100000;
                }
                else if (ginyu_hand >= 1)
                {
                    score   = 0;
                }
            }

            return score;
        }
	

        /// <summary>
        /// カードのスコアを取得(起動型メインスキル用)
        /// </summary>
        protected override int GetCardScoreForActivatedMainSkill( CardInfo card_info, SkillFlow skill_flow )
        {
            // Returns -1 before consulting the base when no activated skill of this card can run
            // now.
            SkillBase skill     = skill_flow.IsExecuteActiveSkill(card_info.Card, m_AIPlayer);
            if (skill == null)
            {
                return  -1;
            }

            int     score   = base.GetCardScoreForActivatedMainSkill(card_info, skill_flow);
            
            // For 0095 and 0096, the base score is discarded and replaced by the 10000-or-0
            // decision.
            if (skill.GetType() == typeof(Skill_NA_0095.Activated))
            {
                score   = IsExecuteActivatedMainSkill_0095_Activated(skill as Skill_NA_0095.Activated);
            }
            else if (skill.GetType() == typeof(Skill_NA_0096.Activated))
            {
                score   = IsExecuteActivatedMainSkill_0096_Activated(skill as Skill_NA_0096.Activated);
            }

            return score;
        }

        /// <summary>
        /// カードのスコアを取得(起動型防御スキル用)
        /// </summary>
        protected override int GetCardScoreForActivatedDefenseSkill( CardInfo card_info, SkillFlow skill_flow )
        {
            SkillBase skill     = skill_flow.IsExecuteActiveSkill(card_info.Card, m_AIPlayer);
            if (skill == null)
            {
                return  -1;
            }

            int     score   = base.GetCardScoreForActivatedBulletSkill(card_info, skill_flow);
            
            // For 0108, the base value is likewise replaced by the defense decision.
            if (skill.GetType() == typeof(Skill_NA_0108.Activated))
            {
                score   = IsExecuteActivatedDefenseSkill_0108_Activated(skill as Skill_NA_0108.Activated);
            }

            return score;
        }

        /// <summary>
        /// 起動型スキルを発動するかを判定(メインスキル用)
        /// </summary>
        protected int IsExecuteActivatedMainSkill_0095_Activated( Skill_NA_0095.Activated skill )
        {
            // Candidates are narrowed to "105" in any state, or to "118" and "119" only while in
            // REST; with none left the skill is scored 0.
            List<CardInfo> char_list    = m_AIPlayer.CharacterCard.FindAll((CardInfo info) => { return skill.IsSelectableCharacter(info) == true; });

            // トランクスとビータを優先して選択する
            char_list   = char_list.FindAll((CardInfo info) => { return (info.SysID == "105" || (info.SysID == "118" && info.IsState(CardInfo.STATE.REST) == true) || (info.SysID == "119" && info.IsState(CardInfo.STATE.REST) == true)); });

            if (char_list.Count <= 0)
            {
                return  0;
            }

            // The flag is cleared in two cases. The first is when selectable energy is at least
            // the energy count and some hand card is already payable. The second is when no hand
            // card has a free cost within selectable energy plus SELECT_ENERGY_NUM. With 3
            // selectable and 2 selected, a hand card costing at most 5 is needed.
            bool    is_full_energy  = true;

            if (m_AIPlayer.GetSelectableEnergyCount() >= m_AIPlayer.EnergyCard.Count)
            {
                if (m_AIPlayer.HandCard.Find((CardInfo info) => { return m_AIPlayer.IsOKPayCost(info) == true; }) != null)
                {
                    is_full_energy  = false;
                }
            }

            if (m_AIPlayer.HandCard.Find((CardInfo info) => { return info.CostColor.FreeCost <= m_AIPlayer.GetSelectableEnergyCount() + skill.SELECT_ENERGY_NUM; }) == null)
            {
                is_full_energy  = false;
            }

            if (is_full_energy == true)
            {
                return  10000;
            }

            return  0;
        }

        /// <summary>
        /// 起動型スキルを発動するかを判定(メインスキル用)
        /// </summary>
        protected int IsExecuteActivatedMainSkill_0096_Activated( Skill_NA_0096.Activated skill )
        {
            return  IsExecuteActivatedMainSkill_0095_Activated(skill);
        }

        /// <summary>
        /// 起動型スキルを発動するかを判定(バースト用)
        /// </summary>
        protected int IsExecuteActivatedDefenseSkill_0108_Activated( Skill_NA_0108.Activated skill )
        {
            // Gap works as attack total minus target total plus one. Attack 15000 against 10000
            // gives 5001; with an assumed combo of 3000, 5001 is not above 23000 and not below
            // 5000, so 10000 is returned.
            CardInfo    atk_card    = m_TargetPlayer.AttackCard;
            CardInfo    tgt_card    = m_TargetPlayer.TargetCard;

            int         atk_power   = m_TargetPlayer.AttackTotalPower;
            int         tgt_power   = m_TargetPlayer.TargetTotalPower;

            int         exp_power   = atk_power - tgt_power + 1;

            int         combo_power = GetAssumedComboPower(m_AIPlayer, atk_card, tgt_card);

            bool        flag        = true;

            // Declines when the gap exceeds 20000 plus the assumed combo power.
            if (exp_power > 20000 + combo_power)
            {
                flag    = false;
            }

            // Also declines when the gap is under 5000 while the assumed combo power is at least
            // 5000.
            if (exp_power < 5000 && combo_power >= 5000)
            {
                flag    = false;
            }

            if (flag == true)
            {
                return  10000;
            }

            return  0;
        }
    
        /// <summary>
        /// 起動型スキルを発動するかを判定(メインスキル用)
        /// </summary>
        protected bool JudgeUseSkillLog_0095_Activated( PlayLogInfo log, Skill_NA_0095.Activated skill )
        {
            // The skill processes the log first; the selection below then writes the chosen
            // position into log.Param[3].
            skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);

            List<CardInfo> char_list    = m_AIPlayer.CharacterCard.FindAll((CardInfo info) => { return skill.IsSelectableCharacter(info) == true; });

            // トランクスとビータを優先して選択する
            List<CardInfo> prim_list    = char_list.FindAll((CardInfo info) => { return (info.SysID == "105" || (info.SysID == "118" && info.IsState(CardInfo.STATE.REST) == true) || (info.SysID == "119" && info.IsState(CardInfo.STATE.REST) == true)); });

            CardInfo       select_info  = null;

            if (prim_list.Count <= 0)
            {
                // Ascending sort by GetCardScore, so the loop takes the lowest-scoring candidate;
                // cards carrying the 100000 bonuses are picked last.
                char_list.Sort((CardInfo x, CardInfo y) => { return GetCardScore(x).CompareTo(GetCardScore(y)); });

                foreach (CardInfo info in char_list)
                {
                    select_info = info;
                    break;
                }
            }
            else
            {
                // The preferred list is used whenever it has any entry, and the full list serves
                // only as fallback.
                prim_list.Sort((CardInfo x, CardInfo y) => { return GetCardScore(x).CompareTo(GetCardScore(y)); });

                foreach (CardInfo info in prim_list)
                {
                    select_info = info;
                    break;
                }
            }
            
            // With no selectable character, Param[3] is left as the skill set it, yet the method
            // still reports true.
            if (select_info != null)
            {
                log.Param[3]    = select_info.PosIndex;
            }

            return true;
        }

        /// <summary>
        /// 起動型スキルを発動するかを判定(バースト用)
        /// </summary>
        protected bool JudgeUseSkillLog_0096_Activated( PlayLogInfo log, Skill_NA_0096.Activated skill )
        {
            // Shares the 0095 selection logic unchanged.
            return  JudgeUseSkillLog_0095_Activated(log, skill);
        }


        // ====================================================
        // 表示に使用するダイアログ
        // ====================================================

        // 使用するダイアログの準備全体のフェイズ
        protected enum PREPARE_STEP
        {
            /// <summary>
            /// s_MainStep is compared against these values; once it passes TUTORIAL_1, no case
            /// matches.
            /// </summary>
            TUTORIAL_1  = 0,    // チュートリアル1

            END,
            NUM,

        }
        
        // ダイアログの順序
        static private int   s_MainStep     = 0;

        /// プレイヤーの共通のチュートリアルを作成する
        public override bool    SetUpCommonTutorialDialog( Battle.StateInfo.PHASE phase, int phase_state )
        {
            // At step TUTORIAL_1 the method waits for the END phase in PhaseEnd's END state. It
            // advances the step before opening dialog 1, so the dialog opens only once until Init
            // resets the step. Every other call returns false.
            switch (s_MainStep)
            {
            case (int)PREPARE_STEP.TUTORIAL_1:	// チュートリアル1
                if (phase == Battle.StateInfo.PHASE.END && phase_state == (int)PhaseEnd.STATE.END)
                {
                    ++s_MainStep;

                    return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 1, true);
                }
                break;
            }  
                    	
            return false;
        }
    }
}
