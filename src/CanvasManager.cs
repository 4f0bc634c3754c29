/*
 * Keeps a lazily created, single shared registry of Unity canvases keyed by GameObject name.
 * Canvases enter it by scanning the scene with SearchCanvas or by building a screen-scaled canvas
 * with InstantiateCanvas, and both paths go through SetCanvas. Deletion methods destroy the
 * GameObjects as well as the entries, while DeleteInstance only forgets the registry and leaves
 * canvases in the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class CanvasManager
{
    static CanvasManager instance = null;
    Dictionary<string, Canvas> m_CanvasList = new Dictionary<string, Canvas>();

	CanvasManager()
	{
		if(m_CanvasList == null)
		{
			m_CanvasList = new Dictionary<string, Canvas>();
		}
	}

	public static CanvasManager Instance
	{
		get
		{ 
			if(instance == null)
				instance = new CanvasManager();
			return instance;
		}
	}

	public static void DeleteInstance()
	{
		if (instance != null) {
			if (instance.m_CanvasList != null) {
				instance.m_CanvasList.Clear ();
				instance.m_CanvasList = null;
			}
		}
		instance = null;
	}

    public void SearchCanvas()
    {
        Canvas[] canvas_list = Object.FindObjectsOfType<Canvas>();
        if(canvas_list == null || canvas_list.Length <= 0)
        {
            Debug.LogWarning("Canvas not Found");
            return;
        }
        // The registry is rebuilt from the scene, but only once at least one canvas is found. If
        // none are found, the registry is left as it is.
        m_CanvasList.Clear();
        foreach (Canvas canvas in canvas_list)
        {
            SetCanvas(canvas);
        }
    }

    public Canvas InstantiateCanvas(string name, string sorting_layer_name = "Default", int order_in_layer = 0)
    {
        Canvas canvas = new GameObject(name).AddComponent<Canvas>();
        canvas.sortingLayerName = sorting_layer_name;
        canvas.sortingOrder = order_in_layer;

        // add "Canvas Scaler" component
        CanvasScaler scaler = canvas.gameObject.AddComponent<CanvasScaler>();
        // With ScaleWithScreenSize and Expand, the canvas area grows in width or height so the
        // whole reference resolution always fits on screen.
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(GameDefine.SCREEN_W,GameDefine.SCREEN_H);
		scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
		scaler.referencePixelsPerUnit = 1f;

        // add "Graphic Raycaster" component
        canvas.gameObject.AddComponent<GraphicRaycaster>();

        RectTransform rt = canvas.GetComponent<RectTransform>();
        // A zero size delta with anchors at 0 and 1 stretches the rect to fill its parent exactly.
        rt.sizeDelta = Vector2.zero;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;

		SetCanvas (canvas);

        return canvas;
    }

    public void SetCanvas(Canvas canvas)
    {
        // A duplicate name only logs a warning. The new canvas replaces the old entry, and the old
        // canvas stays in the scene but can no longer be reached by name.
        if (m_CanvasList.ContainsKey (canvas.name)) {
            Debug.LogWarning ("SetCanvas is already exist !!!!! canvas: " + canvas.name);
        }
		m_CanvasList[canvas.name] = canvas;
    }

    public Canvas GetCanvas(string name)
    {
        Canvas return_canvas;
        if(m_CanvasList.TryGetValue(name, out return_canvas))
        {
            return return_canvas;
        }
        Debug.Log("GetCanvas Failed");
        return null;
    }

    public void DeleteCanvas(string name)
    {
        if (m_CanvasList.ContainsKey(name)) {
			// Destroy takes effect at the end of the frame, but the entry is removed at once, so
			// the name can be reused straight away.
			GameObject.Destroy(m_CanvasList[name].gameObject);
            m_CanvasList.Remove(name);
        } else {
            Debug.LogWarning("Failed DeleteCanvas !!!!!! canvas:" + name);
        }
    }

	public void DeleteCanvasAll()
	{
		if(m_CanvasList.Count > 0)
		{
            // The dictionary is only read inside the loop and cleared afterward, because changing
            // it during enumeration would throw.
            foreach (Canvas destroy_canvas in m_CanvasList.Values)
            {
                GameObject.Destroy(destroy_canvas.gameObject);
            }

            m_CanvasList.Clear();
		}
	}
}
