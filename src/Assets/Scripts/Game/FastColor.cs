/*
 * Serializable compact RGB color with byte channels from 0 to 255.
 */
using System;

[Serializable]
public struct FastColor
{
	public byte r;

	public byte g;

	public byte b;

	public FastColor(byte r, byte g, byte b)
	{
		this.r = r;
		this.g = g;
		this.b = b;
	}
}
