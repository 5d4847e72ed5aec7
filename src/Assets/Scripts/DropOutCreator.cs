/*
 * Builds the drop-out arena at start. A 16 by 16 tile board is generated and grouped under one
 * parent, and each returned tile gets a spawn point two units above it. Once the AI manager
 * exists, everyone is forced to respawn onto the board.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropOutCreator : MonoBehaviour
{
    public Material tileMat;
    public GameObject pfb_spawnPoint;
    // Use this for initialization
    void Start()
    {

        ProceduralGeneratorLibrary pgl = new ProceduralGeneratorLibrary();
        List<GameObject> golist = pgl.CreateTilesBoard(16, 16, 2.25f, 0.05f, 0.5f, true, tileMat);

        GameObject gocontainer = new GameObject("PlatformsParentDropOut");
        foreach (GameObject go in golist)
        {
            go.transform.SetParent(gocontainer.transform);
            GameObject gospawn = Instantiate(pfb_spawnPoint);
            gospawn.transform.position = go.transform.position + Vector3.up * 2;
        }


        Invoke("doRespawn", 0.1f);
    }
    void doRespawn()
    {
        if (System_AI.aiMgr != null)
        {
            System_AI.aiMgr.forceEverybodyRespawn();
        } else
        {
            // Retries every half second until the AI manager has been created.
            Invoke("doRespawn", 0.5f);
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
}
