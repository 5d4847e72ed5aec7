/*
 * Drops a crate under physics with random drag and makes it an item box tagged with its network
 * box ID. Once it stays still for a moment, it removes the physics body, lets the parachute fall
 * away and shows smoke.
 */
using UnityEngine;

public class AirDropBox : MonoBehaviour
{
	public GameObject chute;
	public int boxID;

	GameObject smoke;
	Rigidbody rb;

	bool bLanded;
	float timeSinceNoVel;
	
	// Start is called before the first frame update
	void Start()
    {
		rb = gameObject.AddComponent<Rigidbody>();
		rb.constraints = RigidbodyConstraints.FreezeRotation;
		rb.drag = Random.Range(1.5f, 2.5f);
		rb.mass = 10f;
		rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		BoxOfItems boi = gameObject.AddComponent<BoxOfItems>();
		boi.cameFromAirDrop = true;
		boi.netBoxID = boxID;

		smoke = transform.Find("WhiteSmoke").gameObject;
		smoke.SetActive(false);
	}
	
	// Update is called once per frame
	void Update()
    {
		if(!bLanded)
		{
			if(rb != null)
			{
				if (rb.velocity.sqrMagnitude < 0.001f)
				{
					timeSinceNoVel += Time.deltaTime;

					// Resting needs more than 0.1 seconds of near-zero speed in a row, because any
					// movement in between resets the timer.
					if(timeSinceNoVel > 0.1f)
					{
						Destroy(rb);
						bLanded = true;
						chute.transform.SetParent(null);
						chute.AddComponent<AnimateParachuteFall>();
						
						smoke.SetActive(true);
					}
				}
				else
				{
					timeSinceNoVel = 0f;
				}
			}
		}
    }
}
