/*
 * Flags register in all; Update checks each uncaptured flag every frame and marks it captured for
 * good. The static counters report captured and total flags.
 */
using UnityEngine;
using System.Collections.Generic;

// a TankAttack flag: captured for good once a living character of the player's team comes within captureRadius
public class FlagOneTimeCapture : MonoBehaviour {
	public static List<FlagOneTimeCapture> all = new List<FlagOneTimeCapture>();

	public float captureRadius = 5.0f;

	private bool bCaptured = false;

	void Awake() {
		all.Add(this);
	}

	void OnDestroy() {
		all.Remove(this);
	}

	void Update() {
		if(bCaptured) {
			return;
		}
		if(Character.isAnyCharWithinRange(AIManager.playerTeam, transform.position, captureRadius)) {
			bCaptured = true;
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
			if(all[i].bCaptured) {
				res++;
			}
		}
		return res;
	}

	/// <summary>
	/// With no flags 0 equals 0, so this returns true; isThereAnyTrigger tells that case apart.
	/// </summary>
	public static bool areAllTriggered() {
		return getTriggeredCount() == getTotalCounter();
	}
}
