/*
 * Immediate-mode debug widgets for use inside OnGUI: an on/off toggle, an integer stepper with
 * text entry, and a picker over a list of names, with compact Mini layouts for the first two.
 * Coordinates are given for a 1136x639 reference screen and scaled to the real one. Each *Proc
 * call draws at the caller's running pos_y, then advances it by a fixed scaled height so
 * successive calls stack downward, and returns true only when it changed the edited object. Button
 * timers live in the edited objects, so each widget needs its own instance kept between frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugMenuProc {

	public class EditFlag
	{
		public string Name 	= string.Empty;
		public bool Flag	= false;
	}
	
	/// <summary>
	/// State for an integer stepper: the buttons move Num by Mul and wrap to the other end, e.g.
	/// Min 0, Max 10, Mul 3, Num 9 plus gives 12, above Max, so Num becomes 0.
	/// </summary>
	public class EditParam
	{
		public string Name 		= string.Empty;
		public int Num			= 1;
		public int Max 			= 1000;
		public int Min			= 0;
		public int Mul			= 1;
		public float SecWaitDecButton = 0, SecWaitAddButton = 0, SecWaitAdd2Button = 0;
	}

	/// <summary>
	/// Num is an index into EnumList; the buttons wrap on EnumList.Count rather than on Max.
	/// </summary>
	public class EditEnum
	{
		public string Name 		= string.Empty;
		public int Num			= 1;
		public int Max 			= 1000;
		public int Min			= 0;
		public float SecWaitDecButton = 0, SecWaitAddButton = 0, SecWaitAdd2Button = 0;
		public List<string> EnumList = new List<string>();
	}

	/// <summary>
	/// Offsets inside a widget's area, in reference units: buttons start at x 160, the value
	/// display at x 360.
	/// </summary>
	static readonly Vector2 DefButtonPos 	= new Vector2(160, 	0);
	static readonly Vector2 DefTextPos 		= new Vector2(360, 	0);

	static Rect DefaultRect 
	{
		get { return ToScreenRect(new Rect(30,  75, 610, 70)); }
	}

	static Rect DefaultMiniRect 
	{
		get { return ToScreenRect(new Rect(10, 40, 610, 150)); }
	}

	/// <summary>
	/// pos_y is in screen pixels: it is added to the already scaled rect, then grows by 70
	/// reference units, e.g. 140 px on a 1278-pixel-high screen.
	/// </summary>
	public static bool FlagEditProc(EditFlag flag, ref float pos_y, float offset_x = 0)
	{
		Rect rect 	= DefaultRect;
		rect.x 		+= offset_x;
		rect.y 		+= pos_y;
		pos_y 		+= ToScreenHeight(70);

		GUILayout.BeginArea(rect);
		SetLabel(flag.Name + ":");

		bool ret = false;
		if(GUI.Button(ToScreenRect(new Rect(DefButtonPos.x, DefButtonPos.y, 140, 50)), "Switch"))
		{
			flag.Flag = !flag.Flag;
			ret = true;
		}

		GUILayout.BeginArea(ToScreenRect(new Rect(DefTextPos.x, DefTextPos.y, 120, 100)));

		GUILayout.TextField(flag.Flag ? "ON" : "OFF", 3);
		GUILayout.EndArea();

		GUILayout.EndArea();

		return ret;
	}

	public static bool ParamEditProc(EditParam param, ref float pos_y, float offset_x = 0)
	{
		bool ret 	= false;
		Rect rect 	= DefaultRect;
		rect.x 		+= offset_x;
		rect.y 		+= pos_y;

		pos_y 		+= ToScreenHeight(80);

		GUILayout.BeginArea(rect);
		SetLabel(param.Name + ":");

		// Sizes are scaled once here, so the button rects below skip ToScreenRect.
		float x = ToScreenWidth(DefButtonPos.x);
		float w = ToScreenWidth(70);

		float h = ToScreenHeight(60);
		
	    // RepeatButton stays true while held, but the timer only grows in the else branch, while
	    // the button is up, and resets on a step; so one press gives one step, and the next needs
	    // 0.2 s of release first.
	    if( GUI.RepeatButton(new Rect(x, 0, w, h), "-") )
		{
			if(param.SecWaitDecButton >= 0.2f)
			{
				param.SecWaitDecButton = 0.0f;
				param.Num -= param.Mul;
				if(param.Num < param.Min){
					param.Num = param.Max;
				}
				ret = true;
			}
		}
		else
		{
			param.SecWaitDecButton += Time.deltaTime;
		}
		
	    if(GUI.RepeatButton(new Rect(x + w, 0, w, h), "+"))
		{
			if( param.SecWaitAddButton >= 0.2f )
			{
				param.SecWaitAddButton = 0.0f;
				param.Num 	+= param.Mul;
				if(param.Num > param.Max){
					param.Num = param.Min;
				}
				ret = true;
			}
		}
		else
		{
			param.SecWaitAddButton += Time.deltaTime;
		}
		
		GUILayout.BeginArea(ToScreenRect(new Rect(DefTextPos.x, DefTextPos.y, 160, Screen.height)));
		
		// Only text that differs from Num and parses as an int is taken, with no Min/Max check:
		// typing 5000 with Max 1000 stores 5000, while 12a leaves Num unchanged.
		string buf = GUILayout.TextField(param.Num.ToString(), 10);
		int num = 0;
		if(buf != param.Num.ToString() && int.TryParse(buf, out num))
		{
			param.Num = num;
			ret = true;
		}
		
		GUILayout.EndArea();

		GUILayout.EndArea();
		return ret;
	}

	public static bool ParamEditMiniProc(EditParam param, ref float pos_y, float offset_x = 0)
	{
		bool ret 	= false;
		Rect rect 	= DefaultMiniRect;
		rect.x 		+= offset_x;
		rect.y 		+= pos_y;
		
		pos_y 		+= ToScreenHeight(100);
		
		GUILayout.BeginArea(rect);
		// The compact layout has no text field, so the value is shown in the label.
		SetLabel(param.Name + ":" + param.Num.ToString(), new Rect(30, 0, 100, 100), 25, new Color(1,1,1));
		
		float x = ToScreenWidth(10);
		float w = ToScreenWidth(70);
		
		float h = ToScreenHeight(60);
		
	    if( GUI.RepeatButton(new Rect(x, 30, w, h), "-") )
		{
			if( param.SecWaitDecButton >= 0.2f )
			{
				param.SecWaitDecButton = 0.0f;
				param.Num -= param.Mul;
				if(param.Num < param.Min){
					param.Num = param.Max;
				}
				ret = true;
			}
		}
		else
		{
			param.SecWaitDecButton += Time.deltaTime;
		}
		
	    if(GUI.RepeatButton(new Rect(x + w, 30, w, h), "+"))
		{
			if( param.SecWaitAddButton >= 0.2f )
			{
				param.SecWaitAddButton = 0.0f;
				param.Num += param.Mul;
				if(param.Num > param.Max){
					param.Num = param.Min;
				}
				ret = true;
			}
		}
		else
		{
			param.SecWaitAddButton += Time.deltaTime;
		}

		GUILayout.EndArea();
		return ret;
	}

	public static bool FlagEditMiniProc(EditFlag flag, ref float pos_y, float offset_x = 0)
	{
		bool ret 	= false;
		Rect rect 	= DefaultMiniRect;
		rect.x 		+= offset_x;
		rect.y 		+= pos_y;

		pos_y 		+= ToScreenHeight(80);

		GUILayout.BeginArea(rect);
		SetLabel(flag.Name, new Rect(30, 0, 100, 100), 25, new Color(1,1,1));
		if(GUI.Button(ToScreenRect(new Rect(10, 20, 140, 50)), flag.Flag ? "ON" : "OFF"))
		{
			flag.Flag = !flag.Flag;
			ret = true;
		}

		GUILayout.EndArea();
		return ret;
	}

	public static bool EnumEditProc(EditEnum param, ref float pos_y, float offset_x = 0)
	{
		bool ret 	= false;
		Rect rect 	= DefaultRect;
		rect.x 		+= offset_x;
		rect.y 		+= pos_y;
		
		pos_y 		+= ToScreenHeight(80);
		
		GUILayout.BeginArea(rect);
		SetLabel(param.Name + ":");
		
		float x = ToScreenWidth(DefButtonPos.x);
		float w = ToScreenWidth(70);
		
		float h = ToScreenHeight(60);
		
	    if( GUI.RepeatButton(new Rect(x, 0, w, h), "-") )
		{
			if(param.SecWaitDecButton >= 0.2f)
			{
				param.SecWaitDecButton = 0.0f;
				// Steps by one regardless of Mul; with three names, Num 0 minus wraps to 2, and 2
				// plus reaches 3, which is not below Count, so it wraps to Min.
				param.Num--;
				if(param.Num < param.Min)
				{
					param.Num = param.EnumList.Count - 1;
				}
				ret = true;
			}
		}
		else
		{
			param.SecWaitDecButton += Time.deltaTime;
		}
		
	    if(GUI.RepeatButton(new Rect(x + w, 0, w, h), "+"))
		{
			if( param.SecWaitAddButton >= 0.2f )
			{
				param.SecWaitAddButton = 0.0f;
				param.Num++;
				if(param.Num >= param.EnumList.Count){
					param.Num = param.Min;
				}
				ret = true;
			}
		}
		else
		{
			param.SecWaitAddButton += Time.deltaTime;
		}

		GUILayout.BeginArea(ToScreenRect(new Rect(DefTextPos.x, DefTextPos.y + 12, 160, Screen.height)));
		
		// An empty EnumList or an out-of-range Num draws no value text.
		if( param.Num >= param.Min && param.Num < param.EnumList.Count )
		{
			GUIStyle style = new GUIStyle(GUI.skin.textArea);
			style.fontSize = 35;
			GUILayout.TextField(param.EnumList[param.Num], style);
		}

		GUILayout.EndArea();	
		GUILayout.EndArea();
		return ret;
	}

	public static void SetLabel(string name){
		// Default label at (0, 15) reference units, size 25, white; font size is not scaled with
		// the screen.
		SetLabel(name, new Rect(0, 15, 100, 100), 25, new Color(1,1,1));
	}

	public static void SetLabel(string name, Rect text_rect, int size, Color color){
		GUIStyle label_style 		= new GUIStyle();
		label_style.fontSize 		= size;
		GUIStyleState label_state 	= new GUIStyleState();
		label_state.textColor 		= color;
		label_style.normal 			= label_state;
		GUI.Label(ToScreenRect(text_rect), name, label_style);
	}

	public static GUIStyle GetGUIStyle(int size){
		// Copies the current skin's label style, keeping its other settings; the Color overload
		// starts from an empty style instead.
		GUIStyle style 		= new GUIStyle(GUI.skin.label);
		style.fontSize 		= size;
		return style;
	}

	public static GUIStyle GetGUIStyle(int size, Color color){
		GUIStyle style 		= new GUIStyle();
		style.fontSize 		= size;
		GUIStyleState state = new GUIStyleState();
		state.textColor 	= color;
		style.normal 		= state;
		return style;
	}

	#region ConvertTouchPos
	/// <summary>
	/// Reference x times Screen.width/1136, e.g. 160 becomes 320 on a 2272-pixel-wide screen;
	/// height uses 639 the same way.
	/// </summary>
	public static float ToScreenWidth(float x){
		return Screen.width/1136.0f * x;
	}
	public static float ToScreenHeight(float y){
		return Screen.height/639.0f * y;
	}
	public static Rect ToScreenRect(Rect rect){
		rect.x 			= ToScreenWidth(rect.x);
		rect.y 			= ToScreenHeight(rect.y);
		rect.width 		= ToScreenWidth(rect.width);
		rect.height 	= ToScreenHeight(rect.height);
		return rect;
	}
	#endregion

}
