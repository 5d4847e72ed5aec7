/*
 * Gives a falling object continuous collision; after over a second, once it moves below 0.1 units
 * per second, removes its rigidbody, collider and this script, and marks it static.
 */
using UnityEngine;

public class RemoveRigidBodyAfterFall : MonoBehaviour
{
	Rigidbody rb;
	float passedTime;

	void Start()
	{
		rb = GetComponent<Rigidbody>();
		rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
	}

	void Update()
	{
		if ( rb.velocity.magnitude < 0.1f && passedTime > 1.0f )
		{
			Destroy(this);
			Destroy(rb);
			Destroy(this.gameObject.GetComponent<Collider>());
			this.gameObject.isStatic = true;
			return;
		}
		passedTime += Time.deltaTime;
	}

}
