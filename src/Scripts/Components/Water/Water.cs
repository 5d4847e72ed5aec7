/*
 * Water helpers. WaterBasic scrolls the wave offset of the renderer's shared material each frame,
 * in edit mode too. Displace mirrors its enabled state into a pair of global shader keywords, and
 * GerstnerDisplace inherits that unchanged. MeshContainer copies a mesh's vertex and normal arrays
 * for editing and writes them back on Update.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    public class WaterBasic : MonoBehaviour
    {
        void Update()
        {
            var renderer = GetComponent<Renderer>();
            if (!renderer)
                return;

            var sharedMaterial = renderer.sharedMaterial;
            // The shared material is edited, so every renderer using it scrolls together.
            if (!sharedMaterial)
                return;

            var v = sharedMaterial.GetVector("WaveSpeed");
            var scale = sharedMaterial.GetFloat("_WaveScale");

            // Each component wraps into [0, 1) with Repeat; an offset of 2.3 becomes 0.3.
            var t = (Time.time/20) ;
            var waveSpeed = v * (t * scale);

            var offsetClamped = new Vector4(Mathf.Repeat(waveSpeed.x, 1.0f), Mathf.Repeat(waveSpeed.y, 1.0f), Mathf.Repeat(waveSpeed.z, 1.0f), Mathf.Repeat(waveSpeed.w, 1.0f));
            sharedMaterial.SetVector("_WaveOffset", offsetClamped);
        }
    }

    [ExecuteInEditMode]
    [RequireComponent(typeof(WaterBase))]
    public class Displace : MonoBehaviour
    {
        public void Awake()
        {
            // Applies the keyword pair matching the current enabled state, since OnEnable or
            // OnDisable may not yet have set it.
            if (enabled)
                OnEnable();
            else
                OnDisable();
        }

        public void OnEnable()
        {
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
        }

        public void OnDisable()
        {
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
        }
    }

    [ExecuteInEditMode]
    [RequireComponent(typeof(WaterBase))]
    public class GerstnerDisplace : Displace
    {}

    public class MeshContainer
    {
        public Mesh mesh;
        public Vector3[] vertices;
        public Vector3[] normals;

        public MeshContainer(Mesh m)
        {
            mesh = m;
            vertices = m.vertices;
            normals = m.normals;
        }

        public void Update()
        {
            mesh.vertices = vertices;
            mesh.normals = normals;
        }
    }
}
