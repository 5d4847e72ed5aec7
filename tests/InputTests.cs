/*
 * Tests the input path from raw keys, touches, pointer events, custom input values and a
 * game-controller plugin, through System_InputAction's named actions, to the player's input state.
 * Most tests start the hand-built play scene from HudTests and, after a few frames, read
 * PlayerCharacter.inp, System_InputController.lookX or System_InputAction.customInputs. One test
 * loads System_InputAction alone and records what a listener hears. Touches set on Input take
 * effect on the next Engine.RunFrame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class InputTests : GameTest
{
    /// <summary>
    /// The sixteen action names whose keyboard binds must not share a key.
    /// </summary>
    static readonly string[] gameActions = { "Fire", "Aim", "Reload", "ToggleCrouch", "Jump", "Sprint", "Inventory", "Crafting", "PauseMenu", "lWeapon", "rWeapon", "ThrowThrowable", "UseConsumable", "ExitVehicle", "OpenExtras", "Use" };

    class Listener : IActionInputListener
    {
        public readonly List<string> heard = new List<string>();
        /// <summary>
        /// Each event is recorded as name, type and value, for example "Test OnDown 1".
        /// </summary>
        public void OnInputAction(TypeActionInput type, string name, float value) { heard.Add(name + " " + type + " " + value); }
    }

    /// <summary>
    /// Replaces all touches with one finger, id 0, at (x, y) and moved dx sideways, then runs a
    /// frame.
    /// </summary>
    static void Touch(TouchPhase phase, float x, float y, float dx = 0f)
    {
        Input.touches = new[] { new Touch { fingerId = 0, phase = phase, position = new Vector2(x, y), deltaPosition = new Vector2(dx, 0f) } };
        Engine.RunFrame();
    }

    /// <summary>
    /// A pointer event at a screen position, for the touch buttons and the joystick.
    /// </summary>
    static PointerEventData Pointer(float x, float y) { return new PointerEventData(EventSystem.current) { position = new Vector2(x, y) }; }

    [Fact]
    public void KeysMoveThePlayerAndDriveItsActionsUntilAWindowBlocksThem()
    {
        PlayScene.Start();
        PlayerCharacter pc = PlayerCharacter.Singleton;
        Input.PressKey(KeyCode.W); Input.PressKey(KeyCode.A);
        Engine.RunFrames(2);
        // After two frames, W and A read as full forward and full left.
        Assert.Equal(1f, pc.inp.forwardMove);
        Assert.Equal(-1f, pc.inp.sideMove);
        Input.ReleaseKey(KeyCode.W); Input.ReleaseKey(KeyCode.A);

        PlayScene.Tap(KeyCode.C);
        Assert.True(pc.ch.bCrouch);
        // Sprinting with Left Shift stands the character up out of the crouch.
        Input.PressKey(KeyCode.LeftShift); Engine.RunFrame();
        Assert.True(pc.inp.bSprint);
        Assert.False(pc.ch.bCrouch);
        Input.ReleaseKey(KeyCode.LeftShift); Engine.RunFrame();
        Assert.False(pc.inp.bSprint);
        PlayScene.Tap(KeyCode.F); // a consumable, from an empty slot
        // F uses the consumable slot; with nothing in it, the first notification says so.
        Assert.Equal("YOUR EQUIPMENT CONSUMABLE SLOT IS EMPTY!", System_HUD.singleton.ui_fastNotifications.transform.GetChild(0).GetComponent<UI_FastNotif>().leftText.text);

        PlayScene.Tap(KeyCode.H); // the extras window
        Assert.True(System_UIItems.singleton.ui_extras.isVisible);
        // The extras window stops the game (gameSpeed 0), and while it is open C no longer toggles
        // the crouch.
        Assert.Equal(0f, System_Main.gameSpeed);
        PlayScene.Tap(KeyCode.C);
        Assert.False(pc.ch.bCrouch);
        System_UIItems.singleton.ui_extras.Hide();

        PlayScene.Tap(KeyCode.Escape);
        Assert.True(System_PauseMenu.singleton.ui_pauseMenu.isVisible);
        PlayScene.Tap(KeyCode.Escape);
        Assert.False(System_PauseMenu.singleton.ui_pauseMenu.isVisible);
        // Closing the pause menu sets gameSpeed back to 1.
        Assert.Equal(1f, System_Main.gameSpeed);
    }

    [Fact]
    public void EveryActionHasAKeyOfItsOwn()
    {
        PlayScene.Start();
        HashSet<string> keys = new HashSet<string>();
        foreach (string name in gameActions)
        {
            InputBind key = System_InputAction.singleton.GetAction(name).GetBind("key"); // none for the mouse buttons on mobile
            // A duplicate key makes HashSet.Add return false, and the failure message names the
            // action.
            if (key != null) Assert.True(keys.Add(key.GetInputName()), name);
        }
    }

    [Fact]
    public void AnActionGoesDownOnceForAllItsBindsAveragesThemAndABadBindReadsNothing()
    {
        Core.Start(new GameObject("Scene_Test"));
        Core.LoadSystem(typeof(System_InputAction));
        Listener listener = new Listener();
        System_InputAction.singleton.RegisterListener(listener);
        // The test action is read from two binds: key U, and pad button B scaled by 0.5. The "Bad"
        // action binds a key name that doesn't exist.
        InputAction test = System_InputAction.singleton.RegisterAction("Test");
        System_InputAction.singleton.AddBind(test, "key", "U", InputType.UnityKey);
        System_InputAction.singleton.AddBind(test, "pad", "MFi_buttonB", InputType.CustomInput, 0.5f);
        System_InputAction.singleton.AddBind(System_InputAction.singleton.RegisterAction("Bad"), "key", "NoSuchKey", InputType.UnityKey);
        InputAction turn = System_InputAction.singleton.RegisterAction("Turn");
        // The "Turn" axis bind scales Mouse X by 2, so the axis value 0.25 reads as 0.5.
        System_InputAction.singleton.AddBind(turn, "axis", "Mouse X", InputType.UnityAxis, 2f);
        Input.SetAxis("Mouse X", 0.25f);

        Input.PressKey(KeyCode.U); Engine.RunFrame();
        System_InputAction.UpdateCustomInput(CustomInputCode.MFi_buttonB, 1f);
        System_InputAction.UpdateCustomInput(CustomInputCode.Touch_leftScreen_X, 1f); // input code 0
        Engine.RunFrame();
        Input.ReleaseKey(KeyCode.U); Engine.RunFrame();
        System_InputAction.UpdateCustomInput(CustomInputCode.MFi_buttonB, 0f); Engine.RunFrame();
        Engine.RunFrame();

        Assert.Equal(0.5f, turn.value);
        // Turn's events are dropped so that only Test's remain to compare.
        listener.heard.RemoveAll(h => h.StartsWith("Turn"));
        // The action goes down once even though two binds press it. While U reads 1 and B reads 1
        // × 0.5, the held value is their mean, 0.75; it is 0.5 from B alone, and the action goes
        // up once both are let go. Neither the Bad bind nor the input with code 0 adds an event.
        Assert.Equal(new List<string> { "Test OnDown 1", "Test Hold 1", "Test Hold 0.75", "Test Hold 0.5", "Test OnUp 0" }, listener.heard);
    }

    [Fact]
    public void SwipesJoystickAndTouchButtonsLookMoveAndPressForThePlayer()
    {
        PlayScene.Start(); // the default control mode: look by swiping the screen, move by the left joystick
        PlayerCharacter pc = PlayerCharacter.Singleton;
        // The screen panel, the left joystick and two touch buttons are built after the scene,
        // alongside the HUD.
        Input_Screen screen = PlayScene.Build<Input_Screen>("ScreenInput");
        RaftJoystick stick = PlayScene.Build<RaftJoystick>("JoystickLeft", j => { j.AxisXCode = CustomInputCode.Touch_joystick1_X; j.AxisYCode = CustomInputCode.Touch_joystick1_Y; });
        // The joystick pad is 200 px square and centred at (200, 200).
        stick.imgBg.transform.position = new Vector3(200f, 200f, 0f);
        stick.imgBg.rectTransform.sizeDelta = new Vector2(200f, 200f);
        TouchButton crouch = PlayScene.Build<TouchButton>("Crouch", b => { b.keyInputCode = CustomInputCode.Touch_buttonToggleCrouch; b.transform.SetParent(System_HUD.singleton.uiHud.hidables[0].transform); }); // on a part of the HUD that a window hides
        // supportMouseLook is set on the fire button; bAllowScreenInput is checked below while the
        // button is held.
        SimplyTouchButton fire = PlayScene.Build<SimplyTouchButton>("Fire", b => { b.keyInputCode = CustomInputCode.Touch_buttonShoot; b.supportMouseLook = true; });
        Engine.RunFrame(); // no finger on the screen yet

        float yaw = pc.getCamYaw();
        // OnDown marks a finger on the screen panel before the touches arrive.
        screen.OnDown(); // the screen panel's pointer-down
        Touch(TouchPhase.Began, 900f, 300f);
        Touch(TouchPhase.Moved, 910f, 300f, 10f);
        Engine.RunFrame();
        Assert.Equal(10f * 2f * 0.25f, System_InputController.lookX.value); // base screen sensitivity 2, settings' 0.25
        Touch(TouchPhase.Ended, 910f, 300f);
        screen.OnUp();
        Input.touches = new Touch[0];
        Engine.RunFrames(2);
        Assert.Equal(0f, System_InputController.lookX.value);
        // Once the finger lifts, the look input drops to 0, and the yaw that the swipe added
        // remains.
        Assert.True(pc.getCamYaw() > yaw);

        stick.OnPointerDown(Pointer(290f, 200f)); // right at the edge of the pad
        Engine.RunFrames(2);
        // From this pointer, the joystick reads full right.
        Assert.Equal(1f, pc.inp.sideMove);
        stick.OnPointerUp(Pointer(290f, 200f));
        Engine.RunFrames(2);
        Assert.Equal(0f, pc.inp.sideMove);

        // Crouch is a toggle: one press and release crouches, the next one stands.
        crouch.OnPointerDown(Pointer(0f, 0f)); Engine.RunFrame();
        crouch.OnPointerUp(Pointer(0f, 0f)); Engine.RunFrame();
        Assert.True(pc.ch.bCrouch);
        RuntimePlatform host = Application.platform;
        try
        {
            Application.platform = RuntimePlatform.Android; // the button reads its finger's pressure
            Input.touches = new[] { new Touch { fingerId = 1, phase = TouchPhase.Began, pressure = 0.8f } }; // a second finger, alone now
            crouch.OnPointerDown(new PointerEventData(EventSystem.current) { pointerId = 1 }); Engine.RunFrame();
            // On Android the button stores the finger's pressure, 0.8, as its input value instead
            // of 1.
            Assert.Equal(0.8f, System_InputAction.customInputs[(int)CustomInputCode.Touch_buttonToggleCrouch]);
            crouch.OnPointerUp(new PointerEventData(EventSystem.current) { pointerId = 1 }); Engine.RunFrame();
            Assert.False(pc.ch.bCrouch);
        }
        finally { Application.platform = host; Input.touches = new Touch[0]; }
        fire.OnPointerDown(Pointer(0f, 0f)); Engine.RunFrame();
        Assert.True(pc.inp.bAttack);
        Assert.True(screen.bAllowScreenInput());
        fire.OnPointerUp(Pointer(0f, 0f)); Engine.RunFrame();
        Assert.False(pc.inp.bAttack);

        Input.touches = new[] { new Touch { fingerId = 2, phase = TouchPhase.Moved } }; // a finger holds the button
        crouch.OnPointerDown(new PointerEventData(EventSystem.current) { pointerId = 2 }); Engine.RunFrame();
        PlayScene.Tap(KeyCode.Escape); PlayScene.Tap(KeyCode.Escape); // the pause menu hides the button a while
        // The pause menu was opened and closed while the finger stayed down, and the button still
        // reads 1.
        Assert.Equal(1f, System_InputAction.customInputs[(int)CustomInputCode.Touch_buttonToggleCrouch]);
        PlayScene.Tap(KeyCode.Escape);
        Input.touches = new Touch[0]; // the finger lifts off the hidden button: no pointer-up comes
        PlayScene.Tap(KeyCode.Escape);
        // When the button shows again with no finger on it, its input is released to 0.
        Assert.Equal(0f, System_InputAction.customInputs[(int)CustomInputCode.Touch_buttonToggleCrouch]);
    }

    [Fact]
    public void ControlModeAndSensitivityRebindLookAndMoveAndShowTheirJoysticks()
    {
        PlayScene.Start();
        UI_HUD hud = System_HUD.singleton.uiHud;
        PlayerCharacter pc = PlayerCharacter.Singleton;
        Assert.True(hud.joystickPadLeft.activeSelf); // mode 1
        Input_Screen screen = PlayScene.Build<Input_Screen>("ScreenInput");
        Engine.RunFrame(); // no finger on the screen yet
        screen.OnDown();

        System_Settings.singleton.SetControllingMode(0); // both halves of the screen
        // Sensitivity 0.5 scales the look below.
        System_Settings.singleton.SetSenivity(0.5f);
        Assert.False(hud.joystickPadLeft.activeSelf || hud.joystickArrowsLeft.activeSelf || hud.joystickPadRight.activeSelf);
        // A finger on the left half drives movement as a joystick, not the look.
        Touch(TouchPhase.Began, 100f, 300f);
        Touch(TouchPhase.Moved, 150f, 300f, 50f);
        Engine.RunFrame();
        Assert.Equal(0.5f, pc.inp.sideMove); // half the stick's reach
        Assert.Equal(0f, System_InputController.lookX.value);
        Input.touches = new Touch[0];
        // A finger on the right half turns the view instead of moving the player.
        Touch(TouchPhase.Began, 900f, 300f);
        Touch(TouchPhase.Moved, 904f, 300f, 4f);
        Engine.RunFrame();
        Assert.Equal(4f, System_InputController.lookX.value); // 4 * 2 * 0.5

        System_Settings.singleton.SetControllingMode(2);
        // Mode 2 shows the arrow pad on the left.
        Assert.True(hud.joystickArrowsLeft.activeSelf);
        ArrayController arrows = PlayScene.Build<ArrayController>("Arrows", a => { a.AxisXCode = CustomInputCode.Touch_joystick2_X; a.AxisYCode = CustomInputCode.Touch_joystick2_Y; });
        // The up arrow drives the pad's Y code, which reads as full forward.
        arrows.Array_Up_Down();
        Engine.RunFrames(2);
        Assert.Equal(1f, pc.inp.forwardMove);
    }

    [Fact]
    public void AnApplePadsSticksAndTriggersMoveAndFireThePlayer()
    {
        PlayScene.Start();
        // The controller kit is loaded as part of the play scene.
        Assert.True(Core.IsSystemLoaded(typeof(AppleGameControllerKit)));
        PlayerCharacter pc = PlayerCharacter.Singleton;
        // The plugin values are set before any controller is connected.
        GameControllerPlugin.values[(int)AppleGameControllerKit.GameControllerInput.leftThumbstickAxisX] = -0.5f;
        GameControllerPlugin.values[(int)AppleGameControllerKit.GameControllerInput.rightTrigger] = 1f;
        RuntimePlatform host = Application.platform;
        try
        {
            Application.platform = RuntimePlatform.IPhonePlayer;
            Engine.RunFrames(2);
            Assert.Equal(0, AppleGameControllerKit.GetConnectedGameControllerCount());
            Assert.Equal((0f, false), (pc.inp.sideMove, pc.inp.bAttack)); // no pad: every input reads 0

            // With one connected controller, the kit passes the plugin's values on as custom
            // inputs.
            GameControllerPlugin.connectedControllers = 1;
            Engine.RunFrames(2);
            Assert.Equal(1, AppleGameControllerKit.GetConnectedGameControllerCount());
            Assert.Equal(-0.5f, pc.inp.sideMove); // the left stick moves...
            Assert.True(pc.inp.bAttack); // ...the right trigger fires

            Application.platform = RuntimePlatform.Android; // the kit reads the pad on Apple devices only
            System_InputAction.UpdateCustomInput(CustomInputCode.MFi_leftThumbstickAxisX, 0f);
            Engine.RunFrame();
            // Once the input is set to 0 on Android, it stays 0, although the plugin still reports
            // -0.5.
            Assert.Equal(0f, System_InputAction.customInputs[(int)CustomInputCode.MFi_leftThumbstickAxisX]);
        }
        finally { Application.platform = host; }
    }
}
