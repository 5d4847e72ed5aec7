/*
 * Loads the water scene additively and exposes the loaded Water_Manager through a static
 * singleton, cleared on unload.
 */
using UnityEngine;

public class System_Water : ISystem
{
	public static SystemGroup __group = SystemGroup.Game;

	public static System_Water singleton;

	public Water_Manager waterManager;

	public override void Load ()
	{
		base.Load ();

		singleton = this;

		Core.LoadScene("Additive_Water", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	public static void SetWaterLevel(float lvl)
	{
		if(singleton != null)
			if(singleton.waterManager != null)
				singleton.waterManager.waterLevel = lvl;
	}

	public override void Unload ()
	{
		base.Unload ();

		Core.UnloadScene("Additive_Water");

		singleton = null;
	}

	/// <summary>
	/// True only while the system is loaded and a manager has registered.
	/// </summary>
	internal static bool isWaterEnabled ()
	{
		if(singleton == null)
			return false;
		if(singleton.waterManager == null)
			return false;
		return true;
	}
}
