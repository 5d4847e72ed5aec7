using UnityEngine;

// renders objects once with its own (disabled) camera so their meshes and textures reach the GPU before play
public class AssetGPULoader : MonoBehaviour {
    private Camera cam;

    void Awake() {
        cam = gameObject.AddComponent<Camera>();
        cam.enabled = false;
    }

    public void PreLoadObject(GameObject go) {
        Bounds b = go.GetComponent<Renderer>().bounds;
        transform.position = b.center - transform.forward * (b.max - b.min).magnitude;
        cam.Render();
    }
}
