/*
 * FixSpacesInStr inserts spaces at case and letter boundaries: "PlayerHP2" becomes "Player HP 2".
 */
using UnityEngine;
using System.Text.RegularExpressions;

public static class Helpers {

	public static string FixSpacesInStr(string stringToFix)
	{
		// Three zero-width alternatives: before a capital that starts a word after other capitals,
		// before any capital after a non-capital, and between a letter and a non-letter.
		Regex r = new Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);
		string result = r.Replace(stringToFix, " ");
		return result;
	}


}
