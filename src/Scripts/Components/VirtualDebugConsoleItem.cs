/*
 * Holds the text field each console entry writes into.
 */
using UnityEngine;
using UnityEngine.UI;

public class VirtualDebugConsoleItem : MonoBehaviour 
{
	public Text txt;
}
