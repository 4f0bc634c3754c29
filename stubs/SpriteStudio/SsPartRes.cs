// Stand-in for the SpriteStudio player: SsPartRes, one part of an SsAnimation asset — its name,
// origin and picture rectangle, its position keys, and the position baked for every frame.
using System;
using System.Collections.Generic;

[Serializable]
public class SsPartRes
{
	public string Name;
	public SsPartType Type;
	public int OriginX;
	public int OriginY;
	public SsRect PicArea = new SsRect();
	public List<SsFloatKeyFrame> PosXKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame> PosYKeys = new List<SsFloatKeyFrame>();
	public SsFloatAttrValue[] PosXValues = new SsFloatAttrValue[0];
	public SsFloatAttrValue[] PosYValues = new SsFloatAttrValue[0];

	public bool IsRoot
	{
		get { return Type == SsPartType.Root; }
	}
}

[Serializable]
public class SsRect
{
	public int Left;
	public int Top;
	public int Right;
	public int Bottom;

	public int Width { get { return Right - Left; } }
	public int Height { get { return Bottom - Top; } }
}

// A key of a float attribute: its frame, value and the curve toward the next key.
[Serializable]
public class SsFloatKeyFrame : SsKeyFrameInterface
{
	public float Value;

	public SsKeyValueType ValueType { get; set; }
	public int Time { get; set; }
	public SsCurveParams Curve { get; set; }

	public object ObjectValue
	{
		get { return Value; }
		set { Value = Convert.ToSingle(value); }
	}

	public bool EqualsValue(SsKeyFrameInterface rhs)
	{
		SsFloatKeyFrame k = rhs as SsFloatKeyFrame;
		return k != null && k.Value == Value;
	}
}

// The value of a float attribute at one frame, and the key it came from.
[Serializable]
public class SsFloatAttrValue : SsAttrValue
{
	public float Value;
	bool hasValue;

	public bool HasValue { get { return hasValue; } }
	public int RefKeyIndex { get; set; }

	public void SetValue(object v)
	{
		Value = Convert.ToSingle(v);
		hasValue = true;
	}
}
