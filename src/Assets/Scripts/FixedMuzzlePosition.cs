/*
 * Holds the weapon muzzle's world pose as CharacterAnimator saves it each LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

 
public class FixedMuzzlePosition : MonoBehaviour 
{
	public Vector3 savedPosition;
	public Quaternion savedRotation;
	public Vector3 savedRight;
}
