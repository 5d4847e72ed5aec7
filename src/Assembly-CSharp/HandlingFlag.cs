/*
 * Bit flags for handling options; USE_MAXSP_LIMIT, bit one, is the only flag defined.
 */
using System;

[Flags]
public enum HandlingFlag
{
    None = 0,
    USE_MAXSP_LIMIT = 0x1,
}
