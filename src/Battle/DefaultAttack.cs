/*
 * Runs an attack-skill draw effect as a per-frame state machine. IsExecute decides whether the
 * effect may begin, or once it is running whether its end check passes. Start arms it, and Update
 * steps through drawing, waiting for card movement and an optional field power-up. Draw
 * instructions come either from one DrawParam set by the scalar SetParam overloads or from a list
 * that Start copies into a queue, with one entry taken per DRAW step. The player kept in aip
 * receives the power-up in Update and loses it in Stop, and only Stop returns the state to NONE so
 * the effect can start again.
 */
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// スキル効果　ドロー
	/// </summary>
	public class DefaultAttack : SkillBase
	{
		/// <summary>
		/// ドロー効果状態
		/// </summary>
		protected enum DEF_STATE
		{
			NONE = 0,
			DRAW,			// ドロー
			DRAW_ENERGY,	// ドローしエナジーへ送る
			MOVE_WAIT,		// 移動待機
			UP,				// 効果
			UP_WAITING,		// 効果終了待機
		}

		/// <summary>
		/// ドロー先
		/// </summary>
		protected enum DRAW_TYPE
		{
			HAND = 0,		// 手札にドローする
			ENERGY = 1,		// エナジーゾーンにドローする
			/// <summary>
			/// HAND_LIMIT treats m_Card as the hand size to reach rather than a count to draw;
			/// Update draws only the shortfall.
			/// </summary>
			HAND_LIMIT = 2,	// 手札が３枚になるようにドローする
		}

		/// <summary>
		/// スキル効果終了タイプ
		/// </summary>
		protected enum END_TYPE
		{
			BATTLE_END = 0,
			TURN_END = 1,
		}

		/// <summary>
		/// ターゲットのタイプ
		/// </summary>
		protected enum TARGET_TYPE
		{
			NONE = 0,
			LEADER = 1,	// リーダーターン中の相手の攻撃にのみに効果が有効
			BATTLE = 2,	// リーダーターン中以外は攻撃時のみ効果が有効
			SPARKING = 3, // ドロップゾーンのカード枚数チェック
		}

		/// <summary>
		/// ドロー情報
		/// </summary>
		protected struct DrawParam
		{
			/// <summary>
			/// Number of cards to draw, or the target hand size for HAND_LIMIT; a value of 0 or
			/// less makes the DRAW step skip drawing.
			/// </summary>
			public int m_Card;
			public DRAW_TYPE m_Type;

			/// <summary>
			/// 初期化
			/// </summary>
			/// <param name="card"></param>
			/// <param name="type"></param>
			public DrawParam(int card , DRAW_TYPE type)
			{
				m_Card = card;
				m_Type = type;
			}
		}

		/// <summary>
		/// 状態
		/// </summary>
		protected DEF_STATE m_DefState = DEF_STATE.NONE;
		/// <summary>
		/// ドロー情報
		/// </summary>
		protected DrawParam m_DrawParam;
		/// <summary>
		/// ドロー情報リスト
		/// </summary>
		protected List<DrawParam> m_DrawParamList = new List<DrawParam>();
		/// <summary>
		/// ドロー情報キュー
		/// </summary>
		protected Queue<DrawParam> m_DrawParamQueue = new Queue<DrawParam>();
		/// <summary>
		/// ドローした枚数
		/// </summary>
		protected int m_DrawCard
		{
			// Reads and writes the struct's field in place; this works because m_DrawParam is a
			// field, so no copy of the struct is made.
			get{ return m_DrawParam.m_Card; }
			set{ m_DrawParam.m_Card = value; }
		}
		/// <summary>
		/// 効果値
		/// </summary>
		protected int m_UpParam = 0;
		/// <summary>
		/// エナジーのスキル効果値
		/// </summary>
		protected int m_EnergyBorder = 0;
		/// <summary>
		/// ターゲットタイプ
		/// </summary>
		protected TARGET_TYPE m_TargetType = TARGET_TYPE.NONE;
		/// <summary>
		/// スキル効果終了タイプ
		/// </summary>
		protected END_TYPE m_EndType = END_TYPE.BATTLE_END;
		/// <summary>
		/// アクティブプレイヤー参照
		/// </summary>
		protected Player aip = null;
		/// <summary>
		/// ステート情報参照
		/// </summary>
		protected StateInfo m_StateInfo = null;
		/// <summary>
		/// eff_upが効果中
		/// </summary>
		protected bool m_UpFlag = false;
		/// <summary>
		/// ドロップゾーンの必要カード枚数
		/// </summary>
		protected int m_SparkingNum = 0;
		/// <summary>
		/// エナジーへドローフロー
		/// </summary>
		protected DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

		/// <summary>
		/// パラメータ設定
		/// </summary>
		protected void SetParam(int draw_card , int up_param ,TARGET_TYPE type , int energy_border = 0 , DRAW_TYPE draw_type = DRAW_TYPE.HAND)
		{
			// The single-draw overloads fill m_DrawParam only and leave m_DrawParamList as it was,
			// so with an empty list the queue built in Start is empty and the DRAW step uses
			// m_DrawParam directly.
			m_DrawParam.m_Card = draw_card;
			m_DrawParam.m_Type = draw_type;
			m_UpParam = up_param;
			m_TargetType = type;
			m_EnergyBorder = energy_border;
		}

		/// <summary>
		/// パラメータ設定
		/// </summary>
		protected void SetParam(List<DrawParam> draw_param, int up_param, TARGET_TYPE type, int energy_border = 0)
		{
			// The list is copied, so later changes to the caller's list do not alter the draw
			// sequence; m_DrawParam is overwritten by the first dequeued entry.
			m_DrawParamList = new List<DrawParam>(draw_param);
			m_UpParam = up_param;
			m_TargetType = type;
			m_EnergyBorder = energy_border;
		}
		
		/// <summary>
		/// パラメータ設定
		/// </summary>
		protected void SetParam(int draw_card , int up_param , TARGET_TYPE type , END_TYPE end_type , int energy_border = 0 , DRAW_TYPE draw_type = DRAW_TYPE.HAND)
		{
			m_DrawParam.m_Card = draw_card;
			m_DrawParam.m_Type = draw_type;
			m_UpParam = up_param;
			m_TargetType = type;
			// Only these two overloads change m_EndType; the others keep BATTLE_END or whatever an
			// earlier call set.
			m_EndType = end_type;
			m_EnergyBorder = energy_border;
		}

		protected void SetParam(int draw_card, int up_param, TARGET_TYPE type, END_TYPE end_type, int energy_border, DRAW_TYPE draw_type, int sparking_num)
		{
			m_DrawParam.m_Card = draw_card;
			m_DrawParam.m_Type = draw_type;
			m_UpParam = up_param;
			m_TargetType = type;
			m_EndType = end_type;
			m_EnergyBorder = energy_border;
			// m_SparkingNum is read only by the SPARKING check in IsExecute.
			m_SparkingNum = sparking_num;
		}

		/// <summary>
		/// スキル種別取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ATTACK;
		}

		/// <summary>
		/// スキル効果演出再生
		/// </summary>
		/// <returns></returns>
		public override bool IsPlayEffect()
		{
			// True whenever the state is DRAW, which first holds right after Start and again
			// before each further queued entry.
			return m_DefState == DEF_STATE.DRAW;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}

		/// <summary>
		/// スキル効果中判定
		/// </summary>
		/// <returns></returns>
		public override bool IsRunning(Player current_player, Player target_player)
		{
			// Stays true through UP_WAITING after Update has reported completion, until Stop sets
			// the state back to NONE.
			if (m_DefState != DEF_STATE.NONE)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// スキル効果実行判定
		/// </summary>
		/// <returns></returns>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if( m_DefState == DEF_STATE.NONE )
			{
				// Idle case: every gate must pass before the state info and player are captured
				// for Start.
				if (!IsExecuteAttackSkill(state_info, current_player))
				{
					return false;
				}

				if (!IsEnableSkill(current_player, target_player))
				{
					return false;
				}

				switch( m_TargetType )
				{
				case TARGET_TYPE.LEADER:				// ターゲットのタイプがリーダー
					if( !IsLeaderAttack( current_player , target_player ) )
					{
						return false;
					}
					break;

				case TARGET_TYPE.BATTLE:				// ターゲットのタイプがバックバトル＋リーダー
					if( !IsBattleAttack( current_player , target_player ) )
					{
						return false;
					}
					break;

				case TARGET_TYPE.SPARKING:	// ドロップゾーンのカード枚数チェック
					// Example: with m_SparkingNum 3 and two cards in the drop zone, the effect
					// does not start.
					if (current_player.DropCard.Count < m_SparkingNum)
					{
						return false;
					}
					break;
				}

				// m_StateInfo is later used by DefaultAttackBreak to build its play log.
				m_StateInfo = state_info;
				aip = current_player;	// スキル効果実行時のプレイヤーを保持
				return true;
			}
			else
			{
				// Running case: false only when both checks for the configured end type fail,
				// otherwise true; a Start that follows on a running effect goes to Stop.
				switch( m_EndType )
				{
				case END_TYPE.BATTLE_END:				// バトルフェイズ終了時に効果終了
					if( !IsCurrentBattlePhase( state_info , current_player ) &&				// バトルフェイズではない
						!IsEffectExitPos( Info ) )											// 効果持ちのカードが効果可能なポジションに存在していない
					{
						return false;
					}
					break;

				case END_TYPE.TURN_END:					// ターン終了時に効果終了
					if( !IsEndTurn( state_info ) &&											// ターン終了時ではない
						!IsEffectExitPos( Info ) )											// 効果持ちのカードが効果可能なポジションに存在していない
					{
						return false;
					}
					break;
				}
			}
			return true;
		}

		/// <summary>
		/// スキル効果開始
		/// </summary>
		/// <returns></returns>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// aip is refreshed here as well as in IsExecute, so the power-up in Update targets the
			// player passed to Start.
			aip = current_player;	// スキル効果実行時のプレイヤーを保持
			if( m_DefState == DEF_STATE.NONE )
			{
				// The queue is rebuilt on every start, so a list-driven effect replays its entries
				// from the first.
				m_DrawParamQueue = new Queue<DrawParam>(m_DrawParamList);
				m_DefState = DEF_STATE.DRAW;
				return true;
			}
			// Called while already running, Start tears the effect down instead of restarting it.
			Stop();
			return false;
		}

		/// <summary>
		/// スキル効果更新
		/// </summary>
		/// <returns></returns>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool b_end = false;
			switch( m_DefState )
			{
			// ドロー
			case DEF_STATE.DRAW:						
				// With an empty queue m_DrawParam keeps its current value, so a single-draw setup
				// uses the value given to SetParam.
				if (m_DrawParamQueue.Count > 0)
				{
					m_DrawParam = m_DrawParamQueue.Dequeue();
				}

				if (m_DrawParam.m_Card > 0)
				{
					// ドロー開始
					switch (m_DrawParam.m_Type)
					{
					// 手札にドロー
					case DRAW_TYPE.HAND:
						// デッキから手札にドローする
						current_player.Deck.Draw(current_player.HandCard, m_DrawParam.m_Card);

						// Every card in hand, not only the new ones, gets its index and the hand
						// count refreshed and is set moving, so the whole hand is laid out again
						// and MOVE_WAIT waits for all of it.
						for (int i = 0; i < current_player.HandCard.Count; i++)
						{
							current_player.HandCard[i].PosIndex = i;
							current_player.HandCard[i].PosNum = current_player.HandCard.Count;

							// ドローしたカードを移動状態にして待機状態にする
							current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
							current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
						}

						// デッキカード枚数表示更新
						Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);

						// 移動完了待ち
						m_DefState = DEF_STATE.MOVE_WAIT;
						break;

					// エナジーにドロー
					case DRAW_TYPE.ENERGY:
						{
							// Energy drawing is handed to DeckDrawToEnergy and advanced in the
							// DRAW_ENERGY state.
							m_DeckDrawToEnergy.StartFlow(m_DrawParam.m_Card);
							m_DefState = DEF_STATE.DRAW_ENERGY;
						}
						break;

					// 手札が３枚になるようにドロー
					case DRAW_TYPE.HAND_LIMIT:
						// Example: m_Card 3 with one card in hand gives n_draw 2; with four cards
						// in hand n_draw stays 0 rather than going negative, and the hand is still
						// laid out again.
						int n_draw = 0;
						if (m_DrawParam.m_Card > current_player.HandCard.Count)
						{
							n_draw = m_DrawParam.m_Card - current_player.HandCard.Count;
						}

						// デッキから手札にドローする
						current_player.Deck.Draw(current_player.HandCard, n_draw);

						for (int i = 0; i < current_player.HandCard.Count; i++)
						{
							current_player.HandCard[i].PosIndex = i;
							current_player.HandCard[i].PosNum = current_player.HandCard.Count;

							// ドローしたカードを移動状態にして待機状態にする
							current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
							current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
						}

						// デッキカード枚数表示更新
						Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);

						// 移動完了待ち
						m_DefState = DEF_STATE.MOVE_WAIT;
						break;
					}

					// デッキ切れゲーム終了判定
					phase.CheckDeckOut(current_player, target_player);
				}
				else
				{
					// A non-positive entry draws nothing: the next queued entry follows, or the
					// power-up step when the queue is empty.
					m_DefState = m_DrawParamQueue.Count > 0 ? DEF_STATE.DRAW : DEF_STATE.UP;
				}

				break;

			// エナジーへドロー
			case DEF_STATE.DRAW_ENERGY:
				// Stays in DRAW_ENERGY until the flow reports completion.
				if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
				{
					m_DefState = DEF_STATE.MOVE_WAIT;
				}
				break;

			// カード移動待機
			case DEF_STATE.MOVE_WAIT:
				bool b_move = false;
				// With m_Card 0 or less no hand card is checked, so the wait ends at once.
				if (m_DrawParam.m_Card > 0)
				{
					for (int i = 0; i < current_player.HandCard.Count; i++)
					{
						if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
						{
							b_move = true;
							break;
						}
					}
				}

				if (!b_move)
				{
					// Entries left in the queue mean another DRAW round; otherwise the power-up
					// step follows.
					m_DefState = m_DrawParamQueue.Count > 0 ? DEF_STATE.DRAW : DEF_STATE.UP;
				}

				break;

			// スキル効果エフェクト表示
			case DEF_STATE.UP:
				m_UpFlag = false;

				// With the default m_EnergyBorder of 0 this check always passes, since a count is
				// never negative.
				if( aip.EnergyCard.Count >= m_EnergyBorder )
				{
					m_UpFlag = true;
				}

				if( m_UpParam > 0 &&												// スキル効果値がプラスか
					m_UpFlag )														// エナジーの枚数
				{
					CommonFieldPowerUp( aip , m_UpParam , null );					// 共通の場フィールドパワーＵＰ
				}

				// Completion is reported here, but the state stays in UP_WAITING so the power-up
				// remains until Stop.
				b_end = true;
				m_DefState = DEF_STATE.UP_WAITING;
				break;
			}
			return b_end;
		}

		/// <summary>
		/// スキル効果中断
		/// </summary>
		public override void Stop()
		{
			// Reverses the power-up with the same amount and the player in aip; m_UpFlag is true
			// only after the UP step found enough energy, so nothing is reversed otherwise.
			if( m_UpParam > 0 &&												// スキル効果値がプラスか
				m_UpFlag )														// エナジーの枚数
			{
				CommonFieldPowerDown( aip , m_UpParam , null , false );			// 共通の場フィールドパワーＤＯＷＮ
			}

			m_UpFlag = false;
			m_DefState = DEF_STATE.NONE;
		}

		/// <summary>
		/// スキル効果リセット
		/// </summary>
		public override void Reset()
		{
			// DRAW is the first state after NONE, so every running state is stopped.
			if( m_DefState >= DEF_STATE.DRAW )
			{
				Stop();
			}
		}
	}
}
