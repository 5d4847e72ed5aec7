using UnityEngine;

// the volume (its BoxCollider) in which AIManager drops random items
public class ItemsSpawnBox : MonoBehaviour
{
	public static ItemsSpawnBox Singleton;

	void Awake()
	{
		Singleton = this;
	}

	public static Vector3 getRandomPos()
	{
		Bounds b = Singleton.GetComponent<BoxCollider>().bounds;
		return new Vector3(Random.Range(b.min.x, b.max.x), Random.Range(b.min.y, b.max.y), Random.Range(b.min.z, b.max.z));
	}
}
