/*
 * Collects debug lines and shows them in one text field, which is rebuilt at most once every 0.05
 * seconds.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class UI_DbgTxt : MonoBehaviour
{
	public Text txt_dbg;

	private List<string> lines = new List<string>();
	
	float lastDbgTxtTime;


	private void Awake()
	{
		System_DbgTxt.singleton.ui_dbgTxt = this;
	}

	public void AddDbgTxt(string txt)
    {
		// Lines that arrive within 0.05 seconds of the last refresh are dropped rather than
		// queued.
		if (Time.time - lastDbgTxtTime < 0.05f)
			return;

		lines.Add(txt);
	}

	private void LateUpdate()
    {
		if (Time.time - lastDbgTxtTime < 0.05f)
			return;

		txt_dbg.text = string.Empty;

		foreach(string txt in lines)
        {
			txt_dbg.text += txt + "\n";
		}
		lines.Clear();
		lastDbgTxtTime = Time.time;
	}
}
