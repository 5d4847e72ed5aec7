using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Vehicles: driving from the handling, seats and doors, the tank's turret and gun, damage and repair.
public class VehicleTests : GameTest
{
    internal static T Make<T>(string name, Action<T> setup = null) where T : Component
    {
        // The object stays inactive until setup and Fill are done, so the component's Awake and
        // OnEnable run with its fields already wired.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        if (setup != null) setup(c);
        Fill(c);
        go.SetActive(true);
        return c;
    }

    // What the editor wires into a script: each unset engine object field gets an object of its own.
    static void Fill(Component c)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields that setup already filled are kept. Game script types are left null, and only
            // UnityEngine components get an object of their own.
            if (f.GetValue(c) != null) continue;
            if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            else if (f.FieldType == typeof(GameObject)) f.SetValue(c, new GameObject(f.Name));
            else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Namespace != null && f.FieldType.Namespace.StartsWith("UnityEngine"))
                f.SetValue(c, new GameObject(f.Name).AddComponent(f.FieldType));
        }
    }

    // The play scene in the tank mode with what its additive scenes hold for the player.
    internal static void StartTankPlay(string map = "TankLand", Action scene = null)
    {
        Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.TankAttack;
        Scene_Play.requestedMapName = map;
        SceneManager.LoadScene("Play");
        // One frame for the Play scene to load before the objects below are added to it.
        Engine.RunFrame();
        GameObject audioSrc = new GameObject("ChrAudioSrc");
        audioSrc.AddComponent<AudioSource>();
        Make<AudioManager>("AudioManager", a => a.prefab_chrAudioSrc = audioSrc);
        GameObject body = new GameObject("Knubles");
        // Kept inactive as a prefab, and both character slots share this body.
        body.SetActive(false);
        body.AddComponent<Animator>();
        new GameObject("Ragdoll").transform.SetParent(body.transform);
        Make<CharactersManager>("CharactersManager", c => c.characters = new[] { body, body });
        Make<WeaponManager>("WeaponManager", w => w.weapons = new Weapon[0]);
        GameObject extra = new GameObject("ExtraItem");
        extra.SetActive(false);
        Fill(extra.AddComponent<UI_ExtrasItem>());
        Make<UI_Extras>("Extras", e => e.prefab_extraItem = extra);
        Make<UI_PauseMenu>("PauseMenu").window.SetActive(false);
        Make<UI_GoldWindow>("GoldWindow").window.SetActive(false);
        Make<UI_Inventory>("Inventory"); Make<UI_Crafting>("Crafting"); Make<UI_Trade>("Trade"); Make<UI_Settings>("Settings");
        Make<UI_PlayerSummary>("PlayerSummary"); Make<UI_GameSummary>("GameSummary"); Make<UI_HUD>("HUD"); Make<UI_Interaction>("Interaction");
        new GameObject("AIManager").AddComponent<AIManager>();
        Ground();
        Make<SpawnPoint>("SpawnRed", p => p.team = AITeam.Reds);
        if (scene != null) scene();
        // One more frame so the scene's systems start with all of these in place.
        Engine.RunFrame();
    }

    // A vehicle as its prefab holds it: handling, four wheel colliders each with its wheel model, the
    // front seat, the two front doors; a tank also has the turret with the gun and its muzzle, and the two tracks.
    internal static Vehicle BuildVehicle(bool tank)
    {
        GameObject go = new GameObject(tank ? "Tank" : "Car");
        // Built inactive so that the Vehicle's startup finds the wheels, seat, doors and turret in
        // place.
        go.SetActive(false);
        Handling h = go.AddComponent<Handling>();
        h.handlingName = tank ? "Tank" : "Car";
        h.mass = 1500; h.drag = 1.5f; h.angularDrag = 2; h.centreOfMass = new Vector3(0, -0.3f, 0);
        h.wheelMass = 25; h.wheelDistance = 0.1f; h.wheelHeightScale = 1.5f; h.wheelWidthScale = 1.2f;
        h.suspensionDistance = 0.2f; h.suspensionSpring = 35000; h.suspensionDamper = 4500; h.suspensionTargetPosition = 0.5f; h.suspensionBias = 0.4f;
        h.maxVelocity = 120; h.gears = 4; h.gearSwitchPoint = 1; h.driveForce = 30; h.driveBias = 0.25f;
        h.brakeForce = 0.8f; h.brakeBias = 0.6f; h.steeringLock = 35; h.steerForce = 50; h.tractionMultiplier = 1; h.tractionLoss = 0.8f; h.tractionBias = 0.5f;
        TankDef td = go.AddComponent<TankDef>();
        td.mat_working = new Material((Shader)null) { name = "working" };
        td.mat_damaged = new Material((Shader)null) { name = "damaged" };
        Vehicle v = go.AddComponent<Vehicle>();
        // The mesh is 0.8 high. With wheelHeightScale 1.5 the collider radius becomes 0.4 * 1.5 =
        // 0.6, as checked below.
        Mesh wheelMesh = new Mesh { vertices = new[] { new Vector3(0, -0.4f, 0), new Vector3(0, 0.4f, 0) } };
        foreach (WheelAlignment a in new[] { WheelAlignment.LeftFront, WheelAlignment.RightFront, WheelAlignment.LeftRear, WheelAlignment.RightRear })
        {
            // Left wheels sit at x -1 and front wheels at z 1.5; the others are mirrored.
            float x = (a & WheelAlignment.Left) != 0 ? -1 : 1, z = (a & WheelAlignment.Front) != 0 ? 1.5f : -1.5f;
            GameObject col = Child(go, "wheel_" + a, new Vector3(x, 0.4f, z));
            col.AddComponent<WheelCollider>();
            Child(col, "wheel_" + a + "_model", Vector3.zero).AddComponent<MeshFilter>().sharedMesh = wheelMesh;
        }
        // The dummy is at x 0.4, and the driver sits at the mirrored x -0.4.
        v.ped_frontseat = Child(go, "ped_frontseat", new Vector3(0.4f, 0.9f, 0.2f)).transform;
        foreach (string d in new[] { "door_lf", "door_rf" })
            v.components.Add(new VehicleComponent { name = d, type = VehicleComponentType.Door, ok = Child(go, d + "_ok", new Vector3(d == "door_lf" ? -1 : 1, 0.8f, 0.3f)) });
        if (tank)
        {
            v.turret = Child(go, "turret", new Vector3(0, 1.5f, 0)).transform;
            v.gun = Child(v.turret.gameObject, "gun", new Vector3(0, 0.3f, 1)).transform;
            v.tag_muzzle = Child(v.gun.gameObject, "tag_muzzle", new Vector3(0, 0, 2)).transform;
            foreach (string c in new[] { "left_chain", "right_chain" })
            {
                GameObject chain = Child(go, c, Vector3.zero);
                Child(chain, c + "_link0", Vector3.zero);
                Child(chain, c + "_link1", Vector3.zero);
            }
            // The hull carries the material that damage swaps and repair restores, as the hull
            // checks below expect.
            GameObject hull = Child(go, "hull", Vector3.zero);
            hull.layer = LayerMask.NameToLayer("Vehicle");
            hull.AddComponent<MeshRenderer>().sharedMaterial = td.mat_working;
            hull.AddComponent<BoxCollider>().size = new Vector3(3, 2, 5);
        }
        go.SetActive(true);
        return v;
    }

    // flat ground, its top at height 0
    internal static void Ground()
    {
        BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.size = new Vector3(1000, 2, 1000);
        // The box is 2 high and centred at -1, so its top is at 0.
        ground.transform.position = new Vector3(0, -1, 0);
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPos)
    {
        GameObject c = new GameObject(name);
        // worldPositionStays false, so localPos is taken relative to the parent.
        c.transform.SetParent(parent.transform, false);
        c.transform.localPosition = localPos;
        return c;
    }

    static WheelCollider Wheel(Vehicle v, WheelAlignment a) { return v.wheels.Find(w => w.alignment == a).collider; }

    // A vehicle of the map with its left front door just ahead of where the player stands; he presses Use.
    internal static Vehicle Enter(bool tank)
    {
        Vehicle v = BuildVehicle(tank);
        // This puts the left front door, at local (-1, 0.8, 0.3), at about x 0.9, z 1.8.
        v.transform.position = new Vector3(1.9f, 0, 1.5f);
        Engine.RunFrames(20);
        ItemTests.Press(KeyCode.Tab);
        Assert.Same(v, PlayerCharacter.Singleton.ch.currentVehicle);
        return v;
    }

    [Fact]
    public void PlayerWalksToTheVehicleUsesItDrivesItAndGetsOutByTheDoor()
    {
        StartTankPlay();
        Vehicle car = BuildVehicle(false);
        car.transform.position = new Vector3(1.9f, 0, 8);
        Character ch = PlayerCharacter.Singleton.ch;
        UI_Interaction hint = System_Interaction.singleton.ui_interaction;
        Input.PressKey(KeyCode.W);
        // Walk for at most 300 frames, stopping as soon as the hint shows.
        for (int i = 0; i < 300 && !hint.hintBox.activeSelf; i++) Engine.RunFrame();
        Input.ReleaseKey(KeyCode.W);
        Assert.Equal("TO ENTER", hint.txt_hint.text);
        Assert.InRange(ch.transform.position.z, 4, 6.5f); // the door is within reach
        float ground = ch.transform.position.y;

        ItemTests.Press(KeyCode.Tab);
        Assert.Same(ch, car.owner);
        Assert.Same(car.transform, ch.transform.parent);
        Assert.Equal(new Vector3(-0.4f, 0.9f - 0.569f, 0.2f), ch.transform.localPosition); // the left seat mirrors the seat dummy
        Assert.False(ch.GetComponent<CharacterController>().enabled);
        Assert.False(hint.hintBox.activeSelf);

        Input.PressKey(KeyCode.W);
        Engine.RunFrames(60);
        Assert.Equal(3000 * 0.75f, Wheel(car, WheelAlignment.LeftRear).motorTorque, 2); // first gear, the rear's share
        // At 6.7 m/s² for one second the car covers 0.5 * 6.7 * 1² = 3.35 m, inside the 2 to 4 m
        // range.
        Assert.InRange(car.transform.position.z, 8 + 2, 8 + 4); // a second of 6.7 m/s²
        Assert.Equal(car.transform.position.z + 0.2f, ch.transform.position.z, 3); // the driver goes along

        ItemTests.Press(KeyCode.Space); // the handbrake, which is the jump key
        Input.PressKey(KeyCode.X); // the "ExitVehicle" key, with W still held
        Engine.RunFrame();
        Input.ReleaseKey(KeyCode.X);
        // The exit point is 0.9 m to the left of the door dummy, and positions are compared as
        // text, so only to the printed precision.
        Vector3 door = car.transform.Find("door_lf_ok").position - car.transform.right * 0.9f;
        Assert.Null(ch.currentVehicle);
        Assert.Null(car.owner);
        Assert.Null(ch.transform.parent);
        Assert.Equal(door.ToString(), ch.transform.position.ToString()); // beside the left front door
        Assert.True(ch.GetComponent<CharacterController>().enabled);
        Input.ReleaseKey(KeyCode.W);
        Engine.RunFrames(60);
        Assert.Equal(ground, ch.transform.position.y, 2); // out on foot, no jump
        Assert.Equal(0, Wheel(car, WheelAlignment.LeftRear).motorTorque); // no one drives it: it rolls to a stop
        Assert.Equal(Vector3.zero, car.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void VehicleDrivesFromItsHandlingWithinTopSpeedAndGears()
    {
        StartTankPlay();
        Vehicle car = Enter(false);
        Rigidbody rb = car.GetComponent<Rigidbody>();
        Assert.Equal(1500, rb.mass);
        Assert.Equal(0.4f * 1.5f, Wheel(car, WheelAlignment.LeftFront).radius, 4);
        // Target position 0.5 scaled by the suspension bias: 0.5 * 0.6 = 0.3 at the front and 0.5
        // * 0.4 = 0.2 at the rear.
        Assert.Equal(0.5f * 0.6f, Wheel(car, WheelAlignment.LeftFront).suspensionSpring.targetPosition, 4); // front: 1 - bias
        Assert.Equal(0.5f * 0.4f, Wheel(car, WheelAlignment.LeftRear).suspensionSpring.targetPosition, 4);

        // throttle from a standstill: first gear, the drive force split by the drive bias
        Input.PressKey(KeyCode.W);
        Engine.RunFrames(2);
        // Drive bias 0.25 gives the front wheels 25 % of the 3000 and the rear wheels 75 %.
        Assert.Equal(3000 * 0.75f, Wheel(car, WheelAlignment.LeftRear).motorTorque, 2);
        Assert.Equal(3000 * 0.25f, Wheel(car, WheelAlignment.RightFront).motorTorque, 2);
        Assert.Equal(0, Wheel(car, WheelAlignment.LeftRear).brakeTorque);

        // at 70 km/h (gears of 30 km/h): third gear, a third of the power
        rb.velocity = car.transform.forward * (70 / 3.6f);
        Engine.RunFrame();
        Assert.Equal(1000 * 0.75f, Wheel(car, WheelAlignment.LeftRear).motorTorque, 2);

        // never above the handling's top speed (but for the frame's push of fourth gear)
        rb.velocity = car.transform.forward * (200 / 3.6f);
        Engine.RunFrame();
        // The cap is 120 / 3.6 = 33.3 m/s.
        Assert.InRange(rb.velocity.magnitude, 120 / 3.6f, 120 / 3.6f + 0.03f);

        // the handbrake (jump) holds the rear wheels, and the engine lets go
        Input.PressKey(KeyCode.Space);
        Engine.RunFrames(2);
        Input.ReleaseKey(KeyCode.Space);
        Assert.Equal(10000, Wheel(car, WheelAlignment.LeftRear).brakeTorque);
        Assert.Equal(0, Wheel(car, WheelAlignment.LeftRear).motorTorque);

        // steering: the front wheels turn toward the steering lock, the inner one less
        Input.ReleaseKey(KeyCode.W);
        Input.PressKey(KeyCode.D);
        Engine.RunFrame();
        // The car is stopped after one frame of steering; the 90 frames that follow let the wheels
        // reach the lock.
        rb.velocity = Vector3.zero;
        Engine.RunFrames(90);
        Assert.Equal(35f, Wheel(car, WheelAlignment.RightFront).steerAngle, 0);
        // The inner, left wheel turns 0.6 of the 35 degree lock, about 21 degrees.
        Assert.Equal(35f * 0.6f, Wheel(car, WheelAlignment.LeftFront).steerAngle, 0);
        Assert.Equal(0, Wheel(car, WheelAlignment.LeftRear).steerAngle);
        Input.ReleaseKey(KeyCode.D);

        // backward input while rolling forward brakes, with the brake bias, and the engine lets go
        Input.PressKey(KeyCode.S);
        Engine.RunFrame();
        rb.velocity = car.transform.forward * 10;
        Engine.RunFrame();
        // brakeForce 0.8 * 20000 = 16000, split by brake bias 0.6: 9600 at the front and 6400 at
        // the rear.
        Assert.Equal(0.6f * 0.8f * 20000, Wheel(car, WheelAlignment.LeftFront).brakeTorque, 1);
        Assert.Equal(0.4f * 0.8f * 20000, Wheel(car, WheelAlignment.LeftRear).brakeTorque, 1);
        Assert.Equal(0, Wheel(car, WheelAlignment.LeftRear).motorTorque);

        // no pedal: the rolling brake
        Input.ReleaseKey(KeyCode.S);
        Engine.RunFrames(2);
        Assert.Equal(2000, Wheel(car, WheelAlignment.LeftRear).brakeTorque);
    }

    [Fact]
    public void TankTurnsOnTheSpotAndBothTracksRoll()
    {
        StartTankPlay();
        Vehicle tank = Enter(true);
        Input.PressKey(KeyCode.D);
        Engine.RunFrames(31);
        Assert.Equal(30f, tank.transform.eulerAngles.y, 1); // half a degree a rear wheel a step
        Quaternion left = tank.transform.Find("left_chain").GetChild(0).localRotation;
        Assert.NotEqual(Quaternion.identity, left);
        // A link of each track turned by the same rotation, so both tracks roll alike.
        Assert.Equal(left, tank.transform.Find("right_chain").GetChild(1).localRotation);
    }

    [Fact]
    public void TankTurretAndGunFollowThePlayersAimAndFireRockets()
    {
        StartTankPlay();
        Vehicle tank = Enter(true);
        PlayerCharacter pc = PlayerCharacter.Singleton;
        Assert.Same(tank.turret, pc.transform.parent);

        // the player looks 90 degrees right and 30 up, at a hill
        typeof(PlayerCharacter).GetMethod("setRotY", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pc, new object[] { 270f });
        typeof(PlayerCharacter).GetMethod("setRotX", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pc, new object[] { -30f });
        BoxCollider hill = new GameObject("Hill").AddComponent<BoxCollider>();
        hill.transform.position = new Vector3(60, 25, 3);
        hill.size = new Vector3(10, 60, 10);
        Engine.RunFrames(60);
        Assert.Equal(30f, tank.turret.localEulerAngles.y, 1f); // 30 degrees a second
        // 200 frames at 30 degrees a second is more than the 180 frames needed to reach 90
        // degrees.
        Engine.RunFrames(140);
        Assert.Equal(90f, tank.turret.localEulerAngles.y, 0);
        Assert.True(tank.tag_muzzle.forward.y > 0.3f); // the gun rose toward the aim point...
        // localEulerAngles.x comes back in 0 to 360, so an elevation of -25 reads 335.
        Assert.Equal(-25f, tank.gun.localEulerAngles.x - 360f, 0); // ...as far as it goes

        System_InputAction.UpdateCustomInput(CustomInputCode.Touch_buttonShoot, 1); // "Fire", held
        // 70 frames is just over a second, room for two shots at one a second.
        Engine.RunFrames(70);
        System_InputAction.UpdateCustomInput(CustomInputCode.Touch_buttonShoot, 0);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Rocket>().Length); // one a second
    }

    [Fact]
    public void DamageWrecksTheTankAndPutsTheDriverOutTheExtrasRepairIt()
    {
        PlayerPrefs.SetInt("gametimestamp", 50); // the gold
        StartTankPlay();
        CharacterTests.Extra("repair_tank").Clicked(); // no tank used yet: nothing to repair, no gold taken
        Assert.Equal(50, System_Gold.GetGold());

        Vehicle tank = Enter(true);
        Character ch = PlayerCharacter.Singleton.ch;
        // The enemy owns the rocket and is on the other team.
        Character enemy = CharactersManager.instance.spawnCharacter(CharacterType.Knubles, new Vector3(1.9f, 2, 30), false).GetComponent<Character>();
        enemy.team = AITeam.Blues;
        Rocket rocket = new GameObject("Rocket").AddComponent<Rocket>(); // as the enemy's bazooka fires it
        rocket.myFX = new GameObject("RocketFX");
        rocket.speed = 40;
        rocket.owner = enemy;
        // At 40 m/s the rocket covers 20 m in 30 frames and reaches z 3, past the hull front at
        // 1.5 + 2.5 = 4.
        rocket.transform.position = new Vector3(1.9f, 0.5f, 23);
        rocket.transform.forward = Vector3.back;
        Engine.RunFrames(30);
        Assert.InRange(tank.curHealth, 1, Vehicle.TANK_HEALTH - 1); // the blast hurts the tank, not its driver
        Assert.Equal(100, ch.health);
        int hp = tank.curHealth;
        Assert.False(ch.applyDamage_offline(enemy, 50, ItemType.WP_Ak47)); // bullets hurt neither
        Assert.Equal(hp, tank.curHealth);
        Assert.Equal(100, ch.health);

        tank.transform.position = new Vector3(0, -150, 0); // fell off the world
        // A few frames for the fall to be noticed.
        Engine.RunFrames(3);
        Assert.Equal(0, tank.curHealth);
        Assert.Same(tank, ch.currentVehicle); // the wreck burns for a while...
        Engine.RunFrames(180);
        Assert.Null(ch.currentVehicle); // ...then throws the driver out
        Assert.Equal("damaged", tank.transform.Find("hull").GetComponent<MeshRenderer>().sharedMaterial.name);

        CharacterTests.Extra("repair_tank").Clicked();
        // The repair costs 10 gold: 50 becomes 40.
        Assert.Equal(40, System_Gold.GetGold());
        Assert.Equal(Vehicle.TANK_HEALTH, tank.curHealth);
        Assert.Equal("working", tank.transform.Find("hull").GetComponent<MeshRenderer>().sharedMaterial.name);
    }

    [Fact]
    public void RepairWhileTheWreckBurnsKeepsTheDriverIn()
    {
        PlayerPrefs.SetInt("gametimestamp", 50);
        StartTankPlay();
        Vehicle tank = Enter(true);
        Character ch = PlayerCharacter.Singleton.ch;
        tank.transform.position = new Vector3(0, -150, 0);
        Engine.RunFrames(3);
        // The tank is brought back and repaired while the wreck still burns, before the 180 frames
        // after which the driver would be thrown out.
        tank.transform.position = Vector3.zero;
        CharacterTests.Extra("repair_tank").Clicked();
        Engine.RunFrames(180);
        Assert.Contains("Player fixed tank during explosion!", log);
        Assert.Same(tank, ch.currentVehicle);
        Assert.Equal("working", tank.transform.Find("hull").GetComponent<MeshRenderer>().sharedMaterial.name);
    }
}
