/*
 * Runs the game's Play scene under xUnit and checks the player character's spawn, movement,
 * weapons, damage, death, zombie, spectator and extras behaviour by stepping frames and feeding
 * simulated input. StartPlay writes the static preferences the scene reads, loads it and runs one
 * frame, then builds managers and UI with Make, whose reflection pass links each unset public
 * engine field to a fresh child before the object wakes. The optional map callback runs after
 * those managers exist and before the second frame, so it can place zones and spawn characters.
 * Each fact reads state through Player, and the frame counts treat 60 frames as one second.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The player's character and combat: spawn, movement, weapons, damage, death, zombies, spectator, extras.
public class CharacterTests : GameTest
{
    // An object of the editor's additive scenes: made inactive, set by the test, its unset engine
    // object fields wired to child objects of their own (as the editor links them), then woken.
    static T Make<T>(string name, Action<T> set = null) where T : Component
    {
        // The object gets a RectTransform so UI components added to it find one; other components
        // accept it as an ordinary Transform.
        GameObject go = new GameObject(name, typeof(RectTransform));
        // While the object is inactive, AddComponent defers Awake and OnEnable, so the component
        // only wakes at the end, after set and the field wiring have run.
        go.SetActive(false);
        T c = go.AddComponent<T>();
        if (set != null) set(c);
        // Only public instance fields are considered, and set runs first, so anything it assigns
        // is left untouched here.
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // For an array field the element type decides whether it is wired, and the field later
            // receives a one-element array.
            Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            // Skips fields that already hold a value and any field whose type comes from an
            // assembly other than the one defining GameObject, such as the game's own classes.
            if (f.GetValue(c) != null || t.Assembly != typeof(GameObject).Assembly) continue;
            // Of the remaining types, only GameObject itself or a concrete Component subtype can
            // be supplied, because AddComponent cannot create an abstract type.
            if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)) continue;
            // The child is named after the field, so a maintainer can trace each wired object back
            // to the field it fills.
            GameObject child = new GameObject(f.Name, typeof(RectTransform));
            child.transform.SetParent(go.transform);
            // Because the child is inactive before its component is added, that component also
            // stays unwoken until something activates the window.
            if (f.Name == "window") child.SetActive(false); // windows are saved closed
            // GetComponent is tried first so that Transform or RectTransform fields reuse the
            // child's existing one, since a second one cannot be added.
            object v = t == typeof(GameObject) ? (object)child : child.GetComponent(t) ?? child.AddComponent(t);
            if (f.FieldType.IsArray) { Array a = Array.CreateInstance(t, 1); a.SetValue(v, 0); v = a; }
            f.SetValue(c, v);
        }
        // Activation wakes the component with its fields already filled, together with the
        // components of every active wired child.
        go.SetActive(true);
        return c;
    }

    static GameObject NotifPrefab()
    {
        // The CanvasGroup is added inside set, so it is already present when the notification
        // wakes.
        UI_FastNotif n = Make<UI_FastNotif>("Notif", f => f.gameObject.AddComponent<CanvasGroup>());
        // Returned inactive, so it serves as a template for the kill feed and the notification
        // list rather than living in the scene.
        n.gameObject.SetActive(false);
        return n.gameObject;
    }

    /// <summary>
    /// Passing false to SetParent keeps the local values, so localPos is measured from the parent.
    /// </summary>
    static GameObject Part(string name, Transform parent, Vector3 localPos)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPos;
        return go;
    }

    // The Knuckles prefab: an Animator, the ragdoll (child 0) whose bones carry the hitboxes.
    static GameObject CharacterPrefab()
    {
        // The body is never activated here, so it stays a template that CharactersManager clones.
        // Its hips sit 0.9 above the root, and the head sits at 0.9 + 0.2 + 0.2 + 0.2 + 0.15 =
        // 1.65.
        GameObject body = new GameObject("Knubles", typeof(Animator));
        body.SetActive(false);
        GameObject hips = Part("Hips", body.transform, new Vector3(0, 0.9f, 0));
        hips.AddComponent<Rigidbody>();
        // The hips box spans 0.5 to 1.3 above the feet, which is where TargetInSight's ray, at
        // 1.1, lands.
        hips.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.8f, 0.4f);
        GameObject spine = Part("Spine", hips.transform, new Vector3(0, 0.2f, 0));
        GameObject chest = Part("Chest", spine.transform, new Vector3(0, 0.2f, 0));
        GameObject neck = Part("Neck", chest.transform, new Vector3(0, 0.2f, 0));
        GameObject head = Part("Head", neck.transform, new Vector3(0, 0.15f, 0));
        head.AddComponent<Rigidbody>();
        // The head box spans 1.5 to 1.8 above the feet; the helmet test lowers a target by 0.55 to
        // bring the 1.1 ray up to 1.65.
        head.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        Part("Hand_R", chest.transform, new Vector3(0.4f, 0, 0.2f));
        GameObject mesh = Part("KnucklesMesh", body.transform, Vector3.zero);
        // This renderer is added before the cloth meshes, so
        // GetComponentInChildren<SkinnedMeshRenderer>() finds it first; that is how tests read the
        // skin texture.
        mesh.AddComponent<SkinnedMeshRenderer>().materials = new[] { new Material(Shader.Find("MatCap/Vertex/Textured Lit")) { name = "KnucklesMat" } };
        CharacterFullBodySkins skins = body.AddComponent<CharacterFullBodySkins>();
        skins.skins = new Texture[5];
        // Names run from Skin0 to Skin4, so skin_id 3 is expected to show "Skin3" and a risen
        // zombie "Skin2".
        for (int i = 0; i < 5; i++) skins.skins[i] = new Texture2D(1, 1) { name = "Skin" + i };
        GameObject hat = Part("Hat", head.transform, Vector3.zero);
        hat.AddComponent<MeshRenderer>();
        // The hat starts hidden; only choosing the Cap addon is expected to show it.
        hat.SetActive(false);
        CharacterClothes clothes = body.AddComponent<CharacterClothes>();
        // Both submeshes are shirts: index 0 is the tee and index 1 the polo, so the pref
        // cloth_shirt = 1 should show PoloLo and hide TeeLo.
        clothes.submeshes = new[] { new CharacterSubmesh { clothType = ClothType.Shirt, highPoly = Mesh("TeeHi", body), lowPoly = Mesh("TeeLo", body), variations = new[] { new CharacterClothVariation() } },
            new CharacterSubmesh { clothType = ClothType.Shirt, highPoly = Mesh("PoloHi", body), lowPoly = Mesh("PoloLo", body), variations = new[] { new CharacterClothVariation() } } };
        clothes.bodies = new[] { new CharacterBodyMesh { highPoly = Mesh("BodyHi", body), lowPoly = Mesh("BodyLo", body) } };
        clothes.head = new CharacterHeadMesh { highPoly = Mesh("HeadHi", body), lowPoly = Mesh("HeadLo", body) };
        clothes.eyes = Mesh("Eyes", body).GetComponent<Renderer>();
        // In the Hats category, "None" sits at index 0 and Cap at index 1, so addon_0 = 1 picks
        // the cap, and supportColors lets addon_color_0 tint it.
        body.AddComponent<CharacterAddons>().cats = new[] { new CharacterAddonCategory { name = "Hats", list = new[] { new Addon { name = "None" }, new Addon { name = "Cap", obj = hat, supportColors = true } } } };
        return body;
    }

    static GameObject Mesh(string name, GameObject body)
    {
        GameObject m = Part(name, body.transform, Vector3.zero);
        // Each part carries its own named material, so a test can find it by name and read its
        // color.
        m.AddComponent<SkinnedMeshRenderer>().materials = new[] { new Material(Shader.Find("Standard")) { name = name } };
        return m;
    }

    static Weapon Gun(string name, WeaponClass wc, ItemType t, ItemType ammo, int damage, int clip)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        // The Muzzle child sits half a metre out along local x.
        Part("Muzzle", go.transform, new Vector3(0.5f, 0, 0));
        Weapon w = go.AddComponent<Weapon>();
        // These damage and clip values are the ones the facts count with: Makarov 15 damage and 8
        // rounds, AKM 25 and 30, one shot each for the bazooka and the grenade.
        w.uiName = name; w.weaponClass = wc; w.itemType = t; w.ammoType = ammo; w.damage = damage; w.maxClip = clip;
        return w;
    }

    // Starts the play scene as the menu asks for it and builds what its additive scenes hold.
    static void StartPlay(AIGameMode mode, Action map = null, int team = 0, Difficulty difficulty = Difficulty.Hard)
    {
        // These statics stand in for what the menu sets before loading Play. Team, difficulty and
        // map index 0 are chosen from the arguments.
        Scene_Play.prefs_singleplayer_gamemode_id = mode;
        Scene_Play.prefs_singleplayer_gamemode_team_id = team;
        Scene_Play.prefs_singleplayer_difficulity = (int)difficulty;
        Scene_Play.requestedMapName = System_Maps.getMapSceneNameForGameModeByIndex(mode, 0);
        // With zero opponents on either team, the only characters are the player and those a fact
        // spawns itself.
        Scene_Play.prefs_singleplayer_opponents_team_a = 0;
        Scene_Play.prefs_singleplayer_opponents_team_b = 0;
        SceneManager.LoadScene("Play");
        // LoadScene finishes on the next frame, so building after it keeps the objects below from
        // being unloaded along with the scene being replaced.
        Engine.RunFrame();

        Make<AudioManager>("AudioManager", a => { a.prefab_chrAudioSrc = new GameObject("ChrAudioSrc", typeof(AudioSource)); a.explosion = new AudioClip { length = 2 }; });
        GameObject chute = new GameObject("Parachute"); chute.SetActive(false);
        // Two cloned character templates are provided, along with two skin textures and a base
        // cloth material.
        Make<CharactersManager>("CharactersManager", m => { m.characters = new[] { CharacterPrefab(), CharacterPrefab() }; m.pfb_chute = chute; m.skinTextures = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };
            m.baseClothMat = new Material(Shader.Find("Standard")) { name = "Cloth" }; });
        GameObject blood = new GameObject("Blood", typeof(ParticleSystem)); blood.SetActive(false);
        GameObject rocket = new GameObject("RocketFX"); rocket.SetActive(false);
        Make<WeaponManager>("WeaponManager", w =>
        {
            // The weapon list is ordered as AKM, Makarov, Bazooka, Grenade, and these are the
            // weapons the inventory items resolve to.
            w.weapons = new[] {
                Gun("AKM", WeaponClass.Rifle, ItemType.WP_Ak47, ItemType.Ammo_9mm, 25, 30),
                Gun("Makarov", WeaponClass.Pistol, ItemType.WP_Makarov, ItemType.Ammo_9mm, 15, 8),
                Gun("Bazooka", WeaponClass.Rifle, ItemType.WP_Bazooka, ItemType.Ammo_Rocket, 0, 1),
                Gun("Grenade", WeaponClass.Grenade, ItemType.Grenade, ItemType.Grenade, 0, 1) };
            w.pfb_rocket = rocket;
            w.stream_blood = Make<ParticleStream>("BloodStream", p => p.particlePrefab = blood);
        });
        GameObject helmet = new GameObject("Helmet_M88", typeof(BoxCollider)); helmet.SetActive(false);
        helmet.AddComponent<ItemPickup>().itemType = ItemType.Helmet_M88;
        // The single pickup is the M88 helmet, which setHelmet and the give_Helmet_M88 extra both
        // rely on.
        Make<ItemManager>("ItemManager", i => i.pickups = new[] { helmet.GetComponent<ItemPickup>() });
        Make<UI_HUD>("HUD", h => h.img_blood = new GameObject("Blood", typeof(Image)));
        Make<UI_FastKillNotifications>("KillFeed", k => k.Prefab_NewItem = NotifPrefab());
        Make<UI_FastNotifcations>("FastNotifications", k => k.Prefab_NewItem = NotifPrefab());
        Make<Water_Manager>("Water");
        Make<UI_Notification>("Notification", n => n.img_bg = new GameObject("bg", typeof(Button)).AddComponent<Image>());
        Make<UI_Inventory>("Inventory", u => { u.equipmentItems = new List<UI_ItemBox>(); u.dropdownMenu = Make<UI_ItemBoxDropdownMenu>("Dropdown"); });
        Make<UI_Crafting>("Crafting"); Make<UI_Trade>("Trade"); Make<UI_Extras>("Extras", e => e.prefab_extraItem = Make<UI_ExtrasItem>("ExtraItem").gameObject);
        Make<UI_PauseMenu>("PauseMenu"); Make<UI_Settings>("Settings"); Make<UI_GoldWindow>("Gold");
        Make<UI_PlayerSummary>("PlayerSummary"); Make<UI_GameSummary>("GameSummary"); Make<UI_Interaction>("Interaction");
        GameObject ground = new GameObject("Ground");
        // A box 1 unit tall centred at y = −0.5 puts the ground's top surface at y = 0, the height
        // the landing asserts compare against.
        ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
        ground.transform.position = new Vector3(0, -0.5f, 0);
        new GameObject("AIManager").AddComponent<AIManager>();
        // Runs after every manager exists, so the map may call
        // CharactersManager.instance.spawnCharacter, and before the frame that lets Play start the
        // round.
        if (map != null) map();
        Engine.RunFrame();
    }

    /// <summary>
    /// Reads through the singleton each time, so it reflects whichever character the player
    /// controls at that moment.
    /// </summary>
    static Character Player { get { return PlayerCharacter.Singleton.ch; } }

    static GameObject Marker<T>(string name, Vector3 p) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.position = p;
        go.AddComponent<T>();
        return go;
    }

    [Fact]
    public void PlayerSpawnsOnTheGroundAtTheZoneFarthestFromOthersWithTheSavedSkinAndHat()
    {
        PlayerPrefs.SetInt("skin_id", 3);
        PlayerPrefs.SetInt("addon_0", 1);
        PlayerPrefs.SetInt("addon_color_0", 2);
        PlayerPrefs.SetInt("cloth_shirt", 1);
        PlayerPrefs.SetInt("skin_color_id", 2);
        StartPlay(AIGameMode.Deathmatch, () =>
        {
            // The character spawned at (5, 0, 0) is 5 m from Near and 75 m from Far, so Far is the
            // zone farthest from others.
            Marker<RespawnZone>("Near", new Vector3(0, 30, 0));
            Marker<RespawnZone>("Far", new Vector3(80, 30, 0));
            CharactersManager.instance.spawnCharacter(CharacterType.Knubles, new Vector3(5, 0, 0), false);
        });
        Engine.RunFrames(3);

        Character ch = Player;
        // The zone is 30 up, yet the player ends at ground height with no parachute: the spawn is
        // snapped down, and the comparer allows 0.01 either way.
        Assert.Equal(new Vector3(80, -0.05f, 0), ch.transform.position, new Vec3Comparer());
        Assert.Null(ch.parachute);
        Assert.Null(ch.transform.Find("Parachute(Clone)"));
        Assert.Equal("Skin3", ch.GetComponentInChildren<SkinnedMeshRenderer>().materials[0].mainTexture.name);
        Transform hat = ch.transform.FindDeepChild("Hat");
        Assert.True(hat.gameObject.activeSelf);
        Assert.Equal(System_Main.ClothColorIdToColor(2), hat.GetComponent<MeshRenderer>().material.color);
        Assert.True(ch.transform.Find("PoloLo").gameObject.activeSelf);
        Assert.False(ch.transform.Find("TeeLo").gameObject.activeSelf);
        Assert.Equal(System_Main.SkinColorIdToColor(2), ch.transform.Find("HeadLo").GetComponent<Renderer>().material.color);
        Assert.Equal(100, ch.health);
    }

    class Vec3Comparer : IEqualityComparer<Vector3>
    {
        /// <summary>
        /// Equality is a distance under 0.01, which absorbs float drift from physics and snapping.
        /// </summary>
        public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude < 0.01f; }
        /// <summary>
        /// A constant hash puts every vector in one bucket, so only Equals decides; otherwise
        /// near-equal vectors could hash apart.
        /// </summary>
        public int GetHashCode(Vector3 v) { return 0; }
    }

    /// <summary>
    /// Both bounds are inclusive, with a default tolerance of ±0.2.
    /// </summary>
    static void Near(float expected, float actual, float tolerance = 0.2f) { Assert.InRange(actual, expected - tolerance, expected + tolerance); }

    /// <summary>
    /// The reported value persists until it is changed, which is why each fact sets it back to 0.
    /// </summary>
    static void Touch(CustomInputCode c, float v) { System_InputAction.UpdateCustomInput(c, v); } // what the on-screen control reports

    [Fact]
    public void MoveLookJumpCrouchAndSprintDriveThePlayerAndItsCamera()
    {
        StartPlay(AIGameMode.Deathmatch, () => Marker<RespawnZone>("Zone", Vector3.zero));
        Engine.RunFrames(3);
        Character ch = Player;

        Touch(CustomInputCode.Touch_fullScreen_X, 3); // swipe right: the view turns
        Engine.RunFrames(30);
        Touch(CustomInputCode.Touch_fullScreen_X, 0);
        Engine.RunFrame();
        Transform cam = Camera.main.transform;
        float yaw = ch.transform.eulerAngles.y;
        // A yaw strictly between 10 and 170 degrees means the swipe turned the player right, not
        // left or all the way round.
        Assert.True(yaw > 10 && yaw < 170, "turned right: " + yaw);
        // Zeroing y compares headings only, so the camera's pitch cannot spoil the angle.
        Vector3 camFwd = cam.forward; camFwd.y = 0;
        Assert.True(Vector3.Angle(camFwd, ch.transform.forward) < 15, "the camera looks the player's way");
        // A dot product below −1 means the camera sits more than a metre behind along the player's
        // forward.
        Assert.True(Vector3.Dot(cam.position - ch.transform.position, ch.transform.forward) < -1, "the camera is behind");

        Vector3 p0 = ch.transform.position;
        Input.PressKey(KeyCode.W);
        Engine.RunFrames(60);
        // 60 frames make one second, so the distance covered along forward should equal runSpeed
        // within 0.2.
        Near(ch.runSpeed, Vector3.Dot(ch.transform.position - p0, ch.transform.forward));

        Input.PressKey(KeyCode.LeftShift);
        p0 = ch.transform.position;
        Engine.RunFrames(60);
        Near(ch.sprintSpeed, (ch.transform.position - p0).magnitude);
        // One second of sprinting should spend one second of sprint time.
        Near(ch.maxSprintTime - 1, ch.curSprintTime);
        Input.ReleaseKey(KeyCode.LeftShift);
        Engine.RunFrames(60);
        // After a second at rest the sprint time is expected to climb from max − 1 to max − 0.25.
        Near(ch.maxSprintTime - 0.25f, ch.curSprintTime);

        Input.PressKey(KeyCode.C); Engine.RunFrame(); Input.ReleaseKey(KeyCode.C);
        Assert.True(ch.bCrouch);
        p0 = ch.transform.position;
        Engine.RunFrames(60);
        // W is still held, so a second of crouched walking should cover half of runSpeed.
        Near(ch.runSpeed / 2, (ch.transform.position - p0).magnitude);
        Input.ReleaseKey(KeyCode.W);

        float ground = ch.transform.position.y;
        Input.PressKey(KeyCode.Space); Engine.RunFrames(15); Input.ReleaseKey(KeyCode.Space);
        Assert.True(ch.transform.position.y > ground + 0.5f, "in the air");
        Engine.RunFrames(60);
        // After the jump the player must come back to the same height, to two decimals.
        Assert.Equal(ground, ch.transform.position.y, 2);
    }

    // A character standing where the player's crosshair points, `dist` metres away, the ray at its chest.
    static Character TargetInSight(float dist)
    {
        // The viewport centre is the crosshair; the z component does not affect the ray's
        // direction.
        Ray r = Camera.main.ViewportPointToRay(new Vector3(.5f, .5f, .5f));
        // Lowering the spawn by 1.1 makes the ray cross the target 1.1 above its feet, inside the
        // hips box.
        Vector3 p = r.GetPoint(dist) - Vector3.up * 1.1f;
        return CharactersManager.instance.spawnCharacter(CharacterType.Knubles, p, false).GetComponent<Character>();
    }

    // The torso layer's state as the character's animator set it.
    static bool Torso(string state) { return Player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(1).IsName("bTorso" + state); }

    /// <summary>
    /// Holding the key for exactly one frame makes it register as a single press.
    /// </summary>
    static void Press(KeyCode k) { Input.PressKey(k); Engine.RunFrame(); Input.ReleaseKey(k); }

    static void Armed(params ItemType[] items)
    {
        // Each weapon comes loaded with a full clip, and 90 rounds of 9mm are added as spare ammo
        // for the reload tests.
        foreach (ItemType t in items) System_Inventory.singleton.addItem(t, WeaponManager.Singleton.getMaxClipSizeForItemType(t), false, false);
        System_Inventory.singleton.addItem(ItemType.Ammo_9mm, 90, false, false);
        Engine.RunFrames(40); // raising the first one
    }

    [Fact]
    public void NextAndPreviousWeaponRaiseTheInventorysGunsInTurn()
    {
        StartPlay(AIGameMode.Deathmatch, () => Marker<RespawnZone>("Zone", Vector3.zero));
        Engine.RunFrames(3);
        Armed(ItemType.WP_Ak47, ItemType.WP_Makarov);
        Assert.Equal("AKM", Player.getWeaponName());
        Assert.Equal(CharWeaponState.Idle, Player.wpState);
        Assert.True(Torso("RifleAim"));

        // E steps to the next weapon; the current one is lowered first and only then swapped.
        Press(KeyCode.E);
        Engine.RunFrames(5);
        Assert.Equal(CharWeaponState.Lower, Player.wpState);
        Engine.RunFrames(120);
        Assert.Equal("Makarov", Player.getWeaponName());
        Assert.Equal(CharWeaponState.Idle, Player.wpState);
        Assert.True(Player.curWeapon.gameObject.activeInHierarchy);
        Assert.Equal(Player.transform, Player.curWeapon.transform.root);

        Press(KeyCode.E); Engine.RunFrames(120);
        // Stepping past the last weapon leaves the player unarmed rather than wrapping round to
        // the first.
        Assert.Null(Player.curWeapon);
        Assert.Equal(CharWeaponState.NoWeapon, Player.wpState);
        Assert.True(Torso("Unarmed"));

        // Q steps back, from no weapon to the last weapon in the list.
        Press(KeyCode.Q); Engine.RunFrames(120);
        Assert.Equal("Makarov", Player.getWeaponName());
    }

    [Fact]
    public void ShotsSpendTheClipAndHurtTheCharacterAimedAtAndAnEmptyClipReloadsFromTheAmmo()
    {
        StartPlay(AIGameMode.Deathmatch, () => Marker<RespawnZone>("Zone", Vector3.zero));
        Engine.RunFrames(3);
        Armed(ItemType.WP_Makarov);
        Character target = TargetInSight(8);
        Engine.RunFrame();
        InventorySlot clip = System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Weapon1);
        // The Weapon1 slot holds the loaded rounds, which start at the Makarov's clip of 8.
        Assert.Equal(8, clip.count);

        Touch(CustomInputCode.Touch_buttonShoot, 1);
        // 20 frames is one third of a second; with a shot every 15 frames, shots land at frames 0
        // and 15.
        Engine.RunFrames(20); // fire rate 0.25 s: two shots
        Touch(CustomInputCode.Touch_buttonShoot, 0);
        Engine.RunFrame();
        Assert.Equal(6, clip.count);
        // Two hits at 15 damage each take the target from 100 to 70.
        Assert.Equal(100 - 2 * 15, target.health);

        Touch(CustomInputCode.Touch_buttonShoot, 1);
        // This allows 15 frames for each of the six remaining rounds plus five more. The expected
        // 0 in the next assert, although 70 − 6 × 15 would be −20, shows health stops at zero.
        Engine.RunFrames(6 * 15 + 5); // the clip runs dry, the next pull reloads
        Touch(CustomInputCode.Touch_buttonShoot, 0);
        Assert.Equal(0, target.health);
        Assert.Equal(CharWeaponState.Reload, Player.wpState);
        Engine.RunFrames(70);
        Assert.Equal(8, clip.count);
        // The reload refills all 8 rounds from the 90 spare, leaving 82.
        Assert.Equal(90 - 8, System_Inventory.singleton.getItemCount(ItemType.Ammo_9mm));
        Assert.Equal(CharWeaponState.Idle, Player.wpState);
    }

    [Fact]
    public void UnarmedPlayerPunchesTheCharacterInFrontOncePerSwing()
    {
        StartPlay(AIGameMode.Deathmatch, () => Marker<RespawnZone>("Zone", Vector3.zero));
        Engine.RunFrames(3);
        // One character is placed 1.5 m ahead and another 1.5 m to the side, so the swing must
        // reach only what is in front.
        Character target = CharactersManager.instance.spawnCharacter(CharacterType.Knubles, Player.transform.position + Player.transform.forward * 1.5f, false).GetComponent<Character>();
        Character aside = CharactersManager.instance.spawnCharacter(CharacterType.Knubles, Player.transform.position + Player.transform.right * 1.5f, false).GetComponent<Character>();
        Engine.RunFrame();

        Touch(CustomInputCode.Touch_buttonShoot, 1);
        Engine.RunFrames(30);
        Assert.Equal(CharWeaponState.Melee, Player.wpState);
        Assert.Equal(100 - 2 * 15, target.health); // 15, doubled: the player has no rounds left
        Engine.RunFrames(60); // the swing ends, the held button swings again
        Touch(CustomInputCode.Touch_buttonShoot, 0);
        Engine.RunFrames(60);
        // Four blows of 15 each are expected across the two swings, while the character off to the
        // side takes none.
        Assert.Equal(100 - 4 * 15, target.health);
        Assert.Equal(100, aside.health);
        Assert.Equal(CharWeaponState.NoWeapon, Player.wpState);
    }

    [Fact]
    public void BazookaRocketFliesToWhereTheCrosshairPointsAndItsBlastHurtsThoseNear()
    {
        StartPlay(AIGameMode.Deathmatch, () => Marker<RespawnZone>("Zone", Vector3.zero));
        Engine.RunFrames(3);
        // Rockets are added before arming, because Armed only adds 9mm rounds.
        System_Inventory.singleton.addItem(ItemType.Ammo_Rocket, 5, false, false);
        Armed(ItemType.WP_Bazooka);
        Character target = TargetInSight(20);
        // The near character stands 10 m past the target along the aim, and the far one 15 m past
        // it.
        Vector3 behind = target.transform.position + Player.transform.forward * 10;
        Character near = CharactersManager.instance.spawnCharacter(CharacterType.Knubles, behind, false).GetComponent<Character>();
        Character far = CharactersManager.instance.spawnCharacter(CharacterType.Knubles, behind + Player.transform.forward * 5, false).GetComponent<Character>();
        Engine.RunFrame();

        Touch(CustomInputCode.Touch_buttonShoot, 1); Engine.RunFrame(); Touch(CustomInputCode.Touch_buttonShoot, 0);
        Engine.RunFrame();
        GameObject rocket = GameObject.Find("Rocket");
        Assert.NotNull(rocket);
        // The bazooka's clip of 1 is empty after a single shot.
        Assert.Equal(0, System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Weapon1).count);
        Engine.RunFrames(10); // 40 m/s: on its way
        // At 40 m/s, ten frames cover about 6.7 m, which is more than the 3 m checked here.
        Assert.True(rocket != null && Vector3.Distance(rocket.transform.position, Player.transform.position) > 3);
        Assert.Equal(100, target.health);
        Engine.RunFrames(30);
        // By frame 40 the rocket has covered about 26.7 m, past the target 20 m out, so it must
        // have burst.
        Assert.True(rocket == null);
        Assert.Equal(0, target.health);
        // At 10 m from the burst the near character takes part of the damage, while the far one at
        // 15 m and the player at 20 m take none.
        Assert.InRange(near.health, 40, 80);
        Assert.Equal(100, far.health);
        Assert.Equal(100, Player.health);
        Assert.NotNull(GameObject.Find("SingleSound_Explosion"));
    }

    [Fact]
    public void GrenadeThrownWithGFliesAlongTheAimLandsAndItsBlastHurtsThoseNear()
    {
        StartPlay(AIGameMode.Deathmatch, () => Marker<RespawnZone>("Zone", Vector3.zero));
        Engine.RunFrames(3);
        ItemTests.Press(KeyCode.G);
        Assert.Null(GameObject.Find("Grenade")); // no grenade, nothing thrown

        // The grenade goes into the Throwable slot, and that slot's count is what G spends.
        System_Inventory.singleton.addItem(ItemType.Grenade, 1, false, false); // picked up: to the Throwable slot
        ItemTests.Press(KeyCode.G);
        ItemTests.Press(KeyCode.G); // the slot, a weapon's, stays empty: nothing more to throw
        Assert.Equal(0, System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Throwable).count);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ThrownGrenade>());
        GameObject grenade = GameObject.Find("Grenade");
        Engine.RunFrames(60);
        Vector3 landed = grenade.transform.position;
        // The landed height must be 0, the ground's top, to three decimal places.
        Assert.Equal(0, landed.y, 3); // on the ground...
        // The landing point is expected 6 to 12 m ahead of the player.
        Assert.InRange(Vector3.Dot(landed - Player.transform.position, Player.transform.forward), 6, 12); // ...ahead, where the camera aims
        Character near = CharactersManager.instance.spawnCharacter(CharacterType.Knubles, landed, false).GetComponent<Character>();
        Character far = CharactersManager.instance.spawnCharacter(CharacterType.Knubles, landed + Player.transform.forward * 15, false).GetComponent<Character>();
        Engine.RunFrames(60);
        // An exact match shows the grenade no longer moves once it has landed.
        Assert.Equal(landed, grenade.transform.position); // it lies where it landed
        Assert.Equal(100, near.health);
        // Counting from the landing check, 60 + 60 + 60 frames add up to three seconds.
        Engine.RunFrames(60); // the fuse: 3 s
        Assert.True(grenade == null);
        Assert.Equal(0, near.health);
        Assert.Equal(100, far.health);
    }

    [Fact]
    public void PlayerFallingOffTheBoardDiesAsARagdollInTheKillFeedAndSeesTheSummary()
    {
        // The tile zone is 2 m up; removing the ground later leaves the player nothing to stand
        // on.
        StartPlay(AIGameMode.DropOutGame, () => Marker<RespawnZone>("Tile", new Vector3(0, 2, 0)));
        Engine.RunFrames(3);
        Character ch = Player;
        Assert.Equal(100, ch.health);

        UnityEngine.Object.Destroy(GameObject.Find("Ground")); // the tile gives way
        Engine.RunFrames(120);

        Assert.Equal(0, ch.health);
        Assert.False(ch.enabled);
        Assert.False(ch.GetComponent<Animator>().enabled);
        Assert.False(ch.ragdollBodies[0].isKinematic);
        Assert.True(System_GameSummary.singleton.ui_playerSummary.isVisible);
        Assert.Equal("You were killed!", System_GameSummary.singleton.ui_playerSummary.txt_title.text);
        UI_FastNotif feed = System_HUD.singleton.ui_fastKillNotifications.GetComponentInChildren<UI_FastNotif>();
        // The kill feed names the zone as both the killer and the weapon, and shows the nickname
        // in upper case.
        Assert.Equal("ZONE killed " + ch.getNickName().ToUpper() + " with ZONE", feed.leftText.text);
    }

    [Fact]
    public void TeammatesAreNotHurtAndAHelmetTakesTheHeadshot()
    {
        StartPlay(AIGameMode.TeamDeathMatch, () => Marker<RespawnZone>("Zone", Vector3.zero));
        Engine.RunFrames(3);
        Armed(ItemType.WP_Makarov);
        // With team index 0, the player is on the Reds.
        Assert.Equal(AITeam.Reds, Player.team);
        Character mate = TargetInSight(8);
        mate.team = AITeam.Reds;
        Engine.RunFrame();
        Touch(CustomInputCode.Touch_buttonShoot, 1); Engine.RunFrame(); Touch(CustomInputCode.Touch_buttonShoot, 0);
        Engine.RunFrames(20);
        Assert.Equal(100, mate.health);
        // One round was spent, yet the teammate's health is unchanged.
        Assert.Equal(7, System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Weapon1).count);

        // Moving the teammate 100 m up takes it out of the line of fire.
        mate.transform.position += Vector3.up * 100;
        Character enemy = TargetInSight(8);
        // 1.1 + 0.55 = 1.65, the height of the head's centre, so the ray now meets the head box.
        enemy.transform.position -= Vector3.up * 0.55f; // the crosshair on its head
        enemy.team = AITeam.Blues;
        Engine.RunFrame();
        enemy.ca.setHelmet(ItemType.Helmet_M88); // as an AI puts one on
        Touch(CustomInputCode.Touch_buttonShoot, 1); Engine.RunFrame(); Touch(CustomInputCode.Touch_buttonShoot, 0);
        Engine.RunFrames(20);
        Assert.Equal(100, enemy.health);
        // The helmet absorbs the headshot: health is unchanged and the helmet's hit points read
        // 90.
        Assert.Equal(90, enemy.ca.helmetHp);

        enemy.transform.position += Vector3.up * 0.55f; // now its chest
        Touch(CustomInputCode.Touch_buttonShoot, 1); Engine.RunFrame(); Touch(CustomInputCode.Touch_buttonShoot, 0);
        Engine.RunFrames(20);
        // Hitting the chest, which has no armour, costs the full 15.
        Assert.Equal(100 - 15, enemy.health);
    }

    [Fact]
    public void OnHardOutsideTheZoneThePlayerLosesAPointEachHalfSecondAndHealthComesBackAfterAPause()
    {
        StartPlay(AIGameMode.Deathmatch, () => { Marker<RespawnZone>("Zone", Vector3.zero); Marker<GameZone>("GameZone", Vector3.zero); }, 0, Difficulty.Hard);
        Engine.RunFrames(3);
        GameZone zone = System_GameZone.gameZone;
        // The zone's centre is 500 m away with a radius of 100, which leaves the player at the
        // origin outside it.
        zone.SetPos(new Vector3(500, 0, 0)); zone.SetRadius(100);
        // Ten half-seconds at one point each take health from 100 to 90.
        Engine.RunFrames(300); // 5 s: 1 a half second
        Near(90, Player.health, 1);
        // The HUD bar shows health as a fraction: 90 / 100 = 0.9, to one decimal.
        Assert.Equal(0.9f, System_HUD.singleton.uiHud.hpFracBar.fillAmount, 1);

        zone.SetPos(Vector3.zero);
        Player.health = 40; // after a fight
        Engine.RunFrames(60 * 3);
        // Three seconds after the health is set, it has not yet begun to return.
        Near(40, Player.health, 0.1f);
        Engine.RunFrames(60 * 5);
        // Another five seconds bring it back about 5 points, to 45.
        Near(45, Player.health, 0.5f);
    }

    [Fact]
    public void AHumanKilledByAZombieRisesAsAZombie()
    {
        // This pref is the gold balance, as the extras fact notes; 5 is enough for a single heal.
        PlayerPrefs.SetInt("gametimestamp", 5);
        // Team index 1 in this mode makes the player a zombie.
        StartPlay(AIGameMode.Zombie1vsAll, () => Marker<RespawnZone>("Zone", Vector3.zero), 1);
        Engine.RunFrames(3);
        Assert.Equal(AITeam.Zombies, Player.team);
        Assert.Equal(Character.ZOMBIE_HEALTH, Player.health);
        Character human = CharactersManager.instance.spawnCharacter(CharacterType.Knubles, Player.transform.position + Player.transform.forward * 1.5f, false).GetComponent<Character>();
        human.team = AITeam.Survivors;
        Engine.RunFrame();

        Touch(CustomInputCode.Touch_buttonShoot, 1);
        Engine.RunFrames(30);
        Assert.Equal(100 - 2 * 40, human.health); // 40 a zombie's blow, doubled: no rounds
        Engine.RunFrames(60);
        Touch(CustomInputCode.Touch_buttonShoot, 0);
        Engine.RunFrames(5);
        Assert.Equal(AITeam.Zombies, human.team);
        Assert.Equal(Character.ZOMBIE_HEALTH, human.health);
        // A risen zombie uses the third skin texture, "Skin2".
        Assert.Equal("Skin2", human.GetComponentInChildren<SkinnedMeshRenderer>().materials[0].mainTexture.name);

        Player.health = 200;
        Extra("heal_player").Clicked(); // a zombie heals up to a zombie's health
        // Healing from 200 sets the zombie to ZOMBIE_HEALTH, the zombie's own maximum, rather than
        // 100.
        Assert.Equal(Character.ZOMBIE_HEALTH, Player.health);
    }

    [Fact]
    public void DrownedInTankAttackThePlayerSpectatesThenRespawnsAtItsTeamsPointByParachute()
    {
        StartPlay(AIGameMode.TankAttack, () =>
        {
            // The enemy flag is placed far from the action, well away from the island and the
            // spawn point.
            Marker<FlagOneTimeCapture>("EnemyFlag", new Vector3(500, 30, 500));
            GameObject.Find("Ground").layer = LayerMask.NameToLayer("Terrain"); // terrain on a layer of its own: no ground snap
            GameObject island = new GameObject("Island");
            island.layer = LayerMask.NameToLayer("Terrain");
            island.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
            // The island is 1 unit tall centred at 29.5, so its top is at y = 30, which is where
            // the player starts.
            island.transform.position = new Vector3(0, 29.5f, 0);
            // The spawn point is built inactive so that its team is set before the component
            // wakes.
            GameObject sp = new GameObject("RedsSpawn"); sp.SetActive(false);
            sp.transform.position = new Vector3(0, 40, 0);
            sp.AddComponent<SpawnPoint>().team = AITeam.Reds;
            sp.SetActive(true);
        });
        Engine.RunFrames(3);
        Character ch = Player;
        Assert.Equal(30, ch.transform.position.y, 0);

        Input.PressKey(KeyCode.W); Engine.RunFrames(120); Input.ReleaseKey(KeyCode.W); // off the island, into the sea
        Engine.RunFrames(60);
        Assert.Equal(0, ch.health);
        Assert.True(SpectatorCamera.isSpectatorModeActive());
        Assert.Same(Camera.main.gameObject, SpectatorCamera.Singleton.gameObject);
        Vector3 cam = Camera.main.transform.position;
        Input.PressKey(KeyCode.W); Engine.RunFrames(30); Input.ReleaseKey(KeyCode.W);
        // In spectator mode, half a second of W moves the camera about 5 m, which is 10 m/s.
        Near(5, Vector3.Distance(cam, Camera.main.transform.position), 0.5f);

        // The loop runs at most six seconds' worth of frames and stops as soon as the player has
        // health again.
        for (int i = 0; i < 60 * 6 && ch.health == 0; i++) Engine.RunFrame(); // the next wave brings the player back
        Assert.Equal(100, ch.health);
        Assert.False(SpectatorCamera.isSpectatorModeActive());
        Assert.NotNull(ch.parachute);
        Engine.RunFrames(60);
        // One second after respawning at the 40 m spawn point, the player is still within a metre
        // of that height.
        Assert.InRange(ch.transform.position.y, 39, 41); // floating down slowly
        Engine.RunFrames(60 * 8);
        Assert.Equal(30, ch.transform.position.y, 0);
        Assert.Null(ch.parachute);
        Assert.Null(ch.transform.Find("Parachute(Clone)"));
    }

    // The extras shop as its window lists them: an entry's button.
    internal static UI_ExtrasItem Extra(string id)
    {
        // Searches the extras window's entries by their id and returns null when none matches.
        foreach (UI_ExtrasItem i in System_UIItems.singleton.ui_extras.contentTransform.GetComponentsInChildren<UI_ExtrasItem>())
            if (i.extra.id == id) return i;
        return null;
    }

    [Fact]
    public void ExtrasTakeTheirGoldAndApplyAndWithoutTheGoldNothingHappens()
    {
        PlayerPrefs.SetInt("gametimestamp", 50); // the gold
        StartPlay(AIGameMode.Deathmatch, () => Marker<RespawnZone>("Zone", Vector3.zero));
        Engine.RunFrames(3);
        Player.health = 30;
        // The heal restores 100 health and costs 5 gold, taking the balance from 50 to 45.
        Extra("heal_player").Clicked();
        Assert.Equal(100, Player.health);
        Assert.Equal(45, System_Gold.GetGold());
        Extra("give_Helmet_M88").Clicked();
        // The helmet costs 5 gold, and it is fitted under the head bone, two parents up.
        Assert.Equal(40, System_Gold.GetGold());
        Assert.Equal(Player.ca.bone_head, Player.ca.curHelmet.transform.parent.parent);

        Extra("enable_speed_mode").Clicked();
        Engine.RunFrames(60);
        // Speed mode costs 20 gold, taking the balance from 40 to 20.
        Assert.Equal(20, System_Gold.GetGold());
        Assert.Equal("SUPER SPEED: 59\n", System_HUD.singleton.uiHud.leftScreenLabels.text);
        Vector3 p0 = Player.transform.position;
        Input.PressKey(KeyCode.W); Engine.RunFrames(60); Input.ReleaseKey(KeyCode.W);
        // While speed mode lasts, a second of walking should cover four times runSpeed.
        Near(4 * Player.runSpeed, (Player.transform.position - p0).magnitude, 0.5f);

        int chars = Character.chars.Count;
        Extra("spawn_ebola_virus").Clicked();
        Assert.Equal(0, System_Gold.GetGold());
        Assert.Equal(chars + 1, Character.chars.Count);
        // The spawned zombie is appended at the previous count, so its index is chars.
        Assert.Equal(AITeam.Zombies, Character.chars[chars].team);
        Engine.RunFrame();
        Assert.Null(Character.chars[chars].parachute);

        Extra("give_akm").Clicked();
        // With no gold left, the purchase neither charges anything nor adds the AKM.
        Assert.Equal(0, System_Gold.GetGold());
        Assert.Equal(0, System_Inventory.singleton.getItemCount(ItemType.WP_Ak47));
        Assert.Equal("NOT ENOUGH GOLD!", System_UINotification.singleton.ui_notifications.txt_text.text.ToUpper());
    }
}
