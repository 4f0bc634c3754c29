/*
 * Stands in for a prefab by instantiating m_InstantiatePrefab once as its child, either when
 * Instantiate is called or in Awake if nothing called it earlier. GetObj and GetObjComponent
 * return or query that instance, which is null until instantiation succeeds.
 */
using UnityEngine;
using UnityEngine.UI;

/** 
* @file		CanvasDummyRect.cs
* @brief	ScrollListPageのItemのダミー使用してClientLoginのAddItemでInstantiate
* @date		2016-12-14
*/
public class CanvasDummyRect : MonoBehaviour
{
    [SerializeField]
    protected GameObject m_InstantiatePrefab;

    [SerializeField]
    protected RectTransform m_Rect;

    protected bool          m_IsInstantiated = false;
    protected GameObject    m_InstanceObj = null;
    public virtual void Instantiate()
    {
        // m_IsInstantiated makes repeat calls, including the one from Awake, return without
        // creating a second instance.
        if( m_IsInstantiated ) {
			return;
		}

		if( m_InstantiatePrefab == null ) {
			Debug.LogWarning( "Failed CanvasDummyRect.Instaiate !!!!! m_InstantiatePrefab is null !" );
			return;
		}
		
		// The flag is set only after the prefab check, so a missing prefab leaves later calls free
		// to retry.
		m_IsInstantiated = true;

		m_InstanceObj = GameObject.Instantiate( m_InstantiatePrefab);
        // With false, the prefab's local position, rotation and scale are kept relative to this
        // object.
        m_InstanceObj.transform.SetParent(transform, false);
    }

    public virtual GameObject GetObj()
    {
        return m_InstanceObj;
    }

    public virtual TComponent GetObjComponent<TComponent>() where TComponent:Component
    {
        return m_InstanceObj.GetComponent<TComponent>();
    }

    protected virtual void Awake()
    {
        if (!m_IsInstantiated)
        {
            Instantiate();
        }
    }
}
