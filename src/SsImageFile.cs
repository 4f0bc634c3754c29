/*
 * Bundles an image's texture, optional mask and materials indexed by shader serial;
 * UpdateMaterialMask copies mask into each material. invalidInstance is built once with path
 * INVALID, 8x8, 8 bpp.
 */
using UnityEngine;

[System.Serializable]
public class SsImageFile
{
	public string path;		// テクスチャパス
	public Texture2D texture;
	public Texture2D mask;

	public Material[] materials;		// SsBlendType1Material参照

	public bool isMasked = false;

	// Ssimageが見つからない時に該当sszファイルのSsImageFile変数が持つ横幅、高さ、ビット深度のみきちんとした数値にしておく
	public int 	width = 0;
	public int 	height = 0;
	public int 	bpp = 0;

	public static SsImageFile invalidInstance;
	
	static SsImageFile()
	{
		invalidInstance = new SsImageFile();
		invalidInstance.path = "INVALID";
		invalidInstance.width = 8;
		invalidInstance.height = 8;
		invalidInstance.bpp = 8;
	}

	public SsImageFile()
	{
	}

	public Material GetMaterial(SsShaderType t)
	{
		if (materials == null)
		{
			return null;
		}
		int s = SsShaderManager.ToSerial(t);
		// An out-of-range serial, for example 3 with two materials, yields null rather than an
		// exception.
		if (s >= materials.Length)
		{
			return null;
		}
		return materials[s];
	}

	public SsUseMaskOperation GetUseMaskOperation()
	{
		return (SsUseMaskOperation)(isMasked ? 1 : 0);
	}

	public void UpdateMaterialMask()
	{
		foreach (Material mat in materials) {
			// Unity's bool conversion skips null and destroyed materials alike.
			if ( !mat ) {
				continue;
			}
			mat.SetTexture( "_MaskTex", mask );
		}
	}

} // class SsImageFile
