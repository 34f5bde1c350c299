using UnityEngine;

public class AudioClipData
{
    public AudioClip clip;
    public float volume;

    public AudioClipData(AudioClip clip, float volume)
    {
        this.clip = clip;
        this.volume = volume;
    }
}

public static class SoundManager
{
    public static void ChangeSound(AudioSource source, AudioClipData data)
    {
        source.clip = data.clip;
        source.volume = data.volume;
        source.Play();
    }

    /// <summary>
    /// Plays the clip once from a short-lived object at the position, under parent when given.
    /// </summary>
    public static void PlaySound(AudioClip clip, Vector3 position, float volume, float pitch, Transform parent = null)
    {
        GameObject go = new GameObject(clip.name);
        go.transform.position = position;
        go.transform.parent = parent;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
        Object.Destroy(go, clip.length);
    }
}
