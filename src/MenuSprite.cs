/*
 * Controls an SsSprite child named "SsSprite", whose transform, renderer, sprite and mesh Awake
 * caches; every other method depends on that lookup. Callers switch animations, play frame ranges
 * forward, in reverse or looping, and query part positions from the sprite's part resources. Part
 * rectangles also define touch areas registered with TouchCollisionManager. A display delay hides
 * the sprite and stops its animation, then Update counts it down and shows it again; showing
 * always resets the speed to 1. While visible, Update refreshes the collision (unless switched
 * off) and the fade, and colour and alpha changes go through per-part material copies.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

// CS ssSpriteプレハブコントロールクラス.
// 軽量化のためにSsSpriteCanvasを使用しない.
// インスペクターにある各値と同等の値を持っておく.
public class MenuSprite : MenuPlaneBase
{
	protected Transform     m_SsSpriteTransform;
	protected Renderer      m_SsSpriteRenderer;
	/// <summary>
	/// The sprite component on the "SsSprite" child; nearly every method dereferences it.
	/// </summary>
	protected SsSprite      m_SsSprite; 
	protected Mesh          m_Mesh;

	// 表示遅延系.
	protected float          m_DelayDrawSec;	// 表示遅延.

	// アニメーションファイルの名前.
	protected string        m_AnimName;

	// 判定オフオプション
	protected bool          m_IsCollisionOff;

	public SsSprite GetSsSprite()
	{
		return m_SsSprite;
	}

	public Transform GetSsSpriteTransform()
	{
		return m_SsSpriteTransform;
	}

	// アニメーションの取得.
	public string GetAnimName()
	{
		return m_AnimName;
	}

	// アニメ再生中か.
	public bool IsAnimPlaying()
	{
		return m_SsSprite.IsPlaying();
	}

	// 表示遅延を設定する.
	public void SetDelayDraw( float sec )
	{
		m_DelayDrawSec = sec;

		// ある場合は表示を止める.
		if( sec != 0 ) 
		{
			// アニメーションが再生されているので、停止させる.
			m_SsSprite.Speed = 0.0f;
			SetRenderEnable( false, false );
		} else {
			// ’0.0’が設定されていた場合は表示する.
			SetRenderEnable( true, false );
		}
	}

	// 表示遅延を取得する.
	public float GetDelayDrawSec()
	{
		return m_DelayDrawSec;
	}

	// 表示のオンオフ設定.
	public override void SetRenderEnable( bool flag, bool recursive = false  )
	{
		base.SetRenderEnable( flag, recursive );

		// Showing also resets Speed to 1 and clears the delay, so any speed set earlier with
		// SetSpeed is lost on each show.
		m_SsSpriteRenderer.enabled = flag;

		// 表示する場合は遅延を無効化する.
		if( flag )
		{
			m_SsSprite.Speed = 1.0f;
			m_DelayDrawSec = 0.0f;
		}
	}

	// SortingLayerを設定.
	public override void SetSortingLayer( string name )
	{
		// Only the child sprite's renderer gets the layer; the base class method is not called.
		m_SsSpriteRenderer.sortingLayerName = name;
	}

	// OrderInLayerを設定.
	public override void SetSortingOrder( int order_in_layer )
	{
		m_SsSpriteRenderer.sortingOrder = order_in_layer;
	}


	// アニメーションを変更する.
	public void ChangeAnime( string name, bool loop = false )
	{
		if( m_SsSprite == null || name == null) {
			// 何かのエラー.
			return;
		}

		// The name is resolved through StringTable before Resources.Load, and m_AnimName keeps the
		// resolved path. On a failed load the current animation and m_AnimName stay unchanged.
		name = StringTable.Instance.GetBuiltInFilePath( name );

		SsAnimation anm =  Resources.Load( name ) as SsAnimation;
		if( anm == null ) 
		{
			Debug.LogWarning( "Load SsAnimation Failed ChangeAnime name:" + name );
			return;
		}
		m_AnimName = name;
		ChangeAnime( anm, loop );
	}

	public void ChangeAnime( SsAnimation anm, bool loop = false )
	{
		if( anm == null ) {
			Debug.LogWarning( "SsAnimation is Null Failed ChangeAnime" );
			return;
		}

		// If ReplaceAnimation refuses, the animation is cleared first and then set again, so the
		// assignment takes effect.
		if( m_SsSprite.ReplaceAnimation( anm ) == false )
		{
			m_SsSprite.Animation = null;
			m_SsSprite.Animation = anm;
		}

		// PlayCount 0 loops endlessly and 1 plays once, the same meaning as in Play.
		m_SsSprite.PlayCount = loop?0:1;

		// アニメーションを継続しない.
		m_SsSprite.IsChangeAnim = true;
	}

	// パーツの原点位置を取得する.
	public void GetNullPos(string name, ref float out_x, ref float out_y )
	{
		// Uses the first part with a matching name and the current frame truncated to an int. Each
		// output is written only if that frame is inside its value array, and Y is negated. If no
		// part matches, both outputs stay unchanged.
		SsPartRes[] partsRes = m_SsSprite.PartResList;
		foreach( SsPartRes res in partsRes )
		{
			if( res.Name.Equals( name ) )
			{
				int frame = (int)GetFrame();

				if( frame < res.PosXValues.Length )
				{
					out_x = res.PosXValues [frame].Value;
				}

				if( frame < res.PosYValues.Length )
				{
					out_y = -res.PosYValues [frame].Value;
				}
				return;
			}
		}
	}
	
	// ローカル座標を設定.
	public void SetLocalPos( Vector3 pos )
	{
		m_SsSpriteTransform.transform.localPosition = pos;
	}

	public void SetVisiblePart( string name, bool flg )
	{
		SsPart smart_phone_part = m_SsSprite.GetPart( name );
		if( smart_phone_part != null )
		{
			// An unknown part name is ignored.
			smart_phone_part.ForceShow( flg );
		}
	}

	// 座標取得(SORT用.
	public SsPartRes GetPartsRes( string parts_name )
	{
		// Returns the first part with a matching name, or null.
		SsPartRes[] partsRes = m_SsSprite.PartResList;
		foreach( SsPartRes res in partsRes )
		{
			if( res.Name.Equals( parts_name ) )
			{
				return res;
			}
		}
		return null;
	}

	public Vector2 GetPartResPos( string res_name )
	{
		SsPartRes[] partsRes = m_SsSprite.PartResList;
		Vector2 ret_value = new Vector2( 0.0f, 0.0f );
		foreach( SsPartRes res in partsRes )
		{
			if( res.Name.Equals( res_name ) )
			{
				// The loop does not stop, so the last matching part wins. It uses the first
				// position key minus the origin, with Y negated, the same corner formula
				// CreateCollision uses. With no match the result is (0,0).
				ret_value = new Vector2( res.PosXKeys[0].Value - res.OriginX ,-res.PosYKeys[0].Value + res.OriginY );
			}
		}

		return ret_value;
	}


	// 最後まで再生する.
	public void ResetPlay( bool loop )
	{
		// Plays the clip's full range forward, or in reverse in ResetReversePlay below.
		Play( (int)m_SsSprite.StartFrame, (int)m_SsSprite.EndFrame, loop );
	}

	// 逆から最後まで再生する.
	public void ResetReversePlay( bool loop )
	{
		Play( (int)m_SsSprite.EndFrame, (int)m_SsSprite.StartFrame, loop );
	}

	// 再生.
	public void Play( int start = -1, int end = -1, bool loop = false )
	{
		// -1 means the current frame for start, or the clip's full end for end; left out, both
		// are -1 and the clip plays once from the current frame to its end.
		if( start == -1 ) 
		{
			start = (int)m_SsSprite.AnimFrame;
		}
		if( end == -1 ) 
		{
			m_SsSprite.ResetStartEndFrame();
			end = (int)m_SsSprite.EndFrame;
		}
		
		// The range is always stored low to high, and the order chooses the direction: Play(30,
		// 10) stores 10..30, plays in reverse and starts at frame 30.
		if( start > end ) 
		{
			m_SsSprite.SetStartEndFrame( end, start );
			m_SsSprite.SetPlayDirection( SsAnimePlayDirection.Reverse, false );
		} else {
			m_SsSprite.SetStartEndFrame( start, end );
			m_SsSprite.SetPlayDirection( SsAnimePlayDirection.Forward, false );
		}
		
		if( loop ) 
		{
			m_SsSprite.PlayCount = 0;
		} else {
			m_SsSprite.PlayCount = 1;
		}
		
		// プレイ・開始フレーム設定.
		m_SsSprite.AnimFrame = start;
		m_SsSprite.Play();
	}

	// ループ再生.
	public void LoopPlay( int start, int end, int back )
	{
		// Same -1 and direction rules as Play, but back is passed with the range and playback
		// always loops.
		if( start == -1 ) 
		{
			start = (int)m_SsSprite.AnimFrame;
		}
		if( end == -1 ) 
		{
			m_SsSprite.ResetStartEndFrame();
			end = (int)m_SsSprite.EndFrame;
		}
		
		if( start > end ) 
		{
			m_SsSprite.SetStartEndBackFrame( end, start, back );
			m_SsSprite.SetPlayDirection( SsAnimePlayDirection.Reverse, false );
		} else {
			m_SsSprite.SetStartEndBackFrame( start, end, back );
			m_SsSprite.SetPlayDirection( SsAnimePlayDirection.Forward, false );
		}
		
		m_SsSprite.PlayCount = 0;
		
		// プレイ・開始フレーム設定.
		m_SsSprite.AnimFrame = start;
		m_SsSprite.Play();
	}

	public void Stop( int frame )
	{
		// Any negative frame keeps the current frame; the sprite is paused and then UpdateAlways
		// is called.
		if( frame > -1 ) m_SsSprite.AnimFrame = frame;
		m_SsSprite.Pause();
		m_SsSprite.UpdateAlways();
	}

	public void SetPlayAtStart( bool flg ) {
		m_SsSprite.PlayAtStart = flg;
	}

	// 再生速度の設定.
	public void SetSpeed( float speed = 1.0f)
	{
		m_SsSprite.Speed = speed;
	}

	public int GetEndFrame()
	{
		return (int)m_SsSprite.EndFrame;
	}

	public float GetFrame()
	{
		return m_SsSprite.AnimFrame;
	}

	// 再生終了時に非アクティブにする.
	public void SetAnimationFinishedRenderEnable()
	{
		// Replaces any previous finish callback; the finished sprite's renderer is disabled, while
		// the MenuSprite's own state is not changed.
		m_SsSprite.AnimationFinished = delegate( SsSprite sprite )
		{
			sprite.GetComponent<Renderer>().enabled = false;
		};
	}

	// 再生終了時ｺｰﾙﾊﾞｯｸｸﾘｱ.
	public void SetAnimationFinishedNull()
	{
		m_SsSprite.AnimationFinished = null;
	}

	// 品質を設定.
	public void SetAnimationQuality( int quarity )
	{
		m_SsSprite.Quality = quarity;
	}

	// 再生中の管理用コールバック.
	// playという名前の通りメニュー終了まで呼ばれるので、メニューに注意.
	public void SetPlayCallbackStartCoroutine( UnityAction<MenuSprite> playing_proc,  UnityAction<MenuSprite> stop_proc )
	{
		// The coroutine runs on this component, so Unity stops it if the object is disabled or
		// destroyed.
		StartCoroutine( PlayingCoroutine( playing_proc, stop_proc ) );

	}

	// 再生中の管理.
	IEnumerator PlayingCoroutine( UnityAction<MenuSprite> playing_proc,  UnityAction<MenuSprite> stop_proc )
	{
		Debug.Log( "<color=#ffffff>coroutine start</color>" );
		// playing_proc runs once per frame while the animation plays, and stop_proc runs once
		// afterwards. If nothing is playing, stop_proc runs at once inside StartCoroutine, before
		// the first yield.
		if( playing_proc != null ) {
			while( IsAnimPlaying() ) {		// 今回はプレイ中であったら繰り返してみる
				playing_proc( this );
				yield return null;
			}
		} else {
			while( IsAnimPlaying() ) {		// 今回はプレイ中であったら繰り返してみる
				yield return null;
			}
		}
		if( stop_proc != null ) {
			stop_proc( this );
		}
	}

	// 判定オフにする.
	public void SetCollisionOff( bool flg )
	{
		m_IsCollisionOff = flg;
	}
	
////////////////////////////////////////////////////////////////////
	//当たり判定(押下)を作成する.
	public bool CreateCollision( string collision_name )
	{
		return CreateCollision( collision_name, new Vector2( 0.0f, 0.0f ) );
	}

	//当たり判定(押下)を作成する.(offsetあり)
	public bool CreateCollision( string collision_name, Vector2 offset )
	{	
		// The -1 values remain only when no part qualifies; the rectangle is then 0x0 at (-1,-1).
		float col_x = -1.0f;
		float col_y = -1.0f;
		float col_right = -1.0f;
		float col_buttom = -1.0f;
		int   col_w = -1;
		int   col_h = -1;
		bool  col_size_find_flg = true;

		SsPartRes[] partsRes = m_SsSprite.PartResList;
		if( partsRes == null ) {
			Debug.LogError( "Failed CreateCollision !!!!! col_name:"+collision_name );
			return false;
		}

		// 全パーツを判定して、コリジョンにする.
		foreach( SsPartRes res in partsRes )
		{
			// Root parts and parts without position keys are skipped; every other part's rectangle
			// is merged into one bounding box, with Y growing upward.
			if( res.IsRoot == true ){ continue;}
			if( res.PosXKeys.Count <= 0 ){ continue;}
			if( res.PosYKeys.Count <= 0 ){ continue;}


			int w = res.PicArea.Width;
			int h = res.PicArea.Height;

			float t_x  = ( res.PosXKeys[0].Value - res.OriginX );
			float t_y  = (-res.PosYKeys[0].Value + res.OriginY);
			float t_right  = t_x + w;
			float t_buttom = t_y - h;

			if( col_size_find_flg == true ) 
			{
				// 初期位置設定.
				col_size_find_flg = false;
				col_x  = t_x;
				col_y  = t_y;
				col_right  = t_right;
				col_buttom = t_buttom;
			} else {
				if( col_x > t_x ) {
					// left
					col_x = t_x;
				}
				if( col_y < t_y ) {
					// top
					col_y = t_y;
				}
				if( col_right < t_right ) {
					// right
					col_right = t_right;
				}
				if( col_buttom > t_buttom ) {
					// bottom
					col_buttom = t_buttom;
				}
			}
		}

		// 4点をx,y,w,hに変更.
		col_w = (int)( col_right - col_x );
		col_h = (int)Mathf.Abs( col_buttom - col_y );
		col_x += col_w / 2;
		col_y -= col_h / 2;

		// The stored initial position is the box centre plus the offset, the same point used to
		// create the rectangle.
		m_CollisionInitPos = new Vector2( col_x + offset.x, col_y + offset.y );

		TouchCollisionManager.Instance.CreateCollisionRect( gameObject, collision_name, 
			m_CollisionInitPos ,new Vector2( col_w, col_h ) );

		m_CollisionName = collision_name;
		return true;
	}

	// リソースの名前を指定して参照する.
	public bool CreateCollision( string collision_name, string res_name )
	{
		return CreateCollision( collision_name, res_name, new Vector2( 0.0f, 0.0f ) );
	}

	// リソースの名前を指定して参照する(offset付き.
	public bool CreateCollision( string collision_name, string res_name, Vector2 offset )
	{
		float col_x = -1.0f;
		float col_y = -1.0f;
		int   col_w = -1;
		int   col_h = -1;
		SsPartRes[] parts_res = m_SsSprite.PartResList;
		int i = 0;

		// リソース名がNullだったらstring.Emptyにしておく.
		if( res_name == null ) {
			res_name = string.Empty;
		}

		// 指定したリソース名のパーツを判定にする.
		foreach( SsPartRes res in parts_res )
		{
			// && binds tighter than ||, so a part matches by name, or, when res_name is null or
			// empty, the part at index 1 of the list is used.
			if( res.Name.Equals( res_name ) == true || res_name == string.Empty && i == 1 ) {
				col_x = res.PosXKeys[0].Value - res.OriginX;
				col_y = -res.PosYKeys[0].Value + res.OriginY;
				col_w = res.PicArea.Width;
				col_h = res.PicArea.Height;

				// The corner is turned into the centre with integer halves: a height of 25 moves Y
				// down by 12.
				col_x += col_w / 2;
				// As in the other overload, the offset is applied here.
				col_y += -col_h / 2;
				col_x += offset.x;
				col_y += offset.y;

				TouchCollisionManager.Instance.CreateCollisionRect( gameObject, collision_name, new Vector2( col_x, col_y ) ,new Vector2( col_w, col_h ) );
				m_CollisionInitPos = new Vector2( col_x, col_y );

				m_CollisionName = collision_name;
				return true;
			}
			i++;
		}

		// With no match nothing is created and m_CollisionName is unchanged.
		return false;
	}

	// コリジョンを作成.
	public void CreateCollisionRect( string collision_name, Rect rect ) 
	{
		m_CollisionName = collision_name;
		// rect.x and rect.y are passed and stored as the position unchanged; unlike the part-based
		// overloads, no half size is added.
		TouchCollisionManager.Instance.CreateCollisionRect( gameObject, collision_name, new Vector2( rect.x, rect.y ), new Vector2( rect.width, rect.height ) );
		m_CollisionInitPos = new Vector2( rect.x, rect.y );
	}

	// コリジョンの初期位置をオフセットする.
	public void TranslateCollisionInitPos( Vector2 ofs ) 
	{
		// Only the stored initial position changes; the registered rectangle is not touched here.
		m_CollisionInitPos = new Vector2( m_CollisionInitPos.x + ofs.x, m_CollisionInitPos.y + ofs.y );
	}

#region Unity Message
	//! 初期化.
	void Awake() {
		// Awake expects a child named "SsSprite" with a Renderer, an SsSprite and a MeshFilter.
		// Reading MeshFilter.mesh gives this object its own mesh instance.
		m_SsSpriteTransform = this.gameObject.transform.Find("SsSprite");
		m_SsSpriteRenderer = m_SsSpriteTransform.GetComponent<Renderer>();
		m_SsSprite = m_SsSpriteTransform.GetComponent<SsSprite>();
		m_Mesh = m_SsSpriteTransform.GetComponent<MeshFilter>().mesh;
		
		m_CollisionName = null;
		m_IsRenderEnable = true;
	}

	//! 破棄.
	void OnDestroy() {
		// ここにきたら前にsetrenderenableでｺﾘｼﾞｮﾝを削除している.
		// 一応、もう一度削除して削除忘れを無くす.
		RemoveCollision();
	}

	//! 更新.
	public virtual void Update()
	{
		// 非表示の間は処理しない.
		if( m_SsSpriteRenderer.enabled == false ) {

			// 遅延がある場合は遅延表示.
			if( m_DelayDrawSec > 0.0f )
			{
				// Example: a 0.5 s delay at 0.2 s per frame reaches -0.1 on the third frame, is
				// clamped to 0 and the sprite is shown.
				m_DelayDrawSec -= Time.deltaTime;
				if( m_DelayDrawSec <= 0.0f ) {
					m_DelayDrawSec = 0.0f;
					SetRenderEnable( true, false );
				}
			}
		} else {
			// Collision and fade updates run only while the sprite is visible.
			if( m_IsCollisionOff == false )
			{
				// コリジョンの更新.
				UpdateCollision();
			}

			// フェードの更新.
			UpdateFade();
		}
	}

#endregion

	//! 頂点カラーを設定する.
	protected override void SetVertexColor( Color color )
	{
		SsPart[] list = m_SsSprite.GetParts();

		if( list != null )
		{
			for (int i = 0 ; i < list.Length ; ++i )
			{
				// Each part gets its own material copy before colouring; SetRevertMaterial
				// restores the originals.
				Material mat = list[i].IndividualizeMaterial( true );
				if( mat != null ) 
				{
					mat.color = color;
				}
			}
		}
	}

	//! 頂点アルファを設定する.
	protected override void SetVertexAlpha( float alpha )
	{
		SsPart[] list = m_SsSprite.GetParts();

		if( list != null )
		{
			for (int i = 0 ; i < list.Length ; ++i )
			{
				Material mat = list[i].IndividualizeMaterial( true );
				if( mat != null )
				{
					// Keeps each part's RGB and replaces only alpha.
					mat.color = new Color( mat.color.r, mat.color.g, mat.color.b, alpha );
				}
			}
		}
	}

	//! マテリアルを元に戻す.
	public void SetRevertMaterial()
	{
		SsPart[] list = m_SsSprite.GetParts();

		if( list != null )
		{
			for (int i = 0 ; i < list.Length ; ++i )
			{
				list[i].RevertChangedMaterial();
			}
		}
	}

}
