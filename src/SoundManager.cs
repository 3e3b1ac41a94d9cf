/*
 * Applies and saves the muted or unmuted mixer snapshot, and switches the music and effects
 * volumes on their own through exposed mixer parameters.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour {

    public AudioMixerSnapshot muted;
    public AudioMixerSnapshot unmuted;

    public float transitionsTime = 0.7f;
    public AudioMixer Mixer;
    public AudioMixerGroup BGMusic;
    public AudioMixerGroup FXSound;
    void Start()
    {
        // A missing mute key reads as 0, so audio starts unmuted.
        if (PlayerPrefs.GetInt("mute") == 1)
        {
            MuteAudio();
        }
        else UnmuteAudio();
    }
    void Update()
    {
        
    }
    public void MuteAudio()
    {
        PlayerPrefs.SetInt("mute", 1);
        // Blends to the snapshot over transitionsTime seconds instead of switching at once.
        muted.TransitionTo(transitionsTime);

    }

    public void UnmuteAudio()
    {
        PlayerPrefs.SetInt("mute", 0);
        unmuted.TransitionTo(transitionsTime);

    }

    /// <summary>
    /// -80 dB is the mixer's lowest level. These toggles do not write to PlayerPrefs, unlike
    /// MuteAudio and UnmuteAudio.
    /// </summary>
    public void ToggleAudio(bool value)
    {
        if (!value)
        {
            Mixer.SetFloat("MusicVol", -80);
        }
        else
            Mixer.SetFloat("MusicVol", -5);
    }
    public void ToggleSounds(bool value)
    {
        if (!value)
        {
            Mixer.SetFloat("FXVol", -80);
        }
        else
            Mixer.SetFloat("FXVol", 4);
    }
}
