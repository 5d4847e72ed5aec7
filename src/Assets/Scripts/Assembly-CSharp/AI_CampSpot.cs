/*
 * Keeps each live camp spot in allCampSpots from Awake to OnDestroy; owner, bTeamSpecific and team
 * are held for other code to read.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_CampSpot : MonoBehaviour
{
	private void Awake()
	{
		AI_CampSpot.allCampSpots.Add(this);
	}

	private void OnDestroy()
	{
		AI_CampSpot.allCampSpots.Remove(this);
	}

	public CharacterAI owner;

	public bool bTeamSpecific;

	public AITeam team;

	public static List<AI_CampSpot> allCampSpots = new List<AI_CampSpot>();
}
