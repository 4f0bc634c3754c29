/*
 * Static helper that forwards any object to Unity's console log.
 */
using UnityEngine;


public class CDebug : MonoBehaviour
{
	public static void PRINT(object str)
	{
		Debug.Log(str);
	}
	
	public static void PRINT_PartsMaterial(SsSprite sp)
	{
	}
}
