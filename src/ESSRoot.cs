/*
 * Runs a tree of ESSNode effect nodes from its root. It gathers every descendant node, steps them
 * all at a fixed 60 steps per second from accumulated frame time, and draws them in LateUpdate.
 * Runtime and RuntimeWork objects come from two pooled stacks: InitRoot sizes them with a
 * synchronous test run, and CreateWorkBuffer prefills them. Play clears everything through Stop,
 * then seeds one runtime per direct child. When no runtime survives a step, the root stops, or it
 * restarts if looping is set. An attached ParticleSystem can drive play, stop and pause.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//=================================================================================================
[ExecuteInEditMode]
public class ESSRoot : ESSNode
{
	public float size_rate = 1f;

	// 単位フレームあたりの動作フレーム。
	// 速くなる挙動の ESS もあるので、現在は Spine だけに対応している。
	public float _am_unit_frame = 1.0f;

    /// <summary>
    /// Filled in Start from the main camera when nothing was assigned.
    /// </summary>
    [System.NonSerialized]
    public Transform camTrans;
    public float camOffsetUnit = 0.1f;

    /// <summary>
    /// Every ESSNode below this object, including inactive ones, but not the root itself; update,
    /// draw and Stop all iterate it.
    /// </summary>
    [HideInInspector]
    public ESSNode[] AllChildNodes;

	//--------------------------------------------------------------
	// Shuriken 連動
	ParticleSystem ps;
	public bool SyncShurikenMode = true;
	/// <summary>
	/// Remembers the particle state seen at the last check, so Play and Stop fire only on a change.
	/// </summary>
	enum SYNC_SHURIKEN_STATE
	{
		IDLE,
		PLAY,
		STOP,
	};
    //-----------------------------------------------


	//--------------------------------------------------------------
	// 実行関係
    [HideInInspector]
	public bool isRunning = false;
	
	public bool isPause = false;

	public bool loopFlag = false;

	// 等速動作フレーム
	float elapseTime = 0.0f;
	/// <summary>
	/// Fixed steps run since the last Play; zero means no step has run yet.
	/// </summary>
	int frameCount = 0;
    //----------------------------------------------


	void Awake()
    {
        Debug.Log("ESSRooot Awake");
    
        // Prefills the pools to the sizes serialized by the last InitRoot.
        CreateWorkBuffer();
    }


	[System.NonSerialized]
	public bool isTestRun = false;

	// Runtime 毎に振られる連番
	// Runtime.runtime_index
	// ※デバッグ用で、ユニークさをチェックできる
	[System.NonSerialized]
	public int runtimeIndexCounter = 0;



	void Start()
	{
		// ワークバッファが無ければ生成する
		if ( workStack == null || runtimeStack == null )
		{
			CreateWorkBuffer();
		}

		Debug.Log("ESSRooot Start");

		// Must come before Stop, because Stop walks AllChildNodes; Stop also hides every renderer
		// until the first step.
		InitChildListRecursive();

		Stop();


		
		for (int i=0 ; i<AllChildNodes.Length ; i++) {
            AllChildNodes[i].NodeStart();
        }

		ps = GetComponent<ParticleSystem>();


        if (camTrans == null)
        {
            camTrans = Camera.main.transform;
        }

	}

	private ESSRoot.SYNC_SHURIKEN_STATE syncShurikenState = ESSRoot.SYNC_SHURIKEN_STATE.IDLE;

    //with Shuriken
    public bool CalcAABBEveryFrame = false;

    private double editorTime;

	// エディタ上で見やすいからパブリックにしてる
	[SerializeField]
	[Disable]
	private int MaxTotalWorkNum = 0;
	[SerializeField]
	[Disable]
	private int TotalWorkNum = 0;
	// ランタイム情報を保持するワーク
	public Stack<RuntimeWork> workStack;



	// エディタ上で見やすいからパブリックにしてる
	[SerializeField]
	[Disable]
	private int MaxTotalRuntimeNum = 0;
	[SerializeField]
	[Disable]
	private int TotalRuntimeNum = 0;
	// ランタイムを保持するワーク
	public Stack<Runtime> runtimeStack;


	// ワーク確保のための一時パラメータ
	private CreateParam param;


	// 測定済みの最大数でワークバッファを作る
	void CreateWorkBuffer()
	{
		// Each pool is filled to its measured maximum, and the live counts restart at zero because
		// the pools are now full.
		workStack = new Stack<RuntimeWork>(MaxTotalWorkNum);
		for ( int i=0; i<MaxTotalWorkNum; i++ )
		{
			workStack.Push(new RuntimeWork());
		}
		TotalWorkNum = 0;

		runtimeStack = new Stack<Runtime>(MaxTotalRuntimeNum);
		for ( int i=0; i<MaxTotalRuntimeNum; i++ )
		{
			runtimeStack.Push(new Runtime());
		}
		TotalRuntimeNum = 0;
	}


	//Timer+リスト移動型
	public void Update()
	{
		if ( SyncShurikenMode )
		{
			CheckShuriken();
		}

		// 実行でなければ不必要な処理を終了
		if ( !isRunning ) return;


		// ポーズ
		if ( isPause ) return;


		
		// timer で実行回数を合わせるから

		// エディタ実行中は等速で再生
		if (Application.isPlaying)
		{
			// Time accumulates only in play mode; otherwise elapseTime stays put and no step runs.
			elapseTime += Time.deltaTime;
		}

        // このフレームで一度も処理が走らなかったか
        bool firstframe = (frameCount == 0);

		// １回の処理にかかる時間。60fps。
		const float EXECUTE_TIME_UNIT = 1f/60f;

		// At 30 fps, deltaTime is about 0.033, so two steps run per frame and any remainder under
		// 1/60 carries over; because the test is strict, exactly 1/60 waits for the next frame.
		while ( elapseTime > EXECUTE_TIME_UNIT ) {
			frameCount++;
	
			UpdateOneFrame();

			elapseTime = elapseTime - EXECUTE_TIME_UNIT;
		}

        // 最初のフレームなら、RendererAABB を表示　runtime が作られる最初に表示状態になる
        if (firstframe)
        {
	        // firstframe was taken before the loop, so renderers are enabled on the first Update
	        // after Play, even if that call ran no step.
	        for (int i=0 ; i<AllChildNodes.Length ; i++) {
	            AllChildNodes[i].SetRedererEnabled(true);
	        }
        }



		// runtime が死んで停止したとき、最後のエフェクト状態をセットするために描画する
		if ( !isRunning )
		{
	       // When a step in this frame ended the effect, LateUpdate skips drawing, so the final
	       // state is drawn here once.
	       for (int i=0 ; i<AllChildNodes.Length ; i++) {
				AllChildNodes[i].Draw();
	        }
		}

	}

	void LateUpdate()
	{
        // 死んでるときは更新しない
		if ( !isRunning ) return;

        for (int i=0 ; i<AllChildNodes.Length ; i++) {
        	AllChildNodes[i].Draw();
        }
	}



    public void UpdateOneFrame()
    {
        // 生き残った runtime の数
        int activeRuntimeCount = 0;

		for (int i=0 ; i<AllChildNodes.Length ; i++) {
			AllChildNodes[i].UpdateNode();
            // The count is taken after each node's update but before any cleanup.
            activeRuntimeCount += AllChildNodes[i].runtimes.Count;
		}


		for (int i=0 ; i<AllChildNodes.Length ; i++) {
			AllChildNodes[i].CleanUpNode();
		}

        if (activeRuntimeCount == 0)
        {
            isRunning = false;

            if (loopFlag)
            {
	            // Play calls Stop first and resets frameCount, so a loop restarts from a clean
	            // state.
	            Play();
            }
        }
    }



    
	// Root からの作り付けでしか呼ばれない
	public void CreateEffect()
	{
		for ( int ni=0; ni<ChildNodes.Length; ni++ )
		{
			// param is a shared field, so every part is reset for each child; zero positions and a
			// null runtime mean the new runtime has no parent.
			param.parent_position = Vector3.zero;
			param.parent_velocity = Vector3.zero;

			param.position = Vector3.zero;
			param.velocity = Vector3.zero;

			param.runtime = null;
			param.work = null;

			Runtime optr = ChildNodes[ni].CreateRuntime(ref param);

			// The ROOT flag marks runtimes seeded directly by the root.
			optr.state = optr.state | Runtime.AME_STATE.ROOT;
		}

	}


    public void CheckShuriken()
    {
        // Without a ParticleSystem component, nothing is synced.
        if (!ps) return;



        // false limits the check to this particle system, ignoring its children.
        bool is_alive = ps.IsAlive(false);


        // 実行でなくなった
        if ( syncShurikenState == SYNC_SHURIKEN_STATE.PLAY &&
             !is_alive )
        {
            Stop();
            syncShurikenState = SYNC_SHURIKEN_STATE.IDLE;
        }


        // 実行になった
        if ( syncShurikenState == SYNC_SHURIKEN_STATE.IDLE &&
             is_alive )
        {
            Play();
            syncShurikenState = SYNC_SHURIKEN_STATE.PLAY;

        }

        // ポーズ状態をcopy
        if (isRunning)
        {
            // Pause is mirrored only while the effect is running.
            if (ps.isPaused)
            {
                isPause = true;
            }
            else
            {
                isPause = false;
            }
        }

    }

	public void Play()
	{
		// Stop returns every live runtime and work to the pools before new ones are drawn.
		Stop();

		isRunning = true;
		isPause = false;

		frameCount = 0;
        CreateEffect();
    }

	public void Stop()
	{
		isRunning = false;

		for (int i=0 ; i<AllChildNodes.Length ; i++) {
			ESSNode node = AllChildNodes[i];

			// Each runtime is freed while walking the list, and the list is cleared once
			// afterwards, so it never changes during the walk.
			for ( LinkedListNode<Runtime> item = node.runtimes.First; item != null; item = item.Next )
			{
				item.Value.children.Clear();

				// 実行中の子孫を削除
				FreeRuntime(item.Value);
			}

			// 一掃
		node.runtimes.Clear();

        // メッシュ可視化OFF
		node.SetRedererEnabled(false);
		}
    }

	public void SetLoopFlag(bool enable)
	{
		loopFlag = enable;

	}


    [ContextMenu("再初期化")]
    public void InitRoot()
    {
    	// 親子設定
    	InitChildListRecursive();

    	// 使い回しサイズリセット
		MaxTotalWorkNum = 0;
		// Counters restart at zero so the test run measures peak use from nothing.
		TotalWorkNum = 0;

		MaxTotalRuntimeNum = 0;
		TotalRuntimeNum = 0;

		runtimeIndexCounter = 0;

    	// 作成して使用できるサイズ確認
        TestRun(30);

    	// 計りなおしたバッファ生成
		CreateWorkBuffer();


    	CreateVert();
        
		
		for (int i=0 ; i<AllChildNodes.Length ; i++) {
			AllChildNodes[i].NodeStart();
		}

    }

	protected override void InitChildListRecursive()
	{
		// true includes inactive objects. The root is an ESSNode itself, so it also receives ecb =
		// this before it is removed from the list; FreeRuntime relies on that ecb.
		AllChildNodes = GetComponentsInChildren<ESSNode>(true);

		for (int i=0 ; i<AllChildNodes.Length ; i++) {
			AllChildNodes[i].ecb = this;
		}


		// 自分自身を排除
		List<ESSNode> temp = new List<ESSNode>();
		temp.AddRange(AllChildNodes);
		temp.Remove(this);
		AllChildNodes = temp.ToArray();


		// 自分の子供だけで、子孫は含まない
		base.InitChildListRecursive();
	}

	
	// 一時的に最大数のワークバッファを作る
	/// <summary>
	/// Tests the run.
	/// </summary>
	/// <param name="timesec">Timesec.</param>
	public void TestRun(int timesec)
	{
		// 流す
		isTestRun = true;

		// 同期的に走らせる
		CreateEffect();

		isRunning = true;
		for ( int i=0; i<timesec*60; i++ )
		{
			UpdateOneFrame();
			if ( !isRunning ) break;
		}
		// Stop returns every object to the pools; the Max counters keep the peak reached.
		Stop();



		
		
		// 測定量の破棄
		isTestRun = false;

	}



    public override void CreateVert()
    {
        foreach (ESSNode node in AllChildNodes)
        {
            node.CreateVert();
        }
    }

	
	[ContextMenu("ランタイムノード生成順で描画するように設定（実機準拠）")]
	public void SetOrderInLayer(int unit = 10)
	{
		for (int i=0 ; i<ChildNodes.Length ; i++)
		{
			ChildNodes[i].SetOrderInLayerWithRuntimeCreationOrder(unit);
		}
	}


	

	//--------------------------------------------
	public RuntimeWork CreateWork()
	{
		// The count rises even when the pool is empty, so an overflow still raises the maximum
		// used by the next InitRoot.
		TotalWorkNum++;
		if ( TotalWorkNum > MaxTotalWorkNum ) MaxTotalWorkNum = TotalWorkNum;

		if ( workStack.Count == 0 )
		{
			Debug.LogWarning("ESS ワークバッファが溢れました。");
			// A fresh object is returned on overflow; FreeWork later pushes it, so the stack grows
			// past its prefill.
			return new RuntimeWork();
		}


		// ターゲットにとってのコンストラクタ
		RuntimeWork temp = workStack.Pop();

		temp.Reset();

		return temp;
	}

	public void FreeWork(RuntimeWork work)
	{
		// ターゲットにとってのデストラクタ
		TotalWorkNum--;
		// The caller must stop using the work after this, because CreateWork will hand it out
		// again after Reset.
		workStack.Push(work);
	}


	public Runtime CreateRuntime()
	{
		TotalRuntimeNum++;
		if ( TotalRuntimeNum > MaxTotalRuntimeNum ) MaxTotalRuntimeNum = TotalRuntimeNum;

		if ( runtimeStack.Count == 0 )
		{
			Debug.LogWarning("ESS ワークバッファが溢れました。");
			return new Runtime();
		}
		
		// ターゲットにとってのコンストラクタ
		Runtime temp = runtimeStack.Pop();

		// Clear readies a recycled runtime, just as Reset does for works.
		temp.Clear();

		return temp;
	}



	public void FreeRuntime(Runtime runtime)
	{
		// The runtime's own work, its works list and its active_works list all go back to the work
		// pool; the lists are emptied from the front until nothing is left.
		if ( runtime.work != null )
		{
			// デストラクタ
			ecb.FreeWork(runtime.work);
			runtime.work = null;
		}


		while ( runtime.works.Count > 0 ) {
			RuntimeWork temp = runtime.works.First.Value;
			runtime.works.Remove(temp);
			ecb.FreeWork(temp);
		};

		while ( runtime.active_works.Count > 0 ) {
			RuntimeWork temp = runtime.active_works.First.Value;
			runtime.active_works.Remove(temp);
			ecb.FreeWork(temp);
		}
	
		// デストラクタ
		TotalRuntimeNum--;
		// Returning the runtime last keeps TotalRuntimeNum in step with the number of runtimes in
		// use.
		runtimeStack.Push(runtime);
	}
	
}
