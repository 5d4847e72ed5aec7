/*
 * Callbacks for character events: local player damage with position and source, weapon switch and
 * fire, deaths, spawns and becoming spectator.
 */
using UnityEngine;

public interface IListener_Character
{
    void OnLocalPlayerDamage(Vector3 pos, DamageSource damageSource);

    void OnLocalPlayerChangedActiveWeapon(SlotType slot);

    void OnLocalPlayerFire(SlotType slot);

    void OnPlayerDeath(string nicknameVictim, string nicknameAttacker, ItemType weapon);

    void OnPlayerSpawn(PlayerCharacter character);

    void OnLocalPlayerBecameSpectator();
}
