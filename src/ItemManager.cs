/*
 * Looks up pickup prefabs by item type in the pickups array and clones them, either as display
 * copies or as live world pickups. findPickupForItemType is the shared lookup behind both clone
 * paths. instantiateItemPickupAndSetupPhysics builds on instantiateItemPickup, then sets the
 * count, network id and position, adds physics and can add timed removal. Awake stores the
 * instance in Singleton so other code can reach it, and helmetTypes feeds random helmet choice.
 */
using UnityEngine;

public class ItemManager : MonoBehaviour
{
    public static ItemManager Singleton;
    public ItemPickup[] pickups;


    public static ItemType[] helmetTypes = new ItemType[]
    {
        ItemType.Helmet_AmericanFootball,
        ItemType.Helmet_Barbute,
        ItemType.Helmet_Bust,
        ItemType.Helmet_M88,
        ItemType.Helmet_rx7gp,
        ItemType.Helmet_Spartan,
        ItemType.Helmet_Stanhelm,
    };

    /// <summary>
    /// The integer overload of RandomRange excludes the upper bound, so with the seven listed
    /// helmets id falls in 0 to 6.
    /// </summary>
    public static ItemType getRandomHelmetType()
    {
        if (helmetTypes == null)
        {
            return ItemType.Helmet_AmericanFootball;
        }
        int id = UnityEngine.Random.RandomRange(0, helmetTypes.Length);
        return helmetTypes[id];
    }

    void Awake()
    {
        Singleton = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        Singleton = this;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Returns null when no prefab matches. Otherwise the clone keeps its ItemPickup component but
    /// disables it.
    /// </summary>
    public GameObject instanceHelmetForId(ItemType v)
    {
        ItemPickup p = findPickupForItemType(v);
        if (p == null)
        {
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(p.gameObject);
        if (go.GetComponent<ItemPickup>() != null)
        {
            go.GetComponent<ItemPickup>().enabled = false;
        }
        return go; 
    }


    public ItemPickup findPickupForItemType(ItemType t)
    {
        // The first match wins, so if two prefabs share a type, the one at the lower index is
        // used.
        for (int i=0;i< pickups.Length;i++)
        {
            if (pickups[i].itemType == t)
            {
                return pickups[i];
            }
        }
        return null;
    }


    public ItemPickup instantiateItemPickup(ItemType t)
    {
        ItemPickup p = findPickupForItemType(t);
        if (p == null)
        {
            return null;
        }

        return UnityEngine.Object.Instantiate(p);
    }

    /// <summary>
    /// Returns null for ItemType.None before any lookup. The default removeTime of -1 adds no timed
    /// removal, and any value above zero attaches RemoveAfterTime with that timeout.
    /// </summary>
    public ItemPickup instantiateItemPickupAndSetupPhysics(ItemType t, Vector3 p, int itemCount, int netItemIndex, float removeTime=-1.0f)
    {
        if (t == ItemType.None)
        {
            return null;
        }
        ItemPickup ip = instantiateItemPickup(t);
        if (ip == null)
        {
            Core.DebugLog("Failed to find pickup for " + t);
            return null;
        }
        ip.count = itemCount;
        ip.netPickupID = netItemIndex;
        ip.transform.position = p;
        // Activates the clone, so a pickup copied from an inactive prefab still appears in the
        // world.
        ip.gameObject.active = true;
        ip.enableRigidBody();
        ip.gameObject.AddComponent<RemoveRigidBodyAfterFall>();

        if (removeTime > 0.0f)
        {
            RemoveAfterTime rat = ip.gameObject.AddComponent<RemoveAfterTime>();
            if (rat != null)
            {
                rat.timeout = removeTime;
            }
        }

        return ip;
    }

}
