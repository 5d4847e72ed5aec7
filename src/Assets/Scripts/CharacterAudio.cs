/*
 * Plays one character's sounds through two child AudioSources made from AudioManager's prefab.
 * audioFX plays one-shot effects such as shots, reloads, item handling and landings. audioMove
 * plays footsteps. The event methods take their clips from AudioManager.singleton, so that
 * instance must exist before this Awake runs. Dry-fire clicks and footsteps are throttled by
 * timestamps kept in fields here. The static methods need no character: they spawn a standalone
 * Single3DSound object at a world position.
 */
using UnityEngine;

public class CharacterAudio : MonoBehaviour
{
    /// <summary>
    /// None stops footsteps. Water has no walking clip, so it is silent while walking and falls to
    /// the default clip on landing.
    /// </summary>
    public enum GroundType
    {
        None,
        Default,
        Terrain,
        Road,
        Water
    }
    /// <summary>
    /// The gap between footsteps is 6 / (speed * walkSpeedScale) seconds, so a larger value means
    /// faster steps.
    /// </summary>
    public float walkSpeedScale = 1.8f;
    public float walkVolumeScale = 0.6f;
    private float maxDistFX = 200;
    private float maxDistMove = 50;

    /// <summary>
    /// Minimum gap in seconds between dry-fire clicks, which allows at most about four clicks per
    /// second.
    /// </summary>
    private float dryFirePlayIntv = 0.25f;

    private GroundType CurrentWalkingGroundType;
    private float lastDryFirePlayedTime;
    private float lastWalkSoundPlayTime;

    public AudioSource audioMove;
    public AudioSource audioFX;


    private void Awake()
    {
        // Footsteps get their own source because OnPlayerWalking changes that source's pitch on
        // every step. The effects source keeps its pitch.
        GameObject a = Instantiate(AudioManager.singleton.prefab_chrAudioSrc);
        a.transform.SetParent(gameObject.transform);
        a.transform.localPosition = Vector3.zero;
        a.transform.localScale = Vector3.one;

        audioFX = a.GetComponent<AudioSource>();
        audioFX.loop = false;
        audioFX.playOnAwake = false;

        GameObject b = Instantiate(AudioManager.singleton.prefab_chrAudioSrc);
        b.transform.SetParent(gameObject.transform);
        b.transform.localPosition = Vector3.zero;
        b.transform.localScale = Vector3.one;

        audioMove = b.GetComponent<AudioSource>();
        audioMove.loop = false;
        audioMove.playOnAwake = false;
        // Only the footstep source gets a 50-unit max distance. audioFX keeps the prefab's
        // setting.
        audioMove.maxDistance = 50;
    }

    public void OnTankShoot()
    {
        audioFX.PlayOneShot(AudioManager.singleton.bazooka_shoot);
    }

    public void OnShoot(bool bLocalPlayer, ItemType itemType, Weapon weapon)
    {
        //maybe sometimes chr was killed?
        if (audioFX == null) { return; }

        // Plays nothing when there is no weapon or the weapon has no shoot clip. itemType is not
        // read.
        if (weapon != null && weapon.soundShoot != null) {
            //local player is allready playing the shoot sound, so lower volue for this instatiated prefab
            if (bLocalPlayer){
                audioFX.PlayOneShot(weapon.soundShoot, 0.5f);
            } else {
                audioFX.PlayOneShot(weapon.soundShoot);
            }
        }
    }

    public void OnDryFireShoot(bool bLocalPlayer, ItemType itemType, Weapon weapon)
    {
        // Example: a click at t=1.00 plays, a call at t=1.20 is skipped, and a call at t=1.26
        // plays and resets the timestamp.
        if (Time.time - lastDryFirePlayedTime > dryFirePlayIntv)
        {
            audioFX.PlayOneShot(AudioManager.singleton.weapon_dry_fire);
            lastDryFirePlayedTime = Time.time;
        }
    }

    public void OnReload(bool bLocalPlayer, ItemType itemType, Weapon weapon)
    {
        if (weapon != null && weapon.soundReload != null)
        {
            audioFX.PlayOneShot(weapon.soundReload);
        }
    }

    public void OnPickupItem(bool bLocalPlayer, ItemType itemType)
    {
        audioFX.PlayOneShot(AudioManager.singleton.pickup_item);
    }

    public void OnDropItem(bool bLocalPlayer, ItemType itemType)
    {
    }

    public void OnEquip(bool bLocalPlayer, ItemType itemType)
    {
    }

    public void OnUnequip(bool bLocalPlayer, ItemType itemType)
    {
    }

    public void OnHideWeapon(bool bLocalPlayer, ItemType itemType)
    {
        audioFX.PlayOneShot(AudioManager.singleton.hide_weapon);
    }

    public void OnPullOutWeapon(bool bLocalPlayer, ItemType itemType)
    {
        audioFX.PlayOneShot(AudioManager.singleton.pull_out_weapon);
    }

    public void OnHelmetHit()
    {
        audioFX.PlayOneShot(AudioManager.singleton.metalHit, 1f);
    }

    public void OnFleshHit(bool bLocalPlayer)
    {
        // Only the local player hears its own flesh hit, at quarter volume. For any other
        // character this call is silent.
        if (bLocalPlayer)
        {
            audioFX.PlayOneShot(AudioManager.singleton.fleshHit, 0.25f);
        }
    }

    /// <summary>
    /// Only bazooka hits make a sound here: a new GameObject is placed at hitPos and given a
    /// Single3DSound with the explosion clip. Every other item type returns without sound.
    /// </summary>
    public static void OnWeaponHit(/*Character run on local player*/bool bLocalPlayer, ItemType itemType, Weapon weapon, Vector3 hitPos)
    {

        if (itemType == ItemType.WP_Bazooka)
        {
            GameObject srcObject = new GameObject();
            srcObject.name = "SingleSound_Explosion";
            Single3DSound srcSound = srcObject.AddComponent<Single3DSound>();
            srcSound.transform.position = hitPos;
            srcSound.clip = AudioManager.singleton.explosion;
        }
    }

    public static void OnGateOpen(Vector3 pos)
    {
        GameObject srcObject = new GameObject();
        srcObject.name = "SingleSound_GateOpen";
        Single3DSound srcSound = srcObject.AddComponent<Single3DSound>();
        srcSound.transform.position = pos;
        srcSound.maxDist = 70f;
        srcSound.clip = AudioManager.singleton.openGate;
    }

    /// <summary>
    /// Builds the same 70-unit sound object at pos as OnGateOpen, with only the object's name
    /// different.
    /// </summary>
    public static void OnGateClose(Vector3 pos)
    {
        GameObject srcObject = new GameObject();
        srcObject.name = "SingleSound_GateClose";
        Single3DSound srcSound = srcObject.AddComponent<Single3DSound>();
        srcSound.transform.position = pos;
        srcSound.maxDist = 70f;
        srcSound.clip = AudioManager.singleton.openGate;
    }

    public void OnJump(bool bLocalPlayer)
    {
        audioFX.PlayOneShot(AudioManager.singleton.jump);
    }

    public void OnDamage(bool bLocalPlayer)
    {
    }

    /// <summary>
    /// Plays the movement clip for the surface at full volume. Any type other than Terrain or Road,
    /// including None and Water, plays movement_default.
    /// </summary>
    public void OnPlayerLanded(bool bLocalPlayer, CharacterAudio.GroundType type)
    {
        if (type == CharacterAudio.GroundType.Terrain)
        {
            audioFX.PlayOneShot(AudioManager.singleton.movement_terrain, 1);
        }
        else if (type == CharacterAudio.GroundType.Road)
        {
            audioFX.PlayOneShot(AudioManager.singleton.movement_road, 1);
        }
        else
        {
            audioFX.PlayOneShot(AudioManager.singleton.movement_default, 1);
        }
    }

    public void OnPlayerWalking(bool bLocalPlayer, CharacterAudio.GroundType type, float speed)
    {
        // Near-zero speed returns early, which also keeps the interval below from dividing by
        // zero.
        if (Mathf.Abs(speed) < 0.01f) { return; }
        if (type == GroundType.None) { return; }

        // Example: speed 5 with scale 1.8 gives 6/9 ≈ 0.67 s between steps, and speed 2 gives
        // about 1.67 s. A negative speed makes the interval negative, so a step plays on every
        // call.
        if (Time.time - lastWalkSoundPlayTime > 6 / (speed * walkSpeedScale))
        {
            // Pitch is a property of the source, so a new value also bends any earlier step that
            // is still playing. vol ends up between 0.24 and 0.36 at the default walkVolumeScale.
            audioMove.pitch = Random.Range(1.3f, 1.5f);
            float vol = Random.Range(0.4f, 0.6f) * walkVolumeScale;

            if (type == GroundType.Default)
            {
                audioMove.PlayOneShot(AudioManager.singleton.movement_default, vol);
            }
            else if (type == GroundType.Terrain)
            {
                audioMove.PlayOneShot(AudioManager.singleton.movement_terrain, vol);
            }
            else if (type == GroundType.Road)
            {
                audioMove.PlayOneShot(AudioManager.singleton.movement_road, vol);
            }

            // The timestamp is updated even when no clip matched, as with Water, so the spacing
            // still applies.
            lastWalkSoundPlayTime = Time.time;

            CurrentWalkingGroundType = type;
        }
    }
}
