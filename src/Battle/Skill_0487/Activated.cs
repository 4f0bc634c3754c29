/*
 * Main-phase activated skill: the owner discards a hand card whose CharaID contains one of the
 * TARGET_CHARA_ID names, then sends one opposing character to drop. If the owner's drop then holds
 * a card for every one of those names, the owner's field power rises by POWER_UP_PARAM. Start sets
 * up HandToDrop at once, pre-filled from the log when replaying, and Update moves through FADE,
 * HAND_DROP, CHARA_DROP and UP_PARAM, logging choices only on the local player's run. Each raise
 * adds to m_TotalPowerUp, and Stop, which IsExecute calls at turn end or when IsEffectExitPos
 * holds, removes the total from m_CurrentPlayer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	namespace Skill_0487
	{
		// 起動メイン 手札のアボかカド1枚をドロップへ送り、相手のキャラ1枚をドロップへ送る。アボとカドがそれぞれ自分のドロップエリアにある場合、自分のバトルエリアの戦闘力をアップ
		// 自分のメインフェイズ中、このカードが自分のバトルエリアにいる場合
		public class Activated : SkillBase
		{
			/// <summary>
			/// Used three ways: to gate activation, to filter which hand card may be discarded, and
			/// by IsTargetDropArea to check the drop area.
			/// </summary>
			private readonly string[] TARGET_CHARA_ID	= new string[]{
				"アボ",
				"カド",
			};

			private enum STATE
			{
				NONE,
				FADE,
				HAND_DROP,		// 手札1枚をドロップへ送る
				CHARA_DROP,
				UP_PARAM,
			}
			
			/// <summary>
			/// Slot 3 holds the discarded hand index and slot 4 the opposing character, or -1 when
			/// the opponent had none.
			/// </summary>
			public enum SKILL_PARAM_0487
			{
				SELECT_HAND_INDEX = 3,
				SELECT_CHARACTER_INDEX,
			}
			
			private const int DROP_NUM				= 1;		// 対象のカウント
			private const int POWER_UP_PARAM		= 8000;		// アップするパラメータ

			private STATE m_State				= STATE.NONE;
			private Player m_CurrentPlayer		= null;
			/// <summary>
			/// Sum of every raise applied since the last Stop; two completed activations in one
			/// turn leave 16000 for Stop to remove.
			/// </summary>
			private int m_TotalPowerUp			= 0;
			private HandToDrop		m_HandToDrop		= new HandToDrop();			// 手札から捨てる
			private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();	// ドロップさせる
			
			public Activated()
			{
			}

			public static new SkillBase Create()
			{
				return new Activated();
			}

			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ACTIVATED_MAIN;
			}
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() ) ;
			}
			public override bool IsPlayEffect()
			{
				return false;
			}
			public override bool IsRunning( Player current_player, Player target_player )
			{
				if( m_State != STATE.NONE )
				{
					return true ;
				}
				return false ;
			}
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// Checked before anything else, so the accumulated raise is undone at turn end or
				// once this card's effect position is left, even while idle.
				if (IsEndTurn (state_info) || IsEffectExitPos (Info)) {
					Stop ();
					return false;
				}

				if (m_State == STATE.NONE)
				{
					if( state_info.Phase != StateInfo.PHASE.MAIN)
					{
						return SetReady(false) ;
					}
					if( !IsCurrentTurn( state_info, current_player ) )
					{
						return SetReady(false) ;
					}
					if (Info.Position != CardInfo.POSITION.CHARACTER){
						return SetReady(false);
					}
					// At least one hand card must match a name, since the discard filter accepts
					// only those.
					for( int i = 0; i < current_player.HandCard.Count; i ++ )
					{
						for( int j = 0; j < TARGET_CHARA_ID.Length; j ++ )
						{
							// ターゲット条件を満たすカードがあれば発動可能
							if( CardTable.IsContainChar( current_player.HandCard[ i ].CharaID, TARGET_CHARA_ID[ j ] ) )
							{
								return SetReady(true);
							}
						}
					}
					return SetReady(false);
				}

				return SetReady(false);
			}
			public override bool Start( Player current_player, Player target_player,  PlayLogInfo log ) 
			{
				// Recorded even when Start refuses, so Stop always removes the raise from the
				// player of the latest call.
				m_CurrentPlayer	= current_player;
				if( m_State == STATE.NONE)
				{
					PlayLogInfo		= log;
					
					// 演出を行わないかどうかのフラグ
					bool is_play			= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

					// 演出を行わないならば
					if( !is_play )
					{
						m_HandToDrop.m_SelectHandIndex		= PlayLogInfo.Param[(int)SKILL_PARAM_0487.SELECT_HAND_INDEX];
					}
					m_HandToDrop.TargetType = HandToDrop.TARGET.CHARA;
					m_HandToDrop.CharaIDList = new List<string>(TARGET_CHARA_ID);
					m_HandToDrop.StartFlow( is_play );
					m_State				= STATE.FADE;
					
					SetReady( false );

					return true;
				}

				// A call while already running just returns false without calling Stop.
				return false;
			}
			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{
				bool is_fin						= false;
				
				switch( m_State )
				{
				case STATE.FADE:
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					m_State				= STATE.HAND_DROP;
					break;
				case STATE.HAND_DROP:
					// 手札から捨てる
					if( m_HandToDrop.UpdateFlow( Info, current_player ) )
					{
						// ログを残す
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0487.SELECT_HAND_INDEX]		= m_HandToDrop.m_SelectHandIndex;
						}

						// ターゲットになるかどうか
						int target_count		= 0;
						// No cost limit here: every opposing character is a target, so
						// target_count equals the number of characters.
						for( int i = 0; i < target_player.CharacterCard.Count; i ++ )
						{
							target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							target_count++;
						}

						// 対象キャラがいるなら、キャラ選択へ
						if( target_count > 0 )
						{
							bool is_play			= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
							// 演出しないならば
							if( !is_play )
							{
								m_TargetCharaToDrop.m_SelectCharaIndex[0]		= PlayLogInfo.Param[(int)SKILL_PARAM_0487.SELECT_CHARACTER_INDEX];
							}
							m_TargetCharaToDrop.StartFlow( is_play, DROP_NUM, false, StateInfo.IsBattleChange, false );
							m_State			= STATE.CHARA_DROP;
						}
						// 対象キャラがいないならば、
						else {
							if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {
								// ログを残す
								PlayLogInfo.Param[(int)SKILL_PARAM_0487.SELECT_CHARACTER_INDEX] = -1;
								PlayLog.Instance.AddLog(PlayLogInfo);
							}
							Field.Instance.m_FieldUI.FadeOut (null, 0f);
							m_State			= STATE.UP_PARAM;
						}
					}
					break;
				case STATE.CHARA_DROP:
					// ドロップさせる
					if( m_TargetCharaToDrop.UpdateFlow( Info, current_player, target_player ) )
					{
						// ログを残す
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0487.SELECT_CHARACTER_INDEX]		= m_TargetCharaToDrop.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog (PlayLogInfo);
						}

						// 選択しなかった場合は-1が入るので、レイヤーを戻さない
						if (m_TargetCharaToDrop.m_SelectCharaIndex[0] != -1) {
							m_TargetCharaToDrop.m_SelectCard [0].SetLayer (LayerMask.NameToLayer ("Default"));
						}
						Field.Instance.m_FieldUI.FadeOut (null, 0f);
						m_State			= STATE.UP_PARAM;
					}
					break;
				case STATE.UP_PARAM:
					// This waits until IsFadeActive becomes false, like the EXEC states in the
					// other skills.
					if (!Field.Instance.m_FieldUI.IsFadeActive ()) {
						// Restores every opposing character's layer, which also covers the path
						// where no drop selection was started.
						for (int i = 0; i < target_player.CharacterCard.Count; i++) {
							target_player.CharacterCard [i].Card.SetLayer (LayerMask.NameToLayer ("Default"));
						}

						// ドロップが条件を満たしているなら、パラメータアップ
						if( IsTargetDropArea( current_player.DropCard, TARGET_CHARA_ID ) )
						{
							CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM );
							m_TotalPowerUp			+= POWER_UP_PARAM;
						}
						is_fin			= true;
						// Returning to NONE lets the skill become ready again the same turn, while
						// the raise stays until Stop.
						m_State			= STATE.NONE;
					}
					break;
				}

				return is_fin;
			}
			public override void Stop()
			{
				// 上げた分の戦闘力を元に戻す
				if( m_TotalPowerUp > 0 )
				{
					CommonFieldPowerDown( m_CurrentPlayer, m_TotalPowerUp, null, false );
					m_TotalPowerUp		= 0;
				}

				m_State		= STATE.NONE;
			}
			public override void Reset ()
			{
				Stop ();
			}
			/// <summary>
			/// Returns true only if each name matches at least one card in the list. For example, a
			/// drop area holding only a card matching the first name gives false. An empty name
			/// array gives true, and an empty list gives false whenever there is a name.
			/// </summary>
			private bool IsTargetDropArea( List<CardInfo> list, string[] name_array )
			{
				for( int i = 0 ; i < name_array.Length; i++ )
				{
					bool is_find				= false;
					for( int j = 0; j < list.Count; j ++ )
					{
						if( CardTable.IsContainChar( list[ j ].CharaID, name_array[i] ) )
						{
							is_find				= true;
							break;
						}
					}
					// 見つからなかったらFalseを返す
					if( !is_find )
					{
						return false;
					}
				}
				return true;
			}
		}
	}
}
