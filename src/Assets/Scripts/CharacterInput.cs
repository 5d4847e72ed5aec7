using UnityEngine;
using UnityEngine.UI;

public class CharacterInput : MonoBehaviour {
	public float forwardMove;
	public float sideMove;
	public bool bAimScope;
	public bool bAttack;
	public bool bAim;
	public float yaw,pitch;
	public bool bSprint;
	public float camYaw;

	// Character towards dir
   internal void setupMovingTowards(UnityEngine.Vector3 dir)
	{
		// Heading of dir in degrees, measured from +Z toward +X; e.g. dir (1,0,0) gives 90.
		float Angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
		
		// Get the target influenced yaw.
		float YawDifference = Angle - ( yaw);
		// Calculate a forwardMove and sideMove influenced by angle difference to global input.
		forwardMove =  -Mathf.Cos(YawDifference * Mathf.Deg2Rad);
		sideMove =  -Mathf.Sin(YawDifference * Mathf.Deg2Rad);

	}

}
