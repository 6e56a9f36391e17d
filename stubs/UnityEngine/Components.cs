// Stand-in for the Unity engine (UnityEngine): audio, animator, particles, renderers, camera,
// textures, sprites and the immediate-mode GUI label. They keep their settings and record what a
// person would see or hear; nothing is rendered, animated or played. An enabled Animator on an
// active object stands for its run clip's root motion: each frame it moves the object along its
// forward by speed x root speed x Time.deltaTime (the root speed is set by the host, 0 by default).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Engine components that keep their settings and let a host read back what was played, shown
    /// or rendered. The camera fills a render texture. Texture2D.ReadPixels copies it through
    /// RenderTexture.active, and EncodeToPNG turns the pixels into PNG bytes.
    /// </summary>
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        [NonSerialized] public readonly List<AudioClip> playedOneShots = new List<AudioClip>();

        // A disabled source plays nothing, as in Unity.
        public void Play() { if (enabled) isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { playedOneShots.Add(clip); }
    }

    public enum AvatarIKGoal { LeftHand = 2, RightHand = 3 }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        internal float rootSpeed;
        [NonSerialized] readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        readonly float[] _ikPosWeight = new float[4];

        public void SetInteger(string name, int value) { _ints[name] = value; }
        public int GetInteger(string name) { return _ints.TryGetValue(name, out var v) ? v : 0; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { _ikPosWeight[(int)goal] = value; }
        public float GetIKPositionWeight(AvatarIKGoal goal) { return _ikPosWeight[(int)goal]; }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
    }

    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 5f;
        public float startDelay { get; set; }
        public bool isPlaying { get; private set; }
        internal MinMaxCurve _rate = new MinMaxCurve(10f);

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        // A view of its system, as in Unity: setting rate on a copy changes the system.
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public MinMaxCurve rate { get { return _system._rate; } set { _system._rate = value; } }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
        }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// Unity has no parameterless Material constructor; it takes a shader or a material to
        /// copy.
        /// </summary>
        public Material() { }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Returns the stored array itself, unlike Unity, whose getter gives a new array of
        /// per-renderer material copies.
        /// </summary>
        public Material[] materials { get; set; } = new Material[0];
    }

    public class MeshRenderer : Renderer { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class ReflectionProbe : Behaviour
    {
        int _renders;
        // Returns the render's id: the number of renders made so far.
        public int RenderProbe() { return ++_renders; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// Read-only here, unlike Unity, where a camera's background colour can be set.
        /// </summary>
        public Color backgroundColor { get; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                foreach (var go in World.objects)
                {
                    if (go.destroyed || !go.activeInHierarchy || go.tag != "MainCamera") continue;
                    foreach (var c in go.components)
                        if (c is Camera cam && cam.enabled && !cam.destroyed) return cam;
                }
                return null;
            }
        }

        public void Render()
        {
            // Only clears the target texture to the background colour, and does nothing without
            // one, unlike Unity, which draws the scene into the target or the screen.
            if (targetTexture != null) Array.Fill(targetTexture.pixels, backgroundColor);
        }

        // Perspective ray through a screen pixel, from the camera's position; fieldOfView is vertical.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float w = Screen.width, h = Screen.height;
            double tan = Math.Tan(fieldOfView * Math.PI / 360.0);
            var dir = new Vector3((float)((2 * pos.x / w - 1) * tan * w / h), (float)((2 * pos.y / h - 1) * tan), 1f);
            // Unity puts the ray's origin on the near clip plane rather than at the camera itself.
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public class Texture : Object
    {
        internal readonly Color[] pixels;
        readonly int _width, _height;

        internal Texture(int width, int height)
        {
            _width = width;
            _height = height;
            pixels = new Color[width * height];
        }

        public int width { get { return _width; } }
        public int height { get { return _height; } }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
        public static RenderTexture active { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }

        // Copies from RenderTexture.active (nothing when it is null).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            if (src == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= src.width || sy >= src.height || dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    pixels[dy * width + dx] = src.pixels[sy * src.width + sx];
                }
        }

        /// <summary>
        /// Empty here, unlike Unity, where Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG() { return Png.Encode(this); }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored, unlike Unity, which cuts the sprite from that rect
            // around that pivot.
            return new Sprite { texture = texture };
        }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { World.labels.Add(text); }
    }

    static class Png
    {
        static readonly uint[] crcTable = MakeTable();

        static uint[] MakeTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        static uint Crc(byte[] data, int start, int length)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = start; i < start + length; i++) c = crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static void WriteUInt(System.IO.Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static void Chunk(System.IO.Stream s, string type, byte[] data)
        {
            var buf = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) buf[i] = (byte)type[i];
            Array.Copy(data, 0, buf, 4, data.Length);
            WriteUInt(s, (uint)data.Length);
            s.Write(buf, 0, buf.Length);
            WriteUInt(s, Crc(buf, 0, buf.Length));
        }

        static byte ToByte(float v) { return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f); }

        // RGBA, 8 bits a channel; Unity's row 0 is the bottom one, a PNG's the top one.
        internal static byte[] Encode(Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var raw = new byte[h * (w * 4 + 1)];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    var c = tex.pixels[y * w + x];
                    raw[o++] = ToByte(c.r); raw[o++] = ToByte(c.g); raw[o++] = ToByte(c.b); raw[o++] = ToByte(c.a);
                }
            }
            var idat = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionLevel.Optimal, true))
                z.Write(raw, 0, raw.Length);
            var ihdr = new System.IO.MemoryStream();
            WriteUInt(ihdr, (uint)w);
            WriteUInt(ihdr, (uint)h);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
    }
}
