using UnityEngine;

// the map's air drop areas, in the order the TankAttack flags are captured
public class AirDropSpawnAreaManager : MonoBehaviour {
    public static AirDropSpawnAreaManager singleton;

    public BoxCollider[] spawnAreas;

    void Awake() {
        singleton = this;
    }

    void OnDestroy() {
        singleton = null;
    }
}
