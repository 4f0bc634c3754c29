/*
 * Drives a computer card-game opponent for a tutorial stage by overriding the judge-based standard
 * routine: each Judge method inspects m_AIPlayer and m_TargetPlayer, picks at most one card,
 * writes the choice into the PlayLogInfo passed in and returns true, or returns false. Choices
 * come from filtering candidate lists and sorting them with the GetCardScoreFor* overrides, so
 * changing a score changes which card a Judge method picks. The IsExecute* helpers return 0 or
 * 10000 and feed the activated-skill scores, while JudgeUseSkillOther dispatches on exact skill
 * type to the JudgeUseSkillLog_* helpers. Init must run before play because it sets the thresholds
 * and resets the static tutorial step that SetUpCommonTutorialDialog advances once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	//----------------------------------------------
	// チュートリアルで負けるように頭悪くする思考ルーチン.
	//----------------------------------------------
	public class ThinkingRoutineTutorial_Additional_Mission1 : ThinkingRoutineJudgeBasedStandard
	{
		//----------------------------------------------
		// 定数.
		//----------------------------------------------
		//=============================================
		// 所持カードIDリスト
		//=============================================
        protected List<string> SpecialCardSysIDList = new List<string>()
        {
            "147",
            "150",
            "138",
            "136",
            "137"
        };

		//----------------------------------------------
		/*!
		@brief		コンストラクタ
		*/
		public ThinkingRoutineTutorial_Additional_Mission1()
		{
		}

		
		//----------------------------------------------
		/*!
		@brief		初期化関数
		プレファブデリゲートに登録する初期化関数
		*/
		protected override void Init()
		{
			// The base initialisation runs first so that every value assigned below overrides
			// whatever the standard routine set; swapping the order would let the base values win.
			base.Init();

			//-----------------------------------------.
			// 設定.
			// ここから初めて調整する項目.
			ThinkingLevel_Charge			= THINKING_LEVEL.LEVEL4;	// チャージ思考レベル.

			// Minimum and maximum are both set to 3, so the mulligan low-cost border is a single
			// value.
			ThinkingParam_MulliganLowCostBorderMin = 3;	// マリガン境界値(最低).
			ThinkingParam_MulliganLowCostBorderMax = 3;	// マリガン境界値(最高).

			// With the charge level set to LEVEL4 above, JudgeCharge reads only EnergyMaxBorder
			// (12) of these three borders when deciding to charge.
			ThinkingParam_EnergyLowBorder = 6;	// エネルギー境界値(低).
			ThinkingParam_EnergyHighBorder = 10;	// エネルギー境界値(高).
			ThinkingParam_EnergyMaxBorder = 12;	// エネルギー境界値(最大).

			// Read by JudgeBullet when the hero is not IsEvert: with no combo played yet, an
			// attack adds a bullet card only when the hand holds at least 4 cards and the
			// character area at least 4.
			ThinkingParam_BulletHandCardBorder = 4;	// 予備カード境界値(手札).
			ThinkingParam_BulletCharacterCardBorder = 4;	// 予備カード境界値(キャラ場).

			// JudgeDefense replaces these with 1, 0 and 4 whenever the hero IsEvert, and it only
			// goes on to use the borders in that state.
			ThinkingParam_DefenseHandCardBorder = 4;	// 防御カード境界値(手札).
			ThinkingParam_DefenseCharacterCardBorder = 3;	// 防御カード境界値(キャラ場).
			ThinkingParam_DefenseLifeBorder = 3;	// 防御カード境界値(ライフ).

			// s_MainStep is static, so this reset is what restarts the tutorial dialog sequence on
			// each initialisation; without it a later battle would begin at END and never show the
			// first dialog.
			s_MainStep = 0;
		}

		/// <summary>
		/// Decides whether to put one hand card into energy and which one. The hand-size guard runs
		/// first, then the charge level picks the energy threshold; with LEVEL4 from Init it
		/// charges while fewer than 12 energy cards are held (11 charges, 12 does not). The chosen
		/// card has the lowest positive GetCardScoreForCharge score, so lowering a card's charge
		/// score makes it more likely to be charged, and a score of 0 or less keeps it in hand.
		/// </summary>
		protected override bool JudgeCharge(PlayLogInfo log)
		{
			// エネルギーカード枚数.
			int energy_card_num = m_AIPlayer.EnergyCard.Count;

			// チャージ思考レベルが低いほど子供っぽい発動をする.
			int borderLow = ThinkingParam_EnergyLowBorder;
			int borderHigh = ThinkingParam_EnergyHighBorder;
			int borderMax = ThinkingParam_EnergyMaxBorder;

			// エネルギーチャージ無し手札境界値以上なら発動する.
			int borderNoChargeHandCard = ThinkingParam_EnergyNoChargeHandCardBorder;

			// フラグ.
			bool doCharge = false;

			CardInfo chargeSelectCardInfo = null;

			// 条件以下の手札枚数なら発動しない.
			if (m_AIPlayer.HandCard.Count <= borderNoChargeHandCard)
			{
				// The no-charge border is the inherited value, not set in Init; a hand of exactly
				// that size also refuses to charge.
				return	false;
			}

			// 思考レベルによる発動判定.
			switch (ThinkingLevel_Charge)
			{
			// LEVEL1 never charges and LEVEL5 always charges once the hand guard has passed; a
			// level outside these five leaves doCharge false.
			case THINKING_LEVEL.LEVEL1:
				doCharge = false;
				break;
			case THINKING_LEVEL.LEVEL2:
				if (energy_card_num < borderLow)
				{
					doCharge = true;
				}
				else
				{
					doCharge = false;
				}
				break;
			case THINKING_LEVEL.LEVEL3:
				if (energy_card_num < borderHigh)
				{
					doCharge = true;
				}
				else
				{
					doCharge = false;
				}
				break;
			case THINKING_LEVEL.LEVEL4:
				if (energy_card_num < borderMax)
				{
					doCharge = true;
				}
				else
				{
					doCharge = false;
				}
				break;
			case THINKING_LEVEL.LEVEL5:
				doCharge = true;
				break;
			}

			// 発動判定OKなら、カードを選択する.
			if (doCharge)
			{
				// The hand is copied into a new list so RemoveAll below does not change
				// m_AIPlayer.HandCard itself.
				List<CardInfo> scoreList = new List<CardInfo>( m_AIPlayer.HandCard );

				List<CardInfo> cardList = new List<CardInfo>();
				scoreList.RemoveAll(
					(info) =>
					{
						return	GetCardScoreForCharge(info) <= 0;
					}
					);
				cardList.AddRange( scoreList );
				// Ascending sort, so the first element is the smallest positive score. Example:
				// scores 25, 800 and 3000 pick the card at 25, which may be one whose score was
				// divided by 100 in GetCardScoreForCharge.
				cardList.Sort(
					(x,y) =>
					{
						return	(GetCardScoreForCharge(x)).CompareTo(GetCardScoreForCharge(y));
					}
					);
				// Only the first element is taken; an empty list leaves chargeSelectCardInfo null
				// and the method returns false.
				foreach (CardInfo info in cardList)
				{
					chargeSelectCardInfo = info;
					break;
				}
			}

			if (chargeSelectCardInfo != null)
			{
				log.LogType = PlayLogInfo.TYPE.CHARGE;
				// The charge choice is recorded as a flag at the card's PosIndex rather than in
				// Param.
				log.SetFlag(chargeSelectCardInfo.PosIndex, true);
				return true;
			}

			return	false;
		}

		//----------------------------------------------
		// プレイヤー用手札プレイ判定.
		//----------------------------------------------
		protected override bool JudgeHandCard(PlayLogInfo log, SkillFlow skill_flow)
		{
			// Plays at most one hand card in the main phase: keeps cards whose cost can be paid,
			// drops Extra cards, PRESSURE cards and non-positive main scores, then takes the
			// highest main score, marks it SELECT and pays its cost.
			CardInfo mainSelectCardInfo = null;

			// キャラ4枚なら、手札をプレイしない.
			int numMax = 4;
			// Four cards in CharacterCard stop all hand play; while the hero IsEvert, a
			// GetCharacterCardCount of 2 or more stops it as well.
			if (m_AIPlayer.CharacterCard.Count >= numMax )
			{
				return	false;
			}

			// ダーク化時は、キャラ2枚以上なら、手札をプレイしない.
			if (m_AIPlayer.HeroCard.IsEvert())
			{
				int count = m_AIPlayer.GetCharacterCardCount();
				if (count>= 2)
				{
					return	false;
				}
			}

			// プレイ可能なカードリストに変換する.
			List<CardInfo> useCardList = GetCardListByUseableCard(m_AIPlayer.HandCard);

			// 使用基礎特大はプレイできない.
			useCardList.RemoveAll(
				(info) =>
				{
					// Extra cards are handled by JudgeUseSkillActivatedExtraMain, which keeps only
					// those.
					return	(info.IsExtraCard());
				}
				);
			
			// プレッシャー状態のキャラカードはプレイできない.
			useCardList.RemoveAll(
				(info) =>
				{
					return	(info.IsState(CardInfo.STATE.PRESSURE));
				}
				);
			// 得点で除外する.
			useCardList.RemoveAll(
				(info) =>
				{
					// Cards scoring 0 or below are dropped, so setting GetCardScoreForMain to 0,
					// as for SysID 147 and 144 under their conditions, is how a card is held back.
					return	GetCardScoreForMain(info) <= 0;
				}
				);
			// 得点でソート.
			useCardList.Sort(
				(x,y) =>
				{
					// The negated comparison sorts descending, so the highest main score is
					// played; the +100000 given to SpecialCardSysIDList entries lifts them by that
					// amount in this order.
					return -(GetCardScoreForMain(x)).CompareTo(GetCardScoreForMain(y));
				}
				);
			foreach (CardInfo info in useCardList)
			{
				mainSelectCardInfo = info;
				break;
			}

			if (mainSelectCardInfo != null)
			{
				// 発動する.
				log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
				// The log carries the chosen card's position and index, not the CardInfo
				// reference.
				log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)mainSelectCardInfo.Position;
				log.Param[(int)PlayLogInfo.PARAM.INDEX] = mainSelectCardInfo.PosIndex;

				// 選択.
				mainSelectCardInfo.SetState(CardInfo.STATE.SELECT, true);
				
				// 支払い.
				if (PayCardCost(log, mainSelectCardInfo) == false)
				{
					// If the cost cannot be paid, the log is reset to NONE with params and flags
					// cleared, so no half-filled selection is returned.
					log.LogType = PlayLogInfo.TYPE.NONE;
					log.ClearParam();
					log.ClearFlag();
					return	false;
				}
				return	true;
			}
			
			return	false;
		}
		
		//----------------------------------------------
		// 特殊基礎効果発動判定.
		//---------------------------------------------
		protected override bool JudgeUseSkillActivatedExtraMain(PlayLogInfo log, SkillFlow skill_flow)
		{
			// Plays an Extra card only when the hero is not IsEvert, the character area is below
			// Defines.CHARA_PLACE_MAX and no own character already has FIELD state; candidates
			// must be Extra and themselves in FIELD state, and the first in hand order is taken
			// without scoring.
			CardInfo mainSelectCardInfo = null;

			// ダーク化時するのは動かないのでやらない.
			if (m_AIPlayer.HeroCard.IsEvert())
			{
				return	false;
			}

			// キャラが4枚なら手札のカードをプレイしない.
			if (m_AIPlayer.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
			{
				return false;
			}

			// フィールドにすでにキャラがいたら使用しない.
			if (m_AIPlayer.CharacterCard.Find(
				(x) =>
				{
					// Any one own character in FIELD state blocks this method, so a further FIELD
					// card is not played through it while one is present.
					return x.IsState(CardInfo.STATE.FIELD);
				}
					) != null)
			{
				return false;
			}

			// プレイ可能なカードリストに変換する.
			List<CardInfo> useCardList = GetCardListByUseableCard(m_AIPlayer.HandCard);
			
			// 使用基礎特大以外はプレイできない.
			useCardList.RemoveAll(
				(info) =>
				{
					return	!(info.IsExtraCard());
				}
				);
			
			// フィールドキャラカードではないものはプレイできない.
			useCardList.RemoveAll(
				(info) =>
				{
					return	!(info.IsState(CardInfo.STATE.FIELD));
				}
				);
			foreach (CardInfo info in useCardList)
			{
				mainSelectCardInfo = info;
				break;
			}
			
			if (mainSelectCardInfo != null)
			{
				// 発動する.
				log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
				log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)mainSelectCardInfo.Position;
				log.Param[(int)PlayLogInfo.PARAM.INDEX] = mainSelectCardInfo.PosIndex;

				// 選択.
				mainSelectCardInfo.SetState(CardInfo.STATE.SELECT, true);
				
				// 支払い.
				if (PayCardCost(log, mainSelectCardInfo) == false)
				{
					log.LogType = PlayLogInfo.TYPE.NONE;
					log.ClearParam();
					log.ClearFlag();
					return	false;
				}
				return	true;
			}
			
			return	false;
		}
		
		//----------------------------------------------
		// 自分攻撃対象.
		//----------------------------------------------
		protected override bool JudgeBattle(PlayLogInfo log, SkillFlow skill_flow)
		{
			// 先行一ターン目は攻撃しない.
			if (m_StateInfo.Turn == 1)
			{
				return	false;
			}

			// Chooses one attacker and one target. Attackers are own characters plus the hero
			// filtered by GetCardListByAttackable; the outcome is logged as BATTLE_SELECT with
			// both cards' positions and indices.
			bool	isAttackSelected = false;

			CardInfo attackSelectCardInfo = null;
			CardInfo targetSelectCardInfo = null;

			// 使用可能キャラ.
			List<CardInfo> ownCharacterList = new List<CardInfo>();
			List<CardInfo> targetCharacterList = new List<CardInfo>();

			// 自分のリーダーとキャラは対象.
			ownCharacterList.AddRange(m_AIPlayer.CharacterCard);
			// The hero is added after the characters, so both lists end with the leader until the
			// sorts below reorder them.
			ownCharacterList.Add(m_AIPlayer.HeroCard);
			targetCharacterList.AddRange(m_TargetPlayer.CharacterCard);
			targetCharacterList.Add(m_TargetPlayer.HeroCard);

			// 攻撃宣言可能キャラリストに変換.
			List<CardInfo> attackCardList = GetCardListByAttackable(ownCharacterList);

			// ターゲットのリーダーカードを攻撃した時にゲームが終了するかフラグ.
			bool	isFinalAttack =		(attackCardList.Find
												(
													(info) =>
													{	return	IsFinalAttack(info, m_TargetPlayer.HeroCard);	}
												) != null);
			// When at least one attacker can end the game on the opposing hero, the routine
			// commits to that and considers no other target in this call.
			if (isFinalAttack)
			{	// 相手リーダーカードを攻撃した時にゲームが終了する場合、.
				// その攻撃を行う.

				// ターゲットカードを取得.
				CardInfo target_card_info = m_TargetPlayer.HeroCard;

				// ゲームに勝利するターゲットを含む攻撃だけに絞る.
				attackCardList.RemoveAll(
					(info) =>
					{
						return	!IsFinalAttack(info, target_card_info);
					}
					);
				// ソート.
				attackCardList.Sort(
					(x,y)=>
					{
						// Descending here, so the +50000 that GetCardScoreForAttack adds for the
						// leader's SysID raises it by that much among finishing attackers.
						return	-(GetCardScoreForAttack(x).CompareTo(GetCardScoreForAttack(y)));
					}
					);

				// 攻撃可能な条件の攻撃カードを探す.
				foreach (CardInfo info in attackCardList)
				{	
					// 攻撃可能なら、判定OK.
					if (target_card_info.IsAbleAttackTarget(m_AIPlayer, m_TargetPlayer, info))
					{
						attackSelectCardInfo = info;
						targetSelectCardInfo = target_card_info;
						isAttackSelected = true;
						break;
					}
				}
			}
			else
			{
				// 相手リーダーを倒さない場合.

				// ゲームには勝てない場合.
				// 得点の低い(役に立たない)所持カードを除外する.
				attackCardList.RemoveAll(
					(info) =>
					{
						// Outside a finishing attack, attackers scoring 0 or less never attack.
						return	GetCardScoreForAttack(info) <= 0;
					}
					);
				// ソート.
				attackCardList.Sort(
					(x,y)=>
					{
						// Ascending here, unlike the finishing branch: the lowest positive attack
						// score is tried first, so the leader's +50000 pushes it back. Example:
						// scores 3000 and 53000 try the 3000 card first.
						return	(GetCardScoreForAttack(x).CompareTo(GetCardScoreForAttack(y)));
					}
					);

				// 順位順処理.
				foreach (CardInfo attack_card_info in attackCardList)
				{
					// ターゲットカード取得.
					List<CardInfo> p_targetCardInfoList = GetCardListByTargetable(targetCharacterList, attack_card_info);
					
					// 用意したターゲットカードをソート.
					p_targetCardInfoList.Sort(
						(x,y)=>
						{
							// Targets are ordered by descending target score before filtering;
							// RemoveAll keeps the remaining order, so the best-scored surviving
							// target is tried first.
							return	-(GetCardScoreForTarget(x).CompareTo(GetCardScoreForTarget(y)));
						}
						);
					
					// 自分のATKが相手のATK(BP)未満なら除外.
					p_targetCardInfoList.RemoveAll(
						(target) =>
						{
							// A target is dropped only when its Power is strictly greater; equal
							// Power stays. Example: a 5000 attacker keeps a 5000 target and drops
							// a 6000 one.
							return	target.Power > attack_card_info.Power;
						}
						);
						

						//! 攻撃に対して行う条件判断.
						if (attack_card_info.IsOwnLifeStrikeSkill())
						{
							// ターゲットの中にコスト３以上がいたら、リーダーとコスト３未満のキャラは除外.
							if (p_targetCardInfoList.Find(
								(target) =>
								{
									// For attackers with IsOwnLifeStrikeSkill: if any remaining
									// target costs 3 or more, non-leader targets under cost 3 are
									// removed and the leader stays; otherwise, if the leader is
									// present, only the leader remains; with neither, the list is
									// unchanged.
									return	target.Cost >= 3;
								}
									) != null)
							{
								p_targetCardInfoList.RemoveAll(
									(target) =>
									{
										return	(target.Cost < 3 && !target.IsLeaderCard());
									}
									);
							}
							else if (p_targetCardInfoList.Find(
								(target) =>
								{
									return	(target.IsLeaderCard());
								}
									) != null)
							{
								// コスト3以上がいなかったら、リーダー以外は除外.
								p_targetCardInfoList.RemoveAll(
									(target) =>
									{
										return	(!target.IsLeaderCard());
									}
									);
							}
						}
						else if (m_AIPlayer.HeroCard.IsEvert())
						{
							// ターゲットの中にリーダーがいたら、リーダー以外は除外.
							if (p_targetCardInfoList.Find(
								(target) =>
								{
									// While the own hero IsEvert and the attacker lacks that
									// skill, a reachable leader becomes the only target.
									return	(target.IsLeaderCard());
								}
									) != null)
							{
								p_targetCardInfoList.RemoveAll(
									(target) =>
									{
										return	(!target.IsLeaderCard());
									}
									);
							}
						}

						// 攻撃可能な条件の攻撃カードを探す.
						foreach (CardInfo target_card_info in p_targetCardInfoList)
						{
							// 攻撃可能なら、判定OK.
							if (target_card_info.IsAbleAttackTarget(m_AIPlayer, m_TargetPlayer, attack_card_info))
							{
								attackSelectCardInfo = attack_card_info;
								targetSelectCardInfo = target_card_info;
								isAttackSelected = true;
								break;
							}
						}

						// Stops at the first attacker that found a legal target; otherwise the
						// next attacker in score order is tried.
						if (isAttackSelected)
						{
							break;
						}
				}
			}			

			// The chosen pair is written to the log under the four attack and target position and
			// index params.
			if (attackSelectCardInfo != null && targetSelectCardInfo != null)
			{
				// 攻撃可能なら、判定OK.
				if (targetSelectCardInfo.IsAbleAttackTarget(m_AIPlayer, m_TargetPlayer, attackSelectCardInfo))
				{
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[(int)PlayLogInfo.PARAM.ATTACK_SELECT_POSITION] = (int)attackSelectCardInfo.Position;
					log.Param[(int)PlayLogInfo.PARAM.ATTACK_SELECT_INDEX] = attackSelectCardInfo.PosIndex;
					log.Param[(int)PlayLogInfo.PARAM.TARGET_SELECT_POSITION] = (int)targetSelectCardInfo.Position;
					log.Param[(int)PlayLogInfo.PARAM.TARGET_SELECT_INDEX] = targetSelectCardInfo.PosIndex;
					return	true;
				}
			}

			return	false;
		}

		//----------------------------------------------
		// 自分攻撃時の手札予備カードプレイ判定.
		//----------------------------------------------
		protected override bool JudgeBullet(PlayLogInfo log, SkillFlow skill_flow)
		{
			// Runs while the AI attacks and may add a bullet (combo) card. combatTrickCardBorder
			// is a margin: no card is added once own power reaches target power plus this margin,
			// so a larger margin keeps the routine adding. All three borders start at 0 and are
			// set by the branch below.
			int handCardBorder = 0;
			int characterCardBorder = 0;
			int combatTrickCardBorder = 0;

			// ダーク化時.
			if (m_AIPlayer.HeroCard.IsEvert())
			{
				int num = 0;

				// num counts own characters not in REST whose Power is at least the opposing
				// hero's Power.
				for (int i = 0; i < m_AIPlayer.CharacterCard.Count; i++)
				{
					if (!(m_AIPlayer.CharacterCard[i].IsState(CardInfo.STATE.REST)))
					{
						if (m_AIPlayer.CharacterCard[i].Power >= m_TargetPlayer.HeroCard.Power)
						{
							num++;
						}
					}
				}

				bool isLeaderTarget = false;
				if (m_AIPlayer.TargetCard != null)
				{
					isLeaderTarget = (m_AIPlayer.TargetCard==m_TargetPlayer.HeroCard );
				}

				// Margins by num: 4 gives 10000, 1 to 3 give 20000, 0 gives 100000, and any other
				// count leaves 0. Example: with num 0, own 15000 against 10000 needs 15000 >=
				// 110000, which fails, so the routine keeps adding.
				switch (num)
				{
					case 4:
					combatTrickCardBorder = 10000;
					break;
					case 1:
					case 2:
					case 3:
					combatTrickCardBorder = 20000;
					break;
					case 0:
					combatTrickCardBorder = 100000;
					break;
				}

				// リーダー攻撃以外では、コンバットトリックをしない.
				if (isLeaderTarget == false)
				{
					// When the current target is not the opposing hero, or no target is set, the
					// margin becomes 10000 whatever num gave.
					combatTrickCardBorder = 10000;
				}
			}
			else
			{
				// 通常時.
				handCardBorder = ThinkingParam_BulletHandCardBorder;
				// Normal play uses the Init parameters (4 and 4) and no margin, so any lead at all
				// stops further cards.
				characterCardBorder = ThinkingParam_BulletCharacterCardBorder;
				combatTrickCardBorder = 0;
			}


			CardInfo bulletSelectCardInfo = null;

			CardInfo attackCardInfo = m_AIPlayer.AttackCard;
			CardInfo targetCardInfo = m_AIPlayer.TargetCard;
			
			// Combo power already committed by each side is added to the base Power;
			// GetAssumedComboPower adds what the opponent might still add and is used only when
			// the attack would end the game.
			int ownComboPower = GetComboPower(m_AIPlayer.BulletCard);	// 自分のコンボパワー.
			int targetComboPower = GetComboPower(m_TargetPlayer.BulletCard);	// コンボパワー.

			int ownPower = attackCardInfo.Power + ownComboPower;	// 攻撃側のパワー(威力?).
			int targetPower = targetCardInfo.Power + targetComboPower;
			 
			//! 特大BP処理を行う.
			int assumedTargetPower = GetAssumedComboPower(m_TargetPlayer, attackCardInfo, targetCardInfo) + targetPower;

			// ゲームを終了させるかどうか.
			bool isFinalAttack = IsFinalAttack(attackCardInfo, targetCardInfo);
			
			//! ゲームを終了させるかどうか.
			// ゲーム終了時は、相手の予測コンボパワーを考慮する.
			if (isFinalAttack)
			{
				// For a finishing attack the opponent's possible extra power counts, so more cards
				// are committed to make sure of it.
				targetPower = assumedTargetPower;
			}
			
			// 自分のパワーが相手より十分強いなら、処理しない.
			if (ownPower >= (targetPower + combatTrickCardBorder))
			{
				// Example in normal play: own 12000 against target 10000 with margin 0 returns
				// false without touching the log.
				return	false;
			}

			bool flag = false;
			
			// 自分がまだコンバットトリックを場に出していないなら、
			// コンバットトリックを場に出す必要がある.
			if (ownComboPower == 0)
			{
				// With no combo yet, a first bullet needs IsEvert, or both hand and character
				// borders met, or a finishing attack; once a combo exists (ownComboPower above 0)
				// further cards are considered whatever flag says.
				if (m_AIPlayer.HeroCard.IsEvert())
				{
					flag = true;
				}
				else if (m_AIPlayer.HandCard.Count >= handCardBorder
				 && m_AIPlayer.CharacterCard.Count >= characterCardBorder)
				{
					flag = true;
				}

				if (isFinalAttack)
				{
					flag = true;
				}
			}

			if (flag || ownComboPower > 0)
			{
				// プレイ可能なカードリストに変換する.
				List<CardInfo> useCardList = new List<CardInfo>();
				useCardList.AddRange(m_AIPlayer.HandCard);
				useCardList.AddRange(m_AIPlayer.CharacterCard);

				// 予備カードにできないカードを除外.
				useCardList.RemoveAll(
					(info) =>
					{
						// Candidates come from hand and character area, kept only if
						// IsPossibleBullet accepts them for the current attacker and target.
						return	!( info.IsPossibleBullet(m_AIPlayer, attackCardInfo, targetCardInfo ));
					}
					);
				// 使用基礎特大はプレイできない.
				useCardList.RemoveAll(
					(info) =>
					{
						return	(info.IsExtraCard());
					}
					);
				
				// 得点で除外する.
				if (isFinalAttack == false)
				{
					useCardList.RemoveAll(
						(info) =>
						{
							// The score filter is skipped for finishing attacks, so any possible
							// bullet card may be spent.
							return	GetCardScoreForBullet(info) <= 0;
						}
						);
				}

				// 得点でソート.
				useCardList.Sort(
					(x,y)=>
					{
						// Ascending, so the lowest bullet score is spent first and higher-scored
						// cards are kept.
						return	(GetCardScoreForBullet(x).CompareTo(GetCardScoreForBullet(y)));
					}
					);

				//! このターン中に(自分の出すターン)、 このBP上限より相手が大きくなる場合は、除外する.

				int sub_pw = targetPower - ( ownPower + GetComboPower(useCardList) );
				
				// 不足分の追加.
				if (sub_pw > 0)
				{
					// 追加で出すBPがないため、今回のターンはこれ以上にならないと判定されてる.
					return	false;
				}

				// The shortfall check above compares target power with own power plus the combo
				// power of every candidate; if even all of them fall short (sub_pw above 0)
				// nothing is played. Example: target 20000, own 12000 and candidates worth 5000
				// leave 3000 short, so false. The margin is not part of this check.
				foreach (CardInfo info in useCardList)
				{
					// 使用可能なら、判定OK.
					if (info.IsPossibleBullet(m_AIPlayer, attackCardInfo, targetCardInfo))
					{
						// The first candidate in sorted order that still passes IsPossibleBullet
						// is chosen.
						bulletSelectCardInfo = info;
						break;
					}
				}
			}

				

			if (bulletSelectCardInfo != null)
			{
				//---------------
				// 発動する.
				log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
				log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)bulletSelectCardInfo.Position;
				log.Param[(int)PlayLogInfo.PARAM.INDEX] = bulletSelectCardInfo.PosIndex;

				// 支払い.
				if (PayComboCost(log, bulletSelectCardInfo) == false)
				{
					// A failed PayComboCost resets the log to NONE and clears it before returning
					// false.
					log.LogType = PlayLogInfo.TYPE.NONE;
					log.ClearParam();
					log.ClearFlag();
					return	false;
				}
				return	true;
			}
			
			return	false;
		}

		//----------------------------------------------
		// 相手攻撃に対しての防御判定.
		//----------------------------------------------
		protected override bool JudgeDefense(PlayLogInfo log, SkillFlow skill_flow)
		{
			// Runs while the opponent attacks and may add a defensive bullet card. The IsEvert
			// branch sets the borders to 1, 0 and 4; since the method returns false for any hero
			// not IsEvert before they are read, those are the values that take effect.
			int handCardBorder = ThinkingParam_DefenseHandCardBorder;
			int characterCardBorder = ThinkingParam_DefenseCharacterCardBorder;
			int lifeBorder = ThinkingParam_DefenseLifeBorder;

			if (m_AIPlayer.HeroCard.IsEvert())
			{
				handCardBorder = 1;
				characterCardBorder = 0;
				lifeBorder = 4;
			}
			else
			{

				handCardBorder = ThinkingParam_DefenseHandCardBorder;
				characterCardBorder = ThinkingParam_DefenseCharacterCardBorder;
				lifeBorder = ThinkingParam_DefenseLifeBorder;

			}

			// Without an opposing attacker and target there is nothing to defend.
			if( m_TargetPlayer.AttackCard == null)
			{
				return	false;
			}
			if( m_TargetPlayer.TargetCard == null)
			{
				return	false;
			}

			CardInfo bulletSelectCardInfo = null;
			
			CardInfo attackCardInfo = m_TargetPlayer.AttackCard;
			CardInfo targetCardInfo = m_TargetPlayer.TargetCard;
			
			int attackComboPower = GetComboPower(m_TargetPlayer.BulletCard);	// 攻撃側のコンボパワー.
			int targetComboPower = GetComboPower(m_AIPlayer.BulletCard);	// ターゲット側のコンボパワー.

			// Roles mirror JudgeBullet: the opponent's combos raise attackPower, the AI's combos
			// raise targetPower, and assumedTargetPower adds what the AI could still add.
			int attackPower = attackCardInfo.Power + attackComboPower;		// 攻撃側のパワー.
			int targetPower = targetCardInfo.Power + targetComboPower;					// ターゲット側のパワー.
			
			//! 特大BP処理を行う.

			int assumedTargetPower = GetAssumedComboPower(m_AIPlayer, attackCardInfo, targetCardInfo) + targetPower;
			
			// ゲームを終了させるかどうか.
			bool isDeadlyAttack = IsDeadlyAttack(attackCardInfo, targetCardInfo );
			
			// ダーク化時以外は、防御BPはやらない.
			if (m_AIPlayer.HeroCard.IsEvert() == false)
			{
				return	false;
			}

			// 自分の方が既に強いならやらない.
			if (targetPower > attackPower)
			{
				// Defence stops only if the AI is strictly stronger; equal power goes on to the
				// checks below.
				return	false;
			}
			
			// 避ける必要がある条件かどうか.
			bool flag = false;
			
			// 使用可能かどうか.
			if (targetComboPower == 0)
			{
				// With characterCardBorder 0 in effect, this condition holds for any character
				// count, so flag becomes true whenever no combo has been played yet.
				if ( m_AIPlayer.HandCard.Count >= handCardBorder
				  || m_AIPlayer.CharacterCard.Count >= characterCardBorder )
				{
					flag = true;
				}

				// キャラの数が少ない場合は、防御を行う.
				if (m_AIPlayer.CharacterCard.Count <= characterCardBorder
					&& targetCardInfo.IsBattleCard())
				{
					flag = true;
				}

				// リーダー攻撃時、ライフが少ないか.
				if (m_AIPlayer.LifeCard.Count <= lifeBorder && targetCardInfo.IsLeaderCard() )
				{
					flag = true;
				}


				if (isDeadlyAttack)
				{
					flag = true;
				}

				// Overrides every earlier reason: if the attacker already matches or exceeds even
				// the AI's assumed maximum, defending is abandoned. Example: attack 20000 against
				// assumed 18000 sets flag false.
				if (attackPower >= assumedTargetPower)
				{
					flag = false;
				}
			}
			
			// An existing defensive combo (targetComboPower above 0) keeps adding cards even when
			// flag is false.
			if (flag || targetComboPower > 0)
			{
				// プレイ可能なカードリストに変換する.
				List<CardInfo> useCardList = new List<CardInfo>();
				useCardList.AddRange(m_AIPlayer.HandCard);
				useCardList.AddRange(m_AIPlayer.CharacterCard);

				// 予備カードにできないカードを除外.
				useCardList.RemoveAll(
					(info) =>
					{
						return	!(info.IsPossibleBullet(m_AIPlayer, attackCardInfo, targetCardInfo ));
					}
					);
				
				// 得点で除外する.
				if (isDeadlyAttack == false)
				{
					// Unless the attack is deadly, cards scoring 0 or less and every SysID in
					// SpecialCardSysIDList are kept out of defence; a deadly attack may spend
					// them.
					useCardList.RemoveAll(
						(info) =>
						{
							return	GetCardScoreForDefense(info) <= 0;
						}
						);

					// このカードをBPで使わない
					{
						// RemoveAll runs inside each iteration and reads SpecialCardSysIDList[i]
						// then, so each pass removes the cards of one listed SysID.
						for(int i = 0; i < SpecialCardSysIDList.Count; i++)
						{
							// 指定カードを除外する.
							useCardList.RemoveAll(
								(info) =>
								{
									return	((info.SysID ==SpecialCardSysIDList[i]) );
								}
								);
						}
					}
				}

				// 得点でソート.
				useCardList.Sort(
					(x,y)=>
					{
						// Ascending, so the lowest defence score is spent first.
						return	(GetCardScoreForDefense(x).CompareTo(GetCardScoreForDefense(y)));
					}
					);

				//! このターン中に(相手の出すターン)、 このBP上限に自分が届かない場合は、除外する.
				//! 防御の場合は、ゲームは終了しない.
				int sub_pw = attackPower - ( targetPower + GetComboPower(useCardList) );

				// 不足分の追加
				if (sub_pw >= 0)
				{
					// 今から追加で出すBPがないため、今回のターンはこれ以上にならないと判定されてる.
					return	false;
				}

				// The shortfall check above returns when attackPower still reaches or exceeds
				// targetPower plus every candidate's combo power; a tie counts against the
				// defender. Example: attack 15000, target 10000 and candidates worth 5000 give 0,
				// so false.
				foreach (CardInfo info in useCardList)
				{
					// 使用可能なら、判定OK.
					if (info.IsPossibleBullet(m_AIPlayer, attackCardInfo, targetCardInfo))
					{
						bulletSelectCardInfo = info;
						break;
					}
				}
			}

			if (bulletSelectCardInfo != null)
			{
				//---------------
				// 発動する.
				log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
				log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)bulletSelectCardInfo.Position;
				log.Param[(int)PlayLogInfo.PARAM.INDEX] = bulletSelectCardInfo.PosIndex;

				// 支払い.
				if (PayComboCost(log, bulletSelectCardInfo) == false)
				{
					log.LogType = PlayLogInfo.TYPE.NONE;
					log.ClearParam();
					log.ClearFlag();
					return	false;
				}
				return	true;
			}
			return	false;
		}

		//----------------------------------------------
		// 反撃系基礎アビリティ発動判定.
		//---------------------------------------------
		protected override bool JudgeUseSkillCounterAttack(PlayLogInfo log, SkillFlow skill_flow)
		{
			// Counter-attack skills use the standard routine's decision unchanged.
			return	base.JudgeUseSkillCounterAttack(log, skill_flow);
		}

		//----------------------------------------------
		// 反撃系基礎アビリティ発動判定(場で出るやつだけ発動する)
		// ※PhaseCoutner を使うスキルのタイミングで出すので、リザーブの判定を貫通する.
		//--------------------------------------------- 
		protected override bool JudgeUseSkillCounterPlace(PlayLogInfo log, SkillFlow skill_flow)
		{
			// 自分のキャラと手札のカードを対象.
			List<CardInfo> ownCardInfoList = new List<CardInfo>();
			// Candidates are own hand, character area and hero; only executable COUNTER skills
			// whose counter type is APPEAR survive the filters below.
			ownCardInfoList.AddRange(m_AIPlayer.HandCard);
			ownCardInfoList.AddRange(m_AIPlayer.CharacterCard);
			ownCardInfoList.Add(m_AIPlayer.HeroCard);

			// リソースからプレイ可能な効果カードをリストにする.
			List<CardInfo> skillCardInfoList = GetCardListByExecutableSkillType(ownCardInfoList, skill_flow, new SKILL_TYPE[]{ SKILL_TYPE.COUNTER });

			// 場に出たときだけじゃないと除外.
			skillCardInfoList.RemoveAll((info) =>
			{	return	!(info.IsOwnCounterSkill(DefaultCounterBase.COUNTER_TYPE.APPEAR));	});

			CardInfo mainSelectCardInfo = null;

			if (skillCardInfoList.Count <= 0)
			{
				return	false;
			}

			//----------------------------
			// 限定発動.
			bool flag = false;
			// The trigger depends on the SysID of the last card in the opponent's CharacterCard
			// list; only the SysIDs listed in the switch enable the counter.
			int index = m_TargetPlayer.CharacterCard.Count - 1;
			switch (m_TargetPlayer.CharacterCard[index].SysID)
			{
			case "50":	// 黄金チーム💛
			case "52":	// 神龍
			case "129":	// トランクス
			case "140":	// ブルマ
			case "148":	// 悟空[GC]
			case "177":	// 天狗仙人真覚[狗]
			case "132":	// 天狗仙人真覚[天]
			case "130":	// 天狗仙人真覚[人]
			case "133":	// 天狗仙人真覚[覚]
			case "145":	// チチ
			case "144":	// カナッサ
			case "182":	// ギネ
				flag = true;
				break;
			}

			//----------------------------

			if (flag)
			{
				// 得点が高い効果発動カードを選択する.
				skillCardInfoList.Sort( (x,y)
												=>
					{	return	GetCardScore(x).CompareTo( GetCardScore(y) ); }
				);
				// 得点で発動する.
				foreach (CardInfo info in skillCardInfoList)
				{
					// Sorted ascending by GetCardScore, so the lowest-scored counter card is used.
					mainSelectCardInfo = info;
					break;
				}

			}

			
			// 判定終了.
			if ( mainSelectCardInfo != null
			  && mainSelectCardInfo.IsOwnCounterSkill(DefaultCounterBase.COUNTER_TYPE.APPEAR) )
			{
				//---------------
				// 発動する.
				log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
				// EXEC is set to 1 to record that the counter is carried out, next to the chosen
				// card's position and index.
				log.Param[(int)PhaseBase.CounterSkillFlow.LOG_SKILL_EXEC.EXEC] = 1;	// 発動する
				log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)mainSelectCardInfo.Position;
				log.Param[(int)PlayLogInfo.PARAM.INDEX] = mainSelectCardInfo.PosIndex;

				// 支払い.
				if (PayCardCost(log, mainSelectCardInfo) == false)
				{
					log.LogType = PlayLogInfo.TYPE.NONE;
					log.ClearParam();
					log.ClearFlag();
					return	false;
				}
				return	true;
			}
			
			return	false;
		}


		//----------------------------------------------
		// 任意発動系基礎アビリティ発動判定.
		//----------------------------------------------
		protected override bool JudgeUseSkillOther(PlayLogInfo log, SkillBase skill)
		{

			// 手札で使う.
			if (skill.GetType() == typeof(Skill_NA_0136.Activated))
			{
				Skill_NA_0136.Activated p_skill = skill as Skill_NA_0136.Activated;
				return	JudgeUseSkillLog_0136_Activated(log, p_skill);
			}
			// 手札で使う.
			if (skill.GetType() == typeof(Skill_NA_0146.Activated))
			{
				Skill_NA_0146.Activated p_skill = skill as Skill_NA_0146.Activated;
				return	JudgeUseSkillLog_0146_Activated(log, p_skill);
			}
			if (skill.GetType() == typeof(Skill_NA_0149.Activated))
			{
				Skill_NA_0149.Activated p_skill = skill as Skill_NA_0149.Activated;
				return	JudgeUseSkillLog_0149_Activated(log, p_skill);
			}
			if (skill.GetType() == typeof(Skill_NA_0125.ExtraActivated))
			{
				Skill_NA_0125.ExtraActivated p_skill = skill as Skill_NA_0125.ExtraActivated;
				return	JudgeUseSkillLog_0125_Activated(log, p_skill);
			}
			if (skill.GetType() == typeof(Skill_NA_0140.Activated))
			{
				Skill_NA_0140.Activated p_skill = skill as Skill_NA_0140.Activated;
				return	JudgeUseSkillLog_0140_Activated(log, p_skill);
			}
			if (skill.GetType() == typeof(Skill_NA_0141.Activated))
			{
				Skill_NA_0141.Activated p_skill = skill as Skill_NA_0141.Activated;
				return	JudgeUseSkillLog_0141_Activated(log, p_skill);
			}
			if (skill.GetType() == typeof(Skill_NA_0142.Activated))
			{
				Skill_NA_0142.Activated p_skill = skill as Skill_NA_0142.Activated;
				return	JudgeUseSkillLog_0142_Activated(log, p_skill);
			}
			if (skill.GetType() == typeof(Skill_NA_0134.Activated))
			{
				Skill_NA_0134.Activated p_skill = skill as Skill_NA_0134.Activated;
				return	JudgeUseSkillLog_0134_Activated(log, p_skill);
			}
			if (skill.GetType() == typeof(Skill_NA_0135.Activated))
			{
				Skill_NA_0135.Activated p_skill = skill as Skill_NA_0135.Activated;
				return	JudgeUseSkillLog_0135_Activated(log, p_skill);
			}
			if (skill.GetType() == typeof(Skill_NA_0150.Activated))
			{
				Skill_NA_0150.Activated p_skill = skill as Skill_NA_0150.Activated;
				return	JudgeUseSkillLog_0150_Activated(log, p_skill);
			}
			// Reached for any skill whose exact runtime type is not one of the ten checked above;
			// GetType() equality means subclasses of those classes also end up here.
			return	base.JudgeUseSkillOther(log, skill);
		}

		//----------------------------------------------
		// カードの得点計算ロジック（基礎）
		//----------------------------------------------
		protected override int GetCardScore(CardInfo card_info)
		{
			// Returns the standard base score unchanged; GetCardScoreForBullet and
			// JudgeUseSkillCounterPlace call this method directly.
			int score = base.GetCardScore(card_info);

			return	score;
		}

		//----------------------------------------------
		// チャージ時の得点計算ロジック
		// 得点順でチャージする.
		//----------------------------------------------
		protected override int GetCardScoreForCharge(CardInfo card_info)
		{
			// JudgeCharge charges the lowest positive score, so this method steers charging by
			// shrinking scores, and a result of 0 or less keeps the card in hand.
			int score = base.GetCardScoreForCharge(card_info);


			{	
				// このカードは使わない
				if (SpecialCardSysIDList.Find(
					(sys_id)
					=>
					{	return (sys_id == card_info.SysID);}
					) != null)
				{
					// SpecialCardSysIDList cards are set to 0 and so never charged; the division
					// below leaves 0 unchanged.
					score = 0;	
				}
			}

			switch (card_info.SysID)
			{
				case "139":	// 悟飯
					// SysID 139 gains 2000, placing it later in JudgeCharge's ascending order so
					// lower-scored cards are charged before it.
					score += 2000;
					break;
			}

			// 色別のエネルギー枚数で、チャージするカードの得点を下げる.
			int greenCnt = 0;
			int blueCnt = 0;

			// Counts energy already held with Color "3" in greenCnt and Color "4" in blueCnt.
			for (int i = 0; i < m_AIPlayer.EnergyCard.Count; i++)
			{
				switch(m_AIPlayer.EnergyCard[i].Color)
				{
					case "3":
					greenCnt++;
					break;
					case "4":
					blueCnt++;
					break;
				}
			}

			// Exactly one division applies: with greenCnt 2 or less, Color "3" cards are divided
			// by 100; otherwise with blueCnt 0, Color "4" cards; otherwise Color "3" again.
			// Integer division turns 2500 into 25, while 60 becomes 0 and is then no longer
			// charged.
			if (greenCnt <= 2)
			{
				if (card_info.Color == "3" && score != 0)
				{
					score /= 100;
				}
			}
			else if(blueCnt == 0)
			{
				if (card_info.Color == "4" && score != 0)
				{
					score /= 100;
				}
			}
			else if (card_info.Color == "3" && score != 0)
			{
				score /= 100;
			}

			return	score;
		}

		
		//----------------------------------------------
		// メインフェイズの得点計算ロジック
		//----------------------------------------------
		protected override int GetCardScoreForMain(CardInfo card_info)
		{
			// JudgeHandCard plays the highest positive result, so large additions push a card
			// forward and 0 or less holds it back.
			int score = base.GetCardScoreForMain(card_info);




			{	// 得点を増やす.
				if (SpecialCardSysIDList.Find(
					(sys_id)
						=>
						{ return (sys_id == card_info.SysID); }
								) != null)
				{
					// Every SpecialCardSysIDList entry gains 100000 first; the SysID cases below
					// may add more or overwrite the score with 0.
					score += 100000;	// 得点を高めにしてリザーブ.
				}
			}

			switch (card_info.SysID)
			{
			// ベジット
			case "138":
				// 手札に「悟空」 または「贄」 がなけれ出さないようにする.
				if (m_AIPlayer.HandCard.Find(
						(info) =>
						{
						// SysID 138 depends on SysID 136 or 137 being in hand: without one it nets
						// base minus 20000 (base 5000 gives -15000, so it is not played), with one
						// it nets base plus 200000.
						return (info.SysID == "136" || info.SysID == "137");
						}
						) == null)
				{
					score -= 120000;	// 出さない
				}
				else
				{
						score+= 100000;	// 出して

				}
				break;
					// 1ブロリー
			case "147":
								// ライフが4枚以下なら出さない.
								if (m_AIPlayer.LifeCard.Count <= 4)
								{
									// For SysID 147, 4 or fewer life cards or a 147 already in the
									// character area replace the score with 0, discarding the
									// 100000 bonus.
									score = 0;	// 出さない.
								}

				// ブロリーが既に場に出ていたら出さない.
				if (m_AIPlayer.CharacterCard.Find(
						(info) =>
						{
							return (info.SysID == "147");
						}
						) != null)
					{
						score = 0;	// 出さない
					}

					break;
			// 青年悟飯.
			case "145":

				// 相手が2コスト以下でレストしてたら、出す.
				if (m_TargetPlayer.CharacterCard.Find(
						(x) =>
						{
							// SysID 145 gets +10000 only if some opposing character is in REST
							// with Cost 2 or less; otherwise its score is 0.
							return (x.IsState(CardInfo.STATE.REST) && x.Cost <= 2);
						}
						) != null)
				{
					score += 10000;
				}
				else
				{
					score = 0;
				}
				break;
			case "144":
				// カナッサは山札が足りないと出ない仕様.
				if (m_AIPlayer.Deck.GetRestNum() < 5)
				{
					// SysID 144 is held back when fewer than 5 cards remain in the deck.
					score = 0;
				}
				break;
			}

			return	score;
		}

		//----------------------------------------------
		// アタックフェイズの得点計算ロジック
		//----------------------------------------------
		protected override int GetCardScoreForAttack(CardInfo card_info)
		{
			int score = base.GetCardScoreForAttack(card_info);

			// リーダーでの攻撃なら得点を高く.
			if (card_info.SysID == m_AIPlayer.HeroCard.SysID)
			{	
				// The bonus matches by SysID, so any card sharing the hero's SysID gets it, not
				// only the hero card itself.
				score += 50000;
			}

			return	score;
		}

		//----------------------------------------------
		// バレットフェイズの得点計算ロジック
		//----------------------------------------------
		protected override int GetCardScoreForBullet(CardInfo card_info)
		{
			// Starts from GetCardScore rather than the base bullet score, then applies SysID rules
			// and a power cap; JudgeBullet spends the lowest positive result first and drops 0.
			int score = 0;

										// 基礎得点の取得.
			score = GetCardScore(card_info);

			switch (card_info.SysID)
			{
			case "147":
				// 悟空、ベジータ、ブロリー、ベジットならブロリーを出す.
				if (m_AIPlayer.CharacterCard.Find((x) =>
				{
					// SysID 147 keeps its score only if the character area holds SysID 147, 136,
					// 137, 138 or 146; SysID 138 only if it holds 138, 136 or 137; SysID 136 and
					// 137 are never spent as bullets.
					return (x.SysID == "147" || x.SysID == "136" || x.SysID == "137" || x.SysID == "138" || x.SysID =="146");
				}
									) != null)
					{

					}
					else
					{
						score = 0;
					}
				break;
				// ベジット
			case "138":
				// 悟空、ベジータいればベジットを出す.
				if (m_AIPlayer.CharacterCard.Find((x) =>
				{
					return (x.SysID == "138" || x.SysID == "136" || x.SysID == "137");
				}
									) != null)
				{

				}
				else
				{
					score = 0;
				}
				break;
			case "136":
			case "137":
				
				score = 0;	// 出さない
				break;
			}

			//--------------------------------------
			// コンバットトリックで、相手のBPが自分より小さいなら、コンバットトリックを使う必要はない.
			int addBP = 10000;					// 問答無用で防御BPを最大値より増やす.
			// Character-area cards with Power at or above addBP are never spent: the cap is 10000,
			// or 15000 when the opposing hero IsEvert. Example: a 12000 character scores 0
			// normally but keeps its score against an IsEvert hero.
			if (m_TargetPlayer.HeroCard.IsEvert())
			{	// ダーク化時は、戦う必要がないなら、一切コンバットトリック(追加カード)を使わない.
				// ただし、相手もコンバットトリックを使ってもBPが足りてる事が条件.
				addBP = 15000;	// 最大値cost10+ベジータwith4000.
			}

			if (card_info.Position == CardInfo.POSITION.CHARACTER &&
				card_info.Power >= addBP) 
			{	// BPに使わない.
				score = 0;
			}
			return	score;
		}

		//----------------------------------------------
		// ディフェンスフェイズの得点計算ロジック
		//----------------------------------------------
		protected override int GetCardScoreForDefense(CardInfo card_info)
		{
			// Applies the same power cap as GetCardScoreForBullet on top of the standard defence
			// score, without the SysID rules; JudgeDefense excludes SpecialCardSysIDList
			// separately.
			int score = base.GetCardScoreForDefense(card_info);



			//--------------------------------------
			// コンバットトリックで、相手のBPが自分より小さいなら、コンバットトリックを使う必要はない.
			int addBP = 10000;						// 問答無用で防御BPを最大値より増やす.
			
			if (m_TargetPlayer.HeroCard.IsEvert())
			{	// ダーク化時は、戦う必要がないなら、一切コンバットトリック(追加カード)を使わない.
												// ただし、相手もコンバットトリックを使ってもBPが足りてる事が条件.
				addBP = 15000;	// 最大値cost10+ベジータwith4000.
			}
			
			if (card_info.Position == CardInfo.POSITION.CHARACTER &&
				card_info.Power >= addBP) 
			{	// BPに使わない.
				score = 0;
			}
			return	score;
		}



		//----------------------------------------------
		// 特殊アビリティ発動判定(ログ生成)
		//----------------------------------------------

		//=============================================
		// 手札からコストを支払って発動する特殊アビリティ(メインフェイズ)判定用得点計算ロジック.(SE Extra)
		//=============================================
		protected override int GetCardScoreForActivatedMainSkill(CardInfo card_info, SkillFlow skill_flow)
		{
			// Shared pattern for the activated-skill scores: -1 when IsExecuteActiveSkill returns
			// no skill, otherwise a default of 1000 replaced by the matching IsExecute helper,
			// which yields 0 or 10000. A type without a branch, such as Skill_NA_0134.Activated,
			// keeps 1000.
			SkillBase base_skill = skill_flow.IsExecuteActiveSkill(card_info.Card, m_AIPlayer);
			if (base_skill == null)
			{	// このカードのスキルは使用できない.
				return	-1;
			}
			// このカードのステージ上の得点を、判定してデフォルトに加算する.
			int score = 1000;

			// 特殊基礎特殊アビリティ発動判定.
			// 扱い基礎特殊アビリティ.
			if (base_skill.GetType() == typeof(Skill_NA_0140.Activated))
			{
				score = IsExecuteActivatedMainSkill_0140_Activated(base_skill as Skill_NA_0140.Activated)
					;
			}
			else if (base_skill.GetType() == typeof(Skill_NA_0141.Activated))
			{
				score = IsExecuteActivatedMainSkill_0141_Activated(base_skill as Skill_NA_0141.Activated)
					;
			}
			else if (base_skill.GetType() == typeof(Skill_NA_0150.Activated))
			{
				score = IsExecuteActivatedMainSkill_0150_Activated(base_skill as Skill_NA_0150.Activated)
					;
			}
			else if (base_skill.GetType() == typeof(Skill_NA_0135.Activated))
			{
				score = IsExecuteActivatedMainSkill_0135_Activated(base_skill as Skill_NA_0135.Activated)
					;
			}
			else if (base_skill.GetType() == typeof(Skill_NA_0142.Activated))
			{
				score = IsExecuteActivatedMainSkill_0142_Activated(base_skill as Skill_NA_0142.Activated)
					;
			}
			else if (base_skill.GetType() == typeof(Skill_NA_0149.Activated))
			{
				score = IsExecuteActivatedMainSkill_0149_Activated(base_skill as Skill_NA_0149.Activated)
					;
			}
			else if (base_skill.GetType() == typeof(Skill_NA_0125.ExtraActivated))
			{
				score = IsExecuteActivatedMainSkill_0125_Activated(base_skill as Skill_NA_0125.ExtraActivated)
					;
			}

			return	score;
		}

		//=============================================
		// 自分のリソースにある、バトル関係の効果を使いたい時の得点計算(Battle)
		//=============================================
		protected override int GetCardScoreForActivatedBattleSkill(CardInfo card_info, SkillFlow skill_flow)
		{
			// Only Skill_NA_0136 and Skill_NA_0146 activated skills are reassessed here; any other
			// executable skill keeps 1000.
			SkillBase base_skill = skill_flow.IsExecuteActiveSkill(card_info.Card, m_AIPlayer);
			// 1.このカードのスキルは使用できるか確認する.
			if (base_skill == null)
			{	// このカードのスキルは使用できない.
				return	-1;
			}
			// 2.このカードのステージ上の得点を、判定してデフォルトに加算する.
			int score = 1000;

			// 基礎見消し＋割り込み判定
			// 扱い基礎特殊アビリティ.
			if (base_skill.GetType() == typeof(Skill_NA_0136.Activated))
			{
				score = IsExecuteActivatedBulletSkill_0136_Activated(base_skill as Skill_NA_0136.Activated)
					;
			}
			else if (base_skill.GetType() == typeof(Skill_NA_0146.Activated))
			{
				score = IsExecuteActivatedBulletSkill_0146_Activated(base_skill as Skill_NA_0146.Activated)
					;
			}

			return	score;
		}

		//=============================================
		// BPに使用するための判定ロジック.
		//=============================================
		protected override int GetCardScoreForActivatedBulletSkill(CardInfo card_info, SkillFlow skill_flow)
		{
			SkillBase base_skill = skill_flow.IsExecuteActiveSkill(card_info.Card, m_AIPlayer);
			// このカードのスキルは使用できるか確認する.
			if (base_skill == null)
			{	// このカードのスキルは使用できない.
				return	-1;
			}
			// Unlike the sibling scorers, the default here comes from the standard routine rather
			// than 1000.
			int score = base.GetCardScoreForActivatedBulletSkill(card_info, skill_flow);


			// 基礎見消し＋割り込み判定
			// 扱い基礎特殊アビリティ.
			if (base_skill.GetType() == typeof(Skill_NA_0136.Activated))
			{
				score = IsExecuteActivatedBulletSkill_0136_Activated(base_skill as Skill_NA_0136.Activated)
					;
			}
			else if (base_skill.GetType() == typeof(Skill_NA_0146.Activated))
			{
			score = IsExecuteActivatedBulletSkill_0146_Activated(base_skill as Skill_NA_0146.Activated)
			;
			}
			
			return	score;
		}

		//=============================================
		// BPに使用するための判定ロジック.
		//=============================================
		protected override int GetCardScoreForActivatedDefenseSkill(CardInfo card_info, SkillFlow skill_flow)
		{
			// Defence reuses the two bullet helpers, so attack and defence judge these skills by
			// the same rules.
			SkillBase base_skill = skill_flow.IsExecuteActiveSkill(card_info.Card, m_AIPlayer);
			// このカードのスキルは使用できるか確認する.
			if (base_skill == null)
			{	// このカードのスキルは使用できない.
				return	-1;
			}
			// このカードのステージ上の得点を、判定してデフォルトに加算する.
			int score = 1000;

			// 基礎見消し＋割り込み判定
			// 扱い基礎特殊アビリティ.
			if (base_skill.GetType() == typeof(Skill_NA_0136.Activated))
			{
				score = IsExecuteActivatedBulletSkill_0136_Activated(base_skill as Skill_NA_0136.Activated)
					;
			}
			else if (base_skill.GetType() == typeof(Skill_NA_0146.Activated))
			{
			score = IsExecuteActivatedBulletSkill_0146_Activated(base_skill as Skill_NA_0146.Activated)
			;
			}


			return	score;
		}


		//----------------------------------------------
		// 特殊アビリティ発動判定ロジック
		//----------------------------------------------
		// 鬼強化発動
		protected int IsExecuteActivatedMainSkill_0149_Activated(Skill_NA_0149.Activated skill)
		{
			// Returns 10000 to allow the skill and 0 to block it. Blocked while IsEvert with 3 or
			// more characters, when no SysID 147 is in the drop pile, or when the skill's card is
			// not in REST and some resting opposing character has lower Power. Example: standing
			// skill card 8000 against a resting 6000 character returns 0.
			int ratio = 10000;

			if (m_AIPlayer.HeroCard.IsEvert())
			{
				int count = m_AIPlayer.GetCharacterCardCount();
				if (count >= 3)
				{	// キャラ場が3枚以上なら発動しない.
					return	0;
				}
			}

			// The drop pile is copied into a new list before searching, leaving DropCard
			// unchanged.
			List<CardInfo> dropList = new List<CardInfo>(m_AIPlayer.DropCard);
			int index = dropList.FindIndex(
				(x) =>
				{
					return	( x.SysID == "147" );
				}
						);
			if (index == -1)
			{
				return	0;
			}

			// 対象がレスト状態ではない場合、対象よりパワーが低いレスト状態のキャラカードがいたら使用しない.
			if (skill.Info.IsState(CardInfo.STATE.REST) == false)
			{
				for (int i =0; i < m_TargetPlayer.CharacterCard.Count; i++)
				{
					if (skill.Info.Power > m_TargetPlayer.CharacterCard[i].Power)
					{
						if (m_TargetPlayer.CharacterCard[i].IsState(CardInfo.STATE.REST))
						{
							return	0;
						}
					}
				}
			}

			return	ratio;
		}

		// クリリン発動
		protected int IsExecuteActivatedMainSkill_0125_Activated(Skill_NA_0125.ExtraActivated skill)
		{
			// The character limit depends on the hero state: 2 or more blocks the skill while
			// IsEvert, 4 or more otherwise; nothing else is checked.
			int ratio = 10000;

			// キャラ場でリーダー以外のカード数.
			int count = m_AIPlayer.GetCharacterCardCount();

			if (m_AIPlayer.HeroCard.IsEvert())
			{
				if (count >= 2)
				{
					return	0;
				}
			}
			else
			{
				if (count >= 4)
				{
					return	0;
				}
			}
			return	ratio;
		}

		// 底力発動
		protected int IsExecuteActivatedMainSkill_0140_Activated(Skill_NA_0140.Activated skill)
		{
			// Needs, while IsEvert, fewer than 2 characters; then at least one deck card passing
			// IsFeatureFurizaGun with Cost 2 or less and Color "3", and at least 5 cards left by
			// GetRestNum.
			int ratio = 10000;

			// ダーク化時は、キャラ場が少ない時だけ発動する.
			if (m_AIPlayer.HeroCard.IsEvert())
			{
				int count = m_AIPlayer.GetCharacterCardCount();
				if (count >= 2)
				{	// キャラ場が2枚以上なら発動しない.
					return	0;
				}
			}
			
			// The deck cards are copied so the three RemoveAll filters do not touch the deck.
			List<CardInfo> deckList = new List<CardInfo>(m_AIPlayer.Deck.GetCard(CardInfo.POSITION.DECK));

			// 条件に合うカードがデッキにないなら、発動しない.
			deckList.RemoveAll(
				(x) =>
				{
					return	!CardTable.IsFeatureFurizaGun(x.FeatureID) ;
				}
						);
			deckList.RemoveAll(
				(x) =>
				{
					return x.Cost > 2;
				}
						);
			deckList.RemoveAll(
				(x) =>
				{
					return x.Color != "3";
				}
						);
			if (deckList.Count <= 0)
			{
				return	0;
			}
			if (m_AIPlayer.Deck.GetRestNum() < 5)
			{
				return	0;
			}
			return	ratio;
		}

		// フリーザ軍強化
		protected int IsExecuteActivatedMainSkill_0141_Activated(Skill_NA_0141.Activated skill)
		{
			// Allowed when a SysID 140 card is in the deck and GetRestNum is at least 5, and,
			// while IsEvert, fewer than 2 characters are in play.
			int ratio = 10000;

			if (m_AIPlayer.HeroCard.IsEvert())
			{
				int count = m_AIPlayer.GetCharacterCardCount();
				if (count >= 2)
				{	// キャラ場が2枚以上なら発動しない.
					return	0;
				}
			}


			List<CardInfo> deckList = new List<CardInfo>(m_AIPlayer.Deck.GetCard(CardInfo.POSITION.DECK));
			int index = deckList.FindIndex(
				(x) =>
				{
					return	( x.SysID == "140" );
				}
						);
			if (index == -1)
			{
				return	0;
			}
			if (m_AIPlayer.Deck.GetRestNum() < 5)
			{
				return	0;
			}
			return	ratio;
		}

		// 超化
		protected int IsExecuteActivatedMainSkill_0142_Activated(Skill_NA_0142.Activated skill)
		{
			// Requires the skill's card to be in REST and the drop pile to hold a card of Color
			// "3" or "4" that passes IsFeatureSaiyajin with Power 10000 or less and Cost 3 or
			// less; IsEvert with 3 or more characters blocks it.
			int ratio = 10000;

			if (m_AIPlayer.HeroCard.IsEvert())
			{
				int count = m_AIPlayer.GetCharacterCardCount();
				if (count >= 3)
				{	// キャラ場が3枚以上なら発動しない.
					return	0;
				}
			}


			// 発動しない条件.
			{
				// 対象がレスト状態ではないとダメ.
				if (skill.Info.IsState(CardInfo.STATE.REST) == false)
				{
					return		0;
				}
			}

			// 発動OKに必要な条件.
			{
				// ゴジータ状態になれるカードか
				List<CardInfo> dropList = new List<CardInfo>(m_AIPlayer.DropCard);

				// 指定色以外はダメ.
				dropList.RemoveAll(
					(info)
					=>
					{
						return	!( info.Color == "3"  || info.Color == "4");
					}
					);

				// サイヤ人以外はだめ.
				dropList.RemoveAll(
					(info)
					=>
						{	return	!(CardTable.IsFeatureSaiyajin(info.FeatureID ));	}
				);
				// BP高杉はダメ.
				dropList.RemoveAll(
					(info)
					=>
				{ return info.Power > 10000; }
				);
				// 高コストもダメ.
				dropList.RemoveAll(
					(info)
					=>
				{ return info.Cost > 3; }
				);
				if (dropList.Count <= 0)
				{
					return		0;
				}

			}

			return	ratio;
		}

		// 超サイヤvsツフル人発動
		protected int IsExecuteActivatedMainSkill_0150_Activated(Skill_NA_0150.Activated skill)
		{
			int ratio = 10000;

			// Uses <= 5, so exactly 5 remaining cards already blocks this skill, whereas the 0140
			// and 0141 checks accept 5.
			if( m_AIPlayer.Deck.GetRestNum() <= 5)
			{	// デッキ重要枚数無しの時はやらない.
				return	0;
			}
			bool haveSon = ( m_AIPlayer.HandCard.FindIndex(
				(x) =>
				{
					return ( x.SysID == "136" || x.SysID == "137");
				}
						) != -1);
			// A SysID 138 character counts only when SysID 136 or 137 is in hand; a SysID 147
			// character allows the skill on its own; with neither the result is 0.
			List<CardInfo> characterCard = new List<CardInfo>(m_AIPlayer.CharacterCard);
			int index = -1;

			// 孫持ちがいてベジットがいたら即発動.
			if (haveSon)
			{
				index = characterCard.FindIndex(
					(x)
					=>
					{
						return	(x.SysID == "138");
					}
					);
				if (index != -1)
				{
					return	ratio;
				}
			}


			// ブロリーがいたら即発動.
			index = characterCard.FindIndex(
			(x)
			=>
			{
				return	(x.SysID == "147");
			}
			);
			if (index != -1)
			{
				return	ratio;
			}
			
			return	0;
		}

		// 連携攻撃発動
		protected int IsExecuteActivatedMainSkill_0135_Activated(Skill_NA_0135.Activated skill)
		{
			// Looks at own characters other than SysID 136/137 and those in FIELD state, and needs
			// at least one of them plus one opposing character. Checks run in order: a SysID 138
			// character, then SysID 147, then a plain power comparison; each may return early.
			int ratio = 10000;

			List<CardInfo> characterCardList = new List<CardInfo>(m_AIPlayer.CharacterCard);

			// ゴジータとリーダー以外のキャラがいたら、おこなう.
			characterCardList.RemoveAll((info)
				=>
			{
				return info.SysID == "136" || info.SysID == "137";
			}
			);
			characterCardList.RemoveAll((info)
				=>
			{
				return info.IsState(CardInfo.STATE.FIELD);	// フィールドキャラ効果のかかったキャラは対象外.
			}
			);

			List<CardInfo> targetCardList = new List<CardInfo>(m_TargetPlayer.CharacterCard);

			// 相手キャラと自分のキャラがいるなら判断する.
			if (targetCardList.Count > 0 && characterCardList.Count > 0)
			{
				// ターゲット候補(リーダー+キャラ)を作る.
				List<CardInfo> targetCandidateList = new List<CardInfo>();
				targetCandidateList.AddRange(m_TargetPlayer.CharacterCard);
				targetCandidateList.Add(m_TargetPlayer.HeroCard);



				// ゴジータ持ちいるか.
				bool haveGozita = (m_AIPlayer.HandCard.FindIndex(
					(x)
					=>
					{
						return	(x.SysID == "136" || x.SysID == "137");
					}
						) != -1);
				int index= -1;

				// 手札にベジットいるか.
				bool haveBigitto = (m_AIPlayer.HandCard.FindIndex(
					(x)
					=>
					{
						return (x.SysID == "138");
					}
						) != -1);

				// ベジットいるなら、即発動.
				index = characterCardList.FindIndex(
					(x)
					=>
					{
						return				(x.SysID == "138");
					}
					);
				if (index != -1)
				{
					// A standing SysID 138 blocks the skill outright; a resting one allows it only
					// when SysID 136 or 137 is in hand, otherwise the checks continue.
					if (characterCardList[index].IsState(CardInfo.STATE.REST) == false)
					{
						return	0;
					}
					if (haveGozita)
					{
						return	ratio;
					}
				}

				// ブロリーいるなら
				int broly_index = characterCardList.FindIndex(
					(x)
					=>
					{
						return (x.SysID == "147");
					}
					);

				if (broly_index != -1)
				{
					// A standing SysID 147 blocks the skill if it could target anything with Power
					// not above its own; when it rests or has no such target, SysID 138 in hand
					// allows the skill.
					if (characterCardList[broly_index].IsState(CardInfo.STATE.REST) == false)
					{	// 指定以外が倒せるBPを持っていたら使わない.
						// 再度アタックさせる判定などは行わない（超危険な状態の判定防止.

						// 対象攻撃に対し、ターゲットに出来るカードを得る.
						List<CardInfo> targetCardInfoList = GetCardListByTargetable(targetCandidateList, characterCardList[broly_index]);

						targetCardInfoList.RemoveAll(
							(target)
							=>
						{
							return	target.Power > characterCardList[broly_index].Power;
						}
						);
						if (targetCardInfoList.Count > 0)
						{
							return	0;
						}
					}
					if (haveBigitto)
					{
						return	ratio;
					}
				}

				// キャラでパワー最小値と相手のキャラのパワー最大値を比べて、自分のキャラの方が弱いか.
				characterCardList.Sort(
					(x, y) =>
					{
						return x.Power.CompareTo(y.Power);
					}
					);
				targetCardList.Sort(
					(x, y) =>
					{
						return -x.Power.CompareTo(y.Power);
					}
					);
				// Both lists are non-empty because of the outer check, so index 0 holds own
				// weakest and opposing strongest; the skill fires when the weakest is strictly
				// below the strongest. Example: own 4000 and 7000 against opposing 6000 fires,
				// since 4000 < 6000.
				if (characterCardList[0].Power < targetCardList[0].Power)
				{
					return	ratio;
				}
			}
			return	0;
		}

		// 超化
		protected int IsExecuteActivatedBulletSkill_0136_Activated(Skill_NA_0136.Activated skill)
		{
			// Counts deck cards through GetCard(DECK) rather than GetRestNum; 5 or fewer blocks
			// the skill.
			int ratio = 10000;
			List<CardInfo> deckList = new List<CardInfo>(m_AIPlayer.Deck.GetCard(CardInfo.POSITION.DECK));
			if (deckList.Count <= 5)
			{
				return	0;
			}

			return	ratio;
		}

		// お前を倒す使用.
		protected int IsExecuteActivatedBulletSkill_0146_Activated(Skill_NA_0146.Activated skill)
		{
			int ratio = 10000;

			// 手札から攻撃した時は、手札のカードを予備に使わない.
			// ベジット・ベジータ・孫は、本体に使わない.
			List<CardInfo> handCardInfoList = new List<CardInfo>(m_AIPlayer.HandCard);

			// Allowed only when the hand holds a card other than SysID 136, 137 and 138; a hand of
			// only those returns 0.
			handCardInfoList.RemoveAll(
				(info)
				=>
				{
				switch (info.SysID)
				{
				case "136":	// ゴジータ
				case "137":
				case "138":	// ベジット
					return	true;
				}
				return	false;
			}
					);
			if (handCardInfoList.Count <= 0)
			{
				return	0;
			}
			return	ratio;
		}



		//-----------------------------------------------
		// コスト条件で、ログを生成(手札カード対象の効果オプション発動)
		// return		false=条件外により、スキル発動を行わない.
		//-----------------------------------------------
		protected bool JudgeUseSkillLog_0136_Activated(PlayLogInfo log, Skill_NA_0136.Activated skill)
		{
			// These helpers let skill.AIPlayLog fill the log and report true; they are reached
			// through JudgeUseSkillOther's exact-type dispatch.
			skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);
			return	true;
		}
		protected bool JudgeUseSkillLog_0146_Activated(PlayLogInfo log, Skill_NA_0146.Activated skill)
		{
			skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);
			return	true;
		}
		protected bool JudgeUseSkillLog_0149_Activated(PlayLogInfo log, Skill_NA_0149.Activated skill)
		{
			// The only conditional helper: with 1 or fewer life cards the log is left untouched
			// and false is returned.
			if (m_AIPlayer.LifeCard.Count <= 1)
			{	// ライフが1以下のときはコストを重視して発動しない.
				return	false;
			}
			skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);
			return	true;
		}
		protected bool JudgeUseSkillLog_0125_Activated(PlayLogInfo log, Skill_NA_0125.ExtraActivated skill)
		{
			skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);
			return	true;
		}
		protected bool JudgeUseSkillLog_0140_Activated(PlayLogInfo log, Skill_NA_0140.Activated skill)
		{
			skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);
			return	true;
		}
		protected bool JudgeUseSkillLog_0141_Activated(PlayLogInfo log, Skill_NA_0141.Activated skill)
		{
			skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);
			return	true;
		}
		protected bool JudgeUseSkillLog_0142_Activated(PlayLogInfo log, Skill_NA_0142.Activated skill)
		{
			skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);
			return	true;
		}
		protected bool JudgeUseSkillLog_0134_Activated(PlayLogInfo log, Skill_NA_0134.Activated skill)
		{
			skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);
			return	true;
		}
		protected bool JudgeUseSkillLog_0135_Activated(PlayLogInfo log, Skill_NA_0135.Activated skill)
		{
			skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);
			return	true;
		}
		protected bool JudgeUseSkillLog_0150_Activated(PlayLogInfo log, Skill_NA_0150.Activated skill)
		{
			skill.AIPlayLog(log, m_AIPlayer, m_TargetPlayer);
			return	true;
		}

		//----------------------------------------------
		// cardListに、プレイ可能なカードが集まるリストを得る.
		//----------------------------------------------
		protected override List<CardInfo> GetCardListByUseableCard(List<CardInfo> card_list, ThinkingRoutineJudgeBased.THINKING_PHASE phase = ThinkingRoutineJudgeBased.THINKING_PHASE.NONE)
		{
			// Builds a new list: hand cards qualify when IsOKPayCost accepts them, energy cards
			// when IsSelectableEnergy does, and any other position is dropped. The phase argument
			// is not read.
			List<CardInfo> cardList = new List<CardInfo>();

			foreach (CardInfo info in card_list)
			{
				bool flag = false;

				switch (info.Position)
				{
				case CardInfo.POSITION.HAND:			// 手札カード.
					flag = m_AIPlayer.IsOKPayCost(info);
					break;
				case CardInfo.POSITION.ENERGY:			// エネルギーカード.
					flag = info.IsSelectableEnergy();
					break;
				default:
					break;
				}

				if (flag)
				{
					cardList.Add(info);
				}
			}

			return	cardList;
		}


		//----------------------------------------------
		/*!
		@brief	ターン開始時のチュートリアルのダイアログ用.
		@param	phase			ゲームフェイズ
		@param	phase_state		フェイズの中のステート
		@return	チュートリアルを出したらtrueを返す.
		*/
		//----------------------------------------------
		public override bool SetUpCommonTutorialDialog(StateInfo.PHASE phase, int phase_state)
		{
			// The static step lets the dialog appear once per Init, only at TUTORIAL_1 in phase
			// START with phase_state 5. The step advances before Open is called, so even if Open
			// returns false the dialog is not offered again; from END onward the method returns
			// false.
			PREPARE_STEP step = (PREPARE_STEP)s_MainStep;

			switch (step)
			{
			case PREPARE_STEP.TUTORIAL_1:
				if (phase == StateInfo.PHASE.START && phase_state == 5)
				{
					s_MainStep++;
					// 最初のチュートリアルダイアログを開く.
					return	Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 1, true);
				}
				break;
			}
			return	false;
		}

		/// <summary>
		/// Static, so shared by every instance of this routine; Init resets it to 0.
		/// </summary>
		private static int			s_MainStep = 0;		// メイン進行


		/// <summary>
		/// Only TUTORIAL_1 is handled by SetUpCommonTutorialDialog; END is the value the step holds
		/// after that dialog.
		/// </summary>
		protected enum PREPARE_STEP
		{
			TUTORIAL_1 = 0,
			END,
			NUM
		}
	}
}
