/*
 * Vehicle part type, side and damage state, with Unkown as each default.
 */
using UnityEngine;

public enum VehicleComponentType
{
    Unkown,
    FrontBumper,
    RearBumper,
    Door,
    Boot,
    Bonnet
}

public enum VehicleComponentSide
{
    Unkown,
    Left,
    Right
}

public enum VehicleComponentState
{
    Unkown, 
    Ok,
    Dam
}
