/*
 * Plays one clip, picked at random from the list, through the given audio source.
 */
using System.Collections.Generic;
using UnityEngine;
public class ClipRandomizer : MonoBehaviour
{
    public AudioSource audioSource;
    public List<AudioClip> clips;

    public void PlayRandomClip()
    {
        audioSource.PlayOneShot(clips[Random.Range(0, clips.Count)]);
    }
}
