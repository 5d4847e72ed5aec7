using UnityEngine;

// Skins of the full-body (Knuckles) model: the texture of its "KnucklesMat" materials.
public class CharacterFullBodySkins : MonoBehaviour
{
    // by skin id: 0 red, 1 blue, 2 zombie, 3 yellow, 4 black
    public Texture[] skins;
    private int skinId;

    /// <summary>
    /// The id indexes skins directly, so an id outside that array throws.
    /// </summary>
    public void SetSkin(int id)
    {
        skinId = id;
        foreach (SkinnedMeshRenderer r in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            Material[] mats = r.materials;
            foreach (Material m in mats)
            {
                // Prefix match, because materials read through r.materials are per-renderer
                // instances whose names carry an added suffix.
                if (m.name.StartsWith("KnucklesMat"))
                {
                    m.mainTexture = skins[id];
                }
            }
            r.materials = mats;
        }
    }

    public int GetSkinId()
    {
        return skinId;
    }

    /// <summary>
    /// Team textures override the chosen skin; any other team keeps skinId.
    /// </summary>
    public Texture pickTextureForTeam(AITeam team)
    {
        if (team == AITeam.Zombies) return skins[2];
        if (team == AITeam.Reds) return skins[0];
        if (team == AITeam.Blues) return skins[1];
        return skins[skinId];
    }
}
