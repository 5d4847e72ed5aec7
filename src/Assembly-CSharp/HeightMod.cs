/// <summary>
/// Names five height modes; ForceMaxHeight is zero, the default value.
/// </summary>
public enum HeightMod
{
    ForceMaxHeight = 0,
    SnapToCenterH,
    MoveToCenterH_FallofLinear,
    MoveToCenterH_FallofQuadric,
    MoveToAVGH_FallofLinear
}
