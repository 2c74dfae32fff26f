/*
 * Plays the game's sounds by integer code. Codes 0–3 replace the clip on the first source and
 * start it, loading the clip from Resources on every call. Codes 4 and 5 fire one-shot effects on
 * the second source, and any other code does nothing.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = System.Random;

public class AudioManager : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioSource audioSource2;
    public void PlaySound(int whichSound)
    {
        switch (whichSound)
        {
            case 0:
                // Zeroing the volume before the fade starts means the new clip begins silent.
                audioSource.volume = 0;
                StartCoroutine(FadeAudioSource.StartFade(audioSource, 10, 1));
                audioSource.clip = Resources.Load<AudioClip>("Audio/RainInside");
                audioSource.Play();
                // None of the other cases clear this, so looping stays on for later clips.
                audioSource.loop = true;
                break;
            case 1:
                audioSource.clip = Resources.Load<AudioClip>("Audio/RainOutside");
                audioSource.Play();
                break;
            case 2:
                audioSource.clip = Resources.Load<AudioClip>("Audio/RainInside");
                audioSource.Play();
                break;
            case 3:
                audioSource.clip = Resources.Load<AudioClip>("Audio/RainInside2x");
                audioSource.Play();
                break;
            case 4:
                // A one-shot on the second source plays over the ambient clip without replacing
                // it.
                audioSource2.PlayOneShot(Resources.Load<AudioClip>("Audio/Click"));
                break;
            case 5:
                audioSource2.PlayOneShot(Resources.Load<AudioClip>("Audio/Alert"));
                break;
            default:
                break;
        }
    }
}
