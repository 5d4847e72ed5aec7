/*
 * Drives a character's Animator from Character and CharacterInput state and layers aim offsets
 * onto the skeleton after animation. Update picks a base state and a torso state (unless automatic
 * animation is off), writes them as Animator bools, reports finished torso clips back to Character
 * and scales playback by the global game speed. LateUpdate then twists the spine, chest and neck
 * bones by pitch and per-pose yaw, and records the weapon muzzle pose. Start must find the bones
 * first; which bone names exist decides the skeleton type, and that type picks rotation axes and
 * helmet placement.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharacterAnimator : MonoBehaviour {
	private Transform bone_spine;
	private Transform bone_spine1;
	public Transform bone_head;
	private Transform bone_neck;
	private Animator an;
	private Character ch;
	private CharacterInput ci;
	private NetPlayer np;
	private float curHeadYaw;
	private CharacterType charType;
	public float pitchOff =0;
	public float yaw2=0;
	public bool useTuning=false;
	public float knukleHeadRotX=0;
	public float knukleHeadRotY=0;
	/// <summary>
	/// Assigning any value selects the Knubles type; Start only ever assigns true.
	/// </summary>
	private bool bKnubles {
		get { return this.charType == CharacterType.Knubles; }
		set { this.charType = CharacterType.Knubles; }
	}
	private bool bQueen {
		get { return this.charType == CharacterType.Queen; }
		set { this.charType = CharacterType.Queen; }
	}

	private CharacterState state;
	private CharacterTorsoState torsoState;
	private GameObject tag_helmet;
	public GameObject curHelmet;
	public float helmetHp;
	void Start () {
		this.an = this.GetComponent<Animator>();
		this.ch = this.GetComponent<Character>();
		this.ci = this.GetComponent<CharacterInput>();
		this.np = this.GetComponent<NetPlayer>();
		// Bones are searched by name anywhere under this transform, with the bb_male rig name
		// first and other rigs' names as fallbacks; a bone left null just skips its adjustment in
		// LateUpdate.
		this.bone_spine = this.transform.FindDeepChild("bb_male_Spine");
		if(this.bone_spine == null)
		{
			this.bone_spine = this.transform.FindDeepChild("Spine");		
		}
		
		// The chest lookup also fixes the skeleton type: a rig with Chest becomes Knubles, and if
		// Chest is also missing the type ends as Queen, so a rig with none of the three names is
		// treated as Queen.
		this.bone_spine1 = this.transform.FindDeepChild("bb_male_Spine1");
		if(this.bone_spine1 == null)
		{
			this.bone_spine1 = this.transform.FindDeepChild("Chest");
			this.bKnubles = true;
		}
		if(this.bone_spine1 == null)
		{
			this.bone_spine1 = this.transform.FindDeepChild("Chr_Spine1");
			this.bQueen = true;
		}

		this.bone_head = this.transform.FindDeepChild("bb_male_Head");
		if(this.bone_head == null)
		{
			this.bone_head = this.transform.FindDeepChild("Head");	
		}		
		if(this.bone_head == null)
		{
			this.bone_head = this.transform.FindDeepChild("Chr_Head");	
		}		
		
		this.bone_neck = this.transform.FindDeepChild("bb_male_Neck");
		if(this.bone_neck == null)
		{
			this.bone_neck = this.transform.FindDeepChild("Neck");	
		}
		
	}

 

	/// <summary>
	/// Fraction of the input pitch applied to the spine; with 0.31, a pitch of 30 degrees bends the
	/// spine 9.3 degrees before pose offsets.
	/// </summary>
	public float pitchDelta = 0.31f;


	private bool bAllowHeadLook= true;

	public bool bAutoAnimate = true;
	/// <summary>
	/// Zeroing curHeadYaw makes the head turn start from straight ahead when head look is switched
	/// back on.
	/// </summary>
	public void setBAllowHeadLook(bool b)
	{
		this.bAllowHeadLook =b;
		this.curHeadYaw = 0;
	}

	/// <summary>
	/// Chooses the torso layer state by priority: vehicle and sprint force Unarmed, then punch
	/// states, hand-to-hand, reload, throw, raise and lower, and finally aiming by weapon class. It
	/// also sets an.speed for the frame: 1 by default, 1.5 for reloads and weaponChangeAnimSpeed
	/// for raise and lower; Update multiplies that by the game speed.
	/// </summary>
	private CharacterTorsoState selectTorsoAnimState() 
	{
		this.an.speed = 1f;
		if(ch.currentVehicle)
			return CharacterTorsoState.Unarmed;
	
		if(this.ch.isSprinting())
			return CharacterTorsoState.Unarmed;

		if(ch.wpState == CharWeaponState.Melee)
			return CharacterTorsoState.MeleePunch;
		
		if(ch.wpState == CharWeaponState.MeleeMirrored)
			return CharacterTorsoState.MeleePunchMirrored;
		
	 
		// Melee weapons share the unarmed torso; movement under 0.1 on both axes counts as
		// standing, so sideMove 0.05 with forwardMove 0.08 gives Unarmed.
		if(ch.wpState == CharWeaponState.NoWeapon || this.ch.hasMeleeWeapon())
		{
			if(Math.Abs(ci.sideMove) < 0.1f && Math.Abs(ci.forwardMove) < 0.1f)
				return CharacterTorsoState.Unarmed;

			if(ch.team == AITeam.Zombies)
				return CharacterTorsoState.ScaryWalk;

			// default:
			return CharacterTorsoState.UnarmedRunForward;
		}
		else if(ch.wpState == CharWeaponState.Reload)
		{
			an.speed = 1.5f;
			if(this.ch.isUsingPistol())
				return CharacterTorsoState.PistolReload;
			else
				return CharacterTorsoState.RifleReload;
		}
		else if(ch.wpState == CharWeaponState.ThrowGrenade)
		{                                
			return CharacterTorsoState.Throw;
		}
		else if(ch.wpState == CharWeaponState.Raise)
		{                                
			an.speed = weaponChangeAnimSpeed;
			return CharacterTorsoState.RifleRaiseFromShoulderToLowerHold;
		}
		else  if(ch.wpState == CharWeaponState.Lower)
		{
			an.speed = weaponChangeAnimSpeed;
			return CharacterTorsoState.RiflePutBackToShoulderFromLower;
		}
		else
		{
			// A weapon class other than pistol or rifle falls through to Unarmed.
			if(this.ch.curWeapon.weaponClass == WeaponClass.Pistol)
			{
				if(ci.bAim)
					return CharacterTorsoState.PistolAim;
				else
					return CharacterTorsoState.PistolAim;
			}
			else if(this.ch.curWeapon.weaponClass == WeaponClass.Rifle)
			{
				if(ci.bAim)
					return CharacterTorsoState.RifleAim;
				else
					return CharacterTorsoState.RifleAim;
			}
		}
		return CharacterTorsoState.Unarmed;
	}
	/// <summary>
	/// Chooses the base layer state by priority: vehicle seat, airborne, moving (sprint, then
	/// crouched or standing with strafing), crouch idle, idle. Strafe clips need a sideMove
	/// magnitude above minSideMoveToUseStrafeAnim; at 0.5, crouch-moving with sideMove 0.6 gives
	/// CrouchStrafeRight while 0.4 gives UnarmedCrouchForward.
	/// </summary>
	private CharacterState selectAnimState()
	{
		if(ch.currentVehicle)
			return CharacterState.SittingIdle;

		if(!ch.bOnGround)
			return CharacterState.InAir;
		if(ch.hasVelocity())
		{
			if(this.ch.isSprinting())
				return CharacterState.SprintForward;
			
			if(ch.bCrouch)
			{
				if(ci.sideMove > minSideMoveToUseStrafeAnim)
				{
					return CharacterState.CrouchStrafeRight;	
				}
				
				if(ci.sideMove < -minSideMoveToUseStrafeAnim)
				{
					return CharacterState.CrouchStrafeLeft;	
				}
				return CharacterState.UnarmedCrouchForward;
			}
			else
			{
				if(ci.sideMove > minSideMoveToUseStrafeAnim)
				{
					return CharacterState.PistolStrafeRight;	
				}
				
				if(ci.sideMove < -minSideMoveToUseStrafeAnim)
				{
					return CharacterState.PistolStrafeLeft;	
				}
				return CharacterState.UnarmedRunForward;

			}
		}
		 
		if(ch.bCrouch)
		{
			return CharacterState.UnarmedCrouchIdle;
		}
		 
		 return CharacterState.UnarmedIdle;		
	}

	/// <summary>
	/// Shared by all instances: playback speed for raise and lower clips, and the sideMove
	/// magnitude needed for strafe clips.
	/// </summary>
	public static float weaponChangeAnimSpeed=2.0f;
	public static float minSideMoveToUseStrafeAnim = 0.5f;
	/// <summary>
	/// Looks NetPlayer up again so the cached reference matches the component present after
	/// respawn.
	/// </summary>
	public void onRespawn()
	{
		this.np = this.GetComponent<NetPlayer>();
	}
	/// <summary>
	/// Wraps degrees into 0 to 360: -30 % 360 is -30, plus 360 gives 330; 370 gives 10.
	/// </summary>
	private float NormalizeAngle(float degrees)
    {
        degrees %= 360;
        if (degrees < 0)
        {
            degrees += 360;
        }
        return degrees;
    }

    public float knukleHeadRotZ = 5f;

	/// <summary>
	/// Runs after animation has posed the bones, so the Rotate calls add offsets on top of this
	/// frame's pose. Layer 1 (torso) and layer 0 (base) state names choose a yaw and a pitch
	/// offset; a later match overrides an earlier one.
	/// </summary>
	private void  LateUpdate () {
		float yaw2 = 0;
		// Worked example: standing in RifleAim with pitch 30 gives pitchOff2 = 9.3 + (-5) = 4.3
		// and yaw2 = -25.
		float pitchOff2 = ci.pitch * this.pitchDelta;
		float pitchOff3 = 0;
		AnimatorStateInfo inf = this.an.GetCurrentAnimatorStateInfo(0);
		AnimatorStateInfo inf2 = this.an.GetCurrentAnimatorStateInfo(1);

		if(inf2.IsName("MeleePunch"))
		{
			if(this.ch.bCrouch)
			{
				yaw2 = 5;
			}
			else
			{
				yaw2 = -25f;
			}
		}

		if(inf2.IsName("MeleePunchMirrored"))
		{
			if(this.ch.bCrouch)
			{
				yaw2 = 40;
			}
			else
			{
				yaw2= 25;
			}
		}
		
		
		if(inf2.IsName("RifleAim"))
		{
			if(this.ch.bCrouch)
			{
				if(inf.IsName("CrouchStrafeLeft"))
				{
					yaw2 = -20;
					pitchOff3 = -5;
				}else				
				if(inf.IsName("CrouchStrafeRight"))
				{
					yaw2 = -20;
				}else				
				if(inf.IsName("Crouch_Walk_Forward"))
				{
					yaw2 = -5;
					pitchOff3 = -10;
				}
				else
				{
					yaw2 = 5;
					pitchOff3 = -20;
				}
			}
			else
			{
				yaw2 = -25;
				pitchOff3 = -5f;
			}
		}
		
		if(inf2.IsName("PistolAim"))
		{
			if(this.ch.bCrouch)
			{
				if(inf.IsName("CrouchStrafeLeft"))	
				{
					yaw2 = -20;
				}else				
				if(inf.IsName("CrouchStrafeRight"))
				{
					yaw2 = -25;
					pitchOff3 =5;
				}
				else if(inf.IsName("Crouch_Walk_Forward"))
				{
					yaw2 = -5;
					pitchOff3 = -5;
				}
				else
				{
					pitchOff3 = -15f;
				}
			}
			else
			{
				pitchOff3 =-5;
				yaw2= -25;
			}
		}

		// With useTuning, the public pitchOff and yaw2 fields replace the pose offsets; the local
		// yaw2 shadows the field, so the field is read through this.
		if(this.useTuning)
		{
			pitchOff2+= this.pitchOff;
			yaw2 = this.yaw2;
		}
		else
		{
			pitchOff2+= pitchOff3;
			yaw2 = yaw2; 
		}

		// Rigs use different bone axes: Knubles takes yaw on X and pitch on Y, the others yaw on Y
		// and pitch on Z.
		if (bone_spine != null) {
			if(this.bKnubles)
			{
				bone_spine.transform.Rotate(yaw2,pitchOff2,0);			
			}	
			else
			{
				bone_spine.transform.Rotate(0,yaw2,pitchOff2);			
			}
		}
		
  
		// The Knubles chest gets no offset; Queen takes pitch on X with mirrored yaw, and other
		// rigs get the spine's rotation again, so the bend is applied twice down the back.
		if ( this.bone_spine1 != null ) 
		{
			if(bKnubles)
			{
			}
			else 
		    if(this.bQueen)
			{
				this.bone_spine1.transform.Rotate(pitchOff2,-yaw2,0);		
			}
			else
			{
				this.bone_spine1.transform.Rotate(0,yaw2,pitchOff2);		
			}
		}

	
		
		// The target is the character yaw measured against the reversed camera yaw, wrapped once
		// above 180 and clamped to ±45 degrees; yaw 90 with camYaw 180 gives 90, clamped to 45.
		if ( this.bone_neck != null && this.bAllowHeadLook) {
            // Calculate the angle difference.
            float angle =  (ci.yaw- (ci.camYaw-180));
            if (angle > 180) angle -= 360;

            // Set constraints for minimum and maximum degrees from the front.
            float maxFrontAngle = 45f;

            // Clamp the angle between the constraints.
            if (angle > maxFrontAngle) 
                angle = maxFrontAngle;
            else if (angle < -maxFrontAngle) 
                angle = -maxFrontAngle;

	
			float speed = 180;
            // Turns curHeadYaw toward the target at 180 degrees per second: at 60 frames per
            // second that is 3 degrees a frame, so 15 frames from 0 to 45.
            curHeadYaw = Mathf.MoveTowardsAngle(curHeadYaw, angle, Time.deltaTime*speed);
			
			// Only the Knubles rig rotates the neck; other rigs track curHeadYaw without applying
			// it.
			if(this.bKnubles)
			{
				bone_neck.transform.Rotate(curHeadYaw + knukleHeadRotX, knukleHeadRotY, knukleHeadRotZ);
			}


		}

		// Saves the muzzle's world pose after the bone offsets into a FixedMuzzlePosition on the
		// muzzle, adding that component the first time.
		if( ( ch != null ) && (ch.curWeaponMuzzle!=null) ) 
		{
			FixedMuzzlePosition f = ch.curWeaponMuzzle.GetComponent<FixedMuzzlePosition>();
			if(f == null)
			{
				f = ch.curWeaponMuzzle.gameObject.AddComponent<FixedMuzzlePosition>();
			}
			f.savedPosition = ch.curWeaponMuzzle.position;
			f.savedRotation = ch.curWeaponMuzzle.rotation;
			f.savedRight = ch.curWeaponMuzzle.right;
		}

	}

	/// <summary>
	/// Swaps the worn helmet for one of helmetType; None only removes it. A tag_helmet anchor is
	/// made once under the head bone with a per-rig scale, offset and rotation, and each new helmet
	/// sits at the anchor's origin with unit scale.
	/// </summary>
	public void setHelmet(ItemType helmetType)
	{
		if(this.tag_helmet == null)
		{
			this.tag_helmet = new GameObject("tag_helmet");
			this.tag_helmet.transform.SetParent(this.bone_head,false);
			if(this.bKnubles)
			{
				this.tag_helmet.transform.localScale = new Vector3(7,5,5);
				this.tag_helmet.transform.localPosition = new Vector3(-0.8f,0,0);
				this.tag_helmet.transform.localEulerAngles = new Vector3(0,0,90);
			}else
			if(this.bQueen)
			{
				this.tag_helmet.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
				this.tag_helmet.transform.localPosition = new Vector3(0,0.22f,0);
				this.tag_helmet.transform.localEulerAngles = new Vector3(0,0,0);
			}
			else
			{
				// default
				
				this.tag_helmet.transform.localScale = new Vector3(80,80,80);
				this.tag_helmet.transform.localPosition = new Vector3(9.4f,-9.7f,0.4f);
				this.tag_helmet.transform.localEulerAngles = new Vector3(51.657f,-95.86401f,-184.803f);
				
			}
		}
		
		// Asking for the type already worn does nothing; the check needs an ItemPickup on the
		// helmet, so a helmet without one is always replaced.
		if( this.curHelmet!=null) 
		{
			ItemPickup current_helmet_item_pickup = curHelmet.GetComponent<ItemPickup>();
			if(current_helmet_item_pickup != null &&
			  current_helmet_item_pickup.itemType == helmetType)
			{
				return;
			}
			
			if(this.ch.addons != null)
			{
				this.ch.addons.setupPlayerAddons();
			}
			
			// Detached before Destroy, which Unity completes only at the end of the frame, so the
			// old helmet leaves the head at once.
			this.curHelmet.transform.SetParent(null);
						
			Destroy(this.curHelmet);
			this.curHelmet = null;
		}
		
		
		
		if(helmetType == ItemType.None)
			return;


		if(this.ch.addons != null)
		{
			this.ch.addons.clearHelmetAddon();
		}

		// A null result leaves no helmet; otherwise its colliders are turned off and helmetHp
		// resets to 100.
		this.curHelmet = ItemManager.Singleton.instanceHelmetForId(helmetType);
		
		
		if(this.curHelmet != null)
		{
			foreach(Collider c in this.curHelmet.GetComponentsInChildren<Collider>()){
				c.enabled = false;
			}
			
			this.curHelmet.transform.SetParent(this.tag_helmet.transform, false);
			this.curHelmet.transform.localScale = Vector3.one;
			this.curHelmet.transform.localPosition = Vector3.zero;
			this.curHelmet.transform.localEulerAngles = new Vector3(0,0,0);
			this.helmetHp = 100;
		}
	}
	
	
	/// <summary>
	/// Stops Update from choosing states, so they come only from setAnimation and
	/// setTorsoAnimation, and an.speed becomes 1 times the game speed.
	/// </summary>
	public void enableAnimationOverride()
	{
		this.bAutoAnimate = false;
	}

	/// <summary>
	/// Only SittingIdle and UnarmedIdle map to Animator state names; every other state gives an
	/// empty string.
	/// </summary>
	public string findStateNameForAnim(CharacterState s)
	{
		if(s == CharacterState.SittingIdle)
		{
			return "Sitting";
		}
		else if(s == CharacterState.UnarmedIdle)
		{
			return "Idle_Unarmed";
		}
		return string.Empty;
	}
	/// <summary>
	/// Stores the base state for Update to write out; bNoLerp also jumps straight to the named
	/// Animator state. With no known name it logs and returns, but the stored state stays. While
	/// bAutoAnimate is on, Update overwrites the state next frame.
	/// </summary>
	public void setAnimation(CharacterState anim,bool bNoLerp=false)
	{
		this.state = anim;
		
		if(bNoLerp)
		{
			string s = this.findStateNameForAnim(anim);
			if(s.Length == 0)
			{
				Core.DebugLog("State not found for anim "+anim.ToString());
				return;
			}
			else
			{
				this.an.Play(s);
			}
		}
	}
	public void setTorsoAnimation(CharacterTorsoState an)
	{
		this.torsoState = an;
	}
	/// <summary>
	/// State bools are written every frame, whether chosen here or set by override. A completion
	/// callback fires once a layer 1 clip's normalizedTime passes 1, after one full play, and again
	/// on each Update until the torso state changes.
	/// </summary>
	void Update () {
		if(this.bAutoAnimate)
		{
			this.state = this.selectAnimState();       
			this.torsoState = this.selectTorsoAnimState();
		}

		this.setStateVars(this.state);
		this.setTorsoStateVars(this.torsoState);

		if(this.bAutoAnimate)
		{
			AnimatorStateInfo inf = an.GetCurrentAnimatorStateInfo(1);
			if(inf.IsName("RifleRaiseFromShoulderToLower"))
			{
				if(inf.normalizedTime > 1.0f)
					this.ch.onWeaponRaiseFinished();
			}

			if(inf.IsName("RiflePutBackToShoulderFromLower"))
			{
				if(inf.normalizedTime > 1.0f){
					this.ch.onWeaponPutawayFinished();
				}
			}

			if(inf.IsName("Throw"))
			{
				if(inf.normalizedTime > 1.0f)
				{
					this.ch.onThrowAnimDone();
				}
			}

			if(inf.IsName("PistolReload"))
			{
			 
				if(inf.normalizedTime > 1.0f)
				{
					this.ch.onWeaponReloadFinished();
				}
			}
			if(inf.IsName("RifleReload"))
			{
			 
				if(inf.normalizedTime > 1.0f)
				{
					this.ch.onWeaponReloadFinished();
				}
			}

			if(inf.IsName("MeleePunch"))
			{
				if(inf.normalizedTime > 1.0f)
				{
					this.ch.onMeleePunchFinished();
				}
			}
			
			
			if(inf.IsName("MeleePunchMirrored"))
			{
				if(inf.normalizedTime > 1.0f)
				{
					this.ch.onMeleePunchMirroredFinished();
				}
			}
		}

		// In auto mode selectTorsoAnimState has just set an.speed, so the product does not
		// compound: a reload at game speed 0.5 plays at 1.5 × 0.5 = 0.75.
		an.speed = (this.bAutoAnimate ? an.speed : 1f) * System_Main.gameSpeed;
	}

	/// <summary>
	/// One bool per torso state, true only for s, so at most one is true at a time; the strings are
	/// Animator parameter names.
	/// </summary>
	private void setTorsoStateVars(CharacterTorsoState s)
	{

		an.SetBool("bTorsoUnarmed",s==CharacterTorsoState.Unarmed);
		
		an.SetBool("bTorsoRifleIdle",s==CharacterTorsoState.RifleIdle);
		an.SetBool("bTorsoRifleAim",s==CharacterTorsoState.RifleAim);
		an.SetBool("bTorsoRifleReload",s==CharacterTorsoState.RifleReload);
		an.SetBool("bTorsoRifleRaiseFromShoulderToLower",s==CharacterTorsoState.RifleRaiseFromShoulderToLowerHold);
		an.SetBool("bTorsoRiflePutBackToShoulderFromLower",s==CharacterTorsoState.RiflePutBackToShoulderFromLower);
		
		an.SetBool("bTorsoPistolIdle",s==CharacterTorsoState.PistolIdle);
		an.SetBool("bTorsoPistolAim",s==CharacterTorsoState.PistolAim);
		an.SetBool("bTorsoPistolReload",s==CharacterTorsoState.PistolReload);
		an.SetBool("bTorsoThrow",s==CharacterTorsoState.Throw);
		an.SetBool("bTorsoMeleePunch",s==CharacterTorsoState.MeleePunch);
		an.SetBool("bTorsoMeleePunchMirrored",s==CharacterTorsoState.MeleePunchMirrored);
		an.SetBool("bTorsoUnarmedRunForward",s==CharacterTorsoState.UnarmedRunForward);
		
		an.SetBool("bTorsoScaryWalk",s==CharacterTorsoState.ScaryWalk);
		
		
	}
	/// <summary>
	/// Same one-true-at-a-time scheme for the base layer states.
	/// </summary>
	private void setStateVars(CharacterState s)
	{
		an.SetBool("bUnarmedIdle",s==CharacterState.UnarmedIdle);
		an.SetBool("bUnarmedCrouchIdle",s==CharacterState.UnarmedCrouchIdle);
		an.SetBool("bUnarmedRunForward",s==CharacterState.UnarmedRunForward);
		an.SetBool("bInAir",s==CharacterState.InAir);
		an.SetBool("bCrouchWalkForward",s==CharacterState.UnarmedCrouchForward);
		an.SetBool("bPistolStrafeRight",s==CharacterState.PistolStrafeRight);
		an.SetBool("bPistolStrafeLeft",s==CharacterState.PistolStrafeLeft);
		an.SetBool("bCrouchStrafeLeft",s==CharacterState.CrouchStrafeLeft);
		an.SetBool("bCrouchStrafeRight",s==CharacterState.CrouchStrafeRight);
		an.SetBool("bSprintForward",s==CharacterState.SprintForward);
		an.SetBool("bSittingIdle",s==CharacterState.SittingIdle);
	}
}
