/*
 * Loads the additive base scene-setup scene while this system is loaded and unloads it again in
 * Unload; it adds no other behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_SceneBaseSetup : ISystem
{
    public static SystemGroup __group = SystemGroup.Game;
    public static System_MainMenu singleton;

    public override void Load()
    {
        base.Load();

        Core.LoadScene("Additive_BaseSceneSetup", LoadSceneMode.Additive);
    }

    public override void Unload()
    {
        base.Unload();
        Core.UnloadScene("Additive_BaseSceneSetup");
    }
}
