using UnityEngine;

// a breakable part of a vehicle model: its intact (_ok) and damaged (_dam) objects
public class VehicleComponent
{
	public string name;
	public GameObject ok;
	public GameObject dam;
	public VehicleComponentType type;
}
