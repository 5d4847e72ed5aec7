/*
 * Counts a timeout down in game-speed-scaled time, then hides a character by disabling and
 * deactivating its skinned meshes and every object carrying a rigidbody, and removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterHideAftertime : MonoBehaviour {

	public float timeout = 10;
	
	void hideCharacter()
	{
		var comps = GetComponentsInChildren<SkinnedMeshRenderer>();
        for( int i = 0; i < comps.Length; ++i )
        {
			comps[i].enabled = false;
			comps[i].gameObject.active = false;
			
        }

		var rags = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody r in rags){
			r.gameObject.active = false;
		}
		
		this.enabled = false;
		Destroy(this);
	}

	// Update is called once per frame
	void Update () {
		timeout -= Time.deltaTime * System_Main.gameSpeed;
		if(timeout < 0)
		{
			this.hideCharacter();	
		}		
	}
}
