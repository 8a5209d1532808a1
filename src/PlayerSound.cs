using UnityEngine;

public class PlayerSound : MonoBehaviour {
    [Header("Audio Sources")]
    public AudioSource _aSrcGeneral = null;
    public AudioSource _aSrcFootstep = null;
    public AudioSource[] _audioSources = new AudioSource[0];

    [Header("Sounds")]
    public AudioClip _airAttackInitSound = null;
    public AudioClip[] _generalSounds = new AudioClip[0];
    public AudioClip[] _footstepSounds = new AudioClip[0];
    public float _voicePitch = 1.0f;

    /// <summary>
    /// Collects the audio sources under the player, the race model's included.
    /// </summary>
    public void ReCache_AudioSources() => _audioSources = GetComponentsInChildren<AudioSource>(true);
}
