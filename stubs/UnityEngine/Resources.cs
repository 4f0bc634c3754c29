// Stand-in for the Unity engine: Resources, asset bundles and WWW. Text assets come from the files the repo ships
// under src/Resources (copied beside the build); art asked for by type comes back as a blank placeholder; anything
// else (prefabs, missing text tables) comes back null as for a missing asset.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Resources
	{
		// A blank placeholder for an art type, named after its path; null for every other type.
		internal static Object Placeholder(string path, Type type)
		{
			if (type == null) return null;
			string name = path == null ? "" : path.Substring(path.LastIndexOf('/') + 1);
			Object asset = null;
			if (type == typeof(Sprite)) asset = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Texture2D) || type == typeof(Texture)) asset = new Texture2D(1, 1);
			else if (type == typeof(Material)) asset = new Material((Shader)null);
			else if (type == typeof(Font)) asset = new Font();
			else if (type == typeof(AudioClip)) asset = new AudioClip();
			if ((object)asset != null) asset.name = name;
			return asset;
		}

		static readonly string[] TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv" };

		// The text file shipped at Resources/<path>.<ext> beside the build, as a TextAsset; null when there is none.
		internal static TextAsset LoadText(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string root = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string ext in TextExtensions)
			{
				string file = System.IO.Path.Combine(root, path + ext);
				if (System.IO.File.Exists(file))
				{
					return new TextAsset(System.IO.File.ReadAllText(file)) { name = System.IO.Path.GetFileName(path) };
				}
			}
			return null;
		}

		public static Object Load(string path)
		{
			return LoadText(path);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object)) return LoadText(path);
			return Placeholder(path, systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return new T[0];
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest(Placeholder(path, type));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest(Placeholder(path, typeof(T)));
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal ResourceRequest(Object asset)
		{
			this.asset = asset;
			isDone = true;
		}

		public Object asset { get; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object asset)
		{
			this.asset = asset;
			isDone = true;
		}

		public Object asset { get; }
	}

	// A bundle answers like Resources: art by type is a blank placeholder, anything else is missing.
	public sealed class AssetBundle : Object
	{
		public Object LoadAsset(string name, Type type)
		{
			return Resources.Placeholder(name, type);
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			return new AssetBundleRequest(Resources.Placeholder(name, type));
		}
	}

	public static class Caching
	{
		public static bool CleanCache()
		{
			return true;
		}
	}

	// An HTTP GET that a coroutine can wait for.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		byte[] data = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			task = Fetch(url);
		}

		async Task Fetch(string url)
		{
			try
			{
				HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
				data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public string url { get; }
		public string error { get; private set; }
		public bool isDone => task.IsCompleted;
		public string text => System.Text.Encoding.UTF8.GetString(data);
		public override bool keepWaiting => !isDone;

		public void Dispose()
		{
		}
	}
}
