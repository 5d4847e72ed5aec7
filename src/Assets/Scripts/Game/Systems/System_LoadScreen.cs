/*
 * Loads the additive load-screen scene and shows or hides the UI_LoadScreen that registers itself
 * from that scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_LoadScreen : ISystem
{
	public static System_LoadScreen singleton;

	public UI_LoadScreen loadScreen;

	public static SystemGroup __group = SystemGroup.Game;

	public System_LoadScreen()
	{
	}

	public override void Load()
	{
		base.Load();
		System_LoadScreen.singleton = this;
		Core.LoadScene("Additive_LoadScreen", LoadSceneMode.Additive);
	}

	public void ShowLoadScreen()
	{
		// Needs the scene loaded and UI_LoadScreen.Awake run first; otherwise loadScreen is still
		// unset.
		System_LoadScreen.singleton.loadScreen.gameObject.SetActive(true);
	}

	public void HideLoadScreen()
	{
		System_LoadScreen.singleton.loadScreen.gameObject.SetActive(false);
	}

	public override void Unload()
	{
		base.Unload();
		Core.UnloadScene("Additive_LoadScreen");
		System_LoadScreen.singleton = null;
	}
}
