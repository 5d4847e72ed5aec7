/*
 * Registers itself with System_GameZone on Awake, then places the zone at a fixed start point with
 * radius 1000 and scales its transform to match.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class GameZone : MonoBehaviour
{
    public float radius;
	public float safeCampSpotRadius = 90.0f;

	private float zoneHeight = 120.0f;
	
	private void Awake()
	{
		System_GameZone.gameZone = this;
		
		SetPos(new Vector3(657.0f, 0.0f, 485.0f));
		SetRadius(1000.0f);
	}

	public void SetRadius(float f)
	{
		radius = f;
		// Scale is the diameter on x and z with a fixed height, so radius 1000 gives (2000, 120,
		// 2000).
		var sc = new Vector3(radius * 2.0f, zoneHeight, radius * 2.0f);
		transform.localScale = sc;
	}

	public void SetPos(Vector3 v)
	{
		transform.position = v;
	}
}
