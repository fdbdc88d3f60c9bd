// Stand-in for the Unity engine (not Unity's code), written for this project from its scripts' calls:
// assets. Textures and sprites know their name and size (read from PNG/JPEG headers), text assets
// their text, materials keep the values set on them; Resources.Load reads files under ./Resources/.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, DXT1 = 10 }

    public class Texture : Object
    {
        protected Texture() { }
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The texture format and mip-chain flag are ignored here, and only the size is recorded,
        /// whereas Unity allocates pixel storage of the requested format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
    }

    public static class ImageConversion
    {
        /// <summary>Takes the image's size from a PNG or JPEG header; other data leaves the texture as it was.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data) { return LoadImage(tex, data, false); }
        /// <summary>
        /// The markNonReadable flag is ignored and no pixels are decoded: only width and height
        /// change, while Unity decodes the whole image into the texture.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) {
            if (tex == null || data == null || !ImageSize(data, out int w, out int h)) return false;
            tex.width = w;
            tex.height = h;
            return true;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h) {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') {
                w = BigEndian(d, 16, 4);
                h = BigEndian(d, 20, 4);
                return w > 0 && h > 0;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 3 < d.Length) {
                if (d[i] != 0xFF) return false;
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }                                  // fill byte
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD9)) { i += 2; continue; } // no length
                int length = BigEndian(d, i + 2, 2);
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame && i + 8 < d.Length) {
                    h = BigEndian(d, i + 5, 2);
                    w = BigEndian(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                i += 2 + length;
            }
            return false;
        }
        static int BigEndian(byte[] d, int at, int count) {
            int v = 0;
            for (int k = 0; k < count; k++) v = (v << 8) | d[at + k];
            return v;
        }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>Mesh vertices in local units (relative to the pivot) and their texture coordinates.</summary>
        public Vector2[] vertices { get; private set; }
        public Vector2[] uv { get; private set; }
        public ushort[] triangles { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
            var s = new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit,
                                 pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
            s.OverrideGeometry(new[] { new Vector2(0, 0), new Vector2(0, rect.height), new Vector2(rect.width, rect.height), new Vector2(rect.width, 0) },
                               new ushort[] { 0, 1, 2, 2, 3, 0 });
            return s;
        }

        /// <summary>Replaces the mesh: vertices in pixels inside the rect, three indices a triangle.</summary>
        public void OverrideGeometry(Vector2[] vertices, ushort[] triangles) {
            float tw = texture != null && texture.width > 0 ? texture.width : 1, th = texture != null && texture.height > 0 ? texture.height : 1;
            this.vertices = vertices.Select(p => new Vector2((p.x - pivot.x) / pixelsPerUnit, (p.y - pivot.y) / pixelsPerUnit)).ToArray();
            uv = vertices.Select(p => new Vector2((rect.x + p.x) / tw, (rect.y + p.y) / th)).ToArray();
            this.triangles = (ushort[])triangles.Clone();
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text {
            get {
                bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
            }
        }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    /// <summary>Assets by path under the folder Resources/ of the working directory, named after their file.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type) {
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
            Object asset = Read(path, type);
            if (asset != null) loaded[key] = asset;
            return asset;
        }
        /// <summary>
        /// This does nothing here, and the cache in loaded still holds the asset, while Unity frees
        /// the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        static string Find(string path, params string[] extensions) {
            string basePath = Path.Combine("Resources", path);
            return extensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
        }

        static Object Read(string path, Type type) {
            string file;
            if (type.IsAssignableFrom(typeof(TextAsset)) && (file = Find(path, ".xml", ".txt", ".json", ".bytes")) != null)
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            bool sprite = type == typeof(Sprite), texture = type.IsAssignableFrom(typeof(Texture2D));
            if ((sprite || texture) && (file = Find(path, ".png", ".jpg", ".jpeg")) != null) {
                var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                tex.LoadImage(File.ReadAllBytes(file));
                if (!sprite) return tex;
                // Every loaded sprite gets a centred pivot and 100 pixels per unit, whatever the
                // file, where Unity takes these from the texture's import settings.
                Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                s.name = tex.name;
                return s;
            }
            if (type.IsAssignableFrom(typeof(AudioClip)) && (file = Find(path, ".wav", ".ogg", ".mp3")) != null)
                return AudioClip.Create(Path.GetFileName(path), 0, 1, 44100, false);
            return null;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name) {
            // Any name yields a shader here, made on the first request and reused afterwards,
            // whereas Unity's Shader.Find returns null for a shader it cannot find.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name) {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    /// <summary>A material keeps the values set on it, by property id; a copy has its own values.</summary>
    public class Material : Object
    {
        [NonSerialized] Dictionary<int, object> values = new Dictionary<int, object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<int, object>(source.values);
        }
        internal override Object Copy() {
            var copy = (Material)base.Copy();
            copy.values = new Dictionary<int, object>(values);
            return copy;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(int id, T otherwise) { return values.TryGetValue(id, out object v) ? (T)v : otherwise; }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { values[nameID] = value; }
        /// <summary>A colour never set is white (no tint).</summary>
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get(nameID, Color.white); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { values[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { values[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }

        // Offset and scale are kept under the texture's name with a suffix of their own.
        public void SetTextureOffset(string name, Vector2 value) { values[Shader.PropertyToID(name + "_ST.offset")] = value; }
        public void SetTextureScale(string name, Vector2 value) { values[Shader.PropertyToID(name + "_ST.scale")] = value; }
    }

    public class Avatar : Object { }

    public class ScriptableObject : Object { }

    /// <summary>Immediate-mode GUI: draws nothing here.</summary>
    public static class GUILayout
    {
        public static void Label(string text) { }
    }
}
