/*
 * Contract for objects the local player can interact with: target, position, hint text, icon type,
 * state and an interaction callback; the icon kinds follow as an enum.
 */
using UnityEngine;

public interface Interactionable
{
    GameObject GetTarget();
    Vector3 GetInteractionablePosition();

    string GetHint();

    InteractionIconType GetInteractionIcoType();

    void OnLocalPlayerInteraction();

    bool GetState();
}

public enum InteractionIconType
{
    Pickup,
    Door,
    Airdrop,
    Chest
}
