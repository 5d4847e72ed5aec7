[System.Serializable]
public class CharacterAddonCategory
{
    public string name;
    // entry 0 is "None"
    public Addon[] list;
}
