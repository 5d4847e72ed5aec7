/*
 * Shows one of two water objects chosen by the water quality setting. It swaps on quality or
 * draw-distance changes, scales to the camera far clip, and follows the camera horizontally at
 * waterLevel.
 */
using UnityEngine;

public class Water_Manager : MonoBehaviour, IListener_Settings 
{
	public GameObject water_simply;
	public GameObject water_pro;

	GameObject activeWater;

	public float waterLevel = 24.2f;

	void OnEnable()
	{
		System_Settings.eventHandlers.AddHandler (this);
	}

	void OnDisable()
	{
		System_Settings.eventHandlers.RemoveHandler (this);
	}

	public void OnSettingsChanged (string name)
	{
		if (name == "draw_dist" || name == "water_quality")
		{
			UpdateWater();
		}
	}

	void Awake()
	{
		System_Water.singleton.waterManager = this;
		UpdateWater ();
	}
	
	void Update () 
	{
		Vector3 p;
		if (Camera.main != null)
			p = Camera.main.transform.position;
		else
			p = Vector3.zero;
		
		// Only X and Z follow the camera; with no main camera the water is centred on the origin.
		p.y = waterLevel;
		activeWater.transform.position = p;	
	}

	void UpdateWater()
	{
		int l = System_Settings.singleton.GetWaterQuality ();

		if (activeWater != null)
			activeWater.SetActive (false);
		
		if (l == 0) 
		{
			activeWater = water_pro;
		} 
		else if (l == 1)
		{
			activeWater = water_simply;
		}

		activeWater.SetActive (true);

		float distance = AutoCameraUpdater.getCameraFarClip();
		const float koef = 0.4f;

		// Scale is 1.4 times the far clip: a far clip of 1000 gives 1400.
		activeWater.transform.localScale = Vector3.one * (distance + distance * koef);
	}
}
