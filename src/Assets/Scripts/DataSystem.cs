/*
 * Saves and loads one game snapshot as a flat binary stream in this order: version, player
 * position, camera rotation and look angles, inventory slots, grid buildings, then item pickups.
 * The format has no field tags, so save(BinaryWriter) and read(BinaryReader) must write and read
 * the same types in the same order. Loading clears buildings, inventory and pickups before
 * rebuilding them, then rebatches the world. The file-based calls work under
 * Application.persistentDataPath and are guarded by a static busy flag.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class DataSystem : MonoBehaviour {
	public static DataSystem Singleton;

	/// <summary>
	/// Set only inside save(string). While it is set, read(string) and a second save(string) refuse
	/// to run. If anything in save throws, it stays set.
	/// </summary>
	public static bool bIsBusyWriting;

	/// <summary>
	/// Written as the first Int32 of each save.
	/// </summary>
	public static int RAFT_MAP_VERSION = 2;

	void Start() {
		Singleton = this;
	}

	public static void saveObjectState(System.IO.BinaryWriter bw, ItemType t, GameObject go) {
	}
	public static void loadObjectState(System.IO.BinaryReader br, ItemType t, GameObject go) {
	}

	public static void clearAll() {
		BuildSystem.Singleton.deleteAllBuildings();
	}

	/// <summary>
	/// Seeks to byte 8 before parsing, so the stream must be seekable and carry an 8-byte prefix
	/// ahead of the save data.
	/// </summary>
	public static bool read(Stream s) {
		s.Position = 8;
		BinaryReader br = new BinaryReader (s);
		if (read (br) == true) {
			return true;
		}

		return false;
	}

	public static bool exists(string saveName) {
		string mapName = System.IO.Path.Combine (Application.persistentDataPath, saveName);

		if (System.IO.File.Exists (mapName) == true) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// A missing file makes File.Open throw instead of returning false, so check with exists first.
	/// The reader is closed here and also inside read(BinaryReader).
	/// </summary>
	public static bool read(string saveName) {
		if (bIsBusyWriting == true) {
			Debug.Log ("Read: " + saveName + " not reading because i am writing");
			return false;
		}

		string mapName = System.IO.Path.Combine (Application.persistentDataPath, saveName);
		using BinaryReader br = new BinaryReader (System.IO.File.Open (mapName, FileMode.Open));

		if (read (br) == true) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true on every path. A truncated stream throws from BinaryReader partway through,
	/// after clearAll has already removed the buildings.
	/// </summary>
	public static bool read (BinaryReader br) {
		int mapVersion = br.ReadInt32 ();

		clearAll ();

		//get and set player position
		Vector3 playerPos = new Vector3 ();
		playerPos.x = br.ReadSingle ();
		playerPos.y = br.ReadSingle ();
		playerPos.z = br.ReadSingle ();
		PlayerCharacter.Singleton.setPlayerPosition (playerPos);

		//get ang set player rotation
		float playerRotX = 0;
		float playerRotY = 0;
		Quaternion camRot = new Quaternion ();
		camRot.x = br.ReadSingle ();
		camRot.y = br.ReadSingle ();
		camRot.z = br.ReadSingle ();
		camRot.w = br.ReadSingle ();
		Camera.main.transform.rotation = camRot;
		playerRotX = br.ReadSingle ();
		playerRotY = br.ReadSingle ();
		PlayerCharacter.Singleton.setRotX (playerRotX);
		PlayerCharacter.Singleton.setRotY (playerRotY);

		// Inventory is emptied first. Each slot record is three Int32s: item type, count and slot
		// type, matching the order save writes them.
		System_Inventory.singleton.clearAllSlotsBeforeReadingSave ();

		//get and and setup inventory state
		int inventorySlotsCount = br.ReadInt32 ();
		for (int i = 0; i < inventorySlotsCount; i++) {
			int itemType = br.ReadInt32 ();
			int count = br.ReadInt32 ();
			int slotType = br.ReadInt32 ();

			System_Inventory.singleton.addSlotRaw (
				(ItemType)itemType,
				(SlotType)slotType,
				count
			);
		}

		//get and instatiate all buildings
		int buildCount = br.ReadInt32 ();
		for (int i = 0; i < buildCount; i++) {
			int buildingType = br.ReadInt32 ();
			int gridX = br.ReadInt32 ();
			int gridY = br.ReadInt32 ();
			int gridZ = br.ReadInt32 ();
			int rotIndex = br.ReadInt32 ();

			// Each building record is five Int32s: type, grid x, y and z, and rotation index.
			BuildSystem.Singleton.spawnOnGrid ((BuildableType)buildingType, gridX, gridY, gridZ, rotIndex, false);
		}

		//clear any spawned items
		ItemPickup.deleteAllItemPickups();

		//get and spawn all pickups
		int pickupCount = br.ReadInt32 ();
		// Each pickup record takes 37 bytes: 3 position floats, 4 rotation floats, an Int32 count,
		// an Int32 item type and a bool dropped flag.
		for (int i = 0; i < pickupCount; i++) {
			Vector3 pickupPos = new Vector3 ();
			Quaternion pickupRot = new Quaternion ();
			pickupPos.x = br.ReadSingle ();
			pickupPos.y = br.ReadSingle ();
			pickupPos.z = br.ReadSingle ();
			pickupRot.x = br.ReadSingle ();
			pickupRot.y = br.ReadSingle ();
			pickupRot.z = br.ReadSingle ();
			pickupRot.w = br.ReadSingle ();

			int pickupItemCount = br.ReadInt32();
			int pickupTypeInt = br.ReadInt32 ();
			ItemType pickupType = (ItemType)pickupTypeInt;
			bool pickupWasDroppedByPlayer = br.ReadBoolean();

			// The network id comes fresh from the shared counter and is not read from the file. If
			// the call returns null, the record is still consumed but nothing is spawned.
			ItemPickup p = ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(
				pickupType,
				pickupPos, 
				pickupItemCount, 
				ItemPickup.getAndIncreaseNetItemCounter(),
				-1
			);

			//give the pickup a rot as well
			if (p != null) {
				p.transform.rotation = pickupRot;
				p.bDroppedByPlayer = pickupWasDroppedByPlayer;
			}
		}

		// Also closes the underlying stream, including a stream passed to read(Stream).
		br.Close ();

		// Rebatching runs once, after every building has been spawned.
		BuildSystem.Singleton.rebatchWorld ();

		return true;
	}

	/// <summary>
	/// Returns names without the extension for files directly in persistentDataPath. The comparison
	/// is case-sensitive, so a file ending in .SAV is skipped.
	/// </summary>
	public static List<string> getSavesList() {
		string[] allFiles = System.IO.Directory.GetFiles (Application.persistentDataPath);
		List<string> allSaveFileNames = new List<string> ();

		for (int i = 0; i < allFiles.Length; i++) {
			string ff = allFiles [i];

			string mapPreExtensionName = System.IO.Path.GetExtension (ff);

			if (mapPreExtensionName.CompareTo (".sav") != 0) {
				continue;
			}

			string mapPreName = System.IO.Path.GetFileNameWithoutExtension (ff);

			allSaveFileNames.Add (mapPreName);
		}

		return allSaveFileNames;
	}

	public static bool isMapExisting(string saveName) {
		string sPath = System.IO.Path.Combine (Application.persistentDataPath, saveName);
		return System.IO.File.Exists (sPath);
	}

	/// <summary>
	/// Builds the whole save in memory before creating or truncating the file. An exception while
	/// serializing therefore leaves the old file untouched.
	/// </summary>
	public static void save(string saveName) {
		if (bIsBusyWriting == true) {
			Debug.Log ("Save: " + saveName + " not saving because I am already saving");
			return;
		}

		if (PlayerCharacter.Singleton == null) {
			Debug.Log ("save: not saving " + saveName + " because PM is null");
			return;
		}

		if (BuildSystem.Singleton == null) {
			Debug.Log ("save: not saving " + saveName + " because BuildSystem is null");
			return;
		}

		if (Singleton == null) {
			Debug.Log ("save: not saving " + saveName + " because DataSystem is null");
			return;
		}

		bIsBusyWriting = true;

		PlayerCharacter.Singleton.checkForDeletedObjects ();
		BuildSystem.Singleton.checkForFriedBuildables ();

		// saveName is used as given, so it must include the .sav extension for getSavesList to
		// find the file.
		string sPath = System.IO.Path.Combine (Application.persistentDataPath, saveName);

		System.IO.MemoryStream memoryStream = new System.IO.MemoryStream ();
		System.IO.BinaryWriter bw = new System.IO.BinaryWriter (memoryStream);

		//WRITE HERE
		save (bw);

		//CLOSE AND WRITE OUT
		System.IO.FileStream file = System.IO.File.Open (sPath, FileMode.Create);
		memoryStream.WriteTo (file);
		file.Close ();
		bw.Close ();

		bIsBusyWriting = false;
	}

	/// <summary>
	/// This write order is the file format that read(BinaryReader) parses. Any added, removed or
	/// reordered write needs the same change there.
	/// </summary>
	public static void save(BinaryWriter bw) {
		//write map version
		bw.Write (RAFT_MAP_VERSION);

		//write player position
		bw.Write (PlayerCharacter.Singleton.transform.position.x);
		bw.Write (PlayerCharacter.Singleton.transform.position.y);
		bw.Write (PlayerCharacter.Singleton.transform.position.z);
		//write player rotation
		bw.Write (Camera.main.transform.rotation.x);
		bw.Write (Camera.main.transform.rotation.y);
		bw.Write (Camera.main.transform.rotation.z);
		bw.Write (Camera.main.transform.rotation.w);

		bw.Write (PlayerCharacter.Singleton.getRotX());
		bw.Write (PlayerCharacter.Singleton.getRotY());

		//write inventory
		bw.Write (System_Inventory.singleton.slots.Count);
		for (int i = 0; i < System_Inventory.singleton.slots.Count; i++) {
			InventorySlot s = System_Inventory.singleton.slots [i];
			int itemType = (int)s.type;
			int slotType = (int)s.slotType;

			bw.Write (itemType);
			bw.Write (s.count);
			bw.Write (slotType);
		}

		//write all gameobjects
		bw.Write(BuildSystem.Singleton.build.Count);
		for (int i = 0; i < BuildSystem.Singleton.build.Count; i++) {
			Buildable b = BuildSystem.Singleton.build [i];
			int type = (int)b.type;
			bw.Write (type);
			bw.Write (b.gridX);
			bw.Write (b.gridY);
			bw.Write (b.gridZ);
			bw.Write (b.rotIndex);
		}

		// Pickups are gathered from all active ItemPickup objects in the scene, while buildings
		// come from BuildSystem's list.
		ItemPickup[] itemPickups = FindObjectsOfType<ItemPickup>();
		//write item pickups
		bw.Write (itemPickups.Length);
		for (int i = 0; i < itemPickups.Length; i++) {
			ItemPickup v = itemPickups [i];

			bw.Write (v.transform.position.x);
			bw.Write (v.transform.position.y);
			bw.Write (v.transform.position.z);

			bw.Write (v.transform.rotation.x);
			bw.Write (v.transform.rotation.y);
			bw.Write (v.transform.rotation.z);
			bw.Write (v.transform.rotation.w);

			bw.Write (v.count);
			bw.Write ((int)v.itemType);
			bw.Write (v.bDroppedByPlayer);
		}
	}
}
