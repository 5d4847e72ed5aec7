/*
 * Names input sources: none, a Unity key, a Unity axis or custom input.
 */
using UnityEngine;

public enum InputType
{
    None,
    UnityKey,
    UnityAxis,

    CustomInput
}
