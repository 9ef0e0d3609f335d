// Stand-in for the engine's rendering and sound (UnityEngine): assets, renderers, camera, audio and particles hold state only; textures encode real (blank) PNGs.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int w, h;

        public int width { get { return w; } }

        public int height { get { return h; } }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    /// <summary>Pixels are never drawn, so they are all blank (zero).</summary>
    public sealed class Texture2D : Texture
    {
        internal TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// Ignores mipChain here, while in Unity true gives the texture a full chain of mipmap
        /// levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
            format = textureFormat;
        }

        internal void Resize(int width, int height)
        {
            w = Math.Clamp(width, 1, 4096);
            h = Math.Clamp(height, 1, 4096);
        }

        /// <summary>Nothing is rendered, so the read pixels are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// <summary>
        /// Does nothing here, while in Unity it uploads pixel changes made by SetPixels or
        /// ReadPixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            int channels = format == TextureFormat.RGB24 ? 3 : 4;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, w);
            BigEndian(header, 4, h);
            header[8] = 8;
            header[9] = (byte)(channels == 3 ? 2 : 6);
            Chunk(png, "IHDR", header);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * channels];
                for (int y = 0; y < h; y++)
                    z.Write(row);
            }
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int value)
        {
            b[at] = (byte)(value >> 24);
            b[at + 1] = (byte)(value >> 16);
            b[at + 2] = (byte)(value >> 8);
            b[at + 3] = (byte)value;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, data.Length);
            for (int i = 0; i < 4; i++)
                b[4 + i] = (byte)type[i];
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(b, 8 + data.Length, (int)~crc);
            s.Write(b);
        }
    }

    public sealed class Sprite : Object
    {
        internal Rect area;

        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { area = rect, texture = texture, objName = texture != null ? texture.objName : null };
        }
    }

    public sealed class Material : Object { }

    public class Renderer : Component
    {
        public Material material;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var g in Engine.Objects())
                    if (g.tag == "MainCamera" && g.activeInHierarchy)
                    {
                        var c = g.GetComponent<Camera>();
                        if (c != null && c.enabled)
                            return c;
                    }
                return null;
            }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Orthographic projection through the camera (Screen.height spans 2 * orthographicSize); no camera: x, y as they are.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
                return new Vector2(worldPoint.x, worldPoint.y);
            float scale = Screen.height / (2f * cam.orthographicSize);
            Vector3 c = cam.transform.position;
            return new Vector2((worldPoint.x - c.x) * scale + Screen.width * 0.5f, (worldPoint.y - c.y) * scale + Screen.height * 0.5f);
        }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        internal bool playing, paused;

        public bool isPlaying { get { return playing && !paused; } }

        public void Play()
        {
            // Leaves playing set until Stop, unlike Unity, where a clip that does not loop stops
            // by itself when it ends.
            playing = true;
            paused = false;
        }

        public void Stop() { playing = paused = false; }

        public void Pause() { paused = true; }

        public void UnPause() { paused = false; }
    }

    public sealed class ParticleSystem : Component
    {
        internal bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }

        public void Stop() { playing = false; }

        /// <summary>
        /// Emits nothing here, unlike Unity, which spawns count particles at once.
        /// </summary>
        public void Emit(int count) { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public sealed class Canvas : Behaviour { }
}
