// Stand-in for UnityEngine's rendering types (renderers, meshes, materials, textures, camera, lights,
// particles): plain holders of the values the game sets. Nothing is drawn. Texture2D keeps its pixels
// (the minimap reads them); Mesh computes bounds and normals; Camera projects with its field of view.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Renderer : Component
    {
        Material m;
        public bool enabled = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        /// <summary>
        /// Unlike Unity, where reading material returns a per-renderer copy of the shared material,
        /// this stub returns the stored instance itself. It creates an empty Material on the first
        /// read when none was set.
        /// </summary>
        public Material material { get => m ??= new Material(); set => m = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public bool updateWhenOffscreen; }
    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        public Vector3[] positions = new Vector3[0];
        public Color startColor, endColor;
        public float startWidth = 1, endWidth = 1;
        public void SetVertexCount(int count) => System.Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }
    public class MeshFilter : Component
    {
        public Mesh mesh;
        /// <summary>
        /// mesh and sharedMesh are one field here. Unity's mesh getter duplicates the shared mesh
        /// on first access, but this stub never copies, so an edit through either property reaches
        /// every filter holding that Mesh.
        /// </summary>
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Mesh : Object
    {
        Vector3[] v = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color32[] colors32 = new Color32[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
        /// <summary>Setting the vertices recalculates the bounds, as the engine does.</summary>
        public Vector3[] vertices { get => v; set { v = value; RecalculateBounds(); } }
        public void Clear() { v = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors32 = new Color32[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (v.Length == 0) { bounds = new Bounds(); return; }
            Vector3 lo = v[0], hi = v[0];
            foreach (var p in v)
            {
                lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
                hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
            }
            bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }
        /// <summary>Each vertex normal is the normalised sum of the face normals of its triangles.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[v.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var f = Vector3.Cross(v[b] - v[a], v[c] - v[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
        /// <summary>
        /// Empty in this stub: Unity uploads the data to the GPU and, when markNoLongerReadable is
        /// true, frees the CPU copy, but here the arrays stay readable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

    public class Shader : Object { }
    public class MaterialPropertyBlock { }
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public int renderQueue = -1;
        public Material() { }
        public Material(Material source) { props = new Dictionary<string, object>(source.props); shader = source.shader; renderQueue = source.renderQueue; name = source.name; }
        T Get<T>(string key, T fallback) => props.TryGetValue(key, out var o) ? (T)o : fallback;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get("_MainTex#offset", new Vector2()); set => SetTextureOffset("_MainTex", value); }
        public Color GetColor(string name) => Get(name, new Color());
        public void SetColor(string name, Color value) => props[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Vector2 GetTextureScale(string name) => Get(name + "#scale", new Vector2(1, 1));
        public void SetTextureScale(string name, Vector2 value) => props[name + "#scale"] = value;
        public void SetTextureOffset(string name, Vector2 value) => props[name + "#offset"] = value;
    }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
    }
    /// <summary>Keeps its pixels (bottom row first), so the game can read back what it wrote.</summary>
    public class Texture2D : Texture
    {
        Color[] px;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        Color[] Pixels => px ??= new Color[width * height];
        public Color[] GetPixels() => (Color[])Pixels.Clone();
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) Pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }
        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < colors.Length; i++) Pixels[i] = colors[i];
        }
        /// <summary>Raw texel upload (the chunk light volume): only the renderer would read it, so it is not kept.</summary>
        public void LoadRawTextureData(byte[] data) { }
        public void Apply() { }
    }
    public class MovieTexture : Texture
    {
        public AudioClip audioClip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play and Pause only flip isPlaying in this stub, whereas Unity's movie texture actually
        /// plays its frames.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect, pivot and pixelsPerUnit arguments are ignored in this stub, which keeps only
        /// the texture; Unity's sprite uses them for its area and placement.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
    }

    /// <summary>Camera.main is the first enabled, active camera tagged "MainCamera".</summary>
    public class Camera : Behaviour
    {
        static Camera mainCam;
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;
        static bool IsMain(Camera c) => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera";
        public static Camera main
        {
            get
            {
                if (mainCam != null && IsMain(mainCam)) return mainCam;
                mainCam = null;
                foreach (var c in FindObjectsOfType<Camera>()) if (IsMain(c)) return mainCam = c;
                return null;
            }
        }
        internal float TanHalfFov => (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        internal static float Aspect => (float)Screen.width / Screen.height;
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var t = transform;
            Vector3 d = position - t.position;
            float z = Vector3.Dot(d, t.forward), k = TanHalfFov;
            return new Vector3(0.5f + 0.5f * Vector3.Dot(d, t.right) / (z * k * Aspect), 0.5f + 0.5f * Vector3.Dot(d, t.up) / (z * k), z);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            var t = transform;
            float k = TanHalfFov, x = (position.x / Screen.width * 2 - 1) * k * Aspect, y = (position.y / Screen.height * 2 - 1) * k;
            // The ray starts at the camera position in this stub, whereas Unity's ray starts on
            // the near clip plane.
            return new Ray(t.position, (t.forward + t.right * x + t.up * y).normalized);
        }
    }
    /// <summary>Frustum planes (normals inward: left, right, bottom, top, near, far) and box tests against them.</summary>
    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
            float k = camera.TanHalfFov, a = Camera.Aspect;
            return new[] {
                new Plane(Vector3.Cross(u, f - r * (k * a)), p), new Plane(Vector3.Cross(f + r * (k * a), u), p),
                new Plane(Vector3.Cross(f - u * k, r), p), new Plane(Vector3.Cross(r, f + u * k), p),
                new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane) };
        }
        /// <summary>False when the box lies wholly behind one of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var pl in planes)
            {
                Vector3 n = pl.normal, e = bounds.extents;
                if (pl.GetDistanceToPoint(bounds.center) + e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z) < 0) return false;
            }
            return true;
        }
    }
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1, range = 10;
    }
    public class Skybox : Behaviour { public Material material; }
    public class Cloth : Component { public bool enabled = true; }

    /// <summary>Holds its settings and the particles last given by SetParticles; nothing is simulated.</summary>
    public class ParticleSystem : Component
    {
        public struct Particle { public Vector3 position, velocity; public float lifetime; }
        Particle[] live = new Particle[0];
        public int maxParticles = 1000;
        public float emissionRate = 10;
        public bool enableEmission = true;
        /// <summary>
        /// Empty in this stub: Unity adds count particles at once, but here GetParticles sees only
        /// what SetParticles stored.
        /// </summary>
        public void Emit(int count) { }
        public int GetParticles(Particle[] particles)
        {
            int n = System.Math.Min(live.Length, particles.Length);
            System.Array.Copy(live, particles, n);
            return n;
        }
        /// <summary>Particles whose lifetime is used up are dropped.</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            var keep = new List<Particle>();
            for (int i = 0; i < size; i++) if (particles[i].lifetime > 0) keep.Add(particles[i]);
            live = keep.ToArray();
        }
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex,
            MaterialPropertyBlock properties, bool castShadows, bool receiveShadows) { }
    }
    public static class RenderSettings
    {
        public static Color fogColor, ambientLight;
        public static float ambientIntensity = 1;
    }
    public static class Gizmos
    {
        public static Color color;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly } }
