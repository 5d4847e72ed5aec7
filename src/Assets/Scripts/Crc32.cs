/*
 * Computes the standard reflected CRC-32 (polynomial 0xedb88320) using a 256-entry lookup table
 * built once per instance. All three checksum methods share that table and the same loop, and
 * differ only in whether bytes come from a whole array prefix, an array range or a seekable
 * Stream.
 */
using System;
using System.IO;




public class Crc32 {

    /// <summary>
    /// table[i] is the CRC remainder of the single byte i, made by eight shift-and-xor steps;
    /// table[0] is 0.
    /// </summary>
    private uint[] table;

    public Crc32()
    {

        uint poly = 0xedb88320;
        table = new uint[256];
        uint temp = 0;
        uint i; int j;
        for (i = 0; i < table.Length; i++)
        {
            temp = i;
            for (j = 8; j > 0; j--)
            {
                if ((temp & 1) == 1)
                {
                    temp = (uint)((temp >> 1) ^ poly);
                }
                else
                {
                    temp >>= 1;
                }
            }
            table[i] = temp;
        }

        byte[] bytes = { 0xFF, 0x12, 0x43, 0x54, 0x64, 0xaf, 0x53, 0xd2 };
        uint x = ComputeChecksumFromTo(bytes, 1, 6);
        Console.Write(x);
    }

    public uint ComputeChecksumFromTo(Stream bytes, int start, int end)
    {
        // The range includes start and excludes end: (bytes, 1, 6) hashes indices 1 to 5, and
        // start >= end returns ~0xffffffff, which is 0.
        uint crc = 0xffffffff;
        for (int i = start; i < end; ++i)
        {
            // Position is set before every read, so the stream must support seeking; a read past
            // the end returns -1, which the cast turns into 0xFF.
            bytes.Position = i;
            byte c = (byte)bytes.ReadByte();
            // The low byte of the running CRC xor the input byte picks the table entry, and the
            // CRC then shifts right eight bits.
            byte index = (byte)(((crc) & 0xff) ^ c);
            crc = (uint)((crc >> 8) ^ table[index]);
        }
        return ~crc;
    }
    public uint ComputeChecksumFromTo(byte[] bytes, int start, int end)
    {
        uint crc = 0xffffffff;
        for (int i = start; i < end; ++i)
        {
            byte c = bytes[i];
            byte index = (byte)(((crc) & 0xff) ^ c);
            crc = (uint)((crc >> 8) ^ table[index]);
        }
        return ~crc;
    }
    public uint ComputeChecksum(byte[] bytes, int len)
    {
        uint crc = 0xffffffff;
        for (int i = 0; i < len; ++i)
        {
            byte c = bytes[i];
            byte index = (byte)(((crc) & 0xff) ^ c);
            crc = (uint)((crc >> 8) ^ table[index]);
        }
        return ~crc;
    }
    public byte[] ComputeChecksumBytes(byte[] bytes, int len)
    {
        // BitConverter emits the four bytes in the machine's byte order.
        return BitConverter.GetBytes(ComputeChecksum(bytes, len));
    }
}
