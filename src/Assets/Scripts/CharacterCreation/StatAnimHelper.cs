/*
 * Lets a caller rewind this object's TweenColor to its start; the object must carry a TweenColor
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StatAnimHelper : MonoBehaviour
{
	public void Disable()
	{
		gameObject.GetComponent<TweenColor>().ResetToBeginning();
	}

	private IEnumerator ResetEnd()
	{
		yield return new WaitForFixedUpdate();
		gameObject.SetActive(false);
	}
}
