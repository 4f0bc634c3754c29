/*
 * On Awake, picks one of two camera prefab paths by a bloom flag and resolves the path through
 * StringTable. It then loads and instantiates the prefab from Resources and parents it under the
 * first child, keeping its world position.
 */
using UnityEngine;
using System;

public class MenuTitleCubeBG : MonoBehaviour
{
	[SerializeField] Renderer	cubeRenderer;
	[SerializeField] Renderer	edgeRenderer;
	[SerializeField] Color		edgeColorWithNoBloom;
	[SerializeField] Color		cubeLineColorWithNoBloom;

	readonly string[] cameraPrefabName = new string[]
	{
		"prefab/menu/MenuTitleCubeCamera",
		"prefab/menu/MenuTitleCubeCameraWithBloom",
	};

	void Awake()
	{
		var useEffectOption = false;

		var enableBloom = useEffectOption;
		var path = StringTable.Instance.GetBuiltInFilePath(cameraPrefabName[enableBloom ? 1 : 0]);
		var cameraPrefab = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
		cameraPrefab.transform.SetParent(transform.GetChild(0), true);
	}
}
