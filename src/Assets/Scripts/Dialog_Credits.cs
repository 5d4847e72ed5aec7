/*
 * Credits dialog whose Close hides its own game object.
 */
using UnityEngine;

public class Dialog_Credits : MonoBehaviour {
	public void Close() {
		this.gameObject.SetActive(false);
	}
}
