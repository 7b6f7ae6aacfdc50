using UnityEngine;

/// <summary>
/// Behaves as a plain GameScreen; its Start and Update do nothing.
/// </summary>
public class UnlocksOverlay : GameScreen
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
