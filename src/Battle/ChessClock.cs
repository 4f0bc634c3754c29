/*
 * Keeps a countdown timer in seconds for each of two sides and runs down the counting side using
 * real time, so game time scaling doesn't affect it. CountStart picks the side and starts the
 * clock, Update drives ClockUpdate every frame, and StopTime halts it. SetLimitless fixes both
 * timers at the limitless value and makes the setters and the countdown leave them alone.
 */
using UnityEngine;

namespace Battle
{
	public class ChessClock : SingletonMonoBehaviour<ChessClock>
	{
		int m_CountPlayer = 0;

		/// <summary>
		/// Indexed by (int)Defines.PLAYER, so the PLAY and COM values must cast to 0 and 1.
		/// </summary>
		float[] m_PlayerTimer = new float[2];
		float[] m_PlayerTimeMax = new float[2];

		bool m_IsStop = true;
		bool m_IsLimitless = false;
		bool m_IsAllCount = false;
		float m_CountTime = 0;
		
		//指定用
		float m_MemTime = 0.0f;

		// 今、プレイヤー側のターンかどうか
		bool m_IsPlayerTurn = false;

		protected override void Init()
		{
			for( int cnt=0; cnt < m_PlayerTimer.Length; ++cnt ) 
			{
				m_PlayerTimer[cnt] = Defines.TURN_ALLOTTED_TIME;
				m_PlayerTimeMax[cnt] = Defines.TURN_ALLOTTED_TIME;
			}
			m_IsStop = true;
		}

		public void SetLimitless()
		{
			m_IsLimitless = true;
			for( int cnt=0; cnt < m_PlayerTimer.Length; ++cnt ) 
			{
				m_PlayerTimer[cnt] = Defines.LIMITLESS_TIME;
				m_PlayerTimeMax[cnt] = Defines.LIMITLESS_TIME;
			}
		}

		public void SetAllCount( bool enable )
		{
			m_IsAllCount = enable;
		}

		public void ResetTime( Defines.PLAYER type )
		{
			if(!m_IsLimitless)
			{
				m_PlayerTimer[(int)type] = Defines.TURN_ALLOTTED_TIME;
				m_PlayerTimeMax[(int)type] = Defines.TURN_ALLOTTED_TIME;
			}
		}

		/// <summary>
		/// Restarting the reference time here means the first update charges only time passed after
		/// this call.
		/// </summary>
		public void CountStart( Defines.PLAYER type ) 
		{
			m_CountPlayer = (int)type;
			m_IsStop = false;
			m_CountTime = Time.realtimeSinceStartup;

			if(type == Defines.PLAYER.PLAY){
				m_IsPlayerTurn = true;
			}
			else {
				m_IsPlayerTurn = false;
			}
		}

		/// <summary>
		/// Added time is capped at the side's current maximum, so a timer can't grow past its last
		/// SetTime or reset value.
		/// </summary>
		public void AddTime( Defines.PLAYER type, float time )
		{
			if(!m_IsLimitless)
			{
				m_PlayerTimer[(int)type] += time;
				if(m_PlayerTimer[(int)type] > m_PlayerTimeMax[(int)type])
				{
					m_PlayerTimer[(int)type] = m_PlayerTimeMax[(int)type];
				}
			}
		}

		public bool IsStop() 
		{
			return m_IsStop;
		}

		public void StopTime() 
		{
			m_IsStop = true;
		}

		public int GetDispTime( Defines.PLAYER type ) 
		{
			return Mathf.Max( (int)m_PlayerTimer[(int)type] , 0 );
		}

		/// <summary>
		/// Unlike GetDispTime, this can return a negative value once a timer has run past zero.
		/// </summary>
		public int GetRealTime( Defines.PLAYER type ) 
		{
			return (int)m_PlayerTimer[(int)type];
		}

		public void SetTime( Defines.PLAYER type, float time ) 
		{
			if(!m_IsLimitless)
			{
				m_PlayerTimer[(int)type] = time;
				m_PlayerTimeMax[(int)type] = time;
			}
		}

		public Defines.PLAYER GetCountPlayer() 
		{
			return (Defines.PLAYER)m_CountPlayer;
		}

		public bool IsTimeOut( Defines.PLAYER type )
		{
			return m_PlayerTimer[(int)type] <= 0 ? true : false;
		}

		/// <summary>
		/// Stops the clock and keeps the side's old value in a single slot; EndOpponentTime with
		/// the same side restores it, and a second call before that overwrites the slot.
		/// </summary>
		public void SetOpponentTime( Defines.PLAYER type, int time ) {
			if(!m_IsLimitless)
			{
				StopTime();
				m_MemTime = m_PlayerTimer[(int)type];
				m_PlayerTimer[(int)type] = time;
				m_CountPlayer = (int)type;
			}
		}

		public void EndOpponentTime( Defines.PLAYER type ) {
			if(!m_IsLimitless)
			{
				m_PlayerTimer[(int)type] = m_MemTime;
				m_MemTime = 0;
				m_CountPlayer = (int)type;
			}
		}

		void Update() 
		{
			ClockUpdate();
		}

		public void ClockUpdate() 
		{
			// nowTime is the elapsed real time negated. Example: 0.02 s since the last update
			// takes 30.00 to 29.98. The reference is updated even when stopped, so paused time is
			// never charged later.
			float nowTime = m_CountTime - Time.realtimeSinceStartup;
			m_CountTime = Time.realtimeSinceStartup;

			if( m_IsStop == false && m_IsLimitless == false ) 
			{
				m_PlayerTimer[m_CountPlayer] += nowTime;
			}
			// In all-count mode the other side also loses time, so both timers run down together.
			if(m_IsAllCount == true && m_IsLimitless == false)
			{
				int target = m_CountPlayer == (int)Defines.PLAYER.PLAY ? (int)Defines.PLAYER.COM : (int)Defines.PLAYER.PLAY;
				m_PlayerTimer[ target ] += nowTime;
			}
		}

		public bool IsPlayerTurn()
		{
			return m_IsPlayerTurn;
		}
	}
}
