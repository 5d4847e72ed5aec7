/*
 * A game-group system that sets itself as the static singleton on Load and then loads the HUD
 * scene additively. UI_HUD and both notification lists assign themselves into its public fields
 * from their Awake through that singleton. Trigger methods fan shoot and death events out to
 * registered IListener_HUD handlers. The other methods forward calls to the UI. Unload unloads the
 * scene and clears the singleton.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_HUD : ISystem
{
	public void Trigger_OnShoot(int totalAmmo, int totalClip)
	{
		for (int i = 0; i < this.eventHandlers.Count; i++)
		{
			this.eventHandlers[i].OnShoot(totalAmmo, totalClip);
		}
	}

	public void Trigger_OnDied(int hp)
	{
		for (int i = 0; i < this.eventHandlers.Count; i++)
		{
			this.eventHandlers[i].OnDied(hp);
		}
	}

	public void TriggerFastNotifcation(string leftTxt, string rightTxt, float duration)
	{
		if (this.ui_fastNotifications != null)
		{
			this.ui_fastNotifications.TriggerFastNotification(leftTxt, rightTxt, duration);
		}
	}

	public void TriggerKillNotifcation(string killerName, string killedName, string weaponName)
	{
		if (this.ui_fastKillNotifications != null)
		{
			// Names "bob", "ann" and "rifle" become "BOB killed ANN with RIFLE", shown for 8
			// seconds with empty right text.
			this.ui_fastKillNotifications.TriggerFastNotification(killerName.ToUpper() + " killed " + killedName.ToUpper() + " with " + weaponName.ToUpper(), string.Empty, 8f);
		}
	}

	public void ToggleCrosshair(bool state)
	{
		if (this.uiHud != null)
		{
			this.uiHud.ToggleCrosshair(state);
		}
	}

	public void SetUse(bool state, Sprite ico)
	{
		if (this.uiHud != null)
		{
			this.uiHud.SetUse(state, ico);
		}
	}

	public void UpdateHpBar(float newFrac)
	{
		// Unlike the guarded methods above, this needs uiHud already assigned by UI_HUD.Awake.
		this.uiHud.UpdateHpBar(newFrac);
	}

	public void UpdateStaminaBar(float newFrac)
	{
		this.uiHud.UpdateStaminaBar(newFrac);
	}

	public static void SetPlayerNum(string text)
	{
		// Static so callers need no reference. It returns quietly before Load or before the HUD UI
		// has registered.
		if (System_HUD.singleton == null)
		{
			return;
		}
		if (System_HUD.singleton.uiHud == null)
		{
			return;
		}
		System_HUD.singleton.uiHud.SetPlayerNum(text);
	}

	public override void Load()
	{
		base.Load();
		// Set before loading the scene because the HUD components read System_HUD.singleton in
		// their Awake.
		System_HUD.singleton = this;
		Core.LoadScene("Additive_HUD", LoadSceneMode.Additive);
	}

	public override void Unload()
	{
		base.Unload();
		Core.UnloadScene("Additive_HUD");
		System_HUD.singleton = null;
	}

	public static SystemGroup __group = SystemGroup.Game;

	public static System_HUD singleton;

	public static float DefaultFastNotifDuration = 6f;

	public UI_HUD uiHud;

	public UI_FastNotifcations ui_fastNotifications;

	public UI_FastKillNotifications ui_fastKillNotifications;

	public EventHandlers<IListener_HUD> eventHandlers = new EventHandlers<IListener_HUD>();
}
