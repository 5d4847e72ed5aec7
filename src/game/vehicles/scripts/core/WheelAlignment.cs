/*
 * Wheel positions as bit flags: three lengthwise bits and two side bits.
 */
using UnityEngine;

public enum WheelAlignment
{
	None      = 0,
	Front     = 1,
	Mid       = 2,
	Rear      = 4,
    Left      = 8,
    Right     = 16,

	/// <summary>
	/// ANDing with a mask extracts one part, e.g. LeftRear (8 | 4 = 12) &amp; LeftRightMask (24)
	/// gives 8, which is Left.
	/// </summary>
	LeftRightMask = Left|Right,
    FrontMidRearMask = Front|Mid|Rear,

    RightFront = Right | Front,
    LeftFront  = Left | Front,
    RightMid   = Right | Mid,
    LeftMid    = Left | Mid,
    RightRear  = Right | Rear,
    LeftRear   =  Left | Rear,
    MidFront   = Mid | Front,
    MidRear    = Mid | Rear
}
