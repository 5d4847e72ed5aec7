using UnityEngine;

/// <summary>
/// It declares no members.
/// </summary>
public class TriggerRunOver : MonoBehaviour
{
}
