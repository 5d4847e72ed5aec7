/*
 * Holds one daily reward entry: its day, amount and UI parts.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardItem : MonoBehaviour
{
    public int day;
    public int amount;
    public GameObject Checkmark;
    public Text TxtAmount;
    public Text TxtDay;
}
