/*
 * Returns a shuffled copy of the array and leaves the input as it is, swapping each slot from the
 * end with a random slot at or below it.
 */
using UnityEngine;
public static class ArrayExtensions
{
	public static T[] Shuffle<T>(this T[] array)
	{
		var length = array.Length;
		var result = new T[length];
		System.Array.Copy(array, result, length);

		var rnd = new System.Random();
		for (var i = length; 1 < i; )
		{
			--i;
			var j = rnd.Next(i + 1);
			var tmp = result[j];
			result[j] = result[i];
			result[i] = tmp;
		}
		return result;
	}
}
