/*
 * Plays this object's AudioSource each time an animation event calls StepCallback; Start must run
 * first to fetch it.
 */
using UnityEngine;

public class CharacterWalkSoundPlayer : MonoBehaviour
{
    public AudioClip[] Pool;

    private AudioSource _audioSource;

    private void Start()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    // animation callback
    public void StepCallback()
    {
        _audioSource.Play();
    }
}
