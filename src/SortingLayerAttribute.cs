/*
 * Empty PropertyAttribute that only marks a serialized field and carries no data.
 */
using UnityEngine;

internal class SortingLayerAttribute : PropertyAttribute
{

}
