/*
 * Fires a sequence of KidanSingle launchers with cumulative delays and forwards each child's Hit
 * event as its own. State queries report the child fired most recently. Completion is read from
 * the last entry only.
 */
using UnityEngine;

 
public class KidanMulti : KidanLauncher
{
	[System.Serializable]
	public struct KIDAN_DATA
	{
		public KidanSingle	kidan;
		public float		delay;
		public bool			charge;
	};

	public KIDAN_DATA[]	kidanData;		//!< Single を持つ

	private int			nextKidanIndex;	//!< 次に発射する単発者のインデックス
	private Vector3		srcPos;			//!< 左側
	private Vector3		tgtPos;			//!< 右側
	private bool		isGard;			//!< かすっているかどうか

	// 階層の一番下から伝播

	protected void Start()
	{
		var ix = 0;
		foreach (var item in kidanData)
		{
			item.kidan.Hit += OnHitChildren;
			// Only the final entry is marked last, so receivers can tell the end of the volley.
			item.kidan.isLast = (ix == kidanData.Length - 1);
			ix++;
		}
	}

	protected void OnHitChildren(KidanLauncher kidan, bool isLast)
	{
		CallOnHit(kidan, isLast);
	}

	protected override void Update()
	{
		base.Update();
	}
	
	public override STATE GetState()
	{
		// nextKidanIndex was already advanced past the child just fired. Before the first child
		// fires it is 0, which gives IDLE.
		var currentKidanIndex = nextKidanIndex - 1;
		if (currentKidanIndex >= 0 && currentKidanIndex < kidanData.Length)
		{
			return kidanData[currentKidanIndex].kidan.GetState();
		}
		else
		{
			return STATE.IDLE;
		}
	}

	public override float GetStateTime()
	{
		// 現在撃っている玉を参照するので、次に撃つようインクリメントした分を戻す
		var currentKidanIndex = nextKidanIndex - 1;
		if (currentKidanIndex >= 0 && currentKidanIndex < kidanData.Length)
		{
			return kidanData[currentKidanIndex].kidan.GetStateTime();
		}
		else
		{
			return 0.0f;
		}
	}

	public override bool IsCompleted()
	{
		return kidanData[kidanData.Length - 1].kidan.IsCompleted();
	}

	public override void Fire(Transform src, Transform tgt, bool _isGard = false)
	{
		if (kidanData == null)
		{
			return;
		}

		srcPos = src.position;
		tgtPos = tgt.position;
		startTrans = src;
		endTrans = tgt;
		isGard    = _isGard;
		
		var delay = 0.0f;

		// Drops pending shots from an earlier Fire, so the index restart at 0 matches the new
		// schedule.
		CancelInvoke("fireOne");
		nextKidanIndex = 0;

		foreach (var item in kidanData)
		{
			item.kidan.ResetCompleteFlag();
			item.kidan.doCharge = item.charge;
			// Delays add up. Example: delays 0.2 and 0.3 fire the children at 0.2 s and 0.5 s.
			delay += item.delay;
			Invoke("fireOne", delay);
		}
	}

	void fireOne()
	{
		if (nextKidanIndex < 0 || nextKidanIndex >= kidanData.Length)
		{
			return;
		}
	
		// Each scheduled call fires the next child in array order with the stored transforms and
		// graze flag.
		kidanData[nextKidanIndex].kidan.Fire(startTrans, endTrans, isGard);
		nextKidanIndex++;
	}

}
