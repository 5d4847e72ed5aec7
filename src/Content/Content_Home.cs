/*
 * Home screen content with empty show and hide handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class Content_Home : IContent {

	public override void OnShow()
	{

	}

	public override void OnHide()
	{

	}
}
