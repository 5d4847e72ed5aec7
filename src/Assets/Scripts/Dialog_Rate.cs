/*
 * Star-rating popup. DecideToShowRaitingWindow opens it only in a released build, only when the
 * stored rated version differs from the running one, and then only on a 4% roll. Tapping a star
 * lights every star up to it and records whether the rating is 4 or more.
 */
using UnityEngine;
using UnityEngine.UI;
public class Dialog_Rate : MonoBehaviour
{
    public GameObject Window_GameRating;

    bool allowRating;
    public RawImage[] RatingStars;

    public void DecideToShowRaitingWindow()
    {
        if (UI_MainMenu.bIsReleased == false)
            return;

        string rated_ver = PlayerPrefs.GetString("rated_ver");
        string ver = Application.version;
        if (rated_ver == ver)
            return;

        // Range(0, 100) gives 0 to 99, so 4 of the 100 values open the window.
        if (Random.Range(0, 100) < 4)
        {
            ShowRatingWindow();
        }
    }

    void FadeRatingStars()
    {
        for (int i = 0; i < RatingStars.Length; i++)
        {
            RatingStars[i].color = new Color(0.47843137f, 0.41568628f, 0.25490198f, 1f);
        }
    }

    public void Rating_OnPointerDownOnStar(int starId)
    {
        FadeRatingStars();

        // starId is 1-based: star 3 lights indices 0 to 2.
        for (int i = 1; i <= starId; i++)
        {
            RatingStars[i - 1].color = new Color(1f, 0.7254902f, 0f, 1f);
        }

        RateGame(starId);
    }

    public void ShowRatingWindow()
    {
        FadeRatingStars();
        Window_GameRating.SetActive(true);
    }
    public void RateGame(int stars)
    {
        allowRating = false;
        if (stars >= 4)
        {
            allowRating = true;
        }
        Invoke("CloseRatingWindow", 0.5f);
    }
    
    public void HideRatingWindow()
    {
        Window_GameRating.SetActive(false);
    }
    public void CloseRatingWindow()
    {
    }

}
