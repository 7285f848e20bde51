/*
 * Central audio player, reached through MonoSingleton<AudioManager>, that drives
 * inspector-assigned AudioSources for one-shot effects, background music and a three-part stage
 * soundtrack. Effects are loaded from Resources by path and played as one-shots. The soundtrack
 * goes from the first song to the second on request, and when the second ends a scheduled callback
 * starts the third, but only while isPlayingStageSong is still true.
 */
using UnityEngine;
using System;

public class AudioManager : MonoSingleton<AudioManager> {
	//=============================================
    // General Sound
    //=============================================
    [SerializeField]
    private AudioSource soundEffect;
    private AudioClip latestClip;
    /// <summary>
    /// Cached clip for "Sound/Spin", loaded only on its first request; every other path is loaded
    /// from Resources on each call.
    /// </summary>
    private AudioClip spinClip;

    [SerializeField]
    private AudioSource bgmAudioSource;

    [SerializeField]
    private AudioSource stageSong;

    [SerializeField]
    private AudioSource stageSong2;

    [SerializeField]
    private AudioSource stageSong3;

    /// <summary>
    /// Set by PlayStageSong and cleared by StopStageSong; the delayed callback in PlayStageSong2
    /// checks it so a stopped soundtrack does not restart with the third song.
    /// </summary>
    private bool isPlayingStageSong = false;
    private Coroutine stageSong3Timer;

    public void PlaySound(string path)
    {
        PlaySound(path, 1);
    }

    /// <summary>
    /// Plays the sound.
    /// </summary>
    /// <param name="path">Path.</param>
    public void PlaySound(string path, float volume)
    {
        AudioClip clip = null;
        if ("Sound/Spin".Equals(path))
        {
            if (spinClip == null)
            {
                spinClip = Resources.Load<AudioClip>(path);
            }

            clip = spinClip;
        } else
        {
            clip = Resources.Load<AudioClip>(path);
        }
        
        // Sets the volume of the AudioSource on this same GameObject, then hands the clip to the
        // one-shot overload.
        GetComponent<AudioSource>().volume = volume;
        PlaySound(clip);
    }

    public void PlaySound(AudioClip clip)
    {
        latestClip = clip;
        soundEffect.PlayOneShot(clip);
    }

	public void StopSound()
    {
        soundEffect.Stop();
    }

	public void PauseSound()
    {
        soundEffect.Pause();        
    }

	public void ResumeSound()
    {
        soundEffect.UnPause();
    }

	public void MuteSound(bool muted)
    {
        if (muted) {
            // Mutes through the global AudioListener, so every source goes silent, not only
            // soundEffect.
            AudioListener.volume = 0;
        } else {
            AudioListener.volume = 1;
        }
    }

    public void PlayBackgroundMusic()
    {
        if (bgmAudioSource != null && !bgmAudioSource.isPlaying)
        {
            bgmAudioSource.Play();
        }
    }

    public void StopBackgroundMusic()
    {
        if (bgmAudioSource != null)
        {
            bgmAudioSource.Stop();
        }
    }

    public void PlayStageSong()
    {
        isPlayingStageSong = true;
        // Cancels a pending switch to the third song scheduled by PlayStageSong2.
        if (stageSong3Timer != null)
        {
            StopCoroutine(stageSong3Timer);
        }
        if (stageSong2.isPlaying)
        {
            stageSong2.Stop();
        }
        if (stageSong3.isPlaying)
        {
            stageSong3.Stop();
        }
        if (stageSong != null && !stageSong.isPlaying)
        {
            stageSong.Play();
            
        }
    }

    public void PlayStageSong2()
    {
        // Does nothing if the second or third song is already playing, so repeated calls neither
        // restart it nor schedule a second timer.
        if(!stageSong2.isPlaying && !stageSong3.isPlaying)
        {
            if (stageSong.isPlaying)
            {
                stageSong.Stop();
            }

            stageSong2.Play();
            
            // After one full length of the second song's clip, for example 30 seconds for a
            // 30-second clip, the third song starts if the soundtrack was not stopped meanwhile.
            stageSong3Timer = Timer.Schedule(stageSong2.clip.length, () => {
                if (isPlayingStageSong)
                {
                    this.PlayStageSong3();
                }
            }, this);
        }
    }

    public void PlayStageSong3()
    {
        if (stageSong3 != null && !stageSong3.isPlaying)
        {
            stageSong3.Play();
        }
    }

    public void StopStageSong()
    {
        // Unity's object-to-bool check skips sources that are unassigned or destroyed.
        if (stageSong &&  stageSong.isPlaying)
        {
            stageSong.Stop();
        }
        if (stageSong2 && stageSong2.isPlaying)
        {
            stageSong2.Stop();
        }
        if (stageSong3 && stageSong3.isPlaying)
        {
            stageSong3.Stop();
        }
        isPlayingStageSong = false;
    }
}
