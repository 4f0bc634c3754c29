/*
 * Loads the back-button texture from the path the string table gives for a built-in image, wraps
 * it in a sprite, and puts it on the assigned image when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReturnButton : MonoBehaviour
{
    [SerializeField]
    private Image m_ButtonImage;

    public void UpdateImage()
    {
        var path = StringTable.Instance.GetBuiltInFilePath("image/common/Btn_Back");
        var tex = Resources.Load(path) as Texture2D;
        // The rect spans the whole texture, and the pivot is the bottom-left corner.
        m_ButtonImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
    }

    // Use this for initialization
    void Start ()
    {
        UpdateImage();
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
