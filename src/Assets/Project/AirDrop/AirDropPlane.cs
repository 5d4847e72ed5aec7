using UnityEngine;

public class AirDropPlane : MonoBehaviour
{
	public int startTime;
	public int boxID;
	float speed = 100f;
	/// <summary>
	/// MaxValue keeps the first frame from counting as "moving away".
	/// </summary>
	float prevDistanceToDestinationSQ = float.MaxValue;
	internal Vector3 target;
	bool bDroppedCargo;

	// Start is called before the first frame update
	void Start()
    {
    }

	void doCargoDrop()
	{
		GameObject cargoBoxModel;
		AirDropBox[] AirDropBoxModels = System_AirDrop.airDropMgr.prefabsForBoxes;
		int idxModel = Random.RandomRange(0, AirDropBoxModels.Length);
		cargoBoxModel = GameObject.Instantiate(AirDropBoxModels[idxModel].gameObject);

		// Crate appears above the target at the plane's current altitude.
		Vector3 pos = target;
		pos.y = transform.position.y;
		cargoBoxModel.transform.position = pos;

		AirDropBox crate = cargoBoxModel.GetComponent<AirDropBox>();
		if(crate == null)
		{
			crate = cargoBoxModel.AddComponent<AirDropBox>();
		}
		// Set right after Instantiate, before the crate's Start reads it.
		crate.boxID = boxID;
	}

	// Update is called once per frame
	void Update()
    {
		if(!bDroppedCargo)
		{
			Vector3 dirVec = target - transform.position;
			dirVec.y = 0f; // only distance in x and z, ignoring height

			float sqrMagnitude = dirVec.sqrMagnitude;
			
			// At 100 units/s the plane rarely lands within the 0.5 radius, so a growing horizontal
			// distance means it has just passed the target.
			if(sqrMagnitude > prevDistanceToDestinationSQ || sqrMagnitude < 0.5f)
			{
				// Drop crate here
				doCargoDrop();
				bDroppedCargo = true;
				Destroy(gameObject, 10f); // it came from 1000 away at 100 a second: gone as far past the drop
			}

			prevDistanceToDestinationSQ = sqrMagnitude;
		}

		transform.position += transform.forward * speed * Time.deltaTime;
    }
}
