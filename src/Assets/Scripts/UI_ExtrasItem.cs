/*
 * Forwards a click on one extra's row to its owning UI_Extras as a buy request.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ExtrasItem : MonoBehaviour
{
    public BuyableExtras extra;
    public UI_Extras owner;

    public Text title;
    public Text value;

    public void Clicked()
    {
        owner.OnExtrasRequestBuy(extra);
    }
}
