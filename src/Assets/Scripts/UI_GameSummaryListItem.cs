/*
 * Holds the three text fields of one summary row, which UI_GameSummary fills in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class UI_GameSummaryListItem : MonoBehaviour
{
    public Text nickname;
    public Text kills;
    public Text rank;
}
