// Stand-in for the Unity engine: Mesh holds the geometry that it is given; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];
        readonly List<int[]> submeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals { get; private set; } = new Vector3[0];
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
        public int[] GetTriangles(int submesh) { return (int[])submeshes[submesh].Clone(); }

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
            normals = n;
        }
    }
}
