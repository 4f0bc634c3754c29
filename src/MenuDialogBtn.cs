/*
 * Builds one touchable dialog button: a child object holding an animated sprite and a centered
 * text, with a touch collision registered under a name the caller gives. CreateCollision wires the
 * sprite's touch begin and end hooks to the private handlers. Those handlers play press or release
 * frames and forward to the callbacks stored by SetBeganCallbackFunc and SetDecideCallbackFunc,
 * but only while the button is active. SetText swaps the look for each label and rebuilds the
 * collision, so CreateCollision has to run first to store the collision name. SetActive and
 * SetVisible both reapply the idle frame and the touch hooks.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuDialogBtn
{
	static Dictionary<string, int> cbk;
	/// <summary> obj</summary>
	public GameObject Obj;
	public MenuSprite Ssa;				// 自分のアニメ
	public MenuText Text;				// テキスト
	/// <summary>
	/// Collision name kept from CreateCollision; SetText reuses it to rebuild and resize the
	/// collision, so SetText must come after CreateCollision.
	/// </summary>
	private string m_ColName;			// 当たり判定名
	private Vector3 m_Pos;				// 基準座標
	private bool m_IsActive;			// アクティブフラグ
	MenuPlaneBase.TouchBeganProc funcBegan;
	MenuPlaneBase.TouchEndedProc funcEnd;
	bool m_UseSE;						// SE使用フラグ

	/// <summary>コンストラクタ</summary>
	public MenuDialogBtn(string name, GameObject parent, bool active=true)
	{
		m_UseSE = true;

		// 親の作成
		Obj = new GameObject(name);
		Obj.transform.parent = parent.transform;
		// The button sits at z -5 under the parent. SetXPos and SetYPos edit this cached vector,
		// so z stays -5 unless SetPosition replaces the whole vector.
		m_Pos = new Vector3(0.0f, 0.0f, -5.0f);
		Obj.transform.localPosition = m_Pos;

		// アニメ
		Ssa = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		Ssa.transform.parent = Obj.transform;
		Ssa.transform.localPosition = new Vector3(0,0,0);
		Ssa.SetPlayAtStart(false);
		Ssa.ChangeAnime("ssa/battle/result/assets/CARD_batsu_anime_1_ssa", false);

		// テキスト
		Text = MenuCommon.InstantiateMenuText().GetComponent<MenuText>();
		Text.transform.parent = Obj.transform;
		Text.transform.localPosition = new Vector3(0, 0, -1);
		Text.SetAlignment(TextAlignment.Center);
		Text.SetAnchor(TextAnchor.MiddleCenter);
		Text.SetColor(Color.black);
		Text.SetText("");

		// アクティブ設定
		SetActive(active);
	}

	// 当たり判定の作成
	public void CreateCollision( string colName, string partsName = "" )
	{
		m_ColName = colName;
		// An empty partsName picks the single-argument overload. SetText passes string.Empty for
		// the 'データ引き継ぎ' label, so that label lands here.
		if (partsName == "")
		{
			Ssa.CreateCollision(colName);
		}
		else
		{
			Ssa.CreateCollision(colName, partsName);
		}
		
		// ボタンのコールバック設定
		Ssa.m_TouchBeganProc = TouchBeganProc;
		// These hooks are set again by every SetActive call, so they stay in place after later
		// state changes.
		Ssa.m_TouchEndedProc = TouchEndedProc;
	}
	public void RemoveCollision()
	{
		Ssa.RemoveCollision();
	}
	
	// ボタンを押したときのコールバック関数
	public void SetBeganCallbackFunc(MenuPlaneBase.TouchBeganProc  e)
	{
		// コールバック関数を保持
		funcBegan = e;
	}

	// ボタンを離したときのコールバック関数
	public void SetDecideCallbackFunc(MenuPlaneBase.TouchEndedProc  e)
	{
		// コールバック関数を保持
		funcEnd = e;
	}

	// テキストの設定
	public void SetText(string n)
	{
		string partsName = "cmn_button";
		float size = 0.8f;

		// The collision is dropped before the animation changes and rebuilt at the end against the
		// part chosen in the switch.
		Ssa.RemoveCollision();

		Text.transform.parent = Obj.transform;

		// ゴミ対策
		Text.SetText("");

		// Listed labels leave the text empty and only pick scale and part. Only 'データ引き継ぎ' and the
		// default case print n, so an unlisted label such as '更新' gets the mplus font, scale 1.0
		// and the dialog_button_bace part. Size otherwise stays 0.8 and partsName stays
		// cmn_button.
		switch (n)
		{
		case "OK":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "OK_big":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			size = 1.0f;
			break;
		case "はい":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "いいえ":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "キャンセル":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "決定":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "リトライ":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "ナノキューブ":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			size = 1.0f;
			break;
		case "チケット":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			size = 1.0f;
			break;
		case "戻る":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "変更":
		case "変更する":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "強化へ":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "売却へ":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "格納庫拡張へ":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "編成画面へ":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			size = 1.0f;
			partsName = "cmn_button_bace1";
			break;
		case "昇格":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			break;
		case "×":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			size = 1.0f;
			partsName = "dialog_button_bace";
			break;

		case "データ引き継ぎ":
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			Text.SetText(n);
			Text.ChangeFont("font/Custom/font_typeD");
			Text.SetCharacterSize(9.0f);
			size = 1.0f;
			partsName = string.Empty;
			// The text is re-parented under a transform created for the cmn_button part, so it
			// follows that part instead of Obj. The next SetText call moves it back under Obj
			// before the switch.
			Transform t = Ssa.GetSsSprite().GetPart("cmn_button").CreateTransform();
			Text.transform.parent = t;
			break;

		default:
			Ssa.ChangeAnime("ssa/battle/ui/assets/UI_menu_pose_anime_1_ssa", false);
			Text.SetText(n);
			Text.ChangeFont("font/mplus-1c-medium");
			Text.SetCharacterSize(10.0f);
			size = 1.0f;
			partsName = "dialog_button_bace";
			break;
		}

		// Only X and Y are scaled. For example, 'OK' keeps size 0.8 and gives a scale of (0.8,
		// 0.8, 1).
		Ssa.transform.localScale = new Vector3(size, size, 1.0f);

		// 当たり判定作り直し
		CreateCollision(m_ColName, partsName);
		// Reapplies the idle or disabled frame for the current state after the animation swap.
		SetActive(m_IsActive);

		// 当たりサイズ調整
		Vector2 sz = TouchCollisionManager.Instance.GetCollisionInfo(m_ColName).size;
		// The rebuilt collision is scaled to match the sprite: a 200x80 collision with size 0.8
		// becomes 160x64. '×' skips this and uses a fixed 60x60.
		sz *= size;
		if (n == "×")
		{
			TouchCollisionManager.Instance.SetSize(m_ColName, new Vector2(60.0f, 60.0f));
		}
		else
		{
			TouchCollisionManager.Instance.SetSize(m_ColName, sz);
		}
	}
	
	// 座標設定
	public void SetPosition(Vector3 p)
	{
		m_Pos = p;
		Obj.transform.localPosition = m_Pos;
	}
	public void SetYPos(float y)
	{
		m_Pos.y = y;
		Obj.transform.localPosition = m_Pos;
	}
	public void SetXPos(float x)
	{
		m_Pos.x = x;
		Obj.transform.localPosition = m_Pos;
	}
	
	/// <summary>見えるかどうか設定（アクティブも同時に設定する）</summary>
	public void SetVisible(bool flg)
	{
		Ssa.SetRenderEnable(flg, false);
		Text.SetRenderEnable(flg, false);
		
		// Re-runs SetActive with the stored flag. This resets the frame to 0 or 25 and reattaches
		// the touch hooks. Visibility never changes the active flag itself.
		SetActive(m_IsActive); // 当たり判定のアクティブ化
	}
	
	/// <summary>見えてるかどうか返す</summary>
	public bool IsVisible()
	{
		return Ssa.IsRenderEnable();
	}
	
	/// <summary>触れるかどうか設定</summary>
	public void SetActive(bool flg)
	{
		m_IsActive = flg;
		
		if (flg)
		{
			Ssa.Stop(0); // 通常アニメ再生
		}
		else
		{
			Ssa.Stop(25); // グレー再生
		}
		
		// ボタンのコールバック設定
		Ssa.m_TouchBeganProc = TouchBeganProc;
		Ssa.m_TouchEndedProc = TouchEndedProc;
	}
	
	/// <summary>触れるの利用ができるかどうか返す</summary>
	public bool IsActive()
	{
		return m_IsActive;
	}
	
	// ビギンコール
	private void TouchBeganProc(MenuPlaneBase sprite)
	{
		// An inactive button swallows touches: no press animation and no callback.
		if (m_IsActive)
		{
			// A press plays frames 10 to 13 once. A release plays 14 to 19.
			Ssa.Play(10, 13, false);

			if (funcBegan != null)
			{
				funcBegan(sprite);
			}
		}
	}
	
	// エンドコール
	private void TouchEndedProc(MenuPlaneBase sprite, TouchScreen.TouchState state)
	{
		if (m_IsActive)
		{
			Ssa.Play(14, 19, false);

			if (funcEnd != null)
			{
				funcEnd(sprite, state);
			}
		}
	}
}
