/*
 * Pooled record for one active instance of a node: kill flags, links to parent, spawn target and
 * children, and two work lists. Works wait in works until their delay passes, then move to
 * active_works. Clear resets everything for reuse.
 */
using UnityEngine;

public class Runtime : MyNode<Runtime> {

	//■■■ メンバ変数
	[System.Flags]
	public enum AME_STATE {
		/// <summary>
		/// KILL marks a runtime for removal in CleanUpNode; ACCEPT_KILL lets it finish once it has
		/// no works left.
		/// </summary>
		KILL = (1<<3),	//削除可能
		ACCEPT_KILL = (1<<2),	//生成しているモノを削除しても良い　※ Killされていないランタイムへ適用される
		ROOT = (1<<1),
	}
	[System.NonSerialized]public AME_STATE	state;
	[System.NonSerialized]public ESSNode	essNode;
	
	[System.NonSerialized]public Runtime		parent_runtime;
	/// <summary>
	/// Runtime whose particle node receives spawn particles when this runtime's works time out.
	/// </summary>
	[System.NonSerialized]public Runtime		spawn_runtime;

	[System.NonSerialized]public float 		amount;
	[System.NonSerialized]public uint 		count;	
	[System.NonSerialized]public RuntimeWork	work;
	[System.NonSerialized]public MyLinkedList<Runtime>		children = new MyLinkedList<Runtime>();

	[System.NonSerialized]public MyLinkedList<RuntimeWork>	works = new MyLinkedList<RuntimeWork>();
	[System.NonSerialized]public MyLinkedList<RuntimeWork>	active_works = new MyLinkedList<RuntimeWork>();

	
	//■■■ メンバ関数
	public void Clear () {
		// Resets the state and empties the lists so a pooled runtime starts fresh.
		state = 0;
		amount  = count = 0;
		children.Clear();
		works.Clear();
		active_works.Clear();
		spawn_runtime = null;
		parent_runtime = null;
		work = null;
	}
}
