using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The world: water, clouds, time of day, the garage's character, generated boards, meshes and terrain.
public class WorldTests : GameTest
{
    // The water objects of Additive_Water: the manager with its two water planes.
    static Water_Manager BuildWater()
    {
        // Both water planes start inactive, so the tests can see which one the manager switches
        // on.
        return VehicleTests.Make<Water_Manager>("Water_Manager", w =>
        {
            w.water_pro = new GameObject("water_pro");
            w.water_simply = new GameObject("water_simply");
            w.water_pro.SetActive(false);
            w.water_simply.SetActive(false);
        });
    }

    /// <summary>
    /// Mode and map are set before Play loads. After one frame the manager is built, with an
    /// AIManager beside it, and a second frame lets them start. The returned level is whatever the
    /// manager holds at that point.
    /// </summary>
    static float WaterLevelOf(AIGameMode mode, string map)
    {
        Scene_Play.prefs_singleplayer_gamemode_id = mode;
        Scene_Play.requestedMapName = map;
        SceneManager.LoadScene("Play");
        Engine.RunFrame();
        Water_Manager water = BuildWater();
        new GameObject("AIManager").AddComponent<AIManager>();
        Engine.RunFrame();
        return water.waterLevel;
    }

    [Fact]
    public void EachMapSetsItsWaterLevelAndTheQualitySettingPicksTheWater()
    {
        // Each map with its own game mode expects a different level, from 24.2 on Ugandan down to
        // -56.1 on TankLand2.
        Assert.Equal(24.2f, WaterLevelOf(AIGameMode.Deathmatch, "Ugandan"));
        Assert.Equal(-10f, WaterLevelOf(AIGameMode.DropOutGame, "DropOut"));
        Assert.Equal(40f, WaterLevelOf(AIGameMode.MazeGame, "Maze"));
        Assert.Equal(-56.1f, WaterLevelOf(AIGameMode.TankAttack, "TankLand2"));

        // The main menu, with no map requested, expects its own level of -1.9.
        SceneManager.LoadScene("MainMenu");
        Engine.RunFrame();
        Water_Manager water = BuildWater();
        Camera cam = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        cam.transform.position = new Vector3(30, 5, -12);
        Engine.RunFrames(2);
        Assert.Equal(-1.9f, water.waterLevel);
        Assert.True(water.water_pro.activeSelf); // quality 0 (the first start's) is the pro water
        Assert.False(water.water_simply.activeSelf);
        Assert.Equal(new Vector3(30, -1.9f, -12), water.water_pro.transform.position); // under the camera

        // Quality 1 swaps the planes, and draw distance 0.5 sets the scale checked below.
        System_Settings.singleton.SetWaterQuality(1);
        System_Settings.singleton.SetDrawDistance(0.5f);
        Engine.RunFrame();
        Assert.False(water.water_pro.activeSelf);
        Assert.True(water.water_simply.activeSelf);
        // Worked: the far clip is 16 + 1008 * 0.5 = 520, and 520 * 1.4 = 728 for the simple
        // plane's x scale, compared to two decimals.
        Assert.Equal((16 + 1008 * 0.5f) * 1.4f, water.water_simply.transform.localScale.x, 2); // the far clip and 40%
        Assert.Equal(new Vector3(30, -1.9f, -12), water.water_simply.transform.position);
    }

    [Fact]
    public void SinkingBelowTheWaterWrecksTheTankAndDrownsItsDriver()
    {
        // The lambda hands the tank scene the same water objects the other tests use.
        VehicleTests.StartTankPlay("TankLand2", () => BuildWater()); // water at -56.1
        Vehicle tank = VehicleTests.Enter(true);
        Character ch = PlayerCharacter.Singleton.ch;
        Assert.True(ch.health > 0);

        // -60 lies 3.9 m below TankLand2's water level of -56.1.
        tank.transform.position = new Vector3(0, -60, 0);
        Engine.RunFrames(3);
        // Within three frames the tank's health must reach zero and the character must be out of
        // it.
        Assert.Equal(0, tank.curHealth);
        Assert.Null(ch.currentVehicle);
        Engine.RunFrames(30); // put out by the door, under the water (the player's difficulty may spare a hit or two)
        Assert.True(ch.health <= 0);
    }

    [Fact]
    public void CloudsStayAroundTheCameraDriftAndTheSettingTurnsThemOff()
    {
        // The mode is set before the menu loads, as in the water test.
        Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.Deathmatch;
        SceneManager.LoadScene("MainMenu");
        Engine.RunFrame();
        Camera cam = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject cloud = new GameObject("Cloud");
        cloud.SetActive(false);
        // The cloud prefab stays inactive, so a shown cloud proves the generator activated its
        // copy.
        CloudsGen gen = VehicleTests.Make<CloudsGen>("Clouds", c => { c.prefab_cloud = cloud; c.container = new GameObject("Container").transform; });
        Engine.RunFrames(2);
        // Worked: draw distance 0.3 gives a far clip of 16 + 302.4 = 318.4. The stream-out radius
        // below is then 318.4 + 75 + 225 = 618.4.
        float farClip = 16 + 1008 * 0.3f; // the first start's draw distance
        float streamOut = farClip + 75 + 3 * 75;
        // Fifteen clouds are expected at start, each between 80 and 120 m up and within 618.4 m of
        // the camera horizontally.
        Assert.Equal(15, gen.container.childCount);
        foreach (Transform c in gen.container)
        {
            Assert.True(c.gameObject.activeSelf);
            Assert.InRange(c.position.y, 80, 120);
            Assert.InRange(new Vector2(c.position.x, c.position.z).magnitude, 0, streamOut);
        }

        Transform first = gen.container.GetChild(0);
        Vector3 p = first.position;
        Engine.RunFrames(60);
        // After 60 frames the first cloud must have moved 1.5 m along both x and z and not at all
        // in height.
        Assert.Equal(0, Vector3.Distance(p + new Vector3(1.5f, 0, 1.5f), first.position), 2); // the wind, 1.5 m/s each way

        cam.transform.position = new Vector3(5000, 0, 0); // the camera jumps away (a respawn)
        Engine.RunFrame();
        List<Transform> shown = new List<Transform>();
        foreach (Transform c in gen.container) if (c.gameObject.activeSelf) shown.Add(c);
        // Up to three clouds may stay hidden, because the placement can run out of tries.
        Assert.InRange(shown.Count, 12, 15); // each placed apart from the others, at most 10 tries
        // Each cloud shown after the jump must lie in the ring from 393.4 to 618.4 m around the
        // new camera position, measured in x and z only.
        foreach (Transform c in shown) Assert.InRange(new Vector2(c.position.x - 5000, c.position.z).magnitude, farClip + 75, streamOut);

        // Setting clouds to 0 must destroy every child, not just hide them. Setting it back to 1
        // must rebuild all fifteen.
        System_Settings.singleton.SetClouds(0);
        Engine.RunFrame();
        Assert.Equal(0, gen.container.childCount);
        System_Settings.singleton.SetClouds(1);
        Engine.RunFrame();
        Assert.Equal(15, gen.container.childCount);
    }

    [Fact]
    public void TimeOfDaySetsTheSkyItIsGiven()
    {
        SceneManager.LoadScene("MainMenu");
        Engine.RunFrames(2);
        System_TimeOfDay tod = System_TimeOfDay.singleton;
        // no code hands the system its sky: a caller sets what the editor's scene would hold
        tod.tod = new GameObject("TimeOfDay").AddComponent<AC.TimeOfDaySystemFree.TimeOfDay>();
        tod.clouds = new GameObject("CloudsDome").AddComponent<AC.TimeOfDaySystemFree.CloudsDome>();
        // Each setter is checked by reading back the matching field on the sky or cloud dome it
        // was given.
        tod.SetTime(18.5f);
        tod.SetFogDensity(0.02f);
        tod.SetCloudsShadow(0.4f);
        tod.SetClouds(false);
        Assert.Equal(18.5f, tod.tod.timeline);
        Assert.Equal(0.02f, tod.tod.FogDensity);
        Assert.Equal(0.4f, tod.clouds.cloudsShadow);
        Assert.False(tod.clouds.gameObject.activeSelf);
    }

    [Fact]
    public void GarageShowsThePresentationCharacterInTheSavedSkinClothesAndColours()
    {
        // The saved choices are skin 3, shirt 1 and shirt colour 6. They are written before the
        // menu loads so the garage finds them when it starts.
        PlayerPrefs.SetInt("1play", 1);
        System_Settings.is1Play = false;
        PlayerPrefs.SetInt("skin_id", 3);
        PlayerPrefs.SetInt("cloth_shirt", 1);
        PlayerPrefs.SetInt("cloth_shirt_colorId", 6);
        SceneManager.LoadScene("MainMenu");
        Engine.RunFrame();

        // the Knuckles prefab: skins, the body mesh, the clothes with two shirts
        GameObject knubles = new GameObject("Knubles");
        knubles.SetActive(false);
        knubles.AddComponent<Animator>();
        new GameObject("Ragdoll").transform.SetParent(knubles.transform);
        GameObject body = new GameObject("ugandanv2body");
        body.transform.SetParent(knubles.transform);
        body.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "KnucklesMat" };
        // There are five skin textures so that index 3 is a distinct object that can be checked
        // with Assert.Same.
        Texture[] skins = { new Texture(), new Texture(), new Texture(), new Texture(), new Texture() };
        knubles.AddComponent<CharacterFullBodySkins>().skins = skins;
        CharacterClothes clothes = knubles.AddComponent<CharacterClothes>();
        clothes.bodies = new CharacterBodyMesh[0];
        clothes.head = new CharacterHeadMesh { highPoly = Part(knubles, "head"), lowPoly = Part(knubles, "head_low") };
        clothes.submeshes = new[] { Shirt(knubles, "tshirt"), Shirt(knubles, "hoodie") };
        // Both character entries point at the same prefab.
        VehicleTests.Make<CharactersManager>("CharactersManager", c => c.characters = new[] { knubles, knubles });
        Mesh hd = new Mesh { name = "hd" };
        // The garage is given a mesh of its own, and the body renderer must end up using it.
        GarageController garage = VehicleTests.Make<GarageController>("Garage", g => { g.hdMesh = hd; g.presentationChrSpawn = new GameObject("Spawn").transform; });
        garage.presentationChrSpawn.position = new Vector3(3, 0, 4);
        Engine.RunFrames(2);

        // The spawned model is expected as the spawn point's first child, at the spawn point's
        // position (3, 0, 4).
        Transform chr = garage.presentationChrSpawn.GetChild(0);
        Assert.Equal("PresentationCharacter", chr.name);
        Assert.Equal(new Vector3(3, 0, 4), chr.position);
        SkinnedMeshRenderer bodyRenderer = chr.Find("ugandanv2body").GetComponent<SkinnedMeshRenderer>();
        Assert.Same(skins[3], bodyRenderer.sharedMaterial.mainTexture);
        Assert.Same(hd, bodyRenderer.sharedMesh);
        CharacterClothes cc = chr.GetComponent<CharacterClothes>();
        Assert.True(chr.Find("hoodie_low").gameObject.activeSelf); // shirt 1, at the low detail of the first start's quality
        Assert.False(chr.Find("tshirt_low").gameObject.activeSelf);
        // The shirt colour is compared to the colour that System_Main maps from id 6.
        Assert.Equal(System_Main.ClothColorIdToColor(6), cc.shirts[1].color);
        // One more frame lets the model's own components run. The skin must still be 3 after that.
        Engine.RunFrame();
        Assert.Null(chr.GetComponent<Character>()); // a model only: its Character is gone before its Start would dress it for a team
        Assert.Same(skins[3], bodyRenderer.sharedMaterial.mainTexture);
    }

    /// <summary>
    /// The shirt has a high-detail and a low-detail part under the owner and a single colourable
    /// variation. Its name plus "_low" is how the checks above find the low-detail part.
    /// </summary>
    static CharacterSubmesh Shirt(GameObject owner, string name)
    {
        return new CharacterSubmesh { clothType = ClothType.Shirt, highPoly = Part(owner, name), lowPoly = Part(owner, name + "_low"),
            variations = new[] { new CharacterClothVariation { supportColors = true } } };
    }

    /// <summary>
    /// Each part is a named child of the owner with an empty SkinnedMeshRenderer, which is enough
    /// for the clothes code to switch it on and off.
    /// </summary>
    static GameObject Part(GameObject owner, string name)
    {
        GameObject p = new GameObject(name);
        p.transform.SetParent(owner.transform);
        p.AddComponent<SkinnedMeshRenderer>();
        return p;
    }

    [Fact]
    public void MeshDataBuildsAMeshFromQuadsAndTriangles()
    {
        MeshData md = new MeshData();
        // Worked counts: the quad adds 4 vertices and 2 triangles, and the box adds 6 faces of 4
        // vertices and 2 triangles each. The valid triangle adds 3 vertices and 1 triangle, giving
        // 31 vertices and 45 indices.
        md.addQuad(new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, 0));
        md.addRect3D(2, 0, 1, 1, 3);
        md.addTriangle(new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0)); // degenerate: skipped
        md.addTriangle(new Vector3(0, 5, 0), new Vector3(0, 5, 1), new Vector3(1, 5, 0));
        Mesh m = md.generateUnityMesh("Test");
        Assert.Equal("Test", m.name);
        Assert.Equal(4 + 6 * 4 + 3, m.vertices.Length);
        Assert.Equal((2 + 6 * 2 + 1) * 3, m.triangles.Length);
        Assert.Equal(m.vertices.Length, m.uv.Length);
        Assert.Equal(Vector3.up, m.normals[0]); // the quad faces up
        // The box reaching x = 3 and the triangle at y = 5 make the bounds run from (0, 0, 0) to
        // (3, 5, 1).
        Assert.Equal(new Vector3(1.5f, 2.5f, 0.5f), m.bounds.center);
        Assert.Empty(md.points); // the data is used up

        // The data is empty after the last mesh, so 16251 quads give 16251 * 4 = 65004 vertices,
        // just over the limit.
        for (int i = 0; i < 16251; i++) md.addQuad(Vector3.zero, Vector3.right, Vector3.one, Vector3.up);
        Assert.Null(md.generateUnityMesh("Big")); // over 65000 vertices
    }

    [Fact]
    public void DropOutBoardIsLaidOutOfFallingTilesWithASpawnOnEach()
    {
        Material mat = new Material((Shader)null);
        GameObject spawn = new GameObject("SpawnPointPrefab");
        // One frame lets the creator lay out the board.
        VehicleTests.Make<DropOutCreator>("DropOutCreator", d => { d.tileMat = mat; d.pfb_spawnPoint = spawn; });
        Engine.RunFrame();

        Transform board = GameObject.Find("PlatformsParentDropOut").transform;
        Assert.Equal(17 * 17, board.childCount); // 16 x 16 asked, both edges included
        List<Transform> spawns = new List<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>()).FindAll(x => x.name == "SpawnPointPrefab(Clone)");
        Assert.Equal(17 * 17, spawns.Count);
        // Spawn points stand 2 m above the tiles.
        Assert.Contains(spawns, x => x.position == new Vector3(-18.4f, 2, -18.4f));
        Transform corner = board.GetChild(0);
        Assert.Equal(new Vector3(-18.4f, 0, -18.4f), corner.position);
        // Worked: the corners at -18.4 and 18.4 span 36.8 m over 16 steps, so tiles are 2.3 m
        // apart. With 2.25 m tiles that leaves a 0.05 m gap.
        Assert.Equal(new Vector3(18.4f, 0, 18.4f), board.GetChild(17 * 17 - 1).position);
        Bounds b = corner.GetComponent<MeshFilter>().sharedMesh.bounds;
        Assert.Equal(new Vector3(2.25f, 0.5f, 2.25f), b.size); // the tile lies flat
        Assert.True(corner.GetComponent<MeshCollider>().convex);
        Assert.True(corner.GetComponent<Rigidbody>().isKinematic);
        Assert.NotNull(corner.GetComponent<TileThink>());
        Assert.Same(mat, corner.GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void HeightModsFlattenTheTerrainAlongAPath()
    {
        // Heights are kept as fractions of the 10 m height, so a fraction of x/32 puts x = 16 at
        // 0.5, which is 5 m.
        TerrainData data = new TerrainData { size = new Vector3(32, 10, 32) };
        float[,] slope = new float[33, 33];
        for (int z = 0; z < 33; z++) for (int x = 0; x < 33; x++) slope[z, x] = x / 32f;
        data.SetHeights(0, 0, slope);
        Terrain t = new GameObject("Terrain").AddComponent<Terrain>();
        t.terrainData = data;
        TerrainData data2 = new TerrainData { size = new Vector3(32, 10, 32) };
        data2.SetHeights(0, 0, slope);
        Terrain t2 = new GameObject("Terrain2").AddComponent<Terrain>();
        t2.terrainData = data2;
        // The second tile has the same slope but is raised by 2 m, so x = 48 in the world is
        // column 16 on it.
        t2.transform.position = new Vector3(32, 2, 0); // the next tile, a little higher

        // Both paths run along z from 4 to 28 at the tile's middle column. Row 16 is checked
        // because it lies well inside the path.
        HeightMods.smoothPath(t, new List<Vector3> { new Vector3(16, 0, 4), new Vector3(16, 0, 28) }, 2.5f, HeightMod.SnapToCenterH);
        HeightMods.smoothPath(t2, new List<Vector3> { new Vector3(48, 0, 4), new Vector3(48, 0, 28) }, 2.5f, HeightMod.SnapToCenterH);
        float[,] h = data.GetHeights(0, 0, 33, 33), h2 = data2.GetHeights(0, 0, 33, 33);
        // A half-width of 2.5 m covers columns 14 to 18, which are flattened to the path's own
        // fraction of 0.5.
        for (int x = 14; x <= 18; x++) Assert.Equal(0.5f, h[16, x], 3); // the strip along the path: the path's height
        for (int x = 14; x <= 18; x++) Assert.Equal(0.5f, h2[16, x], 3); // and on the next tile, in the world's coordinates
        Assert.Equal(19 / 32f, h[16, 19], 3); // 3 m away: untouched
        Assert.Equal(10 / 32f, h[16, 10], 3);
        Assert.Equal(5f, HeightMods.projectPointOnTerrain(new Vector3(16, 100, 16)).y, 3);
        // Worked: 0.5 * 10 m + the tile's 2 m offset gives 7.
        Assert.Equal(7f, HeightMods.projectPointOnTerrain(new Vector3(48, 100, 16)).y, 3); // the tile under the point, at its height
    }

    [Fact]
    public void HoleArenasAreWalledAlongEveryEdgeOfTheirGroundAndInvisibleWallsStandAround()
    {
        ProceduralGeneratorLibrary pgl = null;
        GameObject arena = null;
        // Both arena generators are checked with the same rules. The second generator's object is
        // kept for the invisible walls at the end.
        for (int kind = 0; kind < 2; kind++)
        {
            pgl = new ProceduralGeneratorLibrary();
            if (kind == 0) pgl.generateArena_quadraholes(Vector3.up, Vector3.forward, Vector3.zero);
            else pgl.generateArena_quadraholesAndJumps(Vector3.up, Vector3.forward, Vector3.zero);
            arena = pgl.GenerateObject("Arena", "ArenaMesh", Color.blue, true);
            Assert.Equal(Color.blue, arena.GetComponent<MeshRenderer>().sharedMaterial.color);

            Mesh m = arena.GetComponent<MeshFilter>().sharedMesh;
            Vector3[] v = m.vertices;
            int[] tri = m.triangles;
            HashSet<(int, int)> ground = new HashSet<(int, int)>();
            HashSet<(float, float, float, float)> walls = new HashSet<(float, float, float, float)>();
            for (int i = 0; i < tri.Length; i += 3)
            {
                Vector3[] p = { v[tri[i]], v[tri[i + 1]], v[tri[i + 2]] };
                Vector3[] top = Array.FindAll(p, q => q.y == 0);
                // Worked: the sum of the three x values over 36 is the centroid over 12, so a
                // triangle centred at x = 30 falls in tile 2.
                if (Array.TrueForAll(p, q => q.y == -2)) // the underside of a 12 m tile of ground
                    ground.Add((Mathf.FloorToInt((p[0].x + p[1].x + p[2].x) / 36), Mathf.FloorToInt((p[0].z + p[1].z + p[2].z) / 36)));
                else if (top.Length == 2 && Array.Exists(p, q => q.y == -2)) // a wall down from a ground edge
                {
                    // The top edge is stored in both directions, so the lookup below does not
                    // depend on vertex order.
                    walls.Add((top[0].x, top[0].z, top[1].x, top[1].z));
                    walls.Add((top[1].x, top[1].z, top[0].x, top[0].z));
                }
            }
            Assert.InRange(ground.Count, 376, 396); // 400 tiles, up to 24 holes
            foreach ((int x, int z) in ground)
                foreach ((int dx, int dz) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                {
                    if (ground.Contains((x + dx, z + dz))) continue;
                    // Worked: tile (2, 3) with no neighbour at dx = 1 needs a wall from (36, 36)
                    // to (36, 48).
                    float ax = (x + Math.Max(dx, 0)) * 12, az = (z + Math.Max(dz, 0)) * 12;
                    Assert.Contains((ax, az, ax + (dz != 0 ? 12 : 0), az + (dx != 0 ? 12 : 0)), walls); // ground by a hole or the border
                }
        }

        // The walls are placed around the bounds of the last arena built.
        pgl.spawnInvisibleWallsAround(arena.GetComponent<MeshFilter>().sharedMesh.bounds, false, false);
        GameObject bands = GameObject.Find("BandsObject");
        // Sixteen vertices means four walls of four corners each. The missing renderer shows the
        // walls only collide and are not drawn.
        Assert.Equal(16, bands.GetComponent<MeshCollider>().sharedMesh.vertices.Length); // four walls around the arena
        Assert.Null(bands.GetComponent<MeshRenderer>());
    }
}
