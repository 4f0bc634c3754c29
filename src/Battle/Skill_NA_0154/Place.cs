/*
 * Runs a placement skill as a per-frame state machine. When the card is placed from the hand with
 * enough drop cards and room on the field, it looks at the top HEAD_DRAW_NUM deck cards. It lets
 * up to SELECT_NUM cards matching a colour and character filter go to a battle slot rested and
 * without control. The looked-at cards are cycled to the tail, the deck is shuffled, and any
 * interrupt skills are shown. The active-turn player chooses live; the other side waits for a play
 * log whose Param slots carry the count and deck indices, either sent from the other side or built
 * by AIPlayLog for the CPU.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

namespace Battle.Skill_NA_0154
{
	public class Place : DefaultPlace
	{
		public enum SKILL_PARAM_SUB
		{
			/// <summary>
			/// SELECT_DECK_NUM holds how many deck cards were picked; SELECT_DECK_INDEX_1 onward
			/// hold their indices, one per slot in order.
			/// </summary>
			SELECT_DECK_NUM = 3,
			SELECT_DECK_INDEX_1 ,
		}

		// 必要なドロップの枚数
		public const int SPARKING_NUM = 3;

		// ヘットドロー数
		public const int HEAD_DRAW_NUM = 7;

		private enum STATE
		{
			NONE = 0 ,
			PLACE ,
			PLACE_EXEC ,
			IN ,
			CONNECT_WAITING,
			DECK_TO_BATTLE ,
			DECK_SHUFFLE , 
			SKILL_CHECK ,
			SKILL_UPDATE ,
			END ,
		}

		private STATE m_State;
		/// <summary>
		/// Filters for the deck selection: cards must match TARGET_COLOR and TARGET_CHARA_ID, and
		/// at most SELECT_NUM of them may be picked.
		/// </summary>
		private string TARGET_COLOR = "1";
		private string TARGET_CHARA_ID = "ベジータ:Br";
		private int SELECT_NUM = 1;

		private DeckToBattle m_DeckToBattle = new DeckToBattle();	// デッキから戦闘スロットへ
		private SkillFlow m_SkillFlow = new SkillFlow();			// スキル発動（表示用）

		private Player m_CurrentPlayer;

		public static SkillBase Create()
		{
			return new Place();
		}

		protected override bool IsSkillExecute()
		{
			if( !IsPlaceSkill( StateInfo ) ) { return false; }

			return	true;
		}

		protected override bool IsPlayEffectState()
		{
			return	(m_State != STATE.NONE );
		}

		/// <summary>
		/// The first call moves NONE to PLACE. It succeeds only when the card came from the hand,
		/// the drop pile holds at least SPARKING_NUM cards and fewer than CHARA_PLACE_MAX
		/// characters are out; two drop cards, for example, fail. Success leaves the state at
		/// PLACE_EXEC, where later calls only recheck the hand origin.
		/// </summary>
		public override bool IsExecute( StateInfo state_info , Player current_player , Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( !IsPlaceSkill( state_info ) ) { return	false; }
				m_State = STATE.PLACE;

				if( IsPlaceCheck( current_player ) )
				{
					// ドロップの枚数が足りるか
					if( current_player.DropCard.Count < SPARKING_NUM )
					{
						return	false;
					}

					// 仲間が四人以上いるルトなら場に出せない
					if(current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
					{
						return false;
					}

					// 場に出せるのでこれでいいです。
					m_State = STATE.PLACE_EXEC;
					return	true;
				}
			}
			else if( m_State == STATE.PLACE_EXEC )
			{
				return	IsPlaceCheck( current_player );
			}

			return	false;
		}

		// プレイスできるかどうかを確認してください。
		private bool IsPlaceCheck( Player current_player )
		{
			// もし手札以外から登場している場合は失敗
			if(Info.PrePosition != CardInfo.POSITION.HAND)
			{
				return false;
			}

			return	true;
		}

		public override bool Start( Player current_player , Player target_player , PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			if( m_State == STATE.PLACE_EXEC )
			{
				// The active-turn player picks cards in IN; the other side waits in
				// CONNECT_WAITING for the log.
				m_State = IsActiveTurnPlayer( StateInfo , current_player ) ? STATE.IN : STATE.CONNECT_WAITING;
				return true;
			}

			return	false;
		}

		public override bool Update( PhaseBase phase , Player current_player , Player target_player )
		{
			bool is_end = false;

			switch( m_State )
			{
			case STATE.IN :
				// デッキから決められた個数が戦闘スロットへ行く
				m_DeckToBattle.TypeClear();

				bool is_player = IsActiveTurnPlayer( StateInfo , current_player );
				// The active player builds a new SKILL log and sets up the list to look at the top
				// HEAD_DRAW_NUM cards and choose 0 to SELECT_NUM matching cards.
				if( is_player )
				{
					PlayLogInfo = new PlayLogInfo( StateInfo );
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

					m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.HEAD_DRAW );
					m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
					m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_CHARA );
					m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_COLOR );
					
					m_DeckToBattle.SelectCardListFlow.AddTargetColor( TARGET_COLOR );
					m_DeckToBattle.SelectCardListFlow.AddTargetCharaID( TARGET_CHARA_ID , 1 );
					m_DeckToBattle.SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
					m_DeckToBattle.SelectCardListFlow.MinNum = 0;
					m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
				}
				else
				{
					// A replay takes the pick count and indices from the log, reading one index
					// per slot from SELECT_DECK_INDEX_1 on.
					int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM];
					m_DeckToBattle.m_SelectNum = select_num;

					for( int i=0;i<select_num;i++ )
					{
						m_DeckToBattle.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i] );
					}				
				}

				m_DeckToBattle.StartFlow( is_player , current_player , target_player );

				m_State = STATE.DECK_TO_BATTLE;
			break;

			case STATE.CONNECT_WAITING:
				// CPUの場合は思考ルーチンを動かすのじゃ。
				if(Setting.Instance.m_IsPvp == false)
				{
					// 戦えるかどうかをCPUに聞く。
					PlayLogInfo cpu_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);

					// 戦えるならそうしちゃえばいいのよん。
					if(cpu_log != null)
					{
						// CPUのプレイログを自分の中に記録。
						PlayLog.Instance.AddLog(cpu_log);
					}
				}

				// 相手の時間を進める。
				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( Info.PlayerType );
				}

				// Non-skill logs go to the phase's common handling; a skill log is adopted and
				// replayed from IN with its recorded picks.
				PlayLogInfo log = PlayLog.Instance.GetLog();

				if( log != null )
				{
					// 相手の時間を止める。
					ChessClock.Instance.StopTime();

					if( log.LogType == PlayLogInfo.TYPE.SKILL )
					{
						PlayLogInfo = log;
						m_State = STATE.IN;
					}
					else
					{
						phase.CommonPlayLogSetting( log );
					}
				}
				break;


			// デッキから決められた個数が戦闘スロットへ行く
			case STATE.DECK_TO_BATTLE :
				if( m_DeckToBattle.UpdateFlow( phase , StateInfo , Info ) )
				{
					// コントロールはできないことに
					if( m_DeckToBattle.m_SelectNum > 0 )
					{
						// The picked card is taken as the last entry in CharacterCard, and it
						// enters rested, without CONTROL and moving.
						int index = current_player.CharacterCard.Count - 1;
						current_player.CharacterCard[index].SetState( CardInfo.STATE.REST , true );
						current_player.CharacterCard[index].SetState( CardInfo.STATE.CONTROL , false );
						current_player.CharacterCard[index].SetState( CardInfo.STATE.MOVE , true );
					}

					m_State = STATE.DECK_SHUFFLE;
				}
			break;

			// 上から７枚めくった後デッキはシャッフルされる
			case STATE.DECK_SHUFFLE :
				// Looked-at cards that were not picked move from the top to the tail before
				// shuffling: with 7 looked at and 1 picked, 6 cards move; with none picked, 7
				// move.
				int shuffle_num = HEAD_DRAW_NUM - m_DeckToBattle.m_SelectNum;
				for( int i=0;i<shuffle_num;i++ )
				{
					current_player.Deck.TailAddCard( current_player.Deck.GetDeckTop() );
				}
				current_player.Deck.Shuffle();
				m_State = STATE.SKILL_CHECK;
			break;

			// スキル発動（表示用）の有無を調べる
			case STATE.SKILL_CHECK :
				// Interrupt skills triggered by the placement are shown through SkillFlow before
				// finishing; otherwise the skill ends directly.
				if( m_SkillFlow.CheckInterruptSkill( StateInfo , current_player , target_player ) )
				{
					m_SkillFlow.StartAppearCounter( phase , StateInfo , current_player , target_player );
					m_State = STATE.SKILL_UPDATE;
				}
				else
				{
					m_State = STATE.END;

				}
			break;

			// スキル発動（表示用）読込
			case STATE.SKILL_UPDATE :
				if( m_SkillFlow.UpdateCounter() )
				{
					m_State = STATE.END;
				}
			break;

			case STATE.END :
				is_end = true;
			break;

			}

			return	is_end;
		}

		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		/// <summary>
		/// Jumps to END so the next Update finishes without running the placement.
		/// </summary>
		public override void AlreadyDone()
		{
			m_State = STATE.END;
		}

		// スキルAIを使った時のログを記録
		public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
		{
			base.AIPlayLog(ai_log , current_player , target_player );

			// Defaults to no pick. It then trims the deck list to its first HEAD_DRAW_NUM entries
			// and keeps cards passing IsSelectableCard. When more than one deck card remains, it
			// records the first candidate found in select_list's priority order, with SELECT_NUM
			// as the count; if the candidates hold SysIDs 157 and 158, 158 wins.
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 0;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;

			// デッキの全てのカードを取得
			List<CardInfo> deck_card = current_player.Deck.GetCard( CardInfo.POSITION.DECK );

			int num = Mathf.Min( deck_card.Count , HEAD_DRAW_NUM );
			deck_card.RemoveRange( num , deck_card.Count - num );
			deck_card.RemoveAll( info => { return !IsSelectableCard( info ); } );

			// 最大まで選ぶ
			if( deck_card.Count > 0 && current_player.Deck.GetRestNum(false) > 1 ) 
			{
				string[] select_list = new string[]{ "159" , "158" , "157" };	
				// 優先順位順に探していく
				for( int i=0 ; i < select_list.Length ; i++ )
				{
					int tmp = deck_card.FindIndex( x => { return ( x.SysID == select_list[i] ); } );

					// 優先順位の高いカードが見つかったらそれを選ぶ(１枚まで)
					if( tmp != -1 )
					{
						ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = deck_card[tmp].PosIndex;
						break;
					}
				}

				// 選んでたら選択数もついでにセットしてやる
				if( ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] != -1 )
				{
					ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
				}
			}
		}

		protected bool IsSelectableCard( CardInfo info )
		{
			// Matches on TARGET_CHARA_ID alone via CardTable.IsContainChar.
			if( !CardTable.IsContainChar( info.CharaID , TARGET_CHARA_ID ) )
			{
				return false;
			}
			return true;
		}
	}
}
