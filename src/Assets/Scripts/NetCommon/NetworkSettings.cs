/*
 * Holds the static master server address and port used when connecting.
 */
using System;

class NetworkSettings
{
	public NetworkSettings()
	{
	}

	public static String MASTER_IP = "127.0.0.1";
	public static int MASTER_PORT = 12345;
}
