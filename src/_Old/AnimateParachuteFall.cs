using UnityEngine;

public class AnimateParachuteFall : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
		Vector3 pos = transform.position;
		pos.y -= Time.deltaTime * 5f;
		transform.position = pos;

		// Falls at 5 units per second until below -100.
		if(pos.y < -100f)
		{
			Destroy(gameObject);
		}
	}
}
