namespace UnityEngine
{
    public class AudioClip : Object { }
    public class AudioSource : Behaviour { }
}
