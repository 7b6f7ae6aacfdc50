/*
 * Holds two serialized float values, duration and buffer, with no behaviour of its own.
 */
using UnityEngine;

public class EffectHelper : MonoBehaviour
{
	public float duration;

	public float buffer;
}
