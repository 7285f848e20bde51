// Stand-in for UnityEngine (Unity engine API), written for this port: assets (Sprite, textures, Material,
// Shader, AudioClip, Mesh). They hold their values; nothing is decoded or drawn. The Resources stand-in
// makes blank placeholders through the non-public parameterless constructors.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect };
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        static Texture2D white;

        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public static Texture2D whiteTexture => white ??= new Texture2D(4, 4) { name = "UnityWhite" };

        // reads the size from a PNG header (JPEG and others: size unknown here, kept as is)
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24)
                return false;
            if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Shader : Object
    {
        Shader() { }

        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;

        Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
    }

    public class AudioClip : Object
    {
        AudioClip() { }

        public float length;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Color[] colors;
        public Bounds bounds;

        public void RecalculateNormals() { }

        public void RecalculateBounds()
        {
            if (vertices == null || vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
    }
}
