/*
 * Base for the nodes of an effect tree: each node links to its parent, child nodes and root, and
 * keeps a list of runtimes, each holding that node's live works. UpdateNode steps every runtime
 * through UpdateEffect, which retires finished runtimes, activates delayed works, calls the
 * subclass UpdateRuntime and applies field children. Draw is for the subclass, and CleanUpNode
 * later unlinks and frees runtimes flagged KILL. CreateRuntimeGroup builds a chain of runtimes
 * down the particle children.
 */
using UnityEngine;
using System.Collections.Generic;

public class ESSNode : MonoBehaviour {

	[HideInInspector] public ESSNode 		ParentNode;
	[HideInInspector] public ESSNode[]		ChildNodes;
	[HideInInspector] public ESSRoot		ecb;
	[System.NonSerialized]public Renderer	rendr;
	[System.NonSerialized]public Transform	myTrans;
	[System.NonSerialized]public Transform	parentTrans;

	/// <summary>
	/// Per-node runtime list; the node owns the list but runtimes are returned to the root's pool
	/// when freed.
	/// </summary>
	[System.NonSerialized]public int					runtimeCreateIndex;



	public esNode			_node;

	[Disable]
	public		 int				numMaxWork=1;

	[System.NonSerialized]
	public LinkedList<Runtime> runtimes = new LinkedList<Runtime>();
		
	protected float unit_frame { get{ return ecb._am_unit_frame; } }
	/// <summary>
	/// Frame step in seconds, taking 60 frames per second as the unit.
	/// </summary>
	protected float unit_time { get{ return ecb._am_unit_frame/60.0f; } }

	//-----------------------------------------------
	public virtual void     SetNode(esNode n) { _node = n; }
	//郡の判定
	public virtual bool IsEmitter() { return false; }
	public virtual bool IsParticle() { return false; }
	public virtual bool IsField() { return false; }

	/// <summary>
	/// Child nodes come from direct child transforms; only when none exist are grandchildren
	/// searched. Each found node gets this node as parent and then builds its own list.
	/// </summary>
	protected virtual void InitChildListRecursive() {
		List<ESSNode>	list = new List<ESSNode>();
		foreach( Transform t in transform ) {
			ESSNode essNode = t.GetComponent<ESSNode>();
			if( essNode != null ) { 
				list.Add( essNode );
				essNode.ParentNode = this;
			}
		}

		// 1層目に無かった場合は2層目を走査
		if( list.Count == 0 ) {
			foreach( Transform t in transform ) {
				foreach( Transform t2 in t ) {
					ESSNode essNode = t2.GetComponent<ESSNode>();
					if( essNode != null ) { 
						list.Add( essNode );
						essNode.ParentNode = this;
					}
				}
			}
		}

		ChildNodes = list.ToArray();

		foreach( ESSNode childNode in ChildNodes ) {
			childNode.InitChildListRecursive();
		}
	}

	public virtual void CreateVert() {}

	/// <summary>
	/// Caches renderer and transforms; assumes this object has a parent transform.
	/// </summary>
	public virtual void NodeStart () { rendr = GetComponent<Renderer>(); myTrans = transform;  parentTrans = myTrans.parent.transform; }

	public void SetRedererEnabled ( bool enable ) {
		if( rendr ) { rendr.enabled = enable; }
	}

	public void UpdateNode () {
		//--- エントリとアクティブランタイムの更新
		LinkedListNode<Runtime> C_ = runtimes.First;
		while( C_ != null ) {
			Runtime runtime = C_.Value;
			C_ = C_.Next;
			
			UpdateEffect( runtime );
		}
	}

	//メインスレッドでやる処理
	public virtual void Draw () {
	}

	public void CleanUpNode () {
		//--- エントリとアクティブランタイムの更新
		LinkedListNode<Runtime> C_ = runtimes.First;
		while( C_ != null ) {
			Runtime runtime = C_.Value;
			LinkedListNode<Runtime> C_next = C_;
			C_ = C_next.Next;
			
			// Only runtimes flagged KILL are removed; the next node is taken before removal.
			// Children lose their back link before the runtime goes back to the pool.
			if( (runtime.state & Runtime.AME_STATE.KILL)!=0 ) { 
				runtimes.Remove( C_next );

				//■■■親子関係の切断
				
				//子を切断
				for( Runtime it = runtime.children.First; it != null; it = it.Next ) {
					it.parent_runtime = null;
				}
				runtime.children.Clear();
				
				// ランタイム解放(ここでワーク控えと、アクティブワークの処理も行う）
				ecb.FreeRuntime( runtime );
			}
		}
	}


	//-----------------------------------------------
	//-----------------------------------------------
	// エントリーの更新
	private void  UpdateEffect( Runtime runtime ) {
		//ランタイムに紐づいている子ランタイムが全部殺せるなら殺して去る
		if( (runtime.state & Runtime.AME_STATE.ACCEPT_KILL)!=0 && runtime.works.Count + runtime.active_works.Count == 0 ) {
			if( runtime.spawn_runtime!=null ) {
				runtime.spawn_runtime.state |= Runtime.AME_STATE.ACCEPT_KILL;
			}
			runtime.state |= Runtime.AME_STATE.KILL;
			return;
		}

		//--- エントリーの位置更新とWorkの管理
		// エミッターの場合
		if( _node.IsEmitter() && runtime.work != null ) {
			
			// For emitters, UpdateRuntime returning true ends the runtime and lets every child
			// runtime finish once its works run out.
			if( UpdateRuntime( runtime ) ) {
				runtime.state |= Runtime.AME_STATE.KILL;

				//生成したランタイムを全部殺す
				for(Runtime r = runtime.children.First; r != null; r = r.Next ) {
					r.Value.state |= Runtime.AME_STATE.ACCEPT_KILL;
				}
				return;
			}

			// 場の処理
			for( int i=0; i<ChildNodes.Length; i ++ ) {
				ESSNode node = ChildNodes[i];
				if( node.IsField() == false ) continue;
				node.Apply(runtime.work);
			}
		}

		// パーティクルの場合 
		if( _node.IsParticle() ) {
			//--- ワークの初期化
			RuntimeWork work = runtime.works.First;
			while( work != null ) {
				RuntimeWork w = work.Value;
				work = work.Next;		// 次のワークを取得しておく
				
				w.time += unit_frame;
				
				// A pending work becomes active once its frame count passes zero; the step just
				// added is taken back because UpdateRuntime adds it again. Example: start delay 2,
				// step 1: time goes -2, -1, 0, then 1, is reset to 0, moves to active, and
				// UpdateRuntime makes it 1.
				if( w.time > 0 ) {
					w.time -= unit_frame;	//前のフレームでの生成(1フレーム生かしておく）

					//生成したワークを消す
					runtime.works.Remove( w );
					//アクティブなワークに入れる
					runtime.active_works.AddLast( w );
				}
			}
			
			UpdateRuntime( runtime );
			
			// 場の処理
			for( int i=0; i<ChildNodes.Length; i ++ ) {
				ESSNode node = ChildNodes[i];
				if( node.IsField() == false ) continue;
				// Field children receive the first active work.
				node.Apply(runtime.active_works.First);
			}
		}
	}

	//ソート用にOrderInLayerを設定する。
	public virtual void SetOrderInLayerWithRuntimeCreationOrder ( int unit ) {
		for( int i=0; i<ChildNodes.Length; i ++ ) {
			ChildNodes[i].SetOrderInLayerWithRuntimeCreationOrder(unit);
		}
	}

	//-----------------------------------------------
	//エミッター専用の更新処理
	//回転行列等は親の物を使用が可能なので位置をいじる
	public virtual bool   UpdateRuntime ( Runtime runtime )  { return false; }
	
	//エミッターエントリの生成
	public virtual void   Create ( ref CreateParam param ) { }
	public virtual Runtime   CreateRuntime ( ref CreateParam param ) { return null; }

	//力場
	public virtual void Apply( RuntimeWork work ) { }




	/// <summary>
	/// For a particle node, only the first particle child gets its own group, which becomes this
	/// runtime's spawn runtime; that recursion continues down the chain. The new runtime is
	/// registered on this node.
	/// </summary>
	public virtual Runtime CreateRuntimeGroup( ref CreateParam param ) {
		Runtime root = ecb.CreateRuntime();

		// 自身がパーティクルである場合におけるグループ作成
		if( IsParticle() ) {
			// 自身の子に1つしかパーティクル子を持てないため、こういう実装になった。
			for( int i=0; i<ChildNodes.Length; i ++ ) {
				if( ChildNodes[i].IsParticle() ) {
					root.spawn_runtime = ChildNodes[i].CreateRuntimeGroup(ref param);
					break;
				}
			}
		}

		AddEntry(root);

		return root;
	}


	//生成
	public void		AddEntry ( Runtime runtime ) {
		runtimes.AddLast( runtime );
		runtime.essNode = this;
	}
}
