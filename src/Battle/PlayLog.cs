using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// The battle's play log. Every entry is recorded; entries made by the other side (the CPU's
	/// thinking routine) are also queued, and the phases and skills that wait for the other side
	/// take them one by one with GetLog. Entries of the play player, the one operating this
	/// device, are only recorded.
	/// </summary>
	public class PlayLog
	{
		// スキルのParamで共通部分の後に続くインデックス
		public const int SKILL_PARAM_COMMON_3 = 3;
		public const int SKILL_PARAM_COMMON_4 = 4;
		public const int SKILL_PARAM_COMMON_5 = 5;

		private static PlayLog s_instance = null;

		private Player m_PlayPlayer = null;
		private List<PlayLogInfo> m_LogList = new List<PlayLogInfo>();
		private Queue<PlayLogInfo> m_ReceiveQueue = new Queue<PlayLogInfo>();

		public static PlayLog Instance
		{
			get { return s_instance; }
		}

		// バトル開始時に作り直す
		public static void CreateInstance()
		{
			s_instance = new PlayLog();
		}

		public void SetPlayPlayer( Player player )
		{
			m_PlayPlayer = player;
		}

		public List<PlayLogInfo> GetLogList()
		{
			return m_LogList;
		}

		public void AddLog( PlayLogInfo log )
		{
			if( log == null ) return;

			m_LogList.Add( log );
			if( !IsPlayPlayerLog( log ) )
			{
				m_ReceiveQueue.Enqueue( log );
			}
		}

		/// <summary>
		/// Takes the oldest entry of the other side that has not been read yet, or null.
		/// </summary>
		public PlayLogInfo GetLog()
		{
			return ( m_ReceiveQueue.Count > 0 ) ? m_ReceiveQueue.Dequeue() : null;
		}

		/// <summary>
		/// True when the entry was made by the play player. Before a play player is set every
		/// entry counts as the play player's.
		/// </summary>
		public bool IsPlayPlayerLog( PlayLogInfo log )
		{
			if( m_PlayPlayer == null ) return true;
			if( log == null || log.LogStateInfo == null ) return false;
			return log.LogStateInfo.PlayPlayerID == m_PlayPlayer.Info.ID;
		}
	}
}
