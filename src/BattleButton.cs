/*
 * Exposes a serialized battle type on a component through an inspector-visible subclass of
 * InspectorValue.
 */
using UnityEngine;

internal class BattleButton : MonoBehaviour {

	//---------------------------------------------------
	[System.Serializable]
	public class InspectorBATTLE_TYPE : InspectorValue<GameDefine.BATTLE_TYPE>{}

	//---------------------------------------------------
	[SerializeField] public InspectorBATTLE_TYPE m_BattleType;
}
