/// <summary>
/// Receives the fetched server list and the result of a connection request to a server.
/// </summary>
public interface IListener_Multiplayer
{
    void OnMultiplayerServerListFetched(ServerInfo[] list);

    void OnMultiplayerServerConnectionRequestResult(MultiplayerConnectionRequestResult result, ServerInfo server);
}
