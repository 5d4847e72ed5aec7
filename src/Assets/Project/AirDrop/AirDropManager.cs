/*
 * Spawns an air-drop plane whose prefab, approach bearing and height jitter all come from
 * startTime, so equal inputs give the same flight. The plane starts 1000 units from the target on
 * that bearing, faces the target, and is handed the target, start time and box ID.
 */
using UnityEngine;

public class AirDropManager : MonoBehaviour
{
	public AirDropPlane[] prefabsForPlanes;
	public AirDropBox[] prefabsForBoxes;
	int planeHeightVariation = 20;
	float planeScale = 1f;

	// Start is called before the first frame update
	void Start()
    {
		System_AirDrop.airDropMgr = this;
    }

	public void doAirDrop(Vector3 target, int boxID, int startTime)
	{
		if(prefabsForPlanes == null)
		{
			return;
		}

		if(prefabsForPlanes.Length == 0)
		{
			return;
		}

		int height = 90;
		if(AIManager.aiGameMode == AIGameMode.TankAttack)
		{
			height = 200;
		}

		int planeIDX = startTime % prefabsForPlanes.Length;
		AirDropPlane planePrefab = prefabsForPlanes[planeIDX];

		AirDropPlane planeInstance = GameObject.Instantiate(planePrefab);

		float angleRad = Mathf.Deg2Rad * (startTime % 360);
		float dist = 1000f;
		Vector3 offset = (new Vector3(Mathf.Sin(angleRad)*dist, 0, Mathf.Cos(angleRad) * dist));
		Vector3 pos = target + offset;
		// With the default variation of 20, the jitter lies in 0..39, so pos.y ends between 20
		// below and 19 above the base. For example, startTime 1 gives 123 % 40 = 3, so 90 + (3 -
		// 20) = 73.
		int heightVariance = (startTime * 123) % (planeHeightVariation*2);
		if(heightVariance < 0)
		{
			heightVariance = -heightVariance;
		}
		pos.y = height + (heightVariance - planeHeightVariation);

		// Plane, target
		Vector3 dirVec = - offset.normalized;
		planeInstance.transform.position = pos;
		planeInstance.transform.forward = dirVec;
		planeInstance.transform.localScale = Vector3.one * planeScale;
		planeInstance.target = target;
		planeInstance.startTime = startTime;
		planeInstance.boxID = boxID;
	}

	// Update is called once per frame
	void Update()
    {
		
    }
}
