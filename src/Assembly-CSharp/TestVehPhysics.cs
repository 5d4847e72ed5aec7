/*
 * Drives a test car body: in Update, W and S set a forward or reverse control value from the keys,
 * and the time from rolling to 100 km/h is measured and logged. In FixedUpdate the Rigidbody speed
 * is capped at 200 km/h and motor torque scaled by that control value is applied to every listed
 * wheel.
 */
using UnityEngine;

public class TestVehPhysics : MonoBehaviour
{
    Rigidbody rb;

    public WheelCollider[] wheels;

    private float controlVertical;
    private float controlHorizontal;

    private float time_1to100start = 0;
    private float time_1to100finish = 0;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    // Use this for initialization
    void Start () {
		
	}
	
	void FixedUpdate () {
        float maxSpeed = 200.0f;
        // Converts km/h to m/s: 200 / 3.6 is about 55.6 m/s.
        float maxSpeedMetersPerSecond = maxSpeed / 3.6f;

        Vector3 velocity = rb.velocity;

        // Max speed.
        if (velocity.magnitude > maxSpeedMetersPerSecond)
        {
            rb.velocity = rb.velocity.normalized * maxSpeedMetersPerSecond;
        }

        // Apply torque.
        for (int i = 0; i < wheels.Length; i++)
        {
            WheelCollider w = wheels[i];

            // W alone gives +160000, S alone gives -160000, and both or neither give 0.
            w.motorTorque = 160000f * controlVertical;
        }
    }

    public float GetSpeedKmh()
    {
        // Speed in m/s times 3.6 gives km/h.
        return rb.velocity.magnitude * 3.6f;
    }

    // Update is called once per frame
    void Update () {
        float wIsPressed = Input.GetKey(KeyCode.W) ? 1 : 0;
        float sIsPressed = Input.GetKey(KeyCode.S) ? 1 : 0;
        float aIsPressed = Input.GetKey(KeyCode.A) ? 1 : 0;
        float dIsPressed = Input.GetKey(KeyCode.D) ? 1 : 0;

        float sideWays = -aIsPressed + dIsPressed;

        this.controlVertical = -sIsPressed + wIsPressed;
        this.controlHorizontal = sideWays;

        // Measure time to reach 100kmh.
        float speed = GetSpeedKmh();

        // Wait a second before starting.
        if (speed > 0.5f && time_1to100start == 0 && Time.time > 1)
        {
            // Starts the timer once, after the first second of play, when the speed exceeds 0.5
            // km/h.
            time_1to100start = Time.time;
        }
        // Stop that shit.
        if (speed >= 100 && time_1to100finish == 0)
        {
            // Records and logs once only; neither timestamp is ever reset.
            time_1to100finish = Time.time;
            Debug.Log("1 to 100 kmh: " + (time_1to100finish - time_1to100start));
        }
    }
}
