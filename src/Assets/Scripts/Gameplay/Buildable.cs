/*
 * Holds a buildable piece's type, build cost, health and grid placement, maps its type to a short
 * name, and takes damage. Damage is ignored on a floor while the build system counts fewer than
 * two floors. Otherwise health drops, and at zero or below the build system is told before the
 * object is destroyed and true is returned.
 */
using UnityEngine;

public class Buildable : MonoBehaviour
{
	public BuildableType type;
	public ItemType[] reqTypes;
	public int[] reqCnts;
	public int health = 100;

	// These are needed to be sent to other players
	[HideInInspector]
	public int gridX;
	[HideInInspector]
	public int gridY;
	[HideInInspector]
	public int gridZ;
	[HideInInspector]
	public int rotIndex;

	public string getStringName()
	{
		if(type == BuildableType.Floor)
		{
			return "floor";
		}
		else if(type == BuildableType.Wall)
		{
			return "wall";
		}
		else if(type == BuildableType.Floor_Catcher)
		{
			return "catcher";
		}
		else if(type == BuildableType.WallBalustrade)
		{
			return "balustrade";
		}
		else if(type == BuildableType.Stairs)
		{
			return "stairs";
		}
		else if(type == BuildableType.WallWithWindow)
		{
			return "window";
		}

		return "object";
	}
	
	public bool applyDamage(int d)
	{
		if(type == BuildableType.Floor)
		{
			int count = BuildSystem.Singleton.countBuildablesForType(BuildableType.Floor);
			
			if(count < 2)
			{
				return false; // At least one floor must remain
			}
		}
		
		health -= d;
		
		if(health <= 0)
		{
			// Notify BuildSystem
			BuildSystem.Singleton.onBuildableDestroyed(this);

			Destroy(gameObject);
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Shark damage removes one point per call, so with the default 100 health a piece falls on the
	/// hundredth hit.
	/// </summary>
	public bool applySharkDamage()
	{
		return applyDamage(1);
	}


	// Start is called before the first frame update
	void Start()
    {
        
    }

}
