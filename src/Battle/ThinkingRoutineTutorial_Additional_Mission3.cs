/*
 * Picks each move for the player in m_AIPlayer against m_TargetPlayer in a tutorial battle by
 * overriding the judge hooks of ThinkingRoutineJudgeBasedStandard: mulligan, charging a hand card
 * to energy, playing a hand card, choosing an attack, adding combo cards when attacking or
 * defending, evolving, and counter skills. Each Judge method either fills the PlayLogInfo it
 * receives and returns true, or returns false. Cards are ranked by the overridden
 * GetCardScoreFor... methods, which read instance fields written earlier: JudgeCharge stores
 * energy and hand colour counts and a planned summon, and JudgeHandCard stores m_UseArrival for
 * the later battle and combo decisions. A static step counter opens the tutorial dialog once until
 * Init resets it.
 */
using System;
using System.Collections.Generic;

namespace Battle
{
    //チュートリアル
    public class ThinkingRoutineTutorial_Additional_Mission3 : ThinkingRoutineJudgeBasedStandard
    {
        /// <summary>
        /// Card SysIDs given special treatment: GetCardScore and GetCardScoreForMain add 100000 for
        /// them, GetCardScoreForCharge forces their charge score to 0 so they are never charged,
        /// and JudgeDefense drops them as defence combo candidates unless the attack is deadly.
        /// </summary>
        protected List<string> SpecialCardSysIDList = new List<string>() {

            "172",
            "173",

        };

        /// <summary>
        /// Steps of the tutorial dialog sequence, stored as an int in s_MainStep; only TUTORIAL_1
        /// triggers a dialog, and once the counter moves past it no case matches.
        /// </summary>
        protected enum PREPARE_STEP
        {
            TUTORIAL_1 = 0,
            END,

            NUM
        }

        /// <summary>
        /// Used two ways: as a 10000 power allowance for attackers with SysID "18" in JudgeBattle,
        /// and as the standard positive score returned by the JudgeUseSkillLog methods when a skill
        /// should fire.
        /// </summary>
        private const int CABBA_POWER_UP_PARAM		= 10000;

        //進化条件エネルギー
        private const int EVOLUTION_ENERGY_BORDER	= 5;

        //大威力ドロー条件
        private struct SummonCardInfo
        {
            /// <summary>
            /// Planned summon worked out in JudgeCharge. count starts at -1 and rises once per
            /// matching hand card, so 0 means one copy was found and 1 means two copies; id stays
            /// empty when nothing was planned.
            /// </summary>
            public string id;
            public int    count;
            public string color;
        }

        //初期化
        public ThinkingRoutineTutorial_Additional_Mission3() : base()
        {
            // m_ArrivalCost is created here once, and Init then sets its colour requirements;
            // UseableArrival reads it later.
            m_ArrivalCost	= new CardInfo.CostInfo();
        }

        //初期化
        protected override void Init()
        {
            // Resets the thinking parameters, the static tutorial step and the planned summon; it
            // must run before any Judge call, because JudgeCharge, JudgeBullet and JudgeDefense
            // read the borders set here.
            base.Init();
            //各考慮レベルのパラメータ
            ThinkingLevel_Charge = THINKING_LEVEL.LEVEL4;

            ThinkingParam_MulliganLowCostBorderMin              = 2;
            ThinkingParam_MulliganLowCostBorderMax              = 4;

            ThinkingParam_EnergyLowBorder                       = 2;
            ThinkingParam_EnergyHighBorder                      = 4;
            ThinkingParam_EnergyMaxBorder                       = 6;

            ThinkingParam_BulletHandCardBorder                  = 4;
            ThinkingParam_BulletCharacterCardBorder             = 4;

            ThinkingParam_DefenseHandCardBorder                 = 4;
            ThinkingParam_DefenseCharacterCardBorder            = 3;
            ThinkingParam_DefenseLifeBorder                     = 3;

            // s_MainStep is static, so this reset and the increment in SetUpCommonTutorialDialog
            // are shared by every instance of this routine.
            s_MainStep              = 0;
            m_ArrivalCost.Set("1",1);
            m_ArrivalCost.Set("3",1);

            // Sets the same empty state JudgeCharge uses as its starting point, so
            // GetCardScoreForCharge sees no planned summon until JudgeCharge finds one.
            m_SummonCardInfo.id     = string.Empty;
            m_SummonCardInfo.count  = -1;
            m_SummonCardInfo.color  = string.Empty;
        }

        //チュートリアル用。

        public override bool SetUpCommonTutorialDialog(StateInfo.PHASE phase, int phase_state)
        {
            // Only the first step can open a dialog: it fires when the main phase reaches
            // phase_state 5, then advances the step so every later call falls through to false.
            PREPARE_STEP step = (PREPARE_STEP)s_MainStep;
            switch(step)
            {
                case PREPARE_STEP.TUTORIAL_1:
                    // Both the phase and the exact sub-state must match; any other phase_state
                    // leaves the step unchanged so the check repeats on the next call.
                    if( phase == StateInfo.PHASE.MAIN &&
                        phase_state == 5              )
                    {
                        // Advanced before opening, so the dialog is requested at most once even if
                        // Open returns false.
                        ++s_MainStep;

                        return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage,1,true);
                    }
                    break;
                default:
                    break;
            }

            return false;
        }

        //人工無脳用
        //マリガンの検討
        protected override bool JudgeMulligan(PlayLogInfo log)
        {
            //マリガン対象候補
            List<CardInfo> mulligan_list_g1	= GetCardListByCost(m_AIPlayer.HandCard,4,-1);
            // Candidates are hand cards within the two cost ranges passed to GetCardListByCost;
            // the lists are merged and then everything except SysID "174" is kept in list1.
            List<CardInfo> card_list = GetCardListByCost(m_AIPlayer.HandCard,2,3);

            List<CardInfo> list1     = new List<CardInfo>();
            List<CardInfo> mulligan_list           = new List<CardInfo>();

            mulligan_list.AddRange(mulligan_list_g1);
            mulligan_list.AddRange(card_list);

            mulligan_list.Sort((x, y) =>
            {
                return GetCardScoreForMulligan(x).CompareTo(GetCardScoreForMulligan(y));
            });

            mulligan_list.Sort((x, y) =>
            {
                return -x.CostColor.FreeCost.CompareTo(y.CostColor.FreeCost);
            });

            // Cards with SysID "174" never count toward the decision; a hand whose only candidates
            // are "174" keeps its cards.
            foreach (CardInfo info in mulligan_list)
            {
                if (info.SysID=="174")
                {
                    continue;
                }
                list1.Add(info);
            }

            // When at least one candidate remains, the flags mark every hand card rather than just
            // the candidates, so the whole hand goes back; for example one cost 4 card among five
            // cards flags all five.
            if (list1.Count > 0)
            {
                log.LogType = PlayLogInfo.TYPE.MULLIGAN;
                foreach (CardInfo info in m_AIPlayer.HandCard)
                {
                    log.SetFlag(info.PosIndex, true);
                }
                return true;
            }

            return false;
        }

        //人工無脳用
        //ドライブチェックの検討
        protected override bool JudgeCharge(PlayLogInfo log)
        {
            //自分の現在エネルギー数
            int current_energy = m_AIPlayer.EnergyCard.Count;

            //必要なエナジー本数
            int energy_low  = ThinkingParam_EnergyLowBorder;
            int energy_high = ThinkingParam_EnergyHighBorder;
            int energy_max  = ThinkingParam_EnergyMaxBorder;

            //残り手札
            int available_hand = ThinkingParam_EnergyNoChargeHandCardBorder;

            // use records whether the thinking level wants more energy; use_card_info is the
            // chosen card and stays null when no hand card has a positive charge score.
            bool use                = false;
            CardInfo use_card_info  = null;

            //対象の手札がエネルギー使用可能閾値未満のの場合、アタックする
            if(m_AIPlayer.HandCard.Count <= available_hand)
            {
                // A hand at or below the base border skips charging entirely, so the planned
                // summon fields keep whatever the previous call left.
                return false;
            }

            //進化かのチェック
            if(m_AIPlayer.HeroCard.IsState(CardInfo.STATE.EVOLUTION))
            {
                // After evolving, charging stops at EVOLUTION_ENERGY_BORDER energy (5) or when
                // only 3 or fewer hand cards remain; the colour bookkeeping below is skipped in
                // this branch.
                if(current_energy >= EVOLUTION_ENERGY_BORDER)
                {
                    return false;
                }

                if(m_AIPlayer.HandCard.Count <= 3)
                {
                    return false;
                }
            }
            else
            {
                #region 大威力用　確認
                // The first and third outputs of GetSelectableEnergyColorNum are stored as the red
                // and green energy counts; GetCardScoreForCharge compares these two fields.
                int red_color   = 0;
                int red_num     = 0;
                int green_color = 0;
                int green_num   = 0;
                // The energy counts feed GetCardScoreForCharge through m_RedEnergy and
                // m_GreenEnergy, so these must be refreshed before the charge scores below are
                // computed.
                BattleUtility.GetSelectableEnergyColorNum(m_AIPlayer.EnergyCard,out red_color,out red_num,out green_color,out green_num);
                m_RedEnergy     = red_color;
                m_GreenEnergy   = green_color;

                // Hand colours are counted from scratch each time; colours other than "1" and "3"
                // are not counted. GetCardScoreForDefense also rewrites these two fields.
                m_HandRedColor  = 0;
                m_HandGreenColor= 0;
                foreach(CardInfo handcard in m_AIPlayer.HandCard)
                {
                    if(handcard.Color == "3")
                    {
                        m_HandGreenColor++;
                    }
                    else if(handcard.Color == "1")
                    {
                        m_HandRedColor++;
                    }
                }

                // Cleared before the search so a plan from an earlier turn does not leak into this
                // turn's charge scores.
                m_SummonCardInfo.id      = string.Empty;
                m_SummonCardInfo.count   = -1;
                m_SummonCardInfo.color   = string.Empty;

                //0機
                if(current_energy == 0)
                {
                    //大威力優先
                    foreach(CardInfo handcard in m_AIPlayer.HandCard)
                    {
                        //赤大威力が引けるので赤色を先に引く
                        if(m_HandRedColor > 0 && handcard.SysID == "182")
                        {
                            // Every matching copy bumps count, so with two "182" cards and a red
                            // hand card count ends at 1; the id stays "182" for later checks.
                            m_SummonCardInfo.id     = "182";
                            m_SummonCardInfo.count++;
                            m_SummonCardInfo.color  = "1";
                        }
                    }
                    //五条カスタム（もし、緑色を引いたときに色フィルタから緑色を捌けばよい）
                    if(string.IsNullOrEmpty(m_SummonCardInfo.id))
                    {
                        // Each fallback search runs only when the earlier one found nothing,
                        // giving "182", then "18", then "177" in priority order with zero energy.
                        foreach(CardInfo handcard in m_AIPlayer.HandCard)
                        {
                            if(m_HandRedColor > 0 && handcard.SysID == "18")
                            {
                                m_SummonCardInfo.id     = "18";
                                m_SummonCardInfo.count++;
                                m_SummonCardInfo.color  = "1";
                            }
                        }
                    }
                    //青大威力（もし緑色を引いたときに緑色を在庫できればよい）
                    if(string.IsNullOrEmpty(m_SummonCardInfo.id))
                    {
                        foreach(CardInfo handcard in m_AIPlayer.HandCard)
                        {
                            if(m_HandGreenColor > 0 && handcard.SysID == "177")
                            {
                                m_SummonCardInfo.id     = "177";
                                m_SummonCardInfo.count++;
                                m_SummonCardInfo.color  = "3";
                            }
                        }
                    }
                }
                //1機, 赤青貯まっていないので赤色が引ければよい
                else if(current_energy == 1)
                {
                    //大威力ドロー優先, 緑色は引けないので赤色優先
                    foreach(CardInfo handcard in m_AIPlayer.HandCard)
                    {
                        // With one energy, the first "172" or "173" in hand wins and the loop
                        // stops, so count is always 0 here; colour "5" is recorded for this plan.
                        if(handcard.SysID == "172" || handcard.SysID == "173")
                        {
                            m_SummonCardInfo.id     = handcard.SysID;
                            m_SummonCardInfo.count++;
                            m_SummonCardInfo.color  = "5"; //虹ドローのためハードコーディング
                            break;
                        }
                    }
                    // Fallbacks "176" then "181" apply only when no "172" or "173" was found, and
                    // each needs at least one red hand card.
                    if(string.IsNullOrEmpty(m_SummonCardInfo.id))
                    {
                        //タリアのみ（紫大威力を墓地に送っていれば、使えるようになる）
                        foreach(CardInfo handcard in m_AIPlayer.HandCard)
                        {
                            if(m_HandRedColor > 0 && handcard.SysID == "176")
                            {
                                m_SummonCardInfo.id     = "176";
                                m_SummonCardInfo.count++;
                                m_SummonCardInfo.color  = "1";
                            }
                        }
                    }
                    if(string.IsNullOrEmpty(m_SummonCardInfo.id))
                    {
                        //赤大威力
                        foreach(CardInfo handcard in m_AIPlayer.HandCard)
                        {
                            if(m_HandRedColor > 0 && handcard.SysID == "181")
                            {
                                m_SummonCardInfo.id     = "181";
                                m_SummonCardInfo.count++;
                                m_SummonCardInfo.color  = "3";
                            }
                        }
                    }
                }
                #endregion
            }

            //考慮レベルに応じて、現在のエネルギーを見て生成するか決めます
            switch(ThinkingLevel_Charge)
            {
                case THINKING_LEVEL.LEVEL1:	//何も検討しない
                    use = false;
                    break;

                case THINKING_LEVEL.LEVEL2:	//CardChargeValuePointに設定された下回るとエネルギー生成する
                    if(current_energy < energy_low)
                    {
                        use = true;
                    }
                    else
                    {
                        use = false;
                    }
                    break;

                case THINKING_LEVEL.LEVEL3:	//CardChargeValuePointに設定された下回るとエネルギー生成する
                    if(current_energy < energy_high)
                    {
                        use = true;
                    }
                    else
                    {
                        use = false;
                    }
                    break;

                // Init sets LEVEL4, so charging is wanted while energy is below
                // ThinkingParam_EnergyMaxBorder (6); for example 4 energy means use is true.
                case THINKING_LEVEL.LEVEL4:	//CardChargeValuePointに設定された下回るとエネルギー生成する
                    if(current_energy < energy_max)
                    {
                        use = true;
                    }
                    else
                    {
                        use = false;
                    }
                    break;

                case THINKING_LEVEL.LEVEL5:	//状況に応じて検討する
                    use = true;
                    break;
            }

            //生成する場合エネルギーになる手札を選出
            if(use)
            {
                // Works on a copy so removing candidates does not touch the player's real hand
                // list.
                List<CardInfo> hand_list = new List<CardInfo>(m_AIPlayer.HandCard);
                List<CardInfo> list      = new List<CardInfo>();

                //エネルギーに使える手札候補（スコアがCOST_SCORE以下はすてて0以下の捨ててはいけないカードはエラー）
                hand_list.RemoveAll((info)=>
                {
                    // Cards scoring 0 or less are never charged; GetCardScoreForCharge returns 0
                    // for SpecialCardSysIDList cards and "174", and for a card kept for a planned
                    // single-copy summon.
                    return GetCardScoreForCharge(info) <= 0;
                });

                list.AddRange(hand_list);//--残すカード

                // Sorted ascending, so the lowest positive score is charged first;
                // GetCardScoreForCharge divides favoured colours by 100 to push them to the front.
                list.Sort((x, y) =>
                {
                    return GetCardScoreForCharge(x).CompareTo(GetCardScoreForCharge(y));
                });

                //生成するカードを選択します
                foreach (CardInfo info in list)
                {
                    // Takes the first element of the sorted list, or leaves use_card_info null
                    // when the list is empty.
                    use_card_info = info;
                    break;
                }
            }

            //エネルギーになるカードが存在した場合、実行するログを作成
            if(use_card_info != null)
            {
                // The flag marks the chosen card's position index; the LogType tells the caller to
                // move that card into energy.
                log.LogType = PlayLogInfo.TYPE.CHARGE;
                log.SetFlag(use_card_info.PosIndex, true);
                return true;
            }

            return false;
        }

        //人工無脳用
        //手札を使用するかの検討
        protected override bool JudgeHandCard(PlayLogInfo log,SkillFlow skill_flow)
        {
            // Chooses one hand card to play and pays for it; it also decides m_UseArrival, which
            // JudgeBattle and JudgeBullet read afterwards.
            CardInfo use_card   = null;

            // With the character area already full, nothing is played and m_UseArrival keeps its
            // previous value because UseableArrival is not called.
            if (m_AIPlayer.CharacterCard.Count>=Defines.CHARA_PLACE_MAX)
            {
                return false;
            }
            //アライバルを打ちに行くか
            m_UseArrival = UseableArrival();
            // When UseableArrival approves, playing a hand card is skipped so the cards it needs
            // stay in hand for the combo step of the battle.
            if (m_UseArrival)
            {
                return false;
            }

            //発動可能なカード（待機、ライン、設置）
            List<CardInfo> list = GetCardListByUseableCard(m_AIPlayer.HandCard,THINKING_PHASE.NONE);
            // Extra cards are dropped except SysID "174", which stays playable.
            list.RemoveAll((info) =>
            {
                return info.IsExtraCard() && info.SysID != "174";
            });
            // Only one of "172" or "173" is wanted on the field; once either is there, both are
            // removed from the candidates.
            if (m_AIPlayer.CharacterCard.Find((info)=>{return info.SysID == "172";})!=null ||
                m_AIPlayer.CharacterCard.Find((info)=>{return info.SysID == "173";})!=null)
            {
                list.RemoveAll((info) =>
                {
                    return info.SysID == "172" || info.SysID == "173";
                });
            }
            // Cards in the PRESSURE state are never played from this routine.
            list.RemoveAll((info) =>
            {
                return info.IsState(CardInfo.STATE.PRESSURE);
            });

            //使わないカードを手札から除く
            list.RemoveAll((info)=>
            {
                // GetCardScoreForMain returns 0 for cards whose cost cannot be paid from current
                // energy, so this also removes unaffordable cards.
                return GetCardScoreForMain(info) <= 0;
            });

            // Negated comparison sorts descending, so the highest main score is played first.
            list.Sort((x, y) =>
            {
                return -GetCardScoreForMain(x).CompareTo(GetCardScoreForMain(y));
            });

            //使用するカードを決める
            foreach (CardInfo info in list)
            {
                use_card = info;
                break;
            }

            if (use_card != null)
            {
                // Param[0] and Param[1] identify the card by position and index; PayCardCost then
                // adds the payment to the same log.
                log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
                log.Param[0] = (int)use_card.Position;
                log.Param[1] = use_card.PosIndex;

                //使用が決まったら、SELECTフラグON
                use_card.SetState(CardInfo.STATE.SELECT, true);
                //コストを支払する
                if (!PayCardCost(log, use_card))
                {
                    // On a failed payment the log is reset to NONE with cleared params and flags,
                    // so the caller sees no action.
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }
                return true;
            }

            return false;

        }

        //人工無脳用
        //バトルの検討
        protected override bool JudgeBattle(PlayLogInfo log, SkillFlow skill_flow)
        {

            // No attack is chosen on turn 1.
            if (m_StateInfo.Turn==1)
            {
                return false;
            }

            bool battle = false;

            CardInfo battle_attack_card = null;
            CardInfo battle_target_card = null;

            List<CardInfo> AttackCardList = new List<CardInfo>();
            List<CardInfo> AttackTargetCardList = new List<CardInfo>();

            // Attackers include the own characters plus the hero; targets include the opponent's
            // characters plus their hero.
            AttackCardList.AddRange(m_AIPlayer.CharacterCard);
            AttackCardList.Add(m_AIPlayer.HeroCard);

            AttackTargetCardList.AddRange(m_TargetPlayer.CharacterCard);
            AttackTargetCardList.Add(m_TargetPlayer.HeroCard);

            //アタック出来るカードを取得
            List<CardInfo> UseAbleAttackCardList = GetCardListByAttackable(AttackCardList);

            // If any available attacker can finish the opponent's hero, the finishing branch is
            // taken and ordinary targets are ignored.
            bool is_final_attack = (UseAbleAttackCardList.Find((info) => { return IsFinalAttack(info, m_TargetPlayer.HeroCard); }) != null);

            if (is_final_attack)//☓を返すカード対象者
            {
                {
                    // In the finishing branch the only target is the opponent's hero, and
                    // attackers that cannot finish it are removed.
                    CardInfo target_card_info = m_TargetPlayer.HeroCard;

                    //エース以外除外
                    UseAbleAttackCardList.RemoveAll((info) =>
                    {
                        return !IsFinalAttack(info, target_card_info);
                    });

                    //選ばれる可能性の高い若いほうから攻撃対象にしていく
                    UseAbleAttackCardList.Sort((x, y) =>
                    {
                        // Descending order here, so the attacker with the highest attack score
                        // tries first; an IsEvert hero's own card gets +50000 in
                        // GetCardScoreForAttack and leads this list.
                        return -GetCardScoreForAttack(x).CompareTo(GetCardScoreForAttack(y));
                    });

                    //どのカードが何にアタックするか
                    foreach (CardInfo attack_card_info in UseAbleAttackCardList)
                    {
                        // The first attacker allowed to attack the hero is taken; if none is
                        // allowed, battle stays false and the m_UseArrival fallback below may
                        // still apply.
                        if (target_card_info.IsAbleAttackTarget(m_AIPlayer, m_TargetPlayer, attack_card_info))
                        {
                            battle_attack_card = attack_card_info;
                            battle_target_card = target_card_info;
                            battle = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Outside the finishing branch, attackers with a non-positive attack score never
                // attack.
                UseAbleAttackCardList.RemoveAll((info) =>
                {
                    return GetCardScoreForAttack(info) <= 0;
                });

                // Ascending here, unlike the finishing branch, so the lowest positive attack score
                // attacks first.
                UseAbleAttackCardList.Sort((x, y) =>
                {
                    return GetCardScoreForAttack(x).CompareTo(GetCardScoreForAttack(y));
                });

                //どのカードが何にアタックするか
                foreach (CardInfo attack_card_info in UseAbleAttackCardList)
                {
                    //攻撃可能な相手を取得
                    List<CardInfo> list = GetCardListByTargetable(AttackTargetCardList, attack_card_info);

                    // Targets for this attacker are sorted by target score, highest first, so the
                    // first legal target in the final loop is the highest-scoring one.
                    list.Sort((x, y) =>
                    {
                        return -GetCardScoreForTarget(x).CompareTo(GetCardScoreForTarget(y));
                    });


                    //難しいロジック開始

                    //後攻のアタックカード
                    if(attack_card_info.SysID == "18")//五条カスタムの場合は特別ロジック
                    {
                        //残りが５以下なら絶対にアタックしない
                        if(m_AIPlayer.LifeCard.Count <= 5)
                        {
                            // An attacker with SysID "18" is held back while own life cards are 5
                            // or fewer.
                            continue;
                        }
                        

                        //ブロッカーがいた場合は攻撃をしない
                        bool have_blocker = false;
                        // Any opposing character with a BLOCKER skill stops this attacker for the
                        // whole turn.
                        foreach(CardInfo cinfo in m_TargetPlayer.CharacterCard)
                        {
                            //ブロッカーがいた場合は攻撃しない
                            if(cinfo.IsOwnSkill(SKILL_TYPE.BLOCKER))
                            {
                                have_blocker = true;
                                break;
                            }
                        }
                        if(have_blocker == true)
                        {
                            continue;
                        }

                        // When the leader is a legal target, every other target is removed so this
                        // attacker only goes for the leader.
                        if (list.Find((target) => { return target.IsLeaderCard(); }) != null)
                        {
                            list.RemoveAll((target) =>
                            {
                                return !target.IsLeaderCard();
                            });
                        }

                        //五条カスタムのパワー（＋１万）を超える相手は攻撃対象から除外
                        list.RemoveAll((target_card) =>
                        {
                            // The 10000 allowance lets a weaker attacker aim higher; for example
                            // with power 5000, a 14000 target stays and a 16000 target is removed.
                            return target_card.Power > attack_card_info.Power + CABBA_POWER_UP_PARAM;
                        });
                    }
                    else
                    {
                        // Other attackers keep only targets whose power does not exceed their own;
                        // equal power is kept.
                        list.RemoveAll((target_card) =>
                        {
                            return target_card.Power > attack_card_info.Power;
                        });

                        //自ブチのパワーより低い敵ブチキャラがいる場合はリーダーへのアタックは除外したい
                        if (attack_card_info.IsOwnLifeStrikeSkill())
                        {
                            // With a life-strike skill, the leader becomes the only target
                            // whenever it is still in the list.
                            if (list.Find((target) => { return target.IsLeaderCard(); }) != null)
                            {
                                list.RemoveAll((target) =>
                                {
                                    return !target.IsLeaderCard();
                                });
                            }
                        }

                        //自残り or 敵残り <= 1はリーダーアタック除外
                        if (m_AIPlayer.LifeCard.Count <= 1 || m_TargetPlayer.LifeCard.Count <= 1)
                        {
                            // When either side is down to 1 life card or fewer, the leader becomes
                            // the only target if it is still in the list.
                            if (list.Find((target) => { return target.IsLeaderCard(); }) != null)
                            {
                                list.RemoveAll((target) =>
                                {
                                    return !target.IsLeaderCard();
                                });
                            }
                        }
                    }


                    //攻撃対象を決めていきます
                    foreach (CardInfo target_card_info in list)
                    {
                        // The first legal target in score order is used; an empty list moves on to
                        // the next attacker.
                        if (target_card_info.IsAbleAttackTarget(m_AIPlayer, m_TargetPlayer, attack_card_info))
                        {
                            battle_attack_card = attack_card_info;
                            battle_target_card = target_card_info;
                            battle = true;
                            break;
                        }
                    }

                    // Stops at the first attacker that found a target, so one battle is chosen per
                    // call.
                    if (battle)
                    {
                        break;
                    }
                }
            }


            //アライバルのトドメ（アライバルを使う時のリーダーアタックはバトル内で行う）
            if(m_UseArrival && battle_attack_card == null)
            {
                // With m_UseArrival set and nothing chosen, the hero attacks the opposing hero;
                // the legality check below still has to pass.
                battle_attack_card = m_AIPlayer.HeroCard;
                battle_target_card = m_TargetPlayer.HeroCard;
            }

            // The final legality check covers both the chosen pair and the m_UseArrival fallback;
            // params hold attacker position, attacker index, target position and target index in
            // that order.
            if (battle_attack_card != null && battle_target_card != null && battle_target_card.IsAbleAttackTarget(m_AIPlayer, m_TargetPlayer, battle_attack_card))
            {
                log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
                log.Param[0] = (int)battle_attack_card.Position;
                log.Param[1] = battle_attack_card.PosIndex;
                log.Param[2] = (int)battle_target_card.Position;
                log.Param[3] = battle_target_card.PosIndex;

                return true;
            }
            return false;
        }

        //人工無脳用
        //バトル中のゲージ使用の検討
        protected override bool JudgeBullet(PlayLogInfo log, SkillFlow skill_flow)
        {
            //各考慮レベルのパラメータ
            int bullet_hand_card_border = ThinkingParam_BulletHandCardBorder;
            int bullet_character_card_border = ThinkingParam_BulletCharacterCardBorder;

            CardInfo bullet_card_info = null;

            // Own attacker and its target are read from the player state, so this runs only while
            // a battle is in progress.
            CardInfo attack_card = m_AIPlayer.AttackCard;
            CardInfo target_card = m_AIPlayer.TargetCard;

            // Both sides' current totals include combo cards already played in this battle.
            int attack_combo = GetComboPower(m_AIPlayer.BulletCard);
            int target_combo = GetComboPower(m_TargetPlayer.BulletCard);

            int attack_power = attack_card.Power + attack_combo;
            int target_power = target_card.Power + target_combo;

            // On a finishing attack the target is judged with the opponent's expected combo added,
            // so the decision assumes the defender will add combo power.
            int assumed_combo_power = GetAssumedComboPower(m_TargetPlayer, attack_card, target_card) + target_power;

            bool is_final_attack = IsFinalAttack(attack_card, target_card);
            if (is_final_attack)
            {
                target_power = assumed_combo_power;
            }

            // If "172" or "173" is already on the field, m_UseArrival is cleared here, which also
            // affects later reads of that field.
            if (m_AIPlayer.CharacterCard.Find((info) => { return info.SysID == "172"; }) != null)
            {
                m_UseArrival = false;
            }
            if (m_AIPlayer.CharacterCard.Find((info) =>{ return info.SysID == "173"; }) != null)
            {
                m_UseArrival = false;
            }

            // colorlimit stays empty unless m_UseArrival applies; when set, only cards of that
            // colour are picked below and the power comparisons are skipped.
            string colorlimit = string.Empty;
            if (m_UseArrival)
            {
                //カラー制限
                int red_combo_num    = 0;
                int green_combo_num  = 0;

                // Counts red and green combo cards already played; any colour "5" card in play
                // ends the decision with no combo.
                foreach (CardInfo cardInfo in m_AIPlayer.BulletCard)//赤の判定
                {
                    if(cardInfo.Color == "1")
                    {
                        red_combo_num++;
                    }
                    else if(cardInfo.Color == "3")
                    {
                        green_combo_num++;
                    }
                    else if(cardInfo.Color == "5")//すでに虹がバトル中に出ていたら、避ける
                    {
                        return false;
                    }
                }

                // m_UseMixColorCombo is set by UseableArrival when two non-extra colour "5" cards
                // are in hand with 3 or more energy.
                if (m_UseMixColorCombo)
                {
                    int num_RedEnergy = 0;
                    int num_RedContinuous = 0;
                    int num_GreenEnergy = 0;
                    int num_GreenContinuous = 0;
                    BattleUtility.GetSelectableEnergyColorNum(m_AIPlayer.EnergyCard,
                        out num_RedEnergy, out num_RedContinuous, out num_GreenEnergy, out num_GreenContinuous);

                    // Needs at least two energy of one colour; the one-card cost uses the colour
                    // with more energy, and a tie chooses "3".
                    if (num_RedEnergy >= 2 || num_GreenEnergy >= 2)
                    {
                        CardInfo.CostInfo cost = new CardInfo.CostInfo();
                        if (num_RedEnergy > num_GreenEnergy)
                        {
                            cost.Set("1", 1);
                        }
                        else
                        {
                            cost.Set("3", 1);
                        }

                        // Takes the first non-extra colour "5" card in hand as the combo card.
                        foreach (CardInfo info in m_AIPlayer.HandCard)
                        {
                            if (info.IsExtraCard())
                            {
                                continue;
                            }
                            if (info.Color == "5")
                            {
                                bullet_card_info = info;
                                break;
                            }
                        }

                        if (bullet_card_info != null)//引けた
                        {
                            //コスト支払い可能か？
                            List<int> pay_cost_card_list = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, cost, true);
                            // The payment list from GetPayCostCardList becomes the log flags
                            // directly, and this path returns without calling PayComboCost.
                            if (pay_cost_card_list.Count > 0)
                            {
                                log.ClearFlag();
                                foreach (int index in pay_cost_card_list)
                                {
                                    log.SetFlag(index, true);
                                }
                                log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
                                log.Param[0] = (int)bullet_card_info.Position;
                                log.Param[1] = bullet_card_info.PosIndex;
                                return true;
                            }
                        }
                    }
                }

                // Red is requested first while no red combo card has been played, then green while
                // no green one has; with both present colorlimit stays empty.
                if (red_combo_num <= 0)
                {
                    colorlimit = "1";
                }
                else if (green_combo_num <= 0)
                {
                    colorlimit = "3";
                }
            }

            // Without a colour limit, an attack already at or above the target's power needs no
            // combo; a tie counts as enough.
            if (string.IsNullOrEmpty(colorlimit) && attack_power >= target_power)
            {
                return false;
            }

            //ゲージ使用を検討する
            bool judge_flag = false;
            // Under m_UseArrival a combo is always considered, even if one was already played.
            if (m_UseArrival)
            {
                judge_flag = true;
            }

            //まだゲージを使用していない
            if (attack_combo == 0)
            {
                //基準枚数以上の手札、場に展開しているブチキャラ
                if ((m_AIPlayer.HandCard.Count >= bullet_hand_card_border &&
                     m_AIPlayer.CharacterCard.Count >= bullet_character_card_border))
                {
                    judge_flag = true;
                }

                //ライフアタック地点であれば、ゲージを使う
                if (is_final_attack)
                {
                    judge_flag = true;
                }
            }

            // Combo cards are looked for when a flag above allows it, or whenever a combo was
            // already played this battle.
            if (judge_flag || attack_combo > 0)
            {
                // Candidates come from hand and the own characters, filtered to ones
                // IsPossibleBullet allows for this attacker and target.
                List<CardInfo> list = new List<CardInfo>();

                list.AddRange(m_AIPlayer.HandCard);
                list.AddRange(m_AIPlayer.CharacterCard);

                //使用可能なカードに絞る
                list.RemoveAll((info) =>
                {
                    return !info.IsPossibleBullet(m_AIPlayer, attack_card, target_card);
                });

                //ライフアタック時以外はスコアが低いと使用しないように調整
                if (!is_final_attack)
                {
                    //バトルに必要ないカードの除外
                    list.RemoveAll((info) =>
                    {
                        return GetCardScoreForBullet(info) <= 0;
                    });
                }

                //スコアの低いほうから使われていく
                list.Sort((x, y) =>
                {
                    return GetCardScoreForBullet(x).CompareTo(GetCardScoreForBullet(y));
                });

                //トリガー以外はゲージにとっておく
                list.RemoveAll((info) =>
                {
                    return info.IsExtraCard();
                });

                // Gives up early when even every remaining candidate's combo power cannot reach
                // the target; for example attack 10000, candidates worth 5000 and target 18000
                // gives 15000 < 18000.
                if (string.IsNullOrEmpty(colorlimit) && target_power > attack_power + GetComboPower(list))
                {
                    return false;
                }

                foreach (CardInfo info in list)
                {
                    // Under a colour limit, cards of other colours are skipped, so no combo is
                    // picked when no candidate has the needed colour.
                    if (!string.IsNullOrEmpty(colorlimit) && info.Color != colorlimit)
                    {
                        continue;
                    }
                    if (info.IsPossibleBullet(m_AIPlayer, attack_card, target_card))
                    {
                        bullet_card_info = info;
                        break;
                    }
                }
            }

            if (bullet_card_info != null)
            {
                log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
                log.Param[0] = (int)bullet_card_info.Position;
                log.Param[1] = bullet_card_info.PosIndex;

                // PayComboCost adds the payment to the log; on failure the log is reset so the
                // caller sees no action.
                if (!PayComboCost(log, bullet_card_info))
                {
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }

                return true;
            }

            return false;
        }

        //人工無脳用
        //バトル防御時のゲージ使用の検討
        protected override bool JudgeDefense(PlayLogInfo log, SkillFlow skill_flow)
        {
            //各考慮レベルのパラメータ
            int bullet_hand_card_border      = ThinkingParam_DefenseHandCardBorder;
            int bullet_character_card_border = ThinkingParam_DefenseCharacterCardBorder;
            int bullet_life_border           = ThinkingParam_DefenseLifeBorder;

            //地味に危ない
            if (m_AIPlayer.HeroCard.IsEvert())
            {
                // With an IsEvert hero the borders are loosened: a character border of 0 makes the
                // first defence test below always pass, and the life border rises to 4.
                bullet_hand_card_border = 1;
                bullet_character_card_border = 0;
                bullet_life_border = 4;
            }
            else
            {
                bullet_hand_card_border = ThinkingParam_DefenseHandCardBorder;
                bullet_character_card_border = ThinkingParam_DefenseCharacterCardBorder;
                bullet_life_border = ThinkingParam_DefenseLifeBorder;
            }

            //選出ができていない
            if (m_TargetPlayer.AttackCard == null)
            {
                // Both the opposing attacker and its target must be chosen before a defence can be
                // judged.
                return false;
            }
            if (m_TargetPlayer.TargetCard == null)
            {
                return false;
            }

            //五条カスタムの時はスルー
            if (m_TargetPlayer.TargetCard.SysID == "18")
            {
                // A target with SysID "18" is never defended.
                return false;
            }

            CardInfo bullet_card_info = null;

            CardInfo attack_card = m_TargetPlayer.AttackCard;
            CardInfo target_card = m_TargetPlayer.TargetCard;

            int attack_combo = GetComboPower(m_TargetPlayer.BulletCard);
            int target_combo = GetComboPower(m_AIPlayer.BulletCard);

            // Attack and defence totals include combo cards both sides have already played.
            int attack_power = attack_card.Power + attack_combo;
            int target_power = target_card.Power + target_combo;

            int assumed_combo_power = GetAssumedComboPower(m_AIPlayer, attack_card, target_card) + target_power;

            bool is_deadly_attack = IsDeadlyAttack(attack_card, target_card);

            // Defence stops when the defender already has more power; a tie continues, since the
            // attacker wins on equal power in the checks below.
            if (target_power > attack_power)
            {
                return false;
            }

            if (m_AIPlayer.HeroCard.IsEvert())
            {
                //守りたいキャラクター以外は守らない
                if (!target_card.IsLeaderCard() && m_TargetPlayer.TargetCard.SysID != "172" &&
                   m_TargetPlayer.TargetCard.SysID != "173")
                {
                    // With an IsEvert hero, only the leader or a "172" or "173" target is
                    // defended.
                    return false;
                }
            }
            else
            {
                //大威力ドローすれば、助かる、届く範囲ならガードしない
                if (m_AIPlayer.LifeCard.Count > 4 &&
                    !attack_card.IsOwnSkill(SKILL_TYPE.CRITICAL))
                {
                    //盤面に大威力ドローが居る？
                    if (m_AIPlayer.CharacterCard.Find((info) => { return info.SysID == "174"; }) != null ||
                        m_AIPlayer.HandCard.Find((info) => { return info.SysID == "174"; }) != null)
                    {
                        //ギャラだけは守る
                        if (m_TargetPlayer.TargetCard.SysID != "172" &&
                            m_TargetPlayer.TargetCard.SysID != "173")
                        {
                            // With more than 4 life, a non-CRITICAL attacker and "174" on the
                            // field or in hand, only "172" or "173" targets are defended.
                            return false;
                        }
                    }
                }
            }

            //条件が満たされているかチェックをしていきます

            //バトル中にまだゲージを使用していない
            bool judgeflag = false;
            // These tests run only before any own combo in this battle; once a combo has been
            // played, defence continues regardless.
            if (target_combo == 0)
            {
                //一定枚数以上の手札、場に展開しているブチキャラ
                if ((m_AIPlayer.HandCard.Count >= bullet_hand_card_border ||
                     m_AIPlayer.CharacterCard.Count >= bullet_character_card_border))
                {
                    // Any one of the following conditions sets the flag, but the power check at
                    // the end can clear it again.
                    judgeflag = true;
                }

                //一定枚数以下のブチキャラ
                if (m_AIPlayer.CharacterCard.Count <= bullet_character_card_border && target_card.IsBattleCard())
                {
                    judgeflag = true;
                }

                //一定ライフ以下のリーダー
                if (m_AIPlayer.LifeCard.Count <= bullet_life_border && target_card.IsLeaderCard())
                {
                    judgeflag = true;
                }

                //ライフアタック地点であれば、ゲージを使う
                if (is_deadly_attack)
                {
                    judgeflag = true;
                }

                //攻撃側のコンボパワーを含めたパワーが守りたい対象の攻撃側を上回った場合、防御を辞める（　±0　なら可能性に掛ける　）
                if (attack_power >= assumed_combo_power)
                {
                    // Gives up when the attacker still reaches the defender's expected total; for
                    // example attack 15000, defender 10000 and expected extra 5000 gives 15000 >=
                    // 15000, so no defence.
                    judgeflag = false;
                }
            }

            //ゲージ使用決支払いにより使用候補を決めていきます
            if (judgeflag || target_combo > 0)
            {
                // Candidates come from hand and the own characters, filtered by IsPossibleBullet,
                // and extra cards are removed.
                List<CardInfo> list = new List<CardInfo>();

                list.AddRange(m_AIPlayer.HandCard);
                list.AddRange(m_AIPlayer.CharacterCard);

                //使用可能なカードに絞る
                list.RemoveAll((info) =>
                {
                    return !info.IsPossibleBullet(m_AIPlayer, attack_card, target_card);
                });

                //トリガー除外
                list.RemoveAll((info) =>
                {
                    return info.IsExtraCard();
                });

				//スコアが低い方から使われていく　足切りしたスコア以下のカードはゲージにしない
				if (!is_deadly_attack)
				{
					//バトルに必要ないカードの除外
					list.RemoveAll((info) =>
						{
							return GetCardScoreForDefense(info) <= 0;
						});

					#region 特別カードの除外リストに入っていないか？{
					// Removes each SysID in SpecialCardSysIDList; RemoveAll runs immediately, so
					// each lambda sees the current i.
					for(int i = 0; i < SpecialCardSysIDList.Count; i++)
					{
						list.RemoveAll((info) =>
							{
								return info.SysID == SpecialCardSysIDList[i];
							});
					}
					#endregion
				}

                // Ascending order, so the lowest defence score is used first;
                // GetCardScoreForDefense divides one colour by 100 to favour it.
                list.Sort((x, y) =>
                {
                    return GetCardScoreForDefense(x).CompareTo(GetCardScoreForDefense(y));
                });

                // Gives up when all remaining candidates together cannot lift the defender above
                // the attacker; a tie also gives up.
                if (attack_power >= target_power + GetComboPower(list))
                {
                    return false;
                }

                foreach (CardInfo info in list)
                {
                    if (info.IsPossibleBullet(m_AIPlayer, attack_card, target_card))
                    {
                        bullet_card_info = info;
                        break;
                    }
                }
            }

            if (bullet_card_info != null)
            {
                // Same log layout as an attacking combo, with DEFENSE_BULLET as the type, and
                // reset on failed payment.
                log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
                log.Param[0] = (int)bullet_card_info.Position;
                log.Param[1] = bullet_card_info.PosIndex;

                if (!PayComboCost(log, bullet_card_info))
                {
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }

                return true;
            }

            return false;
        }

        //人工無脳用
        //進化スキルの使用判定の検討
        protected override bool JudgeUseSkillEvolution(PlayLogInfo log, SkillFlow skill_flow)
        {
            // Evolves only when the flow offers an evolution skill and no non-extra hand card can
            // be paid for; a full character area forces evolution.
            SkillBase target_skill = null;

            // A null skill means evolution is not available now, and the method returns false.
            SkillBase skill = skill_flow.IsExecuteEvolutionSkill(m_AIPlayer.HeroCard.Card, m_AIPlayer);

            if (skill != null)
            {
                bool execut_skill_flag = true;

                //０機・０キャラ立ってないとき以外絶対進化をする
                if (m_AIPlayer.EnergyCard.Count <= m_AIPlayer.GetSelectableEnergyCount())
                {
                    // Blocked while the energy count is not above GetSelectableEnergyCount.
                    execut_skill_flag = false;
                }
                // A full character area overrides the block, since no more characters can be
                // placed.
                if (!execut_skill_flag && m_AIPlayer.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
                {
                    execut_skill_flag = true;
                }

                //エナジーを支払いができるか調べて、支払い可能なら進化はしない
                if (!execut_skill_flag)
                {
                    // Even when blocked, evolution goes ahead unless some non-extra hand card's
                    // cost can be paid from current energy.
                    execut_skill_flag = true;
                    foreach (CardInfo info in m_AIPlayer.HandCard)
                    {
                        if (BattleUtility.IsExistPayCost(m_AIPlayer.EnergyCard, info.CostColor, false))
                        {
                            if(info.IsExtraCard()){ //TRIGGERカード対策
                                continue;
                            }
                            execut_skill_flag = false;
                            break;
                        }
                    }
                }

                if (execut_skill_flag)
                {
                    target_skill = skill;
                }
            }

            // Only the log type is set; the skill itself is not stored in the log.
            if (target_skill != null)
            {
                log.LogType = PlayLogInfo.TYPE.EVOLUTION;

                return true;
            }

            return false;
        }

        //カウンター攻撃を使用するかの検討
        protected override bool JudgeUseSkillCounterAttack(PlayLogInfo log, SkillFlow skill_flow)
        {
            //共通のカウンター攻撃処理に引っかかったら終了
            if (base.JudgeUseSkillCounterAttack(log, skill_flow))
            {
                // The base counter logic has priority; this routine's own check runs only when the
                // base declines.
                return true;
            }

            //アレンジを追加した処理
            return ExecCounterAttack(log, skill_flow);
        }

        //カウンター攻撃の処理
        private bool ExecCounterAttack(PlayLogInfo log, SkillFlow skill_flow)
        {
            //防御出来る状態にない場合はスルー
            if (m_TargetPlayer.AttackCard == null || m_TargetPlayer.TargetCard == null)
            {
                // Needs both the opposing attacker and its target, as in JudgeDefense.
                return false;
            }

            //アタックしているカードと、アタックされているカードを取得
            CardInfo attack_card = m_TargetPlayer.AttackCard;
            CardInfo target_card = m_TargetPlayer.TargetCard;

            //アタックが失敗する場合はカウンター攻撃を使わない
            if (target_card.Power > attack_card.Power)
            {
                // Raw powers without combos; when the target is already stronger, the attack fails
                // anyway and no counter is used.
                return false;
            }

            //防御するカード候補
            List<CardInfo> list = new List<CardInfo>();

            // Candidates are hand, characters and the hero, narrowed to cards with an executable
            // COUNTER skill.
            list.AddRange(m_AIPlayer.HandCard);
            list.AddRange(m_AIPlayer.CharacterCard);
            list.Add(m_AIPlayer.HeroCard);


            // GetCardListByExecutableSkillType keeps only cards whose COUNTER skill can run in the
            // current skill flow.
            List<CardInfo> usecounter_card = GetCardListByExecutableSkillType(list, skill_flow, new SKILL_TYPE[] { SKILL_TYPE.COUNTER });


            //使用可能なカードに絞る
            usecounter_card.RemoveAll((info) =>
            {
                return !info.IsOwnCounterSkill(DefaultCounterBase.COUNTER_TYPE.ATTACK);
            });
            // Besides having an ATTACK counter, a card must have SysID "175" to be used.
            usecounter_card.RemoveAll((info) =>
            {
                return info.SysID != "175";
            });
            
            CardInfo execute_counter_card = null;
            if( usecounter_card.Count <= 0)
            {
                return false;
            }
            else
            {
                bool use_counter_flag = false;

                // Power lead of the attacker; for example 20000 against 15000 gives 5000, which
                // passes the check below.
                int bullet_now_sabun        = attack_card.Power - target_card.Power;
                int cost_top_not_ex_card    = 1; //高すぎると、カウンターがもったいない

                // A lead of 5000 or more triggers the counter only when the attacker has a
                // life-strike skill and the target is the leader.
                if(bullet_now_sabun >= 5000)
                {
                    //こちらのバトルにリーサルが乗っているなら、その差分しか超えられないカウンターを打ってしまう
                    if(attack_card.IsOwnLifeStrikeSkill() && target_card.IsLeaderCard())
                    {
                        use_counter_flag = true;
                    }
                }

                //敵のキャラで最も軽いキャラ、いたらカウンターは使わない
                if(!use_counter_flag)
                {
                    // Otherwise the counter is used when the opponent has any non-extra character
                    // costing 1 or less.
                    foreach(CardInfo card_info in m_TargetPlayer.CharacterCard)
                    {
                        if(card_info.IsExtraCard())
                        {
                            continue;
                        }
                        if(card_info.Cost <= cost_top_not_ex_card)
                        {
                            use_counter_flag = true;
                            break;
                        }
                    }
                }

                /////////////////////////////////////////////////////////
                //カウンターセレクト処理
                if(use_counter_flag)//カウンターを使うか、使わないか
                {
                    //使う順番を指定
                    usecounter_card.Sort( (x,y) =>
                    {
                        // Lowest GetCardScore first, and only that first card is used.
                        return GetCardScore(x).CompareTo(GetCardScore(y));
                    });

                    //条件を満たしていたら
                    foreach (CardInfo info in usecounter_card)
                    {
                        execute_counter_card = info;
                        break;
                    }
                }

                /////////////////////////////////////////////////////////

                if (execute_counter_card != null && execute_counter_card.IsOwnCounterSkill(DefaultCounterBase.COUNTER_TYPE.ATTACK))
                {
                    // Param[2] = 1 is set alongside the card position and index; PayCardCost then
                    // adds the payment, and a failed payment resets the log.
                    log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
                    log.Param[2] = 1;
                    log.Param[0] = (int)execute_counter_card.Position;
                    log.Param[1] = execute_counter_card.PosIndex;

                    if (!PayCardCost(log, execute_counter_card))
                    {
                        log.LogType = PlayLogInfo.TYPE.NONE;
                        log.ClearParam();
                        log.ClearFlag();
                        return false;
                    }

                    return true;
                }

                return false;
            }

        }

        //カウンター設置を使用するかの検討
        protected override bool JudgeUseSkillCounterPlace(PlayLogInfo log, SkillFlow skill_flow)
        {
            //使用候補のカウンター設置をピックアップ
            List<CardInfo> usecounter_list = new List<CardInfo>();
            // Candidates are hand cards with an APPEAR counter skill; an empty list ends the check
            // at once.
            usecounter_list.AddRange(m_AIPlayer.HandCard);

            usecounter_list.RemoveAll((info) =>
            {
                return !info.IsOwnCounterSkill(DefaultCounterBase.COUNTER_TYPE.APPEAR);
            });

            CardInfo execute_counter_card = null;

            //候補が一枚もなければ帰る
            if (usecounter_list.Count <= 0)
            {
                return false;
            }

            bool use_counter_flag = false;

            //カウンター設置じゃないと避けられないと判断した時のみ使う
            int nCharacterCard = m_TargetPlayer.CharacterCard.Count - 1;

            CardInfo cardInfo;
            // Only the last character in the opponent's list is checked, and an empty list skips
            // the check.
            if (nCharacterCard >= 0)
            {
                if (m_TargetPlayer.CharacterCard[nCharacterCard] != null)
                {
                    cardInfo = m_TargetPlayer.CharacterCard[nCharacterCard];
                    // The counter is used only when that character's power lies between 15000 and
                    // 20000 inclusive.
                    if (cardInfo.Power <= 20000 && cardInfo.Power >= 15000)
                    {
                        use_counter_flag = true;
                    }
                }
            }

            if (use_counter_flag)
            {
                // Lowest GetCardScore first; the result is logged like the attack counter, with
                // Param[2] = 1.
                usecounter_list.Sort( (x,y)=>{
                    return GetCardScore(x).CompareTo(GetCardScore(y));
                });

                foreach (CardInfo info in usecounter_list)
                {
                    execute_counter_card = info;
                    break;
                }
            }

            if (execute_counter_card != null && execute_counter_card.IsOwnCounterSkill(DefaultCounterBase.COUNTER_TYPE.APPEAR))
            {
                log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
                log.Param[2] = 1;
                log.Param[0] = (int)execute_counter_card.Position;
                log.Param[1] = execute_counter_card.PosIndex;

                if (!PayCardCost(log, execute_counter_card))
                {
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }

                return true;
            }

            return false;
        }

        //人工無脳用
        //明示的にキャストしたメインステップのスキル使用判定
        protected override bool JudgeUseSkillOther(PlayLogInfo log, SkillBase skill)
        {
           return  base.JudgeUseSkillOther(log, skill);
        }

        //カードスコアを返す
        protected override int GetCardScore(CardInfo card_info)
        {
            // Adds 100000 to cards in SpecialCardSysIDList, so they sort last in ascending lists
            // and first in descending ones.
            int card_score = base.GetCardScore(card_info);

            if(SpecialCardSysIDList.Find((sys_id)=>{ return sys_id == card_info.SysID;}) != null)
            {
                card_score += 100000;
            }

            return card_score;
        }

        //コストに使用する優先順位を取得
        protected override int GetCardScoreForCharge(CardInfo card_info)
        {
            // Score used to pick a hand card to charge; lower positive scores are charged first
            // and 0 excludes the card, so dividing by 100 marks a colour as preferred to charge.
            CardInfo hernCardInfo = m_AIPlayer.HeroCard;

            //CostScoreを取る
            int card_score = base.GetCardScoreForCharge(card_info);

            //カードスコア生成
            if (SpecialCardSysIDList.Find((sys_id) => { return sys_id == card_info.SysID; }) != null)
            {
                // Cards in SpecialCardSysIDList score 0 here and no later step raises a 0, so they
                // are never charged.
                card_score = 0; //CostScore
            }

            // "174" returns 0 at once and skips the colour logic below.
            switch (card_info.SysID)
            {
                case "174":
                    return 0;
                default:
                    break;
            }

            // is_teamup_hand records whether "174" is in hand; that case takes priority over the
            // planned summon.
            bool is_teamup_hand   = false;
            foreach(CardInfo hand_info in m_AIPlayer.HandCard)
            {
                if(hand_info.SysID == "174")
                {
                    is_teamup_hand = true;
                    break;
                }
            }

            // With "174" in hand, no evolution, at least one energy and no "174" on the field, the
            // colour whose energy is missing is kept out of charging: no red energy gives green
            // cards 0, and otherwise no green energy gives red cards 0.
            if(is_teamup_hand && !hernCardInfo.IsState(CardInfo.STATE.EVOLUTION) && m_AIPlayer.EnergyCard.Count >= 1)//ドライブチェック（交渉こみ）できる状態のとき、手札にドライブチェックがいて、一枚以上エナジーがあるとき
            {
                if (m_AIPlayer.CharacterCard.Find((info) => { return info.SysID == "174"; }) == null)//場に出たドライブチェック以外は
                {
                    if(m_RedEnergy == 0)//赤エナがないなら赤は優先度下げる
                    {
                        if(card_info.Color == "3")
                        {
                            card_score = 0;
                        }
                    }
                    else if(m_GreenEnergy == 0)//緑エナがないなら緑は優先度下げる
                    {
                        if(card_info.Color == "1")
                        {
                            card_score = 0;
                        }
                    }
                }
            }
            else if(!string.IsNullOrEmpty(m_SummonCardInfo.id))
            {
                // For a "172" or "173" plan, red cards are favoured when there is a red hand card
                // and less red than green energy; otherwise green cards are favoured if any are in
                // hand.
                if(m_SummonCardInfo.id == "172" || m_SummonCardInfo.id == "173")
                {//タリアまたはギャガ
                    if(m_HandRedColor > 0 && m_RedEnergy < m_GreenEnergy)
                    {
                        if (card_info.Color == "1" && card_score != 0)
                        {
                            card_score /= 100;
                        }
                    }
                    else if(m_HandGreenColor > 0)
                    {
                        if(card_info.Color == "3" && card_score != 0)
                        {
                            card_score /= 100;
                        }
                    }
                }
                else if(card_info.SysID == m_SummonCardInfo.id)
                {
                    // The single copy of the planned card is kept by scoring 0; with two or more
                    // copies (count 1 or higher) the card is favoured instead.
                    if(m_SummonCardInfo.count == 0)
                    {
                        card_score = 0;
                    }
                    else if(card_score != 0)
                    {
                        card_score /= 100;
                    }
                }
                else if (card_info.Color == m_SummonCardInfo.color && card_score != 0)
                {
                    // Other cards of the planned colour are favoured; integer division turns
                    // scores below 100 into 0, which excludes them from charging too.
                    card_score /= 100;
                }
            }
            else if(m_HandRedColor > 0 && m_RedEnergy <= m_GreenEnergy)//赤があって、赤エナが緑と同じ本数以下なら赤をたくさんためていく
            {
                // Without a plan, red cards are favoured while red energy is not ahead of green,
                // for example 1 red and 1 green energy.
                if (card_info.Color == "1" && card_score != 0)
                {
                    card_score /= 100;
                }
            }
            else if(m_HandGreenColor > 0)//赤がなくて緑があるなら
            {
                if (card_info.Color == "3" && card_score != 0)
                {
                    card_score /= 100;
                }
            }

            // Scores above 0 come from base.GetCardScoreForCharge, sometimes divided by 100; 0
            // means the card is never charged.
            return card_score;
        }


        //そのカードをメインスキルで使うスコアを返す
        protected override int GetCardScoreForMain(CardInfo card_info)
        {
            // A card whose cost cannot be paid from current energy scores 0, so JudgeHandCard
            // removes it.
            if (!BattleUtility.IsExistPayCost(m_AIPlayer.EnergyCard, card_info.CostColor, false))
            {
                return 0;
            }

            int card_score = base.GetCardScoreForMain(card_info);

            // The 100000 bonus for special cards applies before the per-card rules below, which
            // may still set the score to 0.
            if (SpecialCardSysIDList.Find((sys_id) => { return sys_id == card_info.SysID; }) != null)
            {
                card_score += 100000;
            }

            //SPECIAL 計算変更対応術
            switch (card_info.SysID)
            {
                // "18" is not played while own life is 4 or fewer.
                case "18":
                    if(m_AIPlayer.LifeCard.Count <= 4)
                    {
                        card_score = 0;
                    }
                    break;

                // "171" is held back while "174" is in hand, unless a "171" is already on the
                // field.
                case "171":
                    if(m_AIPlayer.HandCard.Find((info) =>
                    {
                        return info.SysID == "174";
                    }) != null)
                    {
                        if (m_AIPlayer.CharacterCard.Find((info) =>
                        {
                            return info.SysID == "171";
                        }) == null)
                        {
                            card_score = 0;
                        }
                    }
                    break;

                // With no "174" on the field: before evolution it gains 200000; after evolution it
                // scores 0 unless 2 or fewer characters are out and a hand card of cost 2 or less
                // passes CardTable.IsFeatureSaiyajin, which gives 100000. With "174" already on
                // the field it scores 0.
                case "174":
                    if(m_AIPlayer.CharacterCard.Find((info)=>
                    {
                        return info.SysID == "174";
                    }) == null)
                    {
                        if(!m_AIPlayer.HeroCard.IsState(CardInfo.STATE.EVOLUTION))//進化してない
                        {
                            card_score += 200000;
                        }
                        else//進化してるとき
                        {
                            // The IsFeatureSaiyajin search stops at the first matching card, so
                            // the bonus is added at most once.
                            if (m_AIPlayer.CharacterCard.Count <= 2)//キャラ二枚以下なら
                            {
                                card_score = 0;
                                foreach(CardInfo scinfo in m_AIPlayer.HandCard)//手札のコスト2以下がサイヤ人のキャラなら
                                {
                                    if (scinfo.Cost > 2)
                                    {
                                        continue;
                                    }
                                    if (CardTable.IsFeatureSaiyajin(scinfo.FeatureID))
                                    {
                                        card_score += 100000;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                card_score = 0;//３枚以上あれば進化しない
                            }
                        }
                    }
                    else
                    {
                        card_score = 0;
                    }                    
                    break;

                // "182" gains 5000 only while no "174" is in hand.
                case "182":
                    //ドライブチェック準備中はあんまりまあないように
                    if(m_AIPlayer.HandCard.Find((info) =>
                    {
                        return info.SysID == "174";
                    }) == null)
                    {
                        card_score += 5000;
                    }
                    break;
            }

            return card_score;
        }

        //アタックに使用するスコア
        protected override int GetCardScoreForAttack(CardInfo card_info)
        {
            int card_score = base.GetCardScoreForAttack(card_info);
            #region Evert
            // With an IsEvert hero, cards sharing the hero's SysID gain 50000, which puts them
            // first in the descending finishing-attack order but last in the ascending ordinary
            // order.
            if (m_AIPlayer.HeroCard.IsEvert() && card_info.SysID == m_AIPlayer.HeroCard.SysID)
            {
                card_score += 50000;
            }
            #endregion

            return card_score;
        }

        //防御に使用するカードのスコアを返す
        protected override int GetCardScoreForDefense(CardInfo card_info)
        {
            int card_score = base.GetCardScoreForDefense(card_info);
            // In hand "182" scores 0 unless the hero IsEvert; it also scores 0 with 4 or more
            // life, an opposing hero of SysID "127" or "128" and room left in the character area.
            switch (card_info.SysID)
            {
                case "182":
                    if ((card_info.Position == CardInfo.POSITION.HAND && !m_AIPlayer.HeroCard.IsEvert())||
                        ((m_AIPlayer.LifeCard.Count >= 4 && m_TargetPlayer.HeroCard.SysID=="127" && m_AIPlayer.CharacterCard.Count<Defines.CHARA_PLACE_MAX)||
                        (m_AIPlayer.LifeCard.Count >= 4 && m_TargetPlayer.HeroCard.SysID=="128" && m_AIPlayer.CharacterCard.Count<Defines.CHARA_PLACE_MAX)))
                    {
                        card_score = 0;
                    }
                    break;
                default:
                    break;
            }

            #region ネバギバ条件付け
            // Recounts hand colours into the shared fields that GetCardScoreForCharge also reads,
            // so calling this changes those values for later charge scoring.
            if (card_info.Position == CardInfo.POSITION.HAND)
            {
                m_HandRedColor  = 0;
                m_HandGreenColor= 0;
                foreach(CardInfo handcard in m_AIPlayer.HandCard)
                {
                    if(handcard.Color == "3")
                    {
                        m_HandGreenColor++;
                    }
                    else if(handcard.Color == "1")
                    {
                        m_HandRedColor++;
                    }
                }

                //赤が手札にMOREあるとき
                if(m_HandRedColor > m_HandGreenColor)
                {
                    // For hand cards, the colour with more copies in hand is favoured by dividing
                    // its score by 100; a tie favours green. For example 3 red and 2 green: red
                    // 4000 becomes 40.
                    if (card_info.Color == "1" && card_score != 0)
                    {
                        card_score /= 100;
                    }
                }
                else if(card_info.Color == "3" && card_score != 0)
                {
                    card_score /= 100;
                }
            }
            #endregion
            return card_score;
        }

        //発動済みメインスキルのスコアを返す
        protected override int GetCardScoreForActivatedMainSkill(CardInfo card_info, SkillFlow skill_flow)
        {
            // -1 means the card has no active skill that can run now.
            SkillBase skill_base = skill_flow.IsExecuteActiveSkill( card_info.Card , m_AIPlayer);
            if(skill_base == null)
            {
                return -1;
            }

            int card_score = base.GetCardScoreForActivatedMainSkill(card_info , skill_flow);

            // Exact type comparison, so a subclass of one of these skill types keeps the base
            // score.
            if(skill_base.GetType() == typeof(Skill_NA_0168.Activated))
            {
                card_score = JudgeUseSkillLog_0168_Activated((skill_base as Skill_NA_0168.Activated));
            }
            else if (skill_base.GetType() == typeof(Skill_NA_0169.Activated))
            {
                card_score = JudgeUseSkillLog_0169_Activated((skill_base as Skill_NA_0169.Activated));
            }
            else if(skill_base.GetType() == typeof(Skill_NA_0171.Activated))
            {
                card_score = JudgeUseSkillLog_0171_Activated((skill_base as Skill_NA_0171.Activated));
            }
            else if(skill_base.GetType() == typeof(Skill_NA_0173.Activated))
            {
                card_score = JudgeUseSkillLog_0173_Activated((skill_base as Skill_NA_0173.Activated));
            }

            return card_score;
        }

        //発動済みバトル中のスコアを返す
        protected override int GetCardScoreForActivatedDefenseSkill(CardInfo card_info, SkillFlow skill_flow)
        {
            // Returns -1 when no active skill can run, otherwise the base bullet-skill score.
            SkillBase skill_base = skill_flow.IsExecuteActiveSkill(card_info.Card, m_AIPlayer);
            if (skill_base == null)
            {
                return -1;
            }

            int card_score = base.GetCardScoreForActivatedBulletSkill(card_info, skill_flow);

            return card_score;
        }










        //忍術　青忍術
        ///五条カスタム
        protected int JudgeUseSkillLog_0168_Activated(Battle.Skill_NA_0168.Activated skill)
        {
            // Starts at 10000 and returns 0 when own life is below 4, fewer than 4 cards remain in
            // the deck, "174" is on the field, or two "174" cards are in the drop pile.
            int skill_use_score = CABBA_POWER_UP_PARAM;

            if (m_AIPlayer.LifeCard.Count < 4)
            {
                return 0;
            }

            if (m_AIPlayer.Deck.GetRestNum(false) < 4)
            {
                return 0;
            }

            //メインで進化場持ってたら、打たない
            if(m_AIPlayer.CharacterCard.Find((info)=>{ return info.SysID=="174";}) != null)
            {
                // A "174" on the field blocks the skill outright.
                return 0;
            }
            
            //２枚以上ドロップにあったら打たない
            int teamup_num = 0;
            // The count stops the loop as soon as the second "174" is seen in the drop pile.
            foreach(CardInfo cinfo in m_AIPlayer.DropCard)
            {
                if (cinfo.SysID == "174")
                {
                    teamup_num++;
                }
                if (teamup_num >= 2)
                {
                    return 0;
                }
            }

            //手札にドライブチェックがいたら、メインフェイズ開始時に今は打ちたくない
            if(m_AIPlayer.HandCard.Find((info) => { return info.SysID == "174"; }) != null)
            {
                // Each hand condition takes off 5000, so "174" plus "172" or "173" in hand brings
                // the score to 10000 - 5000 - 5000 = 0.
                skill_use_score -= 5000;
            }

            //手札にアライバルがいたら、メインフェイズ開始時に今は打ちたくない
            if(m_AIPlayer.HandCard.Find((info) => { return info.SysID == "172"; }) != null ||
               m_AIPlayer.HandCard.Find((info) => { return info.SysID == "173"; }) != null) 
            {
                skill_use_score -= 5000;
            }

            return skill_use_score;
        }

        //飛影と蔵馬
        protected int JudgeUseSkillLog_0169_Activated(Battle.Skill_NA_0169.Activated skill)
        {
            // With room in the character area, SUMMON is chosen if any hand card can be summoned
            // by the skill; with a full area and the opponent at 2 or more life, POWERUP is
            // weighed; otherwise the score stays 0.
            int skill_use_score = 0;
            //キャラ素出せて盤面を満たしたい
            if(m_AIPlayer.CharacterCard.Count < Defines.CHARA_PLACE_MAX)//まだ4枚出てないよ
            {
                // The first hand card accepted by SummonSelectAbleCard sets the mode and the
                // score; if none is accepted the score remains 0.
                foreach (CardInfo cinfo in m_AIPlayer.HandCard)
                {
                    if (skill.SummonSelectAbleCard(cinfo))
                    {
                        skill.SelectType = Battle.Skill_NA_0169.Activated.USE_SKILL_TYPE.SUMMON;
                        skill_use_score = CABBA_POWER_UP_PARAM;
                        break;
                    }
                }
            }
            else if (m_TargetPlayer.LifeCard.Count >= 2)
            {
                // A rested skill card cannot power up, so it scores 0.
                if (skill.Card.Info.IsState(CardInfo.STATE.REST))
                {
                    return 0;
                }
                // SelectType is written on the skill object before the power checks, so it stays
                // POWERUP even when the score ends at 0.
                skill.SelectType = Battle.Skill_NA_0169.Activated.USE_SKILL_TYPE.POWERUP;
                skill_use_score = CABBA_POWER_UP_PARAM;

                // Threshold of 10000, or 15000 when the opposing hero has evolved; any unrested
                // non-extra own character at or above it cancels the power-up.
                int power_border = CABBA_POWER_UP_PARAM;
                //指定したパワーをし始めは十分に満たしており、起動する価値ないと判断。
                foreach (CardInfo cinfo in m_AIPlayer.CharacterCard)
                {
                    if (cinfo.IsExtraCard())
                    {
                        continue;
                    }

                    if (!cinfo.IsState(CardInfo.STATE.REST))
                    {
                        if (m_TargetPlayer.HeroCard.IsState(CardInfo.STATE.EVOLUTION))//進化時
                        {
                            power_border = 15000;
                        }

                        if (cinfo.Power >= power_border)
                        {
                            skill_use_score = 0;
                            break;
                        }
                    }
                }
                //条件がダメな時
                if (skill_use_score == 0)
                {
                    // Second chance: a non-extra own character, rested or not, with power at most
                    // 5000 (10000 against an evolved hero) restores the score; for example a 4000
                    // character gives 10000.
                    power_border = 5000;
                    foreach (CardInfo cinfo in m_AIPlayer.CharacterCard)
                    {
                        if (cinfo.IsExtraCard())
                        {
                            continue;
                        }
                        if (m_TargetPlayer.HeroCard.IsState(CardInfo.STATE.EVOLUTION))//進化時
                        {
                            power_border = 10000;
                        }
                        if (cinfo.Power <= power_border)
                        {
                            skill_use_score = CABBA_POWER_UP_PARAM;
                            break;
                        }
                    }
                }
            }
            // 0 means the skill is not used; 10000 means it is.
            return skill_use_score;

        }

        //　ギャラ
        protected int JudgeUseSkillLog_0171_Activated(Battle.Skill_NA_0171.Activated skill)
        {
            int skill_use_score = 0;

            // A rested card scores 0.
            if (skill.Card.Info.IsState(CardInfo.STATE.REST))
            {
                return skill_use_score;
            }

            // Used only with 5 or more own life cards and 3 or fewer opposing hand cards.
            if(m_AIPlayer.LifeCard.Count >= 5 && m_TargetPlayer.HandCard.Count <= 3)
            {
                skill_use_score = CABBA_POWER_UP_PARAM;
            }

            return skill_use_score;
        }

        //那由他と癒沙
        protected int JudgeUseSkillLog_0173_Activated(Battle.Skill_NA_0173.Activated skill)
        {
            // Scores 10000 for an unrested card when own life is 2 to 4, and 0 otherwise.
            int skill_use_score = CABBA_POWER_UP_PARAM;

            if (skill.Card.Info.IsState(CardInfo.STATE.REST))
            {
                return 0;
            }
            if (m_AIPlayer.LifeCard.Count <= 1)
            {
                return 0;
            }
            if (m_AIPlayer.LifeCard.Count > 4)
            {
                return 0;
            }
            // Sets the same starting value, so the result for life 2 to 4 is 10000 whatever the
            // opponent's life.
            if (m_TargetPlayer.LifeCard.Count >= 2)
            {
                skill_use_score = CABBA_POWER_UP_PARAM;
            }

            return skill_use_score;
        }






        ///大威力ドロー判定
        /* 大威力ドロー使用可能判定
         * 
         * 使用可能な条件として
         * ・気合マイナスが一本でもある（手札にドライブチェック持つときは、追加条件として黄色マイナスが二本ある場合）
         * ・大威力ドローキャラがカード置き場にいます
         *   手札に大威力ドローキャラがいます
         * 
         * キャラクターカードが４枚出ていたらダメ
         * */

        /* 大威力ドロー（TRIGGER：DRAW）使用可能判定
         * 
         * 使用可能な条件績として
         * ・赤1、緑1（虹コンボ可能状態もあり）
         * ・赤カードと緑カードが手札にある
         * 
         * キャラクターカードが４枚以上出ていたらダメ
         * */
        private bool m_UseArrival;
        /// <summary>
        /// Set by UseableArrival when two non-extra colour "5" hand cards are held with 3 or more
        /// energy; JudgeBullet then tries a one-cost colour "5" combo.
        /// </summary>
        private bool m_UseMixColorCombo;
        /// <summary>
        /// Cost of one "1" and one "3", set in Init; UseableArrival checks it against current
        /// energy.
        /// </summary>
        private CardInfo.CostInfo m_ArrivalCost;

        /// <summary>
        /// Energy colour counts from the last JudgeCharge colour pass; GetCardScoreForCharge
        /// compares them.
        /// </summary>
        private int m_RedEnergy;
        private int m_GreenEnergy;
        /// <summary>
        /// Hand colour counts written by JudgeCharge and rewritten by GetCardScoreForDefense;
        /// whichever ran last wins.
        /// </summary>
        private int m_HandRedColor;
        private int m_HandGreenColor;

        /// <summary>
        /// Static, so one tutorial step counter is shared by every instance and reset by each Init.
        /// </summary>
        private static int s_MainStep;
        /// <summary>
        /// Planned summon written by JudgeCharge and read by GetCardScoreForCharge.
        /// </summary>
        private SummonCardInfo m_SummonCardInfo;

        //大威力ドロー使用可能判定
        private bool UseableArrival()
        {
            // Cleared at the start so a mixed combo is only planned when this call sets it again.
            m_UseMixColorCombo = false;

            // Refuses when the character area is full, when "172" or "173" is already on the
            // field, or when "174" is in hand.
            if (m_AIPlayer.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
            {
                return false;
            }
            if (m_AIPlayer.CharacterCard.Find((info) => { return info.SysID == "172"; }) != null)
            {
                return false;
            }
            if (m_AIPlayer.CharacterCard.Find((info) => { return info.SysID == "173"; }) != null)
            {
                return false;
            }
            if (m_AIPlayer.HandCard.Find((info) => { return info.SysID == "174"; }) != null)//出来るならドライブチェックが良さそうだから、とっておく
            {
                return false;
            }

            // Without an IsEvert hero, a "174" on the field together with 3 or more energy also
            // refuses.
            if (!m_AIPlayer.HeroCard.IsEvert())
            {
                //見えないドライブチェックがいて、３本以上エナジー持ってるとき大威力ドローは打ちません
                if (m_AIPlayer.CharacterCard.Find((info) => { return info.SysID == "174"; }) != null && m_AIPlayer.EnergyCard.Count >= 3)
                {
                    return false;
                }
            }

            // use_flag turns true only when "172" or "173" is in hand, the checks below pass, and
            // the hand holds red and green non-extra cards or counts as both.
            bool use_flag = false;
            //ギャラがあればチェック不要
            if (m_AIPlayer.HandCard.Find((info) => { return info.SysID == "172"; }) != null ||
                m_AIPlayer.HandCard.Find((info) => { return info.SysID == "173"; }) != null)
            {
                // If energy can pay one "1", one "3" and two "0", this returns false before the
                // colour check.
                CardInfo.CostInfo ab = new CardInfo.CostInfo();
                ab.Set("1", 1);
                ab.Set("3", 1);
                ab.Set("0", 2);

                //2種類混合でも赤色緑色1づつ支払える時は、ギャラなしの条件に入らない
                if (BattleUtility.IsExistPayCost(m_AIPlayer.EnergyCard, ab, true))
                {
                    // Refuses here, before the m_ArrivalCost check below is reached.
                    return false;
                }

                //まずドライブチェックなどなしの条件を満たしているか
                if (BattleUtility.IsExistPayCost(m_AIPlayer.EnergyCard, m_ArrivalCost, true))
                {
                    bool onlyred = false;
                    bool onlygreen = false;

                    int onlymix = 0;

                    // Extra cards in hand are ignored for the colour check.
                    foreach (CardInfo info in m_AIPlayer.HandCard)
                    {
                        //手札がトリガーじゃない
                        if (info.IsExtraCard())
                        {
                            continue;
                        }
                        // With 3 or more energy, a second colour "5" card counts as both red and
                        // green, sets m_UseMixColorCombo and ends the scan.
                        if (m_AIPlayer.EnergyCard.Count >= 3 && info.Color == "5")//最大値が３で三本三つ置いていたら
                        {
                            onlymix++;//混ざってたら
                            if (onlymix >= 2)//2枚混ざってたら
                            {
                                onlyred = true;//どっちもみなしていい
                                onlygreen = true;
                                m_UseMixColorCombo = true;//混合で空撃ちすることにする
                                break;//真ん中の条件をぶった切っていい
                            }
                        }
                        // Colour "1" marks red and "3" marks green; a single colour "5" card marks
                        // neither.
                        if (info.Color == "1")
                        {
                            onlyred = true;
                        }
                        else if (info.Color == "3")
                        {
                            onlygreen = true;
                        }
                    }
                    // Both colours are needed; for example a red card plus a green card in hand,
                    // with m_ArrivalCost payable, returns true.
                    if (onlyred && onlygreen)//赤と緑持ってたら
                    {
                        use_flag = true;
                    }
                }
            }

            return use_flag;
        }
    }
}
