/*
 * Plays short effects from a fixed pool of audio sources, plays one background track with optional
 * custom loop points, and sets a mixer volume. Other code reaches it through the static Instance
 * set in Awake. At Start, every Button found gets a listener that plays ClickSound. Custom loops
 * run as a chain of coroutines, and CurrentBGLoop keeps the latest one so a new track can stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;



public class SoundManager : MonoBehaviour
{

    public static SoundManager Instance;

    public AudioSource[] AudioSources;
    public AudioSource BackgroundAudioSound;
    public AudioMixer AudioMixer;
    public AudioClip ClickSound;
    private Coroutine CurrentBGLoop;
    private void Awake()
    {

        Instance = this;
    }
    void Start()
    {
        if (ClickSound != null) // Automatically add event listeners to all buttons at starting
        {
            Button[] AllButtons = Resources.FindObjectsOfTypeAll<Button>();
            for (int i = 0; i < AllButtons.Length; i++)
                AllButtons[i].onClick.AddListener(() => { 
                    PlaySFX(ClickSound); });
        }
    }
    public void OnClickSound(AudioClip clip)
    {
        PlaySFX(clip);
    }
    public void SetVolume(float value)
    {
        // Shifts a 0 to 100 value down by 100 and clamps it at -80: 100 gives 0, 30 gives -70, and
        // 10 gives -80.
        value = value - 100;
        value = (value < -80) ? -80 : value;
        AudioMixer.SetFloat("SoundVolume", value);
    }

    public AudioSource PlaySFX(AudioClip clip, float pitch = 1, float volume = 1f, bool loop = false)
    {
        // Takes the first source that is not playing; if every source is busy, the clip is not
        // played and null is returned.
        for (int i = 0; i < AudioSources.Length; i++)
        {
            if (!AudioSources[i].isPlaying)
            {
                AudioSources[i].loop = loop;
                AudioSources[i].pitch = pitch;
                AudioSources[i].volume = volume;
                AudioSources[i].clip = clip;
                AudioSources[i].Play();

                return AudioSources[i];

            }
        }
        return null;
    }

    public void PlaybackgroundSound(AudioClip clip)
    {

        if (CurrentBGLoop != null)
        {
            StopCoroutine(CurrentBGLoop);
        }
        BackgroundAudioSound.Stop();
        BackgroundAudioSound.clip = clip;
        BackgroundAudioSound.loop = true;
        BackgroundAudioSound.Play();

    }
    public void PlaybackgroundSound(AudioClip clip, float LoopStartTime, float LoopEndTime)
    {

        if (CurrentBGLoop != null)
        {
            StopCoroutine(CurrentBGLoop);
        }
        BackgroundAudioSound.Stop();
        BackgroundAudioSound.clip = clip;
        BackgroundAudioSound.Play();
        // Playback starts from 0, so the first wait is the whole LoopEndTime before the jump back.
        CurrentBGLoop = StartCoroutine(SpecialLoop(LoopStartTime, LoopEndTime, LoopEndTime));

    }

    private IEnumerator SpecialLoop(float LoopStartTime, float LoopEndTime, float WaitTime)
    {
        yield return new WaitForSecondsRealtime(WaitTime);

        Debug.Log("Reset: " + BackgroundAudioSound.time);
        BackgroundAudioSound.time = LoopStartTime;


        // After the first pass the wait becomes the loop length: with start 5 and end 20 it waits
        // 20 seconds, then 15 each time.
        float NewWaitTime = (WaitTime == LoopEndTime) ? LoopEndTime - LoopStartTime : WaitTime;

        // Each pass starts a new coroutine and stores it, so StopCoroutine cancels the one that is
        // still waiting.
        CurrentBGLoop = StartCoroutine(SpecialLoop(LoopStartTime, LoopEndTime, NewWaitTime));

    }

}
