/*
 * A loot container the local player opens through the interaction system, registered in boxes for
 * lookup by netBoxID and with System_Interaction from Start to OnDestroy. Opening it shows the
 * trade window. Online, adds and takes go to NetGame as requests; offline they change items and
 * the player's inventory directly. isTrading links the open window to setContents, so new contents
 * refresh what is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxOfItems : MonoBehaviour, Interactionable, IUITrader
{
	public bool cameFromAirDrop;
	public int netBoxID;
	public List<InventorySlot> items = new List<InventorySlot>();

	bool isTrading;

	/// <summary>
	/// Every started box, searched by findBoxForID; OnDestroy takes it out again.
	/// </summary>
	public static List<BoxOfItems> boxes = new List<BoxOfItems>();

	void Start()
	{
		boxes.Add(this);
		if (System_Interaction.singleton != null)
		{
			System_Interaction.singleton.RegisterInteraction(this);
		}

		// online the server holds the contents (SE_BoxContents); offline an air-drop crate (made in
		// code by AirDropBox) gets its own loot, from what AIManager scatters; a chest keeps what it is given
		if (cameFromAirDrop && NetGame.state != NetGameState.Playing)
		{
			ItemType gun = WeaponManager.Singleton.getWeaponDefForId(WeaponManager.Singleton.getRandomGunId()).itemType;
			addToBox(gun, WeaponManager.Singleton.getMaxClipSizeForItemType(gun));
			// Integer Random.Range excludes its max, so this gives 4..14 tens, that is 40 to 140
			// rounds.
			addToBox(ItemType.Ammo_9mm, Random.Range(4, 15) * 10);
			// One or two kits.
			addToBox(ItemType.FirstAidKit, Random.Range(1, 3));
		}
	}

	void OnDestroy()
	{
		boxes.Remove(this);
		if (System_Interaction.singleton != null)
		{
			System_Interaction.singleton.UnregisterInteraction(this);
		}
	}

	/// <summary>
	/// Linear search where the first box with the id wins; returns null when no box has it.
	/// </summary>
	internal static BoxOfItems findBoxForID(int id)
	{
		for (int i = 0; i < boxes.Count; i++)
		{
			if (boxes[i].netBoxID == id)
				return boxes[i];
		}
		return null;
	}

	public void setContents(List<InventorySlot> newItems)
	{
		// The box keeps the given list itself, not a copy, so later changes to that list show
		// here.
		items = newItems;
		if (isTrading)
		{
			System_UIItems.singleton.ui_trade.UpdateTraderItems();
		}
	}

	void addToBox(ItemType t, int count)
	{
		// Stackable items join the first slot of the same type; a non-stackable item always gets a
		// new slot, so two pistols make two slots.
		if (System_Items.singleton.GetItemInfo(t).isNonStackable == false)
		{
			foreach (InventorySlot s in items)
			{
				if (s.type == t)
				{
					s.count += count;
					return;
				}
			}
		}
		InventorySlot slot = new InventorySlot();
		slot.type = t;
		slot.count = count;
		items.Add(slot);
	}

	// a non-stackable slot (gun: count is its ammo) always moves whole
	int countToMove(InventorySlot slot, ItemType t, int count)
	{
		// Example with a 30-round ammo slot: asking for 50 moves 30, and asking for 10 moves 10.
		if (count > slot.count || System_Items.singleton.GetItemInfo(t).isNonStackable)
			return slot.count;
		return count;
	}

	public List<InventorySlot> getItems()
	{
		return items;
	}

	public bool tryAddItem(InventorySlot slot, ItemType t, int count)
	{
		// Here slot is the player's inventory slot, and it is emptied or reduced by the moved
		// count in both modes; online this happens without waiting for any reply.
		count = countToMove(slot, t, count);
		if (NetGame.state == NetGameState.Playing)
		{
			NetGame.Singleton.onLocalPlayerTryAddItemToChest(this, t, count);
		}
		else
		{
			addToBox(t, count);
			System_UIItems.singleton.ui_trade.UpdateTraderItems();
		}

		if (count == slot.count)
			System_Inventory.singleton.deleteIventorySlot(slot);
		else
			System_Inventory.singleton.setInventorySlotItemCount(slot, slot.count - count);
		return true;
	}

	public bool tryTakeItem(InventorySlot slot, ItemType t, int count)
	{
		// Here slot belongs to the box; online only the request is sent, and items is not changed
		// here.
		count = countToMove(slot, t, count);
		if (NetGame.state == NetGameState.Playing)
		{
			NetGame.Singleton.onLocalPlayerTryTakeItemFromChest(this, t, count);
			return true;
		}

		// When the inventory refuses, the box is left exactly as it was.
		if (System_Inventory.singleton.addItem(t, count) == false)
			return false;

		slot.count -= count;
		if (slot.count == 0)
			items.Remove(slot);
		System_UIItems.singleton.ui_trade.UpdateTraderItems();
		return true;
	}

	public string getTraderName()
	{
		return cameFromAirDrop ? "Airdrop" : "Chest";
	}

	public void onTradeFinished()
	{
		isTrading = false;
	}

	public GameObject GetTarget()
	{
		return gameObject;
	}

	public Vector3 GetInteractionablePosition()
	{
		return transform.position;
	}

	public string GetHint()
	{
		return "OPEN " + getTraderName();
	}

	public InteractionIconType GetInteractionIcoType()
	{
		return cameFromAirDrop ? InteractionIconType.Airdrop : InteractionIconType.Chest;
	}

	// zombies do not loot; an air-drop crate opens once it has landed (AirDropBox then removes its Rigidbody)
	public bool GetState()
	{
		if (PlayerCharacter.Singleton.ch.team == AITeam.Zombies)
			return false;
		return !cameFromAirDrop || GetComponent<Rigidbody>() == null;
	}

	public void OnLocalPlayerInteraction()
	{
		if (NetGame.state == NetGameState.Playing)
		{
			NetGame.Singleton.onBoxOpened(this);
		}
		isTrading = true;
		System_UIItems.singleton.ShowTrading(this);
	}
}
