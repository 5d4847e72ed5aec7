using UnityEngine;
#if UNITY_ANALYTICS
using UnityEngine.Analytics;
#endif
using UnityEngine.SceneManagement;

public class AutoQualityChooserGuard : MonoBehaviour, IListener_Settings
{
	public GameObject autoQualityChsr;

	void Start ()
    {
		UpdateQuality();
    }

	public void OnSettingsChanged(string name)
	{
		if(name == "graphics_quality")
		{
			UpdateQuality();
		}
	}

	void UpdateQuality()
	{
		if(System_Settings.singleton == null)
		{
			return;
		}

		System_Settings settings = System_Settings.singleton;

		int q = settings.GetGraphicsQuality();

		autoQualityChsr.SetActive(false); // Otherwise this guard is quickly overridden
		QualitySettings.SetQualityLevel(QualitySettings.names.Length - (q+1));
	}

	void OnEnable()
	{
		System_Settings.eventHandlers.AddHandler(this);
		UpdateQuality();
	}

	void OnDisable()
	{
		System_Settings.eventHandlers.RemoveHandler(this);
	}
}

public class System_AutoQualityChooser : ISystem
{
	public static SystemGroup __group = SystemGroup.Engine;

	public System_AutoQualityChooser()
	{
	}
	
	public override void Load()
	{
	    base.Load();
	    Core.LoadScene("Additive_AutoQualityChooser", LoadSceneMode.Additive);
	}
	
	public override void Unload()
	{
	    base.Unload();
  	    Core.UnloadScene("Additive_AutoQualityChooser");
	}
}
