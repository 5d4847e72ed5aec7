/*
 * Game-group system that loads the additive summary scene and exposes itself as singleton, so the
 * scene's UI_PlayerSummary and UI_GameSummary can register in Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_GameSummary : ISystem
{
	public static System_GameSummary singleton;

    public UI_PlayerSummary ui_playerSummary;
    public UI_GameSummary ui_gameSummary;
	
	public System_GameSummary()
	{
	}
	
	public override void Load()
	{
		base.Load();
		singleton = this;
        Core.LoadScene("Additive_GameSummary", LoadSceneMode.Additive);
	}
	
	public override void Unload()
	{
		base.Unload();
        Core.UnloadScene("Additive_GameSummary"); 
		singleton = null;
	}

	public static SystemGroup __group = SystemGroup.Game;
}
