using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog after a battle that cleared a daily mission: shows the money of the mission's first
/// M_mission_reward row, the one Defines.WinPlayerSet pays. OK closes it, runs the close proc
/// and destroys it.
/// </summary>
public class DailyBonusGetDialog : MonoBehaviour
{
	[SerializeField] private Text			m_MoneyText;
	[SerializeField] private EventButton	m_OkButton;

	private string m_MissionId = string.Empty;
	private System.Action m_CloseProc;

	public void SetMissionID( string mission_id )
	{
		m_MissionId = mission_id;
		if( m_MoneyText != null )
		{
			m_MoneyText.text = GetRewardMoney().ToString();
		}
	}

	private int GetRewardMoney()
	{
		foreach( M_mission_reward reward in ParameterM_mission_reward.Get() )
		{
			if( reward.mission_id == m_MissionId )
			{
				return reward.money;
			}
		}
		return 0;
	}

	public void Open( System.Action on_open, System.Action on_close )
	{
		m_CloseProc = on_close;
		gameObject.SetActive( true );
		if( m_OkButton != null )
		{
			m_OkButton.SetPointerClickProc( Close );
		}
		if( on_open != null )
		{
			on_open();
		}
	}

	public void Close()
	{
		if( m_CloseProc != null )
		{
			m_CloseProc();
		}
		Destroy( gameObject );
	}
}
