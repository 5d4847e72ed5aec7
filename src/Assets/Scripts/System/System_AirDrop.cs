using UnityEngine;
#if UNITY_ANALYTICS
using UnityEngine.Analytics;
#endif
using UnityEngine.SceneManagement;

public class System_AirDrop : ISystem
{
	public static System_AirDrop singleton;

	public static AirDropManager airDropMgr;

	public static SystemGroup __group = SystemGroup.Game;

	public System_AirDrop()
	{
	}
	
	public override void Load()
	{
	    base.Load();
	    singleton = this;
	    Core.LoadScene("Additive_AirDrop", LoadSceneMode.Additive);
	}

	public override void Unload()
	{
	    base.Unload();
  	    Core.UnloadScene("Additive_AirDrop");
	    singleton = null;
	}
}
