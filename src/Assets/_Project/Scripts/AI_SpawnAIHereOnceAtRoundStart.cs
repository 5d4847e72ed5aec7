/*
 * executeSpawn spawns one AI of team, with wantedWeapon, at this object's position.
 */
using UnityEngine;

public class AI_SpawnAIHereOnceAtRoundStart : MonoBehaviour {
	public AITeam team = AITeam.None;
	public ItemType wantedWeapon = ItemType.None;

	public void executeSpawn() {
		System_AI.aiMgr.spawnAI(transform.position, team, wantedWeapon);
	}
}
