/*
 * Creates menu and battle UI objects from built-in prefabs: each method resolves a resource path
 * through StringTable.GetBuiltInFilePath, loads it with Resources.Load and instantiates a copy.
 * The overloads that take a root also parent the new object, and the input text helper builds its
 * object in code instead of from a prefab.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

internal static class MenuCommon
{
	public static GameObject InstantiateMenuSsSprite()
	{
		string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu/MenuSsSprite Perfab");

		// The copy is a new scene object; the as cast yields null if the loaded asset is not a
		// GameObject.
		return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
	}

	public static GameObject InstantiateMenuText()
	{
		string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu/MenuText Prefab");

		return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
	}

    public static GameObject InstantiateMenuTextBlink()
    {
        string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu/MenuTextBlink Prefab");

        return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
    }

    public static GameObject InstantiateMenuTextFade()
    {
        string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu/MenuTextFade Prefab");

        return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
    }

    public static GameObject InstantiateMenuText(GameObject root)
	{
		GameObject obj = InstantiateMenuText();
		// Assigning transform.parent keeps the object's world position, so its local position ends
		// up depending on the root's transform.
		obj.transform.parent = root.transform;
		return obj;
	}

	public static GameObject InstantiateScrollText()
	{
		string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu/ScrollText Prefab");

		return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
	}

    public static GameObject InstantiateMenuScroll()
    {
        string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu/MenuScroll Prefab");

        return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
    }

	public static GameObject InstantiateMenuCharacter()
	{
		string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu/MenuCharacter Prefab");

		return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
	}

	public static GameObject InstantiateMenuPlane()
	{
		string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu/MenuPlane Prefab");

		return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
	}

	public static GameObject InstantiateBattleCard()
	{
		string path = StringTable.Instance.GetBuiltInFilePath("prefab/battle/Card Prefab");

		return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
	}

    public static GameObject InstantiateMenuInputText()
    {
        // No prefab is loaded: a new empty GameObject gets a MenuInputText component, and naming
        // the component renames its GameObject.
        MenuInputText obj = new GameObject().AddComponent<MenuInputText>();
        obj.name = "MenuInputText";
        return obj.gameObject;
    }

    public static GameObject InstantiateSprite2D()
    {
        string path = StringTable.Instance.GetBuiltInFilePath("prefab/Sprite2D Prefab");

        return UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
    }

    public static GameObject InstantiateSprite2D(GameObject root)
    {
        GameObject obj = InstantiateSprite2D();
        // Same parenting as the MenuText overload, keeping the sprite's world position.
        obj.transform.parent = root.transform;
        return obj;
    }
}
