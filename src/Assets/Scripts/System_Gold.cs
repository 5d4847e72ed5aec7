/*
 * Keeps the player's gold as an integer in System_SimplyData under goldKeyName. GiveGold adds to
 * the balance and plays the window's received-gold sound at the main camera. TryTakeGold subtracts
 * only when the balance stays at or above zero. Load brings in the gold UI scene, whose
 * UI_GoldWindow registers itself here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class System_Gold : ISystem
{
	public UI_GoldWindow ui_goldWindow;
	public static System_Gold singleton;

    static string goldKeyName = "gametimestamp";

	public System_Gold()
	{
	}

	public static void GiveGold(int amount, float volumeSound = 1f)
	{
		// A zero amount changes nothing and plays no sound.
		if(amount == 0)
			return;
        
		int gold = System_SimplyData.GetInt(goldKeyName);
		System_SimplyData.SetInt(goldKeyName, gold + amount);
		
		if(Camera.main != null)
            AudioSource.PlayClipAtPoint(singleton.ui_goldWindow.receivedGoldSound, Camera.main.transform.position, volumeSound);
	}
	
	public static bool TryTakeGold(int amount)
	{
		// Example: with 30 gold, taking 50 gives -20, so a notice is shown and the balance stays
		// 30.
		int gold = System_SimplyData.GetInt(goldKeyName) - amount;
		if(gold < 0)
		{
            System_UINotification.SafeShow("Not enough gold!");
			return false;
		}
		System_SimplyData.SetInt(goldKeyName, gold);
		return true;
	}
	
	public static int GetGold()
	{
		return System_SimplyData.GetInt(goldKeyName);
	}
	
	public override void Load()
    {
        base.Load();
        Core.LoadScene("Additive_UIGold", LoadSceneMode.Additive);
        singleton = this;
    }
	
	public override void OnReady()
    {
		base.OnReady();
    }

    public override void Unload()
    {
        base.Unload();
        Core.UnloadScene("Additive_UIGold");
        singleton = null;
    }

    public static SystemGroup __group = SystemGroup.Game;
}
