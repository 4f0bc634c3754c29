/*
 * Switches the parts of a card-get tile on or off: the card view and the DB, new and already
 * icons.
 */
using UnityEngine;

public class CanvasCardGet : MonoBehaviour
{
  [SerializeField]
  private GameObject m_CardView;
  [SerializeField]
  private GameObject m_DB;
  [SerializeField]
  private GameObject m_New;
  [SerializeField]
  private GameObject m_Already;

  public void SetEnableCardView(bool enable)
  {
    m_CardView.SetActive(enable);
  }

  public void SetEnableDBIcon(bool enable)
  {
    m_DB.SetActive(enable);
  }

  /// <summary>
  /// A non-null sprite shows the DB icon and is assigned to each direct child named "DB". Null
  /// hides the icon instead.
  /// </summary>
  public void SetDBSprite(Sprite sp)
  {
    if(sp != null)
    {
      m_DB.SetActive(true);
      foreach(Transform t in m_DB.transform)
      {
        if(t.name == "DB")
        {
          CustomImage img = t.GetComponent<CustomImage>();
          img.sprite = sp;
        }
      }
    }
    else
    {
      m_DB.SetActive(false);
    }
  }

  public void SetEnableNewsIcon(bool enable)
  {
    m_New.SetActive(enable);
  }

  public void SetEnableAlreadyIcon(bool enable)
  {
    m_Already.SetActive(enable);
  }
}
