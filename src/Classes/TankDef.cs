/*
 * Holds a tank's two materials, one for damaged and one for working.
 */
using UnityEngine;

public class TankDef : MonoBehaviour
{
	public Material mat_damaged;
	public Material mat_working;
}
