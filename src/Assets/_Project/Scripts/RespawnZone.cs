/*
 * Zones register in all. The picker returns the position of the active zone whose nearest
 * character is farthest in squared XZ distance, or Vector3.zero when no zone is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class RespawnZone : MonoBehaviour {
	public static List<RespawnZone> all = new List<RespawnZone>();

	void Awake() {
		all.Add(this);
	}

	void OnDestroy() {
		all.Remove(this);
	}

	// the zone farthest (on the ground plane) from the characters, random among equals
	public static Vector3 getRandomSpawnPoint_FarFromOthers() {
		if(all.Count == 0) {
			return Vector3.zero;
		}
		// A random start index makes ties go to a random zone, since only a strictly larger
		// distance replaces best.
		int randomStart = Random.RandomRange(0, all.Count);
		RespawnZone best = null;
		// Starting at -1 lets the first active zone be taken even at distance 0.
		float bestSQD = -1.0f;
		for(int i=0; i<all.Count; i++) {
			RespawnZone z = all[(i + randomStart) % all.Count];
			if(!z.gameObject.activeInHierarchy) {
				continue;
			}
			float sqd = Character.findMinDistXZSQUAREToAnyChar(z.transform.position);
			if(sqd > bestSQD) {
				bestSQD = sqd;
				best = z;
			}
		}
		if(best == null) {
			return Vector3.zero;
		}
		return best.transform.position;
	}
}
