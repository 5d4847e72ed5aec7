/*
 * Six one-bit direction flags, plus combined values for each axis and for all six.
 */
using System;

namespace ProceduralToolkit
{
    [Flags]
    public enum Directions
    {
        None = 0,
        Left = 1 << 0,
        Right = 1 << 1,
        Down = 1 << 2,
        Up = 1 << 3,
        Back = 1 << 4,
        Forward = 1 << 5,

        /// <summary>
        /// Each axis value joins its two opposite bits, e.g. XAxis = 1 | 2 = 3.
        /// </summary>
        XAxis = Left | Right,
        YAxis = Down | Up,
        ZAxis = Back | Forward,
        All = XAxis | YAxis | ZAxis
    }
}
