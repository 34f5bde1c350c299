// Plain stand-in for Unity's engine (not Unity itself): animation, sound, particles and cameras
// keep their state and render nothing; Resources loads the game's clips from its Resources folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public void StopPlayback() { }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        bool paused;

        public void Play()
        {
            isPlaying = true;
            paused = false;
        }

        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= paused;
            paused = false;
        }

        public void Stop() => isPlaying = paused = false;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;

        public EmissionModule emission => new EmissionModule { system = this };

        /// <summary>
        /// A handle that writes through to its particle system.
        /// </summary>
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get => system.emitting;
                set => system.emitting = value;
            }
        }
    }

    public class Camera : Behaviour { }

    public static class Resources
    {
        /// <summary>
        /// Loads a clip from Resources/path.wav beside the program; its length is read from the
        /// file's header. Null when no such file is there.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
            if (typeof(T) != typeof(AudioClip) || !File.Exists(file)) return null;
            byte[] wav = File.ReadAllBytes(file);
            return new AudioClip { name = Path.GetFileName(path), length = (wav.Length - 44f) / BitConverter.ToInt32(wav, 28) } as T;
        }
    }
}
