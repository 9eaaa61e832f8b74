// Stand-in for the Unity engine (not Unity's code): meshes, materials, renderers and audio, as
// plain data. Nothing is drawn or played; the host shows their state.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        /// <summary>Normals only serve the renderer, which the stand-in doesn't have.</summary>
        public void RecalculateNormals() { }

        public override string ToString() => name ?? $"{vertices.Length} vertices, {triangles.Length / 3} triangles";
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
        public Vector2 mainTextureScale = new Vector2(1, 1);

        public Material() { }
        public Material(Material source) : this() => (name, color, mainTextureScale) = (source.name, source.color, source.mainTextureScale);

        public override string ToString() => $"{name} {color}";
    }

    public class Renderer : Component
    {
        bool ownCopy;
        public Material sharedMaterial;

        /// <summary>The renderer's own copy of sharedMaterial, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownCopy) sharedMaterial = new Material(sharedMaterial);
                ownCopy = true;
                return sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;
    }
}
