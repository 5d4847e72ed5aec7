using UnityEngine;

// A sound at a point of the world (explosion, gate): plays its clip once in 3D, then removes itself.
public class Single3DSound : MonoBehaviour
{
    public AudioClip clip;
    public float maxDist = 200;

    void Start()
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.spatialBlend = 1f;
        source.maxDistance = maxDist;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.clip = clip;
        source.Play();
        Destroy(gameObject, clip.length);
    }
}
