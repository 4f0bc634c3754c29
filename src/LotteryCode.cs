/*
 * Row view for one lottery code in the list; SetText writes the row's label and code into its two
 * Text fields, which must be assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;



//リスト内部
public class LotteryCode : MonoBehaviour
{

    [SerializeField]
    public Text m_TextCodeNum;
    [SerializeField]
    public Text m_TextInputCode;
	



 //コールバック設定
    public void SetOnClickProc(UnityEngine.Events.UnityAction<GameObject,UnityEngine.EventSystems.PointerEventData> proc)
	{
	}


    public void SetText(string code_name,string code)
    {
        m_TextCodeNum.text = code_name;
        m_TextInputCode.text = code;
    }
}
