/*
 * A tile waits until a living character is over it, then counts game time up to dropDelay. After
 * that it makes its Rigidbody dynamic so it falls, destroys itself 5 s later and stops updating.
 * Every tile runs the shared finish check each frame, and the static bShownFinish lets the win
 * show only once.
 */
using UnityEngine;

// a Drop-Out tile: once a living character has stood on it, it drops after dropDelay;
// it also shows the win when the player is the last one standing
public class TileThink : MonoBehaviour
{
	public static bool bShownFinish = false;

	public float dropDelay = 1.0f;

	private float timeSinceStepped = -1.0f;
	private Vector3 top;

	void Awake()
	{
		// Reset in each tile's Awake, so a new round's tiles clear the flag left by the last
		// round.
		bShownFinish = false;
	}

	void Start()
	{
		// The local max corner of the mesh bounds, read as half sizes around the tile's pivot.
		top = GetComponent<MeshFilter>().mesh.bounds.max;
	}

	void Update()
	{
		checkFinish();

		if (timeSinceStepped < 0.0f)
		{
			if (isAnyoneStandingOn())
			{
				timeSinceStepped = 0.0f;
			}
			return;
		}
		timeSinceStepped += Time.deltaTime * System_Main.gameSpeed;
		if (timeSinceStepped >= dropDelay)
		{
			GetComponent<Rigidbody>().isKinematic = false;
			Destroy(gameObject, 5.0f);
			enabled = false;
		}
	}

	bool isAnyoneStandingOn()
	{
		for (int i = 0; i < Character.chars.Count; i++)
		{
			Character ch = Character.chars[i];
			if (!ch.isAlive())
			{
				continue;
			}
			Vector3 d = ch.transform.position - transform.position;
			// A character is inside when within top.x and top.z sideways and between 0 and top.y +
			// 2 above the pivot; with top (1, 0.5, 1), a character 0.3 to the side and 1.5 up
			// counts.
			if (Mathf.Abs(d.x) <= top.x && Mathf.Abs(d.z) <= top.z && d.y > 0.0f && d.y < top.y + 2.0f)
			{
				return true;
			}
		}
		return false;
	}

	static void checkFinish()
	{
		if (bShownFinish || AIManager.aiGameMode != AIGameMode.DropOutGame)
		{
			return;
		}
		// No check when there is at most one character, or when the player is missing or dead.
		if (Character.chars.Count <= 1 || PlayerCharacter.Singleton == null || !PlayerCharacter.Singleton.ch.isAlive())
		{
			return;
		}
		if (Character.countAlivesExceptPlayerOrQueen() > 0)
		{
			return;
		}
		bShownFinish = true;
		System_GameSummary.singleton.ui_gameSummary.Show("ROUND FINISHED - YOU WON");
		// The summary stays up for a 15 s round-end timer.
		System_GameSummary.singleton.ui_gameSummary.StartRoundEndTimer(15.0f);
		System_AI.aiMgr.SendSummaryPlayerList();
	}
}
