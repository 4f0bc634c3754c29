using UnityEngine;

/// <summary>
/// メニューやバトルで使用する3Dテキスト(TextMesh)の制御クラス.
/// The prefab "prefab/menu/MenuText Prefab" carries a TextMesh and its MeshRenderer on the same
/// object as this component.
/// </summary>
public class MenuText : MenuPlaneBase
{
	TextMesh	m_TextMesh = null;		// 表示テキスト.
	Renderer	m_Renderer = null;		// テキストのrenderer.

	void Awake()
	{
		m_TextMesh = GetComponent<TextMesh>();
		m_Renderer = GetComponent<Renderer>();
	}

	// テキスト設定.
	public void SetText(string text)
	{
		m_TextMesh.text = text;
	}

	// テキスト取得.
	public string GetText()
	{
		return m_TextMesh.text;
	}

	// 数値をテキストとして設定.
	public void SetNumber(int n)
	{
		SetText(n.ToString());
	}

	public void SetAnchor(TextAnchor anchor)
	{
		m_TextMesh.anchor = anchor;
	}

	public void SetAlignment(TextAlignment alignment)
	{
		m_TextMesh.alignment = alignment;
	}

	public void SetCharacterSize(float size)
	{
		m_TextMesh.characterSize = size;
	}

	public void SetLineSpacing(float spacing)
	{
		m_TextMesh.lineSpacing = spacing;
	}

	/// <summary>
	/// The font is loaded from the built-in path and its material goes onto the renderer, as a
	/// TextMesh draws with its font's material. A path that loads nothing keeps the current font.
	/// </summary>
	public void ChangeFont(string path)
	{
		Font font = Resources.Load(StringTable.Instance.GetBuiltInFilePath(path)) as Font;
		if( font==null ) {
			Debug.LogWarning("Load Font Failed ChangeFont path:" + path);
			return;
		}
		m_TextMesh.font = font;
		m_Renderer.sharedMaterial = font.material;
	}

	// シェーダー変更(このテキスト専用のマテリアルになる).
	public void SetShader(string name)
	{
		m_Renderer.material.shader = Shader.Find(name);
	}

	// 他のテキストとマテリアルを共有する.
	public void SetShardMaterial(Material material)
	{
		m_Renderer.sharedMaterial = material;
	}

	public Material GetMaterial()
	{
		return m_Renderer.material;
	}

	// 表示のオンオフ設定.
	public override void SetRenderEnable(bool flag, bool recursive=false)
	{
		base.SetRenderEnable(flag, recursive);

		m_Renderer.enabled = flag;
	}

	// SortingLayerを設定.
	public override void SetSortingLayer(string name)
	{
		m_Renderer.sortingLayerName = name;
	}

	// 文字色設定.
	protected override void SetVertexColor(Color color)
	{
		m_TextMesh.color = color;
	}

	protected override void SetVertexAlpha(float alpha)
	{
		Color color = m_TextMesh.color;
		color.a = alpha;
		m_TextMesh.color = color;
	}
}
