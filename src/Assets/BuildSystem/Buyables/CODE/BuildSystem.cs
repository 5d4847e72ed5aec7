/*
 * Keeps the list of placed grid pieces and drives the placement of new ones through a coloured
 * preview copy of the selected prefab. Each frame that building mode is on, Update calls
 * updateBuilding. It casts the camera's centre ray onto two hidden planes at the player's level,
 * turns the hit into a grid cell, and asks canPlace whether the selected piece fits there, trying
 * other rotations for walls and stairs. A click passes through placeCurrentBuildable to
 * spawnOnGrid, which instantiates the prefab at that cell and appends it to the build list. Every
 * slot query scans that list linearly.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Other code reaches the instance through the static Singleton, which is only set once Start has
/// run.
/// </summary>
public class BuildSystem : MonoBehaviour {
    /// <summary>
    /// Cell-to-world multiplier and also the uniform scale of every spawned piece and of the
    /// preview; with GRIDSIZE 1 and GRID_Y 2, one step in x or z is 2 world units and one level up
    /// is 4.
    /// </summary>
    public static float BUILD_SCALE = 2;
    public static float GRIDSIZE = 1;
    public static float GRID_Y = 2;     // the building layer height. Normally same as Gridsize but not here.
    public static BuildSystem Singleton;
    // prefabs
    public GameObject prefab_floor;
    public GameObject prefab_stairs;
    public GameObject prefab_wall;
    public GameObject prefab_catcher;
    public GameObject prefab_wall_window;
    public GameObject prefab_wall_balustrade;
    public GameObject prefab_door;
    public GameObject prefab_pillar;
    public GameObject prefab_pillar_horizontal;
    public GameObject prefab_ladder;

    // this list is for storage of the actual buildings
    public List<Buildable> build = new List<Buildable>();
    // this list is for storage of available types of buildables (as prefabs)
    private List<GameObject> buildables = new List<GameObject>();

    // the above spawned build object for showing it where it will be spawned next
    public GameObject tempObject;
    /// <summary>
    /// Prefab the current preview was instantiated from; placeCurrentBuildable spawns this prefab,
    /// not the preview object.
    /// </summary>
    public GameObject tempObjectPfb;
    /// <summary>
    /// Hidden planes at the player's snapped level and one level higher, moved every frame by
    /// updateBuilding so the centre ray has something to hit.
    /// </summary>
    public GameObject placingPlane;
    public GameObject placingPlaneTop;
    /// <summary>
    /// Parent of every spawned piece except doors, so rebatchWorld only combines what sits under
    /// it.
    /// </summary>
    public GameObject staticWorldParent;

    /// <summary>
    /// Grid extent in x and z. spawnOnGrid only ever widens it and deletions never shrink it;
    /// recalcBounds rebuilds it, always including 0 because it starts from 0.
    /// </summary>
    public int maxX;
    public int minX;
    public int maxZ;
    public int minZ;

    /// <summary>
    /// Seconds that must pass after a successful placement before placeCurrentBuildable accepts
    /// another; Update counts cooldownLeft down.
    /// </summary>
    private const float build_cooldown = 0.5f;
    private float cooldownLeft = 0;
    /// <summary>
    /// Index into buildables of the selected piece, wrapped by selectedNextBuildable and
    /// selectedPrevBuildable.
    /// </summary>
    private int curBi = 0;
    /// <summary>
    /// Last cell that passed canPlace in updateBuilding; placeCurrentBuildable spawns there and
    /// canPlaceCurrentBuildable re-checks it.
    /// </summary>
    private int lX = 0;
    private int lY = 0;
    private int lZ = 0;
    /// <summary>
    /// preferredRotIndex is the rotation the player picked; chosenRotIndex is what canPlace may
    /// have turned to and what actually gets spawned.
    /// </summary>
    private int preferredRotIndex = 0;
    public int chosenRotIndex = 0;

    /// <summary>
    /// Last cell updateBuilding accepted; moving to a different cell restarts the rotation search
    /// from preferredRotIndex.
    /// </summary>
    public int pX = 0;
    public int pY = 0;
    public int pZ = 0;

    /// <summary>
    /// Only drops the entry from the list; the GameObject is left alone.
    /// </summary>
    public void onBuildableDestroyed(Buildable b) {
        build.Remove(b);
    }

    /// <summary>
    /// Four floors covering x 0..1 and z 0..1 on level 0, spawned through the GameObject overload.
    /// </summary>
    public void createStartRaft() { // creates the basic tiling starter raft
        spawnOnGrid(prefab_floor, 0, 0, 0, 0, false);
        spawnOnGrid(prefab_floor, 1, 0, 0, 0, false);
        spawnOnGrid(prefab_floor, 1, 0, 1, 0, false);
        spawnOnGrid(prefab_floor, 0, 0, 1, 0, false);
    }

    public int countBuildablesForType(BuildableType t) {
        int c = 0;
        for (int i = 0; i < build.Count; i++){
            Buildable b = build[i];
            if (b.type == t) c++;
        }
        return c;
    }

    /// <summary>
    /// Returns the component on the first registered prefab of that type, or null; needs Start to
    /// have filled buildables.
    /// </summary>
    public Buildable findBuildableDefForType(BuildableType t) {
        for (int i = 0; i < buildables.Count; i++) {
            Buildable b = buildables[i].GetComponent<Buildable>();
            if (b.type == t) return b;
        }
        return null;
    }

    public Buildable getFirstBuildable(BuildableType t) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.type == t) return b;            
        }
        return null;
    }

    /// <summary>
    /// Strict less-than keeps the earliest piece on ties; returns null when no piece of that type
    /// sits on level lvl.
    /// </summary>
    public Buildable getNearestBuildableOnLevel(Vector3 p, BuildableType t, int lvl) {
        if (build.Count == 0) return null;
        float d = float.MaxValue;
        Buildable nearest = null;
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.gridY != lvl) continue;
            if (b.type == t){
                float tmpdist = Vector3.Distance(b.transform.position, p);
                if (tmpdist < d){
                    d = tmpdist;
                    nearest = b;
                }
            }        
        }
        return nearest;
    }


    /// <summary>
    /// Same search as getNearestBuildableOnLevel but across all levels.
    /// </summary>
    public Buildable getNearestBuildable(Vector3 p, BuildableType t) {
        if (build.Count == 0) return null;
        float d = float.MaxValue;
        Buildable nearest = null;
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.type == t) {
                float tmpdist = Vector3.Distance(b.transform.position, p);
                if (tmpdist < d) {
                    d = tmpdist;
                    nearest = b;
                }
            }
        }
        return nearest;        
    }

    /// <summary>
    /// Unity's plane primitive is 10 by 10 units, so this scale gives a 10000-unit square; the
    /// renderer is hidden but the collider from CreatePrimitive stays, so raycasts still hit it.
    /// </summary>
    public void setupPlane(GameObject go) {
        go.transform.localScale = new Vector3(1000, 1, 1000);
        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        if (mr != null) mr.enabled = false;
        go.layer = LayerMask.NameToLayer("GhostPlaneLayer");
    }

    /// <summary>
    /// Order matters: staticWorldParent must exist before the raft is spawned, because spawnOnGrid
    /// parents into it, and buildables must be filled before setupBuildable(0) indexes it.
    /// </summary>
    public void Start() {
        Singleton = this;
        // create the ghost plane
        placingPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);
        setupPlane(placingPlane);

        // second one for top of floors
        placingPlaneTop = GameObject.CreatePrimitive(PrimitiveType.Plane);
        setupPlane(placingPlaneTop);

        // the object for parenting the immobile stuff into
        staticWorldParent = new GameObject("StaticWorldParent");

        // build the start raft
        for (int i = 0; i < 18; i++) {
            // Lays 36 floors in two rows, x 0..17 at z 0 and z 1, leaving bounds at x 0..17 and z
            // 0..1.
            spawnOnGrid(prefab_floor, i, 0, 0, 0, false);
            spawnOnGrid(prefab_floor, i, 0, 1, 0, false);
        }
     
        // setup buildables
        buildables.Add(prefab_floor);
        buildables.Add(prefab_stairs);
        buildables.Add(prefab_wall);
        buildables.Add(prefab_wall_window);
        buildables.Add(prefab_wall_balustrade);
        buildables.Add(prefab_catcher);
        buildables.Add(prefab_door);
        buildables.Add(prefab_pillar);
        buildables.Add(prefab_pillar_horizontal);
        buildables.Add(prefab_ladder);

        // setup starting building
        setupBuildable(0);
    }

    public GameObject findBuildableForType(BuildableType t) {
        for (int i = 0; i < buildables.Count; i++) {
            GameObject go = buildables[i];
            Buildable b = go.GetComponent<Buildable>();
            if (b.type == t) return go;
        }
        return null;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame while the list is emptied at once; the bounds
    /// are not reset.
    /// </summary>
    public void deleteAllBuildings() {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            Destroy(b.gameObject);
        }
        build.Clear();
    }

    /// <summary>
    /// Rebuilds the preview on every call, even for the same index; bi must be a valid index into
    /// buildables.
    /// </summary>
    public void setupBuildable(int bi) {
        curBi = bi;
        setupPlacingObject(buildables[bi]);
    }

    /// <summary>
    /// True for a floor at the cell or for a cell that is the landing one level above a stair run.
    /// </summary>
    public bool isTileOrStairsTopAt(int x, int y, int z) {
        if (isTileAtSlot(x, y, z)) return true;
        if (isAtStairsTop(x, y, z)) return true;
        return false;
    }

    /// <summary>
    /// Matches type, cell and exact rotation; a piece at the same cell with another rotation does
    /// not count.
    /// </summary>
    public bool isTypeAtSlot(int x, int y, int z, BuildableType type, int rot) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.type != type) continue;
            if (b.gridX == x && b.gridY == y && b.gridZ == z && b.rotIndex == rot) return true;
        }
        return false;
    }

    /// <summary>
    /// The wall family here is Wall, Door and WallWithWindow; balustrades are not included.
    /// </summary>
    public bool isWallAtSlot(int x, int y, int z) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if ((b.type != BuildableType.Wall) && (b.type != BuildableType.Door) && (b.type != BuildableType.WallWithWindow)) continue;
            if (b.gridX == x && b.gridY == y && b.gridZ == z) return true;
        }
        return false;
    }

    public bool isLadderAtSlot(int x, int y, int z) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if ((b.type != BuildableType.Ladder)) continue;
            if (b.gridX == x && b.gridY == y && b.gridZ == z) return true;
        }
        return false;
    }

    /// <summary>
    /// As above, but only a wall-family piece with rotation ri counts, so walls on different edges
    /// of one cell are told apart.
    /// </summary>
    public bool isWallAtSlot(int x, int y, int z, int ri) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if ((b.type != BuildableType.Wall) && (b.type != BuildableType.Door) && (b.type != BuildableType.WallWithWindow)) continue;
            if (b.gridX == x && b.gridY == y && b.gridZ == z && ri == b.rotIndex) return true;
        }
        return false;
    }

    public bool isPillarAtSlot(int x, int y, int z) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if ((b.type != BuildableType.Pillar)) continue;
            if (b.gridX == x && b.gridY == y && b.gridZ == z) return true;
        }
        return false;
    }

    public bool isTileAtSlot(int x, int y, int z) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if ((b.type != BuildableType.Floor)) continue;
            if (b.gridX == x && b.gridY == y && b.gridZ == z) return true;
        }
        return false;
    }

    /// <summary>
    /// Level 0 has nothing below it, so the check short-circuits to false there.
    /// </summary>
    public bool isWallUnder(int x, int y, int z) {
        if (y == 0) return false;
        return isWallAtSlot(x, y - 1, z);
    }

    public bool isLadderUnder(int x, int y, int z) {
        if (y == 0) return false;
        return isLadderAtSlot(x, y - 1, z);
    }

    /// <summary>
    /// Any piece of any type or rotation at the cell makes it occupied.
    /// </summary>
    public bool isSlotFree(int x, int y, int z) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.gridX == x && b.gridY == y && b.gridZ == z) return false;
        }
        return true;
    }

    /// <summary>
    /// Walls, doors, windowed walls and both pillar kinds do not occupy a cell for this check;
    /// floors, stairs, ladders, catchers and balustrades do.
    /// </summary>
    public bool isSlotFree_ignoreWallsAndPillars(int x, int y, int z) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.type == BuildableType.Wall || b.type == BuildableType.Door || b.type == BuildableType.WallWithWindow) continue;
            if (b.type == BuildableType.Pillar) continue;
            if (b.type == BuildableType.PillarHorizontal) continue;
            if (b.gridX == x && b.gridY == y && b.gridZ == z) return false;
        }
        return true;
    }

    public bool isSlotFree_ignoreWalls(int x, int y, int z) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.type == BuildableType.Wall || b.type == BuildableType.Door || b.type == BuildableType.WallWithWindow) continue;
            if (b.gridX == x && b.gridY == y && b.gridZ == z) return false;
        }
        return true;
    }

    /// <summary>
    /// Unity's == null is also true for destroyed objects; stepping i back after RemoveAt keeps the
    /// next entry from being skipped.
    /// </summary>
    public void checkForFriedBuildables() {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b == null || b.gameObject == null) {
                if (b != null) Destroy(b);
                build.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Purges destroyed entries while scanning. Wall-type pieces, ladders and pillars never block a
    /// cell; any other piece at the cell does, and stairs also block their footprint.
    /// </summary>
    public bool canBuildOnSlot(int x, int y, int z) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b == null || b.gameObject == null) {
                if (b != null) Destroy(b);
                build.RemoveAt(i);
                i--;
                continue;
            }
            if (b.type == BuildableType.Wall || b.type == BuildableType.Door) continue;
            if (b.type == BuildableType.Ladder) continue;
            if (b.type == BuildableType.PillarHorizontal) continue;
            if (b.type == BuildableType.Pillar) continue;
            if (b.type == BuildableType.WallWithWindow) continue;
            if (b.type == BuildableType.WallBalustrade) continue;
            if (b.gridX == x && b.gridY == y && b.gridZ == z) return false;
            // For example, stairs at (5,0,10) with rotation 0 block z 8..10 at levels 0 and 1,
            // plus (5,1,11); the other rotations mirror this along x or z.
            if (b.type == BuildableType.Stairs) {
                if (b.rotIndex == 0) {
                    for (int yy = 0; yy < 2; yy++) {
                        for (int zz = b.gridZ - 2; zz <= b.gridZ; zz++) {
                            if (b.gridX == x && zz == z && y == (b.gridY + yy)) return false;
                        }
                    }
                    if (b.gridX == x && b.gridZ + 1 == z && b.gridY + 1 == y) return false;
                }
                if (b.rotIndex == 1) {
                    for (int yy = 0; yy < 2; yy++) {
                        for (int xx = b.gridX - 2; xx <= b.gridX; xx++) {
                            if (xx == x && b.gridZ == z && y == (b.gridY + yy)) return false;
                        }
                    }
                    if (b.gridX + 1 == x && b.gridZ == z && b.gridY + 1 == y) return false;
                }
                if (b.rotIndex == 2) {
                    for (int yy = 0; yy < 2; yy++) {
                        for (int zz = b.gridZ; zz <= b.gridZ + 2; zz++) {
                            if (b.gridX == x && zz == z && y == (b.gridY + yy)) return false;
                        }
                    }
                    if (b.gridX == x && b.gridZ - 1 == z && b.gridY + 1 == y) return false;
                }
                if (b.rotIndex == 3) {
                    for (int yy = 0; yy < 2; yy++) {
                        for (int xx = b.gridX; xx <= b.gridX + 2; xx++) {
                            if (xx == x && b.gridZ == z && y == (b.gridY + yy)) return false;
                        }
                    }
                    if (b.gridX - 1 == x && b.gridZ == z && b.gridY + 1 == y) return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Removes every piece at the cell regardless of type or rotation; i is stepped back after each
    /// RemoveAt.
    /// </summary>
    public void deleteOnGrid_all(int gridX, int gridY, int gridZ) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.gridX != gridX) continue;
            if (b.gridY != gridY) continue;
            if (b.gridZ != gridZ) continue;
            Destroy(b.gameObject);
            build.RemoveAt(i);
            i--;
        }
    }

    /// <summary>
    /// Removes only pieces that match type, cell and rotation exactly.
    /// </summary>
    public void deleteOnGrid(BuildableType typeCode, int gridX, int gridY, int gridZ, int rotIndex) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.type != typeCode) continue;
            if (b.gridX != gridX) continue;
            if (b.gridY != gridY) continue;
            if (b.gridZ != gridZ) continue;
            if (b.rotIndex != rotIndex) continue;
            Destroy(b.gameObject);
            build.RemoveAt(i);
            i--;
        }
    }

    /// <summary>
    /// An unregistered type yields true, the same result as "nothing spawned".
    /// </summary>
    public bool spawnOnGrid(BuildableType typeCode, int gridX, int gridY, int gridZ, int rotIndex, bool bSpawnedByLocalPlayer) {
        GameObject go = findBuildableForType(typeCode);
        if (go == null) return true;
        return spawnOnGrid(go, gridX, gridY, gridZ, rotIndex, bSpawnedByLocalPlayer);
    }

    public bool isBuildableOfTypeAt_anyrot(BuildableType type, int x, int y, int z) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.type != type) continue;
            if (b.gridX != x) continue;
            if (b.gridY != y) continue;
            if (b.gridZ != z) continue;
            return true;
        }
        return false;

    }



    public bool isBuildableOfTypeAt(BuildableType type, int x, int y, int z, int rotIndex) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.type != type) continue;
            if (b.gridX != x) continue;
            if (b.gridY != y) continue;
            if (b.gridZ != z) continue;
            if (b.rotIndex != rotIndex) continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when nothing was spawned because an identical piece already exists, and false
    /// after adding a new one.
    /// </summary>
    public bool spawnOnGrid(GameObject go, int x, int y, int z, int rotIndex, bool bSpawnedByLocalPlayer) {
        Buildable b = go.GetComponent<Buildable>();
        if (isBuildableOfTypeAt(b.type, x, y, z, rotIndex)) {
            return true;
        }
        // Floors and catchers share a cell regardless of rotation, so either one already there
        // blocks both.
        if ((b.type == BuildableType.Floor) || (b.type == BuildableType.Floor_Catcher)) {
            if (isBuildableOfTypeAt_anyrot(BuildableType.Floor, x, y, z)) return true;
            if (isBuildableOfTypeAt_anyrot(BuildableType.Floor_Catcher, x, y, z)) return true;
        }

        GameObject tmpgo = Instantiate(go);
        // For example, cell (3,1,-2) lands at world (6,4,-4).
        tmpgo.transform.position = new Vector3(x * GRIDSIZE * BUILD_SCALE, y * GRID_Y * BUILD_SCALE, z * GRIDSIZE * BUILD_SCALE);
        tmpgo.transform.localScale = new Vector3(BUILD_SCALE, BUILD_SCALE, BUILD_SCALE);
        // Colliders are switched on explicitly whatever their state on the prefab, because the
        // preview disables them on its own instance.
        Collider[] cl = tmpgo.GetComponents<Collider>();
        foreach (var c in cl) {
            c.enabled = true;
        }
        Buildable newb = tmpgo.GetComponent<Buildable>();
        newb.gridX = x;
        newb.gridY = y;
        newb.gridZ = z;
        newb.rotIndex = rotIndex;
        Vector3 euler = newb.transform.rotation.eulerAngles;
        // Keeps the prefab's x and z tilt and sets only the yaw to a quarter turn per rotIndex.
        euler.y = rotIndex * 90;
        newb.transform.rotation = Quaternion.Euler(euler);
        build.Add(newb);
        if (x < minX) minX = x;
        if (x > maxX) maxX = x;
        if (z < minZ) minZ = z;
        if (z > maxZ) maxZ = z;
     
        // Doors stay out of staticWorldParent, so rebatchWorld never combines them.
        if (newb.type != BuildableType.Door) {
            tmpgo.transform.SetParent(staticWorldParent.transform);
        }
        if (bSpawnedByLocalPlayer) {       
        }
        return false;
    }

    /// <summary>
    /// Starting from 0 keeps the origin inside the bounds: pieces only at x 5..7 give minX 0 and
    /// maxX 7.
    /// </summary>
    public void recalcBounds() {
        minX = maxX = minZ = maxZ = 0;
        if (build.Count == 0) {
            minX = maxX = minZ = maxZ = 0;
            return;
        }
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            int x = b.gridX;
            int y = b.gridY;
            int z = b.gridZ;

            if (x < minX) minX = x;
            if (x > maxX) maxX = x;
            if (z < minZ) minZ = z;
            if (z > maxZ) maxZ = z;
        }
    }

    /// <summary>
    /// Combines the meshes currently under staticWorldParent for static batching; pieces spawned
    /// later are only included when this is called again.
    /// </summary>
    public void rebatchWorld() {

        StaticBatchingUtility.Combine(staticWorldParent);

    }

    /// <summary>
    /// Wraps below 0 to the last index, then rebuilds the preview.
    /// </summary>
    public void selectedPrevBuildable() {
        curBi--;
        if (curBi < 0) curBi = buildables.Count - 1;
        setupBuildable(curBi);
    }

    public void selectedNextBuildable() {
        curBi++;
        if (curBi >= buildables.Count) curBi = 0;
        setupBuildable(curBi);
    }

    /// <summary>
    /// Steps from chosenRotIndex, which canPlace may have moved, rather than from the old
    /// preference; 3 wraps to 0, and both indices are set to the result before the preview is
    /// rebuilt.
    /// </summary>
    public void selectedNextRotation() {
        preferredRotIndex = chosenRotIndex;
        preferredRotIndex++;
        if (preferredRotIndex >= 4) preferredRotIndex = 0;
        chosenRotIndex = preferredRotIndex;
        setupBuildable(curBi);
    }

    /// <summary>
    /// Always returns a new material, either a copy of m or a Mobile/Diffuse one when m is null, so
    /// tinting never touches the source.
    /// </summary>
    public Material convertMaterialToSelected(Material m) {
        Material newMat;
        if (m == null) {
            newMat = new Material(Shader.Find("Mobile/Diffuse"));
        } else {
            newMat = new Material(m);
        }
        newMat.name = "SELECTED" + newMat.name;
        return newMat;
    }

    /// <summary>
    /// Replaces every slot with its own copy so that setMaterialColors only changes this renderer's
    /// materials.
    /// </summary>
    public void convertMaterialsToSelected(MeshRenderer mr) {
        Material[] mats = mr.sharedMaterials; // a copy: set back below
        for (int i = 1; i < mats.Length; i++) { // the first is made on the line below
            mats[i] = convertMaterialToSelected(mats[i]);
        }
        mr.sharedMaterials = mats;
        mr.sharedMaterial = convertMaterialToSelected(mr.sharedMaterial);
    }

    /// <summary>
    /// The materials are modified in place, so callers convert them first to avoid recolouring
    /// shared prefab materials.
    /// </summary>
    public void setMaterialColors(GameObject go, Color c) {
        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        for (int i = 0; i < mr.sharedMaterials.Length; i++) {
            mr.sharedMaterials[i].color = c;
        }
        mr.sharedMaterial.color = c;
    }

    /// <summary>
    /// Destroys the old preview together with the material copies it owned, then builds a new one
    /// from go.
    /// </summary>
    public void setupPlacingObject(GameObject go) {
        if (tempObject != null) {
            foreach (Material m in tempObject.GetComponent<MeshRenderer>().sharedMaterials) Destroy(m); // the ghost's own copies, made below
            Destroy(tempObject);
        }
        tempObjectPfb = go;
        tempObject = Instantiate(go);
        // Stays hidden until updateBuilding finds a valid cell and activates it.
        tempObject.active = false;
        // Disabled colliders are ignored by physics and raycasts, so the preview never blocks the
        // centre ray or the player.
        Collider[] cl = tempObject.GetComponents<Collider>();
        foreach (var c in cl) {
            c.enabled = false;
        }
        MeshRenderer mr = tempObject.GetComponent<MeshRenderer>();
        convertMaterialsToSelected(mr);
        updateRotIndex();
        // Only a parking spot; updateBuilding sets the real position before the preview is shown.
        tempObject.transform.position = new Vector3(9999, -9999, 99999);
        tempObject.transform.localScale = new Vector3(BUILD_SCALE, BUILD_SCALE, BUILD_SCALE);
        updatePlacingObjectColor();

        Buildable b = tempObject.GetComponent<Buildable>();
        if (b != null) {
            // For a catcher, the first child of the preview is hidden.
            if (b.type == BuildableType.Floor_Catcher) {
                tempObject.transform.GetChild(0).gameObject.active = false;
            }
        }

    }



    /// <summary>
    /// Maps an object to the first registered prefab with the same type; the type must be in
    /// buildables.
    /// </summary>
    public GameObject findPrefabFor(GameObject go) {
        Buildable b = go.GetComponent<Buildable>();
        if (b != null) {
            Buildable a = findBuildableDefForType(b.type);
            return a.gameObject;
        }
        return null;
    }

    public MeshRenderer getPrefabMeshRendererForObject(GameObject go) {
        GameObject prefab = findPrefabFor(go);
        if (prefab == null) return null;
        return prefab.GetComponent<MeshRenderer>();
    }

    public int getAvailableBuildables() {
        return buildables.Count;
    }

    public int getCurrentBuildableIndex() {
        return curBi;
    }

    public BuildableType getCurrentBuildableType() {
        if (tempObject == null) return BuildableType.Bad;
        return tempObject.GetComponent<Buildable>().type;
    }

    /// <summary>
    /// Puts the prefab's materials back on the object, undoing setObjectColor; when the root has no
    /// renderer it falls back to the children.
    /// </summary>
    public void restoreObjectColor(GameObject go) {
        MeshRenderer defOrig = getPrefabMeshRendererForObject(go);
        if (defOrig == null) {
            if (defOrig == null) { // try children if any
                GameObject pfb = findPrefabFor(go);
                if (pfb == null) {
                    Debug.Log("restoreObjectColor: no prefab found for " + go.name);
                    return;
                }
                bool bFoundRenderer = false;
                // Children are paired by index with the prefab's children, so both hierarchies
                // must have the same order.
                for (int i = 0; i < go.transform.GetChildCount(); i++) {
                    GameObject st = go.transform.GetChild(i).gameObject;
                    GameObject so = pfb.transform.GetChild(i).gameObject;

                    MeshRenderer cmr = st.GetComponent<MeshRenderer>();
                    if (cmr == null) continue;

                    MeshRenderer mro = so.GetComponent<MeshRenderer>();
                    if (mro == null) continue;
                    bFoundRenderer = true;
                    cmr.material = mro.sharedMaterial;
                    cmr.materials = mro.sharedMaterials;
                }
                if (bFoundRenderer) return;
            }

            return;
        }
        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        mr.material = defOrig.sharedMaterial;
        mr.materials = defOrig.sharedMaterials;

    }

    /// <summary>
    /// Tints the root renderer, or every child renderer when the root has none; objects whose type
    /// has no prefab are ignored.
    /// </summary>
    public void setObjectColor(GameObject go, Color c) {
        if (go == null) return;
        GameObject pfb = findPrefabFor(go);
        if (pfb == null) return;
        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        if (mr == null) {
            if (mr == null) { // try children if any
                bool bFoundRenderer = false;
                for (int i = 0; i < go.transform.GetChildCount(); i++) {

                    GameObject st = go.transform.GetChild(i).gameObject;
                    MeshRenderer tmpmr = st.GetComponent<MeshRenderer>();
                    if (tmpmr == null) continue;
                    bFoundRenderer = true;
                    convertMaterialsToSelected(tmpmr);
                    setMaterialColors(st, c);
                }
                if (bFoundRenderer) return;
            }

            return;
        }
        convertMaterialsToSelected(mr);
        setMaterialColors(go, c);
    }

    /// <summary>
    /// Green when the player can pay for the selected piece and red otherwise, including when no
    /// player exists yet.
    /// </summary>
    public void updatePlacingObjectColor() {
        if (tempObject == null) return;
        Buildable b = tempObject.GetComponent<Buildable>();
        bool bc = false;
        if (PlayerCharacter.Singleton == null) {
            bc = false;
        } else {
            bc = PlayerCharacter.Singleton.canBuy(b);
        }
        setMaterialColors(tempObject, bc ? Color.green : Color.red);
    }

    /// <summary>
    /// Catchers are forced to rotation 0; otherwise only the yaw of the preview follows
    /// chosenRotIndex.
    /// </summary>
    public void updateRotIndex() {
        Buildable b = tempObject.GetComponent<Buildable>();
        if (b != null && b.type == BuildableType.Floor_Catcher) {
            chosenRotIndex = 0;
            preferredRotIndex = 0;
        }
        Vector3 euler = tempObject.transform.rotation.eulerAngles;
        euler.y = chosenRotIndex * 90;
        tempObject.transform.rotation = Quaternion.Euler(euler);
    }

    /// <summary>
    /// The landing lies three cells along the run and one level up: stairs at (5,0,10) with
    /// rotation 0 give a top at (5,1,7). rotFilter -1 accepts every rotation.
    /// </summary>
    public bool isAtStairsTop(int x, int y, int z, int rotFilter = -1) {
        for (int i = 0; i < build.Count; i++) {
            Buildable b = build[i];
            if (b.type == BuildableType.Stairs) {
                if (rotFilter != -1) {
                    if (b.rotIndex != rotFilter) continue;
                }
                if (b.rotIndex == 0) {
                    if (b.gridX == x && b.gridZ - 3 == z && y == b.gridY + 1)return true;
                }
                if (b.rotIndex == 1) {
                    if (b.gridX - 3 == x && b.gridZ == z && y == b.gridY + 1)return true;
                }
                if (b.rotIndex == 2) {
                    if (b.gridX == x && b.gridZ + 3 == z && y == b.gridY + 1)return true;
                }
                if (b.rotIndex == 3) {
                    if (b.gridX + 3 == x && b.gridZ == z && y == b.gridY + 1)return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Removes only the first matching entry and does not destroy it.
    /// </summary>
    public void removeBuildable(Buildable b) {
        for (int i = 0; i < build.Count; i++) {
            if (build[i] == b) {
                build.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// As a side effect it can advance chosenRotIndex and turn the preview while it looks for a
    /// rotation that fits.
    /// </summary>
    bool canPlace(int x, int gy, int z) {
        Buildable b = tempObject.GetComponent<Buildable>();

        // Catchers are only allowed on level 0.
        if (gy != 0 && b.type == BuildableType.Floor_Catcher) return false;

        // A pillar needs a floor in its cell or another pillar directly below, and only one pillar
        // may occupy a cell.
        if (b.type == BuildableType.Pillar) {
            if (isPillarAtSlot(x, gy, z)) return false; // already placed	
            if (!isTileAtSlot(x, gy, z) && !isPillarAtSlot(x, gy-1, z)) return false;
            
        } else if (b.type == BuildableType.Ladder) {
            // A ladder goes on a floor, or stacks on a ladder one level down that faces the same
            // way or the opposite way.
            if (isLadderAtSlot(x, gy, z)) return false;
            if (!isTileAtSlot(x, gy, z))
                if(!isBuildableOfTypeAt(BuildableType.Ladder, x, gy -1, z, chosenRotIndex) &&
               !isBuildableOfTypeAt(BuildableType.Ladder, x, gy - 1, z, (chosenRotIndex+2) % 4)) return false;
        } else if ((b.type == BuildableType.Wall) || (b.type == BuildableType.WallBalustrade) ||
                   (b.type == BuildableType.Door) || (b.type == BuildableType.WallWithWindow)) {
            // The wall search tries up to four rotations; if none fits, four increments bring
            // chosenRotIndex back to where it began.
            bool bSuccess = false;
            // Same Y search
            // never place a wall on a spot where one is rotated and already exists (except when it's too high).			
            if (!isTileAtSlot(x, gy, z)) {
                // Without a floor, a wall only fits on top of a wall-family piece with the same
                // rotation one level down, and only if that edge is still free.
                for (int tc = 0; tc < 4; tc++) {
                    if (isBuildableOfTypeAt(b.type, x, gy, z, chosenRotIndex)) {
                    } else {
                        // Under Y search
                        if (isWallAtSlot(x, gy - 1, z, chosenRotIndex)) {
                            // we have one under us. Check it's not also there (it would be too high)
                            if (!isWallAtSlot(x, gy, z, chosenRotIndex)) {
                                bSuccess = true;
                                break;
                            }
                        }
                    }
                    chosenRotIndex++;
                    chosenRotIndex %= 4;
                    updateRotIndex();
                }
            } else {
                // On a floor, any edge not yet taken by a wall-family piece will do.
                for (int tc = 0; tc < 4; tc++) {
                    if (isBuildableOfTypeAt(b.type, x, gy, z, chosenRotIndex)) {
                    } else {
                        if (!isWallAtSlot(x, gy, z, chosenRotIndex)) {
                            bSuccess = true;
                            break;
                        }
                    }
                    chosenRotIndex++;
                    chosenRotIndex %= 4;
                    updateRotIndex();
                }
            }
            if (!bSuccess) return false;
        } else if (b.type == BuildableType.Stairs) {
            // Stairs need floor tiles under all three cells of the run on the same level; the four
            // rotations are tried the same way as for walls.
            bool bSuccess = false;
            for (int tc = 0; tc < 4; tc++) {
                if (isBuildableOfTypeAt(b.type, x, gy, z, chosenRotIndex)) {
                } else {
                    bool bSane = true;
                    // search the three tiles below where the stairs is. No sticking out over the edge.
                    if (chosenRotIndex == 0) {
                        // For example, rotation 0 at z 10 needs floors at z 8, 9 and 10.
                        for (int zz = z - 2; zz <= z; zz++) {
                            if (!isTileAtSlot(x, gy, zz)) {
                                bSane = false;
                                break;
                            }
                        }
                    } else if (chosenRotIndex == 1) {
                        for (int xx = x - 2; xx <= x; xx++) {
                            if (!isTileAtSlot(xx, gy, z)) {
                                bSane = false;
                                break;
                            }
                        }
                    } else if (chosenRotIndex == 2) {
                        for (int zz = z; zz <= z + 2; zz++) {
                            if (!isTileAtSlot(x, gy, zz)) {
                                bSane = false;
                                break;
                            }
                        }
                    } else if (chosenRotIndex == 3) {
                        for (int xx = x; xx <= x + 2; xx++) {
                            if (!isTileAtSlot(xx, gy, z)) {
                                bSane = false;
                                break;
                            }
                        }
                    }

                    if (bSane) {
                        bSuccess = true;
                        break;
                    }
                }
                chosenRotIndex++;
                chosenRotIndex %= 4;
                updateRotIndex();
            }
            if (!bSuccess) return false;
        } else if (b.type == BuildableType.PillarHorizontal) {
            // At most one horizontal pillar per axis per cell, because the opposite rotation lies
            // along the same line.
            if (isTypeAtSlot(x, gy, z, BuildableType.PillarHorizontal, chosenRotIndex)) return false;
            if (isTypeAtSlot(x, gy, z, BuildableType.PillarHorizontal, (chosenRotIndex + 2)%4)) return false;
            if (!isBuildableOfTypeAt_anyrot(BuildableType.Pillar, x, gy, z)) {
                // Searching close in both directions of the pillar for walls/pillars
                if ((chosenRotIndex == 0) || (chosenRotIndex == 2)) {
                    // Without a vertical pillar in the cell, it needs a wall on this axis in the
                    // cell, a facing wall in the next cell along z, or another horizontal pillar
                    // on this axis next to it.
                    if (!isTypeAtSlot(x, gy, z, BuildableType.Wall, 0) &&
                        !isTypeAtSlot(x, gy, z, BuildableType.Wall, 2) &&
                        !isTypeAtSlot(x, gy, z+1, BuildableType.Wall, 0) &&
                        !isTypeAtSlot(x, gy, z-1, BuildableType.Wall, 2) &&
                        !isTypeAtSlot(x, gy, z + 1, BuildableType.PillarHorizontal, 0) &&
                        !isTypeAtSlot(x, gy, z + 1, BuildableType.PillarHorizontal, 2) &&
                        !isTypeAtSlot(x, gy, z - 1, BuildableType.PillarHorizontal, 0) &&
                        !isTypeAtSlot(x, gy, z - 1, BuildableType.PillarHorizontal, 2)
                        ) return false;
                }
                if ((chosenRotIndex == 1) || (chosenRotIndex == 3)) {
                    if (!isTypeAtSlot(x, gy, z, BuildableType.Wall, 1) &&
                        !isTypeAtSlot(x, gy, z, BuildableType.Wall, 3) &&
                        !isTypeAtSlot(x+1, gy, z, BuildableType.Wall, 1) &&
                        !isTypeAtSlot(x-1, gy, z, BuildableType.Wall, 3) &&
                        !isTypeAtSlot(x + 1, gy, z, BuildableType.PillarHorizontal, 1) &&
                        !isTypeAtSlot(x + 1, gy, z, BuildableType.PillarHorizontal, 3) &&
                        !isTypeAtSlot(x - 1, gy, z, BuildableType.PillarHorizontal, 1) &&
                        !isTypeAtSlot(x - 1, gy, z, BuildableType.PillarHorizontal, 3)
                         ) return false;
                }
            }

        } else if (b.type == BuildableType.Floor) {
            // Stairs, floors and catchers already occupying the cell rule it out.
            if (!canBuildOnSlot(x, gy, z)) return false;
            // A floor is refused only if every support is missing: a wall, ladder or pillar below,
            // a ladder below a neighbour, an occupied neighbour, or a stair landing here.
            if (!isWallUnder(x, gy, z) && !isLadderUnder(x, gy, z) && 
                !isLadderUnder(x-1, gy, z) && !isLadderUnder(x, gy, z-1) && !isLadderUnder(x, gy, z+1) && !isLadderUnder(x+1, gy, z) &&
                !isPillarAtSlot(x, gy - 1, z) && 
                isSlotFree_ignoreWallsAndPillars(x + 1, gy, z) &&
                isSlotFree_ignoreWallsAndPillars(x - 1, gy, z) &&
                isSlotFree_ignoreWallsAndPillars(x, gy, z + 1) &&
                isSlotFree_ignoreWallsAndPillars(x, gy, z - 1) &&
                !isAtStairsTop(x, gy, z))
                 return false;

        } else { // special building
            // Catchers and any remaining types need at least one occupied neighbour or a stair
            // landing at the cell.
            if (!canBuildOnSlot(x, gy, z)) return false;
            if (isSlotFree(x + 1, gy, z) && isSlotFree(x - 1, gy, z) &&
                isSlotFree(x, gy, z + 1) && isSlotFree(x, gy, z - 1) &&
                !isAtStairsTop(x, gy, z))
                return false;
        }
        return true;
    }

    public BuildableType getActiveBuildableType() {
        Buildable b = getActiveBuildable();
        if (b == null) return BuildableType.Bad;
        return b.type;
    }

    public Buildable getActiveBuildable() {
        if (tempObject == null) return null;
        return tempObject.GetComponent<Buildable>();
    }

    /// <summary>
    /// Re-runs canPlace on the last accepted cell, so it can also turn the preview.
    /// </summary>
    public bool canPlaceCurrentBuildable() {
        if (tempObject == null) return false;
        if (tempObject.active == false) return false;
        if (canPlace(lX, lY, lZ)) return true;
        return false;
    }

    /// <summary>
    /// Assumes PlayerCharacter.Singleton exists, unlike updatePlacingObjectColor, which checks for
    /// it.
    /// </summary>
    public bool canAffordCurrentBuildable() {
        if (tempObject == null) return false;
        Buildable b = tempObject.GetComponent<Buildable>();
        bool ba;
        ba = PlayerCharacter.Singleton.canBuy(b);
        if (ba) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Refused during the cooldown, while the preview is hidden, or when the player can't pay; a
    /// duplicate spawn returns without starting the cooldown.
    /// </summary>
    public void placeCurrentBuildable() {
        Buildable b = tempObject.GetComponent<Buildable>();
        if (cooldownLeft > 0) {
            return;
        }
        
        if (tempObject.active == false) {
            System_UINotification.SafeShow("You can't build it here, please look around for better position. ");
            return;
        }
            
        bool ba;
        ba = PlayerCharacter.Singleton.canBuy(b);
        if (!ba) {
            Debug.Log("Cannot afford that!");
            return;
        }

        if (spawnOnGrid(tempObjectPfb, lX, lY, lZ, chosenRotIndex, true)) return;
        cooldownLeft = build_cooldown;
        updatePlacingObjectColor();
        // Hidden until the next updateBuilding frame validates a cell again.
        tempObject.active = false;
    }

    /// <summary>
    /// Each frame handles one key or click and returns without moving the preview that frame.
    /// </summary>
    void updateBuilding() {

        Buildable b = tempObject.GetComponent<Buildable>();

        if (Input.GetMouseButtonDown(0)) {
            placeCurrentBuildable();
            return;
        } else if (Input.GetKeyDown(KeyCode.U)) {
            selectedNextBuildable();
            return;
        } else if (Input.GetKeyDown(KeyCode.Y)) {
            selectedNextRotation();
            return;
        }

        // Catchers always keep rotation 0, whatever the player picked.
        b = tempObject.GetComponent<Buildable>();
        if (b.type == BuildableType.Floor_Catcher) {
            chosenRotIndex = 0;
            preferredRotIndex = 0;
        }

        float playerY = PlayerCharacter.Singleton.transform.position.y;
        // Snaps the player's height to a level: playerY 4.2 gives floor(4.7 / 4) = 1, so the
        // planes sit at heights 4 and 8.
        int snapY = (int)Mathf.Floor((playerY + 0.5f) / (GRID_Y * BUILD_SCALE));
        placingPlane.transform.position = new Vector3(placingPlane.transform.position.x, snapY * GRID_Y * BUILD_SCALE, placingPlane.transform.position.z);
        placingPlaneTop.transform.position = new Vector3(placingPlane.transform.position.x, (snapY + 1) * GRID_Y * BUILD_SCALE, placingPlaneTop.transform.position.z);
        Ray r;
        // The ray goes through the centre of the screen, not through the mouse pointer.
        r = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2));
        RaycastHit hit;
        if (Physics.Raycast(r, out hit, 100, 1 << 19)) {
        }
        // When the cast misses, hit keeps its default value with a null collider, and the preview
        // stays where it was.
        if (hit.collider == null) return;
        // Hitting the upper plane targets the level above, for example to build on top of walls.
        if (hit.collider.gameObject == placingPlaneTop) snapY++;
        int nx;
        // World x 7.1 divided by 2 is 3.55, which rounds to cell 4.
        nx = Mathf.RoundToInt(hit.point.x / BUILD_SCALE);
        int nz = Mathf.RoundToInt(hit.point.z / BUILD_SCALE);

        // On a new cell, first try the preferred rotation; if that fails, go back to the rotation
        // that was in use before.
        if ((nx != pX) || (snapY != pY) || (nz != pZ)) {
            int rot = chosenRotIndex;
            chosenRotIndex = preferredRotIndex;
            updateRotIndex();
            if (!canPlace(nx, snapY, nz)) {   // reset rot when failed to find rotindex
                chosenRotIndex = rot;
                preferredRotIndex = rot;
                updateRotIndex();
            }
        }
        // An invalid cell leaves the preview, and lX, lY and lZ, at the last valid cell.
        if (!canPlace(nx, snapY, nz)) return;

        tempObject.active = true;
        // Matches spawnOnGrid's position only while GRIDSIZE is 1.
        tempObject.transform.position = new Vector3(nx * BUILD_SCALE, snapY * GRID_Y * BUILD_SCALE, nz * BUILD_SCALE);
        lX = nx;
        lY = snapY;
        lZ = nz;

        // Records the accepted cell for the next frame's change test.
        if ((pX != lX) || (pY != lY) || (pZ != lZ)) {
            pX = lX;
            pY = lY;
            pZ = lZ;
        }
    }

    public bool isBuilding() {
        if (tempObject == null) return false;
        return true;
    }

    /// <summary>
    /// Outside building mode the preview and its material copies are destroyed; Unity's == null
    /// then reports it as gone, so a later frame does not destroy it again.
    /// </summary>
    public void Update() {
        if (cooldownLeft > 0) {
            cooldownLeft -= Time.deltaTime;
        }

        if (PlayerCharacter.Singleton != null && PlayerCharacter.Singleton.isBuildingModeActive()) {
            if (tempObject == null) {
                // Entering building mode always starts the preview at buildables index 0.
                setupBuildable(0);
            }
            updateBuilding();
        } else { // no building mode
            if (tempObject != null) {
                foreach (Material m in tempObject.GetComponent<MeshRenderer>().sharedMaterials) Destroy(m);
                Destroy(tempObject);
            }
        }
    }
}
