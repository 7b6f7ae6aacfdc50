/*
 * Shows a die result by turning the die model to a fixed look direction for each outcome, playing
 * an optional sound and then this object's legacy animation. ResetRoll stops that animation and
 * poses the object at the first frame of its clip.
 */
using UnityEngine;

public class Dice : MonoBehaviour 
{
	public Animation fadeAnim;
	public GameObject diceObject;
	public SoundEffectHelper soundHelper;

	public void StartRoll(int diceOutcome)
	{
		// Any outcome outside 1 to 6 leaves the die's rotation as it was before.
		switch(diceOutcome)
		{
		case 1:
			diceObject.transform.rotation = Quaternion.LookRotation(Vector3.right);
	    	break;
		case 2:
			diceObject.transform.rotation = Quaternion.LookRotation(Vector3.up);
			break;
		case 3:
			diceObject.transform.rotation = Quaternion.LookRotation(Vector3.back);
			break;
		case 4:
			diceObject.transform.rotation = Quaternion.LookRotation(Vector3.forward);
			break;
		case 5:
			diceObject.transform.rotation = Quaternion.LookRotation(Vector3.down);
			break;
		case 6:
			diceObject.transform.rotation = Quaternion.LookRotation(Vector3.left);
			break;
		
		}

		if(soundHelper ==null)
			soundHelper = GetComponent<SoundEffectHelper>();

		if(soundHelper != null)
			soundHelper.PlaySound();

		animation.Play();
	}

	public void ResetRoll()
	{
		if(animation.isPlaying)
			animation.Stop();

		// Sampling at time 0 returns the object to the clip's starting pose, even if the clip had
		// already finished.
		gameObject.SampleAnimation(animation.clip, 0);
	}

}
