/*
 * Game-group system that loads the zone scene and answers zone queries through static methods. The
 * scene's GameZone registers itself in gameZone, and both queries read that object's position and
 * radius.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_GameZone : ISystem
{
    public static System_GameZone singleton;
    public static GameZone gameZone;

    public System_GameZone()
	{
	}

	public override void Load()
	{
		base.Load();
		singleton = this;
        Core.LoadScene("Additive_GameZone", LoadSceneMode.Additive);
	}
	
	public override void Unload()
	{
		base.Unload();
        Core.UnloadScene("Additive_GameZone"); 
		singleton = null;
	}

    /// <summary>
    /// Distance is measured on the xz plane only, so height never counts, and the method returns
    /// false when the system is not loaded. Example: with the zone at (657, 0, 485) and radius
    /// 1000, a point at (1257, 50, 1285) is exactly 1000 away and counts as inside. With
    /// radiusScale 0.5 the same point is outside.
    /// </summary>
    internal static bool isWithinGameZone(Vector3 position, float radiusScale = 1.0f)
    {
        if (singleton == null)
            return false;

        // Get distance on xz plane
        var diff = position - gameZone.gameObject.transform.position;
        diff.y = 0;
        var mag = diff.magnitude;
        if (mag > gameZone.radius * radiusScale)
        {
            return false;
        }
        return true;
    }

    internal static Vector3 getRandomPointWithinZone(float radiusScale = 1.0f)
    {
        // With no zone loaded, the method returns a random point with integer coordinates from
        // -1000 to 999 on each axis.
        if (singleton == null || gameZone == null)
            return new Vector3(UnityEngine.Random.RandomRange(-1000, 1000), UnityEngine.Random.RandomRange(-1000, 1000), UnityEngine.Random.RandomRange(-1000, 1000));

        if (AI_RandomTarget.all != null)
        {
            // Targets are checked from a random index, wrapping around, and the first one inside
            // the scaled zone wins. With 5 targets and offset 3, the order is 3, 4, 0, 1, 2.
            var startOffset = UnityEngine.Random.RandomRange(0, AI_RandomTarget.all.Count);
            for (int j = 0; j < AI_RandomTarget.all.Count; j++)
            {
                int i = (j + startOffset) % AI_RandomTarget.all.Count;
                var rndTarget = AI_RandomTarget.all[i];
                if (!isWithinGameZone(rndTarget.transform.position, radiusScale))
                    continue;
                return rndTarget.transform.position;
            }
        }

        // If no target qualifies, the method takes a uniform point inside the scaled circle, at
        // the height of the zone's center.
        var r = UnityEngine.Random.insideUnitCircle;
        Vector3 position = gameZone.gameObject.transform.position + new Vector3(r.x * gameZone.radius * radiusScale, 0, r.y * gameZone.radius * radiusScale);
        return position;
    }

    public static SystemGroup __group = SystemGroup.Game;
}
