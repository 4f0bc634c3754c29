/*
 * Declares the enums and interfaces of a sprite animation format: format versions, key attributes
 * and value types, blend and interpolation modes, and the keyframe, attribute-value and
 * interpolation contracts. SsShaderType packs several modes into one integer, giving color, alpha,
 * material color and mask each their own bit field.
 */
using System;

public enum SsAlphaBlendOperation
{
	Non,
	Mix,
	Mul,
	Add,
	Sub,
	Num,
}

public enum SsAnimeFormatVersion
{
	/// <summary>
	/// Values grow with each entry, so later formats compare greater as integers; V100 = 0x10070 is
	/// less than V199 = 0x19900.
	/// </summary>
	V100	= 0x00010070,
	V199	= 0x00019900,
	V200	= 0x00020000,
	V300	= 0x00030000,
	V315	= 0x00031500,
	V320	= 0x00032000,
	V332	= 0x00033200,
    V400	= 0x00040000,
}

public enum SsAnimePlayDirection
{
	Forward				,
	Reverse				,
	RoundTrip			, 
	ReverseRoundTrip	,
}


public interface SsInterpolatable
{
	SsInterpolatable GetInterpolated(
		SsCurveParams	curve,
		float			time,
		SsInterpolatable		startValue,
		SsInterpolatable		endValue,
		int 			startTime,
		int				endTime
	);
	SsInterpolatable Interpolate(
		SsCurveParams	curve,
		float			time,
		SsInterpolatable		startValue,
		SsInterpolatable		endValue,
		int 			startTime,
		int				endTime
		);
}



public interface SsAttrValue
{
	bool HasValue{ get;}
	int RefKeyIndex{ get; set; }
	void SetValue( object v );

}

public interface SsAttrValueInterface
{
	SsAttrValueInterface Clone();
}

public enum SsColorBlendOperation
{
	Non,
	Mix,
	Mul,
	Add,
	Sub,
	Num,
}

public enum SsColorBlendTarget
{
	None						,
	Overall						,
	Vertex						,
	Num							,
}


public enum SsInheritanceType
{
	Parent,
	Self,
	Num,
}

public enum SsInterpolationType
{
	None		,
	Linear		,
	Hermite		,
	Bezier		,
	Num			,
}

public enum SsKeyAttr
{
	PosX,
	PosY,
	Angle,
	ScaleX,
	ScaleY,
	Trans,
	Prio,
	FlipH,
	FlipV,
	Hide,

	PartsCol,
	PartsPal,
	Vertex,

	User,
	Sound,

	ImageOffsetX,
	ImageOffsetY,
	ImageOffsetW,
	ImageOffsetH,
	OriginOffsetX,
	OriginOffsetY,

	/// <summary>
	/// Equals 21, the count of attributes declared before it.
	/// </summary>
	Num,
}

public enum SsKeyCastType
{
	Int,
	Float,
	Bool,
	Hex,
	Degree,
	Other,
	Num,
}

public interface SsKeyFrameInterface
{
	SsKeyValueType ValueType	
	{ 
		get; 
		set;
	}

	int Time
	{
		get; 
		set;
	}

	object ObjectValue{ get; set; }

	bool EqualsValue( SsKeyFrameInterface rhs );

	SsCurveParams Curve
	{
		get;
		set;
	}
}

public enum SsKeyValueType
{
	Data		,
	Param		,
	Point		,
	Palette		,
	Color		,
	Vertex		,
	User		,
	Sound		,
	Num			,
}

public enum SsMaterialColorBlendOperation
{
	Non,
	Mul,
	Num,
}


public enum SsPartType
{
	Normal,
	Root,
	Null,	// ただの空間
	Bound,
	Sound,
	Num,
}

public enum SsSceneFormatVersion
{
	V300 = 0x00030000,
	V315 = 0x00031500,
	V320 = 0x00032000,
	V332 = 0x00033200,
}

/// <summary>
/// The color op uses bits 0 to 3, the alpha op bits 4 to 7, material color bit 8 and the mask bit
/// 9, and Mask 0x3FF spans all ten. For example, MixColor | AddAlpha | UseMask = 0x1 | 0x30 | 0x200
/// = 0x231; v &amp; ColorMask = 1 gives MixColor, and (v &amp; AlphaMask) &gt;&gt; AlphaShift = 3
/// gives AddAlpha's op.
/// </summary>
[Flags]
public enum SsShaderType
{
	NonColor	= 0 ,
	/// <summary>
	/// Implicit values continue from NonColor: MixColor 1, MulColor 2, AddColor 3 and SubColor 4.
	/// </summary>
	MixColor		,
	MulColor		,
	AddColor		,
	SubColor		,
	ColorMask		= 0x0F,
	AlphaShift	= 4,
	NonAlpha	    = 0x00 << AlphaShift,
	MixAlpha		= 0x01 << AlphaShift,
	MulAlpha		= 0x02 << AlphaShift,
	AddAlpha		= 0x03 << AlphaShift,
	SubAlpha		= 0x04 << AlphaShift,
	AlphaMask		= 0x0F << AlphaShift,

	MatColShift	    = 8,
	NonMatColor     = 0x00 << MatColShift,
	MulMatColor	    = 0x01 << MatColShift,
	MatColMask      = 0x01 << MatColShift,
	
	UseMaskShift	= 9,
	NonMask         = 0x00 << UseMaskShift,
	UseMask         = 0x01 << UseMaskShift,
	UseMaskMask     = 0x01 << UseMaskShift,
	Mask			= 0x3ff , //0011 1111 1111
	Num				= 100,
}

[Flags]
public enum SsSoundKeyFlags
{
	Note		= 1 << 0 ,
	Volume		= 1 << 1 ,
	UserData	= 1 << 2 , 
}

public enum SsSourceObjectType
{
	Anim = 0,
	Root ,
	Null ,
	Num,
}

public enum SsUseMaskOperation
{
	Non,
	Use,
	Num,
}

public enum UseUnifiedShaderEnum
{
	Default,
	Yes,
	No,
} 
