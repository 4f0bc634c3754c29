/*
 * Drives one textured quad held by a child object named Plane, whose renderer and mesh are cached
 * in Awake. Callers choose what it shows by a whole texture (SetTexture), a pixel rectangle
 * (SetUV) or a named atlas cell split into ten glyphs (SetSsce, then SetNumber). Each of these
 * rewrites the four mesh UVs and scales the Plane to the pixel size shown. Update runs the base
 * class's touch and fade handling only while the renderer is on; otherwise it counts down a
 * delayed reveal. Colour and alpha go to the material's _Color when the shader has one, else to
 * the mesh's vertex colours.
 */
using UnityEngine;

/// <summary>
/// メニューで使用する板ポリゴン自由制御クラス。
/// </summary>
public class MenuPlane : MenuPlaneBase
{
	/* メッシュ構成
	 * 0	1
	 * 2	3
	*/

	GameObject	m_ObjPlane = null;		//PlaneのGameObject.
	Renderer	m_ObjRenderer = null;	//Planeのrenderer.
	Mesh		m_Mesh = null;			//Mesh.
	
	/// <summary>
	/// Seconds left before Update turns the renderer on. It is only counted down while the renderer
	/// is off and the value is above zero.
	/// </summary>
	protected float	m_DelayDrawSec = 0f;

	/// <summary>
	/// Stored by SetSsce together with the cell name; SetNumber needs both and does nothing while
	/// this is null.
	/// </summary>
	Ssce m_Ssce = null;
	string m_CellName = null;

	Texture m_Tex = null;		//使用テクスチャ.
	Texture m_TexMask = null;	//使用マスク画像.
	/// <summary>
	/// When true, UnLoadTexture releases the current texture and mask with Resources.UnloadAsset
	/// before dropping them.
	/// </summary>
	bool m_IsUnloadTex = false;	//テクスチャをアンロードするか.

	public GameObject	GetObjPlane()	{	return m_ObjPlane;	}
	public Texture	GetTexture()	{	return m_Tex;		}
	public Material GetMaterial()	{	return m_ObjRenderer.material;	}

	/// <summary>
	/// A nonzero value hides the plane at once, and Update shows it again when the count reaches
	/// zero; zero shows it immediately.
	/// </summary>
	public void SetDelayDraw(float sec)
	{
		m_DelayDrawSec = sec;
		if( sec!=0f ) {
			SetRenderEnable(false);
		} else {
			SetRenderEnable(true);
		}
	}

	public override void SetRenderEnable(bool flag, bool recursive=false)
	{
		base.SetRenderEnable(flag, recursive);

		if( m_ObjPlane!=null ) {
			// Update reads this enabled flag to choose between running collision and fade and
			// counting down the draw delay.
			m_ObjRenderer.enabled = flag;
		}
	}

	public void SetSsce(string ssce_name, string data_name)
	{
		if( m_ObjPlane!=null ) {
			m_Ssce = SsceManager.Instance.SetUV(m_ObjPlane, m_Mesh, ssce_name, data_name);
			m_CellName = data_name;
		}
	}

	public void SetTexture(Texture tex, Texture mask=null, bool use_alpha=false)
	{
		// Must run before the new texture is stored, because UnLoadTexture clears m_Tex and
		// m_TexMask and would otherwise drop the new ones.
		UnLoadTexture();
		m_Tex = tex;
		m_TexMask = mask;

		if( m_ObjPlane!=null ) {
			// Reading renderer.material gives this renderer its own material instance, so shader
			// changes here stay on this plane.
			m_ObjRenderer.material.mainTexture = m_Tex;
			if( m_TexMask!=null ) {
				m_ObjRenderer.material.shader = Shader.Find("SsMask/NonColorMixAlpha");
				m_ObjRenderer.material.SetTexture("_MaskTex", m_TexMask);

			} else if( use_alpha ) {
				m_ObjRenderer.material.shader = Shader.Find("SsMask/NonColorMixAlpha");
			} else {
				// アルファを持たないRGB24やETC.PVRTCのRGB用.
				Texture2D tex2d = m_Tex as Texture2D;
				if( tex2d!=null ) {
					// Formats without alpha get a shader that ignores alpha. Any other format, or
					// a texture that isn't a Texture2D, gets the mix-alpha shader.
					if( tex2d.format==TextureFormat.RGB24 || tex2d.format==TextureFormat.ETC_RGB4 ||
							tex2d.format==TextureFormat.PVRTC_RGB4 || tex2d.format==TextureFormat.PVRTC_RGB2 ) {
						m_ObjRenderer.material.shader = Shader.Find("Ss/NonColorNonAlpha");
					} else {
						m_ObjRenderer.material.shader = Shader.Find("Ss/NonColorMixAlpha");
					}
				} else {
					m_ObjRenderer.material.shader = Shader.Find("Ss/NonColorMixAlpha");
				}
			}

			if( tex!=null ) {
				Mesh mesh = m_Mesh;
				Vector2[] uvs = mesh.uv;
				// Full texture: corners 0 and 1 take v=0, corners 2 and 3 take v=1, in the vertex
				// order drawn above.
				uvs[0].x = 0;	uvs[0].y = 0;
				uvs[1].x = 1;	uvs[1].y = 0;
				uvs[2].x = 0;	uvs[2].y = 1;
				uvs[3].x = 1;	uvs[3].y = 1;
				mesh.uv = uvs;

				// One unit of scale per pixel, so a 128x64 texture makes the Plane 128 by 64.
				m_ObjPlane.transform.localScale = new Vector3(tex.width, tex.height, 1f);
			}
		}
	}

	public void SetScale(Vector2 ratio)
	{
		if( m_ObjPlane!=null && m_Tex!=null ) {
			// Scales relative to the texture's pixel size: ratio (0.5, 2) on a 128x64 texture
			// gives 64 by 128. Does nothing without a texture.
			m_ObjPlane.transform.localScale = new Vector3(m_Tex.width*ratio.x, m_Tex.height*ratio.y, 1f);
		}
	}

	public void SetSize( float x, float y)
	{
		m_ObjPlane.transform.localScale = new Vector3(x, y,1f);
	}

	public void SetMaterial(Material mat)
	{
		m_ObjRenderer.material = mat;
		// Keeps m_Tex in step with the material's _MainTex, so SetScale and SetUV use its size.
		m_Tex = mat.GetTexture("_MainTex");
	}

	public void SetNumber(int n)
	{
		if( m_ObjPlane!=null && m_Ssce!=null ) {
			Mesh mesh = m_Mesh;
			Vector2[] uvs = mesh.uv;

			Vector2 tex_size = m_Ssce.GetTexSize();
			Ssce.TexData tex_data = m_Ssce.GetTexData(m_CellName);

			// The cell holds ten equal glyphs side by side, and the y value flips the cell's
			// top-based position into bottom-based UVs. Example: texture 256x256, cell pos (0,100)
			// size (200,20), n=3 gives pos_x 60, pos_y 136 and glyph width 20. n must be 0 to 9 to
			// stay inside the cell.
			float pos_x = tex_data.pos.x + tex_data.size.x/10f*n;
			float pos_y = tex_size.y - (tex_data.pos.y+tex_data.size.y);
			float uv_x = tex_data.size.x/10f;
			float uv_y = tex_data.size.y;

			uvs[0].x = (pos_x) / tex_size.x;
			uvs[0].y = (pos_y) / tex_size.y;

			uvs[1].x = (pos_x + uv_x) / tex_size.x;
			uvs[1].y = (pos_y) / tex_size.y;

			uvs[2].x = (pos_x) / tex_size.x;
			uvs[2].y = (pos_y + uv_y) / tex_size.y;

			uvs[3].x = (pos_x + uv_x) / tex_size.x;
			uvs[3].y = (pos_y + uv_y) / tex_size.y;
			
			mesh.uv = uvs;

			// Scales the Plane to one glyph, 20 by 20 in the example above.
			m_ObjPlane.transform.localScale = new Vector3(tex_data.size.x/10f, tex_data.size.y, 1f);
		}
	}

	public void SetUV(Vector2 pos, Vector2 set_uv)
	{
		Texture tex = m_Tex;

		if( m_ObjPlane!=null ) {
			// Always uses the mix-alpha shader when there is no mask; the RGB-format check of
			// SetTexture is not made here.
			m_ObjRenderer.material.mainTexture = m_Tex;
			if( m_TexMask!=null ) {
				m_ObjRenderer.material.shader = Shader.Find("SsMask/NonColorMixAlpha");
				m_ObjRenderer.material.SetTexture("_MaskTex", m_TexMask);
			} else {
				m_ObjRenderer.material.shader = Shader.Find("Ss/NonColorMixAlpha");
			}

			if( tex!=null ) {
				Mesh mesh = m_Mesh;
				Vector2[] uvs = mesh.uv;

				Vector2 tex_size = new Vector2(tex.width, tex.height);
				float pos_x = pos.x;
				// pos is measured from the top of the texture. Example: height 512, pos.y 20,
				// size.y 32 gives pos_y 512-52 = 460.
				float pos_y = tex.height - (pos.y+set_uv.y);
				float uv_x = set_uv.x;
				float uv_y = set_uv.y;
				
				uvs[0].x = (pos_x) / tex_size.x;
				uvs[0].y = (pos_y) / tex_size.y;
				
				uvs[1].x = (pos_x + uv_x) / tex_size.x;
				uvs[1].y = (pos_y) / tex_size.y;
				
				uvs[2].x = (pos_x) / tex_size.x;
				uvs[2].y = (pos_y + uv_y) / tex_size.y;
				
				uvs[3].x = (pos_x + uv_x) / tex_size.x;
				uvs[3].y = (pos_y + uv_y) / tex_size.y;
				
				mesh.uv = uvs;

				m_ObjPlane.transform.localScale = new Vector3(set_uv.x, set_uv.y, 1f);
			}
		}
	}

	public void SetUV(Texture tex, Vector2 pos, Vector2 set_uv)
	{
		// UnLoadTexture also clears the mask, so the delegated SetUV takes the no-mask shader
		// branch.
		UnLoadTexture();
		m_Tex = tex;

		SetUV(pos, set_uv);
	}

	void UnLoadTexture()
	{
		if( m_IsUnloadTex ) {
			if( m_Tex ) {
				Resources.UnloadAsset(m_Tex);
			}
			if( m_TexMask ) {
				Resources.UnloadAsset(m_TexMask);
			}
		}
		m_Tex = null;
		m_TexMask = null;
	}

	public void CreateCollision(string collision_name)
	{
		CreateCollision(collision_name, new Vector2(0f, 0f));
	}

	public void CreateCollision(string collision_name, Vector2 offset)
	{
		if( m_ObjPlane!=null ) {
			// The Plane's scale times this object's scale: Plane 100x40 under a parent scaled 2
			// gives a 200x80 rectangle.
			float size_x = m_ObjPlane.transform.localScale.x * gameObject.transform.localScale.x;
			float size_y = m_ObjPlane.transform.localScale.y * gameObject.transform.localScale.y;
			CreateCollision(collision_name, new Vector2(size_x, size_y), offset);
		}
	}

	public void CreateCollision(string collision_name, Vector2 size, Vector2 offset)
	{
		if( m_ObjPlane!=null ) {
			m_CollisionName = collision_name;

			// Registered on this object, not on the Plane child, and positioned by offset.
			TouchCollisionManager.Instance.CreateCollisionRect(gameObject, collision_name,
				new Vector2(offset.x, offset.y),
				new Vector2(size.x, size.y)
				);
			m_CollisionInitPos = new Vector2(0f, 0f);
		}
	}
	
	public void CreateCollisionCircle(string collision_name, float radius)
	{
		if( m_ObjPlane!=null ) {
			m_CollisionName = collision_name;
			// The radius is scaled by this object's y scale only.
			TouchCollisionManager.Instance.CreateCollisionCircle(gameObject, collision_name, new Vector2(0f, 0f), radius*gameObject.transform.localScale.y);
			m_CollisionInitPos = new Vector2(0f, 0f);			
		}
	}

	void Awake()
	{
		//子からPlaneのGameObjectを取得.
		Transform tr = this.transform.Find("Plane");
		// transform.Find returns null without a child named Plane, and tr.gameObject then throws,
		// so the object must have that child.
		m_ObjPlane = tr.gameObject;

		//renderer.
		m_ObjRenderer = m_ObjPlane.GetComponent<Renderer>();

		//mesh.
		m_Mesh = m_ObjPlane.GetComponent<MeshFilter>().mesh;

	}

	void OnDestroy()
	{
		UnLoadTexture();
		RemoveCollision();
	}

	protected virtual void Update()
	{
		if( m_ObjPlane!=null ) {
			// Touch and fade only advance while the plane is visible.
			if( m_ObjRenderer.enabled ) {
				UpdateCollision();
				UpdateFade();
				
			} else if( m_DelayDrawSec>0f ) {
				m_DelayDrawSec -= Time.deltaTime;
				// Clamps to zero, so a later check of IsRenderEnable agrees with the visible
				// renderer.
				if( m_DelayDrawSec<=0f ) {
					m_DelayDrawSec = 0f;
					SetRenderEnable(true);
				}
			}
		}
	}

	protected override void SetVertexColor(Color color)
	{
		if( m_ObjPlane!=null ) {
			if( m_ObjRenderer.material.HasProperty("_Color") ) {
				// material.color also replaces alpha, so SetColor overrides any current fade
				// alpha.
				m_ObjRenderer.material.color = color;
			} else {
				// _Colorプロパティを持たないシェーダを使っている場合.
				MeshFilter mf = m_ObjPlane.GetComponent<MeshFilter>();
				if( mf!=null && mf.mesh!=null ) {
					Mesh m = mf.mesh;
					UtilityFunc.SetMeshColor(ref m, color);
				}
			}
		}
	}

	protected override void SetVertexAlpha(float alpha)
	{
		if( m_ObjPlane!=null ) {
			if( m_ObjRenderer.material.HasProperty("_Color") ) {
				// Keeps the material's RGB and changes only alpha.
				Color col = m_ObjRenderer.material.color;
				col.a = alpha;
				m_ObjRenderer.material.color = col;
			} else {
				// _Colorプロパティを持たないシェーダを使っている場合.
				MeshFilter mf = m_ObjPlane.GetComponent<MeshFilter>();
				if( mf!=null && mf.mesh!=null ) {
					Mesh m = mf.mesh;
					UtilityFunc.SetMeshAlpha(ref m, alpha);
				}
			}
		}
	}

	public override void SetSortingLayer(string name)
	{
		m_ObjRenderer.sortingLayerName = name;
	}
}
