/*
 * Game-group system that exposes itself as singleton and loads the additive garage scene. Unload
 * unloads that scene and clears the singleton.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class System_Garage : ISystem
{
	public static System_Garage singleton;
	
	public System_Garage()
	{
	}

	public override void Load()
	{
		base.Load();
		singleton = this;
        Core.LoadScene("Additive_Garage", LoadSceneMode.Additive);
	}
	
	public override void Unload()
	{
		base.Unload();
        Core.UnloadScene("Additive_Garage"); 
		singleton = null;
	}

	public static SystemGroup __group = SystemGroup.Game;
}
