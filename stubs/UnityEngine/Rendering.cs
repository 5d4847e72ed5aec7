// Stand-in for the Unity engine: rendering. Nothing is drawn. Materials, textures, renderers,
// cameras and the render settings hold what is set and give it back; a renderer hands out its
// own copy of a material as the engine does. Missing art is a blank placeholder: Shader.Find
// gives a shader of that name, a renderer without a material gets a blank one.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        // Global keywords only choose how things are drawn.
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal Renderer owner;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return textures.TryGetValue("_MainTex", out Texture t) ? t : null; } set { textures["_MainTex"] = value; } }

        // A property exists once it is set: the blank material has none.
        public bool HasProperty(string name) { return vectors.ContainsKey(name) || textures.ContainsKey(name); }
        public void SetColor(string name, Color value) { vectors[name] = value; }
        public Color GetColor(string name) { return GetVector(name); }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { return vectors.TryGetValue(name, out Vector4 v) ? v : default(Vector4); }
        // The scripts set no float property, so none is held: a missing one reads 0, as in the engine.
        public float GetFloat(string name) { return 0f; }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
    }

    public class Texture : Object { }

    public enum FilterMode { Point }
    public enum TextureWrapMode { Clamp }

    // Pixels only matter to drawing: SetPixel keeps nothing and Apply uploads nothing.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
        public int width { get; }
        public int height { get; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public float mipMapBias { get; set; }
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        Dictionary<string, object> blockValues = new Dictionary<string, object>();

        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }

        // The renderer's own copy, made on first use, as in the engine.
        public Material material
        {
            get
            {
                if (mats.Length == 0) mats = new[] { new Material((Shader)null) { name = "Default-Material" } };
                return Own(0);
            }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++) Own(i);
                return (Material[])mats.Clone();
            }
            set { sharedMaterials = value; }
        }
        Material Own(int i)
        {
            if (mats[i] != null && mats[i].owner != this)
                mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)", owner = this };
            return mats[i];
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.values = new Dictionary<string, object>(blockValues); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { blockValues = new Dictionary<string, object>(properties.values); }

        // The world box around the mesh that is drawn, or an empty box at the object's position.
        public Bounds bounds
        {
            get
            {
                Mesh m = DrawnMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = m.bounds;
                Vector3 min = Vector3.one * float.PositiveInfinity, max = Vector3.one * float.NegativeInfinity;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(local.center + Vector3.Scale(local.size * 0.5f, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f)));
                    for (int k = 0; k < 3; k++) { min[k] = Mathf.Min(min[k], p[k]); max[k] = Mathf.Max(max[k], p[k]); }
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
        internal virtual Mesh DrawnMesh { get { return null; } }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh DrawnMesh { get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public bool updateWhenOffscreen { get; set; }
        internal override Mesh DrawnMesh { get { return sharedMesh; } }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        // The filter's own copy of its mesh, made on first use, as in the engine.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh();
                else if (sharedMesh.owner != this) sharedMesh = sharedMesh.Copy(this);
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float near = 0.3f;
        public float farClipPlane = 1000f;

        // The first enabled camera tagged "MainCamera", as in the engine.
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera), false))
                    if (((Camera)o).enabled && ((Camera)o).CompareTag("MainCamera")) return (Camera)o;
                return null;
            }
        }

        // A perspective camera that covers the whole screen.
        float TanHalfFov { get { return (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 d = new Vector3((position.x * 2f - 1f) * TanHalfFov * Aspect, (position.y * 2f - 1f) * TanHalfFov, 1f);
            return new Ray(transform.position + transform.rotation * (d * near), transform.rotation * d);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((l.x / (l.z * TanHalfFov * Aspect) + 1f) * 0.5f * Screen.width, (l.y / (l.z * TanHalfFov) + 1f) * 0.5f * Screen.height, l.z);
        }

        // From world space to the camera's space, which looks down -z as in the engine.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(transform.rotation), Vector3.one)
                    * Matrix4x4.TRS(-transform.position, Quaternion.identity, Vector3.one);
            }
        }
        // Nothing is culled.
        public Matrix4x4 cullingMatrix { set { } }
        public void ResetCullingMatrix() { }
        // Nothing is drawn.
        public void Render() { }
    }

    public enum FogMode { Linear = 1 }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode;
        public static float fogStartDistance;
        public static float fogEndDistance;
        public static Color fogColor;
        public static Material skybox;
    }

    // The engine's default quality levels (the project's own settings are not in the repository).
    // A level only changes how things are drawn.
    public static class QualitySettings
    {
        public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }
        public static void SetQualityLevel(int index) { }
    }

    public enum FontStyle { Bold = 1 }
    public enum TextAnchor { MiddleCenter = 4 }
    public enum TextAlignment { Center = 1 }

    public class TextMesh : Component
    {
        public string text = "";
        public TextAlignment alignment;
        public TextAnchor anchor;
        public float characterSize = 1f;
        public int fontSize;
        public FontStyle fontStyle;
        public Color color = Color.white;
    }

    // No particle is simulated or drawn.
    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    // Batching only saves draw calls; with nothing drawn there is nothing to combine.
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
