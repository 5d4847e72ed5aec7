using UnityEngine;
using UnityEngine.UI;

public class DebugText : MonoBehaviour {
	public static DebugText Singleton;
	public Text txt;
	/// <summary>
	/// Singleton stays null until this Start has run.
	/// </summary>
	void Start () {
		this.txt = this.GetComponent<Text>();
		Singleton = this;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
