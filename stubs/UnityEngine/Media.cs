// Stand-in for the Unity engine (see the README): sound, animation, particles, materials, lights, the UI image,
// gizmos and the attributes. Nothing is drawn and nothing is heard: a sound that starts writes a line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        // A blank clip of the given length.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        /// <summary>
        /// This stub has no Awake, so playOnAwake is ignored and the clip starts only when Play is
        /// called, unlike Unity, which plays it when the source is enabled.
        /// </summary>
        public bool playOnAwake = true;
        float end;

        public bool isPlaying => Time.time < end;

        public void Play()
        {
            // A null clip throws NullReferenceException in PlayOneShot here, where Unity only
            // skips playing.
            PlayOneShot(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            end = Time.time + clip.length;
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public void SetBool(string name, bool value) => values[name] = value ? 1 : 0;
        public void SetFloat(string name, float value) => values[name] = value;
        public bool GetBool(string name) => values.GetValueOrDefault(name) != 0;
    }

    // A non-looping effect dies after its duration.
    public class ParticleSystem : Component
    {
        public bool loop;
        public bool playOnAwake = true;
        public float duration = 5;
        bool playing;
        float start;

        void Awake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        public void Play()
        {
            playing = true;
            start = Time.time;
        }

        public void Stop() => playing = false;
        public bool IsAlive() => playing && (loop || Time.time < start + duration);
    }

    public class Shader : Object
    {
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
        internal Renderer owner;
        readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            CopyPropertiesFromMaterial(source);
        }

        public void SetTexture(string name, Texture2D value) => textures[name] = value;
        public Texture2D GetTexture(string name) => textures.GetValueOrDefault(name);

        public void CopyPropertiesFromMaterial(Material source)
        {
            color = source.color;
            foreach (KeyValuePair<string, Texture2D> texture in source.textures)
            {
                textures[texture.Key] = texture.Value;
            }
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;

        // The first read gives this renderer a copy of its own.
        public Material material
        {
            get
            {
                if (sharedMaterial.owner != this)
                {
                    sharedMaterial = new Material(sharedMaterial) { owner = this };
                }
                return sharedMaterial;
            }
        }
    }

    public class Projector : Behaviour
    {
        public Material material;
    }

    public class Light : Behaviour
    {
    }

    // Editor drawing: here it draws nothing.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1;
        public Color color = new Color(1, 1, 1);
    }
}
