/*
 * Sets the water material's horizon colour from time, a 0–24 hour value, blending between the
 * night and midday colours.
 */
using UnityEngine;

public class Daytime : MonoBehaviour
{
	public GameObject WaterMat;
	public Color NightWaterCol;
	public Color MidDayWaterCol;
	public float time;
	void Update()
	{
		if (!this.gameObject.active)
			return; 
		
		Vector3 c = new Vector3 (255 * MidDayWaterCol.r, 255 * MidDayWaterCol.g, 255 * MidDayWaterCol.b);
		Vector3 v = new Vector3 (255 * NightWaterCol.r, 255 * NightWaterCol.g, 255 * NightWaterCol.b);

		//0-24
		Vector3 res;
		float lerp;
		float t = time;
		// Dawn ramps from 5 to 8 (6.5 gives 0.5), midday holds 1 until 18, and dusk falls from 1
		// at 18 to 0 at 20 (19 gives 0.5).
		if (t < 12.0f) 
		{
			if (t < 5)
				lerp = 0.0f;
			else if (t > 8)
				lerp = 1.0f;
			else 
			{
				//5 6 7 8
				//3 2 1 0
				lerp = (t - 5) / 3;
			}

		}
		else if (t < 18) 
		{
			lerp = 1.0f;
		} 
		else 
		{
			if (t > 20)
				lerp = 0.0f;
			else
				lerp = (20 - t) / 2;
		}

		res = Vector3.Lerp (v, c, lerp);
		// Scales back from 0–255 and sets alpha to 0.
		WaterMat.GetComponent<MeshRenderer>().material.SetColor ("_horizonColor", new Vector4 ((res.x/255.0f), (res.y / 255.0f), (res.z / 255.0f), 0.0f));
	}
}
