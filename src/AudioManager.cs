/*
 * Plays a random clip for a named Sound through a pool of AudioSources. Instance is a lazy
 * singleton: it finds an existing AudioManager in the scene or creates one. On the first PlayAudio
 * call, the inspector list _audio is turned into a lookup table. Each call then moves finished
 * sources from the busy set back into the queue before taking one for the new clip.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum Sound
{
    Attach,
    Pop,
    Death,
    Walk,
    Grow
}

public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;

    public static AudioManager Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<AudioManager>();
                if (!_instance)
                {
                    _instance = new GameObject("AudioManager").AddComponent<AudioManager>();
                }
            }

            return _instance;
        }
    }

    [System.Serializable]
    public struct SoundList
    {
        public Sound Sound;
        public AudioClip[] AudioClips;
    }

    /// <summary>
    /// Reuses an idle source when one is queued; otherwise it makes a new GameObject whose source
    /// does not play on creation.
    /// </summary>
    private AudioSource GetAudioSource()
    {
        if (_audioSources.Count > 0)
        {
            return _audioSources.Dequeue();
        }

        AudioSource source = new GameObject("AudioSource").AddComponent<AudioSource>();
        source.playOnAwake = false;
        return source;
    }

    readonly Queue<AudioSource> _audioSources = new Queue<AudioSource>();
    readonly HashSet<AudioSource> _currentSources = new HashSet<AudioSource>();

    Dictionary<Sound, AudioClip[]> _audioDict;

    [SerializeField] List<SoundList> _audio = new List<SoundList>();

    public void PlayAudio(Sound sound)
    {
        if (_audioDict == null)
        {
            _audioDict = new Dictionary<Sound, AudioClip[]>();
            foreach (SoundList l in _audio)
            {
                // Two entries with the same Sound make Dictionary.Add throw here.
                _audioDict.Add(l.Sound, l.AudioClips);
            }
        }
        
        // ToList copies the set so that entries can be removed while looping over it.
        foreach (AudioSource o in _currentSources.ToList())
        {
            if (!o.isPlaying)
            {
                _currentSources.Remove(o);
                _audioSources.Enqueue(o);
            }
        }

        _audioDict.TryGetValue(sound, out AudioClip[] clips);
        if (clips == null || clips.Length == 0)
        {
            return;
        }
        AudioClip audioClip = clips[Random.Range(0, clips.Length)];
        AudioSource audioSource = GetAudioSource();
        audioSource.PlayOneShot(audioClip);
        _currentSources.Add(audioSource);
    }
}
