/*
 * Draws the floating interaction hint: a box with the target's hint text and icon, placed at the
 * target's screen position and scaled by distance. System_Interaction drives it through three
 * calls. ShowInteractionHint runs when a new target is chosen, UpdateInteraction on each scan, and
 * HideInteractionHint when no target remains. Show and hide also mirror the HUD's use indicator.
 * Awake registers this component on the interaction system's singleton, so that system must be
 * loaded first.
 */
using UnityEngine;
using UnityEngine.UI;



public class UI_Interaction : MonoBehaviour, IListener_Settings {

   
    public GameObject hintBox;
    public Text txt_hint;
    public Text txt_hintLft;

    public Image img_ico;
    public Sprite img_ico_pickup;
    public Sprite img_ico_door;
    public Sprite img_ico_airDrop;
    public Sprite img_ico_chest;

    float fadeStartDist = 6.0f;
    /// <summary>
    /// Past this camera distance the hint is hidden, and the distance term of the scale reaches
    /// zero here.
    /// </summary>
    float fadeEndDist = 7.5f;


    void Awake()
    {
        System_Interaction.singleton.ui_interaction = this;
        this.HideInteractionHint();

        UpdateGUIScale();
    }

    private void OnEnable()
    {
        System_Settings.eventHandlers.AddHandler(this);
    }

    private void OnDisable()
    {
        System_Settings.eventHandlers.RemoveHandler(this);
    }

    /// <summary>
    /// Only the gui_scale setting is acted on; it refreshes the cached canvas scale.
    /// </summary>
    public void OnSettingsChanged(string name)
    {
        if(name == "gui_scale")
        {
            UpdateGUIScale();
        }
    }

    float minScale = 0.25f;
    float guiScale = 1f;

    void UpdateGUIScale()
    {
        guiScale = System_Settings.singleton.GetCanvasScalerScreenScale();
    }

    public void ShowInteractionHint(Interactionable interactionable)
    {
        hintBox.SetActive(true);
        txt_hint.text = "TO " + interactionable.GetHint().ToUpper();

        var ico = interactionable.GetInteractionIcoType();

        // Icon types other than these four leave the current sprite in place.
        if(ico == InteractionIconType.Pickup)
        {
            img_ico.sprite = img_ico_pickup;
        }else
        if(ico == InteractionIconType.Door)
        {
            img_ico.sprite = img_ico_door;
        }else
        if (ico == InteractionIconType.Airdrop)
        {
            img_ico.sprite = img_ico_airDrop;
        }else
        if (ico == InteractionIconType.Chest)
        {
            img_ico.sprite = img_ico_chest;
        }

        // Reset so that OnGUI resizes the box once to fit the new text.
        isBoxSizeChanged = false;

       if(System_HUD.singleton != null) System_HUD.singleton.SetUse(true, img_ico.sprite);
    }

    public void UpdateInteraction(Interactionable interactionable)
    {
        Vector3 playerCameraPosition = Camera.main.transform.position;

        Vector3 objectPositionOnScreen = Camera.main.WorldToScreenPoint(interactionable.GetInteractionablePosition());

        float distance = Vector3.Distance(playerCameraPosition, interactionable.GetInteractionablePosition());

        float t_lerp = 1.0f - (distance / fadeEndDist);

        if(t_lerp < 0)
        {
            hintBox.SetActive(false);
        }
        else
        {
            if(hintBox.active == false)
            {
                hintBox.SetActive(true);
            }
        }

        // Example: at 3 units t_lerp is 1 - 3/7.5 = 0.6, and with guiScale 1 the scale is 0.25 +
        // 0.6 * 0.64 = 0.634; guiScale multiplies only the distance term, not minScale.
        hintBox.transform.localScale = Vector3.one * (minScale + (t_lerp * 0.64f) * guiScale);

        hintBox.transform.position = objectPositionOnScreen;
    }

    public float off1 = 1;
    public float off2 = 1;
    private bool isBoxSizeChanged = false;
    private void OnGUI()
    {
        // Sizes the box to the sum of both texts' widths plus off1, and the hint's height plus
        // off2, once per shown hint.
        if(hintBox.active && isBoxSizeChanged == false)
        {
            hintBox.GetComponent<RectTransform>().sizeDelta = new Vector2(txt_hintLft.GetComponent<RectTransform>().sizeDelta.x + txt_hint.GetComponent<RectTransform>().sizeDelta.x + off1, txt_hint.GetComponent<RectTransform>().sizeDelta.y + off2);
            isBoxSizeChanged = true;
        }
    }

    public void HideInteractionHint()
    {
        hintBox.SetActive(false);
        img_ico.sprite = null;

        if (System_HUD.singleton != null) System_HUD.singleton.SetUse(false, null);
    }
}
