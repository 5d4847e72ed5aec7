using UnityEngine;
using UnityEngine.UI;

public class HideAfterTime : MonoBehaviour {

	public float timeToHide;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Zero or negative means no countdown; this timer ignores game speed and deactivates once.
		if(this.timeToHide > 0)
		{
			this.timeToHide -= Time.deltaTime;
			if(this.timeToHide <= 0)
			{
				this.gameObject.active = false;
			}
		}
	}
}
