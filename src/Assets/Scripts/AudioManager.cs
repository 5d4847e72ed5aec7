/*
 * Holds the shared sound clips and the character audio-source prefab, and plays a looping,
 * non-spatial wind sound that grows louder as the main camera rises. Awake publishes the instance
 * through the static field and spawns the wind source as a child. A timer picks a new random
 * volume factor and pitch every two seconds, and Update eases the wind volume toward that target
 * each frame.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. CharacterAudio.Awake reads the prefab through it, so this Awake has to run
    /// before any character's Awake.
    /// </summary>
    public static AudioManager singleton = null;
    public GameObject prefab_chrAudioSrc;
    public AudioSource audioWind;
    public AudioClip reload;
    public AudioClip pickup_item;
    public AudioClip drop_item;
    public AudioClip equip;
    public AudioClip unequip;
    public AudioClip hide_weapon;
    public AudioClip pull_out_weapon;
    public AudioClip jump;
    public AudioClip damage;
    public AudioClip open_parachute;
    public AudioClip died;
    public AudioClip wind;
    public AudioClip openGate;
    public AudioClip bazooka_shoot;
    public AudioClip explosion;
    public AudioClip metalHit;
    public AudioClip fleshHit;
    public AudioClip weapon_dry_fire;
    public AudioClip weapon_granade_explosion;

    public AudioClip movement_default;
    public AudioClip movement_road;
    public AudioClip movement_terrain;
    public AudioClip landing_default;
    public AudioClip landing_road;
    public AudioClip landing_terrain;

    private float nextWindRandomSoundScale = 0.5f;
    private float windVolumeScaleTime = 2.0f;
    private float soundScale = 0.5f;
    private float randomPitch = 1.0f;
    /// <summary>
    /// Maps camera height to a factor e: height 10 gives 0 and height 100 gives 1. It is not
    /// clamped, so e goes past 1 above 100 and below 0 under 10, before it is squared.
    /// </summary>
    private float windMinDist = 10;
    private float windMaxDist = 100f;

    private void Awake()
    {
        singleton = this;

        // The method is looked up by its string name, so renaming GenerateNewRandomSoundScale
        // stops the timer.
        InvokeRepeating("GenerateNewRandomSoundScale", windVolumeScaleTime, windVolumeScaleTime);

        GameObject s = Instantiate(singleton.prefab_chrAudioSrc);
        s.transform.SetParent(base.gameObject.transform);
        s.transform.localPosition = Vector3.zero;
        s.transform.localScale = Vector3.one;

        audioWind = s.GetComponent<AudioSource>();
        audioWind.clip = wind;
        audioWind.spatialBlend = 0.0f;
        audioWind.loop = true;
        audioWind.playOnAwake = true;
        audioWind.Play();
    }

    private void GenerateNewRandomSoundScale()
    {
        nextWindRandomSoundScale = Random.Range(0.1f, 1.0f);
        randomPitch = Random.Range(0.95f, 1.3f);
    }

    private void Update()
    {
        float height = 100000.0f;

        if (Camera.main != null)
        {
            height = Camera.main.transform.position.y;
        }
        
        // Example: a camera at y=55 gives e=(55-10)/90=0.5, so g=0.25 times the random scale.
        float e = (height - windMinDist) / (windMaxDist - windMinDist);
        float g = e * e* nextWindRandomSoundScale;

        audioWind.pitch = randomPitch;
        // The next frame lerps from the already scaled volume, so v' = (v+g)/2*0.3 settles near
        // 0.18 of g, not at g itself.
        audioWind.volume = Mathf.Lerp(audioWind.volume, g, 0.5f) * 0.6f * soundScale;
    }
}
