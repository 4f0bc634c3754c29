/*
 * Base for the battle AI. Each Thinking* method is polled by the battle flow: on the first call it
 * reloads score weights for the AI's life count, builds a fresh play log from a clone of the
 * shared state, starts the matching subclass coroutine and switches to THINKING. It returns true
 * only once the coroutine has set m_State to END, and ThinkingReset must run before the next
 * phase. Subclasses collect candidate actions with SetRoutineData, pick the best with
 * GetMaxRoutinePoint and GetActRoutineIndex, and score boards or cards with the weights loaded
 * from mission data. BaseInit must be called first.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
	public abstract class ThinkingRoutineBase : MonoBehaviour
	{
		protected Player m_AIPlayer;						//AIプレイヤー
		protected Player m_TargetPlayer;					//推測する相手のプレイヤー
		protected StateInfo m_StateInfo;					//フェーズ情報

		protected STATE m_State;							//情報状態(開始前、処理中、終了)
		/// <summary>
		/// Four reusable slots that get their objects in BaseInit. ClearTargetBattleInfo empties
		/// them and needs BaseInit to have run first.
		/// </summary>
		protected TargetBattleInfo[] m_TargetBattleInfo = new TargetBattleInfo[4];
		/// <summary>
		/// Entries are created once in BaseInit and overwritten in place. Only the first
		/// m_RoutineIndex entries belong to the current decision.
		/// </summary>
		protected RoutineData[] m_RoutineDataList = new RoutineData[100];	//行動データのリスト
		protected EvaluationData m_EvaluationData = new EvaluationData();
		private PlayLogInfo m_AIPlayLogInfo;				//アクション(プレイログ)のインスタンス
		protected int m_RoutineIndex;						//次のリストに行くためのインデックス

		protected class TargetBattleInfo
		{
			public CardInfo info;
			public bool is_break;
		}

		/// <summary>
		/// One player's board counts and totals, which GetEvaluation turns into a single score.
		/// </summary>
		public class EvaluationData
		{
			public int life_num;
			public int energy_num;
			public int hand_num;
			public int battle_num;
			public int battle_power;
			public int bullet_power;
			public float card_point;
			public float break_point;
			public float life_point;

			public void Clear()
			{
				life_num = 0;
				energy_num = 0;
				hand_num = 0;
				battle_num = 0;
				battle_power = 0;
				bullet_power = 0;
				card_point = 0;
				break_point = 0;
				life_point = 0;
			}

			public void SetDefault( Player player )
			{
				// battle_power and bullet_power are added to rather than assigned, so call Clear
				// first or the sums from an earlier call carry over.
				life_num = player.LifeCard.Count;
				energy_num = player.EnergyCard.Count;
				hand_num = player.HandCard.Count;
				battle_num = player.CharacterCard.Count;
				for( int i = 0; i < player.CharacterCard.Count; i++ )
				{
					battle_power += player.CharacterCard[i].Power;
				}
				for( int i = 0; i < player.BulletCard.Count; i++ )
				{
					bullet_power += player.BulletCard[i].ComboPower;
				}
			}
		}

		//--------------------------------------------------------------------------
		// 各ステップに対応する行動決定処理
		//--------------------------------------------------------------------------
		//閣下
		protected abstract IEnumerator PrepareLog( PlayLogInfo log );
		//チャージ
		protected abstract IEnumerator ChargeLog( PlayLogInfo log );
		// メイン
		protected abstract IEnumerator MainLog( PlayLogInfo log, SkillFlow skill_flow );
		// バトル
		protected abstract IEnumerator BattleLog( PlayLogInfo log, SkillFlow skill_flow );
		//バレット
		protected abstract IEnumerator BulletLog( PlayLogInfo log, SkillFlow skill_flow );
		// ディフェンス
		protected abstract IEnumerator DefenseLog( PlayLogInfo log, SkillFlow skill_flow );
		//カウンターアタック
		protected abstract IEnumerator CounterAttackLog( PlayLogInfo log, SkillFlow skill_flow );
		// カウンター配置
		protected abstract IEnumerator CounterPlaceLog( PlayLogInfo log, SkillFlow skill_flow );
		// ブロッカー
		protected abstract IEnumerator BlockerSkillLog( PlayLogInfo log, SkillFlow skill_flow );

		// その他
		protected virtual IEnumerator OtherSkillLog( PlayLogInfo log, SkillBase skill )
		{
			// The default routine lets the skill write its own choice into the log, waits one
			// frame, then sets END. Overriding routines must also set END, or the polling
			// Thinking* call never returns true.
			skill.AIPlayLog( log, m_AIPlayer, m_TargetPlayer );
			yield return null;

			m_State = STATE.END;
		}

		public PlayLogInfo AIPlayLogInfo { get { return m_AIPlayLogInfo; } }
		public int AIPlayerID { get { return m_AIPlayer.Info.ID; } }

		protected void ClearTargetBattleInfo()
		{
			for( int i = 0; i < m_TargetBattleInfo.Length; i++ )
			{
				m_TargetBattleInfo[ i ].info = null;
				m_TargetBattleInfo[ i ].is_break = false;
			}
		}

		// 初期化処理（AIクラスから呼んでもらう）
		public void BaseInit( StateInfo state_info, Player ai_player, Player target_player )
		{
			// Must run before any Thinking* call, since it fills the action list and target slots
			// with objects and sets the state to START.
			m_StateInfo = state_info;
			m_AIPlayer = ai_player;
			m_TargetPlayer = target_player;
			m_State = STATE.START;
			for( int i = 0; i < m_RoutineDataList.Length; i++ )
			{
				m_RoutineDataList[i] = new RoutineData();
			}

			for( int i = 0; i < m_TargetBattleInfo.Length; i++ )
			{
				m_TargetBattleInfo[ i ] = new TargetBattleInfo();
			}

			// Loads the weights from index 7, as if the AI had 8 life cards. Each Thinking* call
			// reloads them from the real life count.
			UpdateCommonScore( 8 );

			// Subclass hook, run after all shared setup is done.
			Init();
		}
		
		// 各ステップに対応する行動決定処理の開始前処理を行う(対象のメソッドを呼んであげる。trueが返ったら処理終わり)
		public bool ThinkingPrepare()
		{
			// On the first poll in START this starts the coroutine. Later polls only report
			// whether END was reached. After END, every call returns true at once until
			// ThinkingReset.
			if ( m_State == STATE.START )
			{
				UpdateCommonScore( m_AIPlayer.LifeCard.Count );
				// アクションのインスタンスを呼び出し取得して、閣下ステップの処理を開始する
				m_AIPlayLogInfo = CreateAIPlayLogInfo( m_StateInfo, m_AIPlayer );
				StartCoroutine( PrepareLog( m_AIPlayLogInfo ) );

				m_State = STATE.THINKING;
			}

			return m_State == STATE.END;
		}
		
		// 各ステップに対応する行動決定処理の開始前処理を行う(対象のメソッドを呼んであげる。trueが返ったら処理終わり)
		public bool ThinkingCharge()
		{
			if( m_State == STATE.START )
			{
				UpdateCommonScore( m_AIPlayer.LifeCard.Count );
				m_AIPlayLogInfo = CreateAIPlayLogInfo( m_StateInfo, m_AIPlayer );
				StartCoroutine( ChargeLog( m_AIPlayLogInfo ) );
				
				m_State = STATE.THINKING;
			}
			
			return m_State == STATE.END;
		}
		
		public bool ThinkingMain( SkillFlow skill_flow )
		{
			if( m_State == STATE.START )
			{
				UpdateCommonScore( m_AIPlayer.LifeCard.Count );
				// アクションのインスタンスを呼び出し取得して、メインステップの処理を開始する
				m_AIPlayLogInfo = CreateAIPlayLogInfo( m_StateInfo, m_AIPlayer );
				StartCoroutine( MainLog( m_AIPlayLogInfo, skill_flow ) );

				m_State = STATE.THINKING;
			}

			return m_State == STATE.END;
		}

		public bool ThinkingBattle( SkillFlow skill_flow )
		{
			if( m_State == STATE.START )
			{
				UpdateCommonScore( m_AIPlayer.LifeCard.Count );
				// アクションのインスタンスを呼び出し取得して、バトルステップの処理を開始する
				m_AIPlayLogInfo = CreateAIPlayLogInfo( m_StateInfo, m_AIPlayer );
				StartCoroutine( BattleLog( m_AIPlayLogInfo, skill_flow ) );

				m_State = STATE.THINKING;
			}

			return m_State == STATE.END;
		}

		public bool ThinkingBullet(SkillFlow skill_flow)
		{
			if (m_State == STATE.START)
			{
				UpdateCommonScore( m_AIPlayer.LifeCard.Count );
				// アクションのインスタンスを呼び出し取得して、バレットステップの処理を開始する
				m_AIPlayLogInfo = CreateAIPlayLogInfo( m_StateInfo, m_AIPlayer );
				StartCoroutine( BulletLog(m_AIPlayLogInfo,skill_flow) );

				m_State = STATE.THINKING;
			}

			return m_State == STATE.END;
		}
		
		public bool ThinkingDefense( SkillFlow skill_flow )
		{
			if( m_State == STATE.START )
			{
				UpdateCommonScore( m_AIPlayer.LifeCard.Count );
				// アクションのインスタンスを呼び出し取得して、ディフェンスステップの処理を開始する
				m_AIPlayLogInfo = CreateAIPlayLogInfo( m_StateInfo, m_AIPlayer );
				StartCoroutine( DefenseLog( m_AIPlayLogInfo, skill_flow ) );

				m_State = STATE.THINKING;
			}

			return m_State == STATE.END;
		}

		public bool ThinkingCounterAttack( SkillFlow skill_flow )
		{
			if( m_State == STATE.START )
			{
				UpdateCommonScore( m_AIPlayer.LifeCard.Count );
				// アクションのインスタンスを呼び出し、カウンターアタックの処理を開始する
				m_AIPlayLogInfo = CreateAIPlayLogInfo( m_StateInfo, m_AIPlayer );
				StartCoroutine( CounterAttackLog( m_AIPlayLogInfo, skill_flow ) );

				m_State = STATE.THINKING;
			}

			return m_State == STATE.END;
		}

		public bool ThinkingCounterPlace( SkillFlow skill_flow )
		{
			if( m_State == STATE.START )
			{
				UpdateCommonScore( m_AIPlayer.LifeCard.Count );
				// アクションのインスタンスを呼び出し、カウンター配置の処理を開始する
				m_AIPlayLogInfo = CreateAIPlayLogInfo( m_StateInfo, m_AIPlayer );
				StartCoroutine( CounterPlaceLog( m_AIPlayLogInfo, skill_flow ) );

				m_State = STATE.THINKING;
			}

			return m_State == STATE.END;
		}

		// ブロッカー用
		public bool ThinkingBlockerSkill(SkillFlow skill_flow)
		{
			if ( m_State == STATE.START )
			{
				UpdateCommonScore( m_AIPlayer.LifeCard.Count );
				m_AIPlayLogInfo = CreateAIPlayLogInfo( m_StateInfo, m_AIPlayer );
				StartCoroutine( BlockerSkillLog( m_AIPlayLogInfo, skill_flow ) );

				m_State = STATE.THINKING;
			}

			return m_State == STATE.END;
		}

		// その他(超過アイコン、自動効果など)
		public bool ThinkingOtherSkill( SkillBase skill )
		{
			// Starts the overridable OtherSkillLog with the skill passed in, following the same
			// polling rules as the other Thinking* methods.
			if ( m_State == STATE.START )
			{
				UpdateCommonScore( m_AIPlayer.LifeCard.Count );
				m_AIPlayLogInfo = CreateAIPlayLogInfo( m_StateInfo, m_AIPlayer );
				StartCoroutine( OtherSkillLog( m_AIPlayLogInfo, skill ) );

				m_State = STATE.THINKING;
			}

			return m_State == STATE.END;
		}

		//次のフェーズに入る前に情報をリセットする
		public void ThinkingReset()
		{
			// Returns to START so the next Thinking* call starts a fresh coroutine and log.
			m_State = STATE.START;
		}

		//--------------------------------------------------------------------------
		// チュートリアル系
		//--------------------------------------------------------------------------
		public virtual bool IsPlayerFirst()
		{
			// With no AI player this reports true. Otherwise it compares the hero card's
			// PlayerType with Defines.PLAYER.PLAY.
			return ( m_AIPlayer != null )
			? m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY
			: true;
		}
			
		public virtual StateInfo.PHASE GetStartPhase()
		{
			return StateInfo.PHASE.START;
		}

		/// <summary>
		/// The tutorial hooks below do nothing or return false or 0 in this class, so an AI gets
		/// tutorial behaviour only where a subclass overrides them.
		/// </summary>
		public virtual void SetUpPrepare()
		{
		}
		
		public virtual bool IsPlayerCharge()
		{
			return false;
		}
		
		public virtual int SetUpMain()
		{
			return 0;
		}
		
		public virtual void SetUpMainStep( int step )
		{
		}
		
		public virtual bool IsCompleteMainStep( int step )
		{
			return false;
		}

		public virtual bool IsTutorialFinish()
		{
			return false;
		}

		public virtual bool IsTutorialDefeated()
		{
			return false;
		}

		// 次のチュートリアルを用意しているかどうか
		public virtual bool HasNextTutorial()
		{
			return false;
		}

		public virtual bool SetUpPrepareTutorialDialog()
		{
			return false;
		}
		
		public virtual bool SetUpChargeTutorialDialog()
		{
			return false;
		}
		
		public virtual bool SetUpMainTutorialDialog( int step )
		{
			return false;
		}
		
		public virtual bool SetUpBattleTutorialDialog()
		{
			return false;
		}

		public virtual bool SetUpBulletTutorialDialog()
		{
			return false;
		}
		
		public virtual bool SetUpDefenseTutorialDialog()
		{
			return false;
		}
		
		public virtual bool SetUpResultTutorialDialog()
		{
			return false;
		}
		
		// 上記いずれにも当てはまらないが、チュートリアルダイアログがあるフェーズの時に呼ばれる。
		public virtual bool SetUpCommonTutorialDialog( StateInfo.PHASE phase, int phase_state )
		{
			return false;
		}

		public virtual bool SetUpCommonTutorialStep(StateInfo.PHASE phase, int phase_state)
		{
			return false;
		}

		protected enum ACT_TYPE
		{
			NONE,
			HAND_OUT,					// 手札から
			HAND_OUT_BREAK,				// 手札からブレイク
			BATTLE_OUT,					// 配置から
			R_ACTIVE_SKILL_USE,			// 起動スキル(自身)
			B_ACTIVE_SKILL_USE,			// 起動スキル(バトル)
			R_EVOLUTION,				// 進化
			R_ATTACK,					// 攻撃(自身)
			B_BATTLE_ATTACK,			// 攻撃(バトル)
			B_LEADER_ATTACK,			// 攻撃(リーダーへ)
		};

		//行動の情報
		protected class RoutineData
		{
			public CardInfo card;				//行うカード情報
			public ACT_TYPE type;				//行動のカテゴリ（タイプ）
			public float point;					//行動の内容を評価した得点
			public int index;					//行動するボタンが配置の何番目か(-1で先頭)
			public CardInfo target_card;		//行動時に指定するカード情報
			public int skill_index;				//起動スキルの時にどのスキルを使うか
		}

		// Routineスレッドの状態を定義するenum型
		protected enum STATE
		{
			START,		//開始前
			THINKING,	//処理中
			END			//終了
		}

		// AIに初期化処理させるために呼ぶ処理
		protected virtual void Init()
		{
		}

		private PlayLogInfo CreateAIPlayLogInfo( StateInfo state_info, Player ai_player )
		{
			// The log gets its own shallow copy of the state, with PlayPlayerID set to the AI, so
			// the log is written from the AI's side without changing the shared state.
			PlayLogInfo log = new PlayLogInfo( state_info.Clone() );
			log.LogStateInfo.PlayPlayerID = ai_player.Info.ID;
			return log;
		}

		private void UpdateCommonScore( int life )
		{
			// Life count maps to a row in the score table: 3 life gives index 2, and 0 or fewer
			// gives index 0.
			int index = ( 0 < life ) ? ( life - 1 ) : 0;
			// Until mission data has loaded, the weights keep their previous values, which start
			// at 0.
			if( Field.Instance.m_MissionData.IsLoadFinish )
			{
				point_energy_num = Field.Instance.m_MissionData.CommonScoreDataList[index].energy_num_score;
				point_hand_num = Field.Instance.m_MissionData.CommonScoreDataList[index].hand_num_score;
				point_battle_num = Field.Instance.m_MissionData.CommonScoreDataList[index].battle_num_score;
				point_battle_power = Field.Instance.m_MissionData.CommonScoreDataList[index].battle_power_score;
				point_bullet_power = Field.Instance.m_MissionData.CommonScoreDataList[index].bullet_power_score;
			}
		}

		/// <summary>
		/// Per-unit weights, set only by UpdateCommonScore.
		/// </summary>
		protected float point_energy_num
		{
			get;
			private set;
		}

		protected float point_hand_num
		{
			get;
			private set;
		}

		protected float point_battle_num
		{
			get;
			private set;
		}

		protected float point_battle_power
		{
			get;
			private set;
		}

		protected float point_bullet_power
		{
			get;
			private set;
		}

		protected float GetEvaluation( EvaluationData data )
		{
			float point = 0;

			// Life is scored by adding the first life_num rows' life_score, so each extra life
			// card adds the score of its own row.
			for( int i = 0; i < data.life_num; i++ )
			{
				point += Field.Instance.m_MissionData.CommonScoreDataList[i].life_score;
			}

			point += data.energy_num * point_energy_num;
			point += data.hand_num * point_hand_num;
			point += data.battle_num * point_battle_num;
			// Power totals count per 1000. A battle_power of 3000 with a weight of 2 adds 6.
			point += ( data.battle_power / 1000.0f ) * point_battle_power;
			point += ( data.bullet_power / 1000.0f) * point_bullet_power;
			point += data.card_point;
			point += data.break_point;
			point += data.life_point;

			return point;
		}

		protected float GetEvaluationCard( CardInfo card_info )
		{
			float point = 0f;

			// A null card scores 0.
			if( card_info == null )
			{
				return point;
			}

			point += card_info.Cost * point_energy_num;
			point += ( card_info.Power / 1000.0f ) * point_battle_power;
			AICardScoreData score = Field.Instance.m_MissionData.GetAICardScore( card_info.SysID );
			// The card's own table score is picked by an index that the mission data derives from
			// the AI player.
			point += score.main_evaluation_score[ Field.Instance.m_MissionData.GetCardScoreIndex( m_AIPlayer ) ];

			return point;
		}

		//--------------------------------------------------------------------------
		// 行動データ周り
		//--------------------------------------------------------------------------
		//どう行動するかのデータを格納しているインデックスをリセットする
		protected void ClearRoutineDataList()
		{
			// Only the count is reset. Old entries stay in the array and are overwritten by later
			// SetRoutineData calls.
			m_RoutineIndex = 0;
		}
		
		//得点が一番高い行動のデータの得点を取得する
		protected float GetMaxRoutinePoint()
		{
			// The search starts at 0, so if no candidate scores above 0 the result is 0.
			float max_point = 0;
			for( int i = 0; i < m_RoutineIndex; i++ )
			{
				if( max_point < m_RoutineDataList[i].point )
				{
					max_point = m_RoutineDataList[i].point;
				}
			}
			return max_point;
		}
		
		//データリストから一番高い得点の行動データのインデックスを取ってくる
		protected int GetActRoutineIndex( float max_point )
		{
			int no = -1;
			
			Debug.Log( "max_point = " + max_point );
			// A max_point of 0 or less gives -1, meaning no action. On ties the earliest candidate
			// wins.
			if( max_point > 0 )
			{
				for( int i = 0; i < m_RoutineIndex; i++ )
				{
					if( m_RoutineDataList[i].point == max_point )
					{
						no = i;
						break;
					}
				}
			}
			return no;
		}

		//--------------------------------------------------------------------------
		// データリストに行動のデータを詰める処理
		//--------------------------------------------------------------------------
		// メインで行動するときのセット
		protected void SetMainRoutineData( CardInfo info,ACT_TYPE type,float point,CardInfo target_info )
		{
			// Main-phase actions always use index 0 and skill_index 1. SetMainSkillRoutineData is
			// the variant that passes a chosen skill.
			SetRoutineData( info,type,point,0,target_info,1 );
		}

		protected void SetMainSkillRoutineData( CardInfo info, ACT_TYPE type, float point, CardInfo target_info, int skill_index )
		{
			SetRoutineData( info, type, point, 0, target_info, skill_index );
		}

		//バトルで行動するときのセット
		protected void SetBattleRoutineData( CardInfo info,ACT_TYPE type,float point )
		{
			SetRoutineData( info, type, point, 0, null, 1 );
		}

		/// <summary>
		/// This overload records which position on the field the action uses. The other overload
		/// uses 0.
		/// </summary>
		protected void SetBattleRoutineData( CardInfo info, ACT_TYPE type, float point, int index )
		{
			SetRoutineData( info, type, point, index, null, 1 );
		}
		
		//データにカードの情報・行動の得点・行動のタイプを設定する処理
		protected void SetRoutineData( CardInfo info,ACT_TYPE type,float point,int index,CardInfo target_info,int skill_index )
		{
			// Fills the next slot and advances the count. The list holds 100 entries, so at most
			// 100 candidates fit between calls to ClearRoutineDataList.
			m_RoutineDataList[m_RoutineIndex].card = info;
			m_RoutineDataList[m_RoutineIndex].point = point;
			m_RoutineDataList[m_RoutineIndex].type = type;
			m_RoutineDataList[m_RoutineIndex].index = index;
			m_RoutineDataList[m_RoutineIndex].target_card = target_info;
			m_RoutineDataList[m_RoutineIndex].skill_index = skill_index;
			m_RoutineIndex++;
		}
	}
}
