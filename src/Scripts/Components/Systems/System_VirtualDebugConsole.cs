/*
 * Loads the virtual debug console scene additively with this system and unloads it on unload.
 */
using UnityEngine;

public class System_VirtualDebugConsole : ISystem
{
	public static SystemGroup __group = SystemGroup.Game;

	public System_VirtualDebugConsole ui_pauseMenu;

	public override void Load ()
	{
		base.Load ();

		Core.LoadScene("Additive_VirtualDebugConsole", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	public override void Unload ()
	{
		base.Unload ();

		Core.UnloadScene("Additive_VirtualDebugConsole");

	}	
}
