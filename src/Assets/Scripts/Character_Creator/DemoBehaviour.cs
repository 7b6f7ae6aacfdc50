/*
 * Holds two inspector-editable lists, of strings and of 2D points, with no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class DemoBehaviour : MonoBehaviour {

	public List<string> wishlist = new List<string>(); 
	public List<Vector2> points = new List<Vector2>();
}
