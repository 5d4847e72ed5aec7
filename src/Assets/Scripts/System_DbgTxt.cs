/*
 * Game-group system that holds a static handle and an additive debug-text scene while it is
 * loaded. AddDbgTxt forwards lines to the scene's UI_DbgTxt and does nothing when the system is
 * not loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class System_DbgTxt : ISystem
{
	public static System_DbgTxt singleton;

    public UI_DbgTxt ui_dbgTxt;

    public System_DbgTxt()
	{
	}
	
	public override void Load()
	{
		base.Load();
		singleton = this;
        Core.LoadScene("Additive_DbgTxt", LoadSceneMode.Additive);
	}
	
	public override void Unload()
	{
		base.Unload();
        Core.UnloadScene("Additive_DbgTxt"); 
		singleton = null;
	}

    public static void AddDbgTxt(string text)
    {
        if (singleton != null)
            singleton.ui_dbgTxt.AddDbgTxt(text);
    }

    public static SystemGroup __group = SystemGroup.Game;
}
