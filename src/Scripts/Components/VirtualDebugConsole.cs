/*
 * Captures Unity log messages into two on-screen lists. Awake hides both windows and registers
 * HandleLog; OnDestroy unregisters it. Plain logs quietly go to the second list, and warnings are
 * dropped. Anything else opens the first window, adds an item with its stack trace, and appends to
 * log.txt.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;

public class VirtualDebugConsole : MonoBehaviour 
{
	public GameObject window;
	public Transform content;
	public UnityEngine.Object prefab_virtualDebug;

	public GameObject window2;
	public Transform content2;
	public UnityEngine.Object prefab_virtualDebug2;
	
	private bool showing = false;
	private bool showing2 = false;

	private string dfileText = string.Empty;
	private void HandleLog(string logString, string stackTrace, LogType type)
	{
		// Plain logs are listed without opening the second window.
		if(type == LogType.Log)
		{
			VirtualDebugConsoleItem go = ((GameObject) GameObject.Instantiate (prefab_virtualDebug2)).GetComponent<VirtualDebugConsoleItem> ();
			go.gameObject.SetActive (true);
			go.txt.text = logString;
			go.gameObject.transform.SetParent (content2);
			go.transform.localScale = Vector3.one;
			return;
		}

		if (type == LogType.Warning)
			return;
		
		Show ();

		string location = string.Format("{0}/{1}", Application.persistentDataPath, "log.txt");
		// The accumulated text is rewritten in full on each message, so log.txt always holds every
		// non-log, non-warning message since this component started.
		dfileText = dfileText + "Type:" + type + "\nStack=" + stackTrace + "\nlogString=" + logString + "\n\n";
		File.WriteAllText(location, dfileText);



		VirtualDebugConsoleItem g = ((GameObject) GameObject.Instantiate (prefab_virtualDebug)).GetComponent<VirtualDebugConsoleItem> ();
		g.gameObject.SetActive (true);
		g.txt.text = type + ": " + logString + "\nStack=" + stackTrace;
		g.gameObject.transform.SetParent (content);
		g.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// The toggles flip the stored flag, so the flag and the window's active state stay in step.
	/// </summary>
	public void togleshow()
	{
		togle (!showing);
	}

	public void togleshow2()
	{
		togle2 (!showing2);
	}

	void togle(bool st)
	{
		showing = st;
		window.gameObject.SetActive (st);
	}

	void togle2(bool st)
	{
		showing2 = st;
		window2.gameObject.SetActive (st);
	}

	void Show () 
	{
		showing = true;
		window.gameObject.SetActive (true);	
	}

	void Show2 () 
	{
		showing2 = true;
		window2.gameObject.SetActive (true);	
	}

	void Hide()
	{
		window.gameObject.SetActive (false);
		showing = false;
	}

	void Hide2()
	{
		window2.gameObject.SetActive (false);
		showing2 = false;
	}

	void Awake()
	{
		Hide ();
		Hide2 ();
		Application.RegisterLogCallback(HandleLog);
	}	

	void OnDestroy()
	{
		Application.RegisterLogCallback(null);
	}
	
	void Start () 
	{	
		
	}
}
