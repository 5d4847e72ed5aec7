/*
 * Finishes an outgoing packet: writes its length as 16 bits at offset 1 and a checksum of bytes
 * from offset 7 at offset 3, then restores the position.
 */
using System;
using System.IO;

public class NetSecurity
{
	public NetSecurity()
	{
	}

	public static Crc32 crc = new Crc32();

	public static void Encode(BinaryWriter bw)
	{
		int len = (int)bw.BaseStream.Position;
		UInt16 len16 = (UInt16)len;
		bw.BaseStream.Position = 1;
		bw.Write(len16);
		uint checksum = crc.ComputeChecksumFromTo(bw.BaseStream, 7, len);
		bw.BaseStream.Position = 3;
		bw.Write(checksum);
		bw.BaseStream.Position = len;
	}
}
