/*
 * Names the battle sprites as an enum whose ordinals run from 0 in declaration order, with NUM
 * last giving the count.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// スプライト群
	/// </summary>
	public enum SPRITE_NAME
	{
		/// <summary>
		/// First entry is 0, so inserting or reordering entries shifts the ordinal of every entry
		/// after it.
		/// </summary>
		CooperationFadeIn,
		CooperationFadeOut,
		Btn_Awake,
		Btn_Skill,
		Card_Awake,
		Card_Barrier,
		Card_Cost_Blue,
		Card_Cost_Green,
		Card_Cost_Red,
		Card_Cost_Yellow,
		Card_Rest,
		Card_Select,
		Card_Select00,
		Card_Select01,
		Card_Select03,
		Card_Select04,
		Card_Select05,
		Card_Skill,
		Obj_AREA00,
		Obj_AREA01,
		Obj_AREA02,
		Obj_AREA02bg,
		Obj_AREA03bg,
		Obj_BATTLEAREA,
		Obj_BG00,
		Obj_BG01,
		Obj_BG02,
		Obj_BG03,
		Obj_BGskillBLUE,
		Obj_BGskillRED,
		Obj_BLUE01,
		Obj_BLUE0light,
		Obj_CARD_number,
		Obj_CARDbg,
		Obj_CARDbgCombo,
		Obj_CARDbgCost,
		Obj_DROP,
		Obj_ENAREA,
		Obj_ENERGY00,
		Obj_ENERGY00_bg,
		Obj_ENERGY00_light,
		Obj_ENERGY01,
		Obj_ENERGY01_light,
		Obj_FrameBLUE,
		Obj_FrameRED,
		Obj_FrameWHITE03,
		Obj_FrameWHITE03_light,
		Obj_RED01,
		Obj_REDlight,
		Tex_NEXT00,
		Tex_NEXT01,
		Tex_NEXT02,
		Tex_Phase00BLUE,
		Tex_Phase00RED,
		Tex_Phase01BLUE,
		Tex_Phase01RED,
		Tex_Phase02BLUE,
		Tex_Phase02RED,
		Texbox_BLUE,
		Texbox_GRAY,
		Texbox_RED,
		waku_BTM,
		waku_TOP,

		/// <summary>
		/// Equals 63, one past the last sprite, because sixty-three entries come before it.
		/// </summary>
		NUM,
	};
}
