/*
 * Pairs an event name with its argument array in one plain value type.
 */
using UnityEngine.Profiling;
using UnityEngine;

public struct GameEvent
{
    public string eventName;
    public object[] args;
}
