/*
 * Road snapping applies to every point or only to the center.
 */
using UnityEngine;

public enum RoadSnapMode
{
    SnapAllPoints,
    SnapCenterPoint
}
