/*
 * On start, sets every state in this object's legacy Animation to play at 1.75 speed.
 */
using UnityEngine;

public class AnimSpeed : MonoBehaviour
{
	private float speed=1.75f;

	void Start () {
			foreach(AnimationState state in animation)
				state.speed = speed;

	}


}
