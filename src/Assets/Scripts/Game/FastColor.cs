using System;

[Serializable]
public struct FastColor
{
	public byte r;

	public byte g;

	public byte b;

	public FastColor(byte a, byte a2, byte a3)
	{
		r = a;
		g = a2;
		b = a3;
	}
}
