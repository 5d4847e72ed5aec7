/*
 * Runs the client side of a UDP multiplayer session. updateNetGame is called each frame and moves
 * a shared static state from Connecting through Spawning to Playing: it resends a connect request
 * until the server acknowledges, then spawns the local character and exchanges state packets.
 * Incoming datagrams from the chosen endpoint are checked for length and checksum, then handled as
 * a connect ack, a game state (every remote player's pose plus a numbered batch of server events),
 * or a disconnect. Outgoing packets carry queued client events from eventsQueue, the local pose
 * and flags, and the highest server event ID already applied. Remote players live as NetPlayer
 * components in netPlayers, created on first sight and destroyed when a game state omits them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Session phases; updateNetGame dispatches on these and does nothing while Offline.
/// </summary>
public enum NetGameState
{
	Offline,
	Connecting,
	Spawning,
	Playing
};

public class NetGame
{
	public List<NetPlayer> netPlayers = new List<NetPlayer>();
	public Character localPlayer;
	/// <summary>
	/// Static, so it is shared across instances; clearNetGame and a Disconnect packet both reset it
	/// to Offline.
	/// </summary>
	public static NetGameState state = NetGameState.Offline;
	/// <summary>
	/// Seconds since the last datagram accepted from remoteEndPoint; it grows in updateNetGame, is
	/// reset in receivePackets, and here is only shown as debug text.
	/// </summary>
	public float timeSinceLastServerPacket;
	public static NetGame Singleton = new NetGame();
	public static ServerInfo chosenServer;

	/// <summary>
	/// Highest server event ID already applied; events at or below it are still parsed but not
	/// applied again. It is reset to 0 on entering Playing and echoed in every state packet.
	/// </summary>
	int lastAckedServerEvent;

	IPEndPoint remoteEndPoint;
	UdpClient client;
	String targetIP;
	int targetPort;
	/// <summary>
	/// Countdown to the next send, decreased by frame time in updateNetGame and refilled by each
	/// send, so at most one packet goes out per interval.
	/// </summary>
	float timeSinceNextPacket;
	/// <summary>
	/// Drawn once per BeginConnect and written into every outgoing packet right after the header.
	/// </summary>
	int randomSeed;
	int clientID;
	System.Random random;
	/// <summary>
	/// Flipped on each applied teleport event and mirrored into the PF_Respawned bit of outgoing
	/// flags, so a respawn is signaled by the bit changing, not by its value.
	/// </summary>
	bool bRespawnPingPong;
	/// <summary>
	/// Diagnostic text appended to parse error messages, together with eventTypesHistory.
	/// </summary>
	string playersInfoStr;
	string eventTypesHistory;
	/// <summary>
	/// Kept so a death event, which carries only the alive count, can reuse the last known total.
	/// </summary>
	int lastTotalPlayers;
	int lastAlivePlayers;

	public NetEventsQueue eventsQueue = new NetEventsQueue();

	public NetGame()
	{
		// Seeded from the current frame count; used only to draw randomSeed.
		random = new System.Random(Time.frameCount);
	}

	/// <summary>
	/// Tears down the session: destroys the local character object, clears each remote player and
	/// the list, empties the outgoing event queue and goes Offline.
	/// </summary>
	void clearNetGame()
	{
		if ( localPlayer != null )
		{
			UnityEngine.Object.Destroy(localPlayer.gameObject);
		}
		for ( int i = 0 ; i < netPlayers.Count ; i++ )
		{
			netPlayers[i].Clear();
		}
		netPlayers.Clear();
		eventsQueue.Clear();
		state = NetGameState.Offline;
	}

	/// <summary>
	/// Linear search by server player ID; returns null when no entry matches.
	/// </summary>
	NetPlayer findNetPlayer(int playerID)
	{
		for (int i = 0; i < netPlayers.Count; i++)
		{
			NetPlayer np = netPlayers[i];
			if (np.playerID == playerID)
			{
				return np;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the existing NetPlayer for the ID, or spawns a new character, attaches a NetPlayer
	/// and caches its Character and CharacterInput. The created flag tells the caller which case
	/// happened, so a new character can be snapped into place.
	/// </summary>
	NetPlayer registerNetPlayer(int playerID, out bool created)
	{
		NetPlayer existingPlayer = findNetPlayer(playerID);
		if (existingPlayer != null)
		{
			created = false;
			return existingPlayer;
		}
		// Every remote player is spawned with the same character type at the origin; the caller
		// then sets its position from the packet.
		CharacterType spawnType = CharacterType.Knubles;
		GameObject otherPlayer = CharactersManager.instance.spawnCharacter(spawnType, Vector3.zero, false);
		NetPlayer np = otherPlayer.AddComponent<NetPlayer>();
		np.playerID = playerID;
		np.go = otherPlayer;
		np.ch = np.go.GetComponent<Character>();
		np.ch.bSprintLimitEnabled = false;
		np.inp = otherPlayer.GetComponent<CharacterInput>();
		netPlayers.Add(np);
		created = true;
		return np;
	}

	/// <summary>
	/// Targets the NetworkSettings master address with the chosen server's port, opens a fresh UDP
	/// client and enters Connecting with a new seed.
	/// </summary>
	public void BeginConnect(ServerInfo si)
	{
		targetIP = NetworkSettings.MASTER_IP;
		targetPort = si.port;
		chosenServer = si;
		setupUDPClient();
		state = NetGameState.Connecting;
		randomSeed = random.Next();
	}

	public void setupUDPClient()
	{
		// IPAddress.Parse throws on a malformed targetIP; any previous client is closed before
		// being replaced.
		remoteEndPoint = new IPEndPoint( IPAddress.Parse(targetIP), targetPort );
		if ( client != null )
		{
			client.Close();
		}
		client = new UdpClient();
	}

	public void receivePackets()
	{
		// Reads at most one datagram per call, and only when one is already waiting, so Receive
		// does not block the frame.
		if (client.Available > 0)
		{
			IPEndPoint sender = null;
			Byte[] receivedBytes;
			// A receive error drops the datagram silently.
			try
			{
				receivedBytes = client.Receive(ref sender);
			}
			catch (Exception)
			{
				return;
			}
			// Datagrams from any other address or port are ignored and do not reset the timeout.
			if ( sender == null || !sender.Equals(remoteEndPoint) )
			{
				return;
			}
			timeSinceLastServerPacket = 0.0f;
			MemoryStream memStr = new MemoryStream(receivedBytes);
			BinaryReader br = new BinaryReader(memStr);
			parseServerMessage(br, receivedBytes);
		}
	}

	/// <summary>
	/// The header layout mirrors NetSecurity.Encode: byte 0 is the message type, bytes 1-2 the
	/// total length, bytes 3-6 a checksum over bytes 7 to the end. A mismatch, an unknown type or
	/// leftover bytes throws, and players are pruned only when the whole datagram parsed.
	/// </summary>
	void parseServerMessage(BinaryReader br, Byte[] bytes)
	{
		byte msgType = br.ReadByte();
		ushort datagramSize = br.ReadUInt16();
		if (datagramSize != br.BaseStream.Length)
		{
			throw new Exception("The Len field in message header was invalid");
		}
		playersInfoStr = string.Empty;

		G2C type = (G2C)msgType;
		uint checksum = br.ReadUInt32();
		uint actChecksum = NetSecurity.crc.ComputeChecksumFromTo(bytes, 7, datagramSize);
		if (checksum != actChecksum)
		{
			throw new Exception ("[" + type.ToString() + "] Checksum mismatch! " + checksum + " vs " + actChecksum + "!");
		}

		if ( type == G2C.G2C_Connected )
		{
			string levelName = BinaryUtils.readStr(br);
			int cid = br.ReadUInt16();
			Core.DebugLog("G2C_Connected: id " + cid + ", map " + levelName + "!");
			// Only the Connecting phase acts on the ack, taking the server-assigned client ID and
			// moving to Spawning; repeats in later phases are just logged.
			if ( state == NetGameState.Spawning)
			{
				Core.DebugLog("Connect ack received while  spawning.");
			} else if ( state == NetGameState.Connecting)
			{
				Core.DebugLog("Connect ack received! Loading game map...");
				state = NetGameState.Spawning;
				clientID = cid;
				System_Multiplayer.Trigger_OnMultiplayerServerConnectionRequestResult(MultiplayerConnectionRequestResult.Success, chosenServer);
			} else if ( state == NetGameState.Playing)
			{
				Core.DebugLog("Duplicate G2C_Connected received while already playing.");
			}
		}
		else if (type == G2C.G2C_GameState)
		{
			// Fields are read strictly in wire order, so every value must be consumed even if it
			// is not used.
			int serverTICount = br.ReadUInt16();
			int serverLastProcessedClientEventID = br.ReadUInt16();
			eventsQueue.onEventAcked(serverLastProcessedClientEventID);
			int health = br.ReadByte();
			// onHealthChange fires only when the server value differs from the local one.
			if ( localPlayer.health != health )
			{
				localPlayer.health = health;
				localPlayer.onHealthChange();
			}
			int nPlayers = br.ReadByte();
			// mark all players for delete, so the ones that are in packet can be spared
			for ( int i = 0 ; i < netPlayers.Count ; i++ )
			{
				netPlayers[i].bMarkedForDelete = true;
			}
			playersInfoStr = "[" + nPlayers + " players]";
			// Each record holds the player ID, three half-precision position values, pitch and yaw
			// as one byte each, then weapon, flags and health bytes.
			for ( int i = 0 ; i < nPlayers ; i++ )
			{
				int pid = br.ReadUInt16();
				float posx = BinaryUtils.readHalf(br);
                float posy = BinaryUtils.readHalf(br);
                float posz = BinaryUtils.readHalf(br);
				float ppitch = BinaryUtils.readAngle360AsByte(br);
				float pyaw = BinaryUtils.readAngle360AsByte(br);
				int pwep = br.ReadByte();
				byte pflags = br.ReadByte();
				byte pHealth = br.ReadByte();
				bool created;
				NetPlayer np = registerNetPlayer(pid, out created);
				Vector3 pos = new Vector3(posx, posy, posz);
				np.bMarkedForDelete = false;
				np.tgPos = pos;
				np.tgYaw = pyaw;
				np.tgPitch = ppitch;
				// The weapon travels shifted by one so that no weapon (-1) fits in a byte as 0;
				// e.g. byte 4 gives weapon 3, and byte 0 gives -1. This matches the encoding in
				// sendPackets_Playing.
				np.tgWeapon = pwep - 1;
				bool bRespawnFlagWasSet = ((np.tgFlags & (int)PlayerFlags.PF_Respawned) != 0);
				bool bRespawnFlagIsSet = ((pflags & (int)PlayerFlags.PF_Respawned) != 0);
				np.tgFlags = pflags;
				// A change in the PF_Respawned bit, rather than its value, marks a respawn. Such a
				// player, or one just created, is placed directly at the packet position instead
				// of only receiving a target.
				if ( bRespawnFlagWasSet != bRespawnFlagIsSet || created )
				{
					np.ch.transform.position = pos;
					np.ch.handleRespawn();
					Core.DebugLog("Other player respawn detected!");
				}
				np.ch.health = pHealth;
			}
			// The server event batch follows the player list in the same datagram.
			parsePendingServerEvents(br);
		} else if (type == G2C.G2C_Disconnect)
		{
			Core.DebugLog("Disconnect packet received!");
			string reason = BinaryUtils.readStr(br);
			state = NetGameState.Offline;
			clearNetGame();
			Scene_MainMenu.startingMessage = "Disconnected from server.";
			System_LoadScreen.singleton.ShowLoadScreen();
			SceneManager.LoadScene("MainMenu");
		} else {
			String msg = "[" + type.ToString() + "] Unknown message type " + msgType + " with read " + br.BaseStream.Position + " bytes of " + br.BaseStream.Length + playersInfoStr + "Events history: " + eventTypesHistory;
			Core.DebugLog(msg);
			throw new Exception(msg);
		}

		// Trailing bytes mean reader and sender disagree on the layout, so the packet is rejected.
		if ( br.BaseStream.Position != br.BaseStream.Length )
		{
			String msg = "[" + type.ToString() + "] Error - read only " + br.BaseStream.Position + " bytes of " + br.BaseStream.Length + playersInfoStr + "Events history: " + eventTypesHistory;
			Core.DebugLog(msg);
			throw new Exception(msg);
		}
		// Reached only after the whole datagram parsed, so a malformed packet never removes
		// players.
		removePlayersMarkedForDelete();
	}

	/// <summary>
	/// Steps i back after each removal so the element shifted into slot i is still checked; e.g.
	/// removing index 1 of [A,B,C] moves C to index 1, which the next pass examines.
	/// </summary>
	void removePlayersMarkedForDelete()
	{
		for ( int i = 0; i < netPlayers.Count ; i++ )
		{
			if ( netPlayers[i].bMarkedForDelete )
			{
				NetPlayer np = netPlayers[i];
				netPlayers.RemoveAt(i);
				i--;
				UnityEngine.Object.Destroy(np.go);
			}
		}
	}

	/// <summary>
	/// Static entry point for leaving to the menu; it resets the singleton session.
	/// </summary>
	public static void onGoToMenu()
	{
		if ( Singleton != null )
		{
			Singleton.clearNetGame();
		}
	}

	/// <summary>
	/// Queued only while Playing; the event carries the server-assigned clientID.
	/// </summary>
	public void onLocalPlayerDeathDropItems(ItemOnList[] l)
	{
		if ( state != NetGameState.Playing )
		{
			return;
		}
		eventsQueue.addEvent_ClientSpawnItemsList(clientID, l);
	}

	internal void OnItemDropped(ItemPickup it)
	{
		eventsQueue.addEvent_ItemDropped(it.netPickupID, it.transform.position);
	}

	internal void OnItemPickedUp(ItemPickup it)
	{
		Core.DebugLog("NetGame::OnItemPickedUp: NetPickupID is " + it.netPickupID);
		eventsQueue.addEvent_ItemPickedUp(it.netPickupID);
	}

	/// <summary>
	/// Batch layout is a count byte and, if nonzero, a 16-bit ID for the first event, then each
	/// event's type byte and payload, with consecutive IDs. Every payload is read even when its
	/// event was already applied, which keeps the reader aligned with the next event. Example:
	/// first ID 10, three events, lastAckedServerEvent 11: events 10 and 11 are skipped, and 12 is
	/// applied and becomes the new ack.
	/// </summary>
	void parsePendingServerEvents(BinaryReader br)
	{
		byte numEvents = br.ReadByte();
		if ( numEvents == 0 )
		{
			eventTypesHistory = "[No events]";
			return;
		}

		eventTypesHistory = "[" + numEvents + " events,";

		int firstEventID = br.ReadInt16();
		for ( int e = 0 ; e < numEvents ; e++ )
		{
			int eventIDToRead = e + firstEventID;
			byte eventType = br.ReadByte();
			ServerEvent sEventType = (ServerEvent)eventType;
			if ( e != 0 )
			{
				eventTypesHistory += ",";
			}
			eventTypesHistory += sEventType.ToString();
			if ( sEventType == ServerEvent.SE_Teleport )
			{
				float posx = br.ReadSingle();
				float posy = br.ReadSingle();
				float posz = br.ReadSingle();
				Vector3 newPos = new Vector3(posx, posy, posz);
				Core.DebugLog("parsePendingServerEvents: teleport event - " + newPos + "!");
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					// Moves the local character and flips bRespawnPingPong so the next state
					// packet reports the respawn.
					PlayerCharacter.Singleton.respawnAt(posx, posy, posz);
                    bRespawnPingPong = !bRespawnPingPong;
                }
			} else if ( sEventType == ServerEvent.SE_RemoveItem )
			{
				int netPickupID = br.ReadUInt16();
				Core.DebugLog("parsePendingServerEvents: SE_RemoveItem - " + netPickupID + "!");
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					ItemPickup it = ItemPickup.findItemForID(netPickupID);
					if ( it != null )
					{
						// Picked-up items are hidden rather than destroyed, so a later SE_DropItem
						// can reactivate the same object.
						it.gameObject.active = false;
					}
				}
			} else if ( sEventType == ServerEvent.SE_NotifDamage_IDNamePos )
			{
				int damagerPlayerID = br.ReadUInt16();
				string damagerName = BinaryUtils.readStr(br);
				float posx = br.ReadSingle();
				float posy = br.ReadSingle();
				float posz = br.ReadSingle();
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					System_Characters.Trigger_OnLocalPlayerDamage(new Vector3(posx, posy, posz), DamageSource.Character);
				}
			} else if ( sEventType == ServerEvent.SE_NotifDamage_Pos )
			{
				float posx = br.ReadSingle();
				float posy = br.ReadSingle();
				float posz = br.ReadSingle();
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					System_Characters.Trigger_OnLocalPlayerDamage(new Vector3(posx, posy, posz), DamageSource.Character);
				}
			} else if ( sEventType == ServerEvent.SE_NotifDeath )
			{
				string victimName = BinaryUtils.readStr(br);
				string damagerName = BinaryUtils.readStr(br);
				int alive = br.ReadByte();
				ItemType wpID = (ItemType)br.ReadUInt16();
				// The death event carries only the alive count, so the total reuses the value from
				// the last SE_AlivePlayersCount.
				if ( eventIDToRead > lastAckedServerEvent )
				{
					// note - it might be more efficient to put that in another event and broadcast to everybody
					// just like alive count
					updateAliveNumber(alive, lastTotalPlayers);
					lastAckedServerEvent = eventIDToRead;
					System_Characters.Trigger_OnPlayerDeath(victimName, damagerName, wpID);
				}
			} else if ( sEventType == ServerEvent.SE_AlivePlayersCount )
			{
				byte alivePlayers = br.ReadByte();
				byte totalPlayers = br.ReadByte();
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					updateAliveNumber(alivePlayers, totalPlayers);
				}
			} else if ( sEventType == ServerEvent.SE_AddItem )
			{
				ItemType it = (ItemType)br.ReadByte();
				int howMuch = br.ReadUInt16();
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					System_Inventory.singleton.addItem(it, howMuch, false, false);
				}
			} else if ( sEventType == ServerEvent.SE_ServerEnding )
			{
				// show server ending summary with list of players sorted by score
				byte numPlayers = br.ReadByte();
				PlayerSummary[] sum = new PlayerSummary[numPlayers];
				for ( int i = 0 ; i < numPlayers ; i++ )
				{
					String name = BinaryUtils.readStr(br);
					byte numKills = br.ReadByte();
					sum[i].nickname = name;
					sum[i].kills = numKills;
				}
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					// Sorted by kills, highest first, then ranked from 1; e.g. kills 3, 7, 5
					// become 7, 5, 3 with ranks 1, 2, 3.
					Array.Sort(sum, (x, y) => y.kills.CompareTo(x.kills));
					for ( int i = 0 ; i < numPlayers ; i++ )
					{
						sum[i].rank = (i + 1);
					}
					System_GameSummary.singleton.ui_gameSummary.OnGameSummaryPlayerListReceived(sum);
					System_GameSummary.singleton.ui_gameSummary.Show("ROUND FINISHED");
					System_GameSummary.singleton.ui_gameSummary.StartRoundEndTimer(15.0f);
				}
			} else if ( sEventType == ServerEvent.SE_BoxContents )
			{
				int boxid = br.ReadUInt16();
				int numItems = br.ReadByte();
				List<InventorySlot> lis = new List<InventorySlot>();
				for ( int i = 0 ; i < numItems ; i++ )
				{
					// Each slot is a 16-bit count followed by a 16-bit item type, unlike
					// SE_AddItem, which sends the type as one byte.
					int howMuch = br.ReadUInt16();
					ItemType it = (ItemType)br.ReadUInt16();
					InventorySlot sl = new InventorySlot();
					sl.count = howMuch;
					sl.type = it;
					lis.Add(sl);
				}
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					BoxOfItems b = BoxOfItems.findBoxForID(boxid);
					b.setContents(lis);
				}
			} else if ( sEventType == ServerEvent.SE_StartSupplyDrop )
			{
				int boxID = br.ReadUInt16();
				int dropTimeInSeconds = br.ReadInt32();
				float posx = br.ReadSingle();
				float posy = br.ReadSingle();
				float posz = br.ReadSingle();
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					Vector3 pos = new Vector3(posx, posy, posz);
					System_AirDrop.airDropMgr.doAirDrop(pos, boxID, dropTimeInSeconds);
				}
			} else if ( sEventType == ServerEvent.SE_SpawnItem )
			{
				int spawnedPickupID = br.ReadUInt16();
				int itemType = br.ReadByte();
				int count = br.ReadUInt16();
				float posx = br.ReadSingle();
				float posy = br.ReadSingle();
				float posz = br.ReadSingle();
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					ItemType type = (ItemType)itemType;
					Core.DebugLog("parsePendingServerEvents: SE_SpawnItem - " + type + " " + posx + " " + posy + " " + posz + " !");
					ItemPickup it = ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(type, new Vector3(posx, posy, posz), count, spawnedPickupID);
					if ( it == null )
					{
						Core.DebugLog("parsePendingServerEvents: SE_SpawnItem - " + type + " failed to spawn !");
					}
				}
			} else if ( sEventType == ServerEvent.SE_DropItem )
			{
				int netPickupID = br.ReadUInt16();
				float posx = br.ReadSingle();
				float posy = br.ReadSingle();
				float posz = br.ReadSingle();
				Core.DebugLog("parsePendingServerEvents: SE_DropItem - " + netPickupID + " " + posx + " " + posy + " " + posz + " !");
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					ItemPickup it = ItemPickup.findItemForID(netPickupID);
					if ( it != null )
					{
						it.transform.position = new Vector3(posx, posy, posz);
						it.gameObject.active = true;
						it.enableRigidBody();
					}
				}
			} else if ( sEventType == ServerEvent.SE_Door_Close )
			{
				int doorID = br.ReadUInt16();
				Core.DebugLog("parsePendingServerEvents: SE_Door_Close - " + doorID + "!");
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					Door d = Door.findDoorForID(doorID);
					if ( d != null )
					{
						d.startClosing();
					}
				}
			} else if ( sEventType == ServerEvent.SE_Door_Open )
			{
				int doorID = br.ReadUInt16();
				Core.DebugLog("parsePendingServerEvents: SE_Door_Open - " + doorID + "!");
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					Door d = Door.findDoorForID(doorID);
					if ( d != null )
					{
						d.startOpening();
					}
				}
			} else if ( sEventType == ServerEvent.SE_GlobalMessage )
			{
				string str = BinaryUtils.readStr(br);
				Core.DebugLog("parsePendingServerEvents: SE_GlobalMessage - " + str + "!");
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					System_UINotification.SafeShow(str);
				}
			} else if ( sEventType == ServerEvent.SE_SetPlayerSkin )
			{
				int playerID = br.ReadUInt16();
				byte legsClothes = br.ReadByte();
				byte shirtClothes = br.ReadByte();
				byte shoeClothes = br.ReadByte();
				byte legsShirtColor = br.ReadByte();
				Core.DebugLog("parsePendingServerEvents: SE_SetPlayerSkin - " + playerID + "!");
				if ( eventIDToRead > lastAckedServerEvent )
				{
					lastAckedServerEvent = eventIDToRead;
					NetPlayer np = findNetPlayer(playerID);
					if ( np == null )
					{
						Core.DebugLog("NO NETPLAYER FOUND FOR SE_SetPlayerSkin - " + playerID + "!");
					} else {
						CharacterClothes cc = np.ch.GetComponent<CharacterClothes>();
						if ( cc != null )
						{
							cc.setLegs(legsClothes);
							cc.setShirt(shirtClothes);
							cc.setShoes(shoeClothes);
							// One byte packs both the legs and torso colors, the same packing
							// System_Main.GetTorsoAndLegsClothIdByte writes into the connect
							// packet.
							int legsColorID = System_Main.GetLegsClothColorIdFromTorsoAndLegsClothIdByte(legsShirtColor);
							int torsoColorID = System_Main.GetTorsoClothColorIdFromTorsoAndLegsClothIdByte(legsShirtColor);
							cc.setLegsColor(System_Main.ClothColorIdToColor(legsColorID));
							cc.setShirtColor(System_Main.ClothColorIdToColor(torsoColorID));
						} else {
							Core.DebugLog("No CharacterClothes inside np.ch (NetPlayer ) for - " + playerID + "!");
						}
					}
				}
			} else {
				// With an unknown type the payload length is unknown, so parsing cannot continue
				// and the datagram is rejected.
				String msg = "[parsePendingServerEvents] Unknown Event type " + sEventType + " (" + eventType + ") at pos " + br.BaseStream.Position + " of " + br.BaseStream.Length + playersInfoStr + "Events history: " + eventTypesHistory;
				Core.DebugLog(msg);
				throw new Exception(msg);
			}
		}
		eventTypesHistory += "]";
	}

	/// <summary>
	/// Example: tot 20 and alive 15 give dead 5, and the HUD receives that same 5 as the kill
	/// count.
	/// </summary>
	void updateAliveNumber(int alive, int tot)
	{
		lastTotalPlayers = tot;
		lastAlivePlayers = alive;
		int dead = tot - alive;
		int killed = dead; // for now
		System_HUD.singleton.uiHud.UpdatePlayerNum(alive, killed, tot, dead);
	}

	internal void requestRespawn()
	{
		eventsQueue.addEvent_RequestRespawn();
	}

	internal void onCharacterHitCharacter(Character s, Character o, int dmg)
	{
		// Only hits dealt by the local player to a different character are queued.
		if ( s != localPlayer )
		{
			return;
		}
		if ( s == o )
		{
			return;
		}
		eventsQueue.addEvent_HitPlayer(o.getNetClientId(), dmg);
	}

	internal void SendItemSpawn(int count, ItemType itemType, Vector3 position)
	{
		eventsQueue.addEvent_ItemSpawn(count, itemType, position);
	}

	public void sendPackets_Connecting()
	{
        // Resends the connect request every connectingClientResendTime seconds until a
        // G2C_Connected ack changes the state.
        if ( timeSinceNextPacket > 0.0f )
        {
            return;
        }
        timeSinceNextPacket = NetworkProtocol.connectingClientResendTime;

		MemoryStream memStr = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(memStr);
		bw.Write(NetworkProtocol.connectRequestByte);
		// These slots hold the length and checksum that NetSecurity.Encode fills in after the body
		// is written.
		bw.Write(NetworkProtocol.dtgrBytesOfSizePlaceholder);
		bw.Write(NetworkProtocol.checksumBytesPlaceholder);
		bw.Write(randomSeed);
		String playerName = System_SimplyData.GetString("playername");
		// An empty stored name is replaced, so the server always receives a nonempty string.
		if ( playerName.Length == 0 )
		{
			playerName = "Unnamed";
		}
		BinaryUtils.writeStr(bw, playerName);
		bw.Write((byte)System_SimplyData.GetInt("cloth_legs"));
		bw.Write((byte)System_SimplyData.GetInt("cloth_shirt"));
		bw.Write((byte)System_SimplyData.GetInt("cloth_shoes"));
		bw.Write(System_Main.GetTorsoAndLegsClothIdByte());
		BinaryUtils.writeStr(bw, SystemInfo.deviceUniqueIdentifier);
		BinaryUtils.writeStr(bw, SystemInfo.deviceModel);
		BinaryUtils.writeStr(bw, SystemInfo.deviceName);
		BinaryUtils.writeStr(bw, SystemInfo.operatingSystem);
		bw.Write((byte)SystemInfo.deviceType);
		bw.Write(SystemInfo.systemMemorySize);
		bw.Write(SystemInfo.processorFrequency);
		NetSecurity.Encode(bw);
        // Sends only the bytes written, using the final stream position as the length.
        client.Send(memStr.ToArray(), (int)bw.BaseStream.Position, remoteEndPoint);
		Core.DebugLog("Time: " + Time.time + ", sending Connect packet to " + remoteEndPoint.Address.ToString() + " " + remoteEndPoint.Port.ToString() + "!");
	}

	public void sendPackets_Playing()
	{
		if ( timeSinceNextPacket > 0.0f )
		{
			return;
		}
		// A fixed 0.25 s interval gives about four state packets per second.
		timeSinceNextPacket = 0.25f;
		MemoryStream memStr = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(memStr);
		bw.Write((byte)C2G.C2G_PlayerState);
		bw.Write(NetworkProtocol.dtgrBytesOfSizePlaceholder);
		bw.Write(NetworkProtocol.checksumBytesPlaceholder);
		bw.Write(randomSeed);
		bw.Write((short)clientID);
		eventsQueue.writeTo(bw);
		byte flags;
		if (localPlayer != null)
		{
			Vector3 pos = localPlayer.transform.position;
			bw.Write(pos.x);
			bw.Write(pos.y);
			bw.Write(pos.z);
			Vector3 rot = localPlayer.transform.eulerAngles;
			CharacterInput inp = localPlayer.GetComponent<CharacterInput>();
			BinaryUtils.writeAngle360AsByte(bw, inp.pitch);
			BinaryUtils.writeAngle360AsByte(bw, rot.y);
			int cweapon;
			// A pending weapon switch is reported instead of the current weapon. Both are shifted
			// by one so -1 becomes 0, and values of 250 or more are refused.
			if ( localPlayer.getNextWeaponID() != -1 )
			{
				cweapon = localPlayer.getNextWeaponID()+1;
			} else {
				cweapon = localPlayer.getCurWeaponID()+1;
			}
			if ( cweapon >= 250 )
			{
				throw new Exception("Cur weapon ID must fit into 8 bits. Update protocol or remove some weapons from game.");
			}
			bw.Write((byte)cweapon);
			flags = 0;
			if (localPlayer.isSprinting())  { flags |= (byte)PlayerFlags.PF_Sprinting; }
			if (localPlayer.isInAir())      { flags |= (byte)PlayerFlags.PF_InAir; }
			if (localPlayer.isCrouched())   { flags |= (byte)PlayerFlags.PF_Crouched; }
			if (localPlayer.isAiming())     { flags |= (byte)PlayerFlags.PF_Aiming; }
			if (localPlayer.isAttackHeld()) { flags |= (byte)PlayerFlags.PF_Attack; }
			if ( localPlayer.wpState == CharWeaponState.Reload )
			{
				flags |= (byte)PlayerFlags.PF_Reloading;
			}
		}
		else
		{
			// Without a local character the same fields are sent as zeros, keeping the packet
			// layout fixed.
			bw.Write(0.0f);
			bw.Write(0.0f);
			bw.Write(0.0f);
			BinaryUtils.writeAngle360AsByte(bw, 0.0f);
			BinaryUtils.writeAngle360AsByte(bw, 0.0f);
			bw.Write((byte)0);
			flags = 0;
		}
		if ( bRespawnPingPong )
		{
			flags |= (byte)PlayerFlags.PF_Respawned;
		}
		bw.Write(flags);
		// Tells the server the highest event ID already applied, truncated to 16 bits.
		bw.Write((ushort)lastAckedServerEvent);
		NetSecurity.Encode(bw);
		client.Send(memStr.ToArray(), (int)bw.BaseStream.Position, remoteEndPoint);
	}

	public void updateNetGame_Connecting()
	{
		receivePackets();
		sendPackets_Connecting();
	}

	public void updateNetGame_Playing()
	{
		receivePackets();
		sendPackets_Playing();
	}

	/// <summary>
	/// Per-frame driver: it advances both timers, then runs the step for the current phase. In
	/// Spawning it waits until a local PlayerCharacter exists, places it at a random point with x
	/// and z in 500-550 and y 100, then switches to Playing with the server event ack reset to 0.
	/// </summary>
	public void updateNetGame()
	{
		if ( state == NetGameState.Offline )
		{
			return;
		}

		if ( Singleton != null && state == NetGameState.Playing )
		{
			string str = "Time since last server packet: " + Singleton.timeSinceLastServerPacket + "s";
			System_DbgTxt.AddDbgTxt(str);
			System_DbgTxt.AddDbgTxt("Last acked S2C " + lastAckedServerEvent + ", last acked C2S " + eventsQueue.lastAckedIndex + "");
		}

		timeSinceLastServerPacket += Time.deltaTime;
		timeSinceNextPacket -= Time.deltaTime;
		
		if ( state == NetGameState.Connecting )
		{
			updateNetGame_Connecting();
		}
		else if (state == NetGameState.Playing)
		{
			updateNetGame_Playing();
		} else if ( state == NetGameState.Spawning && CharactersManager.instance != null )
		{
			System_MainPlay.doCharacterSpawnIfNeeded();
			if ( PlayerCharacter.Singleton != null )
			{
				GameObject newPlayer = PlayerCharacter.Singleton.gameObject;
				Vector3 spawnPos = new Vector3(UnityEngine.Random.RandomRange(500, 550), 100, UnityEngine.Random.RandomRange(500, 550));
				PlayerCharacter.Singleton.respawnAt(spawnPos.x, spawnPos.y, spawnPos.z);
				localPlayer = newPlayer.GetComponent<Character>();
				state = NetGameState.Playing;
				lastAckedServerEvent = 0;
			}
		}
	}

	internal void sendAddHealth(int healthToAdd)
	{
		eventsQueue.addEvent_Heal(healthToAdd);
	}

	internal void OnDoorStartedOpening(int doorID)
	{
		eventsQueue.addEvent_DoorStartedOpening(doorID);
	}

	internal void OnDoorStartedClosing(int doorID)
	{
		eventsQueue.addEvent_DoorStartedClosing(doorID);
	}

	/// <summary>
	/// Asks the server for the box contents; the reply arrives as SE_BoxContents and is applied in
	/// parsePendingServerEvents.
	/// </summary>
	internal void onBoxOpened(BoxOfItems b)
	{
		int id = b.netBoxID;
		eventsQueue.addEvent_GetBoxContents(id);
	}

	internal void onLocalPlayerTryTakeItemFromChest(BoxOfItems b, ItemType t, int ccount)
	{
		eventsQueue.addEvent_TryToTakeItemFromChest(b.netBoxID, t, ccount);
	}

	internal void onLocalPlayerTryAddItemToChest(BoxOfItems b, ItemType t, int ccount)
	{
		eventsQueue.addEvent_TryToAddItemToChest(b.netBoxID, t, ccount);
	}
}
