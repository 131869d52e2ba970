using UnityEngine;

/// <summary>
/// Plays the effects and the music. Effect indexes: 1 tap, 2 back, 3 win, 4 lose. No effect plays while
/// sound is off; the music switch is kept by MenuManager, which stops the music after PlayMusic.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public AudioClip[] sounds;
    public AudioClip music;

    AudioSource soundSource;
    AudioSource musicSource;

    bool isSoundOn = true;

    void Awake()
    {
        soundSource = gameObject.AddComponent<AudioSource>();

        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.clip = music;
        musicSource.loop = true;
    }

    /// <summary>
    /// A one-shot effect plays over the others; otherwise it takes the effect source, as the win and lose
    /// jingles do.
    /// </summary>
    public void PlaySound(int index, bool isOneShot = true)
    {
        if (!isSoundOn)
        {
            return;
        }

        if (isOneShot)
        {
            soundSource.PlayOneShot(sounds[index]);
            return;
        }

        soundSource.Stop();
        soundSource.clip = sounds[index];
        soundSource.Play();
    }

    public void PlayMusic(float volume)
    {
        musicSource.volume = volume;
        musicSource.Play();
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    public void ResumeMusic()
    {
        if (!musicSource.isPlaying)
        {
            musicSource.Play();
        }
    }

    public void StopSound()
    {
        isSoundOn = false;
        soundSource.Stop();
    }

    public void ResumeSound()
    {
        isSoundOn = true;
    }
}
