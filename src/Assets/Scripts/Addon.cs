using UnityEngine;

// An apparel piece worn over the full-body skin (a hat, glasses...): an object on the character's rig.
[System.Serializable]
public class Addon
{
    public string name;
    public GameObject obj;
    public bool supportColors;
}
