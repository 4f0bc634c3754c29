/*
 * Drops every character in the owner's battle zone, draws one card for each dropped character
 * whose Color is "4", and adds 20000 battle field power when three or more were dropped. IsExecute
 * gates activation: battle phase on the owner's turn or defense phase on the opponent's turn, this
 * card in the hero area, and at least one battle-zone character. Start moves the idle skill to
 * FADE, and Update then steps FADE → DROP → DROP_MOVE → (DRAW → HAND_MOVE) → (UP) → END, returning
 * true once END is reached. The state stays END until Stop. Meanwhile IsExecute removes the
 * power-up at the owner's battle phase and waits for the turn to end. m_IsPowerUp links UP to
 * PowerReset, which Reset also calls.
 */
using UnityEngine;
using System;
using Battle;

//--------------------------------------------------------------------------------------
// ＜スキル概要＞
//  起動Ｂ：自分のバトルゾーンのキャラを全てドロップし、色"4"のキャラの数だけドローする。
//  ３体以上ドロップした場合、バトルフィールドのパワーを+2万する。
//--------------------------------------------------------------------------------------
/* ※CardTable.xlsのスキル仕様にコメントがあるのでそちらを参照すること！
   カードIDや所有プレイヤなどを特定しなくても動くように作られているため、
   しがみなどで別のカードを動かした時も、きちんと動くように参照するカードを
   現在のステートから毎回取得する必要あり
*/
namespace Battle.Skill_0287
{
    //--------------------------------------------------------------------------------------
    //  ＜Activated_Battleクラス＞ ：特定カードのスキル１種類分を実装
    //--------------------------------------------------------------------------------------
	public class Activated_Battle : SkillBase
	{
		// 定数
		private const int DROP_BORDER		= 3;		// パワーアップに必要なドロップ枚数
		/// <summary>
		/// UP adds this value and PowerReset subtracts the same value, so both stay in step if it
		/// changes.
		/// </summary>
		private const int POWER_UP_PARAM	= 20000;	// パワーアップ値

		//  ステート遷移
		private enum STATE
		{
			/// <summary>
			/// IsRunning treats every value other than NONE as running, so END still counts as
			/// running until Stop clears it.
			/// </summary>
			NONE = 0,
			FADE,
			DROP,
			DROP_MOVE,
			DRAW,
			HAND_MOVE,
			UP,
			EXEC,
			END,
		}

		//  メンバ変数
		private STATE			m_State;			// 現在のステート
		/// <summary>
		/// Refreshed on every IsExecute call and later passed to BattleFieldPowerUp and
		/// BattleFieldPowerDown.
		/// </summary>
		private StateInfo		m_StateInfo;		// ステートインフォ
		/// <summary>
		/// Captured in Start so that UP and PowerReset can reach the players without arguments of
		/// their own.
		/// </summary>
		private Player			m_CurrentPlayer;	// 自プレイヤ
		private Player			m_TargetPlayer;		// 対戦相手プレイヤ
		/// <summary>
		/// True only from UP until PowerReset runs, which keeps PowerReset from subtracting power
		/// that was never added.
		/// </summary>
		private bool			m_IsPowerUp;		// パワーアップ中か
		private int				m_ExecTurn;			// 効果発動時のターン数
		/// <summary>
		/// Counted in FADE; with four characters of which two have Color "4", m_TargetCnt is 2 and
		/// m_DropCnt is 4.
		/// </summary>
		private int				m_TargetCnt;		// ドロー枚数
		private int				m_DropCnt;			// ドロップ枚数

		//--------------------------------------------------------------------------------------
		//  ＜Create＞ ：スキルクラス生成
		//  【戻り値】(SkillBase)           スキルクラスインスタンス
		//--------------------------------------------------------------------------------------
		public static SkillBase Create()
		{
			return new Activated_Battle();
		}

		//--------------------------------------------------------------------------------------
		//  ＜IsPlayEffect＞ ：スキルエフェクト再生確認
		//  【戻り値】bool    再生確認(true=効果再生中, false=効果再生終了)
		//--------------------------------------------------------------------------------------
		public override bool IsPlayEffect()
		{
			// No state of this skill reports an effect as still playing.
			return false;
		}

		//--------------------------------------------------------------------------------------
		//  ＜GetSkillType＞ ：スキルタイプ取得
		//  【戻り値】(SKILL_TYPE)  スキルタイプ
		//--------------------------------------------------------------------------------------
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_BATTLE; }

		//--------------------------------------------------------------------------------------
		//  ＜PlaySkillEffect＞ ：スキルオーラ再生
		//--------------------------------------------------------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}

		//--------------------------------------------------------------------------------------
		//  ＜IsRunning＞ ：スキル動作中取得
		//  【引　数】Player  current_player(自プレイヤ)
		//  【引　数】Player  target_player(対戦相手プレイヤ)
		//  【戻り値】bool    動作中確認(true=動作中, false=非動作中)
		//--------------------------------------------------------------------------------------
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ) { return true; }

			return false;
		}

		//--------------------------------------------------------------------------------------
		//  ＜IsExecute＞ ：スキル発動確認
		//  【引　数】StateInfo  state_info(フェイズステート情報)
		//  【引　数】Player     current_player(自プレイヤ)
		//  【引　数】Player     target_player(対戦相手プレイヤ)
		//  【戻り値】bool       発動確認(true=発動する, false=発動しない)
		//--------------------------------------------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Stored before any check, so the END handling and the later power calls use the
			// latest phase state.
			m_StateInfo = state_info;

			//  効果発動判定
			if( m_State == STATE.NONE )
			{
				//  効果発動条件
				if (!IsEnableSkill(current_player, target_player)) { return SetReady(false); }

				//  バトルフェイズかディフェンスフェイズで
				if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE) { return SetReady(false); }

				//  バトルフェイズは自分のターン、ディフェンスフェイズは相手のターン
				if (state_info.Phase != StateInfo.PHASE.DEFENSE)
				{
					// A battle phase needs the owner's turn; the else branch below requires the
					// opponent's turn for a defense phase.
					if (!IsCurrentTurn(state_info, current_player)) { return SetReady(false); }
				}
				else if (!IsCurrentTurn(state_info, target_player)) { return SetReady(false); }

				//  このカードがヒーローエリアにあり
				if (Info.Position != CardInfo.POSITION.HERO) { return SetReady(false); }

				//  バトルゾーンにキャラがいる
				if (current_player.CharacterCard.Count > 0)
				{
					// Activation needs at least one battle-zone character; the turn is recorded
					// only on this path.
					m_ExecTurn = state_info.Turn;

					return SetReady(true);
				}

				return SetReady(false);
			}

			//  スキル効果終了待ち
			if (m_State == STATE.END)
			{
				// While waiting in END, the power-up is taken off once the owner's battle phase is
				// reported; PowerReset does nothing if no power was added.
				if (IsCurrentBattlePhase(state_info, current_player, null))
				{
					PowerReset();
				}

				// Until IsEndTurn holds, the result comes from SetReady(false); after that the
				// method falls through and returns true.
				if (!IsEndTurn(state_info)) { return SetReady(false); }
			}

			// Also reached in every state between FADE and UP while the effect is still running.
			return true;
		}

		//--------------------------------------------------------------------------------------
		//  ＜Start＞ ：スキル効果発動
		//  【引　数】Player      current_player(自プレイヤ)
		//  【引　数】Player      target_player(対戦相手プレイヤ)
		//  【戻り値】bool        発動結果(true=発動, false=未発動)
		//--------------------------------------------------------------------------------------
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Stored on every call, before the state check, for later use by UP and PowerReset.
			m_CurrentPlayer	= current_player;
			m_TargetPlayer	= target_player;

			//  効果発動開始
			if( m_State == STATE.NONE )
			{
				PlayLogInfo = log;	// プレイログデータ登録

				// Each run starts with no power-up recorded, so the END handling only removes
				// power added by this run.
				m_IsPowerUp = false;

				SetReady(false);

				m_State = STATE.FADE;

				return true;
			}

			// A Start call while the skill is already running stops it and reports that it did not
			// start.
			Stop();

			return false;
		}

		//--------------------------------------------------------------------------------------
		//  ＜Update＞ ：更新処理
		//  【引　数】PhaseBase   phase(フェイズステート基本クラス)
		//  【引　数】Player      current_player(自プレイヤ)
		//  【引　数】Player      target_player(対戦相手プレイヤ)
		//  【戻り値】bool        処理結果(true=動作終了, false=動作中)
		//--------------------------------------------------------------------------------------
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			//  更新処理
			bool is_fin = false;
			switch( m_State )
			{
				//  フェードと対象カードの前面表示
				case STATE.FADE:

					// The chess clock is held for the length of the effect.
					if( !SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					}

					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					int _num = 0;

					// Lifts every battle-zone character to the BattleTop layer so it shows above
					// the fade; _num ends equal to the character count.
					for( int i = 0; i < current_player.CharacterCard.Count; i ++ )
					{
						current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						_num ++;
					}

					// If the battle zone is empty by the time Update runs, the skill goes straight
					// to END with no drop, draw or power-up.
					if( _num > 0 )
					{
						m_TargetCnt	= 0;
						m_DropCnt	= 0;

						//  ドロー枚数とドロップ枚数を数える
						for( int i = 0; i < current_player.CharacterCard.Count; i ++ )
						{
							// Color is compared as the string "4".
							if( current_player.CharacterCard[i].Color == "4" )
							{
								m_TargetCnt ++;
							}

							m_DropCnt ++;
						}

						// Fades the field in, disables the next button and closes the hand scroll
						// list for the length of the effect.
						Field.Instance.m_FieldUI.FadeIn(0.4f);
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
						Field.Instance.m_HandScrollList.End();

						m_State = STATE.DROP;
					}
					else
					{
						m_State = STATE.END;
					}
					break;

				//  バトルゾーンのキャラをドロップ
				case STATE.DROP:

					float _delay = 0f;

					// The attacking card is cleared if it is a battle-zone character, because that
					// character is about to leave.
					if( current_player.AttackCard != null && current_player.AttackCard.Position == CardInfo.POSITION.CHARACTER )
					{
						current_player.AttackCard = null;
					}

					for( int i = 0; i < current_player.CharacterCard.Count; i ++ )
					{
						// Each character's effect starts 0.6 s after the previous one, and its
						// sound and move follow 0.3 s later; the third character gets its effect
						// at 1.2 s and its move at 1.5 s.
						EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_BREAK, current_player.CharacterCard[i].Card.gameObject.transform.position, current_player.CharacterCard[i].Card.GetCardEffectRot(), 1f, LayerMask.NameToLayer("BattleTop"), _delay);
						DSM.PlayDelayed("SE", "22_skill_attack", 0.3f + _delay, false);

						current_player.CharacterCard[i].Position	= CardInfo.POSITION.DROP;
						// Indices continue after the existing drop cards; with 5 already in the
						// drop zone, the characters get 5, 6, 7 and so on.
						current_player.CharacterCard[i].PosIndex	= current_player.DropCard.Count + i;
						current_player.CharacterCard[i].SetState(CardInfo.STATE.CONTROL, false);
						current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE,    true);
						current_player.CharacterCard[i].SetState(CardInfo.STATE.REST,    false);
						current_player.CharacterCard[i].Card.SetDelay(0.3f + _delay);

						_delay += 0.6f;
					}

					// Only the CardInfo positions have changed so far; the card lists are rebuilt
					// in DROP_MOVE after the animations finish.
					m_State = STATE.DROP_MOVE;
					break;

				//  ドロップへの移動待ち
				case STATE.DROP_MOVE:

					bool _is_move = false;

					for( int i = 0; i < current_player.CharacterCard.Count; i ++ )
					{
						// Stays in DROP_MOVE while any character is still moving.
						if( current_player.CharacterCard[i].IsState(CardInfo.STATE.MOVE) )
						{
							_is_move = true;
							break;
						}
					}

					if( !_is_move )
					{
						// Removes the fade and returns the cards to the Default layer before the
						// lists are rebuilt.
						Field.Instance.m_FieldUI.FadeOut(null, 0f);

						for( int i = 0; i < current_player.CharacterCard.Count; i ++ )
						{
							current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
						}

						// カードインフォのドロップへ移動
						current_player.AppendList(current_player.DropCard, current_player.CharacterCard, CardInfo.POSITION.DROP);
						// Must come after AppendList, which copies from CharacterCard into
						// DropCard.
						current_player.TrimList(current_player.CharacterCard, CardInfo.POSITION.CHARACTER);

						// フィールドのドロップ枚数を更新
						Field.Instance.DropParamUpdate(current_player.DropCard.Count, current_player.HeroCard.PlayerType);

						// Drawing comes before the power check, which HAND_MOVE makes later; with
						// nothing to draw, the power check is made here instead.
						if( m_TargetCnt > 0 )
						{
							m_State = STATE.DRAW;
						}
						else if( m_DropCnt >= DROP_BORDER )
						{
							m_State = STATE.UP;
						}
						else
						{
							m_State = STATE.END;
						}
					}
					break;

				//  ドロー
				case STATE.DRAW:

					// Draws m_TargetCnt cards into the hand.
					current_player.Deck.Draw(current_player.HandCard, m_TargetCnt);

					for( int i = 0; i < current_player.HandCard.Count; i ++ )
					{
						// Every hand card is reindexed and set moving, so the whole hand lays out
						// again around the new cards.
						current_player.HandCard[i].PosIndex	= i;
						current_player.HandCard[i].PosNum	= current_player.HandCard.Count;
						current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
						current_player.HandCard[i].SetState(CardInfo.STATE.MOVE,    true);
					}

					Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);

					// Lets the phase react if the draw emptied the deck.
					phase.CheckDeckOut(current_player, target_player);

					m_State = STATE.HAND_MOVE;
					break;

				//  手札への移動待ち
				case STATE.HAND_MOVE:

					bool _is_hand_move = false;

					for( int i = 0; i < current_player.HandCard.Count; i ++ )
					{
						if( current_player.HandCard[i].IsState(CardInfo.STATE.MOVE) )
						{
							_is_hand_move = true;
							break;
						}
					}

					if( !_is_hand_move )
					{
						// Three or more drops gives the power-up; exactly 2 skips it.
						if( m_DropCnt >= DROP_BORDER )
						{
							m_State = STATE.UP;
						}
						else
						{
							m_State = STATE.END;
						}
					}
					break;

				//  パワーアップ
				case STATE.UP:
					// Uses the stored state and players rather than Update's arguments, matching
					// what PowerReset later uses to undo it.
					BattleFieldPowerUp(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null);

					m_IsPowerUp = true;

					m_State = STATE.END;
					break;

				case STATE.END:
					// END returns true on every call but keeps the state; IsExecute handles the
					// waiting until the turn ends.
					is_fin = true;
					break;
			}

			return is_fin;
		}

		//--------------------------------------------------------------------------------------
		//  ＜Stop＞ ：強制停止処理
		//--------------------------------------------------------------------------------------
		public override void Stop()
		{
			// Returning to NONE does not remove the power-up; Reset pairs this with PowerReset.
			m_State = STATE.NONE;
		}

		//--------------------------------------------------------------------------------------
		//  ＜Reset＞ ：リセット処理
		//  このクラスの開放を行う際に必ず呼ばれます。
		//--------------------------------------------------------------------------------------
		public override void Reset()
		{
			// PowerReset runs first, using the stored state and players.
			PowerReset();
			Stop();
		}

		//--------------------------------------------------------------------------------------
		//  ＜PowerReset＞ ：パワーアップ解除
		//--------------------------------------------------------------------------------------
		public void PowerReset()
		{
			if( m_IsPowerUp )
			{
				// Subtracts the same POWER_UP_PARAM that UP added.
				BattleFieldPowerDown(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null, false);

				m_IsPowerUp = false;
			}
		}

	}	// Activated_Battleクラス
} // Battle.Skill_0287
