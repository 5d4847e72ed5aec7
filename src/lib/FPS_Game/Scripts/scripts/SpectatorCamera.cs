/*
 * Free-fly spectator camera: mouse-look yaw and pitch plus CharacterController movement from the
 * shared input actions, registered as a static singleton while it exists.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class SpectatorCamera : MonoBehaviour
{
    
    void Start() {
        // The controller is added at runtime, so collision-aware Move works without a prefab
        // setup; OnDestroy disables and removes it.
        cc = this.gameObject.AddComponent<CharacterController>();
        this.camYaw = this.transform.eulerAngles.y;
        this.camPitch = this.transform.eulerAngles.x;
        Singleton = this;
    }

    void OnDestroy() {
        if(cc != null) {
            cc.enabled = false;
            Destroy(cc);
        }
        Singleton = null;
    }

    public static SpectatorCamera Singleton;

    /// <summary>
    /// True only while an instance exists and its component is enabled.
    /// </summary>
    public static bool isSpectatorModeActive()  {
        if(Singleton == null) {
            return false;
        }
        if(Singleton.enabled == false) {
            return false;
        }
        return true;
    }

    float camYaw;
    float camPitch;
    public CharacterInput inp;
    CharacterController cc;

    // Update is called once per frame
    void Update () {

        // Look and move input is ignored while any GUI captures input.
        if(System_InputController.singleton != null && System_InputController.singleton.isAnyGUIBlockingInput()) {
            return;
        }

        float strafe =  System_InputController.actionMoveX.value;
        float forward = System_InputController.actionMoveY.value; 

        this.camYaw += System_InputController.lookX.value;
        this.camPitch -= System_InputController.lookY.value;
        
        // eulerAngles.x reports 0 to 360, so 350 becomes -10 here before clamping; otherwise
        // looking slightly up would clamp to +70.
        if(this.camPitch > 180.0f ) {
            this.camPitch -= 360.0f;
        }

        if(this.camPitch < -180.0f) {
            this.camPitch += 360;
        }
        float limit = 70.0f;
        

        // Pitch is kept within ±70 degrees.
        if(this.camPitch > limit) {
            this.camPitch = limit;
        }

        if(this.camPitch < -limit) {    
            this.camPitch = -limit;
        }

        this.transform.eulerAngles = new Vector3(this.camPitch, this.camYaw, 0);



        Vector3 fixedMove = this.transform.forward * forward + this.transform.right * strafe;
        // Normalizing makes any nonzero input full speed: a strafe of 0.3 still moves 10 units per
        // second; zero input stays zero.
        fixedMove.Normalize();

        float scalar = 10; 
        float d = Time.deltaTime * scalar;
        fixedMove *= d;
        cc.Move(fixedMove);

    }


}
