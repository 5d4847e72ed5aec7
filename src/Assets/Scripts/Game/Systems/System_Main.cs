/*
 * Holds game-wide static state and helpers: the cloth color palette and its conversions, skin
 * colors, game speed, full-version and reward values kept in PlayerPrefs, and ad gating. ShowAd
 * consults CanShowNormalAd for the video zone, and the default callback writes LastAdTime, which
 * CanShowNormalAd reads on the next request. Load resets speed, ensures a player name, initializes
 * ads if needed and then publishes the singleton.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class System_Main : ISystem
{
	public static System_Main Singleton;

	public static SystemGroup __group = SystemGroup.Engine;

	/// <summary>
	/// Equals the palette length and fits exactly in one 4-bit nibble of the packed cloth byte.
	/// </summary>
	public static int clothColorNum = 16;

	public static FastColor[] clothColors = new FastColor[] { new FastColor(19, 19, 19), new FastColor(173, 173, 173), new FastColor(71, 71, 71), new FastColor(52, 52, 48), new FastColor(79, 34, 34), new FastColor(44, 52, 66), new FastColor(30, 104, 255), new FastColor(65, 141, 22), new FastColor(84, 45, 83), new FastColor(188, 151, 0), new FastColor(218, 122, 0), new FastColor(174, 28, 102), new FastColor(158, 13, 8), new FastColor(26, 23, 73), new FastColor(167, 161, 113), new FastColor(41, 28, 3) };

	public static float gameSpeed = 1f;

	public static string gameIdAppstore = "YOUR_APPSTORE_APP_ID";

	public static string curGameVersion = "1.5";

	public static bool WasNotifsRegistered = false;

	public static float LastAdTime;

	public static float AdInterval = 300f;

	private static Action<ShowResult> normalAdCallback;

	public System_Main()
	{
	}

	public static void RegisterForLocalNotifsAndUpdateNotifs()
	{
		if (System_Main.WasNotifsRegistered)
		{
			return;
		}
		System_Main.updateLocalNotificationsSystem();
		System_Main.WasNotifsRegistered = true;
	}

	public static void updateLocalNotificationsSystem()
	{
	}

	public static void OpenRate()
	{
		Application.OpenURL("market://details?id=YOUR_ANDROID_PACKAGE_NAME");
    }

	public static byte GetTorsoAndLegsClothIdByte()
	{
		byte legsColorId = (byte)System_SimplyData.GetInt("cloth_legs_colorId");
		byte shirtColorId = (byte)System_SimplyData.GetInt("cloth_shirt_colorId");
		// The shirt id fills the low nibble and the legs id the high nibble, so shirt 5 and legs 3
		// give 5 | 48 = 53. Both ids must be 0 to 15 to survive the round trip.
		return (byte)(shirtColorId | legsColorId << 4);
	}

	public static int GetTorsoClothColorIdFromTorsoAndLegsClothIdByte(byte torsoAndLegsClothIdByte)
	{
		// Recovers the low nibble: 53 & 15 = 5.
		return torsoAndLegsClothIdByte & 15;
	}

	public static int GetLegsClothColorIdFromTorsoAndLegsClothIdByte(byte torsoAndLegsClothIdByte)
	{
		// Recovers the high nibble: 53 >> 4 = 3.
		return torsoAndLegsClothIdByte >> 4 & 15;
	}

	public static int ColorToClothColorId(Color fromCol)
	{
		int id = 0;
		for (int i = 0; i < System_Main.clothColors.Length; i++)
		{
			FastColor fastColor = System_Main.clothColors[i];
			// Channels are scaled and truncated to bytes, so a color matches only if its channels
			// reproduce a palette entry exactly; the first match wins and no match returns 0.
			if (fastColor.r == (byte)(fromCol.r * 255f) && fastColor.g == (byte)(fromCol.g * 255f) && fastColor.b == (byte)(fromCol.b * 255f))
			{
				id = i;
				break;
			}
		}
		return id;
	}

	public static Color SkinColorIdToColor(int id)
	{
		if (id == 0)
		{
			return new Color(1f, 1f, 1f);
		}
		if (id == 1)
		{
			return new Color(1f, 0.9372549f, 0.8666667f);
		}
		if (id == 2)
		{
			return new Color(1f, 0.9490196f, 0.7411765f);
		}
		if (id == 3)
		{
			return new Color(0.7764706f, 0.6156863f, 0.49803922f);
		}
		if (id == 4)
		{
			return new Color(0.57254905f, 0.47058824f, 0.38039216f);
		}
		if (id == 5)
		{
			return new Color(0.44313726f, 0.3647059f, 0.2901961f);
		}
		if (id == 6)
		{
			return new Color(0.3882353f, 0.3882353f, 0.3882353f);
		}
		// Ids 0 to 7 have fixed colors, and any other id falls back to white, the same as id 0.
		if (id != 7)
		{
			return new Color(1f, 1f, 1f);
		}
		return new Color(0.3254902f, 0.27450982f, 0.23137255f);
	}

	public static Color ClothColorIdToColor(int clothColId)
	{
		if (System_Main.clothColors == null)
		{
			return Color.red;
		}
		if (System_Main.clothColors.Length == 0)
		{
			return Color.green;
		}
		int index = 0;
		// Out-of-range ids are clamped: negatives to 0, and ids at or past the length to the last
		// entry, so 20 gives 15.
		if (clothColId < System_Main.clothColors.Length)
		{
			if (clothColId < 0)
			{
				index = 0;
			}
			else
			{
				index = clothColId;
			}
		}
		else
		{
			index = System_Main.clothColors.Length - 1;
		}
		return new Color(System_Main.clothColors[index].r / 255f, System_Main.clothColors[index].g / 255f, System_Main.clothColors[index].b / 255f);
	}

	public static bool IsFullVer()
	{
		return PlayerPrefs.GetInt("full_ver") == 1;
	}

	public static bool CanShowNormalAd()
	{
		float adInterval = System_Main.AdInterval;
		// Until UI_MainMenu.bIsReleased is set the gap doubles, from 300 to 600 seconds.
		if (!UI_MainMenu.bIsReleased)
		{
			adInterval = System_Main.AdInterval * 2f;
		}
		if (System_Main.IsFullVer())
		{
			return false;
		}
		// A LastAdTime of 0 means no ad has been recorded yet, so the first request passes.
		if (Time.realtimeSinceStartup - System_Main.LastAdTime >= adInterval || System_Main.LastAdTime == 0f)
		{
			return true;
		}
		return false;
	}

	public static void ShowAd(string zone, Action<ShowResult> callback = null, bool pauseGameDuringAd = true)
	{
		// Only the video zone is rate-limited and given the default callback; other zones show
		// without a check, with whatever callback was passed.
		if (zone == "video")
		{
			if (!System_Main.CanShowNormalAd())
			{
				return;
			}
			if (callback == null)
			{
				// Cached so repeated calls reuse one delegate. A caller-supplied callback replaces
				// it, and LastAdTime then changes only if that callback sets it.
				if (System_Main.normalAdCallback == null)
				{
					System_Main.normalAdCallback = new Action<ShowResult>(System_Main.UnityAd_Callback_Normal);
				}
				callback = System_Main.normalAdCallback;
			}
		}

		if (string.IsNullOrEmpty(zone))
		{
			zone = null;
		}
		Advertisement.Show(zone, new ShowOptions()
		{
			resultCallback = callback
		});
	}

	public static void UnityAd_Callback_Normal(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Skipped:
			case ShowResult.Finished:
			{
				// Skipped and finished ads restart the interval; a failed ad leaves LastAdTime
				// unchanged, so the next request may try again.
				System_Main.LastAdTime = Time.realtimeSinceStartup;
				break;
			}
			case ShowResult.Failed:
			{
				break;
			}
		}
	}

	public static void UnlockFullVer()
	{
		PlayerPrefs.SetInt("full_ver", 1);
	}

	public static void SetGameSpeed(float newScale)
	{
		System_Main.gameSpeed = newScale;
	}

	public static void ResetGameSpeed()
	{
		System_Main.SetGameSpeed(1f);
	}

	public override void Load()
	{
		System_Main.ResetGameSpeed();
		// Also resets Unity's time scale, which is separate from the gameSpeed field.
		Time.timeScale = 1f;
		string playername = System_SimplyData.GetString("playername");
		if (playername == string.Empty)
		{
			System_SimplyData.SetString("playername", "Unknown Bruddah");
		}
		if (!Advertisement.isInitialized)
		{
			bool testMode = false;
			// Skipped when ads are already initialized, so reloading the system does not
			// initialize them twice.
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", testMode);
		}
		Application.targetFrameRate = -1;
		System_Main.Singleton = this;
	}

	public override void OnReady()
	{
	}

	public override void Unload()
	{
		System_Main.ResetGameSpeed();
		System_Main.Singleton = null;
	}

	public static bool IsSinglePlayer()
	{
		if (NetGame.state == NetGameState.Offline)
		{
			return true;
		}
		return false;
	}

	public static int GetLastRewardDayNum()
	{
		return PlayerPrefs.GetInt("last_reward_day");
	}

	public static int GetLastRewardMonthDay()
	{
		return PlayerPrefs.GetInt("last_reward_day_month");
	}

	public static void SetRewardMonthDay(int day)
	{
		PlayerPrefs.SetInt("last_reward_day_month", day);
	}

	public static void SetRewardDayNum()
	{
		// PlayerPrefs returns 0 for a missing key, so the first call stores 1.
		PlayerPrefs.SetInt("last_reward_day", System_Main.GetLastRewardDayNum() + 1);
	}
}
