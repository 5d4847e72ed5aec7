/*
 * Keeps a static registry of spawn markers grouped by team and answers spawn queries from it. In
 * Awake each marker lifts itself, registers under its team and snaps onto the nearest NavMesh
 * point; in Start it hides its mesh and removes its collider. OnDestroy unregisters it. The static
 * queries return a random active marker, the nearest active marker, or a random marker object, and
 * fall back to the zero vector or null when the team has no list or the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SpawnPoint : MonoBehaviour
{
    /// <summary>
    /// Key under which this marker is registered; changing it directly after Awake leaves the
    /// marker filed under the old team, so setSpawnpointTeam must be used to move it.
    /// </summary>
    public AITeam team;

    void Awake()
    {
        // Lifts the marker one unit before sampling; if no NavMesh point lies within 10000 units,
        // the marker keeps this raised position.
        transform.position += Vector3.up;

        // The dictionary stores the instance itself, so snapping the position after registering
        // still shows up in later queries.
        addToSpawnsList();

        UnityEngine.AI.NavMeshHit hit;

        if (UnityEngine.AI.NavMesh.SamplePosition(this.transform.position, out hit, 10000.0f, UnityEngine.AI.NavMesh.AllAreas))
        {
            Vector3 p = hit.position;
            transform.position = p;
        }
    }

    private void addToSpawnsList()
    {
        List<SpawnPoint> l;

        if (!dict.TryGetValue(team, out l))
        {
            l = new List<SpawnPoint>();
            dict.Add(team, l);
        }

        l.Add(this);
    }

    // Use this for initialization
    void Start () {
        // The mesh and collider only mark the spot in the editor; they are hidden and removed so
        // players cannot see or hit the marker.
        MeshRenderer mr = this.GetComponent<MeshRenderer>();
        if (mr != null) { mr.enabled = false; }

        Collider c = GetComponent<Collider>();

        if (c != null)
        {
            c.enabled = false;
            Destroy(c);
        }
	}

    private void removeFromSpawnsList()
    {
        List<SpawnPoint> l;

        if (dict.TryGetValue(team, out l))
        {
            l.Remove(this);
        }
    }

    void OnDestroy()
    {
        removeFromSpawnsList();
    }

    /// <summary>
    /// Static, so one registry is shared by every marker; entries leave it only through OnDestroy,
    /// setSpawnpointTeam or removeAllSpawnpointsOfTeam.
    /// </summary>
    public static Dictionary<AITeam, List<SpawnPoint>> dict =  new Dictionary<AITeam, List<SpawnPoint>>();

    /// <summary>
    /// Scans the list in a circle from a random start and returns the first marker whose GameObject
    /// is active; for example, with Count 4 and a start of 2 it checks 2, 3, 0, 1.
    /// </summary>
    internal static Vector3 GetRandomSpawnPointForTeam(AITeam spawnTeam) {
        if (dict == null)
        {
            return new Vector3(0, 0, 0);
        }

        List<SpawnPoint> l;

        if (!dict.TryGetValue(spawnTeam, out l))
        {
            Debug.Log("Failed to find spawn for " + spawnTeam);
            return new Vector3(0, 0, 0);
        }

        // The integer upper bound is exclusive, so the start is always a valid index, and with
        // Count 0 it returns 0 before the empty check.
        int randomStart = UnityEngine.Random.RandomRange(0, l.Count);

        if (l.Count == 0) { return new Vector3(0, 0, 0); }

        for (int i = 0; i < l.Count; i++)
        {
            int idx = (i + randomStart) % l.Count;

            if (l[idx].gameObject.active)
            {
                return l[idx].transform.position;
            }
        }

        return new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Returns the position of the active marker closest to toPoint, and removes destroyed entries
    /// from the list as it finds them.
    /// </summary>
    internal static Vector3 GetNearestSpawnPointForTeam(Vector3 toPoint, AITeam spawnTeam)
    {
        if (dict == null)
        {
            return new Vector3(0, 0, 0);
        }

        List<SpawnPoint> l;

        if (!dict.TryGetValue(spawnTeam, out l))
        {
            Debug.Log("Failed to find spawn for " + spawnTeam);
            return new Vector3(0, 0, 0);
        }

        int randomStart = UnityEngine.Random.RandomRange(0, l.Count);

        if (l.Count == 0) { return new Vector3(0, 0, 0); }

        int bestIdx = 0;
        float bestD = float.MaxValue;

        // If no entry is active, bestIdx stays 0 and the position of the first entry is returned.
        for (int i = 0; i < l.Count; i++)
        {
            int idx = (i + randomStart) % l.Count;

            if (l[idx]  == null) {
                l.RemoveAt(idx);
                i--;
            } else if (l[idx].gameObject.active)
            {
                float d = Vector3.Distance(toPoint, l[idx].transform.position);

                if (d < bestD)
                {
                    bestD = d;
                    bestIdx = idx;
                }
            }
        }

        return l[bestIdx].transform.position;
    }

    /// <summary>
    /// Empties the team's list but keeps its key, so later queries for the team return the
    /// fallback; when those markers are destroyed, their Remove finds nothing.
    /// </summary>
    internal static void removeAllSpawnpointsOfTeam(AITeam spawnTeam)
    {
        List<SpawnPoint> l;

        if (!dict.TryGetValue(spawnTeam, out l))
        {
            Debug.Log("Failed to find spawn for " + spawnTeam);
            return;
        }

        l.Clear();
    }

    /// <summary>
    /// Removing before the team changes is needed, because removal looks the marker up under the
    /// current team.
    /// </summary>
    internal void setSpawnpointTeam(AITeam nt)
    {
        removeFromSpawnsList();

        team = nt;

        addToSpawnsList();
    }

    /// <summary>
    /// Picks a random entry without checking whether it is active.
    /// </summary>
    internal static SpawnPoint GetRandomSpawnPointObjForTeam(AITeam spawnTeam)
    {
        if (dict == null)
        {
            return null;
        }

        List<SpawnPoint> l;

        if (!dict.TryGetValue(spawnTeam, out l))
        {
            Debug.Log("Failed to find spawn for " + spawnTeam);
            return null;
        }

        if (l.Count == 0) { return null; }

        int randomStart = UnityEngine.Random.RandomRange(0, l.Count);

        return l[randomStart];
    }
}
