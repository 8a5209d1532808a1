/*
 * Holds the settings for one sound entry, mirroring AudioSource properties, plus a hidden slot for
 * the AudioSource that plays it.
 */
using UnityEngine;
using System;

[Serializable]
public class Sound 
{
    public string name;
    public AudioClip clip;

    [Range(0f, 256f)]
    public int priority;
    [Range(0f, 1f)]
    public float volume = 1f;
    [Range(0f, 3f)]
    public float pitch = 1f;
    public float dopplerLevel = 0f;
    [Range(0f, 1f)]
    public float spatialBlend = 0f;
    public AudioRolloffMode rollOff;
    public float minDistance;
    public float maxDistance = 500f;

    public bool loop;

    [HideInInspector]
    public AudioSource source;
}
