/*
 * Tracks each live random target in all from Awake to OnDestroy and picks one uniformly at random,
 * or null when none exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_RandomTarget : MonoBehaviour
{
	private void Awake()
	{
		AI_RandomTarget.all.Add(this);
	}

	private void OnDestroy()
	{
		AI_RandomTarget.all.Remove(this);
	}

	public static AI_RandomTarget getRandomRandomTarget()
	{
		if (AI_RandomTarget.all.Count == 0)
		{
			return null;
		}
		// Integer RandomRange excludes its max, so the index runs 0..Count-1.
		return AI_RandomTarget.all[UnityEngine.Random.RandomRange(0, AI_RandomTarget.all.Count)];
	}

	public static List<AI_RandomTarget> all = new List<AI_RandomTarget>();
}
