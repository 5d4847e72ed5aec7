/*
 * A world item that players can pick up, holding its type, stack count and network id. Start adds
 * the instance to the static netItems list and registers it with the interaction system, and
 * OnDestroy undoes both. As a result, findItemForID only sees pickups that have started and not
 * yet been destroyed. The Interactionable members give the interaction system the hint, icon,
 * position and availability, and a local interaction hands the pickup to the player character.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemPickup : MonoBehaviour, Interactionable
{
    public ItemType itemType;
    public int count = 1;

    public int netPickupID;
    public static int netPickupIDCounter = 1;

    public bool bDroppedByPlayer = false;

    public static List<ItemPickup> netItems = new List<ItemPickup>();

    /// <summary>
    /// Returns the current value and then advances it: the first call gives 1, the next gives 2.
    /// </summary>
    static public int getAndIncreaseNetItemCounter()
    {
        int id = netPickupIDCounter;
        netPickupIDCounter++;
        return id;
    }

    private void Start()
    {
        netItems.Add(this);
        System_Interaction si = System_Interaction.singleton;
        if (si != null)
        {
            si.RegisterInteraction(this);
        }
    }

    private void OnDestroy()
    {
        netItems.Remove(this);
        System_Interaction si = System_Interaction.singleton;
        if (si != null)
        {
            si.UnregisterInteraction(this);
        }
    }

    /// <summary>
    /// A linear scan of netItems that returns the first pickup with the id, or null if none has it.
    /// </summary>
    public static ItemPickup findItemForID(int id )
    {
        for (int i=0;i< netItems.Count;i++)
        {
            if (netItems[i].netPickupID == id )
            {
                return netItems[i];
            }
        }
        return null;
    }

    public GameObject GetTarget()
    {
        return this.gameObject;
    }

    public Vector3 GetInteractionablePosition()
    {
        return transform.position;
    }

    public string GetHint()
    {
        // When no ItemInfo exists for the type, the hint falls back to "PICK UP ITEM".
        ItemInfo ii = System_Items.singleton.GetItemInfo(itemType);
        string s;
        s = ii != null ? ii.Name : "ITEM";

        return "PICK UP " + s;
    }

    public bool GetState()
    {
        // Players on the Zombies team get false here, so the pickup is unavailable to them.
        if (PlayerCharacter.Singleton.ch.team == AITeam.Zombies)
        {
            return false;
        }
        return true;
    }

    public InteractionIconType GetInteractionIcoType()
    {
        return InteractionIconType.Pickup;
    }

    public void OnLocalPlayerInteraction()
    {
        PlayerCharacter.Singleton.pickupItem(this);
    }

    /// <summary>
    /// Reuses an existing Rigidbody or adds one, and sets drag to 0.5 in either case.
    /// </summary>
    internal void enableRigidBody()
    {
        Rigidbody rb = gameObject.GetComponent<Rigidbody>();
        if (rb == null)
        {
            rb = this.gameObject.AddComponent<Rigidbody>();
        }
        rb.drag = 0.5f;

    }

    internal static void deleteAllItemPickups()
    {
        // FindObjectsOfType returns only active objects, and each destroyed pickup also leaves
        // netItems through OnDestroy.
        var pickups = FindObjectsOfType<ItemPickup>();
        foreach (var a in pickups)
        {
            Destroy(a.gameObject);
        }
    }


}
