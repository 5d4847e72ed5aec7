using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
 

public static class CharacterNames
{

	/// <summary>
	/// The integer RandomRange excludes its upper bound, so every index from 0 to Length-1 can be
	/// drawn; an empty array has no valid index.
	/// </summary>
	public static string getRandomString(string[] s)
	{
		int v = UnityEngine.Random.RandomRange(0, s.Length);
		return s[v];
	}
	
	public static string getRandomWord()
	{
		// Values 51 to 99 pick a last name, so 49 draws in 100 use lastNames.
		if (UnityEngine.Random.RandomRange(0, 100) > 50)
		{
			return getRandomString(CharacterNames.lastNames);
		}
		return getRandomString(CharacterNames.firstNames);
	}
	public static string getRandomNameNickStyle()
	{
		int number;
		// Suffix range by draw: 0 gives 1970 to 1999, 1 gives 70 to 98, 2 gives 0 to 999; the word
		// is then lowercased on 49 draws in 100.
		int v = UnityEngine.Random.RandomRange(0, 3);
		if (v == 0)
		{
			number = UnityEngine.Random.RandomRange(1970, 2000);
		}
		else if (v == 1)
		{
			number = UnityEngine.Random.RandomRange(70, 99);
		}
		else
		{
			number = UnityEngine.Random.RandomRange(0, 1000);
		}
		string str = getRandomWord();
		if (UnityEngine.Random.RandomRange(0, 100) > 50)
		{
			str = str.ToLower();
		}
		return str + number;
	}
	
	public static string getRandomNameOfficialStyle()
	{
		return string.Concat(CharacterNames.getRandomString(CharacterNames.lastNames), " ", CharacterNames.getRandomString(CharacterNames.firstNames));
	}
	
	public static string getRandomNameAnyStyle()
	{
		// Each style is drawn with one chance in three.
		int randomRange = UnityEngine.Random.RandomRange(0, 3);
		if (randomRange == 0)
		{
			return getRandomWord();
		}
		else if (randomRange == 1)
		{
			return getRandomNameOfficialStyle();
		}
		else if (randomRange == 2)
		{
			return getRandomNameNickStyle();
		}
		return getRandomWord();
	}
	
    public static string[] firstNames =     { "Tomas", "Elena", "Marco", "Irene", "Pablo", "Nora", "Felix", "Ines", "Hugo", "Lena", "Oscar", "Vera" };
    public static string[] lastNames = {"Morales", "Vega", "Castillo", "Ortega", "Navarro", "Rojas", "Herrera", "Molina", "Delgado", "Campos", "Fuentes", "Ibarra", "Johnson", "Williams", "Jones", "Brown", "David", "Miller", "Wilson", "Anderson", "Thomas", "Jackson", "White", "Robinson" };
}
