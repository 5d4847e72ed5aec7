/// <summary>
/// Numbers the G2C message kinds, with an error code at zero.
/// </summary>
enum G2C
{
    G2C_Error,
    G2C_Connected,
    G2C_Disconnect,
    G2C_GameState
}
