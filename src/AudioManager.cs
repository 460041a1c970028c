using UnityEngine.Audio;
using UnityEngine;
using System;

[Serializable]
public class Sound
{
    public enum AudioTypes { soundEffect, music }; // Determines if sound is a music track or sound effect.
    public AudioTypes audioType;
    public AudioClip clip;

    public string name;

    [Range(0f, 1f)]
    public float volume = 0.5f;

    [Range(.1f, 3f)]
    public float pitch = 1f;

    public bool loop = false;

    [HideInInspector]
    public AudioSource source;
}

public class AudioManager : MonoBehaviour
{
    // Singleton pattern reference:
    // https://code.tutsplus.com/understanding-the-singleton-design-pattern--cms-23418t
    public static AudioManager instance; // Singleton instance.

    [SerializeField]
    private Sound[] sounds; // Array of all sounds, with an audio type and clip assigned.

    [SerializeField]
    private AudioMixerGroup soundEffectsMixerGroup;

    [SerializeField]
    private AudioMixerGroup musicMixerGroup;

    private float musicVolume;
    private float soundEffectsVolume;


    void Awake()
    {
        // Singleton instance handling.

        if (instance == null)
            instance = this;
        else
        {
            // Return so a duplicate manager adds no AudioSources and leaves the saved mute
            // settings alone.
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject); // Keep the audio manager across scene changes

        // Add sounds in sounds
        foreach (Sound sound in sounds)
        {
            // One AudioSource per Sound on this object, so every source survives scene loads with
            // the manager.
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.clip = sound.clip;
            sound.source.volume = sound.volume;
            sound.source.pitch = sound.pitch;
            sound.source.loop = sound.loop;

            // Assign audio group
            if (sound.audioType == Sound.AudioTypes.soundEffect)
            {
                sound.source.outputAudioMixerGroup = soundEffectsMixerGroup;
            }
            else if (sound.audioType == Sound.AudioTypes.music)
            {
                sound.source.outputAudioMixerGroup = musicMixerGroup;
            }
        }

        // If no record of sound being muted, create records.
        if (!PlayerPrefs.HasKey("MusicMuted"))
        {
            PlayerPrefs.SetInt("MusicMuted", 0);
        }
        if (!PlayerPrefs.HasKey("SoundEffectsMuted"))
        {
            PlayerPrefs.SetInt("SoundEffectsMuted", 0);
        }
        PlayerPrefs.Save();
    }

    private void Start()
    {
        // Runs first so musicVolume and soundEffectsVolume hold the unmuted levels that the mute
        // toggles restore later.
        UpdateMixerVolume();

        // Update mixers with current volume if muted.
        if (IsMusicMuted())
            musicMixerGroup.audioMixer.SetFloat("Music Volume", -80);
        if (IsSoundEffectsMuted())
            soundEffectsMixerGroup.audioMixer.SetFloat("SoundEffects Volume", -80);
    }

    public void Play(string name)
    {
        // Array.Find returns the first match, so if two sounds share a name only the first is ever
        // played or stopped.
        Sound sound = Array.Find(sounds, sound => sound.name == name);
        if (sound == null) // Return warning if sound cannot be found.
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }
        sound.source.Play();
    }

    public void Stop(string name)
    {
        Sound sound = Array.Find(sounds, sound => sound.name == name);
        if (sound == null) // Return warning if sound cannot be found.
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }
        sound.source.Stop();
    }

    public void UpdateMixerVolume()
    {
        // Converts the linear 0–1 slider value to decibels for the mixer: 1 gives 0 dB, 0.5 about
        // -6 dB, 0.1 gives -20 dB. A value of 0 would give negative infinity.
        musicVolume = Mathf.Log10(AudioOptionsManager.musicVolume) * 20;
        soundEffectsVolume = Mathf.Log10(AudioOptionsManager.soundEffectsVolume) * 20;

        // Update mixers with current volume if not muted.
        if (!IsMusicMuted())
            musicMixerGroup.audioMixer.SetFloat("Music Volume", musicVolume);
        if (!IsSoundEffectsMuted())
            soundEffectsMixerGroup.audioMixer.SetFloat("SoundEffects Volume", soundEffectsVolume);
    }

    // Function to toggle mute between music.
    public void MuteMusic()
    {
        // Check if currently not muted
        if (!IsMusicMuted())
        {
            musicMixerGroup.audioMixer.SetFloat("Music Volume", -80);
            PlayerPrefs.SetInt("MusicMuted", 1);  // Save mute state into player prefs.
        }
        else
        {
            // Restores the level last computed by UpdateMixerVolume, not a level read back from
            // the mixer.
            musicMixerGroup.audioMixer.SetFloat("Music Volume", musicVolume);
            PlayerPrefs.SetInt("MusicMuted", 0);  // Save unmute state into player prefs.
        }
        PlayerPrefs.Save();
    }

    // Function to toggle mute between sound effects.
    public void MuteSoundEffects()
    {
        // Check if currently not muted.
        if (!IsSoundEffectsMuted())
        {
            soundEffectsMixerGroup.audioMixer.SetFloat("SoundEffects Volume", -80);
            PlayerPrefs.SetInt("SoundEffectsMuted", 1);  // Save mute state into player prefs.
        }
        else
        {
            soundEffectsMixerGroup.audioMixer.SetFloat("SoundEffects Volume", soundEffectsVolume);
            PlayerPrefs.SetInt("SoundEffectsMuted", 0);  // Save unmute state into player prefs.
        }
        PlayerPrefs.Save();
    }

    // Return if music is muted.
    public bool IsMusicMuted()
    {
        // Any stored value other than 1, including a missing key, counts as unmuted.
        return PlayerPrefs.GetInt("MusicMuted") == 1 ? true : false;
    }

    // Return if sound effects are muted.
    public bool IsSoundEffectsMuted()
    {
        return PlayerPrefs.GetInt("SoundEffectsMuted") == 1 ? true : false;
    }
}
