/// <summary>
/// Protocol constants: connect request type byte, zero placeholders for size and checksum, and a
/// connecting client's resend time.
/// </summary>
public static class NetworkProtocol
{
	public const byte connectRequestByte = (byte)C2G.C2G_Connect;
	public const ushort dtgrBytesOfSizePlaceholder = 0;
	public const uint checksumBytesPlaceholder = 0;
	public const float connectingClientResendTime = 1.0f;
}
