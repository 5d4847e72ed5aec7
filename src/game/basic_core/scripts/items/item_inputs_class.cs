/*
 * Input timing modes (release, hold, press) and which sides a trade involves.
 */
using UnityEngine;

public enum TypeActionInput
{
    OnUp,
    Hold,
    OnDown
}

public enum TradeMode { Both, Left, Right }
