/*
 * Extra skill that, while the hero card is attacking, boosts it by POWER_UP_PARAM for every card
 * in the player's hand, character, energy and drop areas, not counting this card itself. IsExecute
 * gates activation by phase, turn, attack state, position and the ban skill. Start flags the skill
 * as running. A single Update applies the boost, adds it to m_UpParam and registers the ban. Stop
 * removes the whole accumulated boost from the player stored at Start. IsExecute calls Stop once
 * the battle-phase check reports true while a boost is held.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0688
{
	public class ExtraActivated : SkillBase
	{
		private const int	POWER_UP_PARAM		= 1000;

		/// <summary>
		/// Kept from Start so Stop can reverse the boost on the same player without being passed
		/// one.
		/// </summary>
		private Player		m_CurrentPlayer = null;
		/// <summary>
		/// Set by Start and cleared only by Stop or Reset, so after Update finishes the skill still
		/// reports running and IsExecute stays not ready.
		/// </summary>
		private bool		m_IsExecute = false;
		/// <summary>
		/// Total power currently added to the hero card; a positive value means Stop has something
		/// to undo.
		/// </summary>
		private int			m_UpParam = 0;

		public static SkillBase Create()
		{
			ExtraActivated entity = new ExtraActivated();
			return entity;
		}
		
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.EXTRA;
		}
		
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
		}

		public override bool IsPlayEffect()
		{
			return true;
		}

		public override bool IsRunning( Player current_player, Player target_player )
		{
			return m_IsExecute;
		}
		
		//====================================================================================
		//
		//	スキル発動条件判定
		//
		//------------------------------------------------------------------------------------
		//	aState_info		状態情報
		//	aCurrent_player	状態情報
		//	aTarget_player	状態情報
		//====================================================================================
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// フェイズが変わったら終了
			if( ( m_UpParam > 0 )
			&&	( IsCurrentBattlePhase( state_info, current_player ) == true ) )
			{
				Stop();
				return false;
			}
			
			// The ban is removed at end turn whether or not the skill is running; the skill state
			// is left unchanged here.
			if( IsExistBanSkill(current_player) )
			{
				// 禁止スキルがある時はエンドターンで消すとする
				if( IsEndTurn( state_info ) )
				{
					DeleteBanSkill(current_player);
				}
			}

			if( m_IsExecute == false )
			{
				if( IsEnableSkill( current_player, target_player ) == false ) return SetReady(false);				

				// バトル～エンドターンフェイズ時に発動できる（ジャンプ可？）
				if( ( state_info.Phase != StateInfo.PHASE.BATTLE )
					&& ( state_info.Phase != StateInfo.PHASE.DEFENSE ) ) return SetReady(false);

				// 発動するのは自分のターン中のみ(詳細は別途確認)
				if( state_info.Phase != StateInfo.PHASE.DEFENSE )
				{
					if (IsCurrentTurn(state_info, current_player) == false) return SetReady(false);
				}
				else
				{
					if (IsCurrentTurn(state_info, target_player) == false) return SetReady(false);
				}
				
				// The hero card must be attacking for the boost to apply.
				if( IsAttack( current_player, current_player.HeroCard ) == false ) return SetReady(false);

				// テキストはないが特殊効果カードなので、場所が特定エリアでないかもチェック済み
				if( Info.Position != CardInfo.POSITION.HAND
					&&	Info.Position != CardInfo.POSITION.EXTRA)
				{
					return SetReady(false);
				}

				if( IsExistBanSkill(current_player) )
				{
					// 禁止スキルがある時は発動できない
					return SetReady(false);
				}

				return SetReady(true);
			}
			return SetReady(false);
		}
		
		//====================================================================================
		//
		//	スキル開始時処理
		//
		//------------------------------------------------------------------------------------
		//	aCurrent_player	自プレイヤー	
		//	aTarget_player	プレイヤー
		//====================================================================================
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Stored before the state check, so a rejected Start still updates the player that
			// Stop will use.
			m_CurrentPlayer = current_player;

			if( m_IsExecute == false )
			{
				PlayLogInfo = log;

				SetReady(false);
				m_IsExecute = true;
				return true;
			}
			Stop();
			return false;
		}
		
		//====================================================================================
		//	毎フレームの処理
		//
		//------------------------------------------------------------------------------------
		//	aPahse			フェーズ
		//	aCurrent_player	自プレイヤー	
		//	aTarget_player	プレイヤー
		//====================================================================================
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			// The whole effect happens in one Update, so completion is always reported.
			bool end_flag = true;

			// Example: hand 4 with this card in it, character 2, energy 5 and drop 3 give 14 - 1 =
			// 13 cards and a boost of 13000.
			int up_param = POWER_UP_PARAM * GetTargetNum(current_player);
			if( up_param > 0 )
			{
				// Applied to the hero of the player stored at Start; with zero cards there is no
				// boost and m_UpParam is unchanged.
				CommonFieldPowerUp( m_CurrentPlayer, up_param, m_CurrentPlayer.HeroCard.Card );
				m_UpParam += up_param;
			}
			RegisterBanSkill(current_player);

			return end_flag;
		}

		//====================================================================================
		//
		//	スキル終了時処理
		//
		//====================================================================================
		public override void Stop()
		{
			// Removes the full accumulated amount in one call and zeroes it, so a second Stop
			// removes nothing more.
			if( m_UpParam > 0 )
			{
				CommonFieldPowerDown( m_CurrentPlayer, m_UpParam, m_CurrentPlayer.HeroCard.Card, false );
				m_UpParam = 0;
			}

			m_IsExecute = false;
		}
		
		//====================================================================================
		//
		//	リセット処理
		//
		//====================================================================================
		public override void Reset()
		{
			// Only the running flag is cleared; m_UpParam is left for a later Stop.
			m_IsExecute = false;
		}

		int GetTargetNum( Player current_player )
		{
			int num = 0;

			num += current_player.HandCard.Count;
			num += current_player.CharacterCard.Count;
			num += current_player.EnergyCard.Count;
			num += current_player.DropCard.Count;

			// This card is subtracted once when its UID is found in hand or drop; if it is in
			// neither, for example in EXTRA, the full count is used.
			if( ( current_player.HandCard.Exists( (list_card) => (list_card.UID == Card.Info.UID ) ) )
			||	( current_player.DropCard.Exists( (list_card) => (list_card.UID == Card.Info.UID ) ) ) )
			{
				num--;
			}

			return num;
		}

	}
}
