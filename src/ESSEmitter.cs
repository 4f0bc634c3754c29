/*
 * Base class for emitter nodes. Create builds a runtime and one initial work for a new emitter and
 * passes the runtime on in param.runtime. CreateRuntime registers the runtime, gives it a
 * RuntimeWork, lets the subclass fill that work in InitEmitter, and then builds a runtime group
 * for each child that is not a field. Every child receives the same param, carrying that filled
 * work.
 */
using UnityEngine;

public class ESSEmitter : ESSNode
{
	public ESSEmitter(){}


	//-----------------------------------
	// フラグチェック
	//-----------------------------------
	public override bool IsEmitter()
	{
		return true;
	}


	//-----------------------------------
	// ノードの作成
	//	新規にエミッターを作る時のみ呼び出し
	//	基本的に外から呼び出す事はない
	//-----------------------------------
	public override void Create( ref CreateParam param )
	{
		// 親から世代を1つ進めたランタイムを作る
		Runtime my_runtime = CreateRuntime( ref param );
		// parent_runtime is read from param.runtime before the last line overwrites it.
		my_runtime.parent_runtime = param.runtime;
		
		// パーティクルを作る
		my_runtime.works.AddLast( ecb.CreateWork() );
		
		// 子ノードへの引き渡し
		param.runtime = my_runtime;
	}


	//---------------------------------------------
	// エミッターのランタイムを作成して返す
	//---------------------------------------------
	public override Runtime CreateRuntime( ref CreateParam param )
	{
		// ランタイムリストに登録
		Runtime runtime = ecb.CreateRuntime();
		AddEntry( runtime );
		
		// ワークの生成
		runtime.work = ecb.CreateWork();
		// param.work points at the new work so that InitEmitter can fill it.
		param.work = runtime.work;
		
		// このノードの初期化
		InitEmitter( ref param );
		
		// 子ノードにイベントを伝播
		// 子ノードのRuntimeGroupを作成
		// 親ノードのランタイムに登録
		for( int i = 0; i < ChildNodes.Length; i++ )
		{
			// Fields get no runtime, and a child that returns null is left out of children.
			if( ChildNodes[i].IsField() ){ continue; }

			Runtime child_runtime = ChildNodes[i].CreateRuntimeGroup( ref param );
			if( child_runtime == null ){ continue; }

			runtime.children.AddLast( child_runtime );
		}
		
		return runtime;
	}
	

	//---------------------------------------------
	// エミッターの初期化 
	//---------------------------------------------
	public virtual void InitEmitter( ref CreateParam param ){}
}
