using UnityEngine;

/// <summary>
/// Unity serializes the public fields and they are set in the Inspector.
/// </summary>
public class ObjectAlongSpline : MonoBehaviour
{
	public GameObject prefab;
	public float sideDistance = 5.0f;
	public float interval = 10.0f;
	public float scale = 1.0f;
	public float upDistance;
	public float yawRotation;
	// Use this for initialization
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
