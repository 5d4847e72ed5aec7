/*
 * The main HUD screen. On Awake it registers as System_HUD's UI, applies defaults and shows its
 * window; while enabled it listens to character and settings events. It shows weapon and ammo, HP
 * and stamina bars, a blood flash with a damage-direction arrow, the spectator panel, the use
 * button and the joysticks picked by the control-mode setting. Kill notifications are routed back
 * through System_HUD. Each frame it also eases the main camera's field of view toward 75 while the
 * local player sprints and 60 otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_HUD : MonoBehaviour, IListener_Character, IListener_Settings
{
	public bool isVisible
	{
		get
		{
			return this.window.active;
		}
	}

	public void onTestInput1(string str)
	{
		// A string that fails to parse sets the value to 0.
		float.TryParse(str, out UI_HUD.testInput1);
	}

	public void onTestInput2(string str)
	{
		float.TryParse(str, out UI_HUD.testInput2);
	}

	public void onTestInput3(string str)
	{
		float.TryParse(str, out UI_HUD.testInput3);
	}

	public void UpdateLeftScreenLabel(string text)
	{
		// Writes only when the text differs, so repeated calls with the same string leave the Text
		// untouched.
		if (this.leftScreenLabels.text != text)
		{
			this.leftScreenLabels.text = text;
		}
	}

	public void SetKeyValueBarVisible(bool state, string key = "", string value = "")
	{
		this.keyValueBar.SetActive(state);
		// Hiding the bar also clears both texts, so a later show without arguments displays empty
		// strings.
		if (state)
		{
			this.keyValueBar_key.text = key;
			this.keyValueBar_value.text = value;
		}
		else
		{
			this.keyValueBar_key.text = string.Empty;
			this.keyValueBar_value.text = string.Empty;
		}
	}

	public void OnLocalPlayerBecameSpectator()
	{
	}

	public void OnLocalPlayerDamage(Vector3 pos, DamageSource damageSource)
	{
		this.FlashDamageEffect();
		// Damage from System flashes the blood overlay but shows no direction arrow.
		if (damageSource != DamageSource.System)
		{
			this.FlashDamageIndicator(pos);
		}
	}

	public void OnPlayerDeath(string nicknameVictim, string nicknameAttacker, ItemType weapon)
	{
		// The label falls back to "Fists", or "Tank" for that type. A name found in the item info
		// overrides both.
		string weaponName = "Fists";
		if (weapon == ItemType.Tank)
		{
			weaponName = "Tank";
		}
		ItemInfo itemInfo = System_Items.singleton.GetItemInfo(weapon);
		if (itemInfo != null)
		{
			weaponName = itemInfo.Name;
		}
		// The attacker goes first, matching the killer-then-killed order of the notification.
		System_HUD.singleton.TriggerKillNotifcation(nicknameAttacker, nicknameVictim, weaponName);
	}

	public void OnPlayerSpawn(PlayerCharacter character)
	{
	}

	public void UpdateExitVehTouchButtonVis()
	{
		if (PlayerCharacter.Singleton != null && PlayerCharacter.Singleton.ch.isInVehicle())
		{
			this.exitVehButton.gameObject.SetActive(true);
		}
		else
		{
			this.exitVehButton.gameObject.SetActive(false);
		}
	}

	public void OnLocalPlayerFire(SlotType slot)
	{
		this.UpdateWeaponHUD(slot);
	}

	public void UpdatePlayerNum(int alive, int killed, int total, int specs = 0)
	{
		// alive 12 and total 30 show as "ALIVE 12\tTOTAL 30".
		this.txt_playerCountTitle.text = "ALIVE " + alive.ToString() + "\tTOTAL " + total.ToString();
	}

	public void SetPlayerNum(string title)
	{
		this.txt_playerCountTitle.text = title;
	}

	public void UpdateWeaponHUD(SlotType slotType)
	{
		// Cleared first so every early return below leaves both fields blank.
		this.weaponName.text = string.Empty;
		this.txt_ammo.text = string.Empty;
		if (slotType == SlotType.Fists)
		{
			this.weaponName.text = "Fists";
			this.txt_ammo.text = "-";
			return;
		}
		// Slot types other than Fists and the three weapon slots leave both fields blank.
		if (slotType == SlotType.Weapon1 || slotType == SlotType.Weapon2 || slotType == SlotType.Weapon3)
		{
			InventorySlot inventorySlot = System_Inventory.singleton.getInventorySlotOfSlotType(slotType);
			if (inventorySlot == null)
			{
				return;
			}
			ItemInfo itemInfo = System_Items.singleton.GetItemInfo(inventorySlot.type);
			if (itemInfo == null)
			{
				return;
			}
			if (WeaponManager.Singleton != null)
			{
				Weapon weaponDefForItemType = WeaponManager.Singleton.getWeaponDefForItemType(inventorySlot.type);
				if (weaponDefForItemType != null)
				{
					this.weaponName.text = itemInfo.Name;
					// Shows the slot count against the weapon's clip size, for example "7/30".
					// Nothing is shown unless both the item info and the weapon definition exist.
					this.txt_ammo.text = inventorySlot.count.ToString() + "/" + weaponDefForItemType.maxClip.ToString();
				}
			}
			return;
		}
	}

	public void HideHUDHidables()
	{
		for (int i = 0; i < this.hidables.Length; i++)
		{
			this.hidables[i].SetActive(false);
		}
		this.areHidablesHided = true;
		// Reapplies the spectator mode so specmode_hidables follow the new hidden state.
		this.SetSpecMode(this.specMode);
	}

	public void ShowHUDHidables()
	{
		for (int i = 0; i < this.hidables.Length; i++)
		{
			this.hidables[i].SetActive(true);
		}
		this.areHidablesHided = false;
		this.SetSpecMode(this.specMode);
	}

	public void SetUse(bool state, Sprite ico)
	{
		this.img_ico_use.sprite = ico;
		this.button_use.gameObject.SetActive(state);
	}

	public void OnLocalPlayerChangedActiveWeapon(SlotType slotType)
	{
		this.UpdateWeaponHUD(slotType);
	}

	private void DoFPSTask()
	{
		// Counts frames until at least 0.1 s has built up, then stores frames divided by time. For
		// example, 6 frames in 0.1 s gives 60.
		if (this.m_timeCounter < this.m_refreshTime)
		{
			this.m_timeCounter += Time.deltaTime;
			this.m_frameCounter++;
		}
		else
		{
			this.m_lastFramerate = this.m_frameCounter / this.m_timeCounter;
			this.m_frameCounter = 0;
			this.m_timeCounter = 0f;
		}
	}

	private void UpdateFPS()
	{
		this.DoFPSTask();
		System_DbgTxt.AddDbgTxt("FPS: " + (int)this.m_lastFramerate);
	}

	public void Show()
	{
		this.window.SetActive(true);
		this.img_blood.gameObject.SetActive(true);
		// A zero-length fade makes the overlay transparent at once, so it is active but invisible
		// until the next flash.
		this.img_blood.GetComponent<Image>().CrossFadeAlpha(0f, 0f, true);
		this.img_damageIndicator.gameObject.SetActive(true);
		this.img_damageIndicator.CrossFadeAlpha(0f, 0f, true);
		this.SetSpecMode(this.specMode);
	}

	public void Hide()
	{
		this.window.SetActive(false);
	}

	public void SetSpecMode(bool state)
	{
		this.specMode = state;
		this.window_spec.gameObject.active = state;
		// specmode_hidables are left alone while the HUD hidables are hidden; Hide/ShowHUDHidables
		// call this again to resync them.
		if (!this.areHidablesHided)
		{
			if (state)
			{
				for (int i = 0; i < this.specmode_hidables.Length; i++)
				{
					this.specmode_hidables[i].gameObject.SetActive(false);
				}
			}
			else
			{
				for (int j = 0; j < this.specmode_hidables.Length; j++)
				{
					this.specmode_hidables[j].gameObject.SetActive(true);
				}
			}
		}
	}

	public void OnSettingsChanged(string name)
	{
		// Only the "controll_mode" setting changes this HUD.
		if (name == "controll_mode")
		{
			this.UpdateControllMode();
		}
	}

	private void Update()
	{
		if (Camera.main == null)
		{
			return;
		}
		float fieldOfView = Camera.main.fieldOfView;
		float targetFov = fieldOfView;
		if (PlayerCharacter.Singleton != null && PlayerCharacter.Singleton.ch.isSprinting())
		{
			targetFov = 75f;
		}
		else
		{
			targetFov = 60f;
		}
		// Lerps by a fixed fraction per frame, not scaled by time. At 0.2, going from 60 toward 75
		// gives 63, then about 65.4, and so on. It snaps to the target once within 0.01.
		if (Mathf.Abs(fieldOfView - targetFov) > 0.01f)
		{
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, targetFov, this.fovLerpSpeed);
		}
		else if (fieldOfView != targetFov)
		{
			Camera.main.fieldOfView = targetFov;
		}
	}

	private void UpdateControllMode()
	{
		// Mode 0 shows no joystick, 1 the left pad, 2 the left arrows, and 3 both pads. Any other
		// value also shows none, since all three are switched off first.
		int controllingMode = System_Settings.singleton.GetControllingMode();
		this.joystickPadLeft.SetActive(false);
		this.joystickArrowsLeft.SetActive(false);
		this.joystickPadRight.SetActive(false);
		if (controllingMode == 0)
		{
			return;
		}
		if (controllingMode == 1)
		{
			this.joystickPadLeft.SetActive(true);
			return;
		}
		if (controllingMode == 2)
		{
			this.joystickArrowsLeft.SetActive(true);
			return;
		}
		if (controllingMode == 3)
		{
			this.joystickPadLeft.SetActive(true);
			this.joystickPadRight.SetActive(true);
			return;
		}
	}

	private void Awake()
	{
		this.joystickPadLeft.SetActive(false);
		this.joystickArrowsLeft.SetActive(false);
		this.joystickPadRight.SetActive(false);
		// System_HUD.singleton must already exist, meaning System_HUD.Load ran before this scene
		// loaded.
		System_HUD.singleton.uiHud = this;
		this.UpdateWeaponHUD(SlotType.Fists);
		this.ToggleCrosshair(false);
		// Starting from -1, this first call always draws, setting the cached value to 100.
		this.UpdateHpBar(1f);
		this.UpdateStaminaBar(1f);
		this.SetUse(false, null);
		this.UpdateControllMode();
		this.SetKeyValueBarVisible(false, string.Empty, string.Empty);
		this.UpdateLeftScreenLabel(string.Empty);
		this.Show();
	}

	public void ToggleCrosshair(bool state)
	{
		this.img_crosshair.SetActive(state);
	}

	public void FlashDamageEffect()
	{
		// Jumps to full opacity instantly, then fades out over 0.25 s; a new hit restarts the
		// fade.
		this.img_blood.GetComponent<Image>().CrossFadeAlpha(1f, 0f, true);
		this.img_blood.GetComponent<Image>().CrossFadeAlpha(0f, 0.25f, true);
	}

	public void Start()
	{
		this.WaitAndShowDialogFreeGunAfterWhile();
		this.alterBigTouchJumpButton.gameObject.SetActive(true);
	}

	public void WaitAndShowDialogFreeGunAfterWhile()
	{
		// Invoke looks up the method by name, so renaming ShowDialogFreeGunAfterWhile stops the
		// dialog with no compile error.
		base.Invoke("ShowDialogFreeGunAfterWhile", 0.1f);
	}

	public void ShowDialogFreeGunAfterWhile()
	{
		this.dialog_freeGun.Show();
	}

	public void FlashDamageIndicator(Vector3 sourcePos)
	{
		Vector3 position = Camera.main.transform.position;
		// Flattened to the horizontal plane so source height does not change the arrow.
		Vector3 fromSource = position - sourcePos;
		fromSource.y = 0f;
		float magnitude = fromSource.magnitude;
		Vector3 normalized = fromSource.normalized;
		Vector3 normalized2 = Camera.main.transform.forward;
		normalized2.y = 0f;
		normalized2.Normalize();
		float num = Vector3.Dot(normalized2, normalized);
		// Yaw in degrees from the camera toward the source (57.29578 is radians to degrees). A
		// source straight ahead along +z gives normalized (0, 0, -1) and a yaw of atan2(0, 1) = 0.
		float sourceYaw = Mathf.Atan2(-normalized.x, -normalized.z) * 57.29578f;
		Quaternion rotation = Camera.main.transform.rotation;
		// ToEulerAngles returns radians, hence the conversion below.
		Vector3 camAngles = rotation.ToEulerAngles();
		float camYaw = camAngles.y * 57.29578f;
		float relativeYaw = camYaw - sourceYaw;
		float centerX = Screen.width / 2;
		float radius = 100f;
		float centerY = Screen.height / 2;
		float rotationZ = 180f + relativeYaw;
		// Places the arrow on a 100 px circle around the screen centre. With a relative yaw of 0
		// the angle is 90, so the offset is (0, 100) and the arrow sits above the centre.
		float angle = relativeYaw + 90f;
		float offsetY = Mathf.Sin(angle * Mathf.Deg2Rad) * radius;
		float offsetX = Mathf.Cos(angle * Mathf.Deg2Rad) * radius;
		this.img_damageIndicator.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, rotationZ + 180f);
		this.img_damageIndicator.GetComponent<RectTransform>().position = new Vector3(centerX + offsetX, centerY + offsetY, 0f);
		this.img_damageIndicator.CrossFadeAlpha(1f, 0f, true);
		this.img_damageIndicator.CrossFadeAlpha(0f, 0.5f, true);
	}

	private void OnEnable()
	{
		// Subscribed only while enabled, paired with the removal in OnDisable.
		System_Characters.eventHandlers.AddHandler(this);
		System_Settings.eventHandlers.AddHandler(this);
	}

	private void OnDisable()
	{
		System_Characters.eventHandlers.RemoveHandler(this);
		System_Settings.eventHandlers.RemoveHandler(this);
	}

	public void UpdateHpBar(float newFrac)
	{
		// 0.755 gives 75, a fill of 0.755 and "75%". A value with the same whole percent skips the
		// update, so changes under 1% do not redraw.
		int percent = (int)(newFrac * 100f);
		if (percent == this.prevHpVal)
		{
			return;
		}
		this.prevHpVal = percent;
		this.hpFracBar.fillAmount = newFrac;
		string text = this.prevHpVal.ToString();
		this.hp.text = text + "%";
	}

	public void UpdateStaminaBar(float newFrac)
	{
		// Same caching as the HP bar, with its own last value.
		int percent = (int)(newFrac * 100f);
		if (percent == this.prevStamVal)
		{
			return;
		}
		this.prevStamVal = percent;
		this.staminaFracBar.fillAmount = newFrac;
		string text = ((int)(newFrac * 100f)).ToString();
		this.stamina.text = text + "%";
	}

	public GameObject window;

	private bool specMode;

	public Transform window_spec;

	public Transform[] specmode_hidables;

	public Text txt_ammo;

	public Text weaponName;

	public Text hp;

	public Image hpFracBar;

	public Text stamina;

	public Image staminaFracBar;

	public Text leftScreenLabels;

	public GameObject joystickPadLeft;

	public GameObject joystickArrowsLeft;

	public GameObject joystickPadRight;

	public GameObject img_blood;

	public GameObject img_crosshair;

	public Button button_use;

	public Image img_ico_use;

	public Image img_damageIndicator;

	public Text txt_alive;

	public Text txt_playerCountTitle;

	public GameObject[] hidables;

	public bool areHidablesHided;

	public Transform alterBigTouchJumpButton;

	public Transform exitVehButton;

	public GameObject keyValueBar;

	public Text keyValueBar_key;

	public Text keyValueBar_value;

	public GameObject[] hidesForAndroid;

	public static float testInput1;

	public static float testInput2;

	public static float testInput3;

	private int prevHpVal = -1;

	private int prevStamVal = -1;

	private int m_frameCounter;

	private float m_timeCounter;

	private float m_lastFramerate;

	/// <summary>
	/// Length in seconds of each FPS averaging window.
	/// </summary>
	private float m_refreshTime = 0.1f;

	public Dialog_DialogFreeGun dialog_freeGun;

	/// <summary>
	/// Fraction of the remaining field-of-view gap closed each frame.
	/// </summary>
	public float fovLerpSpeed = 0.2f;
}
