/*
 * Base ScriptableObject for every parsed effect node, holding header values, transform data and
 * tree links. Nodes are filled one chunk pointer at a time through ProcessSubChunk; overrides call
 * the base first, so the most general class that recognises a chunk claims it. The static
 * CheckAndProc helpers each decode one chunk whose header id equals the node class OR'd with a
 * chunk id, so one chunk id can name different fields under different classes.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

public partial class esNode : ScriptableObject
{
	public string node_name;
	public int node_id;

	public Vector3 color;
	public int hide;
	public int ignore;

	/// <summary>
	/// Offsets and links are marked NonSerialized, so Unity does not save them with the asset.
	/// </summary>
	[System.NonSerialized]
	public int my_offset;
	
	[System.NonSerialized]
	public int offset_to_child;
	[System.NonSerialized]
	public int offset_to_sibling;
	[System.NonSerialized]
	public int offset_to_parent;
	
	[System.NonSerialized]
	public esNode child;
	[System.NonSerialized]
	public esNode sibling;
	[System.NonSerialized]
	public esNode parent;
	
	public Vector3 translate;
	public Vector3 rotate;
	public float z_bias;
	public float life;
	public float start_time;
	public float inheritance_rate;
	
	public Quaternion rot_quat = Quaternion.identity;
	
	// For Editor
	public GameObject go;
	public Material mat;
	
	// Error Message Buffer
	[System.NonSerialized]
	public List<string> errStr = new List<string>();

	public esNode()
	{
	}
	
	public virtual bool IsEmitter() {
		return false;
	}
	public virtual bool IsParticle() {
		return false;
	}
	public virtual bool IsField() {
		return false;
	}

	// 前処理
	public virtual void PreProcess()
	{
		// Messages stay until this runs, so skipping PreProcess before a new parse keeps old
		// errors.
		errStr.Clear();
	}

	public virtual void ResetTree()
	{
		child = null;
		sibling = null;
		parent = null;
	}

	public virtual void PostProcess()
	{
		// Each step left-multiplies, so the result is Euler z · Euler y · Euler x: a vector is
		// turned about x first, then y, then z.
		this.rot_quat = Quaternion.identity;
		this.rot_quat = Quaternion.Euler(rotate.x, 0, 0) * this.rot_quat;	// pitch
		this.rot_quat = Quaternion.Euler(0, rotate.y, 0) * this.rot_quat;	// yaw
		this.rot_quat = Quaternion.Euler(0, 0, rotate.z) * this.rot_quat;	// roll
	}
	
	public virtual bool ProcessSubChunk(IntPtr ptr)
	{
		CHUNK_HEADER chunk_header = (CHUNK_HEADER)Marshal.PtrToStructure(ptr, typeof(CHUNK_HEADER));

		// Node Header
		if (CheckAndProcVec3(NODE_ID.NODE_BASE, CHUNK_ID.IDN_COLOR, ref color, ptr))
			return true;
		if (CheckAndProcNum<int>(NODE_ID.NODE_BASE, CHUNK_ID.IDN_HIDE, ref hide, ptr))
			return true;
		if (CheckAndProcNum<int>(NODE_ID.NODE_BASE, CHUNK_ID.IDN_IGNORE, ref ignore, ptr))
			return true;

		return false;
	}

	//=============
	// util
	//=============
	// ptr の位置から T を1つ読み、ptr をその大きさだけ進める
	public static T GetDataAndMovePtr<T>(ref IntPtr ptr)
	{
		T value = (T)Marshal.PtrToStructure(ptr, typeof(T));
		// E.g. reading a uint from address A returns its value and leaves ptr at A+4.
		ptr = new IntPtr(ptr.ToInt64() + Marshal.SizeOf(typeof(T)));
		return value;
	}

	public static bool CheckAndProcVec3(NODE_ID chunk_class, CHUNK_ID chunk_id, ref Vector3 value, IntPtr ptr)
	{
		// ptr is a local copy here, so the caller's pointer never moves and every check reads the
		// same header.
		if ((int)GetDataAndMovePtr<CHUNK_HEADER>(ref ptr).chunk_id != ((int)chunk_class | (int)chunk_id))
			return false;

		uint num_type = GetDataAndMovePtr<uint>(ref ptr);

		for (int i=0; i<3; i++)
		{
			// An unknown type code fails on the first component, before anything is written to
			// value.
			switch(num_type)
			{
				case 0: value[i]=GetDataAndMovePtr<sbyte>(ref ptr); break;
				case 1: value[i]=GetDataAndMovePtr<byte>(ref ptr); break;
				case 4: value[i]=GetDataAndMovePtr<int>(ref ptr); break;
				case 5: value[i]=GetDataAndMovePtr<uint>(ref ptr); break;
				case 6: value[i]=GetDataAndMovePtr<float>(ref ptr); break;
				default: return false;
			}
		}

		return true;
	}
	
	public static bool CheckAndProcVec5(NODE_ID chunk_class, CHUNK_ID chunk_id, ref float[] value, IntPtr ptr)
	{
		if ((int)GetDataAndMovePtr<CHUNK_HEADER>(ref ptr).chunk_id != ((int)chunk_class | (int)chunk_id))
			return false;

		// Five floats follow the header with no type word; value must already hold at least five
		// elements.
		for (int i=0; i<5; i++)
		{
			value[i] = GetDataAndMovePtr<float>(ref ptr);
		}

		return true;
	}

	
	public static bool CheckAndProcVec4(NODE_ID chunk_class, CHUNK_ID chunk_id, ref Vector4 value, IntPtr ptr)
	{
		if ((int)GetDataAndMovePtr<CHUNK_HEADER>(ref ptr).chunk_id != ((int)chunk_class | (int)chunk_id))
			return false;

		uint num_type = GetDataAndMovePtr<uint>(ref ptr);

		for (int i=0; i<4; i++)
		{
			switch(num_type)
			{
				case 0: value[i]=GetDataAndMovePtr<sbyte>(ref ptr); break;
				case 1: value[i]=GetDataAndMovePtr<byte>(ref ptr); break;
				case 4: value[i]=GetDataAndMovePtr<int>(ref ptr); break;
				case 5: value[i]=GetDataAndMovePtr<uint>(ref ptr); break;
				case 6: value[i]=GetDataAndMovePtr<float>(ref ptr); break;
				default: return false;
			}
		}
		return true;
	}
	
	public static bool CheckAndProcText(NODE_ID chunk_class, CHUNK_ID chunk_id, ref String value, IntPtr ptr)
	{
		if ((int)GetDataAndMovePtr<CHUNK_HEADER>(ref ptr).chunk_id != ((int)chunk_class | (int)chunk_id))
			return false;

		// The word after the header must be zero; the string then starts after a following int and
		// ends at its first zero byte, read as ANSI.
		if (GetDataAndMovePtr<UInt32>(ref ptr) != 0)
			return false;
		
		int length = GetDataAndMovePtr<int>(ref ptr);
		value = Marshal.PtrToStringAnsi(ptr);
		return true;
	}

	
	public static bool CheckAndProcNum<T>(NODE_ID chunk_class, CHUNK_ID chunk_id, ref T value, IntPtr ptr)
	{
		if ((int)GetDataAndMovePtr<CHUNK_HEADER>(ref ptr).chunk_id != ((int)chunk_class | (int)chunk_id))
			return false;

		uint num_type = GetDataAndMovePtr<uint>(ref ptr);

		// The boxed value is unboxed to T, which needs an exact type match: a float chunk read
		// into an int throws, is logged, leaves value unchanged and still returns true.
		try {
			switch(num_type)
			{
				case 0: value=(T)(object)GetDataAndMovePtr<byte>(ref ptr); break;
				case 1: value=(T)(object)GetDataAndMovePtr<sbyte>(ref ptr); break;
				case 2: value=(T)(object)GetDataAndMovePtr<Int16>(ref ptr); break;
				case 3: value=(T)(object)GetDataAndMovePtr<UInt16>(ref ptr); break;
				case 4: value=(T)(object)GetDataAndMovePtr<Int32>(ref ptr); break;
				case 5: value=(T)(object)GetDataAndMovePtr<UInt32>(ref ptr); break;
				case 6: value=(T)(object)GetDataAndMovePtr<float>(ref ptr); break;
				default: return false;
			}
		} catch (Exception e) {
			Debug.LogException(e);
		}
		
		return true;
	}
}
