using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 汎用関数群. Time helpers work in Unix seconds (UTC); callers add GetUtcOffset to show local
/// time. Fixed-size char arrays of the save data are padded with '/'.
/// </summary>
public static class UtilityFunc
{
	static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	const char CHAR_ARRAY_PAD = '/';

	//---------------------------------------
	// 時間
	//---------------------------------------

	// 現在のUnix時間(UTC).
	public static long GetNowTimeUnix()
	{
		return (long)(DateTime.UtcNow - UNIX_EPOCH).TotalSeconds;
	}

	// 現在のUnix時間に端末のタイムゾーンを足したもの.
	public static long GetNowTimeUnixLocal()
	{
		return GetNowTimeUnix() + GetUtcOffset();
	}

	// 端末のタイムゾーンのUTCからのずれ(秒).
	public static long GetUtcOffset()
	{
		return (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
	}

	public static DateTime ConvertUnixTimeToDateTime(long unix_time)
	{
		return UNIX_EPOCH.AddSeconds(unix_time);
	}

	// Unix時間を端末のタイムゾーンの日時文字列にする.
	public static string ConvertUnixTimeToString(long unix_time, string format)
	{
		return ConvertUnixTimeToDateTime(unix_time).AddSeconds(GetUtcOffset()).ToString(format);
	}

	//---------------------------------------
	// 文字列
	//---------------------------------------

	/// <summary>
	/// Copies src into the front of dst; what does not fit is dropped and the rest of dst keeps its
	/// padding.
	/// </summary>
	public static void CharArrayToCharArray(ref char[] dst, char[] src)
	{
		int len = Math.Min(dst.Length, src.Length);
		Array.Copy(src, dst, len);
	}

	// パディングの'/'を除いた文字列.
	public static string CharArrayToString(char[] src)
	{
		return new string(src).TrimEnd(CHAR_ARRAY_PAD);
	}

	// サロゲートペア(絵文字など)を取り除く.
	public static string RemoveSurrogatePair(string text)
	{
		StringBuilder sb = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (!char.IsSurrogate(c))
			{
				sb.Append(c);
			}
		}
		return sb.ToString();
	}

	// 最大文字数で切り捨てる.
	public static string StringRoundDown(string text, int max_length)
	{
		if (text.Length > max_length)
		{
			return text.Substring(0, max_length);
		}
		return text;
	}

	// リッチテキスト用の色指定 "#rrggbb".
	public static string GetColorString(Color color)
	{
		Color32 c = color;
		return string.Format("#{0:x2}{1:x2}{2:x2}", c.r, c.g, c.b);
	}

	// 列挙子の名前から値を得る.
	public static bool TryParse<T>(string value, out T result, bool ignore_case = false) where T : struct
	{
		return Enum.TryParse<T>(value, ignore_case, out result);
	}

	//---------------------------------------
	// Json
	//---------------------------------------

	public static string Serialize(Dictionary<string, string> param)
	{
		return JsonMapper.ToJson(param);
	}

	public static string SerializeObject<T>(T obj)
	{
		return JsonMapper.ToJson(obj);
	}

	public static T DeserializeObject<T>(string json)
	{
		return JsonMapper.ToObject<T>(json);
	}

	//---------------------------------------
	// GameObject
	//---------------------------------------

	// 子を含めてレイヤーを設定.
	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		obj.layer = layer;
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	// 子を含めてSortingLayerを設定.
	public static void SetSortingLayerRecursively(GameObject obj, string layer_name)
	{
		foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
		{
			renderer.sortingLayerName = layer_name;
		}
	}

	// 頂点カラーの設定.
	public static void SetMeshColor(ref Mesh mesh, Color color)
	{
		Color[] colors = new Color[mesh.vertices.Length];
		for (int i = 0; i < colors.Length; ++i)
		{
			colors[i] = color;
		}
		mesh.colors = colors;
	}

	// 頂点カラーのアルファ設定. A mesh with no vertex colours starts from white.
	public static void SetMeshAlpha(ref Mesh mesh, float alpha)
	{
		Color[] colors = mesh.colors;
		if (colors == null || colors.Length != mesh.vertices.Length)
		{
			colors = new Color[mesh.vertices.Length];
			for (int i = 0; i < colors.Length; ++i)
			{
				colors[i] = Color.white;
			}
		}
		for (int i = 0; i < colors.Length; ++i)
		{
			colors[i].a = alpha;
		}
		mesh.colors = colors;
	}

	/// <summary>
	/// Shakes the transform around its local position on X and Y, the swing growing from zero to
	/// max_power * power over sec seconds and then holding. It runs until the caller stops it, and
	/// the caller puts the position back.
	/// </summary>
	public static IEnumerator Shaker2D(Transform target, float sec, float max_power, float power)
	{
		Vector3 base_pos = target.localPosition;
		float timer = 0f;
		while (true)
		{
			timer += Time.deltaTime;
			float rate = (sec > 0f) ? Mathf.Min(1f, timer / sec) : 1f;
			float range = max_power * power * rate;
			target.localPosition = base_pos + new Vector3(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range), 0f);
			yield return null;
		}
	}
}
