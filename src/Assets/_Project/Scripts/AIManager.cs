/*
 * Runs the single-player AI match: setupAIGame reads the scene prefs, spawns bots for the chosen
 * mode, scatters pickups, records team sizes and builds the navigation filters. Update then drives
 * the mode's timers: arena waves, the respawn waves and countdown for DefendBeach and TankAttack,
 * and a once-per-second refresh of the HUD. refreshPlayerCounts also tests the end conditions and
 * schedules finishRoundAndShowSummary three seconds later, which builds the result text. Footstep
 * and gunshot callbacks alert nearby AI listeners. Most state is static and shared with other
 * classes, so setupAIGame must run before Update's respawn and HUD logic rely on it.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class AIManager : MonoBehaviour {
	/// <summary>
	/// Shared by every class that checks the mode; setupAIGame overwrites it from the scene prefs.
	/// </summary>
	public static AIGameMode aiGameMode = AIGameMode.DefendBeach;
	
	/// <summary>
	/// Countdown in seconds, scaled by game speed. Only DefendBeach (900) and TankAttack (1800) set
	/// or decrement it.
	/// </summary>
	public static float timeLeft = 0.0f;
	/// <summary>
	/// Whole-second snapshots let Update refresh the HUD once per second rather than every frame.
	/// </summary>
	private static int prevTimeLeft = 0;
	private static int prevElapsedTime = 0;
	
	/// <summary>
	/// Pause left before the next arena wave; after a wave starts it is rerolled to 1–9 seconds.
	/// </summary>
	private float arenaRestTimeLeft = 5.0f;
	
	/// <summary>
	/// Static, so it outlives this instance; Awake resets it. checkEndGameCondition ignores the
	/// first 5 seconds of it.
	/// </summary>
	private static float elapsedGameTime = 0.0f;
	
	/// <summary>
	/// Starts at zero, so the first Update with time left runs a respawn pass at once if the player
	/// is alive or has been dead more than 3 seconds.
	/// </summary>
	private float respawnWaveTimer = 0.0f;
	
	/// <summary>
	/// Reset to zero while the player lives; respawn passes wait until it passes 3 seconds.
	/// </summary>
	public static float timeSincePlayerIsDead = 0.0f;

    /// <summary>
    /// Incremented before each wave is built, so the first wave is 1. It also feeds the STAGE
    /// number on the HUD.
    /// </summary>
    private int arenaWaveCounter = 0;

	public static AITeam playerTeam = AITeam.None;
	public static AITeam otherTeam = AITeam.None;

	/// <summary>
	/// Captured after the initial spawns in setupAIGame; doRespawns tops each team back up to these
	/// sizes.
	/// </summary>
	public static int startCount_Reds = 0;
	public static int startCount_Blues = 0;
	
	/// <summary>
	/// Rebuilt by every setupAIGame call, so filters from an earlier round are dropped.
	/// </summary>
	public static List<NavMeshQueryFilter> walkStyles = null;
	
	
	/// <summary>
	/// Set only by checkEndGameCondition in team and zombie modes, and read by
	/// finishRoundAndShowSummary.
	/// </summary>
	public static AITeam winningTeam = AITeam.None;
	
	/// <summary>
	/// Samples up to 200 random zone points, each lifted by 0–99 units. Every failed navmesh sample
	/// widens the search by 20 (10, 30, 50, …). A hit farther than 100 units horizontally from its
	/// sample is rejected, which needs a radius above 100, i.e. after five misses (110). When every
	/// try fails it returns Vector3.zero, which distributeRandomItems filters out.
	/// </summary>
	private Vector3 getRandomPosOnNavMesh() {
		int tries = 200;
		float MAX_SEARCH_DIST = 10.0f;
		for(int i=0; i<tries; i++) {
			Vector3 p = System_GameZone.getRandomPointWithinZone(0.15f);
			p.y += Random.RandomRange(0, 100);
			
			NavMeshHit hit;
			bool bOnNavMesh = NavMesh.SamplePosition(p, out hit, MAX_SEARCH_DIST, NavMesh.AllAreas);
			if(bOnNavMesh) {
			
				Vector3 dst = p - hit.position;
				dst.y = 0.0f;
				float dstMag = dst.magnitude;
				if(dstMag > 100.0f) {
					// too far away from wanted point
					continue;
				}
				
				return hit.position;
			} else {
				MAX_SEARCH_DIST += 20.0f;
			}
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// elapsedGameTime is static and would keep the last round's value otherwise; registering with
	/// System_AI lets other systems reach this manager.
	/// </summary>
	void Awake() {
		elapsedGameTime = 0.0f;
		System_AI.aiMgr = this;
	}
	
	void OnDestroy() {
		System_AI.aiMgr = null;
	}
	
	/// <summary>
	/// Each character gets its own spawn point far from the others. AI characters go through
	/// setPosition so their agent moves with them; others have only their transform moved. The
	/// player is respawned separately at the end.
	/// </summary>
	public void forceEverybodyRespawn() {
		for(int i=0; i<Character.chars.Count; i++) {
			Character ch = Character.chars[i];
			
			Vector3 pos = RespawnZone.getRandomSpawnPoint_FarFromOthers();
		
			if(ch.myAI != null) {
				ch.myAI.setPosition(pos);
			} else {
				ch.transform.position = pos;
			}
		}		
		
		System_MainPlay.respawnPlayer();
	}
	
	/// <summary>
	/// Once every objective is captured in DefendBeach or TankAttack, nobody respawns. Otherwise
	/// each team is refilled to its start count: with startCount_Reds 8 and 5 alive, three Reds
	/// spawn. A team larger than its start count gives a negative difference, so nothing spawns. A
	/// dead player is respawned after an ad, and the HUD gets a delayed free-gun dialog.
	/// </summary>
	private void doRespawns() {
		if(aiGameMode == AIGameMode.DefendBeach) {
			if(TriggerTargetZone.areAllTriggered()) {
				// attack team won
				// do not respawn anyone
				return;
			}
		}
		
		if(aiGameMode == AIGameMode.TankAttack) {
			if(FlagOneTimeCapture.areAllTriggered()) {
				// attack team won
				// do not respawn anyone
				return;
			}
		}
		
		int aliveReds = Character.countTeamAlive(AITeam.Reds);
		int cntRes = startCount_Reds - aliveReds;
		for(int i=0; i<cntRes; i++) {
			spawnAI(SpawnPoint.GetRandomSpawnPointForTeam(AITeam.Reds), AITeam.Reds, ItemType.None);
		}
		
		int aliveBlues = Character.countTeamAlive(AITeam.Blues);
		int cntBlues = startCount_Blues - aliveBlues;
		for(int i=0; i<cntBlues; i++) {
			spawnAI(SpawnPoint.GetRandomSpawnPointForTeam(AITeam.Blues), AITeam.Blues, ItemType.None);
		}
		
		if(PlayerCharacter.Singleton != null) {
			if(!PlayerCharacter.Singleton.ch.isAlive()) {
				System_Main.ShowAd("video", null, true);
			
				System_MainPlay.respawnPlayer();
			
				if(System_HUD.singleton != null && System_HUD.singleton.uiHud != null) {
					System_HUD.singleton.uiHud.WaitAndShowDialogFreeGunAfterWhile();
				}
			}
		}
		
		refreshPlayerCounts();
	}
	
	/// <summary>
	/// True only when the player is alive and every other living character is either
	/// player-controlled or an AI with a leader. Arena waves wait on this, so a new wave starts
	/// only after all enemies are dead.
	/// </summary>
	private bool isOnlyPlayerOrQueenAlive() {
		if(PlayerCharacter.Singleton == null) {
			return false;
		}
		if(!PlayerCharacter.Singleton.ch.isAlive()) {
			return false;
		}
		for(int i=0; i<Character.chars.Count; i++) {
			Character ch = Character.chars[i];
			
			if(ch.myPC != null) {
				continue;
			}
			if(ch.myAI != null && ch.myAI.myLeader != null) {
				continue;
			}
			if(!ch.isAlive()) {
				continue;
			}
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// True only when exactly one character is alive and it is the player.
	/// </summary>
	private bool isOnlyPlayerAlive() {
		int cnt = Character.countAlives();
		if(cnt != 1) {
			return false;
		}
		if(PlayerCharacter.Singleton == null) {
			return false;
		}
		if(!PlayerCharacter.Singleton.ch.isAlive()) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Destroys the zone object and clears the static reference so later zone queries see no zone.
	/// </summary>
	private void removeZoneIfPresent() {
		if(System_GameZone.gameZone != null) {
			GameObject.Destroy(System_GameZone.gameZone.gameObject);
			System_GameZone.gameZone = null;
		}
	}
	
	/// <summary>
	/// Does nothing while the game is paused (speed below 0.01). The pause counts down only while
	/// the player's side is alone. When it runs out, the next wave starts and its size grows with
	/// the wave number.
	/// </summary>
	private void updateArenaGame() {
		if(System_Main.gameSpeed < 0.01f){
			return;
		}
		if(isOnlyPlayerOrQueenAlive()) {
			if(arenaRestTimeLeft > 0.0f) {
				arenaRestTimeLeft -= Time.deltaTime * System_Main.gameSpeed;
			} else {
				arenaRestTimeLeft = 5.0f;
				arenaWaveCounter++;
				removeZoneIfPresent();

				string updMsg;

				updMsg = "Get ready! ";
				updMsg += "Wave: " + arenaWaveCounter + "!";
				System_HUD.singleton.TriggerFastNotifcation(updMsg, string.Empty, 5.0f);

				// Integer range, so the next rest lasts 1 to 9 seconds; this replaces the 5 set
				// above.
				arenaRestTimeLeft = Random.RandomRange(1, 10);
			
				int startCount = 0;
				if(PerArenaConfig.Singleton != null) {
					startCount = PerArenaConfig.Singleton.startEnemyCount;
				}

				int doorOpenCount;

				// Waves 1–2 open one door, 3–4 open 1 or 2, 5–7 open 2 or 3, and wave 8 on opens 3
				// or 4 (upper bounds exclusive). For example, wave 6 with startEnemyCount 4 opens
				// 2 or 3 doors, each spawning 10 enemies.
				if(arenaWaveCounter < 3) {
					doorOpenCount = 1;
				} else if(arenaWaveCounter < 5) {
					doorOpenCount = Random.RandomRange(1, 3);
				} else if(arenaWaveCounter < 8) {
					doorOpenCount = Random.RandomRange(2, 4);
				} else {
					doorOpenCount = Random.RandomRange(3, 5);
				}
				
				List<ArenaDoor> closedDoors = ArenaDoor.getClosedArenaDoors();
				// Clamped so indexing closedDoors below cannot run past the doors that are still
				// closed.
				if(closedDoors.Count < doorOpenCount) {
					doorOpenCount = closedDoors.Count;
				}
				for(int i=0; i<doorOpenCount; i++) {
					int enemyCount = startCount + arenaWaveCounter;
					
					AITeam pickTeam;
					// Integer range 0–2, so each door picks Zombies, Reds or Blues with equal
					// chance.
					int rndPickTeam = Random.RandomRange(0, 3);
					if(rndPickTeam == 0) {
						pickTeam = AITeam.Zombies;
					} else if(rndPickTeam == 1) {
						pickTeam = AITeam.Reds;
					} else if(rndPickTeam == 2) {
						pickTeam = AITeam.Blues;
					} else {
						pickTeam = AITeam.Zombies;
					}

                    WeaponClass wantedWeaponClass;
                    // Wave 1 uses pistols, waves 2–3 rifles, and later waves a random class.
                    if(arenaWaveCounter < 2)
                    {
                        wantedWeaponClass = WeaponClass.Pistol;
                    } else if(arenaWaveCounter < 4)
                    {
                        wantedWeaponClass = WeaponClass.Rifle;
                    } else
                    {
                        wantedWeaponClass = WeaponClass.RandomWeaponClass;
                    }

                    closedDoors[i].startArenaSpawn(pickTeam, enemyCount, wantedWeaponClass);
				}
			}
		}
	}
	
	public static bool isEveryoneUnitedAgainstPlayer() {
		if(aiGameMode == AIGameMode.Arena) {
			return true;
		}
		if(aiGameMode == AIGameMode.AllVsPlayer) {
			return true;
		}
		if(aiGameMode == AIGameMode.MazeGame) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// In Arena the HUD is refreshed each time elapsedGameTime crosses a whole second. In
	/// DefendBeach and TankAttack the countdown, respawn waves and player-death timer run while
	/// time is left. elapsedGameTime advances in every mode at the end.
	/// </summary>
	void Update() {
		if(aiGameMode == AIGameMode.Arena) {
			updateArenaGame();

			int curTimeSeconds = (int)elapsedGameTime;
			if(prevElapsedTime != curTimeSeconds) {
				refreshPlayerCounts();
				prevElapsedTime = curTimeSeconds;
			}

		}
		
		if(aiGameMode == AIGameMode.DefendBeach
		|| aiGameMode == AIGameMode.TankAttack) {
			bool isPlayerAlive;
			if(PlayerCharacter.Singleton != null) {
				isPlayerAlive = PlayerCharacter.Singleton.ch.isAlive();
				if(isPlayerAlive) {
					timeSincePlayerIsDead = 0.0f;
				} else {
					// Scaled by game speed, so it does not grow while the game is paused.
					timeSincePlayerIsDead += Time.deltaTime * System_Main.gameSpeed;
				}
			} else {
				isPlayerAlive = false;
			}

			if(timeLeft > 0) {
				timeLeft -= Time.deltaTime * System_Main.gameSpeed;
				
				int curTimeSeconds = (int)timeLeft;
				if(prevTimeLeft != curTimeSeconds) {
					refreshPlayerCounts();
					prevTimeLeft = curTimeSeconds;
				}
				
				respawnWaveTimer -= Time.deltaTime * System_Main.gameSpeed;
				if(respawnWaveTimer < 0.0f) {
					// If the player has been dead 3 seconds or less, the timer stays negative and
					// the pass is retried on the next frame.
					if(isPlayerAlive || (timeSincePlayerIsDead > 3.0f)) {
						doRespawns();

						if(aiGameMode == AIGameMode.TankAttack) {
							// Integer ranges: TankAttack respawns every 1–2 seconds, DefendBeach
							// every 1–9.
							respawnWaveTimer = Random.RandomRange(1, 3);	
						} else {
							respawnWaveTimer = Random.RandomRange(1, 10);	
						}
					}
				}

				// Clamping to zero makes the outer timeLeft > 0 test fail from now on, so this
				// branch runs once: TankAttack ends the round, and DefendBeach announces that
				// respawns stop.
				if(timeLeft <= 0.0f) {
					timeLeft = 0.0f;
					if(aiGameMode == AIGameMode.TankAttack) {
						finishRoundAndShowSummary();
					} else {
						System_UINotification.SafeShow("Respawn is now disabled!");
					}
				}
			}
		}

		elapsedGameTime += Time.deltaTime * System_Main.gameSpeed;
	}
	
	/// <summary>
	/// Must run before Update's respawn and HUD logic: it sets the mode, teams, start counts,
	/// countdown and walkStyles. Opponent counts are zeroed for that map, for DropOutGame, and team
	/// B for modes with fewer than two teams. spawningWantedCount is the sum of both prefs.
	/// </summary>
	public void setupAIGame() {
		playerTeam = AITeam.None;
		winningTeam = AITeam.None;

		// modify opponent counts if needed
		DifficultyManager.difficulty = (Difficulty)Scene_Play.prefs_singleplayer_difficulity;
		if(Scene_Play.requestedMapName == "TankLand2"){
			//FORCE 1 vs 1
			Scene_Play.prefs_singleplayer_opponents_team_a = 0;
			Scene_Play.prefs_singleplayer_opponents_team_b = 0;
		}

		
		aiGameMode = Scene_Play.prefs_singleplayer_gamemode_id;
		
		if(aiGameMode == AIGameMode.DropOutGame) {
			Scene_Play.prefs_singleplayer_opponents_team_a = 0;
			Scene_Play.prefs_singleplayer_opponents_team_b = 0;
		}
		
		List<string> countRequest = System_Maps.getCountTeamsForGameMode(aiGameMode);
		if(countRequest.Count < 2) {
			Scene_Play.prefs_singleplayer_opponents_team_b = 0;
		}
		Debug.Log("setuppAIGame: gamemode is " + aiGameMode);
		int spawningWantedCount = Scene_Play.prefs_singleplayer_opponents_team_a + Scene_Play.prefs_singleplayer_opponents_team_b;
		
		if(aiGameMode == AIGameMode.MazeGame) {
			for(int i=0; i<spawningWantedCount; i++) {
			
				// Values 0–3: 0 gives Reds, 1 Blues, and 2 or 3 Zombies, so about half the maze
				// bots are zombies.
				int rndTeamId = Random.RandomRange(0, 4);
				
				AITeam pickTeam;
				if(rndTeamId == 0) {
					pickTeam = AITeam.Reds;
				} else if(rndTeamId == 1) {
					pickTeam = AITeam.Blues;
				} else {
					pickTeam = AITeam.Zombies;
				}
				spawnAI(RespawnZone.getRandomSpawnPoint_FarFromOthers(), pickTeam, ItemType.None);
			}
		} else if(aiGameMode == AIGameMode.TeamDeathMatch || aiGameMode == AIGameMode.DefendBeach || aiGameMode == AIGameMode.TankAttack) {
			
			// admit selecting leader team
			if(Scene_Play.prefs_singleplayer_gamemode_team_id == 1) {
				playerTeam = AITeam.Blues;
				otherTeam = AITeam.Reds;
			} else {
				playerTeam = AITeam.Reds;
				otherTeam = AITeam.Blues;
			}

			int cntA = Scene_Play.prefs_singleplayer_opponents_team_a;
			for(int i=0; i<spawningWantedCount; i++) {
				
				AITeam pickTeam;
				// The first cntA spawns are Reds and the rest Blues: with 3 and 5 requested, 3
				// Reds then 5 Blues.
				if(i < cntA) {
					pickTeam = AITeam.Reds;
				} else {
					pickTeam = AITeam.Blues;
				}

				// These two modes use per-team spawn points; TeamDeathMatch scatters bots far from
				// each other.
				if(aiGameMode == AIGameMode.DefendBeach
				|| aiGameMode == AIGameMode.TankAttack) {
					spawnAI(SpawnPoint.GetRandomSpawnPointForTeam(pickTeam), pickTeam, ItemType.None);
				} else {
					spawnAI(RespawnZone.getRandomSpawnPoint_FarFromOthers(), pickTeam, ItemType.None);
				}
			}
			PlayerCharacter.setTeam(playerTeam);
		} else if(aiGameMode == AIGameMode.ZombieTDM || aiGameMode == AIGameMode.Zombie1vsAll) {

			if(Scene_Play.prefs_singleplayer_gamemode_team_id == 1) {
				playerTeam = AITeam.Zombies;
				otherTeam = AITeam.Survivors;
			} else {
				playerTeam = AITeam.Survivors;
				otherTeam = AITeam.Zombies;
			}
			
			if(aiGameMode == AIGameMode.ZombieTDM) {
				for(int i=0; i<spawningWantedCount; i++) {
					AITeam pickTeam;
					// In ZombieTDM the first team-A count are zombies; in Zombie1vsAll every bot
					// joins the team opposing the player.
					if(i < Scene_Play.prefs_singleplayer_opponents_team_a) {
						pickTeam = AITeam.Zombies;
					} else {
						pickTeam = AITeam.Survivors;
					}
					spawnAI(RespawnZone.getRandomSpawnPoint_FarFromOthers(), pickTeam, ItemType.None);
				}
			} else {
				for(int i=0; i<spawningWantedCount; i++) {
					spawnAI(RespawnZone.getRandomSpawnPoint_FarFromOthers(), otherTeam, ItemType.None);
				}
			}
			PlayerCharacter.setTeam(playerTeam);
			
		} else if(aiGameMode == AIGameMode.Arena) {
			// just spawn player, AI will spawn later
			playerTeam = AITeam.None;
		} else {
			// all against all
			
			for(int i=0; i<spawningWantedCount; i++) {
				spawnAI(RespawnZone.getRandomSpawnPoint_FarFromOthers(), AITeam.None, ItemType.None);
			}
		}
		
		if(aiGameMode != AIGameMode.Arena) {
			// Integer range, so 30–59 pickup attempts; zombie modes add 25 ammo piles at triple
			// amounts.
			distributeRandomItems(Random.RandomRange(30, 60));

			if(isZombieGame()) {
				distributeRandomAmmo(25, 3);
			}
		}

		// Counted after the mode spawns but before executeOneTimeSpawns, so characters appearing
		// during that call are not part of the refill targets.
		startCount_Reds   = Character.countTeamAlive(AITeam.Reds);
		startCount_Blues = Character.countTeamAlive(AITeam.Blues);
		
		if(aiGameMode == AIGameMode.DefendBeach) {
			// 900 seconds is 15 minutes; the Blue AIs are then moved to their camp spots.
			timeLeft = 900;
			teleportDefendersToTheirSpots();
			
			System_UINotification.SafeShow("Attackers must capture all the three flags to win the match! Defenders must defend flags!");
		}
		
		if(aiGameMode == AIGameMode.TankAttack) {
			timeLeft = 1800;
		}
		
		// Three filters share the same area mask and give area 0 cost 1. Each makes one of areas
		// 3, 4 or 5 cheap (0.1) and the other two costly (5.0), so agents using different styles
		// favour different routes.
		walkStyles = new List<NavMeshQueryFilter>();
		
		{
			NavMeshQueryFilter q;
			q = new NavMeshQueryFilter();
			q.SetAreaCost(0, 1.0f);
			q.SetAreaCost(3, 0.1f);
			q.SetAreaCost(4, 5.0f);
			q.SetAreaCost(5, 5.0f);
			q.areaMask = 121;
			addWalkStyle(q);
		}
		
		{
			NavMeshQueryFilter q;
			q = new NavMeshQueryFilter();
			q.SetAreaCost(0, 1.0f);
			q.SetAreaCost(3, 5.0f);
			q.SetAreaCost(4, 0.1f);
			q.SetAreaCost(5, 5.0f);
			q.areaMask = 121;
			addWalkStyle(q);
		}

		{
			NavMeshQueryFilter q;
			q = new NavMeshQueryFilter();
			q.SetAreaCost(0, 1.0f);
			q.SetAreaCost(3, 5.0f);
			q.SetAreaCost(4, 5.0f);
			q.SetAreaCost(5, 0.1f);
			q.areaMask = 121;
			addWalkStyle(q);
		}
		
		executeOneTimeSpawns();
	}
	
	private void addWalkStyle(NavMeshQueryFilter q) {
		walkStyles.Add(q);
	}
	
	public void executeOneTimeSpawns() {
		// Only active objects are returned by FindObjectsOfType; each spawner found has
		// executeSpawn called once.
		AI_SpawnAIHereOnceAtRoundStart[] arSpawners = FindObjectsOfType<AI_SpawnAIHereOnceAtRoundStart>();
		foreach(AI_SpawnAIHereOnceAtRoundStart c in arSpawners) {
			c.executeSpawn();
		}
	}
	
	/// <summary>
	/// Every Blue AI is sent to its camp spot; setupAIGame calls this for DefendBeach.
	/// </summary>
	public static void teleportDefendersToTheirSpots() {
		for(int i=0; i<Character.chars.Count; i++) {
			Character ch = Character.chars[i];
			if(ch.team == AITeam.Blues && ch.myAI != null) {
				ch.myAI.teleportToCampSpot();
			}
		}
	}
	
	public static bool isZombieGame() {
		bool isZombieGame = aiGameMode == AIGameMode.Zombie1vsAll || aiGameMode == AIGameMode.ZombieTDM;
		return isZombieGame;
	}
	
	/// <summary>
	/// Returns early without an ItemManager. Positions come from the spawn box when one exists,
	/// otherwise from the navmesh.
	/// </summary>
	public void distributeRandomItems(int cnt) {
		if(ItemManager.Singleton == null) {
			return;
		}
		
		for(int i=0; i<cnt; i++) {
			
			Vector3 p;
			if(ItemsSpawnBox.Singleton != null) {
				p = ItemsSpawnBox.getRandomPos();
			} else {
				p = getRandomPosOnNavMesh();
			}

			// This also drops the Vector3.zero that getRandomPosOnNavMesh returns on failure, so
			// fewer than cnt items may appear.
			if(Mathf.Abs(p.x) < 1.0f && Mathf.Abs(p.z) < 1.0f) {
				// this is somewhere of ocean!
				continue;
			}
			
			if(aiGameMode == AIGameMode.MazeGame) {
				p += Vector3.up * 10.0f;
			}
			// Pickups start 4 units up (14 in MazeGame) and fall into place through their physics
			// setup.
			p += Vector3.up * 4.0f;

			
			// Values 0–7: 0 gives 20, 30 or 40 rounds of 9mm; 1 to 3 give one healing item each; 4
			// to 7 give a random gun, so half the drops are guns.
			int bonus = Random.RandomRange(0, 8);
			if(bonus == 0) {
				ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.Ammo_9mm, p, Random.Range(2, 5)*10, ItemPickup.getAndIncreaseNetItemCounter());
			} else if(bonus == 1) {
				ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.Bandage, p, 1, ItemPickup.getAndIncreaseNetItemCounter());
			} else if(bonus == 2) {
				ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.FirstAidKit, p, 1, ItemPickup.getAndIncreaseNetItemCounter());
			} else if(bonus == 3) {
				ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.Pills, p, 1, ItemPickup.getAndIncreaseNetItemCounter());
			} else {
				ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(WeaponManager.Singleton.getWeaponDefForId(WeaponManager.Singleton.getRandomGunId()).itemType, p, 1, ItemPickup.getAndIncreaseNetItemCounter());
			}
		}
	}
	
	/// <summary>
	/// Each pile holds Random.Range(4,15)*10, i.e. 40–140 rounds, times countMult; with 3 that is
	/// 120–420.
	/// </summary>
	public void distributeRandomAmmo(int cnt, int countMult = 1) {
		if(ItemManager.Singleton == null) {
			return;
		}
		
		for(int i=0; i<cnt; i++) {
			Vector3 p = getRandomPosOnNavMesh();
			p += Vector3.up * 4.0f;
				ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.Ammo_9mm,
				p, Random.Range(4, 15)*10 * countMult, ItemPickup.getAndIncreaseNetItemCounter());
		}
	}
	
	/// <summary>
	/// Returns null when spawning is disabled or there is no CharactersManager. The position snaps
	/// to the nearest navmesh point within 64 units, or is used unchanged if none is found. The
	/// character becomes a child at local zero of a new "Agent" object, so the agent's movement
	/// carries it. Character and CharacterAI are linked both ways.
	/// </summary>
	public CharacterAI spawnAI(Vector3 pos, AITeam team, ItemType wantedWeapon = ItemType.None, CharacterType chType = CharacterType.Knubles) {
		if(AIManagerSettings.bNeverSpawnAIs) {
			return null;
		}
		
		if(CharactersManager.instance == null) {
			return null;
		}

		// In DropOutGame every bot is forced onto the Zombies team, whatever the caller asked for.
		if(aiGameMode == AIGameMode.DropOutGame) {
			// force everybody to be enemies!
			team = AITeam.Zombies;
		}
		
		NavMeshHit hit;
		if(NavMesh.SamplePosition(pos, out hit, 64.0f, NavMesh.AllAreas))
		{
			pos = hit.position;
		}
		
		GameObject characterGO = CharactersManager.instance.spawnCharacter(chType, pos, false);
		
		// create an agent to host the character mesh
		GameObject goWrapper = new GameObject("Agent");
		NavMeshAgent agent = goWrapper.AddComponent<NavMeshAgent>();
		agent.Warp(pos);
		
		characterGO.transform.parent = goWrapper.transform;
		characterGO.transform.localPosition = Vector3.zero;
		characterGO.transform.localRotation = Quaternion.identity;
		
		CharacterAI scr = characterGO.AddComponent<CharacterAI>();
		scr.wantedWeapon = wantedWeapon;
		scr.agent = agent;
		
		Character character = characterGO.GetComponent<Character>();
		character.team = team;
		character.myAI = scr;
		scr.ch = character;
		// Recolours every character, not only the new one, each time a bot spawns in
		// TeamDeathMatch.
		if(aiGameMode == AIGameMode.TeamDeathMatch) {
			setTeamColors();
		}
		
		CharacterAddons addons = character.GetComponent<CharacterAddons>();
		if(addons != null) {
			addons.destroyAllAddonsObject();
			Destroy(addons);
		}
		
		// This also runs the end-of-game check, so spawning can schedule the round's end.
		refreshPlayerCounts();
		
		return scr;
	}
	
	/// <summary>
	/// Reds get red clothes; every other team, including None, gets blue.
	/// </summary>
	public static void setTeamColors() {
		if(Character.chars == null) {
			return;
		}
		for(int i=0; i<Character.chars.Count; i++) {
			Character ch = Character.chars[i];
			
			Color col;
			if(ch.team == AITeam.Reds) {
				col = Color.red;
			} else {
				col = Color.blue;
			}
			
			CharacterClothes chc = ch.GetComponent<CharacterClothes>();
			if(chc != null) {
				chc.setShirtSupportingColors();
				chc.setLegsSupportingColors();
				
				chc.setLegsColor(col);
				chc.setShirtColor(col);
				chc.setShoesColor(col);
			}
		}
	}
	
	/// <summary>
	/// Never ends during the first 5 seconds or with one character or fewer. Arena ends only on
	/// player death, TankAttack only once all flags are captured, and DefendBeach on full capture
	/// or on time-out with no Reds left. Team and zombie modes record winningTeam. Other modes,
	/// including AllVsPlayer, MazeGame and DropOutGame, fall through to the free-for-all test.
	/// </summary>
	public bool checkEndGameCondition() {
		if(elapsedGameTime < 5.0f) {
			// wait some time to start checking game conditions
			return false;
		}
		if(Character.chars.Count <= 1) {
			return false;
		}
		
		if(aiGameMode == AIGameMode.Arena) {
			if(PlayerCharacter.Singleton != null) {
				if(!PlayerCharacter.Singleton.ch.isAlive()) {
					return true;
				}
			}
			
			// checkEndGameArena closes match when the player is dead, not at the end of whole waves of bots!
			return false;
		}
		
		if(aiGameMode == AIGameMode.TankAttack) {
			if(FlagOneTimeCapture.isThereAnyTrigger()) {
				if(FlagOneTimeCapture.areAllTriggered()) {
					return true;
				}
			}
			return false;
		}
		
		// check player death for game mode other than Arena
		if(aiGameMode == AIGameMode.AllVsPlayer) {
			if(PlayerCharacter.Singleton != null) {
				if(!PlayerCharacter.Singleton.ch.isAlive()) {
					return true;
				}
			}
		}

		if(aiGameMode == AIGameMode.DropOutGame) {
			// Once the finish has been shown, DropOutGame never reports an end here.
			if(TileThink.bShownFinish) {
				return false;
			}
		}

		if(aiGameMode == AIGameMode.DefendBeach) {
			if(TriggerTargetZone.isThereAnyTrigger()) {
				if(TriggerTargetZone.areAllTriggered()) {
					return true;
					// attack won
				}
			}

			if(timeLeft <= 0.0f) {
				if(Character.countTeamAlive(AITeam.Reds) <= 0) {
					return true;
					// defence team won
				}
			}
			
			return false;
		}
		
		if(aiGameMode == AIGameMode.TeamDeathMatch) {
			int crCount = Character.countTeamAlive(AITeam.Reds);
			int cbCount = Character.countTeamAlive(AITeam.Blues);
			// Both sides empty is reported as an end with no winner.
			if(crCount == 0 && cbCount == 0) {
				winningTeam = AITeam.None;
				return true;
			}
			if(crCount == 0) {
				winningTeam = AITeam.Blues;
				return true;
			}
			if(cbCount == 0) {
				winningTeam = AITeam.Reds;
				return true;
			}
		} else if(isZombieGame()) {
			int countZombies  = Character.countTeamAlive(AITeam.Zombies);
			int countSurvivors = Character.countTeamAlive(AITeam.Survivors);
			if(countZombies == 0 && countSurvivors == 0) {
				winningTeam = AITeam.None;
				return true;
			}
			if(countZombies == 0) {
				winningTeam = AITeam.Survivors;
				return true;
			}
			if(countSurvivors == 0) {
				winningTeam = AITeam.Zombies;
				return true;
			}
		} else {
			// otherwise usual free for all!
			int alivesCount = Character.countAlives();
			int deadsCount = Character.countDeads();
			
			
			// Free-for-all ends when nobody but the player's side is alive, or when the player is
			// dead.
			if(Character.countAlivesExceptPlayerOrQueen() == 0) {
				
				return true;
			}
			if(!PlayerCharacter.Singleton.ch.isAlive()) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// In online games the counts come from the network, so this returns before the end check too.
	/// Otherwise it builds the HUD line for the mode. Both timers format whole seconds as m:ss: 125
	/// seconds gives 5 s and 2 min, shown as "2:05".
	/// </summary>
	public void refreshPlayerCounts(){
		if(NetGame.state != NetGameState.Offline) {
			// is refreshed by net!
			return;
		}
		if(isZombieGame()) {
			int survivors = Character.countTeamAlive(AITeam.Survivors);
			int zombies   = Character.countTeamAlive(AITeam.Zombies);
			int deads     = Character.countDeads();
			
			System_HUD.SetPlayerNum(survivors + " SURVIVORS   " + zombies + " ZOMBIES   " + deads + " DEAD");
			
		} else if(aiGameMode == AIGameMode.Arena) {
			int countKills = PlayerCharacter.getKillCount();
			int countLevel = arenaWaveCounter;
			int countTotalEnemies = Character.countAlivesExceptPlayerOrQueen();
			int totSeconds = (int)elapsedGameTime;
			int seconds = totSeconds % 60;
			int minutes = (totSeconds - seconds) / 60;
			string timeText = "" + minutes + ":";
			if(seconds<10) {
				timeText += "0";
			}
			timeText += seconds;
			
			System_HUD.SetPlayerNum("STAGE " + countLevel + "     KILLS " + countKills + "    ALIVE ENEMIES " + countTotalEnemies + "   TIME " + timeText);
		} else if(aiGameMode == AIGameMode.TeamDeathMatch || aiGameMode == AIGameMode.DefendBeach || aiGameMode == AIGameMode.TankAttack) {
			int red   = Character.countTeamAlive(AITeam.Reds);
			int blues = Character.countTeamAlive(AITeam.Blues);
			int deads = Character.countDeads();
			string bottom;
			// TankAttack shows no team counts, only flags and the remaining time.
			if(aiGameMode != AIGameMode.TankAttack) {
				bottom = red + " RED   " + blues + " BLUE   " + deads + " DEAD";
			} else {
				bottom = string.Empty;
			}
			if( aiGameMode == AIGameMode.DefendBeach
			|| aiGameMode == AIGameMode.TankAttack) {
				int totSeconds = (int)timeLeft;
				int seconds = totSeconds % 60;
				int minutes = (totSeconds - seconds) / 60;
				string timeText = "" + minutes + ":";
				if(seconds<10) {
					timeText += "0";
				}
				timeText += seconds;
				if(aiGameMode == AIGameMode.TankAttack) {
					bottom += "    " + FlagOneTimeCapture.getTriggeredCount() + "/" + FlagOneTimeCapture.getTotalCounter() + " FLAGS   " + timeText + " TIMELEFT";
				} else {
					bottom += "    " + TriggerTargetZone.getTriggeredCount() + "/" + TriggerTargetZone.getTotalCounter() + " BUNKERS   " + timeText + " TIMELEFT";
				}
			}
			System_HUD.SetPlayerNum(bottom);
		} else {
			int cnt_alives = Character.countAlives();
			int cnt_deads = Character.countDeads();
			System_HUD.singleton.uiHud.UpdatePlayerNum(cnt_alives, cnt_deads, Character.chars.Count);
		}
		
		// Called every second and on every spawn, so the finish is scheduled whenever the check
		// passes, 3 seconds later.
		if(checkEndGameCondition()) {
			Invoke("finishRoundAndShowSummary", 3.0f);
		}
	}
	
	/// <summary>
	/// Null characters are skipped, and Arena lists only player-controlled characters.
	/// </summary>
	public void SendSummaryPlayerList() {
		List<PlayerSummary> ls = new List<PlayerSummary>();
		bool isArena = aiGameMode == AIGameMode.Arena;
		for(int i=0; i<Character.chars.Count; i++) {
			Character ch = Character.chars[i];
			if(ch == null) {
				continue;
			}
			if(isArena) {
				if(ch.myPC == null) {
					continue;
				}
			}
			PlayerSummary ps = new PlayerSummary();
			ps.nickname = ch.getNickName();
			ps.rank = ch.rank;
			ps.kills = ch.kills;
			ps.bLocalPlayer = ch.myPC != null;
			ls.Add(ps);
		}
		PlayerSummary[] ar = ls.ToArray();
		
		System_GameSummary.singleton.ui_gameSummary.OnGameSummaryPlayerListReceived( ar );
	}
	
	/// <summary>
	/// Starts from winningTeam, then mode blocks override it in order, so the last matching block
	/// decides. DropOutGame and MazeGame return without a summary while the player lives. Otherwise
	/// the summary opens with a 15-second round-end timer, and the player list is sent only if Show
	/// reports it visible.
	/// </summary>
	public void finishRoundAndShowSummary() {
		// bots winner string set within checkEndGameCondition!
		
		string winnerString = string.Empty;
		if(winningTeam == AITeam.Blues) {
			winnerString = " - BLUE WIN";
		}
		if(winningTeam == AITeam.Reds) {
			winnerString = " - RED WIN";
		}
		if(winningTeam == AITeam.Zombies) {
			winnerString = " - ZOMBIES WINS";
		}
		if(winningTeam == AITeam.Survivors) {
			winnerString = " - SURVIVORS WINS";
		}
		
		if(aiGameMode == AIGameMode.TankAttack) {
			// TankAttack ends either from the countdown reaching zero (a loss) or from all flags
			// captured while time remains.
			if(timeLeft <= 0.0f) {
				// its a defeat!
				winnerString = " - TIMEOUT";
			} else {
				// its a victory!
				winnerString = " - YOU WON!";
			}
		}

		if(aiGameMode == AIGameMode.DropOutGame) {
			if(PlayerCharacter.Singleton.ch.isAlive())
				return;
			else
				winnerString = " - YOU LOST";
		}
		
		if(aiGameMode == AIGameMode.AllVsPlayer) {
			if(PlayerCharacter.Singleton.ch.isAlive()) {
				if(Character.countAlivesExceptPlayerOrQueen() == 0) {
					winnerString = " - YOU WON";
				}
			}
		}
		
		if(aiGameMode == AIGameMode.Zombie1vsAll) {
			if(PlayerCharacter.Singleton.ch.isAlive()) {
				if(Character.countAlivesExceptPlayerOrQueen() == 0) {
					winnerString = " - YOU WON";
				}
			}
		}
		
		if(aiGameMode == AIGameMode.AllVsPlayer) {
			if(PlayerCharacter.Singleton.ch.isAlive()) {
				Debug.Log("Character.countAlivesExceptPlayerOrQueen()=" + Character.countAlivesExceptPlayerOrQueen());
				if(Character.countAlivesExceptPlayerOrQueen() == 0) {
					winnerString = " - YOU WON";
				}
			}
		}
		
		if(aiGameMode == AIGameMode.DefendBeach) {
			if(TriggerTargetZone.areAllTriggered()) {
				winnerString = " - ATTACKERS WON";
			} else {
				winnerString = " - DEFENDERS WON";
			}
		}
		
		if(aiGameMode == AIGameMode.MazeGame) {
			if(PlayerCharacter.Singleton.ch.isAlive()) {
				return;
			}
		}
		
		
		bool bSummaryNowVisible = System_GameSummary.singleton.ui_gameSummary.Show("ROUND FINISHED" + winnerString);
		System_GameSummary.singleton.ui_gameSummary.StartRoundEndTimer(15.0f);
		
		if(bSummaryNowVisible) {
			SendSummaryPlayerList();
		}
		
	}
	
	private int walkSkipCounter = 0;
	/// <summary>
	/// Invisible characters make no noise. AI footsteps are thinned by a counter shared by all AI,
	/// so only every hundredth AI call goes on. In AllVsPlayer, MazeGame and Arena, AI footsteps
	/// are ignored entirely.
	/// </summary>
	public void OnCharacterWalking(Character ch, CharacterAudio.GroundType type, float speed) {
		if(ch.isInvisible()) {
			return;
		}
		if(ch.myPC == null) {
			walkSkipCounter ++;
			if((walkSkipCounter % 100) != 0) {
				return;
			}
		}
		if(aiGameMode == AIGameMode.AllVsPlayer) {
			if(ch.myPC == null) {
				return;
			}
		}
		if(aiGameMode == AIGameMode.MazeGame) {
			if(ch.myPC == null) {
				return;
			}
		}
		if(aiGameMode == AIGameMode.Arena) {
			if(ch.myPC == null) {
				return;
			}
		}
		float audibleRadius;
		// Below speed 4 the radius is 2, below 8 it is 10, otherwise 20. Squared distances avoid a
		// square root: at speed 6 a listener must be under 100 squared units away.
		if(speed < 4.0f) {
			audibleRadius = 2.0f;
		} else if(speed < 8.0f) {
			audibleRadius = 10.0f;
		} else {
			audibleRadius = 20.0f;
		}
		float audibleRadiusSQ = audibleRadius * audibleRadius;
		
		
		Vector3 ch_ears = ch.getEyes();
		
		for(int i=0; i<Character.chars.Count; i++) {
			Character ch2 = Character.chars[i];
			if(ch2 == ch) {
				continue;
			}
			// AIs with hearingScale 0 are deaf; otherwise the footstep radius does not use
			// hearingScale.
			if(ch2.myAI != null && ch2.myAI.hearingScale == 0.0f) {
				continue;
			}
			
			// In zombie and team modes a walker's own team never hears its footsteps.
			if(isZombieGame()) {
				// if player is a zombie, the other zombies dont hear him while is walking
				// and if player is a survivor, the other survivors dont hear him while is walking
				if(ch2.team == ch.team) {
					continue;
				}
			}
			if(aiGameMode == AIGameMode.TeamDeathMatch) {
				if(ch2.team == ch.team) {
					continue;
				}
			}
			
			if(aiGameMode == AIGameMode.DefendBeach) {
				if(ch2.team == ch.team) {
					continue;
				}
			}
			
			if(aiGameMode == AIGameMode.TankAttack) {
				if(ch2.team == ch.team) {
					continue;
				}
			}
			
			Vector3 d = ch2.getEyes() - ch_ears;
			float dsq = d.sqrMagnitude;
			if(dsq < audibleRadiusSQ) {
				// this character is the queen
				// she does not give sounds back to her personal guards!
				if(ch2.myAI != null && ch2.myAI.myLeader != ch) {
					ch2.myAI.startInspectSound(ch_ears);
				}
			}
		}
	}
	
	private int shootSkipCounter = 0;
	/// <summary>
	/// Uses its own counter, so AI gunshots are thinned separately from footsteps. In AllVsPlayer,
	/// MazeGame and Arena, only the player's shots alert anyone.
	/// </summary>
	public void OnCharacterShoot(Character ch, Ray r, Weapon w) {
		if(ch.myPC == null) {
			shootSkipCounter ++;
			if((shootSkipCounter % 100) != 0) {
				return;
			}
		}
		if(aiGameMode == AIGameMode.AllVsPlayer) {
			if(ch.myPC == null) {
				return;
			}
		}
		if(aiGameMode == AIGameMode.MazeGame) {
			if(ch.myPC == null) {
				return;
			}
		}
		if(aiGameMode == AIGameMode.Arena) {
			if(ch.myPC == null) {
				return;
			}
		}
		
		float baseRadius;
		// Shots carry 30 units in maze and zombie modes and 100 elsewhere.
		if(aiGameMode == AIGameMode.MazeGame) {
			baseRadius = 30.0f;
		} else if(isZombieGame()) {
			baseRadius = 30.0f;
		} else {
			baseRadius = 100.0f;
		}
		float baseRadiusSQ = baseRadius * baseRadius;
		
		List<Character> lsAudible = new List<Character>();
		
		Vector3 emitter = ch.transform.position;
		
		for(int i=0; i<Character.chars.Count; i++) {
			Character ch2 = Character.chars[i];
			if(ch2 == ch) {
				continue;
			}
			if(ch2.myAI != null && ch2.myAI.hearingScale == 0.0f) {
				continue;
			}
			// Only these two modes filter out the shooter's team; in TeamDeathMatch teammates also
			// react to shots.
			if(aiGameMode == AIGameMode.DefendBeach) {
				// attackers and defenders dont hear their own team!!
				if(ch.team == ch2.team) {
					continue;
				}
			}
			
			if(aiGameMode == AIGameMode.TankAttack) {
				if(ch.team == ch2.team) {
					continue;
				}
			}
			
			Vector3 d = (ch2.transform.position - emitter);
			float dsq = d.sqrMagnitude;
			if(ch2.myAI == null) {
				continue;
			}
			// The squared radius is scaled, so reach grows with the square root of hearingScale:
			// 0.25 with base 100 gives 2500, i.e. 50 units.
			float hearableRadius = baseRadiusSQ * ch2.myAI.hearingScale;
			if(dsq < hearableRadius) {
				if(ch2.myAI != null) {
					ch2.myAI.startInspectSound(emitter);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Minimum squared distance from p to any AI that currently has a target; float.MaxValue when
	/// no AI has one.
	/// </summary>
	public static float findMinDistFromOtherTargetsSQUARED(Vector3 p) {
		float minDist = float.MaxValue;
		for(int i=0; i<Character.chars.Count; i++) {
			Character ch = Character.chars[i];
			if(ch.myAI == null) {
				continue;
			}
			CharacterAI ai = ch.myAI;
			if(ai.target == null) {
				continue;
			}
			Vector3 d = ai.transform.position - p;
			
			float dsq = d.sqrMagnitude;
			if(dsq < minDist) {
				minDist = dsq;
			}
		}
		return minDist;
	}
	
	/// <summary>
	/// Tries 5 zone points, rejecting any whose horizontal distance exceeds the smaller of the zone
	/// radius and the safe camp radius. Among the rest it keeps the one farthest from targeting
	/// AIs. With no targeting AIs every candidate scores MaxValue, so the first accepted one is
	/// kept. It returns Vector3.zero if all five are rejected.
	/// </summary>
	public static Vector3 getRandomAIPosInsideSafeZoneFarFromOthers() {
		Vector3 bestInsideSafezonePos = Vector3.zero;
		int tries = 5;
		float searchMaxDist_sq = 0.0f;
		for(int i=0; i<tries; i++) {
			Vector3 c = System_GameZone.getRandomPointWithinZone(1.0f);
			
			if(System_GameZone.gameZone != null) {
				Vector3 d = (System_GameZone.gameZone.transform.position - c);
				d.y = 0.0f;
				float dm = d.magnitude;
				if(dm > System_GameZone.gameZone.radius || dm > System_GameZone.gameZone.safeCampSpotRadius) {
					continue;
				}
			}

			float minDist = findMinDistFromOtherTargetsSQUARED(c);
			if(minDist > searchMaxDist_sq) {
				searchMaxDist_sq = minDist;
				bestInsideSafezonePos = c;
			}
		}
		return bestInsideSafezonePos;
	}
	
	/// <summary>
	/// Each try snaps a zone point to the navmesh, jitters x and z by -100 to 99, and snaps again.
	/// It returns the first result inside the zone radius, or the first at all when there is no
	/// zone. After five misses it returns the last sample, or Vector3.zero if none ever landed.
	/// </summary>
	public static Vector3 getRandomAIPosInsideSafeZone() {
		Vector3 bestInsideSafezonePos = Vector3.zero;
		int tries = 5;
		for(int i=0; i<tries; i++) {
			Vector3 c = System_GameZone.getRandomPointWithinZone(1.0f);
			
			NavMeshHit hit;
			bool bHasPos = NavMesh.SamplePosition(c, out hit, 10000.0f, NavMesh.AllAreas);
			if(bHasPos) {
				bestInsideSafezonePos = hit.position;
				bestInsideSafezonePos.x += Random.RandomRange(-100, 100);
				bestInsideSafezonePos.z += Random.RandomRange(-100, 100);
				
				NavMesh.SamplePosition(bestInsideSafezonePos, out hit, 10000.0f, NavMesh.AllAreas);
				bestInsideSafezonePos = hit.position;
				
				if(System_GameZone.gameZone == null) {
					return bestInsideSafezonePos;
				} else {
					Vector3 d = (System_GameZone.gameZone.transform.position - bestInsideSafezonePos);
					d.y = 0.0f;
					float dm = d.magnitude;
					if(dm < System_GameZone.gameZone.radius) {
						return bestInsideSafezonePos;
					}
				}
			}
		}
		return bestInsideSafezonePos;
	}
	
	/// <summary>
	/// Every other character's AI is told, so each can react to the change.
	/// </summary>
	internal static void onCharacterBecameInvisible(Character ch) {
		for(int i=0; i<Character.chars.Count; i++) {
			Character ch2 = Character.chars[i];
			if(ch2 == ch) {
				continue;
			}
			
			if(ch2.myAI != null) {
				ch2.myAI.onCharacterBecameInvisible(ch);
			}
		}
	}
}
