/*
 * Builds the play scene in code and tests the HUD against it. PlayScene.Start sets the menu's
 * prefs and loads "Play". It then creates each manager and window with Build, which wires every
 * unset engine-typed public field to a new child object before activating. A few frames later the
 * systems are ready and the free-gun dialog is up. The HudTests then drive the player through a
 * pickup, a shot, damage, death and windows, and read back the HUD's texts, images and visibility.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The play scene as the program joins it, with in code what the editor's additive scenes hold:
// the HUD, the windows, the managers and the character prefab.
static class PlayScene
{
    /// <summary>
    /// The sprite given to UI_Interaction as its pickup icon, kept so a test can check that the HUD
    /// shows this very sprite.
    /// </summary>
    public static Sprite pickupIcon;

    /// <summary>
    /// opponents becomes the team A opponent count. answerFreeGun false leaves the free-gun dialog
    /// open. ai builds the AIManager even with no opponents.
    /// </summary>
    public static void Start(int opponents = 0, bool answerFreeGun = true, AIGameMode mode = AIGameMode.Deathmatch, bool ai = false)
    {
        Scene_Play.prefs_singleplayer_gamemode_id = AIManager.aiGameMode = mode; // as the menu and AIManager set them
        Scene_Play.requestedMapName = System_Maps.getMapSceneNameForGameModeByIndex(mode, 0);
        Scene_Play.prefs_singleplayer_gamemode_team_id = Scene_Play.prefs_singleplayer_opponents_team_b = 0;
        Scene_Play.prefs_singleplayer_opponents_team_a = opponents;
        Scene_Play.prefs_singleplayer_gamemode_allow_bazookas = 0;
        Scene_Play.prefs_singleplayer_difficulity = (int)Difficulty.Medium;
        System_Inventory.eventHandlers.Clear(); // windows of an earlier test, shown when their scene went away
        SceneManager.LoadScene("Play"); Engine.RunFrame();
        if (opponents > 0 || ai) Build<AIManager>("AIManager");
        Build<AudioManager>("AudioManager", a => a.prefab_chrAudioSrc = new GameObject("ChrAudio", typeof(AudioSource)));
        // The gun is left inactive so it acts as a prefab that never wakes; maxClip 30 is what the
        // HUD later shows as 30/30.
        GameObject gun = new GameObject("AKM"); gun.SetActive(false);
        Weapon akm = gun.AddComponent<Weapon>(); akm.itemType = ItemType.WP_Ak47; akm.maxClip = 30;
        Build<WeaponManager>("WeaponManager", w => w.weapons = new[] { akm });
        // One inactive character prefab, holding an Animator and a "Skeleton" child, is listed
        // twice in the characters array.
        GameObject knuckles = new GameObject("Knuckles", typeof(Animator)); knuckles.SetActive(false);
        new GameObject("Skeleton").transform.SetParent(knuckles.transform);
        Build<CharactersManager>("CharactersManager", m => m.characters = new[] { knuckles, knuckles });
        Build<UI_HUD>("HUD", h => h.img_blood = new GameObject("Blood", typeof(RectTransform), typeof(Image)));
        Build<UI_FastNotifcations>("FastNotifications", n => n.Prefab_NewItem = NotifPrefab());
        Build<UI_FastKillNotifications>("FastKillNotifications", n => n.Prefab_NewItem = NotifPrefab());
        Build<ItemManager>("ItemManager"); Build<UI_ItemIcons>("ItemIcons");
        Build<UI_Inventory>("Inventory"); Build<UI_Trade>("Trade");
        Build<UI_Crafting>("Crafting", c => c.prefab_ItemBox = Build<UI_ItemBox>("ItemBox", b => b.gameObject.AddComponent<CanvasGroup>(), false).gameObject);
        Build<UI_Extras>("Extras", e => e.prefab_extraItem = Build<UI_ExtrasItem>("ExtraItem", null, false).gameObject);
        // The pause-menu and gold windows are hidden right after Build has woken them.
        Build<UI_PauseMenu>("PauseMenu").window.SetActive(false); Build<UI_Settings>("Settings"); Build<UI_GoldWindow>("Gold").window.SetActive(false);
        Build<UI_PlayerSummary>("PlayerSummary"); Build<UI_GameSummary>("GameSummary");
        pickupIcon = new Sprite();
        Build<UI_Interaction>("Interaction", i => i.img_ico_pickup = pickupIcon);
        Engine.RunFrame(); // the additive scenes report loaded: the systems get ready, the player spawns
        Engine.RunFrames(10); // the HUD offers the free gun after 0.1 s
        // Ten frames at 1/60 s come to about 0.167 s, past the 0.1 s wait. With answerFreeGun
        // false the dialog is left showing for the test to handle.
        if (!answerFreeGun) return;
        System_HUD.singleton.uiHud.dialog_freeGun.Response_No();
        Engine.RunFrame(); // the HUD's parts come back with the dialog gone
    }

    // A key pressed for a frame, then let go for a frame.
    public static void Tap(KeyCode key)
    {
        Input.PressKey(key); Engine.RunFrame();
        Input.ReleaseKey(key); Engine.RunFrame();
    }

    static GameObject NotifPrefab()
    {
        // The prefab stays inactive, so its copies are made from a sleeping template. It carries
        // the CanvasGroup whose alpha the fade test reads.
        GameObject p = new GameObject("Notif", typeof(RectTransform), typeof(CanvasGroup)); p.SetActive(false);
        UI_FastNotif n = p.AddComponent<UI_FastNotif>();
        n.cnvsGroup = p.GetComponent<CanvasGroup>();
        // rightText goes on a child because a GameObject can hold only one Graphic, and leftText
        // already takes the root.
        n.leftText = p.AddComponent<Text>(); n.rightText = new GameObject("Right").AddComponent<Text>();
        n.rightText.transform.SetParent(p.transform);
        return p;
    }

    // An object of the editor's scene: made inactive, its unset references wired to new objects,
    // then activated (a prefab stays inactive).
    public static T Build<T>(string name, Action<T> set = null, bool activate = true) where T : Component
    {
        // Every object gets a RectTransform, so UI components and layout find one.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        // The component is added while its object is inactive, so Awake and OnEnable wait until
        // set and Wire have filled its fields.
        T c = go.AddComponent<T>();
        // set runs before Wire. Wire skips fields that already hold a live object or a non-empty
        // array, so the values given by set are kept.
        set?.Invoke(c);
        Wire(c, 0);
        // Activating wakes the component. With activate false it stays a sleeping prefab, as the
        // crafting item box and the extras item do.
        go.SetActive(activate);
        return c;
    }

    static void Wire(Component c, int depth)
    {
        // Only public instance fields are filled; non-public fields keep their defaults.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object cur = f.GetValue(c);
            // A field is left alone when it holds an object that doesn't compare equal to null, or
            // an array with at least one element.
            if (cur is UnityEngine.Object o && o != null || cur is Array a0 && a0.Length > 0) continue;
            Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            // Any other field type, such as strings, numbers or sprites, is skipped.
            if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
            GameObject go = new GameObject(f.Name, typeof(RectTransform));
            go.transform.SetParent(c.transform);
            object v = go;
            // Transform and RectTransform fields get the child's own transform instead of a second
            // component.
            if (t == typeof(Transform) || t == typeof(RectTransform)) v = go.transform;
            else if (t != typeof(GameObject))
            {
                // The type's assembly tells the game's components from the engine's.
                bool game = t.Assembly != typeof(GameObject).Assembly;
                if (game) go.SetActive(false); // the game's own parts wait hidden
                v = go.AddComponent(t);
                // Wire runs at depths 0, 1 and 2. The game components it creates at depth 2 are
                // left unwired, which ends chains of components that refer to one another.
                if (game && depth < 2) Wire((Component)v, depth + 1);
            }
            // An array field receives a one-element array holding the new object.
            if (f.FieldType.IsArray) { Array a = Array.CreateInstance(t, 1); a.SetValue(v, 0); v = a; }
            f.SetValue(c, v);
        }
    }
}

public class HudTests : GameTest
{
    [Fact]
    public void HudShowsTheUseIconThePickedUpGunItsShotAndAHitFromTheRight()
    {
        // The dialog is left open here, so the test can check that it shows before declining it by
        // hand.
        PlayScene.Start(answerFreeGun: false);
        UI_HUD hud = System_HUD.singleton.uiHud;
        Assert.True(hud.dialog_freeGun.IsVisible());
        hud.dialog_freeGun.Response_No();
        Assert.Equal("100%", hud.hp.text);
        // Before any gun is held, the HUD names the fists and shows a dash for ammo.
        Assert.Equal("Fists -", hud.weaponName.text + " " + hud.txt_ammo.text);

        Transform cam = Camera.main.transform, player = PlayerCharacter.Singleton.transform;
        // The forward vector is flattened, so the pickup sits 1.5 units ahead of the player on
        // level ground.
        Vector3 ahead = cam.forward; ahead.y = 0f;
        GameObject pickup = new GameObject("AKM pickup");
        pickup.transform.position = player.position + ahead.normalized * 1.5f;
        pickup.AddComponent<ItemPickup>().itemType = ItemType.WP_Ak47;
        // Twenty frames let the interaction system find the pickup in view and turn on the HUD's
        // use button with the pickup icon.
        Engine.RunFrames(20);
        Assert.True(hud.button_use.gameObject.activeSelf);
        Assert.Same(PlayScene.pickupIcon, hud.img_ico_use.sprite);

        // Tab is the use key. Picking up the AKM hides the use button and shows the crosshair.
        PlayScene.Tap(KeyCode.Tab);
        Engine.RunFrames(60); // the gun is raised
        Assert.Equal("AKM 30/30", hud.weaponName.text + " " + hud.txt_ammo.text);
        Assert.False(hud.button_use.gameObject.activeSelf);
        Assert.True(hud.img_crosshair.activeSelf);

        System_InputAction.UpdateCustomInput(CustomInputCode.Touch_buttonShoot, 1f); // the fire button, one frame
        Engine.RunFrame();
        System_InputAction.UpdateCustomInput(CustomInputCode.Touch_buttonShoot, 0f);
        Engine.RunFrame();
        // One frame of fire spends one round of the 30-round clip.
        Assert.Equal("29/30", hud.txt_ammo.text);

        // A second character, 10 units to the camera's right, used only as the source of the hit.
        Character enemy = CharactersManager.instance.spawnCharacter(CharacterType.Knubles, cam.position + cam.right * 10f, false).GetComponent<Character>();
        PlayerCharacter.Singleton.ch.applyDamage_offline(enemy, 40, ItemType.WP_Bazooka);
        int health = (int)PlayerCharacter.Singleton.ch.health;
        // The bazooka hit of 40 must hurt without killing. Whatever health is left, say 60, must
        // read "60%" and fill the bar to 0.6.
        Assert.InRange(health, 1, 99);
        Assert.Equal(health + "%", hud.hp.text);
        Assert.Equal(health / 100f, hud.hpFracBar.fillAmount, 3);
        // For a hit from the right, the damage indicator sits 100 px right of the screen centre.
        Assert.Equal(new Vector3(Screen.width / 2 + 100, Screen.height / 2, 0f), hud.img_damageIndicator.rectTransform.position); // on the right
    }

    [Fact]
    public void NotificationsShowUpperCaseFadeOutAndTheEleventhTakesTheOldestPlace()
    {
        PlayScene.Start();
        Transform panel = System_HUD.singleton.ui_fastNotifications.transform;
        // A 1 s notification; its text is upper-cased on display.
        System_HUD.singleton.TriggerFastNotifcation("Airdrop is on de wae!", string.Empty, 1f);
        UI_FastNotif first = panel.GetChild(0).GetComponent<UI_FastNotif>();
        Assert.Equal("AIRDROP IS ON DE WAE!", first.leftText.text);
        Engine.RunFrames(30);
        // After 30 frames (0.5 s) of the 1 s, the fade leaves the alpha near half.
        Assert.InRange(first.cnvsGroup.alpha, 0.45f, 0.55f);
        Engine.RunFrames(31);
        // After 61 frames in all (about 1.02 s), the notification is hidden and taken off the
        // panel.
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(0, panel.childCount);

        for (int i = 0; i < 11; i++) System_HUD.singleton.TriggerFastNotifcation("n" + i, string.Empty, 5f);
        // The panel holds at most ten. The eleventh takes the oldest's place, so "N0" is gone and
        // "N1" to "N10" remain in order.
        Assert.Equal(10, panel.childCount);
        Assert.Equal("N1", panel.GetChild(0).GetComponent<UI_FastNotif>().leftText.text);
        Assert.Equal("N10", panel.GetChild(9).GetComponent<UI_FastNotif>().leftText.text);
    }

    [Fact]
    public void PlayersDeathPutsTheKillInTheFeedAndDropsTheAliveCount()
    {
        // One opponent plus the player gives two alive out of two.
        PlayScene.Start(opponents: 1);
        UI_HUD hud = System_HUD.singleton.uiHud;
        Assert.Equal("ALIVE 2\tTOTAL 2", hud.txt_playerCountTitle.text);
        // The enemy is the only character without a PlayerCharacter.
        Character enemy = Character.chars.Find(c => c.myPC == null);

        Character me = PlayerCharacter.Singleton.ch;
        while (me.health > 0) me.applyDamage_offline(enemy, 1000, ItemType.WP_Bazooka); // a first big hit leaves some health
        Assert.Equal("ALIVE 1\tTOTAL 2", hud.txt_playerCountTitle.text);
        Transform feed = System_HUD.singleton.ui_fastKillNotifications.transform;
        // The first line of the kill feed names the killer and the victim in capitals, and the
        // weapon by its upper-cased catalogue name.
        Assert.Equal(enemy.getNickName().ToUpper() + " killed " + me.getNickName().ToUpper() + " with " + System_Items.singleton.GetItemInfo(ItemType.WP_Bazooka).Name.ToUpper(),
            feed.GetChild(0).GetComponent<UI_FastNotif>().leftText.text);
    }

    [Fact]
    public void SpectatorLayoutAndAnOpenWindowEachHideTheirPartsOfTheHud()
    {
        // DefendBeach with ai true builds an AIManager even though no opponents are set.
        PlayScene.Start(mode: AIGameMode.DefendBeach, ai: true);
        UI_HUD hud = System_HUD.singleton.uiHud;
        // The first hidable part and the first spectator-mode part, whose visibility the steps
        // below follow.
        GameObject hidable = hud.hidables[0], playerOnly = hud.specmode_hidables[0].gameObject;

        while (PlayerCharacter.Singleton.ch.health > 0) PlayerCharacter.Singleton.ch.applyDamage_offline(null, 1000, ItemType.Zone); // killed: watching until the respawn
        // A death with no attacker, from the zone, switches to the spectator window and hides the
        // spectator-mode part.
        Assert.True(hud.window_spec.gameObject.activeSelf);
        Assert.False(playerOnly.activeSelf);

        PlayScene.Tap(KeyCode.Escape); // the pause menu
        // The open pause menu hides the hidable part. Closing it brings that part back but not the
        // spectator-mode one.
        Assert.False(hidable.activeSelf);
        PlayScene.Tap(KeyCode.Escape);
        Assert.True(hidable.activeSelf);
        Assert.False(playerOnly.activeSelf); // still spectating

        // Respawning ends spectating at once, within the same call and without running a frame.
        System_MainPlay.respawnPlayer();
        Assert.False(hud.window_spec.gameObject.activeSelf);
        Assert.True(playerOnly.activeSelf);
    }
}
