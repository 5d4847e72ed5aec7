// Stand-in for the Unity engine: the namespaces UnityEngine.Networking, .NetworkSystem and .Match
// (the old UNet), which the scripts import (explosion.cs, local_multiplayer_room.cs) and do not
// call; one type each lets them exist. The game's own networking uses sockets.
namespace UnityEngine.Networking
{
    public static class NetworkTransport
    {
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class EmptyMessage
    {
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
    }
}
