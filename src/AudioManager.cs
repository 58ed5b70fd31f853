/*
 * Plays a clip once through the given source using PlayOneShot.
 */
using UnityEngine;

public class AudioManager
{
    public static void PlayMusicOneShot(AudioSource source, AudioClip clip)
    {
        source.PlayOneShot(clip);
    }
}
