/*
 * Holds the scene's start enemy count, reachable through Singleton while the object lives.
 */
using UnityEngine;

public class PerArenaConfig : MonoBehaviour {
	public static PerArenaConfig Singleton;

	public int startEnemyCount = 0;

	void Awake() {
		Singleton = this;
	}

	void OnDestroy() {
		Singleton = null;
	}
}
