/*
 * Plays a named sound effect after a delay, by default each time the object is enabled.
 */
using System.Collections;
using UnityEngine;

public class SoundEffectHelper : MonoBehaviour
{
    public string sfxName;
    public float effectWaitTime;

    public bool playOnEnable = true;

    private void OnEnable()
    {
        if (playOnEnable)
        {
            PlaySound();
        }
    }

    private void OnDisable()
    {
        // Cancels any pending delayed sound so a disabled object stays silent.
        StopAllCoroutines();
    }

    public void PlaySound()
    {
        StartCoroutine(PlayDelaySound());
    }

    private IEnumerator PlayDelaySound()
    {
        yield return new WaitForSeconds(effectWaitTime);
        SoundManager.instance.PlaySFX(sfxName);
    }
}
