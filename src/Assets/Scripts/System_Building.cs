/*
 * Adds the building-system scene additively and exposes the instance through singleton while it is
 * loaded. Unload removes the scene and clears singleton.
 */
using UnityEngine.SceneManagement;

public class System_Building : ISystem
{
    public static System_Building singleton;
    public static SystemGroup __group = SystemGroup.Game;

    public override void Load()
    {
        base.Load();
        singleton = this;
        Core.LoadScene("Additive_BuildingSystem", LoadSceneMode.Additive);
    }

    public override void Unload()
    {
        base.Unload();
        Core.UnloadScene("Additive_BuildingSystem");
        singleton = null;
    }
}
