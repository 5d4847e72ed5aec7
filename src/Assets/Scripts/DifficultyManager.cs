/*
 * Turns the static difficulty into a percent chance of ignoring a shot at the player: Hard 0,
 * Medium 20, any other value 60.
 */
using UnityEngine;

public class DifficultyManager {
	public static Difficulty difficulty;

	public static int getChanceToSkipPlayerHit()
    {
        if (difficulty == Difficulty.Hard) return 0;
        if (difficulty == Difficulty.Medium) return 20;
        return 60;
	}
	
	public static bool shouldSkipThisPlayerShot() {
		// The roll runs from 0 to 100 inclusive, so Medium skips on 20 of 101 values.
		int x = Random.Range(0,101);
		if (x < getChanceToSkipPlayerHit()) {
			return true;
		}
		return false;
	}
}
