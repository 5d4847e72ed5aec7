/*
 * Edits a terrain's heightmap along a polyline and places points on terrains. smoothPath reads the
 * whole heightmap once and walks the path in steps of about one metre using PathLen and
 * SamplePath. At each step it calls smoothPoint, which pulls the heights inside a circle toward a
 * target height, and then it writes the array back once. smoothPoint changes the shared float
 * array in place, so each step works on the heights left by the steps before it. SamplesPath
 * returns evenly spaced points along a path, and projectPointOnTerrain and projectPathOnTerrain
 * set a point's y to the height of the active terrain that covers it.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeightMods
{
    /// <summary>
    /// Modifies the heightmap around a point, using the sampled or averaged height as target
    /// </summary>
    public static void smoothPoint(Terrain t, float[,] h, Vector3 p, float radius, float terrainSizeXZ, HeightMod mod)
    {
        float targetHeight = 0.0f;
        // Metres between neighbouring heightmap samples: a 1000 m terrain with 513 samples per
        // side gives 1000 / 512 ≈ 1.95 m. Both loops use GetLength(0) for both axes, so the array
        // is treated as square.
        float precision = terrainSizeXZ / (float)(h.GetLength(0) - 1);
        // Vertical size of the terrain, used to convert between world heights and the 0..1 values
        // stored in the heightmap.
        float maxZ = t.terrainData.size.y;
        float radSq = radius * radius;
        // The average mode takes its target from the mean of the current heights inside the
        // circle. That mean is computed in a full pass before any sample is changed.
        if (mod == HeightMod.MoveToAVGH_FallofLinear)
        {
            double avgH = 0.0;
            int count = 0;
            for (int x = 0; x < h.GetLength(0); x++)
            {
                float xt = (float)x * precision;
                for (int y = 0; y < h.GetLength(0); y++)
                {
                    float zt = (float)y * precision;
                    // The second array index steps along world x and the first along world z, so
                    // dx pairs with y and dy with x. Both are measured from the terrain's origin.
                    float dx = p.x - t.transform.position.x - zt;
                    float dy = p.z - t.transform.position.z - xt;
                    float distSq = dx * dx + dy * dy;
                    if (distSq > radSq)
                        continue;
                    avgH += h[x, y];
                    count++;
                }
            }
            double dH = avgH / (double)count;
            // The mean is in 0..1 heightmap units. Scaling by maxZ puts it in world units like
            // SampleHeight's result, and it is divided back by maxZ when applied.
            targetHeight = (float)(dH * maxZ);
        }
        else
        {
            // SampleHeight gives the height under p's x and z, measured relative to the terrain.
            targetHeight = t.SampleHeight(p);
        }

        for (int x = 0; x < h.GetLength(0); x++)
        {
            float xt = (float)x * precision;
            for (int y = 0; y < h.GetLength(0); y++)
            {
                float zt = (float)y * precision;
                float dx = p.x - t.transform.position.x - zt;
                float dy = p.z - t.transform.position.z - xt;

                float distSq = dx * dx + dy * dy;

                // Samples outside the circle are skipped, so only the disk of the given radius is
                // edited. A mode that matches none of the branches below leaves every height
                // unchanged.
                if (distSq > radSq)
                    continue;
                if (mod == HeightMod.ForceMaxHeight)
                {
                    // 1.0 is the top of the terrain's height range.
                    h[x, y] = 1.0f;
                }
                else if (mod == HeightMod.SnapToCenterH)
                {
                    float newTarget = targetHeight / maxZ;
                    h[x, y] = newTarget;
                }
                else if (mod == HeightMod.MoveToCenterH_FallofLinear || mod == HeightMod.MoveToAVGH_FallofLinear)
                {
                    float newTarget = targetHeight / maxZ;
                    float dist = Mathf.Sqrt(distSq);
                    // The weight falls linearly from 1 at the centre to 0 at the edge, so a sample
                    // at half the radius moves halfway to the target.
                    float falloff = dist / radius; // 1 at edge , 0 at center
                    falloff = 1 - falloff;
                    float h1 = h[x, y];
                    float sample = Mathf.Lerp(h1, newTarget, falloff);
                    h[x, y] = sample;
                }
                else if (mod == HeightMod.MoveToCenterH_FallofQuadric)
                {
                    float newTarget = targetHeight / maxZ;
                    // With squared distance, the weight at half the radius is 1 - 0.25 = 0.75, so
                    // the flattened area stays wider than in the linear mode.
                    float falloff = distSq / radSq; // 1 at edge , 0 at center
                    falloff = 1 - falloff;
                    float h1 = h[x, y];
                    float sample = Mathf.Lerp(h1, newTarget, falloff);
                    h[x, y] = sample;
                }
            }
        }
    }
    /// <summary>
    /// Sum of the segment lengths; a list with zero or one point gives 0.
    /// </summary>
    public static float PathLen(List<Vector3> l)
    {
        float len = 0.0f;
        for (int i = 1; i < l.Count; i++)
        {
            int ii = i - 1;
            Vector3 p1 = l[ii];// segment
            Vector3 p2 = l[i];
            float d = Vector3.Distance(p1, p2);
            len += d;
        }
        return len;
    }
    /// <summary>
    /// Finds the segment whose [start, end) distance range contains sampleAt and interpolates
    /// within it. Distances below 0, or at or past the total length, fall through to the last
    /// point, so the list needs at least one point.
    /// </summary>
    public static Vector3 SamplePath(List<Vector3> l, float sampleAt)
    {
        float len = 0.0f;
        for (int i = 1; i < l.Count; i++)
        {
            int ii = i - 1;
            Vector3 p1 = l[ii];// segment
            Vector3 p2 = l[i];

            float d = Vector3.Distance(p1, p2);
            float end = len + d;

            if (len <= sampleAt && end > sampleAt)
            {
                float diff = sampleAt - len;
                float t = diff / d;
                return Vector3.Lerp(p1, p2, t);
            }

            len = end;
        }
        return l[l.Count - 1];
    }

    /// <summary>
    /// Modifies the heights of the given terrain along a path.
    /// </summary>
    public static void smoothPath(Terrain t, List<Vector3> p, float radius, HeightMod mod)
    {
        TerrainData td = t.terrainData;

        float terrainSizeX = td.size.x;
        int arrayWidth = td.heightmapWidth;
        int arrayHeight = td.heightmapHeight;

        // The heightmap is read here once, edited in memory by every smoothPoint call, and written
        // back once below.
        float[,] h = td.GetHeights(0, 0, arrayWidth, arrayHeight);

        float precision = 1.0f; // one point every 1m
        float pathLen = PathLen(p);

        // A pathLen of 10.5 gives samples 10, delta 1.05 and 11 points at 0, 1.05, …, 10.5. The
        // last one equals the full length, so SamplePath returns the final path point.
        int samples = (int)(pathLen / precision);
        float delta = pathLen / samples;
        for (int i = 0; i <= samples; i++)
        {
            float at = i * delta;
            Vector3 sample = SamplePath(p, at);
            // The terrain's x size is passed as the size for both axes.
            smoothPoint(t, h, sample, radius, terrainSizeX, mod);
        }

        td.SetHeights(0, 0, h);

    }
    public static List<Vector3> SamplesPath(List<Vector3> p, int samples)
    {
        List<Vector3> ret = new List<Vector3>();
        // Turns the requested point count into an interval count: asking for 5 gives 4 intervals
        // and 5 points, including both ends.
        samples--;
        float pathLen = PathLen(p);
        float delta = pathLen / samples;
        for (int i = 0; i <= samples; i++)
        {
            float at = i * delta;
            Vector3 sample = SamplePath(p, at);
            ret.Add(sample);
        }
        return ret;
    }
    /// <summary>
    /// A point inside several active terrains takes the height of the last one in the list, and a
    /// point outside every terrain keeps its y. SampleHeight is relative to the terrain, so the
    /// terrain's y position is added.
    /// </summary>
    public static Vector3 projectPointOnTerrain(Vector3 pt)
    {
        for (int index = 0; index < Terrain.activeTerrains.Length; index++)
        {
            Terrain t = Terrain.activeTerrains[index];
            Vector3 local = pt - t.transform.position;
            if (local.x >= 0 && local.z >= 0 && local.x <= t.terrainData.size.x && local.z <= t.terrainData.size.z)
                pt.y = t.SampleHeight(pt) + t.transform.position.y;

        }
        return pt;
    }
    /// <summary>
    /// Replaces the entries in place and returns the same list.
    /// </summary>
    public static List<Vector3> projectPathOnTerrain(List<Vector3> p)
    {
        for (int i = 0; i < p.Count; i++)
        {
            p[i] = projectPointOnTerrain(p[i]);
        }
        return p;
    }
}
