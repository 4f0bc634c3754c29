// Stand-in for the Unity engine: cameras, canvases and renderers; nothing is drawn, the members keep their values.
using System;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>
		/// Any camera on an active object tagged MainCamera qualifies here, because FindAll checks
		/// only the object. Unity also requires the Camera component itself to be enabled.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in StandInLoop.FindAll(typeof(Camera), false))
					if (((Camera)o).CompareTag("MainCamera")) return (Camera)o;
				return null;
			}
		}

		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public int pixelWidth => (int)(Screen.width * rect.width);
		public int pixelHeight => (int)(Screen.height * rect.height);

		public float aspect
		{
			get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
		}

		public void ResetAspect()
		{
		}

		// Half the view's extent at a distance along the view: fixed for an orthographic camera, growing for a perspective one.
		Vector2 HalfExtent(float distance)
		{
			float half = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(half * aspect, half);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtent(position.z);
			var local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtent(local.z);
			float x = half.x == 0f ? 0.5f : (local.x / half.x + 1f) * 0.5f;
			float y = half.y == 0f ? 0.5f : (local.y / half.y + 1f) * 0.5f;
			return new Vector3(x, y, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3((position.x - Screen.width * rect.x) / pixelWidth, (position.y - Screen.height * rect.y) / pixelHeight, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}

		public bool hdr { get; set; }
		public bool useOcclusionCulling { get; set; } = true;
	}

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
		public float planeDistance { get; set; } = 100f;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public sealed class CanvasRenderer : Component
	{
		/// <summary>
		/// The alpha is dropped here, while Unity's CanvasRenderer applies it to the geometry it
		/// draws.
		/// </summary>
		public void SetAlpha(float alpha) { }
	}

	public class Renderer : Component
	{
		Material[] materials = new Material[0];

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		/// <summary>
		/// Here material and sharedMaterial read and write the same slot. Unity's material getter
		/// instead gives the renderer its own copy of the shared material.
		/// </summary>
		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { materials = new[] { value }; }
		}

		public Material sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get; set; }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Bounds bounds { get; set; }

		public void MarkDynamic()
		{
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1136 by 640 here, which also sets every camera's pixelWidth and pixelHeight.
		/// Unity reports the real window or display size.
		/// </summary>
		public static int width { get; private set; } = 1136;
		public static int height { get; private set; } = 640;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
