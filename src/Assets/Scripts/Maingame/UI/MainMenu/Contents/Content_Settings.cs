/// <summary>
/// Menu page that opens the settings window when shown and closes it when hidden.
/// </summary>
public class Content_Settings : IContent {
    public Content_Settings() {
    }
    
    public override void OnShow() {
        System_Settings.singleton.ShowSettingsWindow();
    }
    
    public override void OnHide() {
        System_Settings.singleton.HideSettingsWindow();
    }
}
