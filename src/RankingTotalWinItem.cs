/*
 * Writes one total-win ranking entry into a row's text fields, skipping any field that is not
 * assigned.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class RankingTotalWinItem : MonoBehaviour
{
  [SerializeField]
  private CustomImage m_Bg;
  [SerializeField]
  private Text m_RankOrderText;
  [SerializeField]
  private Text m_PlayerNameText;
  [SerializeField]
  private Text m_WinNumText;

  /// <summary>
  /// A rank order of zero or less shows the out-of-ranking text, and a negative win count is shown
  /// as zero.
  /// </summary>
  public void SetData(RankingTotalWin.Rank rank)
  {
    StringTable instance = StringTable.Instance;
    if (m_RankOrderText != null)
      m_RankOrderText.text = rank.m_RankOrder <= 0 ? instance.GetText("word_rank_outside") : rank.m_RankOrder.ToString() + instance.GetText("word_place");
    if (m_PlayerNameText != null)
      m_PlayerNameText.text = rank.m_PlayerName;
    if (m_WinNumText != null)
      m_WinNumText.text = instance.GetFormat("format_win_num", new object[1]
      {
        Mathf.Max(0, rank.m_Win)
      });
  }
}
