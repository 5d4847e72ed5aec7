/*
 * Drives one game character, player or AI, and keeps a static registry of every character that
 * class-wide queries scan for counts, distances and melee targets. Each frame, Update ticks health
 * regeneration and power-up timers and turns the attack button into firing, grenade or punch
 * actions through the wpState machine. It also applies out-of-zone and fall damage and moves the
 * CharacterController on foot, in flight or under a parachute. Every hit goes through
 * applyDamage_offline, which filters it by team, game mode and difficulty, then lowers health,
 * turns the victim into a zombie, or kills it, after which Update switches to ragdoll mode. Weapon
 * swaps, throws, punches and reloads are split between timers started with Invoke by method name
 * and animation callbacks that move wpState on, so those callbacks must arrive for the state to
 * leave Lower, Raise, Reload, ThrowGrenade or Melee.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

public class Character : MonoBehaviour
{
    /// <summary>
    /// Reset to 0 by every damage that gets through applyDamage_offline and grown by Update; player
    /// regeneration starts only once this passes 3 seconds.
    /// </summary>
    private float timeSinceLastDamage;
    /// <summary>
    /// Only read by isQueen, which compares it against CharacterType.Queen.
    /// </summary>
    internal CharacterType characterType;

    /// <summary>
    /// Shared registry of every Character: Awake adds, Start adds again only if the entry is
    /// missing, and OnDestroy removes. Dead characters stay in the list, so each static query that
    /// should skip them has to check isAlive itself.
    /// </summary>
    public static List<Character> chars = new List<Character>();

    /// <summary>
    /// A zombie's maximum and regeneration cap: Start calls setupHealth with it for zombies,
    /// infection in applyDamage_offline sets it, and Update clamps zombie regeneration to it.
    /// </summary>
    public static int ZOMBIE_HEALTH = 300;
    /// <summary>
    /// Per-second rates used with Time.deltaTime in Update. For example, a zombie at 200 health
    /// climbs back to 300 in 20 seconds at 5 per second, while a player heals 1 per second and only
    /// while below 50 health.
    /// </summary>
    public static float ZOMBIE_HEALTH_REGEN_SPEED = 5f;
    public static float PLAYER_HEALTH_REGEN_SPEED = 1f;

    /// <summary>
    /// Layer names hitscan and rocket rays may hit; Start turns them into shootableMaskInteger, and
    /// the rocket branch of doFiring rebuilds the same mask on each shot.
    /// </summary>
    public static string[] shootableMaskStr = new string[] { "Default", "Character", "Hitboxes", "Vehicle" };

    public CharacterAddons addons;

    /// <summary>
    /// Kept after removeFromVehicle clears currentVehicle, so repairLastUsedVehicle can still reach
    /// the vehicle the character last sat in.
    /// </summary>
    public Vehicle lastUsedVehicle;
    /// <summary>
    /// Non-null while seated; applyDamage_offline then sends all damage to the vehicle, and
    /// onHealthChange shows the vehicle's health fraction instead of the character's.
    /// </summary>
    public Vehicle currentVehicle;
    /// <summary>
    /// Seat index given to warpToVehicle, read again on exit to find a drop-off point beside that
    /// seat.
    /// </summary>
    public int currentVehicleSeat;

    /// <summary>
    /// Gates the local-only work: the ground snap and controller rebuild on respawn, ammo use from
    /// the inventory, HUD updates, and inventory clearing on death.
    /// </summary>
    public bool bLocalPlayer = false;

    public AITeam team = AITeam.Blues;

    /// <summary>
    /// When set, Update runs an AI block first (forced grounding, weapon use, zone damage, ragdoll
    /// on death), and hasVelocity reads the navmesh agent instead of the controller.
    /// </summary>
    public CharacterAI myAI;
    public CharacterAudio chrAudio;

    /// <summary>
    /// Raised by addKill. rank is set at death to countAlives after health is zeroed, so a victim
    /// dying while 4 others still live gets rank 4.
    /// </summary>
    public int kills = 0;
    public int rank = 0;

    /// <summary>
    /// Writes the rotation straight away, unlike setAnglesFast, which ignores small yaw changes and
    /// keeps its own pa copy.
    /// </summary>
    internal void setAngles(Vector3 neu) {
        transform.eulerAngles = neu;
    }

    /// <summary>
    /// setupHealth sets both values together; addHealth clamps to maxHealth, and the HUD bar shows
    /// health / maxHealth.
    /// </summary>
    public float health = 100;
    public float maxHealth = 100;

    /// <summary>
    /// Speeds are in units per second: Update multiplies the chosen one into moveDirection, and
    /// controller.Move scales it by Time.deltaTime.
    /// </summary>
    public float runSpeed = 4.0f;
    public float sprintSpeed = 9.5f;
    public float walkSpeed = 2f;
    public float jumpSpeed = 8.0f;
    public float superJumpSpeed = 25f;
    public float crouchSpeed = 2f;
    /// <summary>
    /// Update removes gravity * deltaTime * 2 from the vertical speed each frame, so the effective
    /// fall acceleration is 30 units per second squared with the default 15.
    /// </summary>
    public float gravity = 15.0f;

    /// <summary>
    /// Non-null means parachuting: Update swaps normal steering for gliding, testWeapon refuses
    /// weapon changes, and the chute is unparented and dropped the first grounded frame.
    /// </summary>
    public GameObject parachute;

    /// <summary>
    /// curWeapon is the held weapon; nextWeapon is the one waiting while a switch runs through
    /// Lower and Raise, and is promoted by onWeaponRaiseFinished.
    /// </summary>
    public Weapon curWeapon;
    public Weapon nextWeapon;

    /// <summary>
    /// Set by refreshMuzzleRef from a child named "Muzzle"; doFiring shows it for 0.25 s as a flash
    /// and uses it to build the muzzle ray.
    /// </summary>
    public Transform curWeaponMuzzle;
    public CharWeaponState wpState;

    /// <summary>
    /// Unit direction of the last controller.Move, and its horizontal-only copy with y zeroed
    /// before normalising.
    /// </summary>
    public Vector3 lastMoveDirectionUsedForCharMove;
    public Vector3 lastMoveDirectionUsedForCharMoveXZ;

    /// <summary>
    /// Non-null marks a player-controlled character: it enables difficulty scaling and low-health
    /// regeneration, and the camera update at the end of Update.
    /// </summary>
    public PlayerCharacter myPC;
    
    /// <summary>
    /// Kept across frames, so the vertical part accumulates gravity while airborne and horizontal
    /// speed is kept in the air. On the ground it is rebuilt each frame from input with y reset to
    /// 0.
    /// </summary>
    public Vector3 moveDirection = Vector3.zero;
    public Vector3 moveDirectionXZ = Vector3.zero;

    public bool bCrouch = false;

    /// <summary>
    /// Stamina in seconds: sprinting drains 1 per second, other grounded frames refill 0.75 per
    /// second up to maxSprintTime. When it falls below twice minSprintTimeToStartSprint (1 by
    /// default), forcedNoSprintTime is set to 3. With full default stamina of 10, sprinting lasts
    /// about 9 seconds before that lockout.
    /// </summary>
    public float curSprintTime = 0;
    public float maxSprintTime = 10;
    /// <summary>
    /// Sprint lockout timer; it counts down only on grounded non-sprinting frames, which are the
    /// only ones possible while it is positive.
    /// </summary>
    private float forcedNoSprintTime = 0;
    /// <summary>
    /// When false, isSprinting skips both the lockout and the minimum-stamina checks, so sprinting
    /// never stops for lack of stamina.
    /// </summary>
    public bool bSprintLimitEnabled = true;
    public CharacterAnimator ca;

    /// <summary>
    /// bOnGround is true while timeSinceInAir is below this, so a short hop or step-off under 0.1 s
    /// still counts as grounded.
    /// </summary>
    public float minNotOnGroundTime = 0.1f;
    public bool bOnGround = false;

    public float timeSinceInAir = 0;

    /// <summary>
    /// Stamina must be above this for isSprinting to allow a sprint to start or go on.
    /// </summary>
    private float minSprintTimeToStartSprint = 0.5f;

    /// <summary>
    /// Cached by recalcEyes; getEyes, melee targeting and getCharactersInRange read this copy, so
    /// it is only as current as the last recalcEyes call.
    /// </summary>
    public Vector3 lastEyes;

    private CharacterController controller;
    private CharacterInput inp;
    private Vector3 angles;

    [HideInInspector]
    public int characterIndex = 0;

    /// <summary>
    /// Filled in Awake from the first child's hierarchy; kept kinematic on the Hitboxes layer while
    /// alive, made dynamic by startRagdollMode, and set to null by removeRagdoll.
    /// </summary>
    public Rigidbody[] ragdollBodies;

    /// <summary>
    /// Set by onButtonJump and cleared at the end of every Update, so a press only jumps if the
    /// controller is grounded in that same frame.
    /// </summary>
    private bool bJumpFlag = false;
    /// <summary>
    /// Starts large so the extra ground-hugging pull in Update is not held off before the first
    /// jump.
    /// </summary>
    private float timeSinceJump = 99999;
    /// <summary>
    /// Set to the weapon's fireRate by each shot and counted down in updateCharacterWeapon; ranged
    /// fire waits until it reaches 0 or below.
    /// </summary>
    private float timeUntilNextAttack = 0;
    public static int shootableMaskInteger;
    /// <summary>
    /// Tracks the previous attack-button state, so that Update raises attackChangeCounter once per
    /// release. The byte wraps after 255.
    /// </summary>
    bool bPrevBAttack = false;
    /// <summary>
    /// Semi-auto fire compares it with lastAttackChangeCount so one release allows one shot, and
    /// melee uses its parity to pick the normal or mirrored punch.
    /// </summary>
    public byte attackChangeCounter = 0;
    /// <summary>
    /// Grows only while outside the game zone; when it passes 0.5 s, one zone tick is applied and
    /// it resets.
    /// </summary>
    private float timeSinceLastZoneDamage = 0;

    public float sensitivity = 1f;

    private CharacterAudio.GroundType groundType;
    /// <summary>
    /// Starts at -1, a value the byte counter never has, so the first semi-auto shot is never held
    /// back.
    /// </summary>
    private int lastAttackChangeCount = -1;
    /// <summary>
    /// Power-up timers are float seconds, and the int fields are whole-second snapshots.
    /// updateSpecialConditions refreshes the HUD only when a snapshot changes, so the text updates
    /// once per second, not every frame.
    /// </summary>
    public float remainingInvisibleModeTime = 0;
    public int lastRemainingInvisibleModeTime = -1;

    public int lastRemainingSuperSpeedModeTime = -1;
    public float remainingSuperSpeedModeTime = 0;

    private float remainingSuperJumpModeTime = 0;
    public int lastRemainingSuperJumpModeTime = -1;

    public int lastRemainingFlyModeTime = -1;
    public float remainingFlyingModeTime = 0;

    /// <summary>
    /// Walking events need a chosen speed above 0.1 and a squared displacement above 0.0001,
    /// meaning a real move of more than 0.01 units this frame.
    /// </summary>
    private float deltaUseSpeed = 0.1f;
    private float deltaRealMove = 0.0001f;

    /// <summary>
    /// Characters following this one; each is shown as a health line in the HUD, turned into a
    /// zombie when this player is infected, and removed by onFollowerDeath.
    /// </summary>
    public List<Character> followers = new List<Character>();

    /// <summary>
    /// Last rotation applied by setAnglesFast, so it can skip yaw changes that are too small.
    /// </summary>
    private Vector3 pa;
    /// <summary>
    /// Throttle so the AI manager hears at most one walking event per
    /// INTERVAL_BETWEEN_AI_WALK_SOUND_EVENTS seconds from this character.
    /// </summary>
    private float timeUntilNextWalkEvent;
    private float INTERVAL_BETWEEN_AI_WALK_SOUND_EVENTS = 1f;

    /// <summary>
    /// Refills health as well as setting the cap; handleRespawn passes the current maxHealth just
    /// to refill.
    /// </summary>
    public void setupHealth(float newMax) {
        maxHealth = newMax;
        health = maxHealth;
    }

    /// <summary>
    /// Compares squared distances to skip square roots, with a strict less-than, and returns on the
    /// first living member of team t in range; dst 10 compares against 100.
    /// </summary>
    internal static bool isAnyCharWithinRange(AITeam t, Vector3 p, float dst) {
        float dstSQRD = dst * dst;
        for (int i = 0; i < chars.Count; i++) {
            Character ch = chars[i];
            if (!ch.isAlive()) continue;
            if (ch.team != t) continue;
            Vector3 deltaTr = p - ch.transform.position;
            float sqd = deltaTr.sqrMagnitude;
            if (sqd < dstSQRD) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Drops the dead follower's Character from followers, so it stops appearing in the HUD and is
    /// not converted on a later infection.
    /// </summary>
    internal void onFollowerDeath(CharacterAI characterAI) {
        if (followers != null) {
            followers.Remove(characterAI.ch);
        }
    }

    /// <summary>
    /// Entering a trigger on layer 17 deals 10000 Tank damage. That weapon type skips the team and
    /// mode filters in applyDamage_offline, though a zombie is still spared by another zombie.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        GameObject otherGO = other.gameObject;

        if (otherGO == null)
        {
            return;
        }

        if (otherGO.layer == 17)
        {
            // The attacker is the owner of a Vehicle above the trigger. If that vehicle has no
            // owner the method returns before any damage or path refresh, and with no vehicle at
            // all the damage has no attacker.
            Vehicle v = otherGO.GetComponentInParent<Vehicle>();

            Character atker = null;

            if (v != null)
            {
                if (v.owner == null) return;
                atker = v.owner;
            }

            applyDamage_offline(atker, 10000, ItemType.Tank);
        }

        // Every other trigger entry, or a layer-17 one that got through, makes an AI recompute its
        // navigation path.
        if (myAI != null)
        {
            myAI.refreshNavPath();
        }
    }

    /// <summary>
    /// Returns a squared distance, float.MaxValue if the list is empty, and counts dead characters
    /// and the caller too if it is in the list.
    /// </summary>
    internal static float findMinDistSQUAREToAnyChar(Vector3 p) {
        if (chars == null) return 0;
        float minSQD = float.MaxValue;
        for (int i = 0; i < chars.Count; i++) {
            Vector3 d = chars[i].transform.position - p;
            float nsqd = d.sqrMagnitude;
            if (minSQD > nsqd) {
                minSQD = nsqd;
            }
        }
        return minSQD;
    }

    /// <summary>
    /// Same as findMinDistSQUAREToAnyChar but with the height difference zeroed, so a character
    /// directly above p is at distance 0.
    /// </summary>
    internal static float findMinDistXZSQUAREToAnyChar(Vector3 p) {
        if (chars == null) return 0;
        float minSQD = float.MaxValue;
        for (int i = 0; i < chars.Count; i++) {
            Vector3 d = chars[i].transform.position - p;
            d.y = 0;
            float nsqd = d.sqrMagnitude;
            if (minSQD > nsqd) {
                minSQD = nsqd;
            }
        }
        return minSQD;
    }

    /// <summary>
    /// Counts living characters that are not player-controlled (myPC null).
    /// </summary>
    internal static int countAlivesExceptPlayer() {
        if (chars == null) return 0;
        int res = 0;
        for (int i = 0; i < chars.Count; i++) {
            if (chars[i].myPC != null) continue;
            if (chars[i].isAlive()) res++;
        }
        return res;
    }

    /// <summary>
    /// Also leaves out characters whose AI has a leader, meaning followers.
    /// </summary>
    internal static int countAlivesExceptPlayerOrQueen() {
        if (chars == null) return 0;
        int res = 0;
        for (int i = 0; i < chars.Count; i++) {
            if (chars[i].myPC != null) continue;
            if (chars[i].myAI != null && chars[i].myAI.myLeader != null) continue;
            if (chars[i].isAlive()) res++;
        }
        return res;
    }

    internal static int countAlives() {
        if (chars == null) return 0;
        int res = 0;
        for (int i = 0; i < chars.Count; i++) {
            if (chars[i].isAlive()) res++;
        }
        return res;
    }

    internal static int countDeads() {
        if (chars == null) return 0;
        int res = 0;
        for (int i = 0; i < chars.Count; i++) {
            if (!chars[i].isAlive()) res++;
        }
        return res;
    }

    /// <summary>
    /// Zombies get skin texture 1 with red eyes, everyone else texture 0 with white eyes; the
    /// infection path in applyDamage_offline applies the same pair directly.
    /// </summary>
    internal void setZombieSkinIfNeeded() {
        CharacterClothes cclothes = GetComponent<CharacterClothes>();
        if (cclothes != null) {
            if (team == AITeam.Zombies) {
                cclothes.SetSkinTexture(1);
                cclothes.SetEyesColor(Color.red);
            } else {
                cclothes.SetSkinTexture(0);
                cclothes.SetEyesColor(Color.white);
            }
        }
    }

    public void setBAllowHeadLook(bool b) {
        ca.setBAllowHeadLook(b);
    }

    /*
     * 
     * RESPAWN
     * 
     */

    public void enableParachute() {
        // Only one chute at a time; the new one is parented with worldPositionStays false and
        // placed at the character's origin.
        if (this.parachute != null) return;
        GameObject chute = CharactersManager.instance.instantiateChute();
        if (chute == null) return;
        chute.transform.SetParent(this.transform, false);
        chute.transform.localPosition = Vector3.zero;
        this.parachute = chute;
    }

    internal void handleRespawn() {

        // The local player is dropped onto the first Default-layer surface within 1000 units
        // below, then onto the nearest navmesh point within 10000. If the ray misses, the position
        // is left alone and no navmesh snap is tried.
        if (bLocalPlayer) {
            RaycastHit rch;
            bool r = Physics.Raycast(new Ray() {
                origin = transform.position,
                direction = -Vector3.up,
            }, out rch, 1000, LayerMask.GetMask("Default"));

            if (r) {
                transform.position = rch.point;

                NavMeshHit nmHit;
                if (NavMesh.SamplePosition(transform.position, out nmHit, 10000f, NavMesh.AllAreas)) {
                    Vector3 np = nmHit.position;
                    transform.position = np;
                }
            }
        }

        // Refills health to the current maximum and stamina to full and stops any carried
        // movement.
        setupHealth(maxHealth);
        curSprintTime = maxSprintTime;
        moveDirection = Vector3.zero;

        // Respawns always start unarmed: both held and pending weapon objects are destroyed and
        // the state is reset.
        wpState = CharWeaponState.NoWeapon;
        if (curWeapon != null) {
            Destroy(curWeapon.gameObject);
            curWeapon = null;
        }
        if (nextWeapon != null) {
            Destroy(nextWeapon.gameObject);
            nextWeapon = null;
        }

        // For a player: removes the spectator camera script from the main camera, re-enables
        // interaction and leaves spectator mode in the HUD.
        if (myPC != null) {
            Camera c = Camera.main;
            SpectatorCamera spc = c.GetComponent<SpectatorCamera>();
            if (spc != null) {
                Destroy(spc);
            }

            System_Interaction.singleton.SetActive(true);
            System_HUD.singleton.uiHud.SetSpecMode(false);
        }

        // The local player's CharacterController is destroyed and added again, copying only
        // height, radius, step offset and center. DestroyImmediate removes the old one within this
        // call, before AddComponent; any other controller settings return to their defaults.
        if (bLocalPlayer) {
            CharacterController oldCC = GetComponent<CharacterController>();

            float height = oldCC.height;
            float radius = oldCC.radius;
            float stepOffset = oldCC.stepOffset;
            Vector3 center = oldCC.center;

            DestroyImmediate(oldCC);
            oldCC = gameObject.AddComponent<CharacterController>();

            oldCC.height = height;
            oldCC.radius = radius;
            oldCC.stepOffset = stepOffset;
            oldCC.center = center;

            controller = oldCC;
        }

        ca = GetComponent<CharacterAnimator>();
        ca.enabled = true;

        Animator an = GetComponent<Animator>();
        an.enabled = true;

        // Re-enables the controller that startRagdollMode switched off; it is only touched for the
        // local player here.
        if (bLocalPlayer) {
            controller.enabled = true;
        }

        // Undoes startRagdollMode: every ragdoll body, the root one included, goes back to
        // kinematic on the Hitboxes layer, so bullets hit layer 20 hitboxes again. The local
        // player's bodies take the controller's velocity.
        for (int i = 0; i < ragdollBodies.Length; i++) {
            Rigidbody rb = ragdollBodies[i];

            rb.isKinematic = true;
            rb.angularVelocity = Vector3.zero;

            if (bLocalPlayer) {
                rb.velocity = controller.velocity;
            }

            rb.gameObject.layer = LayerMask.NameToLayer("Hitboxes");
        }

        // Team skin, then the parachute the local player starts each life with, then the HUD
        // health bar, then the animator's respawn hook.
        setupSkinForTeamIfRequired();
        if (bLocalPlayer) enableParachute();
        onHealthChange();
        
        ca.onRespawn();

        // Only direct children with a SkinnedMeshRenderer are moved back to local zero; deeper
        // children are not touched.
        for (int i = 0; i < transform.childCount; i++) {
            Transform trChild = transform.GetChild(i);
            GameObject g = trChild.gameObject;

            SkinnedMeshRenderer s = g.GetComponent<SkinnedMeshRenderer>();
            if (s != null) {
                g.transform.localPosition = Vector3.zero;
            }
        }

        // Each property is written twice, ending at AlwaysAnimate, enabled and updateWhenOffscreen
        // true, so the animator and renderers are set fresh for the local player.
        if (bLocalPlayer) {
            Animator tAnim = GetComponent<Animator>();
            tAnim.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            tAnim.cullingMode = AnimatorCullingMode.AlwaysAnimate;

            tAnim.enabled = false;
            tAnim.enabled = true;

            SkinnedMeshRenderer[] smr = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer renderer in smr) {
                renderer.updateWhenOffscreen = false;
                renderer.updateWhenOffscreen = true;
            }
        }

        // Eyes are taken again from the respawn position, since melee and range checks read the
        // cached value.
        recalcEyes();
    }

    /// <summary>
    /// Besides counting the kill, asks the AI manager to recount players, since a kill changes the
    /// tallies.
    /// </summary>
    internal void addKill() {
        kills++;
        System_AI.aiMgr.refreshPlayerCounts();
    }

    /// <summary>
    /// Pushes every ragdoll body except one on the character's own GameObject; does nothing once
    /// removeRagdoll has cleared the array.
    /// </summary>
    internal void applyRagdollForce(Vector3 fb) {
        if (ragdollBodies == null) return;
        for (int i = 0; i < ragdollBodies.Length; i++) {
            Rigidbody rb = ragdollBodies[i];
            if (rb.gameObject == gameObject) continue;
            rb.AddForce(fb);
        }
    }

    /// <summary>
    /// Searches the whole weapon hierarchy for a child named "Muzzle"; must be called after
    /// curWeapon changes, or doFiring uses the old weapon's muzzle.
    /// </summary>
    public void refreshMuzzleRef() {
        if (curWeapon == null) {
            curWeaponMuzzle = null;
            return;
        }
        
        curWeaponMuzzle = curWeapon.transform.FindDeepChild("Muzzle");
    }

    internal int getCurWewaponMaxClipCount() {
        if (curWeapon == null) return 0;
        return curWeapon.maxClip;
    }

    internal ItemType getCurWeaponItemType() {
        if (curWeapon == null) return ItemType.None;
        return curWeapon.itemType;
    }

    internal bool isUsingPistol() {
        if (curWeapon == null) return false;
        if (curWeapon.weaponClass == WeaponClass.Pistol) return true;
        return false;
    }

    /// <summary>
    /// Called through Invoke 0.25 s after a punch starts and hits at most one character: the
    /// nearest other one whose eyes are within 2 units vertically and 2.5 units horizontally.
    /// </summary>
    void doMeleeDamage() {
        float closestDist = 100f;

        Character closestChar = null;

        for (int i = 0; i < chars.Count; i++) {
            Character c = chars[i];
            if (c == this) continue;

            Vector3 dif = c.getEyes() - getEyes();

            if (Mathf.Abs(dif.y) > 2) {
                continue;
            }

            // The dot product is not divided by the distance, so it measures how far ahead the
            // target stands, not an angle. A target 2 units straight ahead gives 2 and passes, one
            // 2 units to the side gives 0 and fails, and anyone within 0.8 units is hit whatever
            // the direction.
            dif.y = 0;

            float dot = Vector3.Dot(dif, transform.forward);
            float dist = dif.magnitude;

            if (dist > 2.5f) {
                continue;
            }

            if (dist > 0.8f && dot < 0.6f) {
                continue;
            }

            if (dist < closestDist) {
                closestChar = c;
                closestDist = dist;
            }
        }

        if (closestChar != null) {

            int meleePower;

            // Zombie punches deal 10 in maze and drop-out modes and 40 elsewhere; everyone else
            // deals 15.
            if (team == AITeam.Zombies) {
                if (AIManager.aiGameMode == AIGameMode.MazeGame || AIManager.aiGameMode == AIGameMode.DropOutGame) {
                    meleePower = 10;
                } else {
                    meleePower = 40;
                }
            } else {
                meleePower = 15;
            }

            //close enough! let's apply damage
            if (closestChar.applyDamage_offline(this, meleePower, ItemType.Fists)) {
                // applyDamage_offline returns true only for a kill or an infection, so only those
                // count as kills.
                addKill();
            }
        }
    }

    internal bool isQueen() {
        if (characterType == CharacterType.Queen) return true;
        return false;
    }

    /// <summary>
    /// An AI is judged only by its navmesh agent and returns false without one, never falling back
    /// to the controller. The squared-speed threshold 0.001 means a speed of about 0.03.
    /// </summary>
    internal bool hasVelocity() {
        if (myAI != null) {
            if (myAI.agent == null) return false;
            Vector3 v = myAI.agent.velocity;
            float vel = v.sqrMagnitude;
            if (vel < 0.001f) {
                return false;
            }
            return true;
        }
        if (controller == null) return false;
        float velocity = controller.velocity.sqrMagnitude;
        if (velocity < 0.001f) return false;
        return true;
    }

    internal static int countTeamLiveOrDead(AITeam t) {
        if (chars == null) return 0;
        int res = 0;
        for (int i = 0; i < chars.Count; i++) {
            if (chars[i].team == t) res++;
        }
        return res;
    }

    internal static int countTeamAlive(AITeam t) {
        if (chars == null) return 0;
        int res = 0;
        for (int i = 0; i < chars.Count; i++) {
            if (!chars[i].isAlive()) continue;
            if (chars[i].team == t) res++;
        }
        return res;
    }

    /// <summary>
    /// Health is zeroed before anything else. The method stops early when the controller exists but
    /// is disabled, as after an earlier call or while seated in a vehicle, so the repeated calls
    /// from Update do nothing after the first.
    /// </summary>
    internal void startRagdollMode() {
        health = 0;
        CharacterAnimator ca = GetComponent<CharacterAnimator>();

        if (controller != null && !controller.enabled) {
            return;
        }

        // Animation is switched off so the physics bodies can move the bones.
        ca.enabled = false;

        Animator an = GetComponent<Animator>();
        an.enabled = false;
        if (controller != null) {
            controller.enabled = false;
        }

        // Each body except one on the root GameObject becomes dynamic on the Character layer,
        // starts with the controller's velocity, and has all its colliders enabled.
        for (int i = 0; i < ragdollBodies.Length; i++) {
            Rigidbody rb = ragdollBodies[i];
            if (rb.gameObject == gameObject) continue;
            rb.isKinematic = false;
            rb.gameObject.layer = LayerMask.NameToLayer("Character");
            rb.angularVelocity = Vector3.zero;
            if (controller != null) {
                rb.velocity = controller.velocity;
            }

            Collider[] cols = rb.gameObject.GetComponents<Collider>();
            foreach (Collider c in cols) {
                c.enabled = true;
            }
        }

        // Disabling this component stops Update, so the dead character stops moving, firing and
        // taking zone damage until handleRespawn runs.
        enabled = false;

        // The local player's items are sent to the server as drops and the inventory is cleared
        // before the respawn request.
        if (bLocalPlayer) {
            myPC.sendAllItemsDropToServer();
            System_Inventory.singleton.deleteAllIventorySlots();
            if (NetGame.state == NetGameState.Playing) NetGame.Singleton.requestRespawn(); // the server answers with full health and a teleport
        }
    }

    void Awake() {
        // Assumes at least one child; the ragdoll bodies are collected from the first child's
        // hierarchy only.
        ragdollBodies = transform.GetChild(0).GetComponentsInChildren<Rigidbody>();
        addons = GetComponent<CharacterAddons>();
        chars.Add(this);
    }

    public void SetSkin(int id) {
        CharacterFullBodySkins charFullBodySkins = GetComponent<CharacterFullBodySkins>();

        if (charFullBodySkins != null) {
            charFullBodySkins.SetSkin(id);
        }
    }

    /// <summary>
    /// Only on models without a "bb_male_Spine" bone that carry CharacterFullBodySkins, and only on
    /// materials whose names start with "KnucklesMat". On, they switch to the "NB/Zone" shader with
    /// a partly transparent white in _Col; off, they go back to the lit textured shader with plain
    /// white.
    /// </summary>
    public void SetTransparencyMode(bool state) {
        Shader zoneShader = Shader.Find("NB/Zone");
        Shader realShader = Shader.Find("MatCap/Vertex/Textured Lit");

        if (null == transform.FindDeepChild("bb_male_Spine")) {
            CharacterFullBodySkins charFullBodySkins = GetComponent<CharacterFullBodySkins>();

            if (charFullBodySkins != null) {
                SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();

                for (int i = 0; i < skinnedMeshRenderers.Length; i++) {
                    // Renderer.materials hands back per-renderer instances, and the array is
                    // assigned back so the shader and colour changes reach the renderer.
                    Material[] mats = skinnedMeshRenderers[i].materials;

                    for (int j = 0; j < mats.Length; j++) {
                        Material matI = mats[j];
                        if (matI.name.StartsWith("KnucklesMat")) {
                            if (state) {
                                matI.shader = zoneShader;
                                Color c = Color.white;
                                c.a = 0.6392157f;
                                matI.SetColor("_Col", c);
                            } else {
                                matI.shader = realShader;
                                matI.color = Color.white;
                            }
                        }
                        mats[j] = matI;
                    }

                    skinnedMeshRenderers[i].materials = mats;
                }
            }
        }
    }

    public void setupSkinForTeamIfRequired() {
        // Same model and material filter as SetTransparencyMode. Each matching material is cloned
        // before its texture is changed, so the change stays on this character.
        if (null == transform.FindDeepChild("bb_male_Spine")) {
            CharacterFullBodySkins charFullBodySkins = GetComponent<CharacterFullBodySkins>();

            if (charFullBodySkins != null) {
                SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();

                for (int i = 0; i < skinnedMeshRenderers.Length; i++) {
                    Material[] mats = skinnedMeshRenderers[i].materials;

                    for (int j = 0; j < mats.Length; j++) {
                        Material matI = mats[j];
                        if (matI.name.StartsWith("KnucklesMat")) {
                            matI = Instantiate(matI);
                            AITeam skinTeam;
                            // In maze and drop-out modes the skin does not follow the team:
                            // zombies keep the zombie skin, a player gets the Reds skin, and any
                            // other character gets Blues. In all other modes the skin follows the
                            // team.
                            if (AIManager.aiGameMode == AIGameMode.MazeGame || AIManager.aiGameMode == AIGameMode.DropOutGame) {
                                if (team == AITeam.Zombies) {
                                    skinTeam = AITeam.Zombies;
                                } else if (myPC != null) {
                                    skinTeam = AITeam.Reds;
                                } else skinTeam = AITeam.Blues;
                            } else {
                                skinTeam = team;
                            }
                            matI.mainTexture = charFullBodySkins.pickTextureForTeam(skinTeam);
                        }
                        mats[j] = matI;
                    }

                    skinnedMeshRenderers[i].materials = mats;
                }
            }
        }

        // After the team skin, a local non-zombie player in the listed modes gets the skin stored
        // under "skin_id", which overrides the texture chosen above.
        if (bLocalPlayer) {
            if (AIManager.aiGameMode == AIGameMode.Deathmatch ||
                AIManager.aiGameMode == AIGameMode.AllVsPlayer ||
                AIManager.aiGameMode == AIGameMode.DropOutGame ||
                AIManager.aiGameMode == AIGameMode.TankAttack ||
                AIManager.aiGameMode == AIGameMode.MazeGame ||
                AIManager.aiGameMode == AIGameMode.Arena) {
                if (team != AITeam.Zombies) {
                    SetSkin(System_SimplyData.GetInt("skin_id"));
                }
            }
        }
    }

    void Start() {
        // Every ragdoll joint gets preprocessing off and projection on: CharacterJoints through
        // enableProjection, ConfigurableJoints through position-and-rotation projection.
        Joint[] joints = gameObject.GetComponentsInChildren<Joint>();
        foreach (Joint j in joints) {
            j.enablePreprocessing = false;

            if (j is CharacterJoint) {
                CharacterJoint cj = j as CharacterJoint;
                cj.enableProjection = true;
            }

            if (j is ConfigurableJoint) {
                ConfigurableJoint cj = j as ConfigurableJoint;
                cj.projectionMode = JointProjectionMode.PositionAndRotation;
            }
        }

        addons = GetComponent<CharacterAddons>();

        // Filled here, not where it is declared, because LayerMask.GetMask is a Unity call;
        // static, so every Start rewrites the same mask.
        shootableMaskInteger = LayerMask.GetMask(shootableMaskStr);
        if (chars.IndexOf(this) == -1)
            chars.Add(this);

        // Cached before handleRespawn, which needs ca, controller and inp.
        ca = GetComponent<CharacterAnimator>();
        controller = GetComponent<CharacterController>();
        inp = GetComponent<CharacterInput>();

        handleRespawn();

        if (System_AI.aiMgr != null) {
            System_AI.aiMgr.refreshPlayerCounts();
        }

        // Twenty moves of 10 units down push the controller up to 200 units down until it
        // collides, settling the character on the ground below its spawn point.
        if (controller != null) {
            for (int i = 0; i < 20; i++) {
                controller.Move(Vector3.up * -10f);
            }
        }

        // Team colours are assigned before the skin calls below, which then reflect the teams as
        // they are now.
        if (AIManager.aiGameMode == AIGameMode.TeamDeathMatch ||
            AIManager.aiGameMode == AIGameMode.DefendBeach) {
            AIManager.setTeamColors();
        }

        setZombieSkinIfNeeded();
        setupSkinForTeamIfRequired();

        // Runs after handleRespawn has refilled health, so zombies end with both health and
        // maxHealth at ZOMBIE_HEALTH.
        if (team == AITeam.Zombies) {
            setupHealth(Character.ZOMBIE_HEALTH);
        }
        onHealthChange();
    }

    internal static Character getFirstAI() {
        for (int i = 0; i < chars.Count; i++) {
            CharacterAI ai = chars[i].myAI;
            if (ai != null) {
                return chars[i];
            }
        }
        return null;
    }

    void OnDestroy()
    {
        chars.Remove(this);
    }

    /// <summary>
    /// Runs 0.5 s into a throw through Invoke by name, and only hides the weapon; onThrowAnimDone
    /// later destroys it.
    /// </summary>
    public void detachAndThrowGrenade() {
        Core.DebugLog("Detaching grenade from hand!");
        if (curWeapon != null) {
            curWeapon.gameObject.active = false;
        }
    }

    public string getWeaponName() {
        if (curWeapon == null) return "None";
        return curWeapon.uiName;
    }

    public void onButtonJump()
    {
        bJumpFlag = true;
    }

    public void onButtonAttack()
    {
    }

    /// <summary>
    /// Crouching can't begin while sprinting, but standing up is always allowed.
    /// </summary>
    public void toggleCrouch()
    {
        if (isSprinting() && !bCrouch) {
            return;
        }
        bCrouch = !bCrouch;
    }
    
    internal bool isInArmedVehicle() {
        if (currentVehicle == null) return false;
        if (currentVehicle.isArmed()) return true;
        return false;
    }

    /// <summary>
    /// Fixed values: auto-reload is always requested on an empty clip, and because semi-auto is
    /// reported off, doFiring's one-shot-per-release check never applies as the code stands.
    /// </summary>
    public bool isAutoReloadEnabled() {
        return true;
    }

    public bool isSemiAutoEnabled() {
        return false;
    }

    void ejectShell(Ray r) {
    }

    /// <summary>
    /// Fallback chain: with no muzzle, the weapon's position and right axis, or the character's
    /// forward with no weapon. With a muzzle, its saved pose from FixedMuzzlePosition if present,
    /// else its live position and right axis.
    /// </summary>
    public Ray getMuzzleRay(Transform muzzle) {
        Ray ray;
        if (muzzle == null) {
            if (curWeapon == null) {
                ray = new Ray(transform.position, transform.forward);
            } else {
                ray = new Ray(curWeapon.transform.position, curWeapon.transform.right);
            }
        } else {
            FixedMuzzlePosition posScript = muzzle.GetComponent<FixedMuzzlePosition>();
            if (posScript == null) {
                ray = new Ray(muzzle.position, muzzle.right);
            } else {
                ray = new Ray(posScript.savedPosition, posScript.savedRight);
            }
        }

        return ray;
    }

    /// <summary>
    /// Anything at 0 or below counts as dead, so a character whose health was zeroed by
    /// startRagdollMode is dead even if it never took lethal damage.
    /// </summary>
    internal bool isAlive() {
        if (health > 0) return true;
        return false;
    }

    static float getCamDistToPointSQUARED(Vector3 p) {
        Vector3 diff = (Camera.main.transform.position - p);
        float dist = diff.sqrMagnitude;
        return dist;
    }

    private void doFiring() {

        // Semi-auto weapons fire once per release, because attackChangeCounter must have moved
        // since the last shot recorded in lastAttackChangeCount.
        if (curWeapon.bSemiAuto && isSemiAutoEnabled()) {
            if (attackChangeCounter == this.lastAttackChangeCount) {
                return;
            }
        }

        // For the local player each shot takes one round from the active slot's clip. An empty
        // clip requests a reload and plays a dry-fire sound, then returns without starting the
        // fire timer. With no slot, the shot is fired without using ammo.
        if (bLocalPlayer) {
            SlotType actiSlot = System_Characters.getActiveSlotType();
            InventorySlot sl = System_Inventory.singleton.getInventorySlotOfSlotType(actiSlot);

            if (sl != null) {
                if (sl.count == 0) {
                    if (isAutoReloadEnabled()) {
                        myPC.requestReload();
                    }

                    chrAudio.OnDryFireShoot(true, getCurWeaponItemType(), curWeapon);
                    return;
                }

                sl.count--;
                System_Inventory.singleton.onInventoryModified();
            }

            System_Characters.Trigger_OnLocalPlayerFire(actiSlot);
        }
        
        // The timer is set before the ray work, so the next shot waits fireRate seconds whatever
        // this one hits.
        timeUntilNextAttack = curWeapon.fireRate;
        Ray r;

        Ray muzzleRay = getMuzzleRay(curWeaponMuzzle);
        // The local player aims along the ray through the screen centre; everyone else shoots
        // straight along the muzzle ray.
        if (myPC != null && bLocalPlayer) {
            r = Camera.main.ViewportPointToRay(new Vector3(.5f, .5f, .5f));
        } else {
            r = muzzleRay;
        }

        // Rockets start 0.2 units behind the muzzle and head toward what the aim ray hits, or to a
        // point 100 units along it on a miss. A hit closer than 5 units is passed on as the
        // blocked flag.
        if (curWeapon.ammoType == ItemType.Ammo_Rocket) {
            Ray sp = new Ray();

            sp.origin = muzzleRay.origin - muzzleRay.direction * 0.2f;

            RaycastHit rh;
            int mask = LayerMask.GetMask(shootableMaskStr);
            bool rayHit = Physics.Raycast(r, out rh, 9999, mask);

            if (rayHit) {
                sp.direction = (rh.point - sp.origin).normalized;
            } else {
                sp.direction = (r.origin + r.direction * 100f - sp.origin).normalized;
            }

            bool shouldRocketErrorIfBlocked = rayHit ? (rh.distance < 5f) : false;

            WeaponManager.Singleton.doRocketAttack(sp, this, shouldRocketErrorIfBlocked);
        } else {
            
            int damage = curWeapon.damage;

            RaycastHit rch;

            if (Physics.Raycast(r, out rch, 9999, shootableMaskInteger)) {

                // Only layer 20 colliders are treated as characters, found through
                // GetComponentInParent. Any other hit only spawns an impact effect, and only for
                // the local player within 20 units of the camera.
                if (rch.collider.gameObject.layer == 20) {
                    Character ch = rch.collider.gameObject.GetComponentInParent<Character>();
                    if (ch != this && ch != null) {
                        // Offline, damage is applied here; in a network game the hit is reported
                        // to the server instead and no local damage is done.
                        if (NetGame.state == NetGameState.Offline) {

                            bool bHelmetHit = false;
                            CharacterAnimator chAnim = ch.ca;

                            // Helmet rule for the five listed guns: a hit within 0.3 units of the
                            // head bone's height deals 0 damage and costs the helmet 10 points.
                            // With 30 helmet points, the third such hit destroys it: a local
                            // victim loses the Head inventory slot, others have the helmet model
                            // cleared.
                            if (chAnim != null && chAnim.curHelmet != null && chAnim.bone_head != null) {
                                if (curWeapon.itemType == ItemType.WP_Ak47 ||
                                    curWeapon.itemType == ItemType.WP_G36 ||
                                    curWeapon.itemType == ItemType.WP_HeavyMachineGun ||
                                    curWeapon.itemType == ItemType.WP_Makarov ||
                                    curWeapon.itemType == ItemType.WP_Revolver) {

                                    float heightDiff = Mathf.Abs(rch.point.y - chAnim.bone_head.transform.position.y);
                                    
                                    if (heightDiff < 0.3f) {
                                        damage = 0;
                                        chAnim.helmetHp -= 10;
                                        ch.chrAudio.OnHelmetHit();
                                        
                                        if (chAnim.helmetHp <= 0) {
                                            if (ch.bLocalPlayer) {
                                                InventorySlot s = System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Head);
                                                if (s != null) {
                                                    System_Inventory.singleton.deleteIventorySlot(s);
                                                    System_HUD.singleton.TriggerFastNotifcation("Your helmet was destroyed!", string.Empty, System_HUD.DefaultFastNotifDuration);
                                                }
                                            } else {
                                                chAnim.setHelmet(ItemType.None);
                                            }
                                        }

                                        bHelmetHit = true;
                                    }
                                }
                            }

                            // Flesh sound only when the helmet didn't take the hit; damage still
                            // goes through applyDamage_offline, even when it is 0.
                            if (!bHelmetHit) {
                                ch.chrAudio.OnFleshHit(ch.bLocalPlayer);
                            }

                            if (ch.applyDamage_offline(this, damage, getCurWeaponItemType())) {
                                addKill();
                            }
                        } else {
                            NetGame.Singleton.onCharacterHitCharacter(this, ch, damage);
                        }

                        // Blood is only spawned within 20 units of the main camera, compared as
                        // squared distances (400).
                        if (getCamDistToPointSQUARED(rch.point) < 20f * 20f) {
                            WeaponManager.Singleton.stream_blood.StreamParticleAt(rch.point, Quaternion.LookRotation(rch.normal));
                        }
                    }
                } else {
                    //non char

                    if (getCamDistToPointSQUARED(rch.point) < 20f * 20f && bLocalPlayer)
                        WeaponManager.Singleton.doFX_BulletHit(rch.point, rch.normal, false);
                }
            }
        }

        // Adds HideAfterTime to the muzzle once and then reuses it, re-arming a 0.25 s display on
        // each shot.
        if (curWeaponMuzzle != null) {
            HideAfterTime h = curWeaponMuzzle.GetComponent<HideAfterTime>();
            if (h == null) {
                h = curWeaponMuzzle.gameObject.AddComponent<HideAfterTime>();
            }
            h.timeToHide = 0.25f;

            curWeaponMuzzle.gameObject.active = true;
        }
        // Records the counter for the semi-auto check, then plays the shot sound and tells the AI
        // manager about the shot and its aim ray.
        lastAttackChangeCount = attackChangeCounter;
        chrAudio.OnShoot(true, curWeapon.itemType, curWeapon);

        if (System_AI.aiMgr != null) {
            System_AI.aiMgr.OnCharacterShoot(this, r, curWeapon);
        }
    }

    /// <summary>
    /// Destroys every joint, collider and rigidbody of the ragdoll and leaves ragdollBodies null,
    /// which applyRagdollForce checks for.
    /// </summary>
    internal void removeRagdoll() {
        Joint[] joints = GetComponentsInChildren<Joint>();
        foreach (Joint j in joints) {
            Destroy(j);
        }

        for (int i = 0; i < ragdollBodies.Length; i++) {
            GameObject go = ragdollBodies[i].gameObject;
            Collider[] cols = go.GetComponents<Collider>();
            for (int j = 0; j < cols.Length; j++) {
                cols[j].enabled = false;
                Destroy(cols[j]);
            }
            ragdollBodies[i].isKinematic = true;
            Destroy(ragdollBodies[i]);
        }
        ragdollBodies = null;
    }

    /// <summary>
    /// Removes all joints, every child rigidbody except one on the root, and every collider except
    /// the CharacterController; ragdollBodies keeps its references.
    /// </summary>
    public void removeRigidBodiesAndColliders() {
        Joint[] joints = gameObject.GetComponentsInChildren<Joint>();
        foreach (Joint j in joints) {
            Destroy(j);
        }

        {
            Rigidbody[] cmps = gameObject.GetComponentsInChildren<Rigidbody>();
            for (int i = 0; i < cmps.Length; i++) {
                if (cmps[i].gameObject == gameObject) continue;
                Destroy(cmps[i]);
            }
        }

        {
            Collider[] cmps = gameObject.GetComponentsInChildren<Collider>();
            for (int i = 0; i < cmps.Length; i++) {
                if (cmps[i] is CharacterController) continue;
                Destroy(cmps[i]);
            }
        }
    }

    internal GameObject getVehicleGameObject() {
        if (currentVehicle == null) return null;
        return currentVehicle.gameObject;
    }

    /// <summary>
    /// Returns true only when this hit kills or infects the character, which callers use to credit
    /// a kill. The rules run in a fixed order, so a hit dropped early never reaches the later
    /// damage scaling.
    /// </summary>
    public bool applyDamage_offline(Character oh, int dmg, ItemType atkWpn) {
        if (this == oh) {
            return false;
        }

        // An AI ignores all damage from its own leader.
        if (myAI != null && oh != null) {
            if (myAI.myLeader == oh) {
                return false;
            }
        }

        // Players on Easy take half damage, and on Medium too unless the player is a zombie, with
        // a floor of 1: 15 becomes 7, 1 stays 1. Zero damage is left at 0.
        if (myPC != null) {
            if (DifficultyManager.difficulty == Difficulty.Easy ||
                DifficultyManager.difficulty == Difficulty.Medium) {
                bool shouldReduce = true;
                if (team == AITeam.Zombies) {
                    if (DifficultyManager.difficulty == Difficulty.Medium) shouldReduce = false;
                }
                if (shouldReduce && dmg > 0) {
                    dmg /= 2;
                    if (dmg < 1) dmg = 1;
                }
            }
        }

        // A player ignores damage from its own followers.
        if (myPC != null && oh != null) {
            if (oh.myAI != null) {
                if (oh.myAI.myLeader == this) {
                    return false;
                }
            }
        }

        // Zombies take five times bazooka damage in drop-out, maze and arena modes.
        if (team == AITeam.Zombies && atkWpn == ItemType.WP_Bazooka) {
            if (AIManager.aiGameMode == AIGameMode.DropOutGame ||
                AIManager.aiGameMode == AIGameMode.MazeGame ||
                AIManager.aiGameMode == AIGameMode.Arena) {
                dmg *= 5;
            }
        }

        // Zombies never damage zombies; this check runs before the Tank exemption, so it applies
        // to every weapon.
        if (oh != null && oh.team == team && team == AITeam.Zombies) {
            return false;
        }

        // Friendly-fire rules, skipped for Tank damage: same-team hits are dropped in team modes,
        // zombie games and drop-out, and in maze mode an AI attacker must want to attack this
        // character.
        if (atkWpn != ItemType.Tank) {

            if (AIManager.aiGameMode == AIGameMode.TeamDeathMatch ||
                AIManager.aiGameMode == AIGameMode.DefendBeach ||
                AIManager.aiGameMode == AIGameMode.TankAttack) {
                if (oh != null && oh.team == team) {
                    return false;
                }
            }

            if (AIManager.isZombieGame() && oh != null) {
                if (oh.team == team) return false;
            }

            if (AIManager.aiGameMode == AIGameMode.MazeGame) {
                if (oh != null) {
                    if (oh.myAI != null) {
                        if (!oh.myAI.shouldAttackOther(this)) {
                            return false;
                        }
                    }
                }
            }

            if (AIManager.aiGameMode == AIGameMode.DropOutGame) {
                if (oh != null && oh.team == team) {
                    return false;
                }
            }
        }

        // Already-dead characters ignore hits and return false, so a corpse can't be killed twice
        // or give a second kill.
        if (health <= 0) {
            return false;
        }

        // While seated, the vehicle takes the damage and the character is untouched; this never
        // counts as a kill here.
        if (currentVehicle != null) {
            currentVehicle.applyDamage_offline(oh, dmg, atkWpn);
            return false;
        }

        // Difficulty may make a player dodge any non-bazooka hit entirely.
        if (myPC != null && atkWpn != ItemType.WP_Bazooka) {
            if (DifficultyManager.shouldSkipThisPlayerShot()) {
                return false;
            }
        }

        {
            // A follower hit by a zombie takes a tenth of the damage; if that rounds to 0, a
            // random 5 to 9 is used instead. A 40-point zombie punch becomes 4.
            if (myAI != null && myAI.myLeader != null && oh != null) {
                if (oh.isZombie()) {
                    dmg /= 10;
                    if (dmg <= 0) dmg = Random.RandomRange(5, 10);
                }
            }
        }

        // A player above 80 health can't be killed in one hit: a lethal hit is cut to 78, so 100
        // health and a 150 hit leave 22.
        if (myPC != null) {
            if (health > 80) {
                if (dmg >= health) {
                    dmg = 78;
                }
            }
        }

        // A player attacker with at most one 9mm round left in the inventory deals double damage
        // with anything but the bazooka: 15 becomes 30.
        if (oh != null) {
            if (oh.myPC != null) {
                if (atkWpn != ItemType.WP_Bazooka) {
                    int bulletsLeft = System_Inventory.singleton.getItemCount(ItemType.Ammo_9mm);
                    if (bulletsLeft <= 1) {
                        dmg *= 2;
                    }
                }
            }
        }

        // The AI hears the final damage amount, after all scaling.
        if (myAI != null) {
            myAI.onDamageTakenFrom(oh, dmg, atkWpn);
        }
        
        timeSinceLastDamage = 0;
        health -= dmg;

        // The local player's damage event carries the attacker's position, or a zero vector tagged
        // as Zone damage when there is no attacker.
        if (bLocalPlayer) {
            if (oh != null) {
                System_Characters.Trigger_OnLocalPlayerDamage(oh.transform.position, DamageSource.Character);
            } else {
                System_Characters.Trigger_OnLocalPlayerDamage(Vector3.zero, DamageSource.Zone);
            }
        }
        
        if (health <= 0) {
            // In zombie games, a non-zombie reaching 0 health is infected instead of dying: full
            // zombie health, team and skin change, and a recount. A player also converts all
            // followers, loses weapon and inventory and gets a notice; an AI is reset.
            if (AIManager.isZombieGame() && this.team != AITeam.Zombies) {
                setupHealth(ZOMBIE_HEALTH);
                team = AITeam.Zombies;
                CharacterClothes cclothes = GetComponent<CharacterClothes>();
                if (cclothes != null) {
                    cclothes.SetSkinTexture(1);
                    cclothes.SetEyesColor(Color.red);
                }
                setupSkinForTeamIfRequired();
                System_AI.aiMgr.refreshPlayerCounts();

                if (myPC != null) {
                    for (int i = 0; i < followers.Count; i++) {
                        followers[i].forceTeamChange(AITeam.Zombies);
                    }
                    immediatelyRemoveNextOrCurWeapon();
                    System_Inventory.singleton.deleteAllIventorySlots();
                    System_HUD.singleton.TriggerFastNotifcation("You have been infected. Now you're zombie!", string.Empty, System_HUD.DefaultFastNotifDuration);
                }
                if (myAI != null) {
                    myAI.resetCharacterAI();
                }
                onHealthChange();
                return true;
            }
            // Real death: health is clamped to 0 before countAlives so the victim isn't counted in
            // its own rank.
            health = 0;
            rank = countAlives();

            if (myAI != null) {
                myAI.onCharacterDeath(oh);
            }

            // Non-local bodies are cleaned up by mode. A queen is removed after 15 s and leaves
            // its leader's followers. In beach-defence and tank modes others are removed after 10
            // s, and elsewhere they are hidden after 60 s.
            if (!bLocalPlayer) {
                if (isQueen()) {
                    System_UINotification.SafeShow("Queen has been defeated! Don't worry, you can respawn her again in Extras Menu!");
                    RemoveAfterTime r = this.gameObject.AddComponent<RemoveAfterTime>();
                    r.timeout = 15f;

                    if (myAI != null && myAI.myLeader != null) {
                        myAI.myLeader.onFollowerDeath(myAI);
                    }

                } else {
                    if (AIManager.aiGameMode == AIGameMode.DefendBeach ||
                        AIManager.aiGameMode == AIGameMode.TankAttack) {

                        RemoveAfterTime r = this.gameObject.AddComponent<RemoveAfterTime>();
                        r.timeout = 10f;

                    } else {
                        CharacterHideAftertime hideAfterTime = this.gameObject.AddComponent<CharacterHideAftertime>();
                        hideAfterTime.timeout = 60f;
                    }
                }
            }

            // The kill feed is raised here only offline, with "Zone" as the killer when there is
            // no attacker.
            if (NetGame.state == NetGameState.Offline) {
                string victim = getNickName();
                string killer;
                if (oh != null) {
                    killer = oh.getNickName();
                } else {
                    killer = "Zone";
                }
                System_Characters.Trigger_OnPlayerDeath(victim, killer, atkWpn);
            }
            System_AI.aiMgr.refreshPlayerCounts();

            if (myPC != null) {
                myPC.onPlayerDeath();
            }
            onHealthChange();
            return true;
        }
        onHealthChange();
        return false;
    }

    /// <summary>
    /// Changes team without touching the skin, and makes an AI drop its current enemy as if it had
    /// not seen one for a long time.
    /// </summary>
    private void forceTeamChange(AITeam nt) {
        team = nt;
        if (myAI != null) {
            myAI.enemy = null;
            myAI.timeSinceSeenEnemy = 10000;
        }
    }

    private bool isZombie() {
        return team == AITeam.Zombies;
    }

    public string getNickName() {
        // The local player's name comes from stored data; an AI's from its nickName; anything else
        // is "UnnamedPlayer".
        if (bLocalPlayer) return System_SimplyData.GetString("playername");
        
        if (myAI != null) {
            return myAI.nickName;
        }

        return "UnnamedPlayer";
    }

    /// <summary>
    /// Only tells None from Default. bForced skips the air check, which the landing sound needs: on
    /// the landing frame bOnGround still holds the previous frame's value.
    /// </summary>
    public CharacterAudio.GroundType detectGroundType(bool bForced) {
        if (!bForced) {
            if (isInAir()) {
                return CharacterAudio.GroundType.None;
            }
        }

        return CharacterAudio.GroundType.Default;
    }

    /// <summary>
    /// Runs only on the controller path of Update. Each active timer counts down, and the HUD text
    /// is rebuilt when a whole-second value changes: going from 3.02 to 2.99 makes 2, which differs
    /// from the stored 3. An end message shows on the frame a timer crosses 0.
    /// </summary>
    public void updateSpecialConditions() {
        bool bRefresh = false;
        if (remainingInvisibleModeTime > 0) {
            remainingInvisibleModeTime -= Time.deltaTime;
            int ic = (int)remainingInvisibleModeTime;
            if (ic != lastRemainingInvisibleModeTime) {
                bRefresh = true;
                lastRemainingInvisibleModeTime = ic;
            }

            // Invisibility is the only effect with visible state to undo, so its expiry also
            // restores the normal materials.
            if (remainingInvisibleModeTime <= 0) {
                SetTransparencyMode(false);

                System_UINotification.SafeShow("Your invisibility mode has ended! Now everyone can see you!");
            }
        }

        if (remainingSuperJumpModeTime > 0) {
            remainingSuperJumpModeTime -= Time.deltaTime;
            int ic = (int)remainingSuperJumpModeTime;
            if (ic != lastRemainingSuperJumpModeTime) {
                bRefresh = true;
                lastRemainingSuperJumpModeTime = ic;
            }

            if (remainingSuperJumpModeTime <= 0) {
                System_UINotification.SafeShow("Your super jump mode has ended! Now you are feeling heavy!");
            }
        }

        if (remainingSuperSpeedModeTime > 0) {
            remainingSuperSpeedModeTime -= Time.deltaTime;
            int ic = (int)remainingSuperSpeedModeTime;
            if (ic != lastRemainingSuperSpeedModeTime) {
                bRefresh = true;
                lastRemainingSuperSpeedModeTime = ic;
            }

            if (remainingSuperSpeedModeTime <= 0) {
                System_UINotification.SafeShow("Your super speed mode has ended! Now you are as slow as ebola!");
            }
        }

        if (remainingFlyingModeTime > 0) {
            remainingFlyingModeTime -= Time.deltaTime;
            int ic = (int)remainingFlyingModeTime;
            if (ic != lastRemainingFlyModeTime) {
                bRefresh = true;
                lastRemainingFlyModeTime = ic;
            }

            if (remainingFlyingModeTime <= 0) {
                System_UINotification.SafeShow("Your flying mode has ended! Now you will hit the ground!");
            }
        }

        if (bRefresh) {
            refreshSpecialConditionsText();
        }
    }

    void updateCharacterWeapon() {
        // Counts down only while still non-negative, so it settles just below 0 between shots.
        if (timeUntilNextAttack >= 0) {
            timeUntilNextAttack -= Time.deltaTime;
        }   

        // Ranged weapons fire while the button is held, the character isn't sprinting, the state
        // is Idle and the timer has run out, which gives automatic fire at fireRate. Grenades
        // instead start a throw and hide the weapon 0.5 s later.
        if (curWeapon != null && !hasMeleeWeapon()) {
            if (inp.bAttack && !isSprinting()) {
                if ((wpState) == CharWeaponState.Idle) {
                    if (timeUntilNextAttack <= 0) {
                        if (curWeapon.weaponClass == WeaponClass.Grenade) {
                            this.wpState = CharWeaponState.ThrowGrenade;
                            Invoke("detachAndThrowGrenade", 0.5f);
                        } else {
                            doFiring();
                        }
                    }
                }
            }
        } else {
            // Unarmed or melee: a punch is scheduled when the state allows, and switching to Melee
            // or MeleeMirrored blocks the next one until onAnyMeleePunchFinished resets it. The
            // counter's parity picks which hand punches.
            if (inp.bAttack) {
                if (wpState == CharWeaponState.NoWeapon || (wpState == CharWeaponState.Idle && hasMeleeWeapon())) {
                    Invoke("doMeleeDamage", 0.25f);
                    if (attackChangeCounter % 2 == 0) {
                        wpState = CharWeaponState.Melee;
                    } else {
                        wpState = CharWeaponState.MeleeMirrored;
                    }
                }
            }
        }
    }

    private void updateZoneDamage() {
        if (System_GameZone.gameZone != null) {
            if (System_GameZone.isWithinGameZone(transform.position) == false) {
                
                // Out of zone, one tick every 0.5 s: 10 damage for AI zombies, 1 for everyone
                // else.
                timeSinceLastZoneDamage += Time.deltaTime;
                if (timeSinceLastZoneDamage > 0.5f) {
                    int zoneDamage;
                    if (myAI != null) {
                        if (team == AITeam.Zombies) {
                            zoneDamage = 10;
                        } else {
                            zoneDamage = 1;
                        }
                    } else {
                        zoneDamage = 1;
                    }

                    applyDamage_offline(null, zoneDamage, ItemType.Zone);
                    timeSinceLastZoneDamage = 0;
                }
            }
        }

        // Drop-out mode deals 50 every frame below y = -10; tank mode deals 1550 every frame more
        // than 1 unit under the water level, or 50 below y = -100 when water is off.
        if (AIManager.aiGameMode == AIGameMode.DropOutGame) {
            Vector3 pos = transform.position;
            if (pos.y < -10) {
                applyDamage_offline(null, 50, ItemType.Zone);
            }
        }

        if (AIManager.aiGameMode == AIGameMode.TankAttack) {
            if (System_Water.isWaterEnabled()) {
                if (System_Water.singleton.waterManager.waterLevel - 1 > transform.position.y) {
                    applyDamage_offline(null, 1550, ItemType.Zone);
                }
            } else {
                if (transform.position.y < -100) {
                    applyDamage_offline(null, 50, ItemType.Zone);
                }
            }
        }
    }

    void Update() {
        // While the game is paused (speed under 0.01), only the player camera is updated.
        if (System_Main.gameSpeed < 0.01f) {
            if (myPC != null) myPC.updatePlayerCam();
            return;
        }

        // Zombies regenerate in every mode except Arena, clamped to ZOMBIE_HEALTH, and the HUD is
        // refreshed on each regenerating frame.
        if (team == AITeam.Zombies && isAlive() && AIManager.aiGameMode != AIGameMode.Arena) {
            if (health < ZOMBIE_HEALTH) {
                health += Time.deltaTime * ZOMBIE_HEALTH_REGEN_SPEED;
                if (health > ZOMBIE_HEALTH) {
                    health = ZOMBIE_HEALTH;
                }
                onHealthChange();
            }
        }

        
        // The counter rises only on the frame the button is released, not when it is pressed.
        if (inp.bAttack != bPrevBAttack) {
            if (inp.bAttack == false) {
                attackChangeCounter++;
            }
            bPrevBAttack = inp.bAttack;
        }

        // AI characters are always treated as grounded here; their weapon and zone logic runs
        // first, and a dead AI ragdolls before the controller checks below.
        if (myAI != null) {
            bOnGround = true;
            recalcEyes();

            updateCharacterWeapon();
            updateZoneDamage();

            if (hasVelocity()) {
                chrAudio.OnPlayerWalking(bLocalPlayer, CharacterAudio.GroundType.Default, 3f);
            }

            if (health <= 0) {
                startRagdollMode();
                return;
            }
        }

        // Everything below needs an active controller, so a seated or ragdolled character stops
        // here.
        if (controller == null) {
            return;
        }

        if (!controller.enabled) {
            return;
        }

        Vector3 pos = transform.position;
        // Falling below y = -1000 deals 5000 zone damage.
        if (pos.y < -1000f) {
            applyDamage_offline(null, 5000, ItemType.Zone);
        }
        updateZoneDamage();
        
        groundType = detectGroundType(false);
        if (health <= 0) {
            startRagdollMode();
            return;
        }

        updateCharacterWeapon();

        // Debug help text for the player when a DebugText object exists, plus the time since the
        // last server packet during network play.
        if (DebugText.Singleton != null && myPC != null) {
            Text d = DebugText.Singleton.txt;
            d.text = "1. No weapon" + System.Environment.NewLine +
                "2. Rifle" + System.Environment.NewLine +
                "3. WP_Pistol" + System.Environment.NewLine +
                "4. Grenade" + System.Environment.NewLine +
                "O - switch character" + System.Environment.NewLine +
                "LMB - fire" + System.Environment.NewLine +
                "RMB - aim TPS" + System.Environment.NewLine +
                "Q - aim FPS" + System.Environment.NewLine +
                "Shift - sprint (doesnt work while switching weapon)" + System.Environment.NewLine +
                "Weapon: " + getWeaponName() + System.Environment.NewLine +
                "Weapon state: " + wpState.ToString();

            if (NetGame.Singleton != null && NetGame.state == NetGameState.Playing) {
                d.text += System.Environment.NewLine +
                    "Time since last server packet: " + NetGame.Singleton.timeSinceLastServerPacket + "s" +
                    System.Environment.NewLine;
            }
        }

        // The landing sound plays only after more than 0.2 s in the air, so small bumps stay
        // silent.
        if (controller.isGrounded) {
            if (timeSinceInAir > 0.2f) {
                groundType = detectGroundType(true);
                chrAudio.OnPlayerLanded(bLocalPlayer, groundType);
            }
            timeSinceInAir = 0;
        } else {
            timeSinceInAir += Time.deltaTime;
        }

        timeSinceLastDamage += Time.deltaTime;
        // Player regeneration: 1 health per second after 3 s without damage, only below 50, never
        // for zombies, and not capped at maxHealth.
        if (timeSinceLastDamage > 3f && myPC != null && health < 50 && team != AITeam.Zombies) {
            health += Time.deltaTime * PLAYER_HEALTH_REGEN_SPEED;
            onHealthChange();
        }

        updateSpecialConditions();

        bOnGround = timeSinceInAir < minNotOnGroundTime;

        float spd = 0;
        bool bFly = isFlying();

        // Flying moves at 10 units per second, 40 with super speed, along the camera's facing
        // direction including its pitch. Input is normalised, so any stick input gives full speed.
        // Height is clamped to 200.
        if (bFly) {
            spd = 10;

            if (isSuperSpeed()) {
                spd *= 4;
            }

            Vector3 fDir = -this.myPC.dirToCam;
            Vector3 sDir = Vector3.Cross(Vector3.up, fDir);

            moveDirectionXZ = fDir * inp.forwardMove + sDir * inp.sideMove;
            moveDirectionXZ.Normalize();
            moveDirectionXZ *= spd;

            moveDirection = moveDirectionXZ;

            float maxFlyH = 200;
            if (transform.position.y > maxFlyH) {
                Vector3 r = transform.position;
                r.y = maxFlyH;
                transform.position = r;
            }

        } else {
            if (controller.isGrounded) {
                // The chute is unparented on the first grounded frame and left to fall on its own.
                if (parachute) {
                    Core.DebugLog("Detaching chute!");
                    this.parachute.transform.SetParent(null);
                    this.parachute.AddComponent<ParachuteFallWithoutPlayer>();
                    this.parachute = null;
                }

                // Local input (side, 0, forward) is turned into world space by the character's
                // rotation.
                moveDirectionXZ = new Vector3(inp.sideMove, 0, inp.forwardMove);
                moveDirectionXZ = transform.TransformDirection(moveDirectionXZ);

                // Sprint speed ignores crouch, aim and sideways scaling; draining stamina below
                // the threshold starts the 3 s lockout.
                if (isSprinting()) {
                    curSprintTime -= Time.deltaTime;
                    if (curSprintTime < minSprintTimeToStartSprint * 2) {
                        forcedNoSprintTime = 3f;
                    }
                    spd = sprintSpeed;
                } else {
                    // Speed is 0 with no input, walkSpeed while aiming, otherwise runSpeed.
                    // Crouching halves it, and sideways input scales it linearly from 1 down to
                    // 0.65: running at 4 with full side input gives 2.6.
                    if (Mathf.Abs(inp.sideMove) < 0.01f && Mathf.Abs(inp.forwardMove) < 0.01f) {
                        spd = 0;
                    } else {
                        if (isAiming()) {
                            spd = walkSpeed;
                        } else {
                            spd = runSpeed;
                        }
                    }

                    if (bCrouch) {
                        spd /= 2;
                    }

                    float sideMod = Mathf.Lerp(1f, 0.65f, 
                        Mathf.Clamp(Mathf.Abs(inp.sideMove), 0f, 1f)
                        );

                    spd *= sideMod;

                    curSprintTime += Time.deltaTime * 0.75f;
                    if (curSprintTime > maxSprintTime) curSprintTime = maxSprintTime;

                    if (forcedNoSprintTime > 0) {
                        forcedNoSprintTime -= Time.deltaTime;
                    }
                }

                
                // Super speed multiplies after every other choice, sprint included, so sprinting
                // at 9.5 becomes 38.
                if (isSuperSpeed()) {
                    spd *= 4;
                }

                if (bLocalPlayer) {
                    float prog = curSprintTime / maxSprintTime;
                    System_HUD.singleton.UpdateStaminaBar(prog);
                }

                moveDirectionXZ *= spd;

                moveDirection = moveDirectionXZ;

                // The jump sets the vertical speed directly; it only happens in this grounded
                // branch, where the vertical speed was just reset to 0.
                if (bJumpFlag) {
                    chrAudio.OnJump(bLocalPlayer);

                    if (isSuperJump()) {
                        moveDirection.y = superJumpSpeed;
                    } else {
                        moveDirection.y = jumpSpeed;
                    }
                    timeSinceJump = 0;
                }
            }
        }

        timeSinceJump += Time.deltaTime;

        // Yaw follows the input yaw only when not parachuting; the parachute branch steers with
        // side input.
        if (parachute == null) {

            angles.y = this.inp.yaw;
            setAnglesFast(angles);

            if (!bFly) {
                moveDirection.y -= gravity * Time.deltaTime * 2;

                // Shortly after touching ground, a tenfold extra downward pull presses the
                // controller onto the ground. It is held off for 0.2 s after a jump so the
                // take-off speed isn't cancelled.
                if (timeSinceInAir < 0.1f && timeSinceJump > 0.2f) {
                    moveDirection.y -= gravity * Time.deltaTime * 10;
                }
            }
        } else {
            //parachute mode

            float rotSpeed = 45;
            // Under a parachute, side input turns at 45 degrees per second. Horizontal speed eases
            // toward forward input times 2, with Lerp weighted by deltaTime. Vertical speed keeps
            // falling by 0.5 per second squared, with no reset while airborne.
            angles.y += inp.sideMove * Time.deltaTime * rotSpeed;
            setAnglesFast(angles);

            Vector3 toDir = transform.forward * inp.forwardMove * 2;
            
            moveDirection.x = Mathf.Lerp(moveDirection.x, toDir.x, 1* Time.deltaTime);
            moveDirection.z = Mathf.Lerp(moveDirection.z, toDir.z, 1 * Time.deltaTime);
            moveDirection.y -= 0.5f * Time.deltaTime;
        }

        recalcEyes();

        //apply movement
        bool bMovementBlocked = myAI != null && myAI.bMovementDisabled && controller.isGrounded;

        // A movement-disabled AI is held only while grounded, so it still falls if airborne.
        if (!bMovementBlocked) {
            Vector3 pz = transform.position;
            controller.Move(moveDirection * Time.deltaTime);
            lastMoveDirectionUsedForCharMove = moveDirection;
            lastMoveDirectionUsedForCharMove.Normalize();
            lastMoveDirectionUsedForCharMoveXZ = moveDirection;
            lastMoveDirectionUsedForCharMoveXZ.y = 0;
            lastMoveDirectionUsedForCharMoveXZ.Normalize();

            // Displacement is old minus new position; only its squared length is used, so the sign
            // doesn't matter.
            Vector3 delta = pz - transform.position;

            recalcEyes();

            // Both walking events need the AI manager: it is told at most once per second, while
            // the footstep sound fires every frame that has enough speed and real movement.
            if (System_AI.aiMgr != null) {
                if (timeUntilNextWalkEvent <= 0) {
                    if (Mathf.Abs(spd) > deltaUseSpeed) {
                        float m = delta.sqrMagnitude;
                        if (m > deltaRealMove) {
                            System_AI.aiMgr.OnCharacterWalking(this, groundType, spd);
                            timeUntilNextWalkEvent = INTERVAL_BETWEEN_AI_WALK_SOUND_EVENTS;
                        }
                    }
                } else {
                    timeUntilNextWalkEvent -= Time.deltaTime;
                }

                if (Mathf.Abs(spd) > deltaUseSpeed) {
                    float m = delta.sqrMagnitude;
                    if (m > deltaRealMove) {
                        chrAudio.OnPlayerWalking(bLocalPlayer, groundType, spd);
                    }
                }
            }
        }

        // Cleared every frame, so a press from a frame in the air is not kept for landing.
        bJumpFlag = false;

        if (myPC != null) {
            myPC.updatePlayerCam();
        }
    }

    public bool hasMeleeWeapon() {
        if (this.curWeapon == null) return false;
        if (this.curWeapon.weaponClass == WeaponClass.Melee) return true;
        return false;
    }

    /// <summary>
    /// Lists each running power-up with its whole seconds left, skipping ones at 0, then one QUEEN
    /// health line per follower, and pushes the text to the HUD's left label.
    /// </summary>
    public void refreshSpecialConditionsText() {
        string s = string.Empty;
        if (this.isInvisible()) {
            if (lastRemainingInvisibleModeTime > 0) {
                s += "INVISIBILITY: " + lastRemainingInvisibleModeTime + "\n";
            }
        }
        if (isFlying()) {
            if (lastRemainingFlyModeTime > 0) {
                s += "FLYING: " + lastRemainingFlyModeTime + "\n";
            }
        }
        if (isSuperSpeed()) {
            if (lastRemainingSuperSpeedModeTime > 0) {
                s += "SUPER SPEED: " + lastRemainingSuperSpeedModeTime + "\n";
            }
        }
        if (isSuperJump()) {
            if (lastRemainingSuperJumpModeTime > 0) {
                s += "SUPER JUMP: " + lastRemainingSuperJumpModeTime + "\n";
            }
        }

        for (int i = 0; i < followers.Count; i++) {
            Character fl = followers[i];
            if (fl != null) {
                s += "QUEEN: " + (int) fl.health + "HP \n";
            }
        }

        System_HUD.singleton.uiHud.UpdateLeftScreenLabel(s);
    }

    int getHealthPercentage() {
        float hpfrac = health / maxHealth;
        int percentHp = (int)(hpfrac * 100);
        return percentHp;
    }

    bool isSuperSpeed() {
        if (remainingSuperSpeedModeTime > 0) {
            return true;
        }
        return false;
    }

    public Vector3 getEyes() {
        return lastEyes;
    }

    /// <summary>
    /// Eye height above the transform's origin: -0.2 in a vehicle, 0.75 crouched, 1.1 standing.
    /// </summary>
    internal void recalcEyes() {
        float eyesFrac;
        if (currentVehicle != null) {
            eyesFrac = -0.2f;
        } else if (bCrouch) {
            eyesFrac = 0.75f;
        } else {
            eyesFrac = 1.1f;
        }

        lastEyes = transform.position + Vector3.up * eyesFrac;
    }

    public bool isFlying() {
        return (remainingFlyingModeTime > 0);
    }

    public bool isInvisible() {
        return (remainingInvisibleModeTime > 0);
    }

    /// <summary>
    /// Invisibility replaces the remaining time and tells the AI manager; super speed, super jump
    /// and flying add to it, so 20 s left plus enableSuperSpeedMode(10) gives 30.
    /// </summary>
    internal void enableInvisibleMode(float v) {
        this.remainingInvisibleModeTime = v;
        AIManager.onCharacterBecameInvisible(this);
    }

    internal void enableSuperSpeedMode(float v) {
        remainingSuperSpeedModeTime += v;
    }

    internal void enableSuperJumpMode(float v) {
        remainingSuperJumpModeTime += v;
    }

    public bool isSuperJump() {
        if (remainingSuperJumpModeTime > 0) {
            return true;
        }
        return false;
    }

    internal void enableFlyingMode(float v) {
        remainingFlyingModeTime += v;
    }

    /// <summary>
    /// Skips a rotation when the yaw changed by less than 0.1 degrees for the local player, or 1
    /// degree for others, measured from the last applied pa. Only y is compared, but the whole
    /// vector is applied.
    /// </summary>
    void setAnglesFast(Vector3 na) {

        if (bLocalPlayer) {
            if (Mathf.Abs(na.y - pa.y) < 0.1f) return;
        } else {
            if (Mathf.Abs(na.y - pa.y) < 1f) return;
        }

        transform.eulerAngles = na;
        pa = na;
    }

    /// <summary>
    /// Animation callback for both punch sides. If the button is still held while unarmed, the
    /// counter is bumped so the next punch uses the other hand. Returning to Idle or NoWeapon lets
    /// updateCharacterWeapon start the next punch.
    /// </summary>
    void onAnyMeleePunchFinished() {
        if (this.wpState == CharWeaponState.MeleeMirrored || this.wpState == CharWeaponState.Melee) {
            if (inp.bAttack) {
                if (curWeapon == null) {
                    attackChangeCounter++;
                }
            }
            
            if (hasMeleeWeapon()) {
                this.wpState = CharWeaponState.Idle;
            } else {
                this.wpState = CharWeaponState.NoWeapon;
            }
        }
    }

    internal void onMeleePunchMirroredFinished() {
        onAnyMeleePunchFinished();
    }

    internal void onMeleePunchFinished() {
        onAnyMeleePunchFinished();
    }
    
    public bool isWithinGameZone() {
        return System_GameZone.isWithinGameZone(this.transform.position);
    }

    /// <summary>
    /// Stamina is capped at maxSprintTime, with no lower limit.
    /// </summary>
    internal void addStamina(int val) {
        curSprintTime += val;
        
        if (curSprintTime > maxSprintTime) {
            curSprintTime = maxSprintTime;
        }
    }

    /// <summary>
    /// Health is capped at maxHealth; a negative val can push it to 0 or below without any death
    /// handling here.
    /// </summary>
    internal void addHealth(int val) {
        health += val;
        if (health > maxHealth) {
            health = maxHealth;
        }
        onHealthChange();
    }

    internal void onWeaponReloadFinished() {
        if (this.wpState == CharWeaponState.Reload) {
            this.wpState = CharWeaponState.Idle;
        }
    }

    /// <summary>
    /// Removes only one weapon per call: the pending one if there is one (ending a Raise),
    /// otherwise the held one. Then the muzzle reference is refreshed.
    /// </summary>
    internal void immediatelyRemoveNextOrCurWeapon() {
        if (nextWeapon != null) {
            Destroy(nextWeapon.gameObject);
            if (wpState == CharWeaponState.Raise) {
                wpState = CharWeaponState.NoWeapon;
            }
            nextWeapon = null;
        } else if (curWeapon != null) {
            Destroy(curWeapon.gameObject);
            curWeapon = null;
            this.wpState = CharWeaponState.NoWeapon;
        }
        refreshMuzzleRef();
    }

    internal void onHealthChange() {
        if (bLocalPlayer) {
            float prog;
            if (currentVehicle != null) {
                prog = currentVehicle.getHealthFrac();
            } else {
                prog = health / maxHealth;
            }
            if (System_HUD.singleton != null) {
                System_HUD.singleton.UpdateHpBar(prog);
            }
        }
    }

    internal void removeCurrentWeapon() {
        if (curWeapon == null) return;

        Destroy(curWeapon.gameObject);

        curWeapon = null;
        this.wpState = CharWeaponState.NoWeapon;
        refreshMuzzleRef();
    }
    
    internal int getNetClientId() {
        NetPlayer np = GetComponent<NetPlayer>();
        if (np == null) return -1;
        return np.playerID;
    }

    /// <summary>
    /// Sprinting needs the sprint button, an Idle or NoWeapon state and, with the limit on, no
    /// lockout and stamina above minSprintTimeToStartSprint.
    /// </summary>
    internal bool isSprinting() {
        if (inp == null) return false;
        if (!inp.bSprint) return false;
        if (wpState != CharWeaponState.Idle && wpState != CharWeaponState.NoWeapon) return false;
        if (bSprintLimitEnabled) {
            if (forcedNoSprintTime > 0) return false;
            if (curSprintTime <= minSprintTimeToStartSprint) return false;
        }
        return true;
    }

    /// <summary>
    /// Runs 1 s after startReload through Invoke by name, and only fills the clip for the local
    /// player. Example: clip 30 holding 12 needs 18; with 10 rounds in the inventory it loads 10,
    /// with 50 it loads 18. The wpState stays Reload until onWeaponReloadFinished.
    /// </summary>
    private void ReloadFillClip() {
        if (!bLocalPlayer) return;
        if (curWeapon == null) return;
        if (!isAlive()) return;
        Core.DebugLog("Character::startReload: ReloadFillClip called");

        SlotType actiSlot = System_Characters.getActiveSlotType();
        InventorySlot curSlot = System_Inventory.singleton.getInventorySlotOfSlotType(actiSlot);

        if (curSlot == null) return;
        
        ItemType ammo = curWeapon.ammoType;
        int deltaClip = curWeapon.maxClip - curSlot.count;

        Core.DebugLog("ReloadfillClip: MaxClip is " + curWeapon.maxClip + ", cur is " + curSlot.count + ", so i need to get " + deltaClip + " bullets");

        int totalBullets = System_Inventory.singleton.getItemCount(ammo);
        int loadBullets = (totalBullets <= deltaClip) ? totalBullets : deltaClip;

        Core.DebugLog("Player has " + totalBullets + " rounds, so I will load " + loadBullets);

        curSlot.count += loadBullets;
        if (!System_Inventory.singleton.takeFunds(ammo, loadBullets)) {
            Core.DebugLog("startReload: somehow takeFunds failed?!");
            return;
        }

        System_Characters.Trigger_OnLocalPlayerChangedActiveWeapon(actiSlot);
        System_Inventory.singleton.onInventoryModified();
    }

    /// <summary>
    /// Refuses a second reload while one runs; the state blocks firing until the reload-finished
    /// callback.
    /// </summary>
    internal void startReload() {
        if (curWeapon == null) {
            Core.DebugLog("Character::startReload: can't start reload because weapon is null");
            return;
        }
        if (wpState == CharWeaponState.Reload) {
            Core.DebugLog("Character::startReload: alreaedy reloading");
            return;
        }
        
        wpState = CharWeaponState.Reload; 
        Invoke("ReloadFillClip", 1f);

        chrAudio.OnReload(bLocalPlayer, curWeapon.itemType, curWeapon);
    }

    internal int getCurWeaponID() {
        if (curWeapon == null) return -1;
        return curWeapon.weaponId;
    }

    internal int getNextWeaponID() {
        if (nextWeapon == null) return -1;
        return nextWeapon.weaponId;
    }

    /// <summary>
    /// Looks for an attach bone in order: "bb_male_RightHand", an existing "MyGunBoneFixDummy", or
    /// a new dummy of that name created under "Hand_R" or "Chr_RightHand" with fixed offsets. The
    /// dummy is made once and reused. If nothing is found, the weapon keeps its current parent.
    /// </summary>
    public void attachWeapon(Weapon w) {
        if (w == null) return;

        Transform wpnAttach = transform.FindDeepChild("bb_male_RightHand");

        if (wpnAttach == null) {
            string nameFixedBone = "MyGunBoneFixDummy";
            wpnAttach = transform.FindDeepChild(nameFixedBone);
            if (wpnAttach == null) {
                Transform hand = transform.FindDeepChild("Hand_R");
                if (hand != null) {
                    GameObject dmy = new GameObject(nameFixedBone);
                    dmy.transform.SetParent(hand);
                    dmy.transform.localPosition = new Vector3(0.164f, 0.007f, 0.011f);
                    dmy.transform.localEulerAngles = new Vector3(87.33701f, 217.902f, 136.632f);
                    dmy.transform.localScale = Vector3.one * 0.04f;
                    wpnAttach = dmy.transform;
                } else {
                    hand = transform.FindDeepChild("Chr_RightHand");
                    if (hand != null) {
                        GameObject dmy = new GameObject(nameFixedBone);
                        dmy.transform.SetParent(hand);
                        dmy.transform.localPosition = Vector3.zero;
                        dmy.transform.localEulerAngles = new Vector3(0, 0, 90f);
                        dmy.transform.localScale = Vector3.one * 0.01f;
                        wpnAttach = dmy.transform;
                    }
                }
            }
        }

        // worldPositionStays false keeps the weapon's local values, which the per-class switch
        // below then overwrites.
        if (wpnAttach != null) {
            w.transform.SetParent(wpnAttach.transform, false);
        }
        
        // Offsets are chosen by weapon class and, for rifles and pistols, by uiName. Grenades get
        // only scale and rotation and keep their existing local position.
        switch (w.weaponClass) {
            case WeaponClass.Rifle:
                if (w.uiName.CompareTo("M249") == 0) {
                    w.transform.localPosition = new Vector3(-8.5f, 5.3f, 6.4f);
                    w.transform.localEulerAngles = new Vector3(-11.547f, 82.383f, 94.59701f);
                    w.transform.localScale = Vector3.one * 110;
                } else if (w.uiName.CompareTo("G36") == 0 || w.uiName.CompareTo("Bazooka") == 0) {
                    w.transform.localPosition = new Vector3(0.1f, -20.6f, 2.5f);
                    w.transform.localEulerAngles = new Vector3(5.873f, -6.262f, -352.078f);
                    w.transform.localScale = Vector3.one * 85;
                    if (w.itemType == ItemType.WP_Bazooka) w.transform.localScale *= 1.5f;
                } else {
                    w.transform.localPosition = new Vector3(0.3f, -22.1f, -2.7f);
                    w.transform.localEulerAngles = new Vector3(-79.452f, -53.359f, -131.68f);
                    w.transform.localScale = Vector3.one * 0.45f / 0.009331432f;
                }
                break;

            case WeaponClass.Pistol:
                if (w.uiName.CompareTo("Makarov") == 0) {
                    w.transform.localScale = Vector3.one * 3f;
                    w.transform.localEulerAngles = new Vector3(-109.767f, -205.584f, 28.20699f);
                    w.transform.localPosition = new Vector3(-2.73f, -17.67f, -1.76f);
                } else {
                    w.transform.localPosition = new Vector3(-3.111449f,
                        -11.62661f, 1.178442f);
                    w.transform.localEulerAngles = new Vector3(106.227f, -42.125f, -47.48199f);
                    w.transform.localScale = Vector3.one * 120;
                }
                break;

            case WeaponClass.Grenade:
                w.transform.localScale = Vector3.one * 2f;
                w.transform.localEulerAngles = new Vector3(0, 0, 0);
                break;

                
            case WeaponClass.Melee:
                w.transform.localScale = Vector3.one * 150;
                w.transform.localEulerAngles = new Vector3(5.765f, 32.508f, 3.662f);
                w.transform.localPosition = new Vector3(-12.3f, -13.4f, 44.8f);
                break;
        }
        // The weapon is activated at once, even while a raise is still running.
        w.transform.gameObject.SetActive(true);
    }

    public bool isSwitchingWeapon() {
        if (nextWeapon != null) return true;
        if (wpState == CharWeaponState.Raise) return true;
        if (wpState == CharWeaponState.Lower) return true;
        return false;
    }

    /// <summary>
    /// Swaps immediately, with no lower or raise: the old held object is destroyed, the pending
    /// slot is cleared, and the state goes to Idle.
    /// </summary>
    public void setWeaponNow(Weapon p) {
        if (curWeapon != null) {
            Destroy(curWeapon.gameObject);
        }
        curWeapon = p;

        if (curWeapon != null) {
            attachWeapon(curWeapon);
        }

        nextWeapon = null;
        this.wpState = CharWeaponState.Idle;
        this.refreshMuzzleRef();
    }

    internal bool isParachuting() {
        if (parachute != null) return true;
        return false;
    }

    /// <summary>
    /// Callback once the lowering animation ends. It cancels the delayed hide, destroys the held
    /// weapon, then starts raising the pending one, or leaves the character unarmed when none is
    /// pending.
    /// </summary>
    public void onWeaponPutawayFinished() {
        if (curWeapon == null) {
            return;
        }

        CancelInvoke("hideCurWeapon");
        curWeapon.gameObject.active = false;
        curWeapon.transform.SetParent(null);
        Destroy(curWeapon.gameObject);
        curWeapon = null;

        if (nextWeapon != null) {
            Core.DebugLog("onWeaponPutawayFinished: weapon pat away, so raisinh new one");

            this.wpState = CharWeaponState.Raise;
            attachWeapon(nextWeapon);
            Invoke("showNextWeapon", 0.8f / CharacterAnimator.weaponChangeAnimSpeed);

        } else {
            Core.DebugLog("onWeaponPutawayFinished: weapon pat away, so now player is unarmed");
            this.wpState = CharWeaponState.NoWeapon;
        }

        refreshMuzzleRef();
    }

    /// <summary>
    /// Ends a throw started in updateCharacterWeapon by destroying the thrown weapon; it ignores
    /// the call in any other state.
    /// </summary>
    internal void onThrowAnimDone() {
        if (wpState != CharWeaponState.ThrowGrenade) return;
        wpState = CharWeaponState.NoWeapon;
        Destroy(curWeapon.gameObject);
        curWeapon = null;
    }

    /// <summary>
    /// Callback once raising ends: the pending weapon becomes current and Idle, and the delayed
    /// showNextWeapon is cancelled because the weapon is shown here.
    /// </summary>
    internal void onWeaponRaiseFinished() {
        if (wpState != CharWeaponState.Raise) return;

        if (nextWeapon == null) return;

        CancelInvoke("showNextWeapon");

        curWeapon = nextWeapon;
        nextWeapon = null;
        curWeapon.gameObject.SetActive(true);
        wpState = CharWeaponState.Idle;
        refreshMuzzleRef();
    }

    /// <summary>
    /// hideCurWeapon and showNextWeapon are only called through Invoke and CancelInvoke by name, so
    /// renaming them silently breaks weapon switching.
    /// </summary>
    private void hideCurWeapon() {
        if (curWeapon != null) {
            curWeapon.gameObject.active = false;
        }
    }

    private void showNextWeapon() {
        if (nextWeapon != null) {
            nextWeapon.gameObject.active = true;
        }
    }

    public void setNextWeapon(Weapon w) {

        // Two paths. When unarmed, the new weapon is attached now, shown after 0.8 /
        // weaponChangeAnimSpeed seconds, and the state becomes Raise. When armed, the current one
        // is hidden after 1.5 / weaponChangeAnimSpeed seconds and the state becomes Lower, with
        // onWeaponPutawayFinished raising the pending one later. A null w while armed ends
        // unarmed.
        if (w == null && curWeapon == null) return; //null => player already is unarmed

        if (curWeapon == null) {
            //player has no current weapon
            
            attachWeapon(w);

            if (wpState != CharWeaponState.Raise) {
                Invoke("showNextWeapon", 0.8f / CharacterAnimator.weaponChangeAnimSpeed);
                this.wpState = CharWeaponState.Raise;
                this.chrAudio.OnHideWeapon(bLocalPlayer, w.itemType);
            }
            
        } else {
            // A repeated call during Lower only replaces the pending weapon, without restarting
            // the hide timer or sound.
            if (wpState != CharWeaponState.Lower) {
                Invoke("hideCurWeapon", 1.5f / CharacterAnimator.weaponChangeAnimSpeed);
                this.wpState = CharWeaponState.Lower;
                this.chrAudio.OnHideWeapon(bLocalPlayer, curWeapon.itemType);
            }
        }

        nextWeapon = w;
    }

    internal bool isInAir() {
        if (bOnGround) return false;
        return true;
    }

    internal bool isCrouched() {
        if (bCrouch) return true;
        return false;
    }

    internal bool isAttackHeld() {
        if (inp.bAttack) return true;
        return false;
    }

    internal bool isAiming() {
        if (inp.bAim) return true;
        return false;
    }

    internal void testWeapon_grenade() {
        testWeapon(2);
    }

    internal void testWeapon_mak() {
        testWeapon(3);
    }

    internal void testWeapon_ak() {
        testWeapon(0);
    }

    internal void testWeapon_pistol() {
        testWeapon(1);
    }

    /// <summary>
    /// Starts putting the weapon away when armed; ignored while a switch is running.
    /// </summary>
    internal void testWeapon_none() {
        if (isSwitchingWeapon()) return;
        if (getCurWeaponID() != -1) {
            setNextWeapon(null);
        }
    }

    /// <summary>
    /// Ignored mid-switch or while parachuting, and when the id is already held; otherwise
    /// WeaponManager makes a new instance that goes through setNextWeapon.
    /// </summary>
    public void testWeapon(int id) {
        if (isSwitchingWeapon()) return;
        if (isParachuting()) return;
        if (getCurWeaponID() != id) {
            Weapon w = WeaponManager.Singleton.instanceWeaponForId(id);
            setNextWeapon(w);
        }
    }

    public void enableAnimationOverride() {
        // Caches ca on demand, since this may be called before Start has cached it.
        if (ca == null) ca = GetComponent<CharacterAnimator>();
        ca.enableAnimationOverride();
    }

    public void setAnimation(CharacterState an) {
        ca.setAnimation(an, false);
    }

    public void setTorsoAnimation(CharacterTorsoState an) {
        ca.setTorsoAnimation(an);
    }

    public bool repairLastUsedVehicle() {
        if (lastUsedVehicle != null) {
            lastUsedVehicle.repairTank();
            return false;
        }
        return true;
}

    /// <summary>
    /// Leaves any current vehicle first, takes ownership, and disables the controller, which also
    /// makes startRagdollMode return early while seated. Without a turret the character sits at the
    /// seat position lowered by 0.569. With a turret it rides at the commander position, and the
    /// seat only matters for getting out.
    /// </summary>
    public void warpToVehicle(Vehicle v, int seat)
    {
        if (currentVehicle != null) {
            removeFromVehicle();
        }

        currentVehicle = v;
        lastUsedVehicle = currentVehicle;
        currentVehicleSeat = seat;
        currentVehicle.owner = this;
        controller.enabled = false;

        if (v.turret == null) {
            transform.SetParent(v.transform);

            transform.localPosition = v.GetSeatLocalPosition(seat);
            transform.localPosition =
                new Vector3(transform.localPosition.x,
                            transform.localPosition.y - 0.569f,
                            transform.localPosition.z);
            transform.localRotation = Quaternion.identity;
        } else {
            transform.SetParent(v.turret.transform);
            transform.localPosition = v.GetTankTurretCommanderLocalPos();
            transform.localRotation = Quaternion.identity;
        }

        ca.setAnimation(CharacterState.SittingIdle, true);

        // Called after currentVehicle is set, so the HUD bar switches to the vehicle's health.
        onHealthChange();
        if (bLocalPlayer) {
            this.myPC.updatePlayerCam();
        }
        this.recalcEyes();
    }

    public void removeFromVehicle()
    {
        // Does nothing when not seated; otherwise unparents, hands the vehicle back and places the
        // character beside its seat.
        if (currentVehicle == null) return;

        onHealthChange();

        transform.SetParent(null);
        currentVehicle.owner = null;
        VehiclePhysics vehiclePhysics = currentVehicle.GetComponent<VehiclePhysics>(); // the driver lets go of the controls
        vehiclePhysics.controlVertical = vehiclePhysics.controlHorizontal = vehiclePhysics.controlHandbrake = 0;
        bJumpFlag = false; // Space was the handbrake
        transform.position = currentVehicle.GetNearVehiclePositionForSeat(currentVehicleSeat);

        currentVehicle = null;
        // Restores the controller that warpToVehicle disabled, so Update moves the character
        // again.
        controller.enabled = true;

        ca.setAnimation(CharacterState.UnarmedIdle, true);

        this.recalcEyes();
    }

    public bool isInVehicle() {
        if (currentVehicle == null) return false;
        else return true;
    }

    /// <summary>
    /// Measures from each character's cached eyes, with a strict less-than on squared distance, and
    /// includes dead characters and the caller.
    /// </summary>
    public static List<Character> getCharactersInRange(Vector3 pos, float radius) {
        float radiusSQ = radius * radius;

        List<Character> res = new List<Character>();
        for (int i = 0; i < chars.Count; i++) {
            Character ci = chars[i];
            Vector3 d = ci.getEyes() - pos;
            float distSQ = d.sqrMagnitude;
            if (distSQ < radiusSQ) {
                res.Add(ci);
            }
        }
        return res;
    }
}
