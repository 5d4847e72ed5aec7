using UnityEngine;

public class TextRotation : MonoBehaviour
{
	Vector3 eu;
	// Start is called before the first frame update
	void Start()
    {
	}
	
	// Update is called once per frame
	void Update()
    {
		// Copy only the camera's yaw; x and z stay zero, keeping it upright.
		eu.y = Camera.main.transform.eulerAngles.y;
		transform.eulerAngles = eu;
    }
}
