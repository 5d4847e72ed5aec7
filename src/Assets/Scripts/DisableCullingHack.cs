/*
 * Before every cull, swaps the camera's culling matrix for a vast orthographic box, and restores
 * the default matrix when disabled.
 */
using UnityEngine;
 
//Throw this on your camera to disable frustum culling.
[RequireComponent(typeof(Camera))]
public class DisableCullingHack : MonoBehaviour
{
    private Camera cam;
    void Awake()
    {
        this.cam = GetComponent<Camera>();
    }
    private void OnPreCull()
    {
        Matrix4x4 projection = Matrix4x4.Ortho(-99999, 99999, -99999, 99999, 0.001f, 99999);
        // Shifts the box back by half its depth so that objects behind the camera also fall inside
        // it.
        Matrix4x4 lookAt = Matrix4x4.TRS(Vector3.forward * -99999 / 2f, Quaternion.identity, Vector3.one);
        cam.cullingMatrix = projection * lookAt * cam.worldToCameraMatrix;
    }
    private void OnDisable()
    {
        cam.ResetCullingMatrix();
    }
}
