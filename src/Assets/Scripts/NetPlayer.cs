using UnityEngine;

/// <summary>
/// Remote player driven by server-set targets (tg*). Update eases the transform and the
/// CharacterInput toward them each frame.
/// </summary>
public class NetPlayer : MonoBehaviour {
    public int playerID;    //for "new client has spawned i need to create this one" evnt
    public GameObject go;
    public CharacterInput inp;
    public Character ch;

    public Vector3 tgPos;   //server sets position
    public float tgYaw;     //yaw
    public float tgPitch;   //pitch
    public Vector3 angles;  //angles which are interpolated to the above
    public int tgWeapon;

    public Vector3 lastMoveDelta;

    public byte tgFlags;

    public bool bMarkedForDelete;
    public void Clear() {
        Object.Destroy( go );
        go = null;
        inp = null;
        ch = null;
    }

    public void Update() {
        // lets interpolate movement ? 
        if(ch.health <= 0) {
            return;
        }

        float av_speed;
        float insharity = 0.95f;        //or else our legs will be in the air, since we're just a ice skating prick
        
        inp.bSprint = ( ( tgFlags & (int)PlayerFlags.PF_Sprinting ) != 0 );

        if( inp.bSprint ) {
            av_speed = ch.sprintSpeed*insharity;
        } else {
            av_speed = ch.runSpeed*insharity;
        }
        
        float yawSpeed = 720.0f; // rotating the body is 4 times faster than the head
        float pitchSpeed = 180.0f;

        float dist = Vector3.Distance( transform.position, tgPos );

        // More than 5 units away it jumps straight to the target, leaving nothing for MoveTowards
        // to walk.
        if( dist > 5f ) {
            Core.DebugLog( " fast position snap!" );
            transform.position = tgPos;
        }

        // The step is capped at speed*deltaTime. With runSpeed 6 at 60 fps: 6*0.95/60 ≈ 0.095 per
        // frame.
        Vector3 newPos = Vector3.MoveTowards( transform.position, tgPos, Time.deltaTime * av_speed );
        // This points from the new position back to the old one. It is zero once at the target,
        // since Unity normalizes a zero vector to zero.
        lastMoveDelta = transform.position - newPos;
        lastMoveDelta.Normalize();
        transform.position = newPos;

        angles.y = Mathf.MoveTowardsAngle( angles.y, tgYaw, yawSpeed * Time.deltaTime );
        inp.pitch = Mathf.MoveTowardsAngle( inp.pitch, tgPitch, pitchSpeed * Time.deltaTime );

        inp.camYaw = inp.yaw;
        transform.eulerAngles = angles;

        inp.yaw = angles.y;
        

        ch.bCrouch = ( ( tgFlags & (int)PlayerFlags.PF_Crouched ) != 0 );
        inp.bAim = ( ( tgFlags & (int)PlayerFlags.PF_Aiming ) != 0 );
        inp.bAttack = ( ( tgFlags & (int)PlayerFlags.PF_Attack ) != 0 );

        bool bReload = ( ( tgFlags & (int)PlayerFlags.PF_Reloading ) != 0 );
        // Reload only starts from Idle, so a flag that stays set over several updates does not
        // restart it.
        if( bReload && ch.wpState == CharWeaponState.Idle ) {
            ch.startReload();
        }

        if( !ch.isSwitchingWeapon() && ch.getCurWeaponID() != tgWeapon ) {
            //switch weapon to..
            Weapon w = WeaponManager.Singleton.instanceWeaponForId( tgWeapon );
            ch.setNextWeapon( w );
        }

    }
}
