/*
 * Keeps a single CustomEventSystem in use: the Instance getter finds one in the scene or
 * instantiates the EventSystem prefab, and Awake removes any later copy. It also tells whether
 * pointer 0 is over a UI object and whether the selected object carries a given tag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// プロジェクトで独自に作成したイベントシステム
/// </summary>
public class CustomEventSystem : EventSystem
{
    private static CustomEventSystem instance = null;
    public static CustomEventSystem Instance
    {
        get
        {
            if( instance == null ) {
                // シーン中に存在しない場合はプレハブから取得
                instance = (CustomEventSystem)FindObjectOfType(typeof(CustomEventSystem));
                if( instance == null ) {
                    string prefabName = "prefab/common/EventSystem";
                    string resourcePath = StringTable.Instance.GetBuiltInFilePath(prefabName);

                    instance = ((GameObject)Instantiate(Resources.Load(resourcePath))).GetComponent<CustomEventSystem>();
                }
            }
            return instance;
        }
    }

    [SerializeField]
    public bool _DontDestroyOnLoad = false;

    protected override void Awake()
    {
        base.Awake();
        if( CheckInstance() ) {
            // Only the surviving instance is kept across scene loads, because duplicates are
            // destroyed in CheckInstance before this point.
            if( _DontDestroyOnLoad ) {
                DontDestroyOnLoad(base.gameObject);
            }
            Init();
        }
    }

    protected bool CheckInstance() {
        if( instance != null ) {
            if( this == instance ) {
                return true;
            } else {
                GameObject go = base.gameObject;
                // Both the component and its GameObject are destroyed, so an extra copy is removed
                // completely and the first registered instance stays current.
                Destroy(this);
                Destroy(go);
                return false;
            }
        } else {
            instance = this;
            return true;
        }
    }

    private void Init()
    {
    }

    /// <summary>
    /// メニューコンテンツの判定
    /// </summary>
    /// <returns></returns>
    public bool IsPointerOver()
    {
        if( IsPointerOverGameObject( 0 ) ) {
            return true;
        }

        return false;
    }

    public bool IsSelectObjectTag(GameDefine.TAG tag)
    {
        if(currentSelectedGameObject == null)
        {
            return false;
        }

        // The tag is compared with the enum member's name, so each GameDefine.TAG member must be
        // spelled exactly like its Unity tag.
        return ((currentSelectedGameObject.tag != null) && (currentSelectedGameObject.tag == tag.ToString()));
    }
}
