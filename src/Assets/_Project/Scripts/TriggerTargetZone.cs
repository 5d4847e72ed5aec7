/*
 * Zones register in all, and a zone is marked once a Reds player enters it. The static counters
 * work like FlagOneTimeCapture's, so areAllTriggered is also true when there are no zones.
 */
using UnityEngine;
using System.Collections.Generic;

// a bunker of DefendBeach: captured for good when the attacking player (Reds) enters its trigger (layer 13)
public class TriggerTargetZone : MonoBehaviour {
	public static List<TriggerTargetZone> all = new List<TriggerTargetZone>();

	private bool bTriggered = false;

	void Awake() {
		all.Add(this);
	}

	void OnDestroy() {
		all.Remove(this);
	}

	/// <summary>
	/// Other teams leave the zone as it is; once set, the mark is never cleared.
	/// </summary>
	public void onPlayerEntered(PlayerCharacter pc) {
		if(pc.ch.team == AITeam.Reds) {
			bTriggered = true;
		}
	}

	public static bool isThereAnyTrigger() {
		return all.Count > 0;
	}

	public static int getTotalCounter() {
		return all.Count;
	}

	public static int getTriggeredCount() {
		int res = 0;
		for(int i=0; i<all.Count; i++) {
			if(all[i].bTriggered) {
				res++;
			}
		}
		return res;
	}

	public static bool areAllTriggered() {
		return getTriggeredCount() == getTotalCounter();
	}
}
