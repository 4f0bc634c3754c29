using System;
using UnityEngine;

//------------------------------------------------------------------------
// TenkaitiRank
//------------------------------------------------------------------------
/// <summary>
/// 天界位(バトルランク)の表示. A still badge of the rank's alphabet image and name image, picked
/// by the image ids of M_battle_rank as RankerClass picks them for its animated badge.
/// </summary>
class TenkaitiRank : MonoBehaviour
{
	/// <summary> 表示サイズ </summary>
	public enum SIZE
	{
		NORMAL = 0,			/// <summary> 英字と名前 </summary>
		ALPHABET_SMALL,		/// <summary> 英字のみ </summary>
	}

	[SerializeField]
	private Sprite[] m_ClassAlphabetSprites;
	[SerializeField]
	private Sprite[] m_ClassNameSprites;
	[SerializeField]
	private CustomImage m_AlphabetImage;
	[SerializeField]
	private CustomImage m_NameImage;

	//------------------------------------------------------------------------
	/// <summary>
	/// 表示サイズの設定. ALPHABET_SMALL hides the name image, leaving the alphabet alone.
	/// </summary>
	//------------------------------------------------------------------------
	public void SetSize(SIZE size)
	{
		this.m_NameImage.gameObject.SetActive(size == SIZE.NORMAL);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// クラスIDから天界位を表示
	/// </summary>
	//------------------------------------------------------------------------
	public void SetView(string class_id)
	{
		SetView(RankerTable.Get(class_id));
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// 天界位を表示. A null rank, or one with no matching image, shows the empty class images.
	/// </summary>
	//------------------------------------------------------------------------
	public void SetView(M_battle_rank rank)
	{
		this.m_AlphabetImage.sprite = FindSprite(this.m_ClassAlphabetSprites, (rank != null) ? rank.rank_image_id : null, RankerClass.TEXTURE_NAME_NULL_CLASS_ALPHABET);
		this.m_NameImage.sprite = FindSprite(this.m_ClassNameSprites, (rank != null) ? rank.name_image_id : null, RankerClass.TEXTURE_NAME_NULL_CLASS_NAME);
	}

	private static Sprite FindSprite(Sprite[] sprites, string name, string fallback_name)
	{
		Sprite ret = null;
		if (name != null)
		{
			ret = Array.Find(sprites, _sprite => _sprite.name == name);
		}

		// フォールバック処理
		if (ret == null)
		{
			ret = Array.Find(sprites, _sprite => _sprite.name == fallback_name);
		}

		return ret;
	}
}
