/*
 * Keeps a pool of cloud objects drifting in the sky around the main camera, whether or not it has
 * moved. UpdateStreamDist builds the pool from the camera's far clip distance and the clouds
 * setting. It runs at Start and again when the "draw_dist" or "clouds" setting changes. Each
 * Update then deactivates clouds that have drifted too far out horizontally and moves the active
 * ones along the wind. It also places every inactive cloud at a random spot in a ring around the
 * camera, spaced away from existing clouds. The pool, the two stream distances and the stream-in
 * flag are shared state that UpdateStreamDist resets and Update reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudsGen : MonoBehaviour, IListener_Settings
{
    public GameObject prefab_cloud;
    public Transform container;

    /// <summary>
    /// Pooled cloud objects; UpdateStreamDist creates them all, and Update only toggles, moves and
    /// rescales them, so no clouds are created per frame.
    /// </summary>
    List<GameObject> clouds = new List<GameObject>();
    /// <summary>
    /// Spawned clouds get a uniform scale in this range; maxCloudRadius also pads the view distance
    /// and sets the minimum spacing between clouds.
    /// </summary>
    float minCloudRadius = 50;
    float maxCloudRadius = 75;
    /// <summary>
    /// Base spawn altitude; each cloud lands at a random height within 20 units above or below it.
    /// </summary>
    float height = 100;
    /// <summary>
    /// Not normalized: clouds move 1.5 * sqrt(2), about 2.12 units per second, along the X/Z
    /// diagonal.
    /// </summary>
    Vector3 windDirection = new Vector3(1, 0, 1);

    int maxClouds = 15;
    /// <summary>
    /// Normal spawns land between streamInDist and 0.9 * streamOutDist from the camera
    /// horizontally; clouds beyond streamOutDist are deactivated.
    /// </summary>
    float streamInDist;
    float streamOutDist;

    void OnEnable()
    {
        // Registering here and removing in OnDisable means only enabled generators react to
        // settings changes.
        System_Settings.eventHandlers.AddHandler(this);
    }

    void OnDisable()
    {
        System_Settings.eventHandlers.RemoveHandler(this);
    }

    public void OnSettingsChanged(string name)
    {
        if (name == "draw_dist" || name == "clouds")
        {
            UpdateStreamDist();
        }
    }

    void Start()
    {
        if (Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.TankAttack)
        {
            height = 150;
        }
        UpdateStreamDist();
    }

    /// <summary>
    /// Rebuilt during each Update; while false, the first candidate position is accepted without
    /// any spacing check.
    /// </summary>
    bool isAnyActiveCloud;

    /// <summary>
    /// Uses full 3D distance and skips inactive clouds; true when any active cloud centre lies
    /// within maxCloudRadius of the point.
    /// </summary>
    bool IsAnyCloudNearPoint(Vector3 point) {
        for (int i = (clouds.Count - 1); i >= 0; --i)
        {
            var cloud = clouds[i];
            if (!cloud.active)
            {
                continue;
            }
            float dist = (cloud.transform.position - point).magnitude;
            if (dist < maxCloudRadius)
            {
                return true;
            }
        }
        return false;
    }
	void UpdateStreamDist() {
		// Example: a far clip of 1000 gives a stream-in distance of 1075 and a stream-out distance
		// of 1075 + 225 = 1300.
		var viewDist = AutoCameraUpdater.getCameraFarClip() + maxCloudRadius;
		var cloudStreamInDist = viewDist;
		var cloudStreamOutDist = cloudStreamInDist + 3 * maxCloudRadius;
		bool cloudsEnabled = System_Settings.singleton.GetCloudsState() > 0;
		// The pool is rebuilt only when the view distance or the on/off state changes; since
		// streamInDist starts at zero, the first call rebuilds whenever the view distance is
		// nonzero.
		if (viewDist != streamInDist || cloudsEnabled != this.cloudsEnabled) {
			for (int i = (clouds.Count - 1); i >= 0; --i)
			{
				var cloud = clouds[i];
				Destroy(cloud);
				clouds.Remove(cloud);
				cloud = null;
			}
			clouds.Clear();
			isAnyActiveCloud = false;
			// Makes the next Update spawn clouds close to the camera so the sky fills at once
			// instead of only beyond the view distance.
			enableStreamInHack = true;
			if(cloudsEnabled) {

				// Every pooled cloud starts inactive; the next Update gives it a position, scale
				// and yaw.
				for (int i = (maxClouds - 1); i >= 0; --i)
				{
					var cloud = Instantiate(prefab_cloud);
					cloud.transform.SetParent(container);
					cloud.SetActive(false);
					clouds.Add(cloud);
				}
			}
			streamInDist = viewDist;
			streamOutDist = cloudStreamOutDist;
			this.cloudsEnabled = cloudsEnabled;
		}
	}
    bool cloudsEnabled = true;
    bool enableStreamInHack;

    void Update()
    {

        // With clouds off the pool is empty, so nothing is moved or spawned.
        if (!cloudsEnabled) {
            return;
        }
        isAnyActiveCloud = false;
        for (int i = (clouds.Count - 1); i >= 0 ; --i)
        {
            var cloud = clouds[i];
            Vector3 master = Vector3.zero;
            if (Camera.main != null) {
                master = Camera.main.transform.position;
            }
            // Only horizontal distance counts; without a main camera, distances are measured from
            // the world origin.
            Vector3 offset = cloud.transform.position - master;
            offset.y = 0;
            if (offset.magnitude > streamOutDist) {
                cloud.SetActive(false);
            }else {
                if(cloud.active) {
                    cloud.transform.position += windDirection * 1.5f * Time.deltaTime;
                    isAnyActiveCloud = true;
                }
            }
        }
        
        for (int i = (clouds.Count - 1); i >= 0 ; --i)
        {
            var cloud = clouds[i];
            if (cloud.active)
            {
                continue;
            }
            // Best candidate so far: the largest distance seen between a candidate and any single
            // active cloud, among candidates with no active cloud within maxCloudRadius.
            float maxMinDist = 0;
            Vector3 cachedPos = Vector3.zero;
            if (Camera.main != null) {
                cachedPos = Camera.main.transform.position;
            }
            // Ten random tries per inactive cloud per frame; when none passes the spacing check,
            // the cloud stays inactive and is retried next Update.
            int numPicks = 10;
            bool hasPicked = false;
            for(int p = 0; p < numPicks; p ++) {
                Vector3 pos;

                float randomDeg = Random.Range(0, 360);
                float nearH, farH;
                // Example with stream distances 1075/1300: a stream-in spawn lands 0 to 585 units
                // out, a normal spawn 1075 to 1170.
                if (enableStreamInHack) {
                    nearH = 0;
                    farH = streamOutDist/2;
                }else {
                    nearH = streamInDist;
                    farH = streamOutDist;
                }
                float randomDist = Random.Range(nearH, farH * 0.9f);
                // randomDeg is a whole degree from 0 to 359, and cos(90° - a) = sin(a), so x =
                // sin·dist and z = cos·dist.
                float randomDeg90 = Mathf.Deg2Rad * (90 - randomDeg);
                float x = Mathf.Cos (randomDeg90) * randomDist;
                float z = Mathf.Sin (randomDeg90) * randomDist;

                if (Camera.main != null) {
                    Vector3 camP = Camera.main.transform.position;
                    // Each axis sign is flipped at random (Random.Range(0, 2) * 2 - 1 yields -1 or
                    // 1).
                    pos.x = camP.x + x * (Random.Range (0, 2) * 2 - 1);
                    pos.y = Random.Range (height - 20, height + 20);
                    pos.z = camP.z + z * (Random.Range (0, 2) * 2 - 1);
                } else {
                    Vector3 p0 = Vector3.zero;
                    pos.x = p0.x + x * (Random.Range (0, 2) * 2 - 1);
                    pos.y = Random.Range (height - 20, height + 20);
                    pos.z = p0.z + z * (Random.Range (0, 2) * 2 - 1);
                }

                // Once any cloud is active, candidates are scored against every active cloud;
                // before that the first candidate is taken immediately.
                if (isAnyActiveCloud) {
                    for (int k = (clouds.Count - 1); k >= 0; --k) {
                        var c2 = clouds[k];
                        if (!c2.active) {
                            continue;
                        }
                        float dist = (c2.transform.position - pos).magnitude;
                        if (dist > maxMinDist) {
                            if (!IsAnyCloudNearPoint(pos)) {
                                maxMinDist = dist;
                                cachedPos = pos;
                                hasPicked = true;
                            }
                        }
                    }
                }else {
                    hasPicked = true;
                    cachedPos = pos;
                    break;
                }
            }
            if(hasPicked) {

                cloud.SetActive(true);
                // The scale range matches the radius range, so scale is treated as the cloud's
                // size in units.
                cloud.transform.localScale = Vector3.one * Random.Range(minCloudRadius, maxCloudRadius);
                cloud.transform.position = cachedPos;
                Vector3 eul = cloud.transform.eulerAngles;
                eul.y = Random.RandomRange(0, 360);
                cloud.transform.eulerAngles = eul;
                isAnyActiveCloud = true;
            }
        }

        // Stream-in spawning lasts for a single Update after each rebuild.
        if (enableStreamInHack) {
            enableStreamInHack = false;
        }
    }
}
