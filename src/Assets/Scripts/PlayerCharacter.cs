  /*
   * Drives the local player: it turns look and move input into character movement and a
   * third-person orbit camera, and handles the player's inventory, pickups, reloads, death and
   * purchasable extras. Each frame, Update adds look input to camYaw and camPitch, clamps the
   * pitch, and writes movement into the CharacterInput, or into VehiclePhysics while driving.
   * updatePlayerCam then places the camera in one of two ways: at eye height with a separate view
   * weapon when scoped, or on an orbit around a focus point that a raycast pulls in. When aim
   * assist applies, it can also nudge the angles toward a visible enemy. Awake and Start both set
   * the static Singleton, which the static helpers use. setupExtras registers this object so that
   * OnExtraBought receives purchases, matched by the same id strings.
   */
  using System;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.SceneManagement;

  /// <summary>
  /// Implements IListener_Extras so setupExtras can register this instance with the extras UI and
  /// receive OnExtraBought.
  /// </summary>
  public class PlayerCharacter : MonoBehaviour, IListener_Extras
  {
    /// <summary>
    /// Fetched in both Awake and Start; only read for the slot-0 addon id that enlarges the camera
    /// focus offset.
    /// </summary>
    public CharacterAddons addons;
    /// <summary>
    /// Set in both Awake and Start, so the last PlayerCharacter to run either one becomes the
    /// instance that setTeam, getKillCount and onPlayerDeath use.
    /// </summary>
    public static PlayerCharacter Singleton;
    /// <summary>
    /// Helper object created once in Awake. The orbit camera positions and orients it each update,
    /// then copies its pose onto the main camera.
    /// </summary>
    private GameObject camTarget;
    public Character ch;
    public CharacterInput inp;
    /// <summary>
    /// Pitch limits in degrees, enforced in Update after look input is added.
    /// </summary>
    private float maxPitch = 88f;
    private float minPitch = -88f;
    /// <summary>
    /// Camera angles in degrees. Movement and turret yaw use camYaw + 180: with camYaw 180 the
    /// camera sits toward -z of its look point, and the character yaw of 360 faces +z, away from
    /// the camera.
    /// </summary>
    private float camPitch;
    private float camYaw = 180f;
    /// <summary>
    /// Orbit distances for normal and aiming views. Update raises camRadius to at least 0.5 and a
    /// vehicle multiplies the chosen radius by 3.5.
    /// </summary>
    public float camRadius = 2.2f;
    public float aim_camRadius = 1f;
    /// <summary>
    /// Focus offsets in the player's local space, rotated by transform.rotation before being added
    /// to the pivot. bigHats_focusOfs is added on top for certain addons.
    /// </summary>
    public Vector3 focusOfs = new Vector3(0.56f, 1.75f, -0.15f);
    public Vector3 aim_focusOfs = new Vector3(0.8f, 1.54f, -0.38f);
    public Vector3 bigHats_focusOfs = new Vector3(0.3f, 0.3f, -0.2f);
    /// <summary>
    /// Added in world space to the look-at point while crouching, moving it 0.4 down.
    /// </summary>
    public float crouchCamOfs = -0.4f;
    private Vector3 camOfs;
    private Vector3 camLookAt;
    private float slerpSpeed = 0.1f;
    public float lerpSpeedPos = 10f;
    public float lerpSpeedRot = 10f;
    /// <summary>
    /// Multiplies focus.y while crouching. For example, 1.75 becomes 1.8375, and crouchCamOfs then
    /// lowers the look-at point by a further 0.4.
    /// </summary>
    public float crouchFocusOfsDelta = 1.05f;
    private Vector3 dir;
    /// <summary>
    /// Unit vector from the look-at point toward the unobstructed camera position, recomputed on
    /// every third-person camera update.
    /// </summary>
    public Vector3 dirToCam;
    /// <summary>
    /// Weapon instance shown only in scope mode. It is kept matched to the character's current
    /// weapon and destroyed when the scope is left.
    /// </summary>
    private Weapon viewWeapon;
    /// <summary>
    /// Hold this frame's look-axis values, copied directly with no smoothing, with Y negated; both
    /// are zero when no look action exists.
    /// </summary>
    private float smootherInputX;
    private float smootherInputY;
    /// <summary>
    /// Last crosshair visibility sent to the HUD, so ToggleCrosshair is called only when the state
    /// changes.
    /// </summary>
    private bool lastCrossState = false;
    /// <summary>
    /// Reset to 0 on each frame attack is held and grows by deltaTime otherwise. Starting at 1000
    /// means it begins as if attack had been released long ago.
    /// </summary>
    private float timeSinceAttackReleased = 1000f;
    private Vector3 halves = new Vector3(0.5f, 0.5f);
    /// <summary>
    /// Countdown in game-scaled seconds between "outside game zone" warnings.
    /// </summary>
    private float timeUntilNextLeftZoneWarning;
    public ItemPickup lastPickupHit;
    /// <summary>
    /// Time.time of the last no-ammo HUD notification, used to show it at most once per second.
    /// </summary>
    private float lastFastNotifToReloadTime;
    /// <summary>
    /// World position recorded at the player's most recent death by onPlayerDeath.
    /// </summary>
    public static Vector3 lastDeathPosition = Vector3.zero;

    /// <summary>
    /// Returns the same value as getRotY.
    /// </summary>
    public float getCamYaw()
    {
      return this.camYaw;
    }


    /// <summary>
    /// Creates the camera helper object and binds the Character back to this controller with the
    /// player team. If there is no Character component, neither the binding nor the team is set.
    /// </summary>
    private void Awake()
    {
      PlayerCharacter.Singleton = this;
      this.inp = this.GetComponent<CharacterInput>();
      this.ch = this.GetComponent<Character>();
      // camTarget exists only after Awake, so updatePlayerCam must not run before it.
      this.camTarget = new GameObject("CamTarget");
      if (this.ch != null)
      {
        this.ch.myPC = this;
        this.ch.team = AIManager.playerTeam;
      }
      this.addons = this.GetComponent<CharacterAddons>();
    }

    /// <summary>
    /// Passes through the Character's result. With no Character it returns true, which
    /// OnExtraBought's repair branch treats as failure and disallows the purchase.
    /// </summary>
    public bool repairLastUsedVehicle()
    {
      if (this.ch != null)
        return this.ch.repairLastUsedVehicle();
      return true;
    }

    /// <summary>
    /// Chooses the loadout in three ways. A bazooka-only game gives a bazooka plus 20 rockets, or
    /// 60 in the zombie modes, and no gun. When the bazooka is merely enabled, it gives the bazooka
    /// plus 3 rockets (6 in the zombie modes) and then a gun. Otherwise, including when
    /// WeaponManager is missing, it gives only a gun.
    /// </summary>
    public void giveStartingItems()
    {
      if (WeaponManager.Singleton != null && WeaponManager.Singleton.isOnlyBazookaGame())
      {
        System_Inventory.singleton.addItem(ItemType.WP_Bazooka, 1, false, false);
        if (AIManager.aiGameMode == AIGameMode.Zombie1vsAll || AIManager.aiGameMode == AIGameMode.ZombieTDM)
          System_Inventory.singleton.addItem(ItemType.Ammo_Rocket, 60, false, false);
        else
          System_Inventory.singleton.addItem(ItemType.Ammo_Rocket, 20, false, false);
      }
      else if (WeaponManager.Singleton != null && WeaponManager.Singleton.isBazookaEnabled())
      {
        System_Inventory.singleton.addItem(ItemType.WP_Bazooka, 1, false, false);
        if (AIManager.aiGameMode == AIGameMode.Zombie1vsAll || AIManager.aiGameMode == AIGameMode.ZombieTDM)
          System_Inventory.singleton.addItem(ItemType.Ammo_Rocket, 6, false, false);
        else
          System_Inventory.singleton.addItem(ItemType.Ammo_Rocket, 3, false, false);
        this.giveStartingItems_ONLYGUNs();
      }
      else
        this.giveStartingItems_ONLYGUNs();
    }

    /// <summary>
    /// Sets the pitch directly. The ±88 clamp is applied only in the next Update, after look input
    /// is added.
    /// </summary>
    internal void setRotX(float rotX)
    {
      this.camPitch = rotX;
    }

    public float getRotX()
    {
      return this.camPitch;
    }

    public float getRotY()
    {
      return this.camYaw;
    }

    internal void setRotY(float rotY)
    {
      this.camYaw = rotY;
    }

    /// <summary>
    /// Moves the transform only, without the enable and respawn steps that respawnAt performs.
    /// </summary>
    internal void setPlayerPosition(Vector3 np)
    {
      this.transform.position = np;
    }

    public void giveStartingItems_ONLYGUNs()
    {
      // The integer overload excludes the upper bound, so num is 0 to 4. Values 0 to 2 give a G36
      // (three in five), 3 gives an AK47 and 4 gives the heavy machine gun.
      int num = UnityEngine.Random.RandomRange(0, 5);
      if (num == 0)
        System_Inventory.singleton.addItem(ItemType.WP_G36, 30, false, false);
      else if (num == 1)
        System_Inventory.singleton.addItem(ItemType.WP_G36, 30, false, false);
      else if (num == 2)
        System_Inventory.singleton.addItem(ItemType.WP_G36, 30, false, false);
      else if (num == 3)
        System_Inventory.singleton.addItem(ItemType.WP_Ak47, 30, false, false);
      else
        System_Inventory.singleton.addItem(ItemType.WP_HeavyMachineGun, 100, false, false);

      // Picks the mode from Scene_Play's preference rather than AIManager.aiGameMode. The listed
      // modes get 300 × (2..5) 9mm rounds, that is 600 to 1500; other modes get 30 × (2..4), that
      // is 60 to 120.
      if (Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.DefendBeach || Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.Zombie1vsAll || Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.ZombieTDM || Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.MazeGame || Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.DropOutGame)
        System_Inventory.singleton.addItem(ItemType.Ammo_9mm, 300 * UnityEngine.Random.RandomRange(2, 6), false, false);
      else
        System_Inventory.singleton.addItem(ItemType.Ammo_9mm, 30 * UnityEngine.Random.RandomRange(2, 5), false, false);

    }

    /// <summary>
    /// Does nothing when there is no player or the player has no Character.
    /// </summary>
    internal static void setTeam(AITeam playerTeam)
    {
      if (!(PlayerCharacter.Singleton != null) || !(PlayerCharacter.Singleton.ch != null))
        return;
      PlayerCharacter.Singleton.ch.team = playerTeam;
    }

    /// <summary>
    /// Re-caches the components Awake already fetched, then announces the spawn to
    /// System_Characters and builds the extras menu.
    /// </summary>
    private void Start()
    {
      PlayerCharacter.Singleton = this;
      this.addons = this.GetComponent<CharacterAddons>();
      this.inp = this.GetComponent<CharacterInput>();
      this.ch = this.GetComponent<Character>();
      System_Characters.onPlayerSpawn(this);
      this.setupExtras();
    }

    /// <summary>
    /// Always returns true, so Update always takes the strafe movement branch.
    /// </summary>
    public bool isStrafeMode()
    {
      return true;
    }

    /// <summary>
    /// While sprinting, forces full forward movement with no sideways component. Update calls it
    /// last, so it overrides that frame's stick input.
    /// </summary>
    private void updateSprint()
    {
      if (!this.ch.isSprinting())
        return;
      this.inp.forwardMove = 1f;
      this.inp.sideMove = 0f;
    }

    /// <summary>
    /// Does nothing while the Character is disabled. Scope mode only places the camera and view
    /// weapon. The third-person branch also computes the orbit, drives any vehicle's aim, may run
    /// auto-aim and copies the final angles into the input.
    /// </summary>
    public void updatePlayerCam()
    {
      Camera camera = Camera.main;

      if (!this.ch.enabled)
        return;

      // Scope view places the camera 1.5 above the player's origin with the camera angles. It does
      // not write inp.pitch or inp.camYaw, which only the third-person branch updates.
      if (this.inp.bAimScope)
      {
        camera.transform.position = this.transform.position + new Vector3(0.0f, 1.5f, 0.0f);
        camera.transform.eulerAngles = new Vector3(this.camPitch, this.camYaw + 180f, 0.0f);
        // Keeps the view weapon in step with the current weapon. It creates one when missing,
        // destroys it when there is no current weapon, and replaces it when the weapon ids differ.
        if (this.viewWeapon == null)
        {
          if (this.ch.curWeapon != null)
            this.viewWeapon = WeaponManager.Singleton.instanceWeaponForId(this.ch.curWeapon.weaponId);
        }
        else if (this.ch.curWeapon == null)
        {
          UnityEngine.Object.Destroy(this.viewWeapon.gameObject);
          this.viewWeapon = null;
        }
        else if (this.ch.curWeapon.weaponId != this.viewWeapon.weaponId)
        {
          UnityEngine.Object.Destroy(this.viewWeapon.gameObject);
          this.viewWeapon = WeaponManager.Singleton.instanceWeaponForId(this.ch.curWeapon.weaponId);
        }
        if (this.viewWeapon != null)
        {
          this.viewWeapon.gameObject.active = true;
          // Places the view weapon 0.3 below and 0.1 ahead of the camera. Its rotation uses
          // -camPitch and camYaw without the 180° offset given to the camera.
          this.viewWeapon.transform.position = camera.transform.position - camera.transform.up * 0.3f + camera.transform.forward * 0.1f;
          this.viewWeapon.transform.eulerAngles = new Vector3(-this.camPitch, this.camYaw, 0.0f);
        }
      }
      else
      {
        // Leaving the scope always destroys the view weapon, so a fresh one is instanced the next
        // time the scope is entered.
        if (this.viewWeapon != null)
        {
          UnityEngine.Object.Destroy(this.viewWeapon.gameObject);
          this.viewWeapon = null;
        }
        Vector3 focus;
        float radius;
        if (this.inp.bAim)
        {
          focus = this.aim_focusOfs;
          radius = this.aim_camRadius;
        }
        else
        {
          focus = this.focusOfs;
          radius = this.camRadius;
        }
        // Slot-0 addon ids 1, 5, 6 and 11 each add bigHats_focusOfs; any other id leaves the focus
        // unchanged.
        if (this.addons != null)
        {
          int addon = this.addons.getCurrentAddon(0);
          if (addon == 1)
            focus += this.bigHats_focusOfs;
          if (addon == 5)
            focus += this.bigHats_focusOfs;
          if (addon == 6)
            focus += this.bigHats_focusOfs;
          if (addon == 11)
            focus += this.bigHats_focusOfs;
        }
        // A vehicle widens the orbit, for example 2.2 × 3.5 = 7.7, or 3.5 while aiming.
        if (this.ch.currentVehicle != null)
          radius *= 3.5f;
        if (this.ch.bCrouch)
            focus.y *= this.crouchFocusOfsDelta;
        Vector3 pivot;
        // In a vehicle, holding attack is forwarded on every camera update, and the gun pitch
        // follows camPitch. The pivot is the turret, whose target rotation follows camYaw + 180,
        // or, without a turret, one unit above the vehicle.
        if (this.ch.currentVehicle != null)
        {
          if (this.inp.bAttack)
            this.ch.currentVehicle.onAttackHeld();
          if (this.ch.currentVehicle.turret != null)
          {
            pivot = this.ch.currentVehicle.turret.transform.position;
            this.ch.currentVehicle.targetTurretRot = this.camYaw + 180f;
          }
          else
            pivot = this.ch.currentVehicle.transform.position + Vector3.up;
          this.ch.currentVehicle.targetGunRot = this.camPitch;
        }
        else
          pivot = this.transform.position;
        // The focus offset is rotated by the player's rotation, so it stays fixed relative to the
        // player's facing rather than the camera's.
        this.camLookAt = pivot + this.transform.rotation * focus;
        if (this.ch.bCrouch)
          this.camLookAt += (Vector3.up * this.crouchCamOfs);
        // Builds the orbit direction (sin yaw, sin pitch, cos yaw), normalises it and scales it by
        // radius. With yaw 180 and pitch 30 this gives (0, 0.5, -1), then about (0, 0.447, -0.894)
        // × 2.2 ≈ (0, 0.98, -1.97). Because the horizontal part is not scaled by cos pitch, the
        // real elevation is atan(sin pitch), which is about 45° even at the 88° clamp.
        this.camOfs.x = Mathf.Sin(this.camYaw * Mathf.Deg2Rad);
        this.camOfs.y = Mathf.Sin(this.camPitch * Mathf.Deg2Rad);
        this.camOfs.z = Mathf.Cos(this.camYaw * Mathf.Deg2Rad);
        this.camOfs.Normalize();
        this.camOfs *= radius;
        this.camOfs += this.camLookAt;
        Vector3 b = this.camOfs - this.camLookAt;
        this.dirToCam = b;
        this.dirToCam.Normalize();
        RaycastHit hitInfo;
        // Casts from the look-at point toward the camera against layer mask 1 only, up to the
        // radius. On a hit, the camera moves to the hit point and is pulled back by 20% of the hit
        // distance. For example, a hit at 1.0 puts the camera 0.8 from the look-at point.
        if (Physics.Raycast(this.camLookAt, this.dirToCam, out hitInfo, radius, 1))
        {
          this.camOfs = hitInfo.point;
          this.camOfs -= this.dirToCam * (hitInfo.distance * 0.2f);
        }
        this.camTarget.transform.position = this.camOfs;
        this.camTarget.transform.LookAt(this.camLookAt);
        // Both branches give the camera camTarget's exact position and rotation, so the camera
        // follows with no smoothing.
        if (camera != null)
        {
          Vector3 diff = camTarget.transform.position - camera.transform.position;
          float mag = diff.sqrMagnitude;
          if (mag > 5f)
          {
            camera.transform.rotation = camTarget.transform.rotation;
            camera.transform.position = camTarget.transform.position;
          }
          else
          {
            camera.transform.rotation = camTarget.transform.rotation;
            camera.transform.position = camTarget.transform.position;
          }
        }
        // Aim assist runs only when the setting is 1, the player is aiming without the scope, is
        // not sprinting and the weapon state is Idle.
        if (System_Settings.singleton.GetAimAssist() == 1 && inp.bAim && !ch.isSprinting() && ch.wpState == CharWeaponState.Idle)
        {
          this.updateAutoAim();
        }
        // Copied after auto-aim so the input receives any angle correction it made this frame.
        this.inp.pitch = this.camPitch;
        this.inp.camYaw = this.camYaw;
      }
    }

    internal void checkForDeletedObjects()
    {
    }

    /// <summary>
    /// Picks the eligible character whose eyes lie closest to the camera's forward direction with
    /// clear line of sight. It then turns toward them at 45°/s only if the best dot product exceeds
    /// 0.8, that is within about 36.9° of the view centre.
    /// </summary>
    private void updateAutoAim()
    {

      float maxDot = -1f;
      Character bestTarget = null;
      Camera cam = Camera.main;
      for (int i = 0; i < Character.chars.Count; i ++)
      {
        Character c = Character.chars[i];
        // Skips self, dead characters, the player's own followers and, in TankAttack,
        // TeamDeathMatch, DefendBeach and zombie games, teammates. In other modes, teammates
        // remain eligible.
        if (c == ch) continue;
        // is alive ?
        if (!c.isAlive()) continue;
        // is it my minion?
        if (c.myAI != null && c.myAI.myLeader == ch) continue;
        // is it same team in tank game?
        if (AIManager.aiGameMode == AIGameMode.TankAttack && c.team == this.ch.team) continue;
        if (AIManager.aiGameMode == AIGameMode.TeamDeathMatch && c.team == this.ch.team) continue;
        if (AIManager.aiGameMode == AIGameMode.DefendBeach && c.team == this.ch.team) continue;
        if (AIManager.isZombieGame() && c.team == this.ch.team) continue;

        // check if target is in front
        Vector3 dist = c.getEyes() - cam.transform.position;
        Vector3 dir = dist.normalized;
        float dot = Vector3.Dot(dir, cam.transform.forward);
        // The line-of-sight ray is cast only for a candidate that beats the current best, and a
        // blocked candidate does not raise maxDot.
        if (dot > maxDot)
        {

          Ray ray = new Ray(cam.transform.position, dir);
          float maxDist = dist.magnitude;
          RaycastHit hit;
          bool cast = Physics.Raycast(ray, out hit, maxDist, 1);
          if (!cast)
          {
              maxDot = dot;
              bestTarget = c;
          }
        }
      }
      if (bestTarget != null && maxDot > 0.8f)
      {
        float speed = 45f;
        this.aimTowards(bestTarget.getEyes(), speed);
      }
    }

    /// <summary>
    /// Measures the current and target directions as yaw = atan2(x, z) and pitch = acos(y), the
    /// angle from straight up. A larger value means a more downward view, matching positive
    /// camPitch. It then moves camYaw and camPitch toward the differences by at most speed ×
    /// deltaTime × calcMult. MoveTowardsAngle takes the short way round, so a yaw difference of 350
    /// turns by -10. updateAutoAim ignores the returned total error.
    /// </summary>
    private float aimTowards(Vector3 p, float speed)
    {
        Ray lookFrom = Camera.main.ViewportPointToRay(new Vector3(0.5F, 0.5F, 0.5F));
        Vector3 lookDirection = lookFrom.direction;
        lookDirection.Normalize();
        float curYaw = Mathf.Atan2(lookDirection.x, lookDirection.z) * Mathf.Rad2Deg;
        float curPitch = Mathf.Acos(lookDirection.y) * Mathf.Rad2Deg;
        Vector3 dir = p - lookFrom.origin;
        dir.Normalize();
        float targetYaw = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        float targetPitch = Mathf.Acos(dir.y) * Mathf.Rad2Deg;

        float yawDif = (targetYaw - curYaw);
        float pitchDif = (targetPitch - curPitch);
        // For example, 45°/s at a deltaTime of 0.02 allows 0.9° a frame. With a 6° error, calcMult
        // gives 0.4, so the step is 0.36°.
        float curSpeed = speed * Time.deltaTime;

        float mult_x = calcMult(yawDif);
        float mult_y = calcMult(pitchDif);
        camYaw = Mathf.MoveTowardsAngle(camYaw, camYaw + yawDif, curSpeed * mult_x);
        camPitch = Mathf.MoveTowardsAngle(camPitch, camPitch + pitchDif, curSpeed * mult_y);
        // Wraps pitch into -180..180. Update's ±88 clamp is applied on the next frame.
        if (camPitch > 180)
          camPitch -= 360;
        else if (camPitch < -180)
          camPitch += 360;
        return Mathf.Abs(yawDif) + Mathf.Abs(pitchDif);
    }

    /// <summary>
    /// Linear ramp of the absolute angle over 0 to 15 degrees, reaching 1 at and beyond 15. For
    /// example, 7.5° gives 0.5 and 0° gives 0, so corrections slow down as the error shrinks.
    /// </summary>
    public static float calcMult(float a)
    {
      a = Mathf.Abs(a);
      if (a > 15f) return 1f;

      float m = a / 15f;
      return m;
    }

    /// <summary>
    /// Copies the count and type of every inventory slot, in slot order, into an array of the same
    /// length. It sends this only when a NetGame instance exists and does not change the inventory
    /// itself.
    /// </summary>
    internal void sendAllItemsDropToServer()
    {
      List<InventorySlot> itemsToDrop = System_Inventory.singleton.slots;
      ItemOnList[] itemOnLists = new ItemOnList[itemsToDrop.Count];
      for (int i = 0; i < itemOnLists.Length; i++)
      {
        itemOnLists[i].count = itemsToDrop[i].count;
        itemOnLists[i].type = itemsToDrop[i].type;
      }

      if (NetGame.Singleton != null)
      {
        NetGame.Singleton.onLocalPlayerDeathDropItems(itemOnLists);
      }
    }

    /// <summary>
    /// Layer 13 objects are offered to TriggerTargetZone and layer 14 objects to
    /// TriggerOneTimeSpawn. Other layers, or objects without the matching component, are ignored.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
      GameObject obj = other.gameObject;
      if (obj == null)
      {
        return;
      }
      if (obj.layer == 13)
      {
        TriggerTargetZone trigger = obj.GetComponent<TriggerTargetZone>();
        if (trigger != null)
        {
          trigger.onPlayerEntered(this);
        }
      }
      else if (obj.layer == 14)
      {
        TriggerOneTimeSpawn trigger = obj.GetComponent<TriggerOneTimeSpawn>();
        if (trigger != null)
        {
          trigger.onPlayerEntered(this);
        }
      }
    }

    /// <summary>
    /// Reuses a SpectatorCamera already on the main camera or adds one. Before handing over the
    /// input, it takes the player out of any vehicle and clears the aim, sprint, scope and attack
    /// flags so none stay held.
    /// </summary>
    internal void startSpectator()
    {
      Camera camera = Camera.main;
      SpectatorCamera spectator = camera.GetComponent<SpectatorCamera>();
      if (spectator == null)
      {
        spectator = camera.gameObject.AddComponent<SpectatorCamera>();
      }
      ch.removeFromVehicle();
      inp.bAim = false;
      inp.bSprint = false;
      inp.bAimScope = false;
      inp.bAttack = false;
      spectator.enabled = true;
      spectator.inp = inp;
      System_Interaction.singleton.SetActive(false);

      System_Characters.Trigger_OnLocalPlayerBecameSpectator();

      System_HUD.singleton.uiHud.SetSpecMode(true);
    }

    /// <summary>
    /// Maps the item to a weapon index. An item with no weapon is logged but still continues with
    /// index -1. Nothing changes if that index is already the current weapon, or if the pending
    /// next weapon has the same item type. Otherwise the pending weapon is destroyed and replaced,
    /// so at most one next weapon is pending.
    /// </summary>
    internal void onActiveItemChange(ItemType activeItemType)
    {
      int index = WeaponManager.Singleton.getIndexForitemType(activeItemType);
      if (index == -1 && activeItemType != ItemType.None)
      {
        Core.DebugLog("onActiveItemChange: item " + activeItemType + " has no sccritped weapon?");
      }

      if (index == this.ch.getCurWeaponID())
      {
        return;
        // the weapon is already the correct one
      }
      if (this.ch.nextWeapon == null)
      {
        this.ch.setNextWeapon(WeaponManager.Singleton.instanceWeaponForId(index));
      }
      else
      {
        if (this.ch.nextWeapon.itemType == activeItemType)
        {
          return;
          // its allready the correct one
        }
        UnityEngine.Object.Destroy(this.ch.nextWeapon.gameObject);
        this.ch.setNextWeapon(WeaponManager.Singleton.instanceWeaponForId(index));
      }
    }

    public void onButtonJump()
    {
      this.ch.onButtonJump();
    }

    public void toggleCrouch()
    {
      this.ch.toggleCrouch();
    }

    public void toggleAim()
    {
      // Aiming also halves look sensitivity in Update and switches the camera to the aim offsets.
      this.inp.bAim = !this.inp.bAim;
    }

    /// <summary>
    /// Order matters here. Debug save/load, the attack timer and the crosshair run before the
    /// GUI-blocking check. Blocking GUI zeroes move, attack and sprint and returns before look
    /// input, so the camera does not turn. A disabled Character then skips zone warnings, look and
    /// movement.
    /// </summary>
    private void Update()
    {
      if (System_InputController.singleton == null)
        return;

      // F9 saves and F8 reads the named file through DataSystem whenever an input controller
      // exists, even while GUI blocks input.
      if (Input.GetKeyDown(KeyCode.F9))
      {
        DataSystem.save("testsave.h");
      }
      if (Input.GetKeyDown(KeyCode.F8))
      {
        DataSystem.read("testsave.h");
      }


      if (inp.bAttack)
        this.timeSinceAttackReleased = 0.0f;
      else
        this.timeSinceAttackReleased += Time.deltaTime;

      // The crosshair shows when the weapon state is Idle or the player sits in an armed vehicle.
      bool nowState = this.ch.wpState == CharWeaponState.Idle || this.ch.isInArmedVehicle();
      if (nowState != lastCrossState)
      {
        lastCrossState = nowState;
        System_HUD.singleton.ToggleCrosshair(nowState);
      }
      if (System_InputController.singleton != null && System_InputController.singleton.isAnyGUIBlockingInput())
      {
        this.inp.forwardMove = 0.0f;
        this.inp.sideMove = 0.0f;
        this.inp.bAttack = false;
        this.inp.bSprint = false;

        return;
      }
      if (!this.ch.enabled)
        return;

      // Warnings repeat every 5 game-scaled seconds while outside the zone. For example, at a
      // gameSpeed of 0.5 that is every 10 real seconds.
      if (this.timeUntilNextLeftZoneWarning > 0)
      {
        this.timeUntilNextLeftZoneWarning -= Time.deltaTime * System_Main.gameSpeed;
      }
      else if (System_GameZone.gameZone != null && !System_GameZone.isWithinGameZone(this.transform.position))
      {
        System_UINotification.SafeShow("WARNING!!! You are outside game zone - you are taking damage! Get back into game zone fast!");
        this.timeUntilNextLeftZoneWarning = 5;
      }

      float dx;
      // When lookX is missing, both axes read as zero. When it exists, lookY is read as well and
      // its value is negated.
      if (System_InputController.lookX == null)
      {
        this.smootherInputX = 0.0f;
        this.smootherInputY = 0.0f;
      }
      else
      {
        this.smootherInputX = System_InputController.lookX.value;
        this.smootherInputY = -System_InputController.lookY.value;
      }
      float m;
      // Look input is added per frame without deltaTime. Aiming halves it, so an input of 4 turns
      // 2°.
      if (this.inp.bAim)
        m = 0.5f;
      else
        m = 1f;
      this.camYaw += this.smootherInputX * m;
      this.camPitch += this.smootherInputY * m;
      if (camPitch > this.maxPitch)
        camPitch = maxPitch;
      if (camPitch < this.minPitch)
        camPitch = minPitch;
      // camRadius is public, so a value set below 0.5 is raised here each frame.
      float minCamRad = 0.5f;
      if (camRadius < minCamRad)
        camRadius = minCamRad;

      float x, y;
      if (System_InputController.actionMoveX == null)
      {
        x = 0.0f;
        y = 0.0f;
      }
      else
      {
        x = System_InputController.actionMoveX.value;
        y = System_InputController.actionMoveY.value;
      }
      // While driving, the move axes and the Jump action, used as handbrake, go to the vehicle's
      // VehiclePhysics. The axes are then zeroed so the character itself does not walk.
      if (this.ch.currentVehicle != null)
      {
        VehiclePhysics vehiclePhysics = this.ch.currentVehicle.GetComponent<VehiclePhysics>();
        vehiclePhysics.controlVertical = y;
        vehiclePhysics.controlHorizontal = x;
        vehiclePhysics.controlHandbrake = System_InputAction.singleton.GetAction("Jump").value;
        x = 0.0f;
        y = 0.0f;
      }

      // Strafe movement keeps the stick axes relative to a character yaw that faces away from the
      // camera.
      if (this.isStrafeMode() || this.ch.parachute != null)
      {
        this.inp.forwardMove = y;
        this.inp.sideMove = x;
        this.inp.yaw = this.camYaw + 180f;
      }
      else
      {
        this.inp.forwardMove = 0.0f;
        this.inp.sideMove = 0.0f;
        // Turns the stick direction into an angle from camera-forward, converted from radians to
        // degrees. For example, x = 1 and y = 0 gives 90°, so the yaw becomes camYaw + 270.
        this.dir.x = x;
        this.dir.z = y;
        if (this.dir.sqrMagnitude > 0.01f)
        {
          dx = Mathf.Atan2(this.dir.x, this.dir.z) * 57.29578f;
          this.inp.forwardMove = 1f;
          if (Mathf.Abs(this.inp.forwardMove) > 0.1f)
            this.inp.yaw = this.camYaw + 180f + dx;
        }
      }
      this.updateSprint();
    }

    /// <summary>
    /// Returns 0 when no player exists.
    /// </summary>
    internal static int getKillCount()
    {
      if (PlayerCharacter.Singleton == null)
        return 0;
      return PlayerCharacter.Singleton.ch.kills;
    }

    internal void immediatelyRemoveNextOrCurWeapon()
    {
      this.ch.immediatelyRemoveNextOrCurWeapon();
    }

    /// <summary>
    /// Records the death position and leaves any vehicle. DefendBeach and TankAttack switch to
    /// spectator mode; the message mentions respawning only when more than 30 of timeLeft remain.
    /// Other modes show the summary with rank + 1, so a rank of 0 displays as 1.
    /// </summary>
    internal void onPlayerDeath()
    {
      PlayerCharacter.lastDeathPosition = this.transform.position;
      if (this.ch.currentVehicle != null)
        this.ch.removeFromVehicle();
      if (AIManager.aiGameMode == AIGameMode.DefendBeach || AIManager.aiGameMode == AIGameMode.TankAttack)
      {
        if (AIManager.timeLeft > 30)
        {
          System_UINotification.SafeShow("You were killed! You will respawn soon...");
        }
        else
        {
          System_UINotification.SafeShow("You were killed!");
        }
        PlayerCharacter.Singleton.startSpectator();
      }
      else
      {
        System_GameSummary.singleton.ui_playerSummary.Show(PlayerCharacter.Singleton.ch.rank + 1, Character.chars.Count, PlayerCharacter.Singleton.ch.kills, "You were killed!", string.Empty);
      }
    }

    /// <summary>
    /// Ignores a null pickup and a dead player. A weapon not dropped by a player grants a full clip
    /// from WeaponManager instead of the pickup's count. If the inventory refuses the item, the
    /// pickup stays in the world. Otherwise the pickup is reported to the network game while
    /// playing, deactivated, voiced and destroyed.
    /// </summary>
    public void pickupItem(ItemPickup lastPickupHit)
    {
      if (lastPickupHit == null)
        return;
      if (this.ch != null && !this.ch.isAlive())
        return;
      int count;
      if (!lastPickupHit.bDroppedByPlayer && WeaponManager.Singleton.isWeapon(lastPickupHit.itemType))
      {
        count = WeaponManager.Singleton.getMaxClipSizeForItemType(lastPickupHit.itemType);
        // A found bazooka adds 1 to 6 rockets. These are added before the weapon itself, so they
        // are kept even if the weapon add fails.
        if (lastPickupHit.itemType == ItemType.WP_Bazooka)
        {
          int rocketCount = UnityEngine.Random.RandomRange(1, 7);
          System_Inventory.singleton.addItem(ItemType.Ammo_Rocket, rocketCount, false, false);
        }
      }
      else
        count = lastPickupHit.count;
      if (!System_Inventory.singleton.addItem(lastPickupHit.itemType, count, false, false))
        return;
      if (NetGame.state == NetGameState.Playing)
      {
        NetGame.Singleton.OnItemPickedUp(lastPickupHit);
      }
      lastPickupHit.gameObject.active = false;
      CharacterAudio component = this.GetComponent<CharacterAudio>();
      component.OnPickupItem(true, lastPickupHit.itemType);
      UnityEngine.Object.Destroy(lastPickupHit.gameObject);
      lastPickupHit = null;
    }

    /// <summary>
    /// Refuses fists, a missing slot, a full clip and a weapon without ammo, in that order, before
    /// starting the reload on the Character.
    /// </summary>
    public void requestReload()
    {
      SlotType slotType = System_Characters.getActiveSlotType();
      if (slotType == SlotType.Fists) {
        Core.DebugLog("You cant reload fists");
        return;
      }
      InventorySlot slot = System_Inventory.singleton.getInventorySlotOfSlotType(slotType);
      if (slot == null) {
        Core.DebugLog("Cant reload, failed to find slot");
        return;
      }
      if (this.isClipFull())
      {
        Core.DebugLog("Can't reload - clip is already full");
        return;
      }
      if (!this.canReloadCurrentWeapon())
        return;
      Core.DebugLog("RELOADING!");
      this.ch.startReload();
    }

    /// <summary>
    /// Full means the slot count equals the max clip size exactly. No slot counts as full, which
    /// makes requestReload refuse.
    /// </summary>
    private bool isClipFull()
    {
      SlotType slotType = System_Characters.getActiveSlotType();
      InventorySlot inventorySlotOfSlotType = System_Inventory.singleton.getInventorySlotOfSlotType(slotType);
      if (inventorySlotOfSlotType != null)
      {
        int sizeForItemType = WeaponManager.Singleton.getMaxClipSizeForItemType(inventorySlotOfSlotType.type);
        return inventorySlotOfSlotType.count == sizeForItemType;
      }
      return true;
    }

    /// <summary>
    /// Requires a current weapon and at least one item of its ammo type. The HUD notice is limited
    /// to once per second, while the debug log is written every time.
    /// </summary>
    private bool canReloadCurrentWeapon()
    {
      if (this.ch.curWeapon == null)
      {
        Core.DebugLog("Cant erload because has no weapon");
        return false;
      }
      SlotType slotType = System_Characters.getActiveSlotType();
      InventorySlot inventorySlotOfSlotType = System_Inventory.singleton.getInventorySlotOfSlotType(slotType);
      ItemType ammoType = this.ch.curWeapon.ammoType;
      int itemCount = System_Inventory.singleton.getItemCount(ammoType);
      if (itemCount == 0)
      {
        if ((double) Time.time - (double) this.lastFastNotifToReloadTime > 1.0)
        {
          System_HUD.singleton.TriggerFastNotifcation("Cant reload because has no ammo for the weapon!", string.Empty, System_HUD.DefaultFastNotifDuration);
          this.lastFastNotifToReloadTime = Time.time;
        }
        Core.DebugLog("Cant reload because has no ammo for the weapon");
        return false;
      }
      return true;
    }

    /// <summary>
    /// No slot counts as empty.
    /// </summary>
    private bool isClipEmpty()
    {
      SlotType slotType = System_Characters.getActiveSlotType();
      InventorySlot inventorySlotOfSlotType = System_Inventory.singleton.getInventorySlotOfSlotType(slotType);
      return inventorySlotOfSlotType == null || inventorySlotOfSlotType.count == 0;
    }

    /// <summary>
    /// Returns 0 when the active slot type has no slot.
    /// </summary>
    private int getCurClipCount()
    {
      SlotType slotType = System_Characters.getActiveSlotType();
      InventorySlot inventorySlotOfSlotType = System_Inventory.singleton.getInventorySlotOfSlotType(slotType);
      if (inventorySlotOfSlotType != null)
        return inventorySlotOfSlotType.count;
      return 0;
    }

    /// <summary>
    /// Places the player before re-enabling and respawning the Character, so the respawn starts
    /// from the new position.
    /// </summary>
    internal void respawnAt(float x, float y, float z)
    {
      this.transform.position = new Vector3(x, y, z);
      this.ch.enabled = true; // back from the ragdoll, as System_MainPlay's spawn does
      this.ch.handleRespawn();
    }

    /// <summary>
    /// Plays the same cue used for pickups, with the same flag value.
    /// </summary>
    public void onItemDropped(ItemType t)
    {
      CharacterAudio component = this.GetComponent<CharacterAudio>();
      component.OnPickupItem(true, t);
    }

    /// <summary>
    /// Only a grenade with a positive count in the throwable slot is thrown. The count is
    /// decremented first, then a grenade owned by this character starts at the eyes, moving at 20
    /// units per second along the screen-centre ray.
    /// </summary>
    public void throwWeapon()
    {
      if (!this.ch.isAlive())
        return;
      InventorySlot slot = System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Throwable);
      if (slot == null || slot.type != ItemType.Grenade || slot.count == 0)
        return;
      System_Inventory.singleton.decrementInventorySlotCount(slot);
      ThrownGrenade grenade = new GameObject("Grenade").AddComponent<ThrownGrenade>();
      grenade.transform.position = this.ch.getEyes();
      grenade.velocity = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.5f)).direction * 20f;
      grenade.owner = this.ch;
    }

    /// <summary>
    /// Does nothing without the extras UI. Each id passed here must match a branch in
    /// OnExtraBought, and "Repair Tank" is added only in TankAttack. give_pistol and give_revolver
    /// have handlers but no entries here.
    /// </summary>
    public void setupExtras()
    {
      if (System_UIItems.singleton == null) return;
      if (System_UIItems.singleton.ui_extras == null) return;

      UI_Extras ui = System_UIItems.singleton.ui_extras;
      if (AIManager.aiGameMode == AIGameMode.TankAttack)
        ui.AddExtra(UI_Extras.CreateBuyableExtra("Repair Tank", "repair_tank", 10));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Summon Da Queen for Support", "summon_queen", 100));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get AKM", "give_akm", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get GKM", "give_gkm", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get Heavy Machinegun", "give_machinegun", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get Bazooka", "give_bazooka", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get Medkits", "give_medkits", 10));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Heal Player", "heal_player", 5));
      // In team-based modes the spawnable helpers are labelled as friends.
      string where = "Knuckle";
      if (AIManager.aiGameMode == AIGameMode.TeamDeathMatch || AIManager.aiGameMode == AIGameMode.TankAttack || AIManager.aiGameMode == AIGameMode.DefendBeach)
        where = "Friend";
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Spawn " + where + " (with Random Gun)", "spawn_friend", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Spawn " + where + " (with Bazooka)", "spawn_friend_bazooka", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Spawn Zombie", "spawn_ebola_virus", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Enable Flying Mode", "enable_flying_mode", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Enable Invisible Mode", "enable_invisible_mode", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Enable Super Speed Mode", "enable_speed_mode", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Enable Super Jump Mode", "enable_jump_mode", 20));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get Spartan Helmet", "give_Helmet_Spartan", 5));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get Barbute Helmet", "give_Helmet_Barbute", 5));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get Assault Helmet", "give_Helmet_M88", 5));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get Bust Helmet", "give_Helmet_Bust", 5));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get Biker Helmet", "give_Helmet_RX7GP", 5));
      ui.AddExtra(UI_Extras.CreateBuyableExtra("Get War Helmet", "give_Helmet_Stanhelm", 5));
      ui.eventHandlers.AddHandler(this);
    }

    internal void refreshQueenHealth()
    {
      if (ch != null)
      {
        this.ch.refreshSpecialConditionsText();
      }
    }

    /// <summary>
    /// Checks the id against each known string in turn; the ids are distinct, so at most one branch
    /// runs. Unknown ids fall through to Allow. Only a failed tank repair and a queen request while
    /// followers exist return Disallow.
    /// </summary>
    public BuyableExtrasBuyResult OnExtraBought(BuyableExtras e)
    {
      if (e.id.CompareTo("give_machinegun") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.WP_HeavyMachineGun, 100, false, false);
        System_Inventory.singleton.addItem(ItemType.Ammo_9mm, 300, false, false);
        System_UINotification.SafeShow("You have received heavy machinegun and lot's of ammo!");
      }
      if (e.id.CompareTo("give_bazooka") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.WP_Bazooka, 1, false, false);
        System_Inventory.singleton.addItem(ItemType.Ammo_Rocket, 50, false, false);
        System_UINotification.SafeShow("You have received the bazooka!");
      }
      if (e.id.CompareTo("give_akm") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.WP_Ak47, 30, false, false);
        System_Inventory.singleton.addItem(ItemType.Ammo_9mm, 300, false, false);
        System_UINotification.SafeShow("You have received the AKM!");
      }
      if (e.id.CompareTo("give_gkm") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.WP_G36, 30, false, false);
        System_Inventory.singleton.addItem(ItemType.Ammo_9mm, 300, false, false);
        System_UINotification.SafeShow("You have received the GKM!");
      }
      if (e.id.CompareTo("give_Helmet_Spartan") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.Helmet_Spartan, 1, false, false);
        System_UINotification.SafeShow("You have received the Spartan Helmet!");
      }
      if (e.id.CompareTo("give_Helmet_Barbute") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.Helmet_Barbute, 1, false, false);
        System_UINotification.SafeShow("You have received the Barbute Helmet!");
      }
      if (e.id.CompareTo("give_Helmet_M88") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.Helmet_M88, 1, false, false);
        System_UINotification.SafeShow("You have received the Assault Helmet!");
      }
      if (e.id.CompareTo("give_Helmet_Bust") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.Helmet_Bust, 1, false, false);
        System_UINotification.SafeShow("You have received the Bust Helmet!");
      }
      if (e.id.CompareTo("give_Helmet_RX7GP") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.Helmet_rx7gp, 1, false, false);
        System_UINotification.SafeShow("You have received the Biker Helmet!");
      }
      if (e.id.CompareTo("give_Helmet_Stanhelm") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.Helmet_Stanhelm, 1, false, false);
        System_UINotification.SafeShow("You have received the War Helmet!");
      }
      if (e.id.CompareTo("give_pistol") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.WP_Makarov, 8, false, false);
        System_Inventory.singleton.addItem(ItemType.Ammo_9mm, 300, false, false);
        System_UINotification.SafeShow("You have received the Pistol!");
      }
      if (e.id.CompareTo("give_revolver") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.WP_Revolver, 8, false, false);
        System_Inventory.singleton.addItem(ItemType.Ammo_9mm, 300, false, false);
        System_UINotification.SafeShow("You have received the Revolver!");
      }
      if (e.id.CompareTo("give_medkits") == 0)
      {
        System_Inventory.singleton.addItem(ItemType.FirstAidKit, 5, false, false);
        System_Inventory.singleton.addItem(ItemType.Bandage, 5, false, false);
        System_UINotification.SafeShow("You have received 5 first aid kits!");
      }
      if (e.id.CompareTo("heal_player") == 0)
      {
        ch.addHealth(100);
        System_UINotification.SafeShow("You have healed yourself!");
      }
      if (e.id.CompareTo("repair_tank") == 0)
      {
        // A true result from repairLastUsedVehicle is reported as failure and the purchase is
        // disallowed.
        if (repairLastUsedVehicle())
        {
          System_UINotification.SafeShow("Something went wrong!");
          return BuyableExtrasBuyResult.Disallow;
        }
        else
        {
          System_UINotification.SafeShow("You have repaired the tank!");
        }
      }
      if (e.id.CompareTo("spawn_friend") == 0 || e.id.CompareTo("spawn_friend_bazooka") == 0)
      {
        // Spawns 0.5 to 2 units ahead and 2 up, on the team from getSpawnFriendTeam. The bazooka
        // variant arms the new AI with a bazooka; the other passes ItemType.None.
        AITeam where2 = getSpawnFriendTeam();
        Vector3 spawnPos = this.transform.position + transform.forward * UnityEngine.Random.Range(.5f, 2f) + transform.up * 2f;
        if (e.id.CompareTo("spawn_friend_bazooka") == 0)
        {
          System_AI.aiMgr.spawnAI(spawnPos, where2, ItemType.WP_Bazooka, CharacterType.Knubles);
        }
        else
        {
          System_AI.aiMgr.spawnAI(spawnPos, where2, ItemType.None, CharacterType.Knubles);
        }
        System_UINotification.SafeShow("You have spawned new friend!");
      }
      if (e.id.CompareTo("spawn_ebola_virus") == 0)
      {
        // Spawns 3.5 to 6 units ahead and 2 up, always on the Zombies team.
        Vector3 spawnPos2 = this.transform.position + transform.forward * UnityEngine.Random.Range(3.5f, 6f) + transform.up * 2f;
        System_AI.aiMgr.spawnAI(spawnPos2, AITeam.Zombies, ItemType.None, CharacterType.Knubles);
        System_UINotification.SafeShow("You have spawned the Zombie!");
      }
      if (e.id.CompareTo("summon_queen") == 0)
      {
        // Any existing follower, not only a queen, blocks the purchase.
        if (ch.followers.Count != 0)
        {
          System_UINotification.SafeShow("You can't have two queens at once.");
          return BuyableExtrasBuyResult.Disallow;
        }
        Vector3 spawnPos3 = this.transform.position + transform.forward * 0.75f + transform.up * 2f;
        CharacterAI queen = System_AI.aiMgr.spawnAI(spawnPos3, ch.team, ItemType.WP_HeavyMachineGun, CharacterType.Queen);
        // When spawnAI returns null, setup is skipped but the success message still shows and the
        // purchase is allowed. Otherwise the queen gets 3000 health in TankAttack and DefendBeach
        // and 1000 elsewhere, double scale, this character as leader and an accuracy multiplier of
        // 8.
        if (queen != null)
        {
          int initHealth;
          if (AIManager.aiGameMode == AIGameMode.TankAttack || AIManager.aiGameMode == AIGameMode.DefendBeach)
          {
            initHealth = 3000;
          }
          else
          {
            initHealth = 1000;
          }
          queen.ch.setupHealth(initHealth);
          queen.transform.localScale = Vector3.one * 2f;
          queen.setLeader(this.ch);
          queen.accuracyMultiplier = 8f;
        }
        System_UINotification.SafeShow("You have spawned the Queen!");
      }
      // Each of these mode purchases passes a duration of 60 to the Character. Invisibility also
      // turns on the transparency mode.
      if (e.id.CompareTo("enable_flying_mode") == 0)
      {
        ch.enableFlyingMode(60);
        System_UINotification.SafeShow("Now you can fly for 1 minutes!");
      }
      if (e.id.CompareTo("enable_invisible_mode") == 0)
      {
        ch.enableInvisibleMode(60);
        ch.SetTransparencyMode(true);
        System_UINotification.SafeShow("Now you are magically invisible! No one can see you for 1 minute.");
      }
      if (e.id.CompareTo("enable_speed_mode") == 0)
      {
        ch.enableSuperSpeedMode(60);
        System_UINotification.SafeShow("Now you are as fast as lighting for 1 minute!");
      }
      if (e.id.CompareTo("enable_jump_mode") == 0)
      {
        ch.enableSuperJumpMode(60);
        System_UINotification.SafeShow("Now you can jump high for 1 minute!");
      }
      return BuyableExtrasBuyResult.Allow;
    }

    internal bool canBuy(Buildable placingBuildable)
    {
      return true;
    }

    public void revokeDeath()
    {
    }

    /// <summary>
    /// A player on the Zombies team spawns friends for Survivors; any other team spawns them on its
    /// own team.
    /// </summary>
    private AITeam getSpawnFriendTeam()
    {
      AITeam where;
      if(ch.team == AITeam.Zombies)
        where = AITeam.Survivors;
      else
        where = ch.team;
      return where;
    }

    /// <summary>
    /// Building mode is active exactly when the current weapon's item type is Hammer.
    /// </summary>
    internal bool isBuildingModeActive()
    {
      if (this.ch.curWeapon == null)
        return false;
      if (this.ch.curWeapon.itemType == ItemType.Hammer)
        return true;
      return false;
    }
  }
