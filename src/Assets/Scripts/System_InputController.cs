/*
 * Defines the game's named actions and their key, touch and pad binds, and turns action events
 * from System_InputAction into player, inventory and menu calls. Load sets the singleton. OnReady,
 * which needs System_InputAction.singleton already set, registers as a listener, builds the binds
 * and subscribes to settings changes; Unload undoes these steps. Each frame, OnUpdate locks the
 * cursor and runs the game at speed 1 when no panel blocks input, and otherwise frees the cursor,
 * hides HUD parts and stops time. Look and move binds are rebuilt from the control mode and
 * sensitivity settings.
 */
using UnityEngine;

public class System_InputController : ISystem, IActionInputListener, IListener_Settings
{
	public static SystemGroup __group = SystemGroup.Game;

	public static System_InputController singleton;

	/// <summary>
	/// Set in SetupInputs; OnInputAction reads actionMoveY.value to cancel sprinting.
	/// </summary>
	public static InputAction actionMoveX;

	public static InputAction actionMoveY;

	public static InputAction lookX;

	public static InputAction lookY;

	/// <summary>
	/// These base look multipliers are each scaled by the sensitivity setting in
	/// UpdateControllMode.
	/// </summary>
	private float baseMouseLookSensitivity = 1f;

	private float baseScreenLookSensitivity = 2f;

	private float basePadLookSensitivity = 1f;

	public void OnSettingsChanged(string name)
	{
		// Both settings lead to the same rebuild, which re-adds binds under the same names with
		// new sources and multipliers.
		if (name == "controll_mode")
		{
			UpdateControllMode();
		}
		if (name == "sensivity")
		{
			UpdateControllMode();
		}
	}

	public void OnInputAction(TypeActionInput actionInputType, string actionName, float value)
	{
		if (actionInputType == TypeActionInput.OnDown)
		{
			// Pause is handled before the blocking check, so it still toggles while the pause
			// menu, itself a blocking panel, is open.
			if (actionName == "PauseMenu")
			{
				System_PauseMenu.singleton.TogglePuaseMenu();
			}
			// The remaining press actions are ignored while any panel checked in
			// isAnyGUIBlockingInput is visible.
			if (isAnyGUIBlockingInput())
			{
				return;
			}
			if (actionName.CompareTo("ToggleCrouch") == 0)
			{
				PlayerCharacter.Singleton.toggleCrouch();
			}
			if (actionName.CompareTo("UseConsumable") == 0)
			{
				System_Characters.useConsumable();
			}
			if (actionName.CompareTo("ThrowThrowable") == 0)
			{
				PlayerCharacter.Singleton.throwWeapon();
			}
			if (actionName.CompareTo("Aim") == 0)
			{
				PlayerCharacter.Singleton.toggleAim();
			}
			if (actionName.CompareTo("lWeapon") == 0)
			{
				Core.DebugLog("ACTION - lWeapon");
				System_Characters.onPrevWeaponButton();
			}
			if (actionName.CompareTo("rWeapon") == 0)
			{
				Core.DebugLog("ACTION - rWeapon");
				System_Characters.onNextWeaponButton();
			}
			if (actionName.CompareTo("Reload") == 0)
			{
				Core.DebugLog("ACTION - Reload");
				System_Characters.onReloadRequestButton();
			}
			if (actionName.CompareTo("ExitVehicle") == 0)
			{
				PlayerCharacter.Singleton.ch.removeFromVehicle();
			}
			// Starting a sprint clears crouch and both aim flags.
			if (actionName.CompareTo("Sprint") == 0)
			{
				PlayerCharacter.Singleton.inp.bSprint = true;
				if (PlayerCharacter.Singleton.ch.bCrouch)
				{
					PlayerCharacter.Singleton.ch.bCrouch = false;
				}
				PlayerCharacter.Singleton.inp.bAim = false;
				PlayerCharacter.Singleton.inp.bAimScope = false;
			}
			if (actionName.CompareTo("Fire") == 0)
			{
				PlayerCharacter.Singleton.inp.bAttack = true;
			}
			if (actionName.CompareTo("Jump") == 0)
			{
				PlayerCharacter.Singleton.onButtonJump();
			}
			if (actionName.CompareTo("Inventory") == 0)
			{
				System_UIItems.singleton.ShowInventory();
			}
			if (actionName.CompareTo("OpenExtras") == 0)
			{
				System_UIItems.singleton.ShowExtras();
			}
			if (actionName.CompareTo("Crafting") == 0)
			{
				System_UIItems.singleton.ShowCrafting();
			}
			if (actionName.CompareTo("Use") == 0)
			{
				System_Interaction.singleton.TryDoInteraction();
			}
		}
		// Release handling is not gated by the panel check, so letting go of Sprint or Fire clears
		// the flag even while a panel is open.
		if (actionInputType == TypeActionInput.OnUp)
		{
			if (actionName.CompareTo("Sprint") == 0)
			{
				PlayerCharacter.Singleton.inp.bSprint = false;
			}
			if (actionName.CompareTo("Fire") == 0)
			{
				PlayerCharacter.Singleton.inp.bAttack = false;
			}
		}
		// While Sprint is held, moving backwards stops sprinting: holding S gives MoveY -1 through
		// its -1 multipler, so bSprint stays false until MoveY is zero or positive again.
		if (actionInputType == TypeActionInput.Hold && actionName.CompareTo("Sprint") == 0)
		{
			if (actionMoveY.value < 0f)
			{
				PlayerCharacter.Singleton.inp.bSprint = false;
			}
			else
			{
				PlayerCharacter.Singleton.inp.bSprint = true;
			}
		}
	}

	public override void Load()
	{
		singleton = this;
		base.Load();
	}

	public override void OnReady()
	{
		base.OnReady();
		// Registration runs before SetupInputs and relies on System_InputAction.Load having set
		// its singleton.
		System_InputAction.singleton.RegisterListener(this);
		SetupInputs();
		System_Settings.eventHandlers.AddHandler(this);
	}

	public override void Unload()
	{
		base.Unload();
		System_InputAction.singleton.UnregisterListener(this);
		singleton = null;
		System_Settings.eventHandlers.RemoveHandler(this);
	}

	public override void OnUpdate()
	{
		// This branch returns early, so the code below runs only while a panel is open.
		if (!isAnyGUIBlockingInput())
		{
			// The cursor state is written only when it differs from the target.
			if (Cursor.lockState != CursorLockMode.Locked || Cursor.visible)
			{
				Cursor.lockState = CursorLockMode.Locked;
				Cursor.visible = false;
			}
			if (System_HUD.singleton != null && System_HUD.singleton.uiHud.areHidablesHided)
			{
				System_HUD.singleton.uiHud.ShowHUDHidables();
			}
			System_Main.SetGameSpeed(1f);
			return;
		}
		if (Cursor.lockState != CursorLockMode.None || !Cursor.visible)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
		if (System_HUD.singleton != null && !System_HUD.singleton.uiHud.areHidablesHided)
		{
			System_HUD.singleton.uiHud.HideHUDHidables();
		}
		// The player summary panel blocks input but leaves the game at speed 1; every other
		// blocking panel stops time with speed 0.
		if (System_GameSummary.singleton.ui_playerSummary.isVisible)
		{
			System_Main.SetGameSpeed(1f);
		}
		else
		{
			System_Main.SetGameSpeed(0f);
		}
	}

	/// <summary>
	/// The same bind names are used on every call, so AddBind replaces the source and multipler of
	/// existing binds instead of adding more. With sensitivity 1.5, mouse and pad look get 1.5,
	/// screen look gets 2 × 1.5 = 3, and the mode 3 joystick look gets 2 × 1.5 × 5 = 15.
	/// </summary>
	private void UpdateControllMode()
	{
		int controllingMode = System_Settings.singleton.GetControllingMode();
		float senivity = System_Settings.singleton.GetSenivity();
		if (!Core.IsMobile())
		{
			System_InputAction.singleton.AddBind(lookX, "axis1", "Mouse X", InputType.UnityAxis, baseMouseLookSensitivity * senivity);
		}
		if (!Core.IsMobile())
		{
			System_InputAction.singleton.AddBind(lookY, "axis1", "Mouse Y", InputType.UnityAxis, baseMouseLookSensitivity * senivity);
		}
		// D gives MoveX +1 and A, with multipler -1, gives -1; W and S do the same for MoveY. The
		// pad move binds keep the default multipler of 1.
		System_InputAction.singleton.AddBind(actionMoveX, "left_key", "D", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionMoveX, "right_key", "A", InputType.UnityKey, -1f);
		System_InputAction.singleton.AddBind(actionMoveY, "forward_key", "W", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionMoveY, "backward_key", "S", InputType.UnityKey, -1f);
		System_InputAction.singleton.AddBind(actionMoveX, "pad", "MFi_leftThumbstickAxisX", InputType.CustomInput);
		System_InputAction.singleton.AddBind(actionMoveY, "pad", "MFi_leftThumbstickAxisY", InputType.CustomInput);
		System_InputAction.singleton.AddBind(lookX, "pad", "MFi_rightThumbstickAxisX", InputType.CustomInput, basePadLookSensitivity * senivity);
		System_InputAction.singleton.AddBind(lookY, "pad", "MFi_rightThumbstickAxisY", InputType.CustomInput, basePadLookSensitivity * senivity);
		// Mode values other than 0 to 3 add no touch binds for look and move.
		if (Core.IsMobile())
		{
			if (controllingMode == 0)
			{
				// The "axis2" look binds and "axis1" move binds keep the same names in every mode,
				// so switching mode swaps their source in place. On desktop, "axis1" is used on
				// the look actions for the mouse; on mobile it is used on the move actions, so the
				// names never clash within one action.
				System_InputAction.singleton.AddBind(lookX, "axis2", "Touch_rightScreen_X", InputType.CustomInput, baseScreenLookSensitivity * senivity);
				System_InputAction.singleton.AddBind(lookY, "axis2", "Touch_rightScreen_Y", InputType.CustomInput, baseScreenLookSensitivity * senivity);
				System_InputAction.singleton.AddBind(actionMoveX, "axis1", "Touch_leftScreen_X_fixed", InputType.CustomInput);
				System_InputAction.singleton.AddBind(actionMoveY, "axis1", "Touch_leftScreen_Y_fixed", InputType.CustomInput);
			}
			else if (controllingMode == 1)
			{
				System_InputAction.singleton.AddBind(lookX, "axis2", "Touch_fullScreen_X", InputType.CustomInput, baseScreenLookSensitivity * senivity);
				System_InputAction.singleton.AddBind(lookY, "axis2", "Touch_fullScreen_Y", InputType.CustomInput, baseScreenLookSensitivity * senivity);
				System_InputAction.singleton.AddBind(actionMoveX, "axis1", "Touch_joystick1_X", InputType.CustomInput);
				System_InputAction.singleton.AddBind(actionMoveY, "axis1", "Touch_joystick1_Y", InputType.CustomInput);
			}
			else if (controllingMode == 2)
			{
				System_InputAction.singleton.AddBind(lookX, "axis2", "Touch_fullScreen_X", InputType.CustomInput, baseScreenLookSensitivity * senivity);
				System_InputAction.singleton.AddBind(lookY, "axis2", "Touch_fullScreen_Y", InputType.CustomInput, baseScreenLookSensitivity * senivity);
				System_InputAction.singleton.AddBind(actionMoveX, "axis1", "Touch_joystick2_X", InputType.CustomInput);
				System_InputAction.singleton.AddBind(actionMoveY, "axis1", "Touch_joystick2_Y", InputType.CustomInput);
			}
			else if (controllingMode == 3)
			{
				System_InputAction.singleton.AddBind(lookX, "axis2", "Touch_joystick3_X", InputType.CustomInput, baseScreenLookSensitivity * senivity * 5f);
				System_InputAction.singleton.AddBind(lookY, "axis2", "Touch_joystick3_Y", InputType.CustomInput, baseScreenLookSensitivity * senivity * 5f);
				System_InputAction.singleton.AddBind(actionMoveX, "axis1", "Touch_joystick1_X", InputType.CustomInput);
				System_InputAction.singleton.AddBind(actionMoveY, "axis1", "Touch_joystick1_Y", InputType.CustomInput);
			}
		}
	}

	private void SetupInputs()
	{
		// The four axis actions must exist before UpdateControllMode runs, since AddBind logs and
		// returns null for a null action.
		lookX = System_InputAction.singleton.RegisterAction("LookX");
		lookY = System_InputAction.singleton.RegisterAction("LookY");
		actionMoveX = System_InputAction.singleton.RegisterAction("MoveX");
		actionMoveY = System_InputAction.singleton.RegisterAction("MoveY");
		UpdateControllMode();
		InputAction actionFire = System_InputAction.singleton.RegisterAction("Fire");
		// Mouse buttons are bound only off mobile, while the touch and pad binds are added on
		// every platform.
		if (!Core.IsMobile())
		{
			System_InputAction.singleton.AddBind(actionFire, "key", "Mouse0", InputType.UnityKey);
		}
		System_InputAction.singleton.AddBind(actionFire, "touch_button", "Touch_buttonShoot", InputType.CustomInput);
		System_InputAction.singleton.AddBind(actionFire, "pad", "MFi_rightTrigger", InputType.CustomInput);
		InputAction actionAim = System_InputAction.singleton.RegisterAction("Aim");
		if (!Core.IsMobile())
		{
			System_InputAction.singleton.AddBind(actionAim, "key", "Mouse1", InputType.UnityKey);
		}
		System_InputAction.singleton.AddBind(actionAim, "touch_button", "Touch_buttonToggleAim", InputType.CustomInput);
		System_InputAction.singleton.AddBind(actionAim, "pad", "MFi_leftTrigger", InputType.CustomInput);
		InputAction actionReload = System_InputAction.singleton.RegisterAction("Reload");
		System_InputAction.singleton.AddBind(actionReload, "key", "R", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionReload, "touch_button", "Touch_buttonReload", InputType.CustomInput);
		System_InputAction.singleton.AddBind(actionReload, "pad", "MFi_buttonX", InputType.CustomInput);
		InputAction actionToggleCrouch = System_InputAction.singleton.RegisterAction("ToggleCrouch");
		System_InputAction.singleton.AddBind(actionToggleCrouch, "key", "C", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionToggleCrouch, "touch_button", "Touch_buttonToggleCrouch", InputType.CustomInput);
		System_InputAction.singleton.AddBind(actionToggleCrouch, "pad", "MFi_buttonB", InputType.CustomInput);
		InputAction actionJump = System_InputAction.singleton.RegisterAction("Jump");
		System_InputAction.singleton.AddBind(actionJump, "key", "Space", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionJump, "touch_button", "Touch_buttonJump", InputType.CustomInput);
		System_InputAction.singleton.AddBind(actionJump, "pad", "MFi_buttonA", InputType.CustomInput);
		// From Sprint on, only lWeapon, rWeapon and Use also get a pad bind.
		InputAction actionSprint = System_InputAction.singleton.RegisterAction("Sprint");
		System_InputAction.singleton.AddBind(actionSprint, "key", "LeftShift", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionSprint, "touch_button", "Touch_buttonSprint", InputType.CustomInput);
		InputAction actionInventory = System_InputAction.singleton.RegisterAction("Inventory");
		System_InputAction.singleton.AddBind(actionInventory, "key", "I", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionInventory, "touch_button", "Touch_buttonInventory", InputType.CustomInput);
		InputAction actionCrafting = System_InputAction.singleton.RegisterAction("Crafting");
		System_InputAction.singleton.AddBind(actionCrafting, "key", "N", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionCrafting, "touch_button", "Touch_buttonCrafting", InputType.CustomInput);
		InputAction actionPauseMenu = System_InputAction.singleton.RegisterAction("PauseMenu");
		System_InputAction.singleton.AddBind(actionPauseMenu, "key", "Escape", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionPauseMenu, "touch_button", "Touch_buttonPauseMenu", InputType.CustomInput);
		InputAction actionLeftWeapon = System_InputAction.singleton.RegisterAction("lWeapon");
		System_InputAction.singleton.AddBind(actionLeftWeapon, "key", "Q", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionLeftWeapon, "touch_button", "Touch_buttonLeftWeapon", InputType.CustomInput);
		System_InputAction.singleton.AddBind(actionLeftWeapon, "pad", "MFi_leftShoulder", InputType.CustomInput);
		InputAction actionRightWeapon = System_InputAction.singleton.RegisterAction("rWeapon");
		System_InputAction.singleton.AddBind(actionRightWeapon, "key", "E", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionRightWeapon, "touch_button", "Touch_buttonRightWeapon", InputType.CustomInput);
		System_InputAction.singleton.AddBind(actionRightWeapon, "pad", "MFi_rightShoulder", InputType.CustomInput);
		InputAction actionThrowThrowable = System_InputAction.singleton.RegisterAction("ThrowThrowable");
		System_InputAction.singleton.AddBind(actionThrowThrowable, "key", "G", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionThrowThrowable, "touch_button", "Touch_buttonThrow", InputType.CustomInput);
		InputAction actionUseConsumable = System_InputAction.singleton.RegisterAction("UseConsumable");
		System_InputAction.singleton.AddBind(actionUseConsumable, "key", "F", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionUseConsumable, "touch_button", "Touch_buttonUseConsumable", InputType.CustomInput);
		InputAction actionExitVehicle = System_InputAction.singleton.RegisterAction("ExitVehicle");
		System_InputAction.singleton.AddBind(actionExitVehicle, "key", "X", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionExitVehicle, "touch_button", "Touch_buttonExitVehicle", InputType.CustomInput);
		InputAction actionOpenExtras = System_InputAction.singleton.RegisterAction("OpenExtras");
		System_InputAction.singleton.AddBind(actionOpenExtras, "key", "H", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionOpenExtras, "touch_button", "Touch_buttonExtras", InputType.CustomInput);
		InputAction actionUse = System_InputAction.singleton.RegisterAction("Use");
		System_InputAction.singleton.AddBind(actionUse, "key", "Tab", InputType.UnityKey);
		System_InputAction.singleton.AddBind(actionUse, "touch_button", "Touch_buttonUse", InputType.CustomInput);
		System_InputAction.singleton.AddBind(actionUse, "pad", "MFi_buttonY", InputType.CustomInput);
	}

	/// <summary>
	/// Returns true as soon as any listed panel or dialog is visible. The item, pause, settings and
	/// summary singletons are read without null checks, so they must exist whenever this runs; only
	/// the free gun dialog and gold singletons are checked for null.
	/// </summary>
	internal bool isAnyGUIBlockingInput()
	{
		if (System_UIItems.singleton.ui_inventory.isVisible)
		{
			return true;
		}
		if (System_UIItems.singleton.ui_crafting.isVisible)
		{
			return true;
		}
		if (System_UIItems.singleton.ui_trade.isVisible)
		{
			return true;
		}
		if (System_PauseMenu.singleton.ui_pauseMenu.isVisible)
		{
			return true;
		}
		if (System_Settings.singleton.ui_settings.isVisible)
		{
			return true;
		}
		if (System_GameSummary.singleton.ui_playerSummary.isVisible)
		{
			return true;
		}
		if (System_GameSummary.singleton.ui_gameSummary.isVisible)
		{
			return true;
		}
		// The free gun dialog counts as blocking if its object is active or if it reports itself
		// visible.
		if (Dialog_DialogFreeGun.Singleton != null && Dialog_DialogFreeGun.Singleton.gameObject.active)
		{
			return true;
		}
		if (System_UIItems.singleton.ui_extras.isVisible)
		{
			return true;
		}
		if (Dialog_DialogFreeGun.Singleton != null && Dialog_DialogFreeGun.Singleton.IsVisible())
		{
			return true;
		}
		if (System_Gold.singleton != null && System_Gold.singleton.ui_goldWindow.IsVisibile())
		{
			return true;
		}
		return false;
	}
}
