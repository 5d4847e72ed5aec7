/*
 * Registers itself with System_LoadScreen on wake and starts hidden.
 */
using UnityEngine;

public class UI_LoadScreen : MonoBehaviour
{
	public UI_LoadScreen()
	{
	}

	private void Awake()
	{
		System_LoadScreen.singleton.loadScreen = this;
		base.gameObject.SetActive(false);
	}
}
