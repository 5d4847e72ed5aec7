/*
 * Binary format helpers: zero-terminated ASCII strings, coordinates stored as 16-bit integers in
 * twentieths of a unit, and angles packed into one signed byte.
 */
using UnityEngine;
using System.IO;
using System.Text;

class BinaryUtils {
    static byte[] buff = new byte[8192];

    public static void writeStr( BinaryWriter w, string s ) {
        byte[] b = Encoding.ASCII.GetBytes(s);
        for(int i=0; i < b.Length; i++) {
            w.Write( b[i] );
        }
        w.Write( (byte)0 );
    }
    /// <summary>
    /// Reads bytes into the shared static buffer up to and including the zero terminator, then
    /// decodes all but that last byte. An immediate zero gives an empty string, and a string with
    /// no terminator within 8192 bytes throws.
    /// </summary>
    public static string readStr( BinaryReader br ) {
        int cur = 0;
        for(;;) {
            byte b = br.ReadByte();
            if( cur >= buff.Length ) {
                throw new InvalidDataException( "String exceeds " + buff.Length + " bytes" );
            }
            buff[cur] = b;
            cur++;
            if( b == 0 ) {
                break;
            }
        }
        return Encoding.ASCII.GetString( buff, 0, cur - 1 );
    }

    /// <summary>
    /// Coordinates travel in twentieths of a unit, so 25 becomes 1.25. coordToShort multiplies back
    /// by 20 and truncates toward zero.
    /// </summary>
    internal static float shortToCoord(short s) {
        return (float)s * ( 1f / 20f );
    }

    internal static short coordToShort(float f) {
        return (short)( f * 20f );
    }

    internal static float readHalf( BinaryReader br ) {
        short s = br.ReadInt16();
        return shortToCoord( s );
    }

    internal static float readAngle360AsByte( BinaryReader br ) {
        sbyte sb = br.ReadSByte();
        return (float)sb * 360f / 256f;
    }
    /// <summary>
    /// Scales to 256 steps per turn and keeps the low byte. For example, 270 gives 192, stored as
    /// -64, which readAngle360AsByte returns as -90, the same direction.
    /// </summary>
    internal static void writeAngle360AsByte( BinaryWriter bw, float a ) {
        sbyte sb = (sbyte)(( (int)( a*256f/360f ) ) & 0xff);
        bw.Write( sb );
    }
}
