/*
 * Drives a computer-controlled character by running a task state machine every LateUpdate on top
 * of a NavMeshAgent. It steers the agent and writes aim, attack and movement input into the
 * CharacterInput. Periodic look passes pick the nearest visible hostile Character, and chase,
 * inspect and camp tasks react to that enemy and to timeSinceSeenEnemy. Camp spots are claimed by
 * setting their owner, and released on death or when the previous target is cleared. Start must
 * run before LateUpdate: it parents this object under the agent and caches the Character, input
 * and clothes components. On death the agent is destroyed, loot pickups are spawned, and the
 * ragdoll is later removed once it has come to rest.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class CharacterAI : MonoBehaviour
{
	/// <summary>
	/// Set randomly in Start; in MazeGame there is a 60% chance it becomes 0.
	/// </summary>
	public float hearingScale = 1f;

	/// <summary>
	/// Full cone angle in degrees. Start turns it into fieldOfViewDot, which canSee compares
	/// against.
	/// </summary>
	public float fieldOfView = 180f;

	/// <summary>
	/// Degrees per second for aimTowards, scaled by deltaTime and System_Main.gameSpeed.
	/// </summary>
	private float aimAngleChangeSpeed = 260f;

	/// <summary>
	/// Starts high so a new AI neither chases nor shoots, and uses the slower 0.4 look interval
	/// until a look pass finds an enemy.
	/// </summary>
	public float timeSinceSeenEnemy = 999f;

	/// <summary>
	/// aimAndShootEnemy fires only while timeSinceSeenEnemy is below this. updateLook resets the
	/// timer to 0 when it sees an enemy and adds only one frame's delta when it does not, so firing
	/// lasts only briefly after each sighting.
	/// </summary>
	private float howLongShootAfterSeen = 0.05f;

	/// <summary>
	/// Countdown for updateAutoRagdollRemoval. onCharacterDeath resets it so the first check comes
	/// 0.5 s after death.
	/// </summary>
	private float timeUntilNextRagdollCheck = 0.5f;

	/// <summary>
	/// Maps the flag onto currentTask. Setting false sets None, which makes the next LateUpdate
	/// look for a new destination through goToRandomCampSpot.
	/// </summary>
	public bool bMovementDisabled
	{
		get
		{
			return this.currentTask == AITask.HoldPositionForever;
		}
		set
		{
			if (value)
			{
				this.currentTask = AITask.HoldPositionForever;
			}
			else
			{
				this.currentTask = AITask.None;
			}
		}
	}

	private Color getRandomColor()
	{
		return System_Main.ClothColorIdToColor(UnityEngine.Random.Range(0, System_Main.clothColorNum));
	}

	/// <summary>
	/// Rotates the agent transform, which the character is parented under from Start.
	/// </summary>
	public void setAngles(Vector3 eu)
	{
		this.agent.transform.eulerAngles = eu;
	}

	internal void setMovementDisabled(bool newBDisableMovement)
	{
		this.bMovementDisabled = newBDisableMovement;
	}

	internal void setPosition(Vector3 newPos)
	{
		// Warp moves the agent in one step instead of pathing to the new position.
		this.agent.Warp(newPos);
	}

	/// <summary>
	/// Destroys the helper object made in Start and tells the leader, if any, that this follower is
	/// gone.
	/// </summary>
	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(this.target_dummy);
		if (this.myLeader != null)
		{
			this.myLeader.onFollowerDeath(this);
		}
	}

	private void Awake()
	{
		// Each instance takes the next value of a static counter, so IDs are unique per session in
		// creation order.
		this.myUniqueID = CharacterAI.nextAIUniqueID;
		CharacterAI.nextAIUniqueID++;
		// ch may already be assigned on the component before Awake; Start fetches it again from
		// the GameObject.
		if (this.ch != null)
		{
			this.ch.myAI = this;
		}
	}

	private void Start()
	{
		if (this.isQueen())
		{
			this.nickName = "QUEEN";
			base.gameObject.name = string.Concat(new object[]
			{
				"AI_",
				this.ch.team,
				"_",
				this.nickName
			});
		}
		else
		{
			this.nickName = CharacterNames.getRandomNameAnyStyle();
			base.gameObject.name = string.Concat(new object[]
			{
				"AI_",
				this.ch.team,
				"_",
				this.nickName
			});
		}
		// Zombie games keep a retreat distance of 5 to 8 m and an approach distance 1 to 25 m
		// beyond it. Other modes use 2 m and 3 to 10 m.
		if (AIManager.isZombieGame())
		{
			this.moveAwayFromEnemyIfDistSmallerThan = UnityEngine.Random.Range(5f, 8f);
			this.moveTowardsEnemyIfDistLargerThan = this.moveAwayFromEnemyIfDistSmallerThan + UnityEngine.Random.Range(1f, 25f);
		}
		else
		{
			this.moveAwayFromEnemyIfDistSmallerThan = 2f;
			this.moveTowardsEnemyIfDistLargerThan = UnityEngine.Random.Range(3f, 10f);
		}
		// The integer roll is 0..9, so values 6 to 9 give a 40% chance of the fixed low hearing
		// scale of 0.1.
		if (UnityEngine.Random.RandomRange(0, 10) > 5)
		{
			this.hearingScale = 0.1f;
		}
		else
		{
			this.hearingScale = UnityEngine.Random.RandomRange(0.1f, 1f);
		}
		if (AIManager.aiGameMode == AIGameMode.MazeGame && UnityEngine.Random.Range(0, 10) > 3)
		{
			this.hearingScale = 0f;
		}
		this.target_dummy = new GameObject("target_dummy");
		this.ch = base.GetComponent<Character>();
		if (this.ch != null)
		{
			this.ch.myAI = this;
		}
		this.ci = base.GetComponent<CharacterInput>();
		this.cc = base.GetComponent<CharacterClothes>();
		// Random clothes only outside TeamDeathMatch and DefendBeach; those modes keep the
		// existing look, and team skins are applied below.
		if (AIManager.aiGameMode != AIGameMode.TeamDeathMatch && AIManager.aiGameMode != AIGameMode.DefendBeach && this.cc != null)
		{
			this.cc.setShirt(this.cc.getRandomShirtIndex());
			this.cc.setLegs(this.cc.getRandomLegsIndex());
			this.cc.setShoes(this.cc.getRandomShoesIndex());
			this.cc.setShirtColor(this.getRandomColor());
			this.cc.setLegsColor(this.getRandomColor());
			this.cc.setShoesColor(this.getRandomColor());
		}
		if (AIManager.aiGameMode == AIGameMode.TankAttack)
		{
			this.fieldOfView = 360f;
		}
		else if (AIManager.aiGameMode == AIGameMode.DefendBeach)
		{
			// An 80% chance (rolls 0 to 7) of all-round vision in DefendBeach.
			if (UnityEngine.Random.RandomRange(0, 10) < 8)
			{
				this.fieldOfView = 360f;
			}
			else
			{
				this.fieldOfView = 180f;
			}
		}
		// Converts the full cone angle to a dot threshold on the half angle. For example, 180
		// gives cos 90° = 0 (front hemisphere) and 360 gives cos 180° = -1 (everything).
		this.fieldOfViewDot = Mathf.Cos(Mathf.Deg2Rad * this.fieldOfView * 0.5f);
		this.ch.setZombieSkinIfNeeded();
		this.ch.setupSkinForTeamIfRequired();
		// A 25% chance of a random helmet, but never for the queen.
		if (!this.isQueen() && UnityEngine.Random.RandomRange(0, 100) < 25)
		{
			CharacterAnimator component = this.ch.GetComponent<CharacterAnimator>();
			component.setHelmet(ItemManager.getRandomHelmetType());
		}
		this.notifyLeaderAboutHealthChange();
		if (AIManager.aiGameMode == AIGameMode.TankAttack || AIManager.aiGameMode == AIGameMode.Arena)
		{
			// Adds a sphere of radius 0.5 centred 1 m up. The kinematic Rigidbody means physics
			// does not move it; it follows the agent's parent transform.
			SphereCollider sphereCollider = base.gameObject.AddComponent<SphereCollider>();
			sphereCollider.radius = 0.5f;
			sphereCollider.center = new Vector3(0f, 1f, 0f);
			Rigidbody rigidbody = base.gameObject.AddComponent<Rigidbody>();
			rigidbody.isKinematic = true;
		}
		base.gameObject.layer = 21;
		// The character becomes a child of the agent with zero local offset. From then on the
		// agent carries the position, and lerpYawTowardsDefault turns the body back to the agent's
		// heading through its local yaw.
		base.transform.SetParent(this.agent.transform);
		base.transform.localPosition = Vector3.zero;
		base.transform.localRotation = Quaternion.identity;
		if (this.ch.team != AITeam.Zombies)
		{
			this.makeSureThatAIHasWeapon();
		}
	}

	/// <summary>
	/// Makes the player the current enemy at the player's eye position, then sends this AI to
	/// inspect that spot.
	/// </summary>
	internal void alertAboutPlayer()
	{
		if (PlayerCharacter.Singleton == null)
		{
			return;
		}
		Character ch = PlayerCharacter.Singleton.ch;
		this.enemy = ch;
		this.lastSeenEnemyPos = ch.getEyes();
		this.timeSinceSeenEnemy = 0f;
		this.startInspectEnemyPos();
	}

	/// <summary>
	/// Non-queen zombies are stripped of any weapon. Everyone else gets a weapon only when they
	/// have neither a current nor a pending one: wantedWeapon if set, otherwise a random gun.
	/// </summary>
	private void makeSureThatAIHasWeapon()
	{
		if (this.ch.team == AITeam.Zombies && !this.isQueen())
		{
			if (this.ch.curWeapon != null)
			{
				this.ch.immediatelyRemoveNextOrCurWeapon();
			}
			return;
		}
		if (this.ch.curWeapon != null)
		{
			return;
		}
		if (this.ch.nextWeapon != null)
		{
			return;
		}
		int id;
		if (this.wantedWeapon == ItemType.None)
		{
			id = WeaponManager.Singleton.getRandomGunId();
		}
		else
		{
			id = WeaponManager.Singleton.getIndexForitemType(this.wantedWeapon);
		}
		this.ch.setNextWeapon(WeaponManager.Singleton.instanceWeaponForId(id));
	}

	/// <summary>
	/// Ignores sounds while an enemy is known, while holding position or heading to a camp spot, or
	/// when off the NavMesh. Otherwise the agent paths to the sound and stops within 1 m.
	/// </summary>
	internal void startInspectSound(Vector3 v)
	{
		if (this.enemy != null)
		{
			return;
		}
		if (this.currentTask == AITask.HoldPositionForever)
		{
			return;
		}
		if (this.currentTask == AITask.GoToCampSpot)
		{
			return;
		}
		if (this.agent == null)
		{
			return;
		}
		if (!this.agent.isOnNavMesh)
		{
			return;
		}
		this.inspectingSoundPos = v;
		this.currentTask = AITask.InspectSound;
		this.agent.SetDestination(v);
		this.agent.stoppingDistance = 1f;
	}

	/// <summary>
	/// Picks a destination in priority order: follow the leader, then a team goal point, then a
	/// random target, then a free camp spot. It returns false only when none is available, and
	/// LateUpdate then just keeps looking for enemies.
	/// </summary>
	private bool goToRandomCampSpot()
	{
		if (this.myLeader != null)
		{
			this.currentTask = AITask.FollowTheLeader;
			return true;
		}
		GoalPoint randomGoalPointForTeam = GoalPoint.GetRandomGoalPointForTeam(this.ch.team);
		if (randomGoalPointForTeam != null)
		{
			this.target_campSpot = null;
			this.target_goalPoint = randomGoalPointForTeam;
			this.target_random = null;
			this.currentTask = AITask.GoToGoalPoint;
			return true;
		}
		AI_RandomTarget randomRandomTarget = AI_RandomTarget.getRandomRandomTarget();
		if (randomRandomTarget != null)
		{
			this.target_campSpot = null;
			this.target_goalPoint = null;
			this.target_random = randomRandomTarget;
			this.currentTask = AITask.GoToRandomTarget;
			return true;
		}
		AI_CampSpot randomCampSpot = this.getRandomCampSpot(true);
		if (randomCampSpot == null)
		{
			return false;
		}
		// Claims the spot so getRandomCampSpot skips it for other AIs until the claim is released.
		randomCampSpot.owner = this;
		this.target_goalPoint = null;
		this.target_random = null;
		this.target_campSpot = randomCampSpot;
		this.currentTask = AITask.GoToCampSpot;
		this.target = randomCampSpot.gameObject;
		return true;
	}

	public void teleportToCampSpot()
	{
		AI_CampSpot randomCampSpot = this.getRandomCampSpot(true);
		if (randomCampSpot == null)
		{
			return;
		}
		randomCampSpot.owner = this;
		this.target_campSpot = randomCampSpot;
		this.currentTask = AITask.GoToCampSpot;
		this.target = randomCampSpot.gameObject;
		// Places the agent 1 m above the spot. The task stays GoToCampSpot, so logic_GoToCampSpot
		// switches to HoldPositionForever once the agent has settled.
		this.agent.Warp(randomCampSpot.transform.position + Vector3.up);
	}

	/// <summary>
	/// Scans every spot once, starting at a random index and wrapping around, and returns the first
	/// free, team-matching spot inside the game zone (when required). With 5 spots and a start of
	/// 3, the order is 3, 4, 0, 1, 2. An empty list returns null.
	/// </summary>
	public AI_CampSpot getRandomCampSpot(bool bMustBeInSafeZone = true)
	{
		int randomStart = UnityEngine.Random.RandomRange(0, AI_CampSpot.allCampSpots.Count);
		for (int i = 0; i < AI_CampSpot.allCampSpots.Count; i++)
		{
			int index = (i + randomStart) % AI_CampSpot.allCampSpots.Count;
			AI_CampSpot ai_CampSpot = AI_CampSpot.allCampSpots[index];
			if (!ai_CampSpot.bTeamSpecific || ai_CampSpot.team == this.ch.team)
			{
				// The zone check applies only when requested and when a game zone exists.
				if (!bMustBeInSafeZone || !(System_GameZone.gameZone != null) || System_GameZone.isWithinGameZone(ai_CampSpot.transform.position))
				{
					if (ai_CampSpot.owner == null)
					{
						return ai_CampSpot;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Releases the camp spot claim, but only when a target is set.
	/// </summary>
	private void clearPrevTarget()
	{
		if (this.target != null)
		{
			if (this.target_campSpot != null)
			{
				this.target_campSpot.owner = null;
			}
			this.target_campSpot = null;
			this.target = null;
		}
	}

	/// <summary>
	/// True only in DefendBeach, while heading to a camp spot flagged as team-specific.
	/// </summary>
	public bool isGoingToTeamSpecificCampSpot()
	{
		if (AIManager.aiGameMode != AIGameMode.DefendBeach)
		{
			return false;
		}
		if (this.target != null)
		{
			if (this.target_campSpot != null)
			{
				if (this.target_campSpot.bTeamSpecific)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Paths toward lastSeenEnemyPos, which callers set first, and stops within 1 m.
	/// </summary>
	private void startInspectEnemyPos()
	{
		this.currentTask = AITask.InspectEnemyPos;
		this.agent.SetDestination(this.lastSeenEnemyPos);
		this.agent.stoppingDistance = 1f;
	}

	public bool isQueen()
	{
		return this.ch.isQueen();
	}

	public void spawnDroppedGoldbar(float removeTime)
	{
		// Spawns one gold bar at a random point within 0.25 m of a spot 0.25 m above the eyes.
		ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.GoldBar, this.ch.getEyes() + Vector3.up * 0.25f + 0.25f * UnityEngine.Random.insideUnitSphere, 1, ItemPickup.getAndIncreaseNetItemCounter(), removeTime);
	}

	public void spawnRandomMedkitOrBandage(float removeTime)
	{
		// Rolls 0..9: values 6 to 9 (40%) give a bandage and the rest a first aid kit. The integer
		// Range(1, 3) gives a count of 1 or 2.
		int roll = UnityEngine.Random.RandomRange(0, 10);
		ItemType type;
		if (roll > 5)
		{
			type = ItemType.Bandage;
		}
		else
		{
			type = ItemType.FirstAidKit;
		}
		ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(type, this.ch.getEyes() + Vector3.up * 0.25f + 0.25f * UnityEngine.Random.insideUnitSphere, UnityEngine.Random.Range(1, 3), ItemPickup.getAndIncreaseNetItemCounter(), removeTime);
	}

	public void onCharacterDeath(Character killer)
	{
		// Frees the claimed camp spot so other AIs can take it.
		if (this.target_campSpot != null)
		{
			this.target_campSpot.owner = null;
			this.target_campSpot = null;
		}
		this.timeUntilNextRagdollCheck = 0.5f;
		if (this.agent.isOnNavMesh)
		{
			this.agent.Stop();
		}
		this.agent.enabled = false;
		// The agent is destroyed. From here on LateUpdate only reaches the dead branch, and its
		// agent null checks guard against the destroyed component.
		UnityEngine.Object.Destroy(this.agent);
		this.notifyLeaderAboutHealthChange();
		float removeTime;
		// Pickups despawn after 30 s in DefendBeach and TankAttack, otherwise after 300 s; the
		// queen adds 1000 s.
		if (AIManager.aiGameMode == AIGameMode.DefendBeach || AIManager.aiGameMode == AIGameMode.TankAttack)
		{
			removeTime = 30f;
		}
		else
		{
			removeTime = 300f;
		}
		if (this.isQueen())
		{
			removeTime += 1000f;
		}
		// DropOutGame drops nothing; the weapon is just removed.
		if (AIManager.aiGameMode == AIGameMode.DropOutGame)
		{
			this.ch.immediatelyRemoveNextOrCurWeapon();
			return;
		}
		// Drops the held weapon as a pickup filled to its maximum clip count, then removes it from
		// the corpse.
		ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(this.ch.getCurWeaponItemType(), this.ch.getEyes(), this.ch.getCurWewaponMaxClipCount(), ItemPickup.getAndIncreaseNetItemCounter(), removeTime);
		this.ch.immediatelyRemoveNextOrCurWeapon();
		CharacterAnimator animator = base.GetComponent<CharacterAnimator>();
		if (animator != null && animator.curHelmet != null)
		{
			ItemPickup helmetPickup = animator.curHelmet.GetComponent<ItemPickup>();
			if (helmetPickup != null)
			{
				// Enabling the helmet's ItemPickup component makes the helmet available as a
				// pickup.
				helmetPickup.enabled = true;
			}
		}
		if (!WeaponManager.Singleton.isOnlyBazookaGame() || this.isQueen())
		{
			int ammoChance;
			if (AIManager.aiGameMode == AIGameMode.TankAttack)
			{
				ammoChance = 20;
			}
			else if (AIManager.aiGameMode == AIGameMode.Arena)
			{
				ammoChance = 95;
			}
			else
			{
				ammoChance = 75;
			}
			// The queen's multiplied chance is at least 100, and the roll is 0..99, so she always
			// drops ammo.
			if (this.isQueen())
			{
				ammoChance *= 5;
			}
			if (UnityEngine.Random.RandomRange(0, 100) < ammoChance)
			{
				// 3 to 6 units of 25 rounds, giving 75 to 150 rounds.
				ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.Ammo_9mm, this.ch.getEyes() + Vector3.up * 0.25f + 0.25f * UnityEngine.Random.insideUnitSphere, UnityEngine.Random.Range(3, 7) * 25, ItemPickup.getAndIncreaseNetItemCounter(), removeTime);
			}
		}
		if (this.isQueen())
		{
			this.spawnDroppedGoldbar(removeTime);
			this.spawnDroppedGoldbar(removeTime);
		}
		if (killer != null)
		{
			if (killer.myPC != null)
			{
				// These bonus drops apply only when a player-controlled character made the kill
				// and this AI was hostile to it.
				if (this.shouldAttackOther(killer))
				{
					if (PlayerCharacter.Singleton != null)
					{
						// Healing chance rises as the player's health falls: 25%, 50% below 50,
						// and 75% below 25.
						int healChance = 25;
						if (PlayerCharacter.Singleton.ch.health < 25f)
						{
							healChance = 75;
						}
						else if (PlayerCharacter.Singleton.ch.health < 50f)
						{
							healChance = 50;
						}
						int healRoll = UnityEngine.Random.RandomRange(0, 100);
						if (healRoll < healChance)
						{
							this.spawnRandomMedkitOrBandage(removeTime);
						}
					}
					int goldChance;
					if (AIManager.aiGameMode == AIGameMode.TankAttack || AIManager.aiGameMode == AIGameMode.Arena || AIManager.aiGameMode == AIGameMode.DefendBeach)
					{
						goldChance = 40;
					}
					else
					{
						goldChance = 75;
					}
					int goldRoll = UnityEngine.Random.RandomRange(0, 100);
					if (goldRoll < goldChance)
					{
						this.spawnDroppedGoldbar(removeTime);
					}
				}
			}
		}
		// Rolls 0..9 and only 9 passes, so Arena deaths add a heal item 10% of the time.
		if (AIManager.aiGameMode == AIGameMode.Arena && UnityEngine.Random.RandomRange(0, 10) > 8)
		{
			this.spawnRandomMedkitOrBandage(removeTime);
		}
		if (this.isQueen())
		{
			this.spawnRandomMedkitOrBandage(removeTime);
			this.spawnRandomMedkitOrBandage(removeTime);
			this.spawnRandomMedkitOrBandage(removeTime);
		}
		// In TankAttack, rolls of 11 to 99 end here, so 89% of deaths skip the random bonus drops
		// below.
		if (AIManager.aiGameMode == AIGameMode.TankAttack && UnityEngine.Random.RandomRange(0, 100) > 10)
		{
			return;
		}
		int minDrops;
		if (this.isQueen())
		{
			minDrops = 3;
		}
		else if (AIManager.aiGameMode == AIGameMode.MazeGame)
		{
			minDrops = 2;
		}
		else
		{
			minDrops = 1;
		}
		// Rolls 76 to 99 give a 24% chance of bonus drops.
		if (UnityEngine.Random.RandomRange(0, 100) > 75)
		{
			// The integer upper bound is exclusive, so normal AIs drop 1 or 2 items, MazeGame AIs
			// drop 2 to 5, and the queen drops 3 to 8.
			int dropCount = UnityEngine.Random.Range(minDrops, 3 * minDrops);
			for (int i = 0; i < dropCount; i++)
			{
				int dropKind = UnityEngine.Random.RandomRange(0, 4);
				if (dropKind == 0)
				{
					ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.Ammo_9mm, this.ch.getEyes() + Vector3.up * 0.25f + 0.25f * UnityEngine.Random.insideUnitSphere, UnityEngine.Random.Range(2, 5) * 30, ItemPickup.getAndIncreaseNetItemCounter(), removeTime);
				}
				else if (dropKind == 1)
				{
					ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.Bandage, this.ch.getEyes() + Vector3.up * 0.25f + 0.25f * UnityEngine.Random.insideUnitSphere, 1, ItemPickup.getAndIncreaseNetItemCounter(), removeTime);
				}
				else if (dropKind == 2)
				{
					ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.FirstAidKit, this.ch.getEyes() + Vector3.up * 0.25f + 0.25f * UnityEngine.Random.insideUnitSphere, 1, ItemPickup.getAndIncreaseNetItemCounter(), removeTime);
				}
				else if (dropKind == 3)
				{
					ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.Pills, this.ch.getEyes() + Vector3.up * 0.25f + 0.25f * UnityEngine.Random.insideUnitSphere, 1, ItemPickup.getAndIncreaseNetItemCounter(), removeTime);
				}
			}
		}
	}

	/// <summary>
	/// Only followers of a leader may sprint.
	/// </summary>
	public bool canSprint()
	{
		return this.myLeader != null;
	}

	/// <summary>
	/// Every leg task below follows the same shape: return to None when the target is gone, run a
	/// look pass, switch to chasing once an enemy is known, and otherwise straighten the body and
	/// re-path each frame.
	/// </summary>
	private void logic_GoToRandomTarget()
	{
		if (this.target_random == null)
		{
			this.currentTask = AITask.None;
			return;
		}
		this.updateLookInterval();
		this.checkForEnemyDeath();
		if (this.enemy != null)
		{
			this.currentTask = AITask.ChaseAndAttackEnemy;
			return;
		}
		this.lerpYawTowardsDefault();
		this.agent.SetDestination(this.target_random.transform.position);
	}

	private void logic_GoToCampSpot()
	{
		if (this.target_campSpot == null)
		{
			this.currentTask = AITask.None;
			return;
		}
		this.updateLookInterval();
		this.checkForEnemyDeath();
		// Also updates lastDistToEnemy, which the abandon check below relies on.
		this.aimAndShootEnemy();
		this.lastDistToTarget = Vector3.Distance(base.transform.position, this.target_campSpot.transform.position);
		if (this.enemy != null)
		{
			// A route is abandoned only for an enemy within 10 m that is closer than the camp
			// spot. For example, an enemy 8 m away with the spot 15 m away switches this AI to
			// chasing.
			if (this.lastDistToEnemy < 10f)
			{
				if (this.lastDistToTarget > this.lastDistToEnemy)
				{
					UnityEngine.Debug.Log(string.Empty + base.gameObject.name + " decided to abandon campspot route and chase enemy!");
					this.currentTask = AITask.ChaseAndAttackEnemy;
					return;
				}
			}
		}
		else
		{
			this.lerpYawTowardsDefault();
		}
		this.agent.SetDestination(this.target_campSpot.transform.position);
		if (this.hasReachedTarget2())
		{
			// Once here, the AI ignores sounds and damage reactions, because those handlers skip
			// HoldPositionForever.
			this.currentTask = AITask.HoldPositionForever;
			return;
		}
	}

	/// <summary>
	/// Reached means no path is being computed, the agent is within its stopping distance, and it
	/// either has no path or has come to a full stop.
	/// </summary>
	private bool hasReachedTarget2()
	{
		if (!this.agent.pathPending)
		{
			if (this.agent.remainingDistance <= this.agent.stoppingDistance)
			{
				if (!this.agent.hasPath || this.agent.velocity.sqrMagnitude == 0f)
				{
					return true;
				}
			}
		}
		return false;
	}

	private void logic_FollowTheLeader()
	{
		if (this.myLeader == null)
		{
			this.currentTask = AITask.None;
			return;
		}
		this.updateLookInterval();
		this.checkForEnemyDeath();
		if (this.enemy != null)
		{
			this.currentTask = AITask.ChaseAndAttackEnemy;
			return;
		}
		this.lerpYawTowardsDefault();
		this.agent.SetDestination(this.myLeader.transform.position);
	}

	private void logic_GoToGoalPoint()
	{
		if (this.target_goalPoint == null)
		{
			this.currentTask = AITask.None;
			return;
		}
		this.updateLookInterval();
		this.checkForEnemyDeath();
		if (this.enemy != null)
		{
			this.currentTask = AITask.ChaseAndAttackEnemy;
			return;
		}
		this.lerpYawTowardsDefault();
		this.agent.SetDestination(this.target_goalPoint.transform.position);
	}

	private void checkForEnemyDeath()
	{
		// A dead enemy is dropped, and the large timer value makes later chase checks fall back to
		// inspecting.
		if (this.enemy != null && !this.enemy.isAlive())
		{
			this.timeSinceSeenEnemy = 9999f;
			this.enemy = null;
		}
	}

	private void logic_inspectEnemyPos()
	{
		// The queen never inspects; she reverts to following.
		if (this.isQueen())
		{
			this.currentTask = AITask.FollowTheLeader;
			return;
		}
		this.updateLookInterval();
		// A value below 0.01 means a look pass has just found an enemy.
		if (this.timeSinceSeenEnemy < 0.01f)
		{
			this.currentTask = AITask.ChaseAndAttackEnemy;
			return;
		}
		if (this.checkForTargetReached())
		{
			this.currentTask = AITask.None;
			return;
		}
		if (this.enemy != null)
		{
			if (this.enemy.myPC != null)
			{
				// Within 1 s of seeing a player-controlled enemy, the destination tracks the
				// enemy's current transform position instead of the stored eye point.
				if (this.timeSinceSeenEnemy < 1f)
				{
					this.lastSeenEnemyPos = this.enemy.transform.position;
				}
			}
		}
		this.lerpYawTowardsDefault();
		this.agent.SetDestination(this.lastSeenEnemyPos);
	}

	private void logic_inspectSoundPos()
	{
		if (this.isQueen())
		{
			this.currentTask = AITask.FollowTheLeader;
			return;
		}
		this.updateLookInterval();
		if (this.timeSinceSeenEnemy < 0.01f)
		{
			this.currentTask = AITask.ChaseAndAttackEnemy;
			return;
		}
		if (this.checkForTargetReached())
		{
			this.currentTask = AITask.None;
			return;
		}
		this.lerpYawTowardsDefault();
		this.agent.SetDestination(this.inspectingSoundPos);
	}

	private void logic_chaseAndAttackEnemy()
	{
		this.updateLookInterval();
		// Once timeSinceSeenEnemy exceeds 0.2, the AI stops chasing and walks to the last seen
		// position.
		if (this.timeSinceSeenEnemy > 0.2f)
		{
			this.startInspectEnemyPos();
			return;
		}
		this.aimAndShootEnemy();
		// Non-zombies keep their distance from zombie enemies closer than 10 m; in every other
		// case the AI closes in.
		if (this.ch.team != AITeam.Zombies && this.enemy != null && this.enemy.team == AITeam.Zombies && this.lastDistToEnemy < 10f)
		{
			this.moveAwayFromEnemy();
		}
		else
		{
			this.moveTowardsEnemy();
		}
		this.checkForEnemyDeath();
	}

	private void lerpYawTowardsDefault()
	{
		Vector3 localEulerAngles = base.transform.localEulerAngles;
		// Turns the body's local yaw back to 0 at up to 360 degrees per second, so it faces the
		// parent agent's heading.
		localEulerAngles.y = Mathf.MoveTowardsAngle(localEulerAngles.y, 0f, Time.deltaTime * 360f);
		base.transform.localEulerAngles = localEulerAngles;
	}

	private void logic_holdPositionForever()
	{
		this.updateLookInterval();
		this.aimAndShootEnemy();
		this.agent.Stop();
	}

	/// <summary>
	/// Uses a 0.25 m margin on top of the stopping distance.
	/// </summary>
	private bool checkForTargetReached()
	{
		return this.agent.remainingDistance < this.agent.stoppingDistance + 0.25f;
	}

	private void logic_default()
	{
	}

	/// <summary>
	/// A look pass runs after a delay of 0.4 s while no enemy has been seen for over 2 s, otherwise
	/// after LOOK_REFRESH_INTERVAL. The delay grows with distance from the main camera: unchanged
	/// under 50 m, ×1.5 under 100 m, ×2 under 150 m, and ×2.5 beyond. For example, an idle AI 120 m
	/// away checks every 0.8 s.
	/// </summary>
	private void updateLookInterval()
	{
		float d;
		if (this.timeSinceSeenEnemy > 2f)
		{
			d = 0.4f;
		}
		else
		{
			d = CharacterAI.LOOK_REFRESH_INTERVAL;
		}
		if (Camera.main == null)
		{
			return;
		}
		Vector3 fromCamera = base.transform.position - Camera.main.transform.position;
		float sqrMagnitude = fromCamera.sqrMagnitude;
		if (sqrMagnitude < 2500f)
		{
		}
		else if (sqrMagnitude < 10000f)
		{
			d *= 1.5f;
		}
		else if (sqrMagnitude < 22500f)
		{
			d *= 2f;
		}
		else
		{
			d *= 2.5f;
		}
		if (this.elapsedLook > d)
		{
			this.elapsedLook = 0f;
			this.updateLook();
			if (AIManager.aiGameMode != AIGameMode.DropOutGame)
			{
				this.makeSureThatAIHasWeapon();
			}
			// In zombie games an enemy can end up on this AI's own team, so such an enemy is
			// cleared.
			if (AIManager.isZombieGame())
			{
				if (this.enemy != null)
				{
					if (this.enemy.team == this.ch.team)
					{
						this.enemy = null;
					}
				}
			}
		}
		else
		{
			// Accumulates scaled time only on frames without a look pass.
			this.elapsedLook += Time.deltaTime * System_Main.gameSpeed;
		}
	}

	/// <summary>
	/// Every 0.5 s, if all ragdoll bodies are at rest, the ragdoll is removed. The first moving
	/// body ends the check, and bodies before it have already had their drag raised by 0.15, so
	/// drag keeps building with each failed check.
	/// </summary>
	private void updateAutoRagdollRemoval()
	{
		if (this.ch == null)
		{
			return;
		}
		if (this.ch.ragdollBodies == null)
		{
			return;
		}
		this.timeUntilNextRagdollCheck -= Time.deltaTime;
		if (this.timeUntilNextRagdollCheck > 0f)
		{
			return;
		}
		this.timeUntilNextRagdollCheck = 0.5f;
		for (int i = 0; i < this.ch.ragdollBodies.Length; i++)
		{
			Rigidbody rigidbody = this.ch.ragdollBodies[i];
			if (rigidbody.velocity.sqrMagnitude > 1E-05f)
			{
				return;
			}
			rigidbody.drag += 0.15f;
			rigidbody.angularDrag += 0.15f;
		}
		this.ch.removeRagdoll();
	}

	private void LateUpdate()
	{
		// Skips all AI work while time is paused.
		if (Time.timeScale < 0.01f)
		{
			return;
		}
		// With game speed near zero the agent is frozen in place rather than left to coast.
		if (System_Main.gameSpeed < 0.01f)
		{
			if (this.agent != null)
			{
				this.agent.speed = 0f;
				this.agent.velocity = Vector3.zero;
			}
			return;
		}
		if (!this.ch.isAlive())
		{
			this.updateAutoRagdollRemoval();
			if (this.agent != null)
			{
				this.agent.speed = 0f;
				this.agent.velocity = Vector3.zero;
			}
			return;
		}
		if (!this.agent.isOnNavMesh)
		{
			return;
		}
		if (this.isQueen())
		{
			this.agent.speed = 3f;
		}
		else
		{
			this.agent.speed = 2f;
		}
		// Inputs are cleared every frame, so each task sets only the flags it needs for this
		// frame.
		this.bOnNavPath = false;
		this.ci.bAttack = false;
		this.ci.bAim = false;
		this.ci.bSprint = false;
		this.ci.forwardMove = 0f;
		this.ci.sideMove = 0f;
		switch (this.currentTask)
		{
		case AITask.GoToCampSpot:
			this.logic_GoToCampSpot();
			break;
		case AITask.GoToGoalPoint:
			this.logic_GoToGoalPoint();
			break;
		case AITask.GoToRandomTarget:
			this.logic_GoToRandomTarget();
			break;
		case AITask.InspectSound:
			this.logic_inspectSoundPos();
			break;
		case AITask.ChaseAndAttackEnemy:
			this.logic_chaseAndAttackEnemy();
			break;
		case AITask.InspectEnemyPos:
			this.logic_inspectEnemyPos();
			break;
		case AITask.HoldPositionForever:
			this.logic_holdPositionForever();
			break;
		case AITask.FollowTheLeader:
			this.logic_FollowTheLeader();
			break;
		case AITask.None:
			// Only when no destination exists does the AI stand and scan, switching to chasing on
			// a fresh sighting.
			if (!this.goToRandomCampSpot())
			{
				this.updateLookInterval();
				if (this.timeSinceSeenEnemy < 0.01f)
				{
					this.currentTask = AITask.ChaseAndAttackEnemy;
					return;
				}
			}
			break;
		}
		this.simulateCharacterMovement();
	}

	/// <summary>
	/// Projects the agent's normalized velocity onto the body's forward and right axes to produce
	/// movement input. Moving straight ahead gives forward 1 and side 0; moving 45° to the right
	/// gives about 0.71 for each. Speeds with a squared magnitude under 0.1 count as standing
	/// still.
	/// </summary>
	private void simulateCharacterMovement()
	{
		if (this.agent != null)
		{
			Vector3 velocity = this.agent.velocity;
			if (velocity.sqrMagnitude < 0.1f)
			{
				this.ci.forwardMove = 0f;
				this.ci.sideMove = 0f;
			}
			else
			{
				velocity.Normalize();
				float forward = Vector3.Dot(velocity, base.transform.forward);
				float side = Vector3.Dot(velocity, base.transform.right);
				this.ci.forwardMove = forward;
				this.ci.sideMove = side;
			}
		}
	}

	/// <summary>
	/// When moving, casts 1 m ahead from the eyes on layer mask 1. If the hit object, or its
	/// parent, has a Door that is closed, the door starts opening.
	/// </summary>
	private void doDoorOpening()
	{
		if (Mathf.Abs(this.ci.forwardMove) > 0.1f)
		{
			Ray ray = new Ray(this.ch.getEyes(), base.transform.forward);
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit, 1f, 1))
			{
				GameObject gameObject = raycastHit.collider.gameObject;
				Door door = gameObject.GetComponent<Door>();
				if (door == null)
				{
					if (gameObject.transform.parent != null)
					{
						door = gameObject.transform.parent.GetComponent<Door>();
					}
				}
				if (door != null)
				{
					if (door.isClosed())
					{
						door.startOpening();
					}
				}
			}
		}
	}

	/// <summary>
	/// An enemy within about 2.83 m on the ground plane (a squared distance of 8) refreshes the aim
	/// point to its eyes. The AI always aims at lastSeenEnemyPos. It fires when the aim error is
	/// under 25 degrees or the enemy is within 2 m, but only during the brief window after a
	/// sighting. Without a gun it attacks only within 5 m.
	/// </summary>
	private void aimAndShootEnemy()
	{
		if (this.enemy != null)
		{
			Vector3 v = this.enemy.transform.position - base.transform.position;
			v.y = 0f;
			if (v.sqrMagnitude < 8f)
			{
				this.lastSeenEnemyPos = this.enemy.getEyes();
			}
		}
		this.ci.bAim = true;
		float aimError = this.aimTowards(this.lastSeenEnemyPos, this.aimAngleChangeSpeed);
		this.target_dummy.transform.position = this.lastSeenEnemyPos;
		Vector3 fromEnemy = this.ch.getEyes() - this.lastSeenEnemyPos;
		this.lastDistToEnemy = fromEnemy.magnitude;
		if (aimError < 25f || this.lastDistToEnemy < 2f)
		{
			if (this.timeSinceSeenEnemy < this.howLongShootAfterSeen)
			{
				if (this.ch.curWeapon != null)
				{
					this.ci.bAttack = true;
				}
				else if (fromEnemy.magnitude < 5f)
				{
					this.ci.bAttack = true;
				}
				else
				{
					this.ci.bAttack = false;
				}
			}
		}
	}

	/// <summary>
	/// Sets a point 5 m directly away from the enemy on the ground plane. If the AI stands on the
	/// enemy's position, the flattened direction normalizes to zero and it backs off along its own
	/// backward axis instead.
	/// </summary>
	private void moveAwayFromEnemy()
	{
		float fleeDist = 5f;
		this.agent.stoppingDistance = 2f;
		Vector3 fleeDir = base.transform.position - this.lastSeenEnemyPos;
		fleeDir.y = 0f;
		fleeDir.Normalize();
		if (fleeDir.sqrMagnitude < 0.1f)
		{
			fleeDir = -base.transform.forward;
		}
		this.agent.SetDestination(base.transform.position + fleeDir * fleeDist);
	}

	/// <summary>
	/// Armed AIs, and all AIs in DropOutGame, stop 5 m short of the enemy; unarmed AIs go all the
	/// way. Inside the stopping distance the body turns to face the enemy.
	/// </summary>
	private void moveTowardsEnemy()
	{
		if (this.ch.curWeapon != null || AIManager.aiGameMode == AIGameMode.DropOutGame)
		{
			this.agent.stoppingDistance = 5f;
			this.agent.SetDestination(this.lastSeenEnemyPos);
		}
		else
		{
			this.agent.stoppingDistance = 0f;
			this.agent.SetDestination(this.lastSeenEnemyPos);
		}
		if (this.agent.remainingDistance < this.agent.stoppingDistance)
		{
			this.InstantlyTurn(this.lastSeenEnemyPos);
		}
	}

	private void logicWhileSeeEnemy()
	{
		if (!this.canMoveTowardsEnemy())
		{
			this.agent.Stop();
			this.InstantlyTurn(this.lastSeenEnemyPos);
		}
	}

	/// <summary>
	/// Slerps the agent's rotation toward the flattened direction by a fraction of 2×deltaTime each
	/// call, so the turn is spread over several frames. Targets within 1 cm on both horizontal axes
	/// are ignored.
	/// </summary>
	private void InstantlyTurn(Vector3 destination)
	{
		float d = 2f;
		Vector3 toDestination = destination - this.agent.transform.position;
		toDestination.y = 0f;
		if (Mathf.Abs(toDestination.x) < 0.01f)
		{
			if (Mathf.Abs(toDestination.z) < 0.01f)
			{
				return;
			}
		}
		Vector3 vector = toDestination.normalized;
		Quaternion to = Quaternion.LookRotation(vector);
		this.agent.transform.rotation = Quaternion.Slerp(this.agent.transform.rotation, to, Time.deltaTime * d);
	}

	private bool canMoveTowardsEnemy()
	{
		// An AI with a camp spot assigned never advances on an enemy.
		if (this.target_campSpot != null)
		{
			return false;
		}
		if (this.myLeader != null)
		{
			Vector3 toLeader = this.myLeader.transform.position - base.transform.position;
			float sqrMagnitude = toLeader.sqrMagnitude;
			// A follower stays back only when it is more than 20 m from its leader (a squared
			// distance of 400) and the leader is also more than 20 m from the enemy.
			if (sqrMagnitude > 400f)
			{
				Vector3 leaderToEnemy = this.myLeader.transform.position - this.lastSeenEnemyPos;
				float sqrMagnitude2 = leaderToEnemy.sqrMagnitude;
				if (sqrMagnitude2 > 400f)
				{
					return false;
				}
			}
			return true;
		}
		return !this.bMovementDisabled;
	}

	/// <summary>
	/// The vertical offset is scaled by 0.125 before comparing, and the result is true when that
	/// distance exceeds r. For example, with r = 10 and a target 12 m away on flat ground, 144 &gt;
	/// 100 gives true.
	/// </summary>
	private bool isTargetWithinRange(float r)
	{
		if (this.target == null)
		{
			return false;
		}
		float rSQ = r * r;
		Vector3 toTarget = this.target.transform.position - base.transform.position;
		toTarget.y *= 0.125f;
		return rSQ < toTarget.sqrMagnitude;
	}

	/// <summary>
	/// For deltas from 0 to 8 the scale falls linearly from 1 to 0, so a delta of 4 gives 0.5.
	/// Deltas above 8, and negative deltas after clamping, give 1.
	/// </summary>
	private float getSmoothScale(float delta)
	{
		float fullSpeedDelta = 8f;
		if (delta > fullSpeedDelta)
		{
			return 1f;
		}
		float t = delta / fullSpeedDelta;
		return Mathf.Clamp01(1f - t);
	}

	/// <summary>
	/// Compares the muzzle ray, or the eye forward when no muzzle exists, with the direction to
	/// lastSeenEnemyPos as yaw (atan2 of x and z) and pitch (acos of y, where 90 is level),
	/// converting radians to degrees. Pitch is stepped, wrapped into ±180 and clamped to ±80. Yaw
	/// is stepped on the body transform. The return value is the total absolute angle error before
	/// this frame's turn.
	/// </summary>
	private float aimTowards(Vector3 p, float speed)
	{
		Vector3 direction;
		Vector3 origin;
		Transform curWeaponMuzzle = this.ch.curWeaponMuzzle;
		if (curWeaponMuzzle == null)
		{
			direction = base.transform.forward;
			origin = this.ch.getEyes();
		}
		else
		{
			Ray muzzleRay = this.ch.getMuzzleRay(curWeaponMuzzle);
			direction = muzzleRay.direction;
			origin = muzzleRay.origin;
		}
		direction.Normalize();
		float curYaw = Mathf.Atan2(direction.x, direction.z) * 57.29578f;
		float curPitch = Mathf.Acos(direction.y) * 57.29578f;
		Vector3 v = this.lastSeenEnemyPos - origin;
		v.Normalize();
		float targetYaw = Mathf.Atan2(v.x, v.z) * 57.29578f;
		float targetPitch = Mathf.Acos(v.y) * 57.29578f;
		this.yawDelta = Mathf.DeltaAngle(curYaw, targetYaw);
		this.pitchDelta = targetPitch - curPitch;
		float maxDegreesDelta = speed * Time.deltaTime * System_Main.gameSpeed;
		float smoothScale = this.getSmoothScale(this.yawDelta);
		this.ci.pitch = Mathf.MoveTowardsAngle(this.ci.pitch, this.ci.pitch + this.pitchDelta, maxDegreesDelta);
		if (this.ci.pitch > 180f)
		{
			this.ci.pitch -= 360f;
		}
		else if (this.ci.pitch < -180f)
		{
			this.ci.pitch += 360f;
		}
		Vector3 eulerAngles = base.transform.eulerAngles;
		eulerAngles.y = Mathf.MoveTowardsAngle(eulerAngles.y, eulerAngles.y + this.yawDelta, maxDegreesDelta * smoothScale);
		base.transform.eulerAngles = eulerAngles;
		float maxPitch = 80f;
		if (this.ci.pitch > maxPitch)
		{
			this.ci.pitch = maxPitch;
		}
		else if (this.ci.pitch < -maxPitch)
		{
			this.ci.pitch = -maxPitch;
		}
		return Mathf.Abs(this.yawDelta) + Mathf.Abs(this.pitchDelta);
	}

	private void lerpCharacterYawTowards(float yaw)
	{
	}

	/// <summary>
	/// A target is checked at its eyes, or 0.8 m above its vehicle. It also stores the offset,
	/// direction and distance that updateLook reads. The cone test is skipped for the queen, in
	/// MazeGame and DropOutGame, and when fieldOfView is 359 or more.
	/// </summary>
	private bool canSee(Character och)
	{
		if (och.isInvisible())
		{
			return false;
		}
		Vector3 v;
		if (och.currentVehicle != null)
		{
			v = och.currentVehicle.transform.position + Vector3.up * 0.8f;
		}
		else
		{
			v = och.getEyes();
		}
		this.lastSeeDelta = v - this.ch.getEyes();
		this.lastSeeDir = this.lastSeeDelta.normalized;
		this.lastSeeDist = this.lastSeeDelta.magnitude;
		if (!this.isQueen())
		{
			if (AIManager.aiGameMode != AIGameMode.MazeGame)
			{
				if (AIManager.aiGameMode != AIGameMode.DropOutGame)
				{
					if (this.fieldOfView < 359f)
					{
						float dot = Vector3.Dot(this.lastSeeDir, base.transform.forward);
						if (this.fieldOfViewDot > dot)
						{
							return false;
						}
					}
				}
			}
		}
		this.ra.origin = this.ch.getEyes();
		this.ra.direction = this.lastSeeDir;
		// Uses the shared static buffer with mask 1, up to the target's distance. Only the first
		// entry is inspected.
		int hitCount = Physics.RaycastNonAlloc(this.ra, CharacterAI.hits, this.lastSeeDist, 1);
		if (hitCount != 0)
		{
			RaycastHit raycastHit = CharacterAI.hits[0];
			if (raycastHit.collider.gameObject != och.gameObject)
			{
				// A blocker passes only if it is on layer 15 and belongs to the vehicle the target
				// is currently riding.
				if (raycastHit.collider.gameObject.layer != 15)
				{
					return false;
				}
				Vehicle vehicle = raycastHit.collider.gameObject.GetComponentInChildren<Vehicle>();
				if (vehicle == null)
				{
					vehicle = raycastHit.collider.gameObject.GetComponentInParent<Vehicle>();
				}
				if (vehicle == null)
				{
					return false;
				}
				if (vehicle != och.currentVehicle)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// When everyone is united against the player, followers spare player-controlled characters.
	/// Non-followers attack other AIs' followers and player characters, and spare any other AI.
	/// Otherwise zombies spare zombies, AllVsPlayer and MazeGame target only player characters, and
	/// the team modes listed spare their own team.
	/// </summary>
	public bool shouldAttackOther(Character och)
	{
		if (och == this.ch)
		{
			return false;
		}
		if (this.myLeader != null)
		{
			if (this.myLeader == och)
			{
				return false;
			}
		}
		if (AIManager.isEveryoneUnitedAgainstPlayer())
		{
			if (this.myLeader != null)
			{
				if (och.myPC != null)
				{
					return false;
				}
			}
			else
			{
				if (och.myAI != null)
				{
					if (och.myAI.myLeader != null)
					{
						return true;
					}
				}
				if (och.myPC == null)
				{
					return false;
				}
			}
		}
		else
		{
			if (och.team == AITeam.Zombies)
			{
				if (this.ch.team == AITeam.Zombies)
				{
					return false;
				}
			}
			if (AIManager.aiGameMode == AIGameMode.AllVsPlayer)
			{
				if (och.myPC == null)
				{
					return false;
				}
			}
			if (AIManager.aiGameMode == AIGameMode.MazeGame)
			{
				if (och.myPC == null)
				{
					return false;
				}
			}
			if (AIManager.aiGameMode == AIGameMode.TeamDeathMatch)
			{
				if (och.team == this.ch.team)
				{
					return false;
				}
			}
			if (AIManager.aiGameMode == AIGameMode.DefendBeach)
			{
				if (och.team == this.ch.team)
				{
					return false;
				}
			}
			if (AIManager.aiGameMode == AIGameMode.Zombie1vsAll)
			{
				if (och.team == this.ch.team)
				{
					return false;
				}
			}
			if (AIManager.aiGameMode == AIGameMode.ZombieTDM)
			{
				if (och.team == this.ch.team)
				{
					return false;
				}
			}
			if (AIManager.aiGameMode == AIGameMode.TankAttack)
			{
				if (och.team == this.ch.team)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Chooses the closest living, hostile, visible character nearer than the camera's far
	/// distance. In DropOutGame anything beyond 20 m is ignored.
	/// </summary>
	private void updateLook()
	{
		float closestDist = AutoCameraUpdater.zFarReadOnly;
		Character closest = null;
		for (int i = 0; i < Character.chars.Count; i++)
		{
			Character other = Character.chars[i];
			if (this.shouldAttackOther(other))
			{
				if (other.isAlive())
				{
					if (this.canSee(other))
					{
						if (this.lastSeeDist < closestDist)
						{
							closestDist = this.lastSeeDist;
							closest = other;
						}
					}
				}
			}
		}
		if (AIManager.aiGameMode == AIGameMode.DropOutGame)
		{
			if (closestDist > 20f)
			{
				closest = null;
			}
		}
		if (closest != null)
		{
			this.enemy = closest;
			this.timeSinceSeenEnemy = 0f;
			this.lastSeenEnemyPos = closest.getEyes();
		}
		else
		{
			// Grows by one frame's scaled delta per empty look pass.
			this.timeSinceSeenEnemy += Time.deltaTime * System_Main.gameSpeed;
		}
	}

	/// <summary>
	/// Resets nextPoint to 0, but only when movement is allowed and a target exists.
	/// </summary>
	public void refreshNavPath()
	{
		if (this.bMovementDisabled)
		{
			return;
		}
		if (this.target == null)
		{
			return;
		}
		this.nextPoint = 0;
	}

	private void updateNavigation()
	{
		if (this.target == null)
		{
			return;
		}
		this.bOnNavPath = true;
	}

	/// <summary>
	/// Calls refreshQueenHealth on the leader's player controller, only when the leader is
	/// player-controlled.
	/// </summary>
	private void notifyLeaderAboutHealthChange()
	{
		if (this.myLeader != null)
		{
			if (this.myLeader.myPC != null)
			{
				this.myLeader.myPC.refreshQueenHealth();
			}
		}
	}

	/// <summary>
	/// Skipped while heading to or holding a camp spot. It retaliates only against
	/// player-controlled attackers other than the leader, and only when no enemy is set or the
	/// attacker already is the enemy.
	/// </summary>
	internal void onDamageTakenFrom(Character oh, int dmg, ItemType atkWpn)
	{
		if (this.currentTask == AITask.GoToCampSpot)
		{
			return;
		}
		if (this.currentTask == AITask.HoldPositionForever)
		{
			return;
		}
		if (oh == null)
		{
			return;
		}
		this.notifyLeaderAboutHealthChange();
		if (this.enemy == null || this.enemy == oh)
		{
			if (oh.myPC != null)
			{
				if (oh != this.myLeader)
				{
					this.enemy = oh;
					this.timeSinceSeenEnemy = 0f;
					this.lastSeenEnemyPos = oh.getEyes();
					this.startInspectEnemyPos();
				}
			}
		}
	}

	/// <summary>
	/// Far-off placeholder values, so the 10 m and 2 m distance checks fail until a real enemy is
	/// seen.
	/// </summary>
	internal void resetCharacterAI()
	{
		this.enemy = null;
		this.lastDistToEnemy = 100000f;
		this.lastSeenEnemyPos = new Vector3(10000f, 10000f, 10000f);
	}

	internal void onCharacterBecameInvisible(Character ch)
	{
		if (this.enemy != null)
		{
			if (this.enemy == ch)
			{
				this.enemy = null;
				// Pushes the timer far past every threshold, so chasing turns into inspecting and
				// the slow look interval applies.
				this.timeSinceSeenEnemy += 10000f;
			}
		}
	}

	/// <summary>
	/// Registers this character in the leader's followers; OnDestroy later reports the loss through
	/// onFollowerDeath.
	/// </summary>
	internal void setLeader(Character newLeader)
	{
		this.myLeader = newLeader;
		this.myLeader.followers.Add(this.ch);
	}

	private static int nextAIUniqueID;

	public AITask currentTask;

	public NavMeshAgent agent;

	/// <summary>
	/// Moved to lastSeenEnemyPos each time aimAndShootEnemy runs; destroyed in OnDestroy.
	/// </summary>
	private GameObject target_dummy;

	private float navRefreshTime;

	public float yawCorrection;

	private bool bFollow;

	public Character myLeader;

	public ItemType wantedWeapon;

	private float elapsedLook;

	private int nextPoint;

	public Character ch;

	private CharacterInput ci;

	private CharacterClothes cc;

	/// <summary>
	/// Derived in Start from fieldOfView; canSee rejects targets whose direction dot product with
	/// the body's forward is below it.
	/// </summary>
	public float fieldOfViewDot;

	public Character enemy;

	/// <summary>
	/// Shared aim point and destination for the chase, inspect and flee logic; also moved by damage
	/// and alert handlers.
	/// </summary>
	private Vector3 lastSeenEnemyPos;

	private float moveTowardsEnemyIfDistLargerThan;

	private float moveAwayFromEnemyIfDistSmallerThan;

	public string nickName;

	public static float PATH_REFRESH_INTERVAL = 15f;

	public static float LOOK_REFRESH_INTERVAL = 1f;

	public GameObject target;

	public AI_CampSpot target_campSpot;

	public GoalPoint target_goalPoint;

	public AI_RandomTarget target_random;

	private int myUniqueID;

	private Vector3 inspectingSoundPos;

	public float lastDistToEnemy;

	public bool bOnNavPath;

	private Vector3 lastDirToPathPoint;

	private float yawDelta;

	private float pitchDelta;

	private Vector3 lastSeeDelta;

	private Vector3 lastSeeDir;

	private float lastSeeDist;

	/// <summary>
	/// Reused by canSee each call instead of building a new Ray.
	/// </summary>
	private Ray ra = default(Ray);

	[HideInInspector]
	internal float accuracyMultiplier = 1f;

	public float timeSinceStuck;

	public Vector3 lastDeltaToTarget;

	public float lastDistToTarget;

	public int navRefreshCocunter;

	public Vector3 navMoveDirXYZ;

	/// <summary>
	/// Static 32-entry buffer shared by all instances for canSee raycasts; results are read right
	/// after each cast.
	/// </summary>
	public static RaycastHit[] hits = new RaycastHit[32];
}
