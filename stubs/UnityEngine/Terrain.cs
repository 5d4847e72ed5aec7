// Stand-in for the Unity engine: Terrain and TerrainData. The heightmap holds what is set; nothing is drawn.
namespace UnityEngine
{
    public class TerrainData : Object
    {
        // A new TerrainData's heightmap: 33 x 33 samples, indexed [y, x], each from 0 to 1 of size.y.
        readonly float[,] heights = new float[33, 33];

        public Vector3 size { get; set; }
        public int heightmapWidth { get { return heights.GetLength(1); } }
        public int heightmapHeight { get { return heights.GetLength(0); } }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            float[,] h = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) h[y, x] = heights[yBase + y, xBase + x];
            return h;
        }
        public void SetHeights(int xBase, int yBase, float[,] h)
        {
            for (int y = 0; y < h.GetLength(0); y++)
                for (int x = 0; x < h.GetLength(1); x++) heights[yBase + y, xBase + x] = h[y, x];
        }
        internal float Sample(int x, int y) { return heights[y, x]; }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }

        public static Terrain[] activeTerrains
        {
            get { return System.Array.FindAll(FindObjectsOfType<Terrain>(), t => t.enabled); }
        }

        // The height above the terrain's own position, interpolated between the four nearest samples.
        public float SampleHeight(Vector3 worldPosition)
        {
            TerrainData d = terrainData;
            Vector3 p = worldPosition - transform.position;
            float fx = Mathf.Clamp01(p.x / d.size.x) * (d.heightmapWidth - 1), fy = Mathf.Clamp01(p.z / d.size.z) * (d.heightmapHeight - 1);
            int x = Mathf.Min(Mathf.FloorToInt(fx), d.heightmapWidth - 2), y = Mathf.Min(Mathf.FloorToInt(fy), d.heightmapHeight - 2);
            float tx = fx - x, ty = fy - y;
            float h0 = Mathf.Lerp(d.Sample(x, y), d.Sample(x + 1, y), tx), h1 = Mathf.Lerp(d.Sample(x, y + 1), d.Sample(x + 1, y + 1), tx);
            return Mathf.Lerp(h0, h1, ty) * d.size.y;
        }
    }
}
