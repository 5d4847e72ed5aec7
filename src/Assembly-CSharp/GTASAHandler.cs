/// <summary>
/// Names eight handler presets, from Premier at zero to Bike at seven.
/// </summary>
public enum GTASAHandler
{
    Premier,
    Infernus,
    Huntley,
    Elegy,
    A45_RWD,
    A45_AWD,
    A45_FWD,
    Bike
}
