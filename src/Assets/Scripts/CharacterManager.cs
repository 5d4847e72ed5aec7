/*
 * Serializable data for a character's body, head and clothing slots. Each slot has a high-detail
 * and a low-detail GameObject, and show or setVisible turns on only the one for the requested
 * level. A clothing variation reaches its slot through owner. When made visible, it takes that
 * slot's active object, assigns the shared cloth material from CharactersManager.instance, and
 * pushes its stored texture and color through a MaterialPropertyBlock on that renderer.
 */
using UnityEngine;

[System.Serializable]
public class CharacterClothVariation {
    public string name;
    public string description;

    //Material to apply
    public Material mat;

    public Texture tex;
    //if this part supports colors
    public bool supportColors;

    public int price;

    [HideInInspector]
    public CharacterSubmesh owner;

    [HideInInspector]
    public int varID;

    //is the variation active
    [HideInInspector]
    public bool active;

    //is this clothing visible
    internal bool bVisible = false;

    [HideInInspector]
    public Color color = Color.white;

    /// <summary>
    /// Created lazily on first use, then reused for every update.
    /// </summary>
    [HideInInspector]
    private MaterialPropertyBlock propBlock;

    /// <summary>
    /// Set only in setVisible. Until then, SetColor and SetTex store their values without applying
    /// them.
    /// </summary>
    [HideInInspector]
    private SkinnedMeshRenderer skinnedRenderer;

    /// <summary>
    /// Reads the renderer's current block and overwrites _ClothColor, plus _ClothTex when tex is
    /// set, then writes the block back. Other properties are kept, and a null tex leaves any
    /// earlier texture in place.
    /// </summary>
    private void UpdateMatPropertyBlock()
    {
        if (propBlock == null)
        {
            propBlock = new MaterialPropertyBlock();
        }

        if (skinnedRenderer == null)
        {
            return;
        }

        skinnedRenderer.GetPropertyBlock(propBlock);

        propBlock.SetColor("_ClothColor", color);

        if (tex != null)
        {
            propBlock.SetTexture("_ClothTex", tex);
        }

        skinnedRenderer.SetPropertyBlock(propBlock);
    }

    internal void SetColor(Color col)
    {
        // Parts that don't support colors are forced back to white, whatever color is passed.
        if (!supportColors)
        {
            color = Color.white;
            UpdateMatPropertyBlock();
        }
        else
        {
            color = col;
            UpdateMatPropertyBlock();
        }
    }

    internal void SetTex(Texture newTex)
    {
        tex = newTex;
        UpdateMatPropertyBlock();
    }

    //enable mesh renderer for this variation
    internal void setVisible(bool bVis, CharDetailLevel l)
    {
        bVisible = bVis;

        if (!bVis)
        {
            owner.lowPoly.active = false;
            owner.highPoly.active = false;
            return;
        }

        // l must be Low or High. Any other value leaves g null when GetComponent is called.
        GameObject g = null;

        if (l == CharDetailLevel.Low)
        {
            owner.highPoly.active = false;
            owner.lowPoly.active = true;
            g = owner.lowPoly;
        }
        else if (l == CharDetailLevel.High)
        {
            owner.lowPoly.active = false;
            owner.highPoly.active = true;
            g = owner.highPoly;
        }

        skinnedRenderer = g.GetComponent<SkinnedMeshRenderer>();

        // The material is reassigned on every show, then SetTex and SetColor reapply the stored
        // values to the newly chosen renderer.
        skinnedRenderer.material = CharactersManager.instance.baseClothMat;

        SetTex(tex);
        SetColor(color);
    }

    public SleeveMode getSleeveMode() {
        return owner.sleeve;
    }

}

[System.Serializable]
public class CharacterBodyMesh {
    public SleeveMode sleeves;
    public GameObject highPoly;
    public GameObject lowPoly;

    internal void hide() {
        highPoly.active = false;
        lowPoly.active = false;
    }

    /// <summary>
    /// Any level other than Low or High leaves both objects unchanged.
    /// </summary>
    internal void show(CharDetailLevel l) {
        if (l == CharDetailLevel.Low) {
            highPoly.active = false;
            lowPoly.active = true;
        } else if (l == CharDetailLevel.High) {
            lowPoly.active = false;
            highPoly.active = true;
        }
    }
}

[System.Serializable]
public class CharacterHeadMesh {
    public GameObject highPoly;
    public GameObject lowPoly;

    internal void hide() {
        highPoly.active = false;
        lowPoly.active = false;
    }

    //setup the mesh
    internal void show(CharDetailLevel l) {
        if (l == CharDetailLevel.Low) {
            highPoly.active = false;
            lowPoly.active = true;
        } else if (l == CharDetailLevel.High) {
            lowPoly.active = false;
            highPoly.active = true;
        }
    }
}

[System.Serializable]
public class CharacterSubmesh {
    public string name;
    public ClothType clothType;
    public GameObject highPoly;
    public GameObject lowPoly;
    public SleeveMode sleeve;

    public CharacterClothVariation[] variations;
}
