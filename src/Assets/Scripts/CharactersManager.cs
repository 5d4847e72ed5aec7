/*
 * Spawns characters from prefabs and holds shared spawn assets behind a static instance set in
 * Awake. spawnCharacter instantiates the prefab for the type and adds input, Character, audio and
 * CharacterAnimator components; for the local player it also adds a controller and navigation
 * obstacle and makes a main camera if none exists. World-unit sizes are divided by the prefab
 * scale so the added shapes match the scaled model.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharactersManager : MonoBehaviour{

	public Material baseClothMat;
	public GameObject[] characters;
	public GameObject pfb_chute;
	public RuntimeAnimatorController animCtrl;
	public Texture[] skinTextures;
	public static float CHARACTER_RADIUS = 0.25f;
	public static float CHARACTER_HEIGHT = 1.65f;
	 
	public static CharactersManager instance;
	void Awake()
	{
		CharactersManager.instance = this;
	}

	public GameObject instantiateChute()
	{
		if(this.pfb_chute == null)
			return null;
		return UnityEngine.Object.Instantiate(pfb_chute);
	}
	
	public GameObject spawnCharacter(CharacterType chType, Vector3 p, bool bLocalPlayer= true,bool bAddChute = false)
	{
		int charIndex;
		// Knubles uses characters[0]; every other type uses characters[1].
		if(chType == CharacterType.Knubles)
		{
			charIndex = 0;
		}
		else
		{
			charIndex = 1;
		}

		GameObject characterPrefab = characters[ charIndex ];

		var scale = characterPrefab.transform.localScale.x;

		// f undoes the prefab scale: at scale 0.01, f is 100, so the controller height is 165
		// local units, which is 1.65 in world units.
		var f = 1f/scale;

		GameObject go = GameObject.Instantiate(characterPrefab);
		go.layer = LayerMask.NameToLayer("Character");
		go.transform.position = p;
		go.active = true;
		
		if(bLocalPlayer)
		{
			var controller = go.AddComponent<CharacterController>();
			controller.height = CHARACTER_HEIGHT *f;
			controller.radius = CHARACTER_RADIUS *f;
			controller.slopeLimit = 50;
			controller.center = new Vector3(0, CHARACTER_HEIGHT/2 + 0.05f, 0) *f;
		}

		// The obstacle is 1.5 times the controller's size.
		if(bLocalPlayer)
		{
			var navMeshObs = go.AddComponent<UnityEngine.AI.NavMeshObstacle>();
			navMeshObs.shape = UnityEngine.AI.NavMeshObstacleShape.Capsule;
			navMeshObs.radius = CHARACTER_RADIUS *f *1.5f;
			navMeshObs.height = CHARACTER_HEIGHT * f* 1.5f;
		}

		CharacterInput ci = go.AddComponent<CharacterInput>();

		Character playerCh = go.AddComponent<Character>();
		playerCh.characterType = chType;
		playerCh.chrAudio = go.AddComponent<CharacterAudio>();

        if( bLocalPlayer )
        {
        	var netPlayerCh = go.AddComponent<PlayerCharacter>();
        	if(UnityEngine.Camera.main == null)
				{
					GameObject cg = new GameObject("MyCharacterManagerCam");
					cg.tag = "MainCamera";
					Camera c = cg.AddComponent<Camera>();
			        cg.AddComponent<AutoCameraUpdater>();
					cg.AddComponent<AudioListener>();
					c.near = 0.1f;
				}
        	
        	playerCh.bLocalPlayer = true;
        }

		playerCh.characterIndex = charIndex;
		
		Animator an = go.GetComponent<Animator>();
		// Added after Character and CharacterInput, which its Start looks up.
		CharacterAnimator chAnimator =  go.AddComponent<CharacterAnimator>();
       	an.runtimeAnimatorController = this.animCtrl;
       	an.applyRootMotion = false;
 	 		 
		if(bAddChute)
		{
			playerCh.enableParachute();
		}


		return go;	
	}
	
 

	


	void Update () {
	}
}
