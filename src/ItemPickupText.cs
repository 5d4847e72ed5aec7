/*
 * Shows a short message that fades out over totalTime seconds. ShowText sets the text, resets the
 * timer and activates the object. Update then lowers the alpha until the timer runs out and hides
 * the object. ShowText relies on Start having set Singleton and txt.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPickupText : MonoBehaviour
{
    public static ItemPickupText Singleton;
    Text txt;
    float timeLeft =0;
    float totalTime = 1.0f;

    // Start is called before the first frame update
    void Start()
    {
        Singleton = this;
        txt = this.GetComponent<Text>();
        this.gameObject.active = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (timeLeft <= 0.0f )
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0.0f)
        {
            this.gameObject.active = false;
            return;
        }
        Color c = txt.color;
        // Alpha falls linearly with the time left: with totalTime 1.0 and 0.25 s left, alpha is
        // 0.25.
        c.a = timeLeft / totalTime;
        if ( c.a < 0.5f )
        {
        }
        txt.color = c;

    }


    static public void ShowText( string s )
    {
        Singleton.txt.text = s;
        Singleton.timeLeft = Singleton.totalTime;
        Singleton.txt.gameObject.active = true;
    }
}
