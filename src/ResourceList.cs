/*
 * Holds an Object array assigned in the inspector and has no behaviour of its own.
 */
using UnityEngine;

//------------------------------------------------------------
// リソースを強制的に読み込ませる
//------------------------------------------------------------
public class ResourceList : MonoBehaviour
{
	public Object[] list;

}
