/// <summary>
/// Notified with the new content each time the main menu content changes.
/// </summary>
public interface IListener_MainMenu
{
    void OnMainMenuContentChanged(IContent newContent);
}
