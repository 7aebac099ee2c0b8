// Stand-in for Unity's rendering, particles and audio: nothing is drawn or heard. Cameras,
// canvases, renderers, sprites, materials and textures keep their values; a texture reads the
// blank screen (the camera's background colour) and encodes to JPEG with StbImageWriteSharp;
// particle systems play for their duration and then send OnParticleSystemStopped; audio sources
// remember what they played.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor = Color.black;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// The first active object tagged MainCamera that has a Camera wins, in the host's object
        /// order, and the camera's enabled flag is never checked; Unity's Camera.main skips
        /// disabled cameras.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject g in StandIn.Host.AllObjects)
                {
                    if (g.activeInHierarchy && g.CompareTag("MainCamera"))
                    {
                        Camera c = g.GetComponent<Camera>();
                        if (c != null)
                        {
                            return c;
                        }
                    }
                }
                return null;
            }
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                bounds = new Bounds { size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0) },
                name = texture != null ? texture.name : string.Empty
            };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material(string name)
        {
            this.name = name;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string property, Color value)
        {
            m_Colors[property] = value;
        }

        public Color GetColor(string property)
        {
            return m_Colors.TryGetValue(property, out Color c) ? c : Color.white;
        }
    }

    public class Texture2D : Object
    {
        private readonly byte[] m_Pixels;

        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new byte[width * height * 4];
        }

        /// <summary>Reads the screen, which holds only the main camera's background colour.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Camera camera = Camera.main;
            Color c = camera != null ? camera.backgroundColor : Color.black;
            for (int y = destY; y < System.Math.Min(height, destY + (int)source.height); y++)
            {
                for (int x = destX; x < System.Math.Min(width, destX + (int)source.width); x++)
                {
                    int i = (y * width + x) * 4;
                    m_Pixels[i] = (byte)(Mathf.Clamp01(c.r) * 255);
                    m_Pixels[i + 1] = (byte)(Mathf.Clamp01(c.g) * 255);
                    m_Pixels[i + 2] = (byte)(Mathf.Clamp01(c.b) * 255);
                    m_Pixels[i + 3] = 255;
                }
            }
        }

        /// <summary>
        /// Does nothing here, because ReadPixels already writes the m_Pixels that EncodeToJPG
        /// reads; Unity needs Apply to upload changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(m_Pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
                return stream.ToArray();
            }
        }
    }

    public class Animator : Behaviour
    {
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public struct MinMaxGradient
    {
        public Color color;

        public static implicit operator MinMaxGradient(Color c)
        {
            return new MinMaxGradient { color = c };
        }
    }

    public class ParticleSystem : Component
    {
        internal static readonly List<ParticleSystem> s_Playing = new List<ParticleSystem>();
        /// <summary>
        /// Every system lasts this fixed one second, and when that runs out Tick always sends
        /// OnParticleSystemStopped; Unity takes the main module's duration and sends that message
        /// only when the stop action is Callback.
        /// </summary>
        private readonly float m_Duration = 1f;
        private MinMaxGradient m_StartColor;
        private float m_Elapsed;

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }

        }

        public MainModule main => new MainModule(this);
        public bool isPlaying => s_Playing.Contains(this);

        public void Play(bool withChildren = true)
        {
            m_Elapsed = 0;
            if (!s_Playing.Contains(this))
            {
                s_Playing.Add(this);
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            s_Playing.Remove(this);
        }

        internal static void Tick(float dt)
        {
            foreach (ParticleSystem system in s_Playing.ToArray())
            {
                if (IsNull(system) || !system.gameObject.activeInHierarchy)
                {
                    s_Playing.Remove(system);
                    continue;
                }
                system.m_Elapsed += dt;
                if (system.m_Elapsed >= system.m_Duration)
                {
                    s_Playing.Remove(system);
                    system.gameObject.SendMessage("OnParticleSystemStopped");
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public bool mute;

        /// <summary>Every clip this source played, with its pitch, in order.</summary>
        public readonly List<KeyValuePair<AudioClip, float>> Played = new List<KeyValuePair<AudioClip, float>>();

        public void PlayOneShot(AudioClip c)
        {
            // A muted source records nothing, whereas Unity would still play the clip silently.
            if (!mute && c != null)
            {
                Played.Add(new KeyValuePair<AudioClip, float>(c, pitch));
            }
        }
    }
}
