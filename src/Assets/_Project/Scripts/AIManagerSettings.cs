using UnityEngine;

// placed on a map whose scene must have no AI
public class AIManagerSettings : MonoBehaviour {
	public static bool bNeverSpawnAIs = false;

	public bool neverSpawnAIs = true;

	void Awake() {
		bNeverSpawnAIs = neverSpawnAIs;
	}

	void OnDestroy() {
		bNeverSpawnAIs = false;
	}
}
