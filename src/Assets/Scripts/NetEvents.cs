/*
 * Client-to-server event queue with cumulative acknowledgement. The addEvent_ helpers serialize a
 * payload into one reusable scratch stream, and addEvent_Raw copies it into a NetEventData.
 * addEvent then stamps the event with the next index and appends it, so pending stays sorted by
 * index. writeTo puts every pending event, up to 255, into each outgoing message until
 * onEventAcked reports an index at or past it. Clear resets the indices and the pending list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One queued event: its sequence index, its type byte, and an optional payload that is null when
/// empty.
/// </summary>
public class NetEventData {
    public int eventIndex;
    public int type;
    public byte[] data;
}

//NetEventQueue containts all events the client needs to
//send to the server.. the data is stored untill its acked
//once acked the data is erased..
//until acked its continously send..
public class NetEventsQueue {
    /// <summary>
    /// Highest index the server has acknowledged; 0 until the first ack arrives.
    /// </summary>
    public int lastAckedIndex;
    int nextEventIndex = 1;     //needs to start at 1, because 0 means none was acked yet..
    List<NetEventData> pending = new List<NetEventData>();
    /// <summary>
    /// Scratch stream reused by every addEvent_ builder. Its bytes are copied out, so each builder
    /// call overwrites the previous contents.
    /// </summary>
    MemoryStream ms;
    BinaryWriter mbw;
    
    public NetEventsQueue() {
        ms = new MemoryStream();
        mbw = new BinaryWriter( ms );
    }

    public void addEvent( NetEventData ne ) {
        ne.eventIndex = nextEventIndex;
        nextEventIndex++;
        pending.Add( ne );
    }

    //called when we receive the last information from server on what events it had received..
    //means, we can throw out all events with lower indices..
    //this is a cumulative ack, not discerning indivudal acks for first received fragments of udp vs tcp..
    //KONTEXT: event at a higher indice means its received later..
    public void onEventAcked( int highestAckedIndex ) {
        // Repeated or older acks are ignored. For example, with pending 3, 4, 5, an ack of 4 drops
        // 3 and 4, and a later ack of 4 changes nothing.
        if( lastAckedIndex >= highestAckedIndex ) {
            return;
        }
        lastAckedIndex = highestAckedIndex;

        while( pending.Count > 0 && pending[0].eventIndex <= highestAckedIndex ) {
            Core.DebugLog( "Event " + pending[0].eventIndex + " has been acked!" );
            pending.RemoveAt( 0 );
        }
    }

    //already has got information from the last acked event..
    //so all we need to do now is store events from there and send them over..
    //because first event index is known, we can calculate the indices of each additional one..
    public void writeTo( BinaryWriter bw ) {
        // Message layout: a count byte, the first pending index as a 16-bit value, then for each
        // event its type byte and its raw payload. Payloads carry no length prefix, so their size
        // must follow from the type.
        int count = Math.Min( pending.Count, 255 );
        bw.Write( (byte)count );
        if( count > 0 ) {
            bw.Write( (short)pending[0].eventIndex );
            for( int i = 0; i < count; i++ ) {
                NetEventData e = pending[i];

                Core.DebugLog( "NetEventsQueue::writeTo: writing C2S event " + e.eventIndex + "! Last acked C2S " + lastAckedIndex+" " );

                bw.Write( (byte)e.type );
                if( e.data != null && e.data.Length > 0 ) {
                    bw.Write( e.data );
                }
            }
        }
    }

    public void addEvent_Raw( byte[] data, int len, int type ) {
        NetEventData e = new NetEventData();
        // A zero length leaves data null, so writeTo emits only the type byte.
        if( len != 0 ) {
            {
                e.data = new byte[len];
                System.Buffer.BlockCopy( data, 0, e.data, 0, len );
            }
        }
        e.type = type;
        addEvent( e );
    }

    //hit specific player ID for specific amount of damage..
    public void addEvent_HitPlayer( int hitClientID, int dmg ) {
        Core.DebugLog( "addEvent_HitPlayer: hit player "+hitClientID+"!" );

        // Rewinding without truncating leaves older, longer bytes in ms, so ms.ToArray() may be
        // longer than this payload. Passing Position as the length keeps only the bytes just
        // written, here 2 + 1 = 3.
        mbw.BaseStream.Position = 0;
        mbw.Write( (Int16)hitClientID );
        mbw.Write( (Byte)dmg );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_HitPlayer );
    }

    public void addEvent_SetPlayerName( string newName ) {
        Core.DebugLog( "addEvent_SetPlayerName: newName " + newName + "!" );

        mbw.BaseStream.Position = 0;

        // Payload is the ASCII name plus a zero byte.
        BinaryUtils.writeStr( mbw, newName );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_SetName );
    }

    public void addEvent_ClientSpawnItemsList( int clientID, ItemOnList[] items ) {
        Core.DebugLog( "addEvent_ClientSpawnItemsList: list with "+items.Length+" items!" );

        mbw.BaseStream.Position = 0;

        mbw.Write( (UInt16)clientID );
        // Payload is the 16-bit client ID, a count byte, then one type byte and one count byte per
        // item. For example, 3 items give 2 + 1 + 6 = 9 bytes.
        mbw.Write( (byte)items.Length );

        for( int i = 0; i < items.Length; i++ ) {
            mbw.Write( (byte)items[i].type );
            mbw.Write( (byte)items[i].count );
        }

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_ClientSpawnItemsList );

    }

    public void addEvent_RequestRespawn() {
        Core.DebugLog( "addEvent_RequestRespawn: !" );
        mbw.BaseStream.Position = 0;
        // Nothing is written, so Position is 0 and the event carries only its type.
        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_RequestRespawn );
    }

    internal void addEvent_ItemPickedUp( int netPickupID ) {
        Core.DebugLog( "addEvent_ItemPickedUp: !" );

        mbw.BaseStream.Position = 0;
        mbw.Write( (UInt16)netPickupID );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_PickedItem );
    }

    internal void Clear() {
        // Restarts at 1 so that a lastAckedIndex of 0 again means nothing has been acknowledged.
        nextEventIndex = 1;
        pending.Clear();
        lastAckedIndex = 0;
    }

    internal void addEvent_ItemDropped( int netPickupID, Vector3 np ) {
        Core.DebugLog( "addEvent_ItemDropped: " + netPickupID+" at " + np + "!" );

        mbw.BaseStream.Position = 0;

        // Payload is 14 bytes: the 16-bit ID plus three 4-byte floats for the position.
        mbw.Write( (UInt16)netPickupID );
        mbw.Write( np.x );
        mbw.Write( np.y );
        mbw.Write( np.z );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_DroppedItem );
    }

    public void addEvent_Heal( int healAmount ) {
        Core.DebugLog( "addEvent_Heal: "+healAmount+"!" );

        mbw.BaseStream.Position = 0;

        mbw.Write( (UInt16)healAmount );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_Heal );
    }

    public void addEvent_DoorStartedOpening( int doorID ) {
        Core.DebugLog( "addEvent_DoorStartedOpening: " + doorID + "!" );

        mbw.BaseStream.Position = 0;

        mbw.Write( (UInt16)doorID );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_Door_Open );
    }

    public void addEvent_DoorStartedClosing( int doorID ) {
        Core.DebugLog( "addEvent_DoorStartedClosing: " + doorID + "!" );

        mbw.BaseStream.Position = 0;

        mbw.Write( (UInt16)doorID );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_Door_Close );
    }

    public void addEvent_GetBoxContents(int boxID) {
        Core.DebugLog( "addEvent_GetBoxContents: " + boxID + "!" );

        mbw.BaseStream.Position = 0;

        mbw.Write( (UInt16)boxID );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_Box_GetContents );
    }

    internal void addEvent_ItemSpawn( int count, ItemType itemType, Vector3 np ) {
        Core.DebugLog( "addEvent_ItemSpawn: " + itemType + " at " + np + "!" );

        mbw.BaseStream.Position = 0;

        // Payload is 15 bytes: the 16-bit count, an item type byte and three position floats.
        mbw.Write( (UInt16)count );
        mbw.Write( (byte)itemType );
        mbw.Write( (float)np.x );
        mbw.Write( (float)np.y );
        mbw.Write( (float)np.z );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_SpawnedItem );
    }

    internal void addEvent_TryToTakeItemFromChest( int netBoxID, ItemType t, int ccount ) {
        Core.DebugLog( "addEvent_TryToTakeItemFromChest: " + t + " at " + ccount + "!" );

        mbw.BaseStream.Position = 0;

        // Payload is 5 bytes: the 16-bit box ID, an item type byte and a 16-bit count.
        // addEvent_TryToAddItemToChest uses the same layout with a different event type.
        mbw.Write( (UInt16)netBoxID );
        mbw.Write( (byte)t );
        mbw.Write( (UInt16)ccount );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_TryToTakeItemFromBox );
    }

    internal void addEvent_TryToAddItemToChest( int netBoxID, ItemType t, int ccount) {
        Core.DebugLog( "addEvent_TryToAddItemToChest: " + t + " at " + ccount + "!" );

        mbw.BaseStream.Position = 0;

        mbw.Write( (UInt16)netBoxID );
        mbw.Write( (byte)t );
        mbw.Write( (UInt16)ccount );

        addEvent_Raw( ms.ToArray(), (int)mbw.BaseStream.Position, (int)ClientEvent.CE_TryToAddItemToChest );
    }
}
