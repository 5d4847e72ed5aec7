/*
 * System_UINotification loads an additive scene whose UI_Notification registers itself on Awake,
 * but only if the system singleton already exists. SafeShow is a static entry point that does
 * nothing before Load or after Unload. Show makes the text appear immediately and schedules Hide
 * after a delay that grows with the text length. Hide fades the text out over one second.
 */
using UnityEngine;
using UnityEngine.UI;

public class System_UINotification : ISystem
{
    public static System_UINotification singleton;
    public UI_Notification ui_notifications;
    public static SystemGroup __group = SystemGroup.Engine;
    public override void Load()
    {
        base.Load();
        singleton = this;
        Core.LoadScene("Additive_UINotification", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }
    void Show( string text)
    {
        if (ui_notifications != null)
        {
            ui_notifications.Show(text);
        }
    }

    public override void Unload()
    {
        base.Unload();
        Core.UnloadScene("Additive_UINotification");
        singleton = null;
    }
    /// <summary>
    /// Lets any caller post a message without checking whether the notification system is loaded.
    /// </summary>
    internal static void SafeShow(string text)
    {
        if (singleton == null)
        {
            return;
        }
        singleton.Show(text);
    }
}

public class UI_Notification : MonoBehaviour
{
    public Text txt_text;
    public Image img_bg;

    public GameObject window;

    float reactionTimeSecs = 0.2f;
    void Awake()
    {
        // If the system has not loaded yet, this component stays unregistered and no messages
        // reach it.
        if(System_UINotification.singleton == null)
        {
            return;
        }
        System_UINotification.singleton.ui_notifications = this;
        window.gameObject.SetActive(true);
        img_bg.GetComponent<Button>().enabled = false;
        // Zero-duration fades make the background and text invisible at once.
        img_bg.GetComponent<Image>().CrossFadeAlpha(0.0f, 0.0f, true);
        img_bg.CrossFadeAlpha(0.0f, 0.0f, true);
        txt_text.CrossFadeAlpha(0.0f, 0.0f, true);
    }

    public void Show(string text)
    {
        if (txt_text == null)
        {
            return;
        }
        // Hide runs first to stop input on the old message, and the zero-duration fades below then
        // override its fade.
        Hide();

        txt_text.text = text;

        CancelInvoke("Hide");
        // "Slots swapped!" has 14 characters, so it stays 0.2 + 14 × 0.15 = 2.3 seconds. A new
        // Show cancels the pending Hide, so every message gets a full timer.
        Invoke("Hide", reactionTimeSecs + (text.Length * 0.15f));

        img_bg.GetComponent<Image>().CrossFadeAlpha(1.0f, 0.0f, true);
        txt_text.CrossFadeAlpha(1.0f, 0.0f, true);

        img_bg.GetComponent<Button>().enabled = true;
        img_bg.GetComponent<Image>().raycastTarget = true;
    }

    public void Hide()
    {
        img_bg.GetComponent<Button>().enabled = false;
        img_bg.GetComponent<Image>().CrossFadeAlpha(0.0f, 1.0f, true);
        txt_text.CrossFadeAlpha(0.0f, 1.0f, true);
        img_bg.GetComponent<Image>().raycastTarget = false;
        CancelInvoke("Hide");
    }
}
