// Plain stand-in of the Unity engine, not Unity's code: renderers, materials, shaders, textures,
// render settings, colours and gizmos hold their values; nothing is drawn and no asset is loaded.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
        public static Color grey { get { return gray; } }

        public override bool Equals(object other)
        {
            return other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        }

        public override int GetHashCode() { return System.HashCode.Combine(r, g, b, a); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, Texture> globalTextures = new Dictionary<int, Texture>();

        /// <summary>
        /// Any name gives a new Shader in this stub, unlike Unity, which returns null when no
        /// shader of that name is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
                ids[name] = id = ids.Count + 1;
            return id;
        }

        public static void SetGlobalTexture(int nameID, Texture value) { globalTextures[nameID] = value; }

        public static Texture GetGlobalTexture(int nameID)
        {
            return globalTextures.TryGetValue(nameID, out Texture texture) ? texture : null;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; }
        public Color color { get; set; } = Color.white;

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name) { return floats.TryGetValue(name, out float value) ? value : 0f; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum RenderTextureFormat
    {
        DefaultHDR = 9,
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> released = new List<RenderTexture>();

        RenderTexture(int width, int height, int depth, GraphicsFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            graphicsFormat = format;
        }

        public int depth { get; }
        public GraphicsFormat graphicsFormat { get; }

        /// <summary>Hands back a released texture of the same description, or a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, GraphicsFormat format)
        {
            RenderTexture texture = released.FirstOrDefault(t => t.width == width && t.height == height && t.depth == depthBuffer && t.graphicsFormat == format);
            if (texture == null)
                return new RenderTexture(width, height, depthBuffer, format);
            released.Remove(texture);
            return texture;
        }

        public static void ReleaseTemporary(RenderTexture temp) { released.Add(temp); }
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3,
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = Color.gray;
        public static Material skybox { get; set; }
    }

    public static class GL
    {
        public static bool invertCulling { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>
        /// Both draw nothing in this stub; Unity draws the cube in the Scene view gizmos.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
