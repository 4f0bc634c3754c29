using System;

namespace Battle
{
	/// <summary>
	/// One entry of the play log: what a player did (LogType), the state it was done in
	/// (LogStateInfo, whose PlayPlayerID names the player who made the entry), the numbers that
	/// describe it (Param, laid out per type) and a set of flags, mostly the indexes of the energy
	/// cards used to pay.
	/// </summary>
	[Serializable]
	public class PlayLogInfo
	{
		// Param の数（スキルの選択インデックスは255まで）
		public const int PARAM_NUM = 256;

		public enum TYPE
		{
			NONE = 0,
			ORDERDECIDE,		// 先攻後攻決め
			MULLIGAN,			// 引き直し
			CHARGE,				// チャージ
			NON_CHARGE,			// チャージしない
			MAIN_SELECT,		// メインでのカード使用
			MAIN_END,			// メイン終了
			ACTIVATED_SKILL,	// 起動スキル
			EVOLUTION,			// 進化
			COOPERATION,		// 協力
			UPGRADE,			// アップグレード
			UNION,				// 合体
			BATTLE_SELECT,		// 攻撃の選択
			BATTLE_BULLET,		// 攻撃側のバレット
			BATTLE_END,			// 攻撃終了
			ATTACK,				// 攻撃
			DEFENSE_SELECT,		// 防御の選択
			DEFENSE_BULLET,		// 防御側のバレット
			DEFENSE_DROP,		// 防御側のドロップ
			DEFENSE_END,		// 防御終了
			SKILL,				// スキルの選択結果
			SKILL_EXEC,			// スキルを使うかどうか
			COUNTER_EXEC,		// カウンターの発動
			BLOCKER_EXEC,		// ブロッカーの発動
			WAIT,				// 待ち
		}

		/// <summary>
		/// Param indexes of the card logs: the acting card (POSITION, INDEX), and in a battle
		/// selection the attacking card then its target.
		/// </summary>
		public enum PARAM
		{
			POSITION				= 0,
			INDEX					= 1,
			ATTACK_SELECT_POSITION	= 0,
			ATTACK_SELECT_INDEX		= 1,
			TARGET_SELECT_POSITION	= 2,
			TARGET_SELECT_INDEX		= 3,
		}

		/// <summary>
		/// Param indexes that a skill fills after the common skill entries of SkillBase.SKILL_PARAM
		/// (position, index, skill index).
		/// </summary>
		public enum SKILL_PARAM
		{
			NUM		= SkillBase.SKILL_PARAM.ADD_START,
			INDEX_1,
			INDEX_2,
			INDEX_3,
			INDEX_4,
		}

		public TYPE			LogType		= TYPE.NONE;
		public StateInfo	LogStateInfo;
		public int[]		Param		= new int[PARAM_NUM];
		private bool[]		m_Flag		= new bool[PARAM_NUM];

		public PlayLogInfo()
		{
			LogStateInfo = new StateInfo();
		}

		/// <summary>
		/// The log keeps its own copy of the state, so that setting its PlayPlayerID never
		/// changes the field's state.
		/// </summary>
		public PlayLogInfo( StateInfo state_info )
		{
			LogStateInfo = ( state_info != null ) ? state_info.Clone() : new StateInfo();
		}

		public void ClearParam()
		{
			Array.Clear( Param, 0, Param.Length );
		}

		public void SetFlag( int index, bool enable = true )
		{
			if( index >= 0 && index < m_Flag.Length )
			{
				m_Flag[index] = enable;
			}
		}

		public bool IsFlag( int index )
		{
			return ( index >= 0 && index < m_Flag.Length ) && m_Flag[index];
		}

		public void ClearFlag()
		{
			Array.Clear( m_Flag, 0, m_Flag.Length );
		}

		public PlayLogInfo Clone()
		{
			PlayLogInfo log = (PlayLogInfo)MemberwiseClone();
			log.LogStateInfo = ( LogStateInfo != null ) ? LogStateInfo.Clone() : null;
			log.Param = (int[])Param.Clone();
			log.m_Flag = (bool[])m_Flag.Clone();
			return log;
		}
	}
}
