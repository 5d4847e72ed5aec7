/*
 * Tracks each live goal point with its team and picks a random active point for a given team.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalPoint : MonoBehaviour
{
	private void Awake()
	{
		GoalPoint.all.Add(this);
	}

	private void OnDestroy()
	{
		GoalPoint.all.Remove(this);
	}

	public static GoalPoint GetRandomGoalPointForTeam(AITeam t)
	{
		int num = UnityEngine.Random.RandomRange(0, GoalPoint.all.Count);
		for (int i = 0; i < GoalPoint.all.Count; i++)
		{
			// The scan starts at a random index and wraps, so each point is checked once; with 4
			// points and num 2 the order is 2, 3, 0, 1. The first active point of team t is
			// returned, or null if none.
			GoalPoint goalPoint = GoalPoint.all[(i + num) % GoalPoint.all.Count];
			if (goalPoint.team == t && goalPoint.gameObject.activeInHierarchy)
			{
				return goalPoint;
			}
		}
		return null;
	}

	public AITeam team;

	public static List<GoalPoint> all = new List<GoalPoint>();
}
