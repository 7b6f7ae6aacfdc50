/*
 * Picks one element uniformly across two lists as if they were joined. For example, with 3 and 2
 * items the draw is 0 to 4, and a draw of 3 maps to list2[0].
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Utilities : MonoBehaviour
{
    public static object RandomFromTwoLists<T1,T2>(List<T1> list1, List<T2> list2) {
        object item;
        int ran = UnityEngine.Random.Range(0, list1.Count + list2.Count);
        if (ran < list1.Count) {
            item = list1[ran];
        } else {
            item = list2[ran - list1.Count];
        }
        return item;
    }
}
