/*
 * One road sample: center point, side points, distance traveled and texture coordinates.
 */
using UnityEngine;

struct RoadFrame
{
    public Vector3 center;
    public Vector3[,] side;
    public float traveled;
    public Vector2[] tex;
}
