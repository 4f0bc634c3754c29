/*
 * Shows a given sprite on the assigned card image, replacing its current sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

internal class ScanedCard : UIBehaviour 
{
    [SerializeField]
    private Image m_CardImage;

    public void SetScanedCard(Sprite sprite)
    {
        m_CardImage.sprite = sprite;
    }
}
