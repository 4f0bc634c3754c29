/*
 * Holds one battle card's identity, location, state bit flags, master-table parameters, skills and
 * action log, and answers the rule checks battle code asks about that card. ParamReset fills name,
 * power, strike, costs and flags from CardTable once SysID is set. The Power, AssumedPower and
 * AssumedStrike properties combine those base values with added raises and skill expectations.
 * Every Position assignment records the previous place and asks the linked Card object to update
 * its root. ParamReset, SetState with is_update and barricade damage raise IsUpdateParam. The
 * nested CostInfo keeps per-colour costs under string keys, and NetworkCardInfo carries only UID
 * and SysID.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Battle {

	// カード情報
	[Serializable]
	public class CardInfo : ICloneable {
		/// <summary>
		/// Card matching in IsPossibleBullet, Deck.Discard and DeckInfo.RemoveCard compares this
		/// UID rather than object references.
		/// </summary>
		public int UID;							// カードの固有ID
		/// <summary>
		/// ParamReset looks up master data by this ID and does nothing while it is null, which
		/// Clear restores.
		/// </summary>
		public String SysID;					// システムID
		public enum POSITION {
			NONE = 0,
			DECK,
			HAND,
			CHARACTER,
			HERO,
			ENERGY,
			LIFE,
			BULLET,
			BULLET_SET,
			DROP,
			EXTRA,
			UPGRADE,
		}

		/// <summary>
		/// Each flag is one bit of a ulong, so any mix can sit in State at once; bit 0 and bit 29
		/// carry no flag.
		/// </summary>
		public enum STATE : ulong {
			NONE					= 0,					// 状態なし
			MOVE					= (ulong)1 <<  1,		// 移動中フラグ
			SELECT					= (ulong)1 <<  2,		// 選択状態
			REST					= (ulong)1 <<  3,		// ロールフラグ
			HIDE					= (ulong)1 <<  4,		// 非表示フラグ
			EVOLUTION				= (ulong)1 <<  5,		// 進化フラグ
			ATTACK					= (ulong)1 <<  6,		// 攻撃フラグ
			CONTROL					= (ulong)1 <<  7,		// 操りフラグ
			NON_SELECT				= (ulong)1 <<  8,		// 非選択フラグ
			DIM						= (ulong)1 <<  9,		// 暗転フラグ
			PRESSURE				= (ulong)1 << 10,		// 制圧フラグ
			OWN_NO_BREAK			= (ulong)1 << 11,		// 破壊対象外フラグ
			NON_ACTIVE				= (ulong)1 << 12,		// 起動状態フラグ
			NON_ATTACK				= (ulong)1 << 13,		// 攻撃対象外フラグ
			NON_TARGET				= (ulong)1 << 14,		// スキル対象外フラグ
			LIST_DIM				= (ulong)1 << 15,		// リスト暗転フラグ
			COOPERATION				= (ulong)1 << 16,		// 協力フラグ
			HAND_WAIT				= (ulong)1 << 17,		// 手札移動待ちフラグ
			BTL_EFFECT				= (ulong)1 << 18,		// 戦闘エフェクトフラグ
			DEFFENCE				= (ulong)1 << 19,		// 防衛参加フラグ
			DEFFENCE_BATTLE			= (ulong)1 << 20,		// 防衛戦闘参加フラグ
			CAN_ATTACK_ACTIVE		= (ulong)1 << 21,		// 休息での攻撃参加フラグ
			NON_ATTACK_POWER_UPPER	= (ulong)1 << 22,		// パワー制限での攻撃対象外フラグ
			ENERGY_SELECT			= (ulong)1 << 23,		// エナジー選択フラグ
			UPGRADE_SELECT			= (ulong)1 << 24,		// アップグレード選択フラグ
			FIELD					= (ulong)1 << 25,		// フィールドフラグ
			KO_DISABLED				= (ulong)1 << 26,		// KO不可フラグ
			UNION_SELECT			= (ulong)1 << 27,		// ユニオン選択フラグ
			BARRIER					= (ulong)1 << 28,		// バリアフラグ
			TU_NON_ATTACK			= (ulong)1 << 30,		// 攻撃対象外フラグ(チュートリアル専用)
			TU_NON_TARGET			= (ulong)1 << 31,		// スキル対象外フラグ(チュートリアル専用)
			TU_NON_SELECT			= (ulong)1 << 32,		// 非選択フラグ(チュートリアル専用)
			TU_NON_BULLET			= (ulong)1 << 33,		// バレット不可フラグ(チュートリアル専用)
			TU_NON_PLACE			= (ulong)1 << 34,		// 配置不可フラグ(チュートリアル専用)
			TU_TARGET				= (ulong)1 << 35,		// 対象フラグ(チュートリアル専用)
			IS_ROTATE				= (ulong)1 << 52,		// 回転完了済みフラグ
			IS_TRANS				= (ulong)1 << 53,		// 移動完了済みフラグ
			MOVE_START				= (ulong)1 << 54,		// 移動開始済みフラグ
			BREAK_DONE				= (ulong)1 << 55,		// 破壊処理完了フラグ
			BREAK_CHECK				= (ulong)1 << 56,		// 破壊判定フラグ
			USE_BULLET				= (ulong)1 << 57,		// バレット実行中フラグ
			USE_SKILL				= (ulong)1 << 58,		// スキル実行中フラグ
			USE_ATTACK				= (ulong)1 << 59,		// 攻撃実行中フラグ
			UPGRADE					= (ulong)1 << 60,		// アップグレードフラグ
			UPGRADE_ROOT			= (ulong)1 << 61,		// アップグレードの大元のカードフラグ
			UNION					= (ulong)1 << 62,		// ユニオンフラグ
		}

		private POSITION PositionType;				// カード場所
		private POSITION PrePositionType;			// 一つ前のカード場所

		/// <summary>
		/// PrePosition changes only when the new place differs, so assigning the same place twice
		/// keeps the earlier previous place. The linked Card is asked to update its root on every
		/// assignment, even an unchanged one, and is skipped while Card is null, as during
		/// construction.
		/// </summary>
		public POSITION Position {							// カード場所
			get { return PositionType;	}
			set {
				// 保存
				//--------------------------------------------
				if( value != PositionType ) {
					PrePositionType = PositionType;
				}
				PositionType = value;

				// カードのRootの親を更新
				//--------------------------------------------
				if( Card != null ) {
					Card.UpdateRoot( this );
				}
			}
		}
		public POSITION PrePosition {						// 一つ前のカード場所
			get {return PrePositionType;}
		}
		public const int INDEX_INVALID = -1;		// どこも指さないindex
		/// <summary>
		/// Deck.Shuffle, Deck.GetRestNum(true) and Deck.GetDeckTop renumber this from 0 over the
		/// cards still in the deck, in deck list order.
		/// </summary>
		public int PosIndex;						// カード場所index
		public int PosNum;							// カード場所内のカード数
		public Defines.PLAYER PlayerType;			// 所有プレイヤーのタイプ
		public int PlayerID;                        // 所有プレイヤーID
		/// <summary>
		/// Bit set of STATE values, read through IsState, changed through SetState and printed by
		/// GetStateString.
		/// </summary>
		public UInt64 State;						// 状態フラグ
		/// <summary>
		/// ParamReset starts both borders at -1; IsAbleAttackTarget compares an attacker's Cost
		/// with NonTargetLvBorder and a target's Power with the attacker's NonAttackPowerBorder.
		/// </summary>
		public int NonTargetLvBorder;				// 非対象レベル制限
		public int NonAttackPowerBorder;			// 非攻撃対象パワー制限

		/// <summary>
		/// Base values come from ParamReset, clamped to 0 when the table holds a negative; the Up
		/// fields collect AddUpPower and AddUpComboPower raises and are zeroed only by ParamReset.
		/// </summary>
		private int OriginalPowerParam;				// 元々のパワー
		private int UpPowerParam;					// 上がったパワー
		private int OriginalComboPowerParam;		// 元々のコンボパワー
		private int UpComboPowerParam;				// 上がったコンボパワー
		private int OriginalStrikeParam;			// 元々のライフ攻撃回数
		private bool Cooperation;					// 協力
		private bool BattlePhasePlace;				// アタックフェイズ配置
		private bool Upgrade;						// アップグレード

		public String Name;							// カード名
		public int Power { get { return OriginalPowerParam + UpPowerParam; } }				// パワー
		/// <summary>
		/// Adds every skill's expected power to the current power. Example: original 4000 plus a
		/// 1000 raise gives Power 5000; skills expecting 0 and 2000 give 7000.
		/// </summary>
		public int AssumedPower {									// 想定パワー
			get { 
				int power = Power;									// 現在のパワー
				for( int skill_index=0; skill_index < SkillList.Count; ++skill_index ) {
					power += SkillList[skill_index].ExpectationPower();
				}
				return power;
			}
		}
		public int OriginalPower { get { return OriginalPowerParam;	} }		// パワー
        public CostInfo CostColor = new CostInfo();                         // コスト
		public int UpPower { get { return UpPowerParam; } }				// 上がったパワー
		public int ComboPower { get { return OriginalComboPowerParam + UpComboPowerParam; } }	// コンボパワー
		public int OriginalComboPower { get { return OriginalComboPowerParam; } }				// 元々のコンボパワー
		public int UpComboPower { get { return UpComboPowerParam; } }							// 上がったコンボパワー
		public int Cost;							// コスト
		public int ComboCost;						// コンボコスト
		public int Strike;							// ライフ攻撃回数
		/// <summary>
		/// Takes the largest single-skill result rather than a sum, starting from OriginalStrike
		/// (not the Strike field), so a negative expectation never lowers it. Example: original 1,
		/// skills expecting 1 and 2 give max(1, 2, 3) = 3.
		/// </summary>
		public int AssumedStrike {									// 想定ライフ攻撃回数
			get { 
				int strike = OriginalStrike;						// 元のライフ攻撃回数
				for( int skill_index=0; skill_index < SkillList.Count; ++skill_index ) {
					strike = Mathf.Max( strike, OriginalStrike + SkillList[skill_index].ExpectationStrike() );
				}
				return strike;
			}
		}
		public int OriginalStrike { get { return OriginalStrikeParam; } }	// カード元々のライフ攻撃回数
		public String Color;						// 色
		public String Type;							// 種類
		public String CharaID = String.Empty;       // キャラクターID
		public String CharaName = String.Empty;		// キャラクター名
		public String FeatureID = String.Empty;     // 特徴ID
		public enum EVERT_INFO {
			NONE,               // なし
			EVOLUTION,          // 進化フラグ
			COOPERATION,        // 協力
		}
		/// <summary>
		/// Written by SetEvertInfo and read by IsCheckEvertCardSkill.
		/// </summary>
		public EVERT_INFO m_EvertInfo;				// 進分化したカードにKOできるか
		public List<SkillBase> SkillList = new List<SkillBase>();   // スキル
		public int SelectNumber;                    // 選択順番
		public int BarricadeCnt;					// バリケードチャージ回数
		public String ImageID;						// カードImageID
		public Card Card;							// GameObjectの本体

		/// <summary>
		/// Entries accumulate until ClearActionLog; Clear leaves this list untouched.
		/// </summary>
		public List<ActionLog> ActionLogList = new List<ActionLog>();	// アクションログ(カウンターや進化などの条件を判定するのに使用)

		public CardInfo() {
			Clear();
		}

		// 初期化
		//--------------------------------------------
		public void Clear() {
			UID = 0;
			SysID = null;
			Position = POSITION.NONE;
			PosIndex = 0;
			PlayerType = Defines.PLAYER.PLAY;
            PlayerID = 0;
			State = 0;
		}

		/// <summary>
		/// Reloads every master-derived field from CardTable and zeroes the raises, so earlier
		/// AddUpPower results are lost; does nothing while SysID is null.
		/// </summary>
		public void ParamReset() {
			if( SysID != null ) {
				M_card data = CardTable.Get( SysID );
				Name				= StringTable.Instance.GetText( data.name_text_id );
				OriginalPowerParam	= data.power < 0 ? 0 : data.power;
				OriginalComboPowerParam	= data.combo_power < 0 ? 0 : data.combo_power;
				OriginalStrikeParam	= data.strike < 0 ? 0 : data.strike;
                Cost                = data.cost;
                // Key "0" gets the plain cost and keys "1" to "4" the red, blue, green and yellow
                // costs; FreeCost reads key "0" and ColorCost sums the other four.
                CostColor.Set( "0", data.cost );
                CostColor.Set( "1", data.cost_red );
                CostColor.Set( "2", data.cost_blue );
                CostColor.Set( "3", data.cost_green );
                CostColor.Set( "4", data.cost_yellow );
				ComboCost			= data.combo_cost;
				Strike				= data.strike < 0 ? 0 : data.strike;
				Color				= data.color_id;
				Type				= data.card_type_id;
				M_char	charData	= CardTable.GetChar( data.char_id );
				CharaID				= charData != null ? charData.name : String.Empty;
				M_feature featureData = CardTable.GetFeature( data.feature_id );
				FeatureID           = featureData != null ? featureData.name : String.Empty;
				// bool.Parse accepts only "True" or "False" in any case, with surrounding white
				// space, and throws for any other text.
				Cooperation			= bool.Parse( data.cooperation );
				Upgrade				= bool.Parse( data.upgrade );
				ImageID				= data.image_id;

				// -1 is the starting value for both borders and for BarricadeCnt; IsBarricadeOn
				// reads a BarricadeCnt of -1 as no barricade.
				NonTargetLvBorder	= -1;
				NonAttackPowerBorder= -1;
				BarricadeCnt		= -1;
				UpPowerParam		= 0;
                UpComboPowerParam   = 0;

				IsUpdateParam		= true;

					// True only for the one system ID compared here; every other card gets false.
					BattlePhasePlace	= SysID == "656";				// アタックフェイズ配置無効のカードはココで

			}
		}

		/// <summary>
		/// Asks each skill in list order to reset its own counters.
		/// </summary>
		public void SkillReset() {
			for( int cnt=0; cnt < SkillList.Count; ++cnt ) {
				SkillList[cnt].Reset();								// スキルの最大値を現在の値にする
			}
		}

		// パワー上昇
		//--------------------------------------------
		public void AddUpPower( int power ) {
			// No clamping: a negative argument lowers the raise and can take Power below
			// OriginalPower or below 0.
			UpPowerParam += power;
		}

        public void AddUpComboPower( int power ) {
            UpComboPowerParam += power;
        }

		// 状態
		//--------------------------------------------
		public bool IsState( STATE state ) {
			// Passing several STATE values OR-ed together returns true when at least one of those
			// bits is set.
			UInt64 flag = (UInt64)state;	// キャストの警告を回避
			return ( ( State & flag ) != 0 );
		}

		// is_update: the card's view is refreshed from its new state as well.
		public void SetState( STATE state, bool enable = true, bool is_update = false ) {
			// enable=false clears the given bits; is_update=false leaves IsUpdateParam as it was
			// rather than clearing it.
			UInt64 flag = (UInt64)state;	// キャストの警告を回避
			if( enable ) {
				State |= flag;
			}
			else {
				State &= ~flag;
			}
			if( is_update ) {
				IsUpdateParam = true;
			}
		}

		// 特殊キャラ情報の登録
		//--------------------------------------------
		public void SetEvertInfo() {
			// A later matching skill overrides an earlier one. With no EVOLUTION or COOPERATION
			// skill, m_EvertInfo keeps its old value instead of returning to NONE.
			for( int skillCnt=0; skillCnt < SkillList.Count; ++skillCnt ) {
				switch( SkillList[skillCnt].GetSkillType() ) {
					case SKILL_TYPE.EVOLUTION:
						m_EvertInfo	= EVERT_INFO.EVOLUTION;
						break;

					case SKILL_TYPE.COOPERATION:
						m_EvertInfo	= EVERT_INFO.COOPERATION;
						break;

				}
			}
		}

		// ステートフラグを文字列に
		//--------------------------------------------
		public String GetStateString() {
			// Writes bit 0 first, 64 digits in groups of eight. Example: MOVE|SELECT (bits 1 and
			// 2) prints "01100000" followed by seven groups of zeros.
			System.Text.StringBuilder stb = new System.Text.StringBuilder();
			for( int cnt=0; cnt < 64; ++cnt ) {
				if( cnt != 0 && cnt % 8 == 0 ) stb.Append(" ");
				stb.Append( ( State & ( (UInt64)1 << cnt ) ) != 0 ? "1" : "0" );
			}
			return stb.ToString();
		}

		// 選択可能かどうか
		//--------------------------------------------
		public bool IsSelectable() {
			// 選択不可
			if( IsState(STATE.MOVE) ||
				IsState(STATE.NON_SELECT) ||
				IsState(STATE.DIM) )  return false;

			// Reached only when MOVE, NON_SELECT and DIM are all clear; REST doesn't block here,
			// unlike IsSelectableEnergy.
			return true;
		}

        /// <summary>
        /// Energy picks are blocked by NON_SELECT or REST, while MOVE and DIM, which block
        /// IsSelectable, don't matter here.
        /// </summary>
        public bool IsSelectableEnergy() {
            // 選択不可
            if( IsState( STATE.NON_SELECT ) ||
                IsState( STATE.REST ) ) return false;

            return true;
        }

		// 表か判定
		//--------------------------------------------
		public bool IsOpen( Player player ) {
			// The owner, matched by player ID, sees every place except DECK and LIFE face up; any
			// other player also doesn't see HAND.
			if( PlayerID == player.Info.ID ) {
				switch( this.Position ) {
					case POSITION.DECK:
					case POSITION.LIFE:
						return false;
				}
				return true;
			}

			switch( this.Position ) {
				case POSITION.DECK:
				case POSITION.HAND:
				case POSITION.LIFE:
				return false;
			}
			return true;
		}

		// カードを押せるかどうか
		//--------------------------------------------
		public bool IsUse() {
			// USE_ATTACK isn't part of this test.
			return ( IsState( STATE.USE_BULLET ) || IsState( STATE.USE_SKILL ) );
		}

		/// <summary>
		/// PRESSURE blocks in both cases; REST blocks only when is_battle is true.
		/// </summary>
		public bool IsPossibleBullet( bool is_battle ) {
			if( is_battle ) {
				if( IsState(STATE.PRESSURE) ) return false;
				if( IsState(STATE.REST) ) return false;
			} else {
				if( IsState(STATE.PRESSURE) ) return false;
			}
			return true;
		}

		// キャラのバレットが可能か
		//--------------------------------------------
		public bool IsPossibleBullet( Player bullet_player, CardInfo attack_card, CardInfo target_card ) {
			// This card is the candidate bullet; attack_card and target_card may be null when
			// there is no attacker or target to exclude.
			switch( Position ) {
				case POSITION.CHARACTER:
					// 攻撃者か守備者だったら不可
					//------------------------------
					if( attack_card != null && UID == attack_card.UID ) return false;
					// Matching is by UID, so a Clone of the attacker or target is still refused.
					if( target_card != null && UID == target_card.UID ) return false;

					// カードが疲労していたり制圧状態か
					//------------------------------
					if( IsState( STATE.REST ) || IsState( STATE.PRESSURE ) ) return false;

					// コンボコストが足りているか
					//------------------------------
					if( ComboCost > bullet_player.GetSelectableEnergyCount() ) return false;

					// Example: ComboCost 2 passes with 3 selectable energies and is refused above
					// with 1.
					return true;

				// A hand card skips the REST and PRESSURE checks but is refused when its Type is
				// the extra-card code.
				case POSITION.HAND:
					// コンボキャラ
					//------------------------------
					if( IsExtraCard() ) return false;

					// コンボコストが足りているか
					//------------------------------
					if( ComboCost > bullet_player.GetSelectableEnergyCount() ) return false;

					return true;
			}
			// Cards in any place other than CHARACTER or HAND can never be used as a bullet.
			return false;
		}

		// 進分化関連
		//--------------------------------------------
		public bool IsEvert() {
			// True when either the EVOLUTION or the COOPERATION flag is set.
			return ( IsState( STATE.EVOLUTION ) || IsState( STATE.COOPERATION ) );
		}

		// アクションログ
		//--------------------------------------------
		public enum ACT_TYPE {
			BREAKING,			// 破壊される
			BREAK,				// 破壊した
			PLACE_BATTLE,		// 戦闘配置された
			DROPING,			// ドロップされる
			DROP,				// ドロップした
			EXCEPTION,			// 例外扱い	最終的な処理から除外するログ
		};
		/// <summary>
		/// One entry records the other card involved and the kind of action; Info may be null if
		/// the caller passed null.
		/// </summary>
		public class ActionLog {
			public CardInfo Info;
			public ACT_TYPE Type;
		}
		/// <summary>
		/// Appends without checking duplicates, so the same card and type can be logged more than
		/// once.
		/// </summary>
		public void AddActionLog( CardInfo info, ACT_TYPE type ) {
			ActionLog log = new ActionLog();
			log.Info = info;
			log.Type = type;
			ActionLogList.Add( log );
		}

		/// <summary>
		/// Returns the oldest entry's card for that type, or null when there is none; a logged null
		/// card looks the same as no entry.
		/// </summary>
		public CardInfo IsAction( ACT_TYPE type ) {
			for( int cnt=0; cnt < ActionLogList.Count; ++cnt ) {
				if( ActionLogList[cnt].Type == type ) {
					return ActionLogList[cnt].Info;
				}
			}
			return null;
		}

		public void ClearActionLog() {
			ActionLogList.Clear();
		}

		// 判定関連
		//--------------------------------------------
		public bool IsAbleAttackTarget( Player attack_player, Player target_player, CardInfo attack_card ) {

			// This card is the candidate target and attack_card the attacker. The rules run in
			// order and the first failing one returns false, so true means every rule passed.
			if( attack_card == null ) return false;

			// アタックしたカードが疲労状態になった
			//--------------------------------------------
			if( attack_card.IsState( CardInfo.STATE.REST ) ) return false;

			// 攻撃出来ないカード
			//--------------------------------------------
			if( attack_card.IsState( CardInfo.STATE.NON_ATTACK ) ) return false;

			// アタックの対象に守備が全員いて、自分がレストじゃなかったら
			//--------------------------------------------
			if( Position == POSITION.UPGRADE ) return false;			// 防衛キャラはアタック出来ない
			// A character target must be resting unless the attacker has CAN_ATTACK_ACTIVE; heroes
			// skip this rule.
			if( Position == POSITION.CHARACTER &&
				!attack_card.IsState( CardInfo.STATE.CAN_ATTACK_ACTIVE ) &&
				!IsState( CardInfo.STATE.REST ) ) return false;
			// While the target player has a defence place, only cards flagged DEFFENCE can be
			// targeted, whatever their place.
			if( target_player.IsDeffensePlace &&
				!IsState( CardInfo.STATE.DEFFENCE ) ) return false;

			// アタックの対象に守備戦闘が全員いて、自分が守備戦闘じゃなかったら
			//--------------------------------------------
			if( target_player.IsDeffenseBattlePlace &&
				Position == POSITION.CHARACTER &&
				!IsState( CardInfo.STATE.DEFFENCE_BATTLE ) ) return false;

			// アタックプレイヤーがヒーローアタック無効だったら
			//--------------------------------------------
			if( attack_player.IsCharacterAttackInvalid &&
				attack_card.Position == POSITION.CHARACTER ) return false;

			// スキル対象外だったら
			//--------------------------------------------
			if( IsState( STATE.NON_TARGET ) &&
				attack_card.Position != POSITION.HERO &&
				attack_card.Cost <= NonTargetLvBorder ) return false;

			// 高パワー攻撃対象外だったら
			//--------------------------------------------
			if( attack_card.IsState( STATE.NON_ATTACK_POWER_UPPER ) &&
				Position != POSITION.HERO &&
				Power >= attack_card.NonAttackPowerBorder ) return false;

			// フィールド状態だったら
			//--------------------------------------------
			if( IsState( STATE.FIELD ) ) return false;

			// Example: with NON_TARGET set and a border of 3, a non-hero attacker of Cost 3 is
			// refused and one of Cost 4 passes. An attacker with NON_ATTACK_POWER_UPPER and border
			// 5000 can't target a non-hero of Power 5000 or more.
			return true;
		}

		// 進化ブロッカー・協力に対して進化・協力で
		//--------------------------------------------
		public bool IsCheckEvertCardSkill() {
			// True only for COOPERATION; EVOLUTION and NONE both give false.
			if( m_EvertInfo == EVERT_INFO.COOPERATION )				return true;
			return false;
		}

		// 自分に対するライフ攻撃スキルを持っているか
		//--------------------------------------------
		public bool IsOwnLifeStrikeSkill() {
			// Example: an original strike of 1 with no skill expectation gives false; a skill
			// expecting 1 more makes AssumedStrike 2 and gives true.
			return ( AssumedStrike > 1 );
		}

		// 指定したカウンターをもっているか
		//--------------------------------------------
		public bool IsOwnCounterSkill( DefaultCounterBase.COUNTER_TYPE counterType ) {
			// Each skill reporting COUNTER must be a DefaultCounterBase here, since the cast
			// result is used without a null check.
			for( int skillCnt=0; skillCnt < SkillList.Count; ++skillCnt ) {
				if( SkillList[skillCnt].GetSkillType() == SKILL_TYPE.COUNTER ) {
					DefaultCounterBase counterSkill = SkillList[skillCnt] as DefaultCounterBase;
					if( counterSkill.GetCounterType() == counterType ) {
						return true;
					}
				}
			}
			return false;
		}

		// ブロッカー持っているか
		//--------------------------------------------
		public bool IsOwnBlockerSkill() {
			return IsOwnSkill( SKILL_TYPE.BLOCKER );
		}

		// 指定したスキルがあるか
		//--------------------------------------------
		public bool IsOwnSkill( SKILL_TYPE skillType ) {
			// Stops at the first skill of that type, so duplicates don't change the result.
			for( int skillCnt=0; skillCnt < SkillList.Count; ++skillCnt ) {
				if( SkillList[skillCnt].GetSkillType() == skillType ) {
					return true;
				}
			}
			return false;
		}

		//--------------------------------------------
		// アップグレードを指定
		public void SetUpgrade( CardInfo baseCard ) {
			// 親を設定
			UpgradeBaseCard	= baseCard;
			
			// アップグレード状態にする
			SetState( STATE.UPGRADE, true );
		}

		//--------------------------------------------
		// アップグレード解除
		public void ResetUpgrade() {
			// Walks up the chain before clearing its own link. Example: for C based on B based on
			// A, C calls B, B calls A (no base, so nothing), then B and later C drop their parent
			// and UPGRADE flag.
			if( UpgradeBaseCard != null ) {
				// 親のアップグレード解除
				UpgradeBaseCard.ResetUpgrade();
				
				// 親への参照解除
				UpgradeBaseCard	= null;
				
				SetState( STATE.UPGRADE, false );
			}
		}

		/// <summary>
		/// Set by SetUpgrade and cleared by ResetUpgrade; Clear doesn't touch it.
		/// </summary>
		public CardInfo UpgradeBaseCard;		// アップグレードの親(アップグレードされていないカード情報)

		//--------------------------------------------
		public CardInfo Clone() {
			// MemberwiseClone is shallow: the clone shares SkillList, ActionLogList, CostColor,
			// Card and UpgradeBaseCard with this card.
			return (CardInfo)MemberwiseClone();
		}
		//--------------------------------------------
		object System.ICloneable.Clone() {
			return Clone();
		}

		/// <summary>
		/// Type comes from card_type_id in ParamReset; the three checks compare it with fixed
		/// codes, so at most one of them is true.
		/// </summary>
		public bool IsLeaderCard() {
			return Type == "1";
		}
		public bool IsBattleCard() {
			return Type == "2";
		}
		public bool IsExtraCard() {
			return Type == "3";
		}
		/// <summary>
		/// Both flags read false while the card is in the HERO place, whatever ParamReset loaded.
		/// </summary>
		public bool IsUpgrade {
			get {
				if( Position == POSITION.HERO ) return false;
				return Upgrade;
			}
		}
		public bool IsCooperation {
			get {
				if( Position == POSITION.HERO ) return false;
				return Cooperation;
			}
		}
		public bool IsBattlePhasePlace {
			get { return BattlePhasePlace; }
		}

		/// <summary>
		/// Raised by ParamReset, by SetState with is_update and by barricade damage; nothing in
		/// this class lowers it.
		/// </summary>
		public bool IsUpdateParam;

		// バリケード
		//--------------------------------------------
		public bool IsBarricadeOn() {
			// -1 means no barricade, 0 a barricade with no charges left, and above 0 charges still
			// in effect.
			return BarricadeCnt >= 0;
		}
		public bool IsBarricadeEffected() {
			return BarricadeCnt > 0;
		}
		/// <summary>
		/// Both return false for every card.
		/// </summary>
		public bool IsInvalidCounterAttack() {
			return false;
		}
		public bool IsInvalidBlocker() {
			return false;
		}

		//--------------------------------------------
		// 遅延表示対応版
		//	effect_delay:	effect発生までの遅延
		//	delay:			バリケード減少までの遅延
		public void BarricadeDamage( int damage, float effect_delay, float delay = 0, Action cmp_func = null ) {
			// Card must be set, since the effect position and the coroutine both use it; the
			// coroutine stops if that MonoBehaviour's object is disabled or destroyed.
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_BARRIER,
										Card.gameObject.transform.position,
										new Vector3( 0, 0, 0 ),
										1,
										LayerMask.NameToLayer("BattleTop"),
										effect_delay );
			DSM.PlayDelayed("SE", "78_OpenCardRareAppear", effect_delay, false);
			// The coroutine waits delay minus the plate time before lowering the count and then
			// the plate time before cmp_func. Example: delay 1.5 and a plate time of 0.5 lower the
			// count at 1.0 s and call back at 1.5 s.
			Card.StartCoroutine( BarricadeDamageCoroutine( damage, delay - Defines.BARRICADE_DISP_PLATE_TIME, cmp_func ) );
		}

		// コルーチン
		//--------------------------------------------
		IEnumerator BarricadeDamageCoroutine( int damage, float seconds, Action cmp_func ) {
			yield return new WaitForSeconds( seconds );
			BarricadeCnt -= damage;
			// The count never goes below 0, so a spent barricade still reads as on but not in
			// effect.
			if( BarricadeCnt < 0 ) BarricadeCnt = 0;

			// UI更新
			IsUpdateParam = true;
			yield return new WaitForSeconds( Defines.BARRICADE_DISP_PLATE_TIME );

			// バリケードカードをスクリプト側からのみ消滅
			if( cmp_func != null ) cmp_func();
		}

		// 個別コスト用
		public class CostInfo {
			/// <summary>
			/// All five colour keys exist from the start, so Get on them never falls back to its
			/// default.
			/// </summary>
			public CostInfo() {
				m_CostInfo.Add( "0", 0 );
				m_CostInfo.Add( "1", 0 );
				m_CostInfo.Add( "2", 0 );
				m_CostInfo.Add( "3", 0 );
				m_CostInfo.Add( "4", 0 );
			}
			public void Clear() {
				Set( "0", 0 );
				Set( "1", 0 );
				Set( "2", 0 );
				Set( "3", 0 );
				Set( "4", 0 );
			}
			/// <summary>
			/// An unknown key reads as 0 instead of throwing.
			/// </summary>
			public int Get( string colorId ) {
				if( m_CostInfo.ContainsKey( colorId ) == true ) {
					return m_CostInfo[colorId];
				}
				return 0;
			}
			/// <summary>
			/// An unknown key is added rather than refused.
			/// </summary>
			public void Set( string colorId, int num ) {
				if( m_CostInfo.ContainsKey( colorId ) == true ) {
					m_CostInfo[colorId] = num;
				} else {
					m_CostInfo.Add( colorId, num );
				}
			}
			/// <summary>
			/// Copies only the five standard keys; extra keys in info are ignored and extra keys
			/// here are kept.
			/// </summary>
			public void Set( CostInfo info ) {
				Set( "0", info.Get( "0" ) );
				Set( "1", info.Get( "1" ) );
				Set( "2", info.Get( "2" ) );
				Set( "3", info.Get( "3" ) );
				Set( "4", info.Get( "4" ) );
			}
			public void Add( string colorId, int num ) {
				Set( colorId, Get( colorId ) + num );
			}

			public int FreeCost {
				get {return Get( "0" );}
			}
			public int ColorCost {
				get {return Get( "1" ) + Get( "2" ) + Get( "3" ) + Get( "4" );}
			}
			/// <summary>
			/// Example: "0"=2, "1"=1, "3"=1 give FreeCost 2, ColorCost 2 and TotalCost 4.
			/// </summary>
			public int TotalCost {
				get {return Get( "0" ) + Get( "1" ) + Get( "2" ) + Get( "3" ) + Get( "4" );}
			}

			Dictionary<string, int> m_CostInfo = new Dictionary<string, int>();
		}
	}
	
	// ネットワーク用カード情報
	//--------------------------------------------
	[Serializable]
	public class NetworkCardInfo {
		/// <summary>
		/// Only UID and SysID are carried; the receiver rebuilds everything else, for example
		/// through ParamReset.
		/// </summary>
		public int UID;
		public String SysID;

		// コンストラクタ
		public NetworkCardInfo() {}
		public NetworkCardInfo( int _uid, String _sysId ) {
			UID		= _uid;
			SysID	= _sysId;
		}
	}
}
