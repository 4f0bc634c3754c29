/*
 * Defines two skills for one card. Eternity lowers the card's own cost by one while it is in the
 * hand and the owner has at least two character cards with Color "4"; it restores the cost when
 * either condition stops holding. Activated is a main-phase action for when the card is in the
 * character area beside another Color "4" character for which IsPlayerSkillBreak holds. Its Update
 * runs a BattleToBreak flow and then, if the opponent has characters, a TargetCharaToBreak flow,
 * logging both indexes in PlayLogInfo.Param for replay.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle.Skill_0298
{
	public class Eternity : SkillBase
	{
		private const int			COLOR_BORDER				= 2;								//色差分参照数

		private bool				m_IsExecute					= false;
		private bool				m_IsEffect					= false;
		private StateInfo			m_StateInfo					= null;

		public static SkillBase Create()
		{
			return ( new Eternity() );
		}

		//自分のスキルタイプを渡す
		public override SKILL_TYPE GetSkillType()
		{
			return ( SKILL_TYPE.ETERNITY );
		}

		/*
		 * 効果のエフェクトを再生するかどうか
		 */
		public override bool IsPlayEffect()
		{
			return ( m_IsEffect );
		}

		//常設効果
		public override void PlaySkillEffect()
		{
			if( m_IsEffect )
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f,0.0f,0.0f) );
			}
		}

		/*
		 * 実行中かどうか
		 */
		public override bool IsRunning( Player current_player, Player target_player)
		{
			return ( m_IsExecute );
		}

		/*
		 * 実行できるかどうか
		 */
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			//対象の色を持つチェンジキャラの枚数
			int		num			= 0;
			for( int i=0; i<current_player.CharacterCard.Count; i++ )
			{
				// Example: three characters with Color "4" give num 3, which meets COLOR_BORDER of
				// 2.
				if( current_player.CharacterCard[i].Color == "4" ) { num++; }
			}

			// m_IsEffect is cleared on every check and set only by Start, so the effect shows only
			// right after the discount is applied.
			m_IsEffect			= false;
			m_StateInfo			= state_info;

			// While the discount is active, leaving the hand or dropping below two matching
			// characters undoes it. IsExecute returns false either way, so Start never applies it
			// twice.
			if( m_IsExecute )
			{
				if( ( num < COLOR_BORDER ) || ( Info.Position != CardInfo.POSITION.HAND ) )
				{
					Stop();

					m_IsExecute		= false;
				}

				return ( false );
			}

			//自分が所持している場合
			if( Info.Position != CardInfo.POSITION.HAND )
			{
				return ( false );
			}

			if( num < COLOR_BORDER )				{ return ( false ); }

			return ( true );
		}

		/*
		 * スキル発動開始
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_IsExecute == false )
			{
				// The effect is shown only when the playing player is this card's owner.
				// m_StateInfo comes from the preceding IsExecute call, so IsExecute must run
				// before Start.
				m_IsEffect			= ( m_StateInfo.PlayPlayerID == current_player.Info.ID );

				// Cost drops by exactly one per activation, and Stop adds the same one back.
				Info.Cost--;
				Info.IsUpdateParam	= true;

				m_IsExecute			= true;
			}
			return ( false );
		}
		
		/*
		 * スキル発動終了
		 */
		public override void Stop()
		{
			Info.Cost++;
			Info.IsUpdateParam	= true;

			m_IsExecute			= false;
		}
		
		/*
		 * リセット
		 */
		public override void Reset()
		{
			// Stop is called only when the discount is active, so Cost is raised only after it has
			// been lowered.
			if( m_IsExecute == true )
			{
				Stop();
			}

			m_IsExecute		= false;
		}
	}

	//--------------------------------

	public class Activated : SkillBase
	{
		public enum SKILL_PARAM_0298
		{
			SELECT_INDEX			= 3,		//バトルから選択した位置
			SELECT_CHARACTER_INDEX	= 4,		//相手から選んだ位置
		}

		private const int		DRAW_PARAM				= 1;										//1	... 引く枚数

		private enum STATE
		{
			NONE,
			FADE,

			BATTLE_BREAK,
			CHARA_BREAK,

			END,
		}

		private STATE							m_State						= STATE.NONE;
		private int								m_ExecTurn					= 0;

		private BattleToBreak					m_BattleToBreak				= new BattleToBreak();
		private TargetCharaToBreak				m_TargetCharaToBreak		= new TargetCharaToBreak();

		public static SkillBase Create()
		{
			return ( new Activated() );
		}

		//自分のスキルタイプを渡す
		public override SKILL_TYPE GetSkillType()
		{
			return ( SKILL_TYPE.ACTIVATED_MAIN );
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		/*
		 * 効果のエフェクトを再生するかどうか
		 */
		public override bool IsPlayEffect()
		{
			return ( false );
		}

		/*
		 * 実行中かどうか
		 */
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ) { return ( true ); }

			return ( false );
		}

		/*
		 * 実行できるかどうか
		 */
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State		== STATE.NONE )
			{
				if( state_info.Phase != StateInfo.PHASE.MAIN )					{ return ( SetReady( false ) ); }
				if( IsCurrentTurn( state_info, current_player ) == false )		{ return ( SetReady( false ) ); }
				if( Info.Position != CardInfo.POSITION.CHARACTER )				{ return ( SetReady( false ) ); }

				//自分のチェンジクラフトに破壊スキルをもつ色4のキャラクターがいる
				bool			is_skill			= false;

				// Needs another of the owner's characters (a different UID) with Color "4" and
				// IsPlayerSkillBreak true; the card itself never counts.
				for( int i=0; i<current_player.CharacterCard.Count; i++ )
				{
					if( ( current_player.CharacterCard[i].UID != Info.UID )
					&&	( current_player.CharacterCard[i].Color == "4" )
					&&	( IsPlayerSkillBreak( current_player, current_player.CharacterCard[i] ) == true )
					){
						is_skill				= true;
						break;
					}
				}

				if( is_skill == false )											{ return ( SetReady( false ) ); }

				return ( SetReady( true ) );
			}

			// Once started, the skill reports ready only in the END phase.
			if( state_info.Phase != StateInfo.PHASE.END )						{ return ( SetReady( false ) ); }

			return ( true );
		}

		/*
		 * スキル発動開始
		 */
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State				== STATE.NONE )
			{
				m_State				= STATE.FADE;

				PlayLogInfo			= log;

				IsReady				= false;
				Info.IsUpdateParam	= true;

				// For a replay, the first pick index is read from the log before StartFlow runs.
				bool	is_self		= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
				if( is_self == false )
				{
					m_BattleToBreak.m_SelectCharaIndex[0]	= PlayLogInfo.Param[ (int)SKILL_PARAM_0298.SELECT_INDEX ];
				}

				m_BattleToBreak.StartFlow( is_self, DRAW_PARAM, false, StateInfo.IsBattleChange );

				return ( true );
			}

			Stop();
			return ( false );
		}

		/*
		 * スキル発動更新
		 */
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	ret				= false;

			switch( m_State )
			{
				case STATE.FADE:
					Field.Instance.m_FieldUI.FadeIn( 0.4f );

					// Characters that qualify under the same test as IsExecute are moved to the
					// BattleTop layer, and all others are dimmed.
					for( int i=0; i<current_player.CharacterCard.Count; i++ )
					{
						if( ( current_player.CharacterCard[i].UID != Info.UID )
						&&	( current_player.CharacterCard[i].Color == "4" )
						&&	( IsPlayerSkillBreak( current_player, current_player.CharacterCard[i] ) == true )
						){
							current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
						}
						else
						{
							current_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
						}
					}

					Field.Instance.m_HandScrollList.End();
					m_State				= STATE.BATTLE_BREAK;

					break;

				case STATE.BATTLE_BREAK:
					if( m_BattleToBreak.UpdateFlow( Info, current_player, target_player ) )
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							// The first pick is logged and every own character is returned to the
							// Default layer before the second step is chosen.
							PlayLogInfo.Param[ (int)SKILL_PARAM_0298.SELECT_INDEX ]	= m_BattleToBreak.m_SelectCharaIndex[0];
						}

						for( int i=0; i<current_player.CharacterCard.Count; i++ )
						{
							current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						}

						// tgt_num ends equal to the opponent's character count.
						int		tgt_num		= 0;
						{
							for( int i=0; i<target_player.CharacterCard.Count; i++ )
							{
								tgt_num++;
							}
						}

						// The opponent step runs only if the opponent has characters and the first
						// pick is not -1. Otherwise the opponent index is logged as -1 and the log
						// is added at once.
						if( ( tgt_num > 0 ) && ( m_BattleToBreak.m_SelectCharaIndex[0] != -1 ) )
						{
							for( int i=0; i<target_player.CharacterCard.Count; i++ )
							{
								target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							}

							bool	is_target	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
							if( is_target == false )
							{
								m_TargetCharaToBreak.m_SelectCharaIndex[0]	= PlayLogInfo.Param[ (int)SKILL_PARAM_0298.SELECT_CHARACTER_INDEX ];
							}

							m_TargetCharaToBreak.StartFlow( is_target, DRAW_PARAM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );

							m_State					= STATE.CHARA_BREAK;
						}
						else
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0298.SELECT_CHARACTER_INDEX ]	= -1;

							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

							Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
							m_State					= STATE.END;
						}
					}
					break;

				case STATE.CHARA_BREAK:
					if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0298.SELECT_CHARACTER_INDEX ]	= m_TargetCharaToBreak.m_SelectCharaIndex[0];

							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
						m_State					= STATE.END;
					}
					break;

				case STATE.END:
					// Waits until the fade-out finishes, then returns the opponent's cards to the
					// Default layer and reports completion.
					if( Field.Instance.m_FieldUI.IsFadeActive() == false )
					{
						for( int i=0; i<target_player.CharacterCard.Count; i++ )
						{
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						}

						ret			= true;
					}
					break;
			}

			return ( ret );
		}

		/*
		 * スキル発動終了
		 */
		public override void Stop()
		{
			// Stop only returns the state to NONE.
			m_State		= STATE.NONE;
		}

		/*
		 * リセット
		 */
		public override void Reset()
		{
			Stop();
		}
	}
}
