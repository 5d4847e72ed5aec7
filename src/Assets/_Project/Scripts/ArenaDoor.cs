/*
 * A door counts as closed while its wave is spent, and startArenaSpawn opens it again. Update then
 * spawns each AI at the door's position with a random weapon of the wave's class.
 */
using UnityEngine;
using System.Collections.Generic;

// an arena gate: while open it lets out its wave, one AI each spawnInterval
public class ArenaDoor : MonoBehaviour {
	public static List<ArenaDoor> all = new List<ArenaDoor>();

	public float spawnInterval = 1.0f;

	private int leftToSpawn = 0;
	private AITeam spawnTeam = AITeam.None;
	private WeaponClass spawnWeaponClass;
	private float spawnTimer = 0.0f;

	void Awake() {
		all.Add(this);
	}

	void OnDestroy() {
		all.Remove(this);
	}

	public static List<ArenaDoor> getClosedArenaDoors() {
		List<ArenaDoor> res = new List<ArenaDoor>();
		for(int i=0; i<all.Count; i++) {
			if(all[i].leftToSpawn <= 0) {
				res.Add(all[i]);
			}
		}
		return res;
	}

	public void startArenaSpawn(AITeam team, int count, WeaponClass wc) {
		spawnTeam = team;
		leftToSpawn = count;
		spawnWeaponClass = wc;
		// The timer resets to 0 so the first AI comes on the next Update and then one per
		// spawnInterval; count 3 with interval 1 gives AIs at about 0, 1 and 2 s.
		spawnTimer = 0.0f;
	}

	void Update() {
		if(leftToSpawn <= 0) {
			return;
		}
		// Game time scaled by System_Main.gameSpeed, so a speed of 0 holds the wave.
		spawnTimer -= Time.deltaTime * System_Main.gameSpeed;
		if(spawnTimer > 0.0f) {
			return;
		}
		spawnTimer = spawnInterval;
		leftToSpawn--;
		System_AI.aiMgr.spawnAI(transform.position, spawnTeam, WeaponManager.getRandomItemOfClass(spawnWeaponClass));
	}
}
