/*
 * On start, makes the attached camera render a depth texture if it renders none, leaving any
 * existing depth mode as it is.
 */
using UnityEngine;



[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		Set();
	}

	private void Set()
	{
		if (camera.depthTextureMode == DepthTextureMode.None)
			camera.depthTextureMode = DepthTextureMode.Depth;
	}

}
