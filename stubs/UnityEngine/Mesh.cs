// Stand-in for the Unity engine: Mesh holds the geometry that it is given; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        int[] tris = new int[0];
        readonly List<int[]> submeshes = new List<int[]> { new int[0] };
        internal MeshFilter owner;

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
        public int[] triangles
        {
            get { return (int[])tris.Clone(); }
            set { tris = (int[])value.Clone(); submeshes.Clear(); submeshes.Add(tris); }
        }
        public int subMeshCount
        {
            get { return submeshes.Count; }
            set { while (submeshes.Count < value) submeshes.Add(new int[0]); while (submeshes.Count > value) submeshes.RemoveAt(submeshes.Count - 1); }
        }
        public void SetTriangles(int[] triangles, int submesh)
        {
            submeshes[submesh] = (int[])triangles.Clone();
            List<int> all = new List<int>();
            foreach (int[] s in submeshes) all.AddRange(s);
            tris = all.ToArray();
        }

        // The box around the vertices, in the mesh's own space.
        public Bounds bounds
        {
            get
            {
                if (verts.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 min = verts[0], max = verts[0];
                foreach (Vector3 p in verts)
                    for (int k = 0; k < 3; k++) { min[k] = Mathf.Min(min[k], p[k]); max[k] = Mathf.Max(max[k], p[k]); }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // Vertex normals: the normalised sum of the normals of the triangles that share the vertex.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
                Vector3 face = Vector3.Cross(b - a, c - a);
                n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        // The copy that a MeshFilter makes of a shared mesh for its own use.
        internal Mesh Copy(MeshFilter newOwner)
        {
            Mesh m = new Mesh { name = name + " Instance", owner = newOwner, verts = verts, norms = norms, tris = tris, uv = (Vector2[])uv.Clone() };
            m.submeshes.Clear();
            m.submeshes.AddRange(submeshes);
            return m;
        }
    }
}
