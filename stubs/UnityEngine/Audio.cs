// Stand-in for the Unity engine: audio. Clips and sources hold their settings; nothing is
// heard, so Play, PlayOneShot and PlayClipAtPoint do nothing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A clip here has no samples: its length is what a test gives it.
        public float length;
    }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;
        public float maxDistance = 500f;
        public float dopplerLevel = 1f;
        public float reverbZoneMix = 1f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        /// <summary>
        /// Plays nothing here, unlike Unity, where the clip is heard.
        /// </summary>
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour { }
}
