/// <summary>
/// Notified with the name of a setting when that setting changes.
/// </summary>
public interface IListener_Settings
{
    void OnSettingsChanged(string name);
}
