/*
 * A serializable entry pairing a name with a clip and its volume, which defaults to full.
 */
using UnityEngine;

[System.Serializable]
public class AudioItem
{
    public string name;
    public AudioClip clip;
    public float volume = 1;
}
