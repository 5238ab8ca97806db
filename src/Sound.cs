/*
 * Wraps one AudioSource that it adds to its own GameObject, playing a clip, routing it to a mixer
 * group and fading its volume. A one-shot Play(clip, false) arms a Timer, ticked from Update, that
 * destroys the GameObject shortly after the clip ends. Fades run as coroutines through
 * ChangeVolume, and pausing, resuming, stopping or destroying cancels a fade in progress.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/*
 *Player for an audio source on a prefab
 */
public class Sound : MonoBehaviour
{
    private AudioSource m_Source;
    public AudioClip Clip { get { return m_Source.clip; } }
    /// <summary>
    /// Set by every SetVolume call, including each fade step; FadeIn fades up to it, so after a
    /// full fade-out it is 0 and FadeIn does nothing.
    /// </summary>
    public float Volume { get; private set; }

    private Timer m_Timer;

    private void Awake()
    {
        m_Source = gameObject.AddComponent<AudioSource>();
        Volume = m_Source.volume;
        m_Timer = new Timer(OnTimerComplete);
        // The timer starts off; only Play with a clip and loop false turns it on.
        m_Timer.Toggle(false);
        m_Timer.Reset();
    }

    private void Update()
    {
        m_Timer.Update(Time.deltaTime);
    }

    private void OnTimerComplete()
    {
        DestroySound();
    }

    public void AssignMixer(AudioMixer mixer, AudioMixerGroup group)
    {
        m_Source.outputAudioMixerGroup = group;
    }

    public void DestroySound()
    {
        StopAllCoroutines();
        if (gameObject != null) Destroy(gameObject);
    }

    public void PauseSound()
    {
        StopAllCoroutines();
        m_Source.Pause();
        if (m_Timer.IsEnabled) m_Timer.Pause();
    }

    public void ResumeSound()
    {
        StopAllCoroutines();
        // A source whose playback time is 0 is not restarted, so a sound still at the start of its
        // clip stays silent on resume.
        if (m_Source.time != 0) m_Source.Play();
        m_Timer.Resume();
    }

    public void Stop()
    {
        StopAllCoroutines();
        m_Source.Stop();
    }

    public void Play(AudioClip clip, bool loop)
    {
        m_Source.loop = loop;
        m_Source.clip = clip;
        m_Source.Play();

        if (!loop)
        {
            // A 1.5 s clip is destroyed after 1.7 s of timer time.
            m_Timer.Initialise(clip.length + 0.2f);
            m_Timer.Toggle(true);
        }
    }

    public void Play(bool loop)
    {
        m_Source.loop = loop;
        m_Source.Play();
    }

    public void AddClip(AudioClip clip)
    {
        m_Source.clip = clip;
    }

    public void FadeOut(float length)
    {
        if (length > 0)
        {
            Fade(0f, length);
            // Stops, without destroying, just after the fade's length; a length of 0 or less does
            // nothing.
            this.WaitFor(length + 0.01f, Stop);
        }
    }

    public void FadeOutDestroy(float length)
    {
        StopAllCoroutines();
        if (length > 0)
        {
            Fade(0f, length);
            this.WaitFor(length + 0.01f, DestroySound);
        }
    }

    public void FadeIn(float length)
    {
        if (length > 0 && Volume > 0)
        {
            m_Source.volume = 0f;
            Fade(Volume, length);
        }
    }

    private void Fade(float volume, float length)
    {
        SetVolume(volume, length);
    }

    public void SetVolume(float volume)
    {
        Volume = volume;
        m_Source.volume = volume;
    }

    public void SetVolume(float endVolume, float speed, Action callback = null)
    {
        StartCoroutine(ChangeVolume(endVolume, speed, callback));
    }

    public IEnumerator ChangeVolume(float endVolume, float speed, Action callback = null)
    {
        float startTime = Time.time;
        float endTime = startTime + speed;
        float startVolume = m_Source.volume;
        float currentVolume = startVolume;

        while (Time.time < endTime)
        {
            if (gameObject == null)
            {
                yield break;
            }
            var factor = Time.time;
            // t runs from 0 at startTime to 1 at endTime: fading from 1 to 0 over 2 s, after 0.5 s
            // t is 0.25 and the volume 0.75. A speed of 0 or less skips the loop and runs the
            // callback at once.
            float t = Mathf.InverseLerp(startTime, endTime, factor);
            currentVolume = Mathf.Lerp(startVolume, endVolume, t);

            SetVolume(currentVolume);
            yield return null;
        }
        callback.AttemptInvoke();
    }
}
