/*
 * Floats a Rigidbody using four downward rays from the bottom corners of its BoxCollider. Each
 * physics step, FixedUpdate builds the four corners in local space, converts them to world space,
 * and passes each one to ApplyWaterForce. A ray that hits within hoverHeight adds an upward
 * acceleration at that corner, scaled by how far the hull sits below hoverHeight, plus linear and
 * angular damping. The suspension fields are only reset in Awake.
 */
using Unity.Collections;
using UnityEngine;

public class testhover : MonoBehaviour
{
    private float m_suspensionCompressionPrev;
    private float m_suspensionCompression;
    public float hoverHeight = 3.5f;
    public float hoverForce = 65f;
    public float spring = 35000;
    public float damper = 4500;
    public float m_wheelRadius = 0.5f;
    public float m_suspensionDistance = 1;
    public bool m_isGrounded;
    public float stability = 0.3f;
    public float speed = 2f;
    public float linearDamping = 1f;
    public float angularDamping = 1f;

    // Start is called before the first frame update
    void Start()
    {

    }

    void ApplyWaterForce(Vector3 pos)
    {
        Rigidbody rb = GetComponent<Rigidbody>();

        Ray ray = new Ray(pos, -transform.up);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, hoverHeight))
        {
            // Calculate the distance from the surface and the "error" relative
            // to the floating height.
            float  heightDif = (hoverHeight - hit.distance) / hoverHeight;

            // The local variable shadows the field, so the field is read through this.
            Vector3 hoverForce = Vector3.up * heightDif * this.hoverForce;

            rb.AddForceAtPosition(hoverForce, pos, ForceMode.Acceleration);

            Debug.DrawRay(pos, Vector3.down * hoverHeight, Color.green);

            // The damping runs once for every corner that hits, so with all four grounded the
            // velocity shrinks by four times velocity × linearDamping × fixedDeltaTime in each
            // step.
            rb.AddForce(-rb.velocity * linearDamping * Time.fixedDeltaTime, ForceMode.VelocityChange);
            rb.AddTorque(-rb.angularVelocity * angularDamping * Time.fixedDeltaTime,ForceMode.VelocityChange);
        }
        else
        {
            Debug.DrawRay(pos, Vector3.down * hoverHeight, Color.red);
        }
    }

    void Awake()
    {
        m_suspensionCompressionPrev = 0f;
        m_suspensionCompression = 0f;
    }

    void FixedUpdate()
    {
        // Get the components
        Rigidbody rb = GetComponent<Rigidbody>();
        BoxCollider bc = GetComponent<BoxCollider>();

        // Calculate the 4 magnet points
        Vector3 center = bc.center;
        // Moves the centre down to the bottom face of the box, where all four corners lie.
        center.y -= bc.size.y / 2;

        Vector3 fr = center;
        fr.x += bc.size.x / 2;
        fr.z += bc.size.z / 2;

        Vector3 bl = center;
        bl.x -= bc.size.x / 2;
        bl.z -= bc.size.z / 2;

        Vector3 fl = center;
        fl.x -= bc.size.x / 2;
        fl.z += bc.size.z / 2;

        Vector3 br = center;
        br.x += bc.size.x / 2;
        br.z -= bc.size.z / 2;

        // Convert the magnet points to world coordinates
        fr = rb.transform.TransformPoint(fr);
        bl = rb.transform.TransformPoint(bl);
        fl = rb.transform.TransformPoint(fl);
        br = rb.transform.TransformPoint(br);

        ApplyWaterForce(fr);
        ApplyWaterForce(bl);
        ApplyWaterForce(fl);
        ApplyWaterForce(br);
    }
}
