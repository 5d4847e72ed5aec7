using UnityEngine;

// a trigger (layer 14) that, the first time the player walks in, spawns an AI at each of its spawn points
public class TriggerOneTimeSpawn : MonoBehaviour
{
    public AITeam team = AITeam.None;
    public Transform[] spawnPoints;

    /// <summary>
    /// Set before spawning and never reset, so only the first entry spawns anything.
    /// </summary>
    private bool bTriggered = false;

    public void onPlayerEntered(PlayerCharacter pc)
    {
        if (bTriggered)
        {
            return;
        }
        bTriggered = true;
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            System_AI.aiMgr.spawnAI(spawnPoints[i].position, team, ItemType.None);
        }
    }
}
