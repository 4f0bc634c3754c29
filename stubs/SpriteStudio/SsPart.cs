// Stand-in for the SpriteStudio player: SsPart, one part of a playing SsSprite — the transform that
// follows the part's position and its material (shared, replaced or made its own); no mesh, so no UVs.
using UnityEngine;

public class SsPart
{
	public SsPartRes _res;

	SsSprite m_Sprite;
	Transform m_Transform;
	Material m_OriginalMaterial;
	Material m_Material;
	bool m_IsIndividual;
	bool m_IsForceShow = true;

	public SsPart(SsSprite sprite, SsPartRes res, Material material)
	{
		m_Sprite = sprite;
		_res = res;
		m_OriginalMaterial = material;
		m_Material = material;
	}

	public Material GetMaterial()
	{
		return m_Material;
	}

	public void ChangeMaterial(Material material)
	{
		m_Material = material;
		m_IsIndividual = false;
	}

	// With individualize, gives the part its own copy of its material (once), so that changes to
	// it stay on this part; returns the material the part now draws with.
	public Material IndividualizeMaterial(bool individualize)
	{
		if (individualize && m_Material != null && !m_IsIndividual) {
			m_Material = new Material(m_Material);
			m_IsIndividual = true;
		}
		return m_Material;
	}

	public void RevertChangedMaterial()
	{
		m_Material = m_OriginalMaterial;
		m_IsIndividual = false;
	}

	// The picture would be the rectangle (x, y, w, h) in pixels of a texture texW x texH; nothing is drawn.
	public void SetUVs(float x, float y, float w, float h, float texW, float texH)
	{
	}

	public void ForceShow(bool show)
	{
		m_IsForceShow = show;
	}

	// A child transform of the sprite that follows this part, for objects to ride on it.
	public Transform CreateTransform()
	{
		if (m_Transform == null) {
			GameObject go = new GameObject(_res.Name);
			m_Transform = go.transform;
			m_Transform.SetParent(m_Sprite.transform, false);
			UpdatePose(m_Sprite.AnimFrame);
		}
		return m_Transform;
	}

	internal void Rebind(SsPartRes res)
	{
		_res = res;
	}

	internal void UpdatePose(float frame)
	{
		if (m_Transform == null) {
			return;
		}
		int f = (int)frame;
		Vector3 pos = m_Transform.localPosition;
		if (f >= 0 && f < _res.PosXValues.Length) {
			pos.x = _res.PosXValues[f].Value;
		}
		if (f >= 0 && f < _res.PosYValues.Length) {
			// The animation's Y runs downward.
			pos.y = -_res.PosYValues[f].Value;
		}
		m_Transform.localPosition = pos;
	}
}
