using System;
using System.Collections.Generic;
using UnityEngine;


public static class ExtensionMethods {

	/// <summary>
	/// Randomize list with iterating and swapping positionss
	/// </summary>
	/// <param name="list">List of Any Data</param>
	/// <returns>Randomized List</returns>
	public static List<T> Randomise<T>(this List<T> list) {
		// Fisher-Yates shuffle in place. Range(i, Count) excludes Count, so each slot swaps with
		// itself or a later item. The same list is returned.
		for (int i = 0; i < list.Count; i++) {
			T obj = list[i];
			int randomizedIndex = UnityEngine.Random.Range(i, list.Count);
			list[i] = list[randomizedIndex];
			list[randomizedIndex] = obj;
		}

		return list;
	}

	/// <summary>
	/// Mathf.Round sends halves to the even number, so 2.5 becomes 2.
	/// </summary>
	public static Vector3 Rounded(this Vector3 vector) {
		return new Vector3(Mathf.Round(vector.x), Mathf.Round(vector.y), Mathf.Round(vector.z));
    }
        
}
