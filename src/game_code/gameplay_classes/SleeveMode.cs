/*
 * Sleeve lengths, with None as the zero default.
 */
using UnityEngine.Networking;

public enum SleeveMode
{
	None = 0, 
	Short = 1, 
	Long = 2
}
