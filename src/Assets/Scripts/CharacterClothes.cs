/*
 * Awake sorts each submesh's variations into per-type lists and numbers them by their place there,
 * which is the id the set methods take; it then shows the head at the detail level set by the
 * graphics setting. Wearing hides every variation in a list and shows only the chosen one.
 * setShirt also shows just the body meshes whose sleeve mode matches the shirt. Colour and skin
 * calls reach the whole list, or every body and head renderer at both detail levels.
 */
using UnityEngine;
using System.Collections.Generic;

// Clothing of the human rig: the variations of its cloth submeshes, worn one per slot (-1 = none),
// and the skin and eyes of its body and head meshes.
public class CharacterClothes : MonoBehaviour
{
    public CharacterSubmesh[] submeshes;
    // one body a sleeve mode: the one matching the shirt's sleeves is shown
    public CharacterBodyMesh[] bodies;
    public CharacterHeadMesh head;
    public Renderer eyes;

    public List<CharacterClothVariation> shirts = new List<CharacterClothVariation>();
    public List<CharacterClothVariation> shoes = new List<CharacterClothVariation>();
    public List<CharacterClothVariation> legs = new List<CharacterClothVariation>();
    public List<CharacterClothVariation> pants = new List<CharacterClothVariation>();

    /// <summary>
    /// -1 when no shirt is worn; otherwise an index into shirts.
    /// </summary>
    private int curShirt = -1;

    void Awake()
    {
        foreach (CharacterSubmesh sm in submeshes)
        {
            List<CharacterClothVariation> list = null;
            if (sm.clothType == ClothType.Shirt) list = shirts;
            if (sm.clothType == ClothType.Shoes) list = shoes;
            if (sm.clothType == ClothType.Legs) list = legs;
            if (sm.clothType == ClothType.Pants) list = pants;
            // Submeshes of other cloth types are skipped and get no id.
            if (list == null) continue;
            foreach (CharacterClothVariation v in sm.variations)
            {
                v.owner = sm;
                // varID is the position in the type's list across all submeshes; two shirt
                // submeshes with 3 and 2 variations give ids 0-2 and 3-4.
                v.varID = list.Count;
                list.Add(v);
            }
        }
        head.show(detailLevel());
    }

    // the high-poly meshes at the top graphics quality (setting 0), the low-poly ones below it
    CharDetailLevel detailLevel()
    {
        return System_SimplyData.GetInt("graphics_quality") == 0 ? CharDetailLevel.High : CharDetailLevel.Low;
    }

    void wear(List<CharacterClothVariation> list, int id)
    {
        CharDetailLevel l = detailLevel();
        foreach (CharacterClothVariation v in list)
        {
            v.setVisible(false, l);
        }
        // An id out of range, such as -1, leaves every variation in the list hidden.
        if (id >= 0 && id < list.Count)
        {
            list[id].setVisible(true, l);
        }
    }

    void setColor(List<CharacterClothVariation> list, Color col)
    {
        foreach (CharacterClothVariation v in list)
        {
            v.SetColor(col);
        }
    }

    int getRandomSupportingColorsIndex(List<CharacterClothVariation> list)
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].supportColors) ids.Add(i);
        }
        // Returns -1 when no variation takes colours, and wear treats -1 as nothing worn.
        return ids.Count == 0 ? -1 : ids[Random.Range(0, ids.Count)];
    }

    List<Renderer> skinRenderers()
    {
        // Collects both the high- and low-poly renderers of every body and of the head, so a skin
        // change reaches whichever mesh is shown.
        List<Renderer> res = new List<Renderer>();
        foreach (CharacterBodyMesh b in bodies)
        {
            res.Add(b.highPoly.GetComponent<Renderer>());
            res.Add(b.lowPoly.GetComponent<Renderer>());
        }
        res.Add(head.highPoly.GetComponent<Renderer>());
        res.Add(head.lowPoly.GetComponent<Renderer>());
        return res;
    }

    public void setShirt(int id)
    {
        wear(shirts, id);
        curShirt = id >= 0 && id < shirts.Count ? id : -1;
        // No shirt, or an out-of-range id, counts as SleeveMode.None.
        SleeveMode sleeves = curShirt == -1 ? SleeveMode.None : shirts[curShirt].getSleeveMode();
        foreach (CharacterBodyMesh b in bodies)
        {
            // Only the bodies with the matching sleeve mode are shown; all others are hidden.
            if (b.sleeves == sleeves) b.show(detailLevel());
            else b.hide();
        }
    }

    public void setLegs(int id) { wear(legs, id); }
    public void setShoes(int id) { wear(shoes, id); }

    public void setShirtColor(Color col) { setColor(shirts, col); }
    public void setLegsColor(Color col) { setColor(legs, col); }
    public void setShoesColor(Color col) { setColor(shoes, col); }

    /// <summary>
    /// Integer Random.Range excludes its max, so these return 0..Count-1; on an empty list they
    /// return 0, which wear treats as no match.
    /// </summary>
    public int getRandomShirtIndex() { return Random.Range(0, shirts.Count); }
    public int getRandomLegsIndex() { return Random.Range(0, legs.Count); }
    public int getRandomShoesIndex() { return Random.Range(0, shoes.Count); }

    // team colours show only on clothes that take a colour
    public void setShirtSupportingColors() { setShirt(getRandomSupportingColorsIndex(shirts)); }
    public void setLegsSupportingColors() { setLegs(getRandomSupportingColorsIndex(legs)); }

    // 0 normal, 1 zombie (CharactersManager.skinTextures)
    public void SetSkinTexture(int id)
    {
        foreach (Renderer r in skinRenderers())
        {
            // id indexes skinTextures directly; Renderer.material gives this renderer its own
            // material instance, so only this character changes.
            r.material.mainTexture = CharactersManager.instance.skinTextures[id];
        }
    }

    public void SetSkinColor(Color col)
    {
        foreach (Renderer r in skinRenderers())
        {
            r.material.color = col;
        }
    }

    public void SetEyesColor(Color col)
    {
        eyes.material.color = col;
    }
}
