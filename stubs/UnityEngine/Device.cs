// Stand-in for the Unity engine: the device the game runs on: Screen, Cursor and SystemInfo.
// The screen and cursor hold what is set (a test may give the screen another size); SystemInfo
// answers what .NET can tell of the host machine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState = CursorLockMode.None;
        public static bool visible = true;
    }

    public enum DeviceType { Desktop = 3 }

    public static class SystemInfo
    {
        public static DeviceType deviceType = DeviceType.Desktop;
        public static string deviceModel = "PC";
        public static string deviceName = Environment.MachineName;
        // The engine's is a hash of the hardware; here the SHA-1 of the machine's name.
        public static string deviceUniqueIdentifier = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
        public static string operatingSystem = RuntimeInformation.OSDescription;
        public static int systemMemorySize = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        // .NET cannot tell the processor's frequency; the engine answers 0 where it cannot either.
        public static int processorFrequency = 0;
    }
}
