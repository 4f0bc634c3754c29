/*
 * Holds the shared battle state (turn count, phase, judgement and a turn order of player IDs) and
 * animates the battle's target arrow. StateInfo steps through OrderArray to decide whose turn it
 * is, falls back to PlayPlayerID when no order is set, and can be cloned so a log keeps its own
 * snapshot. TargetArrow builds a cubic Bezier path from a start point to an end point and moves 16
 * cubes along it in a chain of LeanTween moves, fading each cube as it nears the end. SetCamera
 * must be called before SetPos, and Cancel stops the chain.
 */
using UnityEngine;
using System;
using System.Text;

namespace Battle
{
	[Serializable]
	public class StateInfo : ICloneable
	{
		public int BattleID;			// 試合を識別するID
		public int PlayPlayerID;		// プレイヤー側のプレイヤーID
		public int EnemyPlayerID;		// 敵側のプレイヤーID
		public int Turn;				// ターン数
		public PHASE Phase;				// 現在のフェーズ
		public bool IsBattleFlag;		// バトル中か(ターンチェック中のアクションなどが可能な瞬間にはチェックを挟めるようにするフラグ)
		public bool IsBattleChange;		// カード使用時に停止するときに用いるフラグ
		public bool IsCombo;			// コンボか(ブレイク行動など2段以上でダメージを出すか判別)
		public JUDGE JudgeType;
		public int WinPlayerID;			// 勝利したプレイヤーID
		/// <summary>
		/// Player IDs in turn order. When null, turn queries fall back to PlayPlayerID and
		/// ChangeNextPlayer does nothing.
		/// </summary>
		public int[] OrderArray;
		/// <summary>
		/// Position in OrderArray of the player whose turn it is. The wrap in ChangeNextPlayer
		/// keeps it below OrderArray.Length.
		/// </summary>
		public int OrderIndex;

		public enum JUDGE
		{
			NONE = 0,
			TIME_OUT,					// 時間切れ判定
			GIVEUP,						// リーダーダメージによる判定
			DECKOUT,					// デッキ無しによる判定
			LIFELESS,					// 手札無しによる判定
			TUTORIAL_FINISH				// チュートリアル終了による判定
		}

		public enum PHASE
		{
			PREPARE = 0,
			START,
			DRAW,
			CHARGE,
			MAIN,
			BATTLE,
			DEFENSE,
			RESULT,
			END,
			JUDGE,
			NUM,
			// The battle's result effects are the RESULT phase.
			EFFECT = RESULT,
		}


		public StateInfo()
		{
		}
		/// <summary>
		/// Starts at turn 1 in PREPARE with the first entry of order to move. Only the array
		/// reference is stored, so later changes to order are seen here.
		/// </summary>
		public StateInfo( int battle_id,int play_player_id,int enemy_player_id,int[] order )
		{
			BattleID = battle_id;
			PlayPlayerID = play_player_id;
			EnemyPlayerID = enemy_player_id;
			Turn = 1;
			Phase = PHASE.PREPARE;
			OrderArray = order;
			OrderIndex = 0;
		}
		/// <summary>
		/// Copies only BattleID, Turn, Phase, OrderArray and OrderIndex. The player IDs, flags,
		/// JudgeType and WinPlayerID keep their defaults, and OrderArray is the same array as in
		/// info.
		/// </summary>
		public StateInfo( StateInfo info )
		{
			BattleID = info.BattleID;
			Turn = info.Turn;
			Phase = info.Phase;
			OrderArray = info.OrderArray;
			OrderIndex = info.OrderIndex;
		}
		//--------------------------------------------------------------------------
		public PhaseBase GetPhaseInstance()
		{
			// The phase object comes from the Field singleton, not from the Phase field, so the
			// two can differ.
			return Field.Instance.GetNowPhaseInstance();
		}
		public int GetPhaseState()
		{
			return GetPhaseInstance().GetPhaseState();
		}
		public int GetCurrentPlayerID()
		{
			if( OrderArray != null )
			{
				return OrderArray[OrderIndex];
			}
			return PlayPlayerID;
		}
		public void ChangeNextPlayer()
		{
			// Turn counts every hand-over, not full rounds. With two IDs: index 0 and turn 1
			// become index 1 and turn 2; the next call makes index 2, which wraps to 0, and turn
			// 3.
			if( OrderArray != null )
			{
				OrderIndex++;
				Turn++;
				if( OrderIndex >= OrderArray.Length )
				{
					OrderIndex = 0;
				}
			}
		}
		public bool IsPlayFirst()
		{
			if( OrderArray != null )
			{
				// The first entry of the order moves first. With no order set, this reports false.
				return OrderArray[0] == PlayPlayerID;
			}
			return false;
		}
		public bool IsPlayPlayer()
		{
			return PlayPlayerID == GetCurrentPlayerID();
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// Clone this instance. Only Overwrite if MemberwiseClone is unusable.
		/// </summary>
		public StateInfo Clone()
		{
			// MemberwiseClone is shallow, so the clone shares OrderArray with this instance while
			// its value fields are independent copies.
			return (StateInfo)MemberwiseClone();
		}
		object ICloneable.Clone()
		{
			return Clone();
		}
		public override string ToString()
		{
			// Only four fields are written, e.g. {Turn:3,OrderIndex:0,Phase:MAIN,JudgeType:NONE}.
			StringBuilder sb = new StringBuilder();
			sb.Append( "{" );
			sb.Append( "Turn:" + Turn );
			sb.Append( ",OrderIndex:" + OrderIndex );
			sb.Append( ",Phase:" + Phase.ToString() );
			sb.Append( ",JudgeType:" + JudgeType.ToString() );
			sb.Append( "}" );
			return sb.ToString();
		}
	}

	/// <summary>
	/// ターゲット矢印
	/// </summary>
	public class TargetArrow : MonoBehaviour
	{
		public GameObject				Arrow;				// 矢印画像

		SpriteRenderer					ArrowRenderer;

		private const int				CubeNum = 16;		// キューブの数
		/// <summary>
		/// Step time used once a cube has wrapped past the end. From a restart until then, the
		/// shorter CubeStartMoveTime applies, so the first pass runs faster.
		/// </summary>
		private const float				CubeMoveTime = 0.15f;
		private const float				CubeStartMoveTime = 0.05f;
		/// <summary>
		/// Path-parameter gap between neighbouring cubes. At 1/15, cubes 0 to 15 start at 0 down to
		/// -15/15, which spans one full path length.
		/// </summary>
		private const float				CubeInterval = (1.0f / 15.0f);	// キューブの間隔

		/// <summary>
		/// Null before the first SetPos and again after Cancel. A null path forces a restart in
		/// SetPos and ends the tween chain in SetCubeTween.
		/// </summary>
		private LTBezierPath			m_LTBezierPath = null;
		private Vector3					m_End;
		private Camera					m_Camera;

		private float					m_CubeMoveTime;
		private float					m_CubeInterval;

		private Cube[]					m_Cube = new Cube[CubeNum];
		private LTDescr[]				m_CubeTween = new LTDescr[CubeNum];
		
		/// <summary>
		/// Point is the cube's parameter on the path: 0 to 1 covers the path, and a negative value
		/// means the cube has not entered it yet. Target is where its current tween heads.
		/// </summary>
		class Cube
		{
			public float			Point;
			public GameObject		Object;
			public Vector3			Target;
			public MeshRenderer		Renderer;
		}


		void Awake()
		{
			// Creates 16 hidden cube instances from the loaded prefab, parented to this object,
			// and hides the arrow sprite until SetPos shows it.
			string Path = StringTable.Instance.GetBuiltInFilePath("prefab/battle/ArrowCube" );
			UnityEngine.Object obj = Resources.Load( Path );
			ArrowRenderer = Arrow.GetComponent<SpriteRenderer>();
			ArrowRenderer.enabled = false;

			for( int i = 0; i < m_Cube.Length; i++ )
			{
				Cube temp = new Cube();
				GameObject obj2 = Instantiate( obj ) as GameObject;
				obj2.transform.parent = transform;
				temp.Object = obj2;
				temp.Renderer = obj2.GetComponent<MeshRenderer>();
				m_Cube[i] = temp;
				temp.Renderer.enabled = false;
			}
		}

		void Update()
		{

		}
		
		public void SetCamera( Camera camera )
		{
			m_Camera = camera;
		}
		
		public void SetPos( Vector3 start, Vector3 end, bool reset = false)
		{
			transform.localPosition = start;
			// The arrow sprite sits at the end point, moved 5 units toward negative z.
			Arrow.transform.position = end + new Vector3( 0.0f, 0.0f, -5.0f );
			m_End = end;
			bool flg = ( m_LTBezierPath == null );
			// Both middle control points are (start + end + camera position) / 3, which bends the
			// curve toward the camera. m_Camera must already be set.
			m_LTBezierPath = new LTBezierPath( new Vector3[4] { start, (start + m_End + m_Camera.transform.localPosition) / 3.0f, (start + m_End + m_Camera.transform.localPosition) / 3.0f, m_End } );
			
			// The path is rebuilt on every call, but the cubes restart only on the first call
			// after creation or Cancel, or when reset is true. Otherwise the running cubes pick up
			// the new path on their next step.
			if( flg || reset )
			{
				LeanTween.cancel(  Arrow );
				ArrowRenderer.enabled = true;
				LeanTween.alpha( Arrow, 1.0f, 0.1f );
				CubeInit( start );
				// Cube 0 leads. Only its tween carries CubeComplete, which then advances every
				// cube, so cube 0 paces the whole chain.
				Cube cube = m_Cube[0];
				cube.Renderer.enabled = true;
				cube.Point += CubeInterval;
				LeanTween.cancel( cube.Object );
				cube.Target = m_LTBezierPath.point( cube.Point );
				
				m_CubeTween[0] = LeanTween.move( cube.Object, cube.Target, m_CubeMoveTime ).setOnComplete( CubeComplete ).setOnUpdate( CubeUpdate, null ).setOnUpdateParam( 0 );
				
				for( int i = 1; i < m_Cube.Length; i++ )
				{
					cube = m_Cube[i];
					cube.Point += CubeInterval;
					// Cubes whose point is still negative have not entered the path, so they wait
					// at start.
					if( cube.Point >= 0.0f )
					{
						LeanTween.cancel( cube.Object );
						cube.Target = m_LTBezierPath.point( cube.Point );
						m_CubeTween[i] = LeanTween.move( cube.Object, cube.Target, m_CubeMoveTime ).setOnUpdate( CubeUpdate, null ).setOnUpdateParam( i );
					}
					else
					{
						cube.Object.transform.position = start;
					}
					cube.Renderer.enabled = true;
				}
			}
		}
		
		public void ArrowEnable( bool enable )
		{
			ArrowRenderer.enabled = enable;
		}
		
		public void Cancel()
		{
			// Nulling the path stops the chain, because SetCubeTween then returns before
			// scheduling another CubeComplete.
			ArrowRenderer.enabled = false;
			for( int i = 0; i < m_Cube.Length; i++ )
			{
				LeanTween.cancel( m_Cube[i].Object );
				m_Cube[i].Renderer.enabled = false;
			}
			m_LTBezierPath = null;
		}
		
		//--------------------------------------------------------------------------
		// キューブの初期化
		//--------------------------------------------------------------------------
		private void CubeInit( Vector3 start_pos)
		{
			m_CubeMoveTime = CubeStartMoveTime;
			
			for( int i = 0; i < m_Cube.Length; i++ )
			{
				// Cube i starts i intervals behind the path start. For example, cube 3 is at -0.2,
				// so it first appears three steps after cube 0.
				m_Cube[i].Point = CubeInterval * -i;
				m_Cube[i].Object.transform.position = start_pos;
			}
		}
		
		//--------------------------------------------------------------------------
		// キューブの更新
		//--------------------------------------------------------------------------
		private void CubeUpdate( float value, object obj )
		{
			// obj is the cube index attached through setOnUpdateParam.
			m_Cube[(int)obj].Object.transform.LookAt( m_Cube[(int)obj].Target,Vector3.up );
			float distance = Vector3.Distance( m_Cube[(int)obj].Object.transform.position, m_End );
			// Within 100 units of the end, alpha is distance / 100; 40 units gives 0.4. Farther
			// away the cube is opaque.
			if( distance < 100.0f )
			{
				Color color = m_Cube[(int)obj].Renderer.material.color;
				color.a = distance / 100.0f;
				m_Cube[(int)obj].Renderer.material.color = color;
			}
			else
			{
				Color color = m_Cube[(int)obj].Renderer.material.color;
				color.a = 1.0f;
				m_Cube[(int)obj].Renderer.material.color = color;
			}
		}
		
		private void CubeComplete()
		{
			for( int i = 0; i < m_Cube.Length; i++ )
			{
				// Every cube advances one step, and only cube 0 is flagged to carry the next
				// completion callback.
				SetCubeTween( i, i == 0 );
			}
		}
		
		private void SetCubeTween( int index, bool is_complete )
		{
			if( m_LTBezierPath == null )
			{
				return;
			}
			m_Cube[index].Point += CubeInterval;
			// Passing 1.05 means the cube has gone beyond the end. From point 1.0, the next step
			// gives 16/15 ≈ 1.067, so the cube snaps back to the path start and later steps use
			// CubeMoveTime.
			if( m_Cube[index].Point > 1.05f )
			{
				m_CubeMoveTime = CubeMoveTime;
				m_Cube[index].Point = 0.0f;
				m_Cube[index].Object.transform.position = m_LTBezierPath.point( m_Cube[index].Point );
				
				// A trailing cube waits at the start for this cycle. Cube 0 still tweens toward
				// point 0 so that a completion callback keeps the chain going.
				if( is_complete == false )
				{
					return;
				}
			}
			
			if( m_Cube[index].Point >= 0.0f )
			{
				m_Cube[index].Target = m_LTBezierPath.point( m_Cube[index].Point );
				
				m_CubeTween[index] = LeanTween.move( m_Cube[index].Object, m_Cube[index].Target, m_CubeMoveTime ).setOnUpdate( CubeUpdate, null ).setOnUpdateParam( index );
				if( is_complete )
				{
					m_CubeTween[index].setOnComplete( CubeComplete );
				}
			}
		}
	}
}
