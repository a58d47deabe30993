/*
 * Awake stores the single instance, takes its AudioSource and applies the saved mute. Every static
 * call goes through that instance. Play resets the pitch to 1, because the pitch set by PlayPitch
 * stays on the shared source.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's clips by name through one AudioSource.
/// </summary>
public class SoundsMan : MonoBehaviour {
    private static SoundsMan _instance;

    public List<AudioClip> m_clips = new List<AudioClip>();

    AudioSource m_source;

    void Awake() {
        _instance = this;
        m_source = GetComponent<AudioSource>();
        m_source.mute = Stats.Instance.muteSFX;
    }

    public static void Play(string name) {
        PlayPitch(name, 1f);
    }

    public static void PlayPitch(string name, float pitch) {
        _instance.m_source.pitch = pitch;
        // The first clip with that name is played.
        _instance.m_source.PlayOneShot(_instance.m_clips.Find(c => c.name == name));
    }

    public static void MuteSFX(bool mute) {
        _instance.m_source.mute = mute;
    }
}
