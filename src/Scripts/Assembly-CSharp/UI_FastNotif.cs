/*
 * One notification row fading out over its duration: alpha is the remaining fraction of
 * secsDuration, and at expiry the row detaches and deactivates for reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_FastNotif : MonoBehaviour
{
	private void Update()
	{
		float alpha = this.leftDuration / this.secsDuration;
		this.leftDuration -= Time.deltaTime;
		if (this.leftDuration <= 0f)
		{
			this.cnvsGroup.alpha = 0f;
			base.gameObject.transform.SetParent(null);
			base.gameObject.SetActive(false);
		}
		this.cnvsGroup.alpha = alpha;
	}

	public Text leftText;

	public Text rightText;

	[HideInInspector]
	public CanvasGroup cnvsGroup;

	public float leftDuration;

	public float secsDuration = 5f;
}
