/*
 * Keeps a pool of five notification rows, instantiated from a prefab in Awake, detached and
 * inactive, and registers as the HUD's kill-notification list. Each trigger reuses the first
 * inactive row and parents it under this object as the last child. When none is inactive, the
 * first child is reused instead. Because each shown row is moved to the end, that child is the one
 * shown longest ago. Rows detach and deactivate themselves in UI_FastNotif when their time runs
 * out.
 */
using System;
using UnityEngine;

public class UI_FastKillNotifications : MonoBehaviour
{
	private void Awake()
	{
		for (int i = 0; i < this.Slots.Length; i++)
		{
			// Pool rows start inactive with zero durations until RespawnItem fills them.
			UI_FastNotif component = (UnityEngine.Object.Instantiate(this.Prefab_NewItem) as GameObject).GetComponent<UI_FastNotif>();
			component.transform.SetParent(null);
			component.transform.localScale = Vector3.one;
			component.leftDuration = 0f;
			component.secsDuration = 0f;
			component.gameObject.SetActive(false);
			this.Slots[i] = component;
		}
		// Needs System_HUD.Load to have set the singleton already.
		System_HUD.singleton.ui_fastKillNotifications = this;
	}

	private void RespawnItem(UI_FastNotif slot, string leftText, string rightText, float duration)
	{
		slot.gameObject.SetActive(true);
		slot.gameObject.transform.SetParent(base.transform);
		slot.gameObject.transform.localScale = Vector3.one;
		slot.leftDuration = duration;
		slot.secsDuration = duration;
		slot.leftText.text = leftText;
		slot.rightText.text = rightText;
		// Moves the row to the end of the children so newer rows follow older ones.
		slot.gameObject.transform.SetSiblingIndex(this.Slots.Length);
	}

	public void TriggerFastNotification(string leftText, string rightText, float duration)
	{
		bool respawned = false;
		leftText = leftText;
		// Text is used as given; System_HUD upper-cases kill names before calling.
		rightText = rightText;
		foreach (UI_FastNotif ui_FastNotif in this.Slots)
		{
			if (!ui_FastNotif.gameObject.active)
			{
				this.RespawnItem(ui_FastNotif, leftText, rightText, duration);
				respawned = true;
				break;
			}
		}
		if (!respawned)
		{
			Transform child = base.transform.GetChild(0);
			if (child != null)
			{
				this.RespawnItem(child.gameObject.GetComponent<UI_FastNotif>(), leftText, rightText, duration);
			}
			else
			{
				this.RespawnItem(this.Slots[this.Slots.Length - 1], leftText, rightText, duration);
			}
		}
	}

	public UnityEngine.Object Prefab_NewItem;

	private UI_FastNotif[] Slots = new UI_FastNotif[5];
}
