/*
 * Drives a solo adventure entry button: it writes the showing period and draws a centered row of
 * stars, filled up to the earned count and shadowed after that. Star images are created on demand
 * and kept in m_StarDic by index, so later calls with fewer stars reuse and hide them rather than
 * destroy them. The reward confirm button is interactable only when the row has at least one star.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class SoloAdventureButton : MonoBehaviour
{
  private const float STAR_SIZE = 26f;
  private const float STAR_BETWEEN = 6f;
  [SerializeField]
  public CanvasButton m_BaseButton;
  [SerializeField]
  public Text m_ShowingPeriodText;
  [SerializeField]
  public CanvasButton m_RewardConfirmButton;
  [SerializeField]
  private RectTransform m_StarBgRect;
  [SerializeField]
  private Sprite m_StarSprite;
  [SerializeField]
  private Sprite m_StarShadowSprite;
  private int m_StarNum;
  private int m_StarNumMax;
  private Dictionary<int, SoloAdventureButton.Star> m_StarDic = new Dictionary<int, SoloAdventureButton.Star>();

  /// <summary>
  /// Passes the year, month, day, hour and minute of the start and then of the end; the format
  /// string decides how they are laid out.
  /// </summary>
  public void SetShowPeriod(DateTime start, DateTime end)
  {
    this.m_ShowingPeriodText.text = StringTable.Instance.GetFormat("menu_battle_mission_opening_date", new object[10]
    {
      start.Year,
      start.Month,
      start.Day,
      start.Hour,
      start.Minute,
      end.Year,
      end.Month,
      end.Day,
      end.Hour,
      end.Minute
    });
  }

  /// <summary>
  /// The step between star centers is 32, which is the star size of 26 plus the gap of 6. For
  /// example, with max 3, firstX is -32 and the stars sit at -32, 0 and 32, centered on the
  /// background.
  /// </summary>
  public void SetStarNum(int now, int max)
  {
    this.m_StarNum = now;
    this.m_StarNumMax = max;
    float firstX = -((max - 1) * 0.5f) * 32f;
    for (int index = 0; index < max; ++index)
    {
      SoloAdventureButton.Star star = this.CreateStar(index, index < now);
      star.m_Rect.anchoredPosition = new Vector2(firstX + index * 32f, 0.0f);
    }
    int count = this.m_StarDic.Values.Count;
    // Stars left over from an earlier, larger max are hidden rather than destroyed.
    if (max < count)
    {
      for (int index = max; index < count; ++index)
        this.m_StarDic[index].m_CustomImage.enabled = false;
    }
    bool interactable = max > 0;
    // Assigns interactable only when its value changes.
    if (this.m_RewardConfirmButton.m_EventBtn.interactable == interactable)
      return;
    this.m_RewardConfirmButton.m_EventBtn.interactable = interactable;
  }

  /// <summary>
  /// The first time an index is used, creates the star's GameObject with a 26-unit square
  /// RectTransform and a CustomImage under the star background. Every call re-enables the star and
  /// picks the filled or shadow sprite.
  /// </summary>
  private SoloAdventureButton.Star CreateStar(int idx, bool active)
  {
    SoloAdventureButton.Star star = null;
    if (!this.m_StarDic.ContainsKey(idx))
    {
      GameObject starObj = new GameObject();
      starObj.name = idx.ToString();
      this.m_StarDic[idx] = new SoloAdventureButton.Star()
      {
        m_Rect = starObj.AddComponent<RectTransform>()
      };
      this.m_StarDic[idx].m_Rect.sizeDelta = Vector2.one * STAR_SIZE;
      this.m_StarDic[idx].m_CustomImage = starObj.AddComponent<CustomImage>();
      starObj.GetComponent<RectTransform>().SetParent(this.m_StarBgRect, false);
    }
    star = this.m_StarDic[idx];
    star.m_CustomImage.enabled = true;
    star.m_CustomImage.sprite = active ? this.m_StarSprite : this.m_StarShadowSprite;
    return star;
  }

  private class Star
  {
    public RectTransform m_Rect;
    public CustomImage m_CustomImage;
  }
}
