/// <summary>
/// Numbers the C2G message kinds, with an error code at zero.
/// </summary>
enum C2G
{
    C2G_Error,
    C2G_Connect,
    C2G_PlayerState
}
