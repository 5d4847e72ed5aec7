/*
 * Boots the main menu. Awake sets the script order, starts Core on this object, and creates one
 * persistent iaps object if none exists. It then loads the systems shared with the play scene,
 * followed by the menu and garage systems.
 */
using UnityEngine;

public class Scene_MainMenu : MonoBehaviour
{
    public static string startingMessage = string.Empty;

    void Awake()
    {
        Core.SetScriptExecutionOrder(this, Core.ScriptExecutionOrder_MainScenes);
        Core.Start(gameObject);

        if (iaps.singleton == null)
        {
            GameObject store = new GameObject("iaps");
            store.AddComponent<iaps>();
            // Kept across scene loads; it is created only while iaps.singleton is null.
            DontDestroyOnLoad(store);
        }

        LoadSystemsOfBothScenes();
        Core.LoadSystem(typeof(System_MainMenu));
        Core.LoadSystem(typeof(System_Garage));
    }

    // The Engine group and the systems that the menu and the play scene both use.
    public static void LoadSystemsOfBothScenes()
    {
        Core.LoadAllSystemsByGroup(SystemGroup.Engine);
        Core.LoadSystem(typeof(System_Settings));
        Core.LoadSystem(typeof(System_Gold));
        Core.LoadSystem(typeof(System_LoadScreen));
        Core.LoadSystem(typeof(System_Water));
        Core.LoadSystem(typeof(System_Characters));
        Core.LoadSystem(typeof(System_TimeOfDay));
        Core.LoadSystem(typeof(System_SceneBaseSetup));
        Core.LoadSystem(typeof(System_Clouds));
    }
}
