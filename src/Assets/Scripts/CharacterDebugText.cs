/*
 * Shows a character's AI task, enemy, time since the enemy was seen and field of view on a green
 * TextMesh, rebuilt every frame and turned to follow the main camera's yaw.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharacterDebugText : MonoBehaviour {
	
	public Character ch;
	public TextMesh tm;
	void Start () {
		tm = GetComponent<TextMesh>();
		tm.alignment = TextAlignment.Center;
		tm.characterSize = 0.25f;
		tm.fontSize = 50;
		tm.fontStyle = FontStyle.Bold;
		tm.anchor = TextAnchor.MiddleCenter;
		tm.color = Color.green;
	}
	
	// Update is called once per frame
	void Update () {
		if(this.ch == null)
			return;

		int netId = this.ch.getNetClientId();
		
		// A character without CharacterAI shows an empty label.
		this.tm.text = string.Empty;
		CharacterAI cha = this.ch.GetComponent<CharacterAI>();
		if(cha != null)
		{
			this.tm.text +="currentTask: "+cha.currentTask + System.Environment.NewLine;
			if(cha.enemy == null)
				this.tm.text+="Enemy: null"+ System.Environment.NewLine;
			else
			this.tm.text+="Enemy: "+cha.enemy+ System.Environment.NewLine;

			this.tm.text +="timeSinceSeenEnemy: "+cha.timeSinceSeenEnemy + System.Environment.NewLine;
			this.tm.text +="fov: "+cha.fieldOfView + System.Environment.NewLine;
		}

		Camera c = Camera.main;
		if(c != null)
        {
			// Only yaw is copied, so the text stays upright while turning with the camera.
			Vector3 euler = Vector3.zero;

			euler.y = c.transform.eulerAngles.y;
			
			this.transform.eulerAngles = euler;
		}
	}
}
