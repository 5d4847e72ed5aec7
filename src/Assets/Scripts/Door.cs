/*
 * Interactive door that swings its local Y angle between 0 and 90 degrees through Closed, Opening,
 * Open and Closing states. Each door registers with System_Interaction and a static list on Start
 * and leaves both on destroy; the list lets network code find a door by netDoorID. A local
 * interaction toggles the door and, during a networked game, reports the change; startOpening and
 * startClosing change state without reporting. The NavMeshObstacle carves only while the door is
 * fully open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Door : MonoBehaviour , Interactionable 
{
	
	DoorState state;
	float curAngle;
	public int netDoorID;
	
	MeshRenderer mr;
	
	/// <summary>
	/// At 80 degrees per second a door opens in about 1.1 seconds; at 45 it closes in 2.
	/// </summary>
	float openSpeed = 80; // in degrees per second
	float closeSpeed = 45; // in degrees per second
	
	public bool isClosed()
	{
		return this.state == DoorState.Closed;
	}
	
	public static List<Door> doors = new List<Door>();
	// Use this for initialization
	
	void Start () {
		if(System_Interaction.singleton != null)
		{
			System_Interaction.singleton.RegisterInteraction(this);
		}
		mr = GetComponent<MeshRenderer>();
		doors.Add(this);

		nmo = this.gameObject.GetComponent<UnityEngine.AI.NavMeshObstacle>();
		if(nmo == null)
		{
			nmo = this.gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
		}
		nmo.carving = false;
		this.nmo.enabled = false;
	}
	UnityEngine.AI.NavMeshObstacle nmo;
	
	
	public Vector3 GetInteractionablePosition()
	{
		return this.mr.bounds.center;
	}
	
	
	public GameObject GetTarget()
	{
		return gameObject;
	}
	
	public string GetHint()
	{
		if(this.state == DoorState.Closed)
			return "OPEN";
		else if(this.state == DoorState.Open)
			return "CLOSE";
			
		return string.Empty;
	}
	
	/// <summary>
	/// True only when the door is at rest, open or closed.
	/// </summary>
	public bool GetState()
	{
		if(this.state == DoorState.Closed || this.state == DoorState.Open){
			return true;
		}
		return false;
	}
	
	public InteractionIconType GetInteractionIcoType()
	{
		return InteractionIconType.Door;
	}
	
	public void startClosing()
	{
		this.state = DoorState.Closing;
	}
	public void startOpening()
	{
		this.state = DoorState.Opening;
	}
	
	/// <summary>
	/// Interactions during Opening or Closing are ignored.
	/// </summary>
	public void OnLocalPlayerInteraction()
	{
		if(this.state == DoorState.Closed)
		{
			if(NetGame.state == NetGameState.Playing)
				NetGame.Singleton.OnDoorStartedOpening(this.netDoorID);
			this.state = DoorState.Opening;
		}
		else if(this.state == DoorState.Open)
		{
			this.state = DoorState.Closing;
			if(NetGame.state == NetGameState.Playing)
				NetGame.Singleton.OnDoorStartedClosing(this.netDoorID);
		}
	}
	
	
	void OnDestroy()
	{
		doors.Remove(this);
		if(System_Interaction.singleton != null)
		{
			System_Interaction.singleton.UnregisterInteraction(this);
		}
	}
	 
	// Update is called once per frame
	void Update () {
		if(this.state == DoorState.Opening)
		{
			curAngle += Time.deltaTime * openSpeed;
			// Clamping to 90 keeps a long frame from overshooting before the obstacle starts
			// carving the doorway.
			if(curAngle >= 90)
			{
				curAngle = 90;
				state = DoorState.Open;
				nmo.carving = true;
				this.nmo.enabled = true;
			}
			
			Vector3 euler = transform.localEulerAngles;
			euler.y = curAngle;
			transform.localEulerAngles = euler;
		}
		
		if(this.state == DoorState.Closing)
		{
			curAngle -= Time.deltaTime * closeSpeed;
			if(curAngle <= 0)
			{
				curAngle = 0;
				state = DoorState.Closed;
				nmo.carving = false;
				this.nmo.enabled = false;
			}
			
			Vector3 euler = transform.localEulerAngles;
			euler.y = curAngle;
			transform.localEulerAngles = euler;
		}
	}

	/// <summary>
	/// Linear scan that skips destroyed entries and returns the first door with that ID, or null.
	/// </summary>
	internal static Door findDoorForID(int netDoorIndex)
	{
		for(int i = 0;i< Door.doors.Count;i++)
		{
			if(Door.doors[i] == null)
				continue;

			if(Door.doors[i].netDoorID == netDoorIndex)
				return Door.doors[i];
		}
		return null;
	}
}
