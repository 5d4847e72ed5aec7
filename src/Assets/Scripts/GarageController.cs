/*
 * Builds a posed display character in the garage on Start, or spawns nothing if CharactersManager
 * or the spawn point is missing. It spawns a character at presentationChrSpawn and removes its
 * Character and CharacterController components. It then parents the character to the spawn point
 * in a sitting pose and gives both named body meshes hdMesh. Finally it dresses the character from
 * values saved in System_SimplyData: skin, clothing slots and colors.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class GarageController : MonoBehaviour
{
    public Mesh hdMesh;
    private Character presentationChr;
	public Transform presentationChrSpawn;
	

	/// <summary>
	/// This is static, so it keeps its value across scene loads for the rest of the process, and
	/// the clothing reset below runs once per run.
	/// </summary>
	static bool wasFirstTimeSetup;
	
	private void spawnPresentationChar()
	{
		if(CharactersManager.instance == null)
		{
			return;
		}
		if(presentationChrSpawn == null)
		{
			return;
		}
		
		var chrType = CharacterType.Knubles;
        
		// The scale is read before reparenting so it can be multiplied by 1.5 afterwards.
		presentationChr = CharactersManager.instance.spawnCharacter(chrType, presentationChrSpawn.position, false, false).GetComponent<Character>();
        Vector3 chrScale = presentationChr.transform.localScale;

        // Team and team skin are applied while the Character component still exists, and then that
        // component is destroyed.
        var aiComponent = presentationChr.gameObject.GetComponent<Character>();
        if (aiComponent != null)
        {
            aiComponent.team = AITeam.Reds;
            aiComponent.setupSkinForTeamIfRequired();
            Destroy(aiComponent);
        }

        Destroy(presentationChr.gameObject.GetComponent<CharacterController>());
        presentationChr.enableAnimationOverride();
		presentationChr.setAnimation(CharacterState.SittingIdle);
		presentationChr.setTorsoAnimation(CharacterTorsoState.Unarmed);
		presentationChr.setBAllowHeadLook(false);
        // The character is parented before its rotation and local position are set, so it sits
        // exactly on the spawn point, turned 180 degrees about y in world space.
        presentationChr.transform.SetParent(presentationChrSpawn);
        presentationChr.transform.localScale = chrScale * 1.5f;
        
		presentationChr.transform.rotation = Quaternion.Euler(new Vector3(0,180,0));
		presentationChr.transform.localPosition = new Vector3(0,0,0);

        // The normal body and the low-poly body both get the same hdMesh. If either lookup fails,
        // that body is skipped.
        var transformBody = presentationChr.transform.FindDeepChild("ugandanv2body");
        if (transformBody != null)
        {
            var skinnedMeshBody = transformBody.GetComponent<SkinnedMeshRenderer>();
            if (skinnedMeshBody != null)
            {
                skinnedMeshBody.sharedMesh = hdMesh;
            }
        }
        var transformBodyLowPoly = presentationChr.transform.FindDeepChild("ugandanv2body_lowPoly");
        if (transformBodyLowPoly != null)
        {
            var skinnedMeshBodyLowPoly = transformBodyLowPoly.GetComponent<SkinnedMeshRenderer>();
            if (skinnedMeshBodyLowPoly != null)
            {
                skinnedMeshBodyLowPoly.sharedMesh = hdMesh;
            }
        }

        presentationChr.SetSkin(System_SimplyData.GetInt("skin_id"));
        presentationChr.name = "PresentationCharacter";

        // In this mode, the first garage visit of a run sets all three clothing slots to -1 before
        // the clothes are applied below.
        if (System_Settings.is1Play)
        {
            if(!wasFirstTimeSetup)
            {
                System_SimplyData.SetInt("cloth_shirt", -1);
                System_SimplyData.SetInt("cloth_shoes", -1);
                System_SimplyData.SetInt("cloth_legs", -1);
                wasFirstTimeSetup = true;
            }
        }

        CharacterAddons addons = presentationChr.GetComponent<CharacterAddons>();
        if (addons != null)
        {
            addons.setupPlayerAddons();
        }

        CharacterClothes clothes = presentationChr.GetComponent<CharacterClothes>();
        if (clothes != null)
        {
            clothes.setLegs(System_SimplyData.GetInt("cloth_legs"));
            clothes.setShirt(System_SimplyData.GetInt("cloth_shirt"));
            clothes.setShoes(System_SimplyData.GetInt("cloth_shoes"));

            clothes.SetSkinColor(System_Main.SkinColorIdToColor(System_SimplyData.GetInt("skin_color_id")));
            clothes.setLegsColor(System_Main.ClothColorIdToColor(System_SimplyData.GetInt("cloth_legs_colorId")));
            clothes.setShirtColor(System_Main.ClothColorIdToColor(System_SimplyData.GetInt("cloth_shirt_colorId")));
            clothes.setShoesColor(System_Main.ClothColorIdToColor(System_SimplyData.GetInt("cloth_shoes_colorId")));
        }
	}

	void Start()
	{
		if(presentationChr == null)
			spawnPresentationChar();
	}
}
