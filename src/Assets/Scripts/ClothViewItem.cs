/*
 * Holds scene references and identifiers for one entry in a cloth list view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClothViewItem : MonoBehaviour
{
	public Text txt_title;

	public int clothId;

	public string cat;

	public CharacterClothVariation variat;

	public Transform splitter;

	public Transform bg;

	public ClothViewItem()
	{
	}
}
