using UnityEngine;

public class ParachuteFallWithoutPlayer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Sinks one unit per second and is destroyed below y = -10.
        this.transform.Translate(0, -Time.deltaTime, 0 );
        if (this.transform.position.y < -10)
        {
            Destroy(this.gameObject);
        }
    }
}
