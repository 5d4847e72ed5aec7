/// <summary>
/// Where damage comes from: a zone, a character, a vehicle, a fall or the system.
/// </summary>
public enum DamageSource
{
    Zone,
    Character,
    Vehicle,
    Fall,
    System
}
