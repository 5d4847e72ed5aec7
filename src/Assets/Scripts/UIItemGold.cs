using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Only holds goldPack, because Start and Update are empty.
/// </summary>
public class UIItemGold : MonoBehaviour
{
	public GoldPack goldPack;


	// Use this for initialization
	void Start ()
	{
    }

    // Update is called once per frame
    void Update()
    {

    }
}
