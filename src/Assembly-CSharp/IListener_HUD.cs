/// <summary>
/// HUD callbacks for a shot, with ammo and clip totals, and for death.
/// </summary>
public interface IListener_HUD
{
    void OnShoot(int totalAmmo, int totalClip);

    void OnDied(int hp);
}
