// Stand-in for the "AC" sky asset Time of Day System Free (namespace AC.TimeOfDaySystemFree):
// the components hold what the scripts set; the sky, sun, fog and clouds are not simulated.
using UnityEngine;

namespace AC.TimeOfDaySystemFree
{
    public class TimeOfDay : MonoBehaviour
    {
        public float timeline;
        public Color FogColor;
        public float FogDensity;
    }

    public class CloudsDome : MonoBehaviour
    {
        public float cloudsShadow;
    }
}
