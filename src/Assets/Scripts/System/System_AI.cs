using UnityEngine;
#if UNITY_ANALYTICS
using UnityEngine.Analytics;
#endif
using UnityEngine.SceneManagement;

public class System_AI : ISystem
{
	public static System_AI singleton;
	public static AIManager aiMgr;

	public static SystemGroup __group = SystemGroup.Game;
	
	public System_AI()
	{
	}
	
	public override void Load()
	{
	    base.Load();
	    singleton = this;
	    Core.LoadScene("Additive_AI", LoadSceneMode.Additive);
	}
	
	public override void Unload()
	{
	    base.Unload();
  	    Core.UnloadScene("Additive_AI");
	    singleton = null;
	}
}
