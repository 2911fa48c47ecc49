/*
 * Holds the gaze feedback clips and plays them one-shot on a shared audio source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;
    
    public AudioSource DefaultAudioSource;
    public AudioClip AcceptSound;
    public AudioClip CancelSound;
    public AudioClip EnterSound;
    public AudioClip ExitSound;

    public static SoundManager Instance
    {
        get { return _instance;}
    }

    void Start()
    {
        // Instance stays null until Start runs, so Play should only be reached after that.
        _instance = this;
    }

    public void Play(AudioClip clip)
    {
        DefaultAudioSource.PlayOneShot(clip);
    }
}
