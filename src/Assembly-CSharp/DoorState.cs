/*
 * Four door states: closed and open, plus the opening and closing states between them.
 */
using UnityEngine;

enum DoorState
{
    Closed,
    Opening,
    Open,
    Closing
}
