/*
 * Starts in the exit phase, so the first Update loads StartUpScene; the download phase has no
 * handling.
 */
using UnityEngine;

public class OBBStartScene : MonoBehaviour {

	/// <summary>
	/// フェーズ
	/// </summary>
	enum PHASE
	{
		OBB_DOWNLOAD,
		EXIT,
	}

	PHASE m_Phase;

	void Awake()
	{
		m_Phase = PHASE.EXIT;
	}
	
	void Update()
	{
		switch (m_Phase)
		{
			case PHASE.EXIT:
				Application.LoadLevel ("StartUpScene");
				break;
		}
	}

}
