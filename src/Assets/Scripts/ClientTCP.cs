/*
 * Non-blocking TCP client driven by polling. setupTCPClient starts a connect, and updateTCP,
 * called once per frame, waits for the socket to become writable. Once the client is Ready,
 * updateTCP reads available bytes into a MemoryStream. Subclasses react through the virtual hooks
 * onConnected, onError and onDataReady, which run inside updateTCP or setupTCPClient on the
 * caller's thread.
 */
using System;
using System.Net.Sockets;
using System.Net;

//possible states of tcp client
enum NetState {
    Connecting,
    ConnectionFailed,
    Disconnecting,
    Ready
}

public class ClientTCP  {
    /// <summary>
    /// Receive buffer shared by every instance; one receivePackets call reads at most 8192 bytes.
    /// </summary>
    static byte[] buff = new byte[8192];

    NetState st;
    public Socket s;
    int port;

    public int curLen;
    public System.IO.MemoryStream ms = new System.IO.MemoryStream();
    public int packetLen = -1;

    public ClientTCP() {

    }

    //begins connection
    public void setupTCPClient( string ip, int port ) {
        this.port = port;

        s = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
        s.Blocking = false;
        st = NetState.Connecting;
        // With Blocking off, Connect normally throws WouldBlock or InProgress while the handshake
        // continues, so only other errors mark the connection as failed.
        try {
            s.Connect( new IPEndPoint( IPAddress.Parse( ip ), port ) );
        } catch( System.Exception e ) {
            SocketException se = e as SocketException;
            if( se == null || ( se.SocketErrorCode != SocketError.WouldBlock && se.SocketErrorCode != SocketError.InProgress ) ) {
                st = NetState.ConnectionFailed;
                onError();
            }
        }
    }
    public void closeTCPClient() {
        if( s == null) {
            return;
        }
        s.Close();
        s = null;
    }
    /// <summary>
    /// Reads only when bytes are already available, so the Receive call does not wait. s must still
    /// be open, since it is used without a null check.
    /// </summary>
    public void receivePackets() {
        if( s.Available > 0 ) {
            Core.DebugLog( "TCP - DATA RECEIVED " );
            int r = s.Receive( buff );

            onDataReceived( buff, r );
        }
    }
    public virtual void onDataReady() {

    }

    /// <summary>
    /// Appends each fragment to ms and adds its size to curLen, so ms holds everything received so
    /// far before onDataReady runs.
    /// </summary>
    public virtual void onDataReceived( byte[] ar, int s ) {
        packetLen = s;
        Core.DebugLog( "Fragment size - " + s +" cur ofs "+ curLen + " packet size " + packetLen );
        curLen += s;
        ms.Write( ar, 0, s );

        onDataReady();
    }

    public virtual void onConnected() {
    }
    public virtual void onError() {
    }
    //call me in Update()
    public void updateTCP() {
        if( st == NetState.Ready ) {
            receivePackets();
        } else if( st == NetState.Connecting ) {
            // A socket that becomes writable within the 1 microsecond poll has finished
            // connecting; Connected then tells success from failure.
            bool listStatus = s.Poll( 1, SelectMode.SelectWrite );
            if( listStatus ) {
                if(s.Connected) {
                    Core.DebugLog( "TCP - CONNECTED " );
                    st = NetState.Ready;
                    onConnected();
                } else {
                    Core.DebugLog( "TCP - failed (port "+port+")" );
                    st = NetState.ConnectionFailed;
                    onError();
                }
            } else {
                Core.DebugLog( "TCP - NOT ready " );
            }
        }
    }
}
