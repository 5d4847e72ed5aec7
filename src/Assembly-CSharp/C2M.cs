/// <summary>
/// Numbers the C2M message kinds, with an error code at zero.
/// </summary>
enum C2M {
    C2M_Error,
    C2M_GetServersList,
    C2M_RegisterWaiter,
}
