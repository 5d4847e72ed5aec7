/*
 * Pairs a target object with a reflected method as one value.
 */
using UnityEngine.Profiling;
using System.Reflection;
using UnityEngine;

public struct GameEventHandler
{
    public object obj;
    public MethodInfo methodInfo;
}
