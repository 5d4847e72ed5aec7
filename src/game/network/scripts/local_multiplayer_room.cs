/*
 * Value types and enums for multiplayer server listings, messages, events and player state.
 */
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Networking.Match;


/// <summary>
/// Pairs an item type with a quantity; Serializable lets Unity save and show it in the inspector.
/// </summary>
[System.Serializable]
public struct ItemOnList {
	public ItemType type;
	public int count;
}

public enum MultiplayerConnectionRequestResult
{
	Success
}

/// <summary>
/// One server's listing: identity, map, current and maximum player counts, password flag and port.
/// </summary>
public struct ServerInfo
{
	public int id;
	public string name;
	public string map;
	public int players;
	public int maxPlayers;
	public int time;
	public bool isPassword;
	public int port;
}

enum M2C
{
	M2C_Error,
	M2C_ServersList,
	M2C_WaiterNone,
	M2C_WaiterGoToServer
}

enum ServerEvent
{
	None,
	SE_Teleport,
	SE_RemoveItem,
	SE_DropItem,
	SE_Door_Open,
	SE_Door_Close,
	SE_SpawnItem,
	SE_StartSupplyDrop,
	SE_NotifDeath,
	SE_NotifDamage_IDNamePos,
	SE_NotifDamage_Pos,
	SE_AlivePlayersCount,
	SE_BoxContents,
	SE_AddItem,
	SE_ServerEnding,
	SE_SetPlayerSkin,
	SE_GlobalMessage
}

/// <summary>
/// The values are distinct powers of two, so states OR together into one int, e.g. Crouched plus
/// Aiming gives 2 | 8 = 10.
/// </summary>
enum PlayerFlags {
	PF_InAir     = 1,
	PF_Crouched  = 2,
	PF_Sprinting = 4,
	PF_Aiming    = 8,
	PF_Attack    = 16,
	PF_Respawned = 32,
	PF_Reloading = 64
}

/// <summary>
/// Progress of a room request: pending, then ready or error.
/// </summary>
enum RoomRequestState
{
	Pending,
	Ready,
	Error
}
