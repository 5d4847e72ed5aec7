/*
 * Checks the fast timer module, the by-name event manager, and NetSecurity.Encode's header
 * filling, each on a Core started on a bare GameObject.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void FastTimerRepeatsFiresOnceOrStopsWhenDeleted()
    {
        Core.Start(new GameObject("Scene_Test"));
        Core.LoadSystem(typeof(Module_FastTimer));
        Listener l = new Listener();
        Module_FastTimer.Singleton.CreateTimer(l, 1, true, 0.1f);   // 6 frames
        Module_FastTimer.Singleton.CreateTimer(l, 2, false, 0.1f);
        Module_FastTimer.Singleton.CreateTimer(l, 3, true, 0.1f);
        // Five frames are less than one interval, so nothing has fired yet.
        Engine.RunFrames(5);
        Assert.Empty(l.fired);
        Module_FastTimer.Singleton.DeleteTimer(l, 3);
        Engine.RunFrames(14);
        // Over the later frames, timer 2 fires once and timer 1 twice, while the deleted timer 3
        // never fires.
        Assert.Equal(new List<int> { 2, 1, 1 }, l.fired);
    }

    [Fact]
    public void EventManagerCallsTheMethodByName()
    {
        Core.Start(new GameObject("Scene_Test"));
        Core.LoadSystem(typeof(EventManager));
        Listener l = new Listener();
        EventManager.Singleton.RegisterEventHandler(l, "OnScore");
        // The handler is found by the event's name and called with its arguments. "OnOther" has no
        // registered handler and adds nothing.
        EventManager.Singleton.TriggerEvent("OnScore", 5, "blue");
        EventManager.Singleton.TriggerEvent("OnOther", 1, "x");
        Assert.Equal(new List<string> { "blue:5" }, l.events);
    }

    [Fact]
    public void EncodeWritesLengthAndCrcOfTheBody()
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);
        bw.Write((byte)9);        // packet id
        bw.Write((ushort)0);      // length, filled by Encode
        bw.Write((uint)0);        // checksum, filled by Encode
        bw.Write(new byte[] { 1, 2, 3, 250, 77 });
        NetSecurity.Encode(bw);

        byte[] p = ms.ToArray();
        // 1 id byte, a 2-byte length, a 4-byte checksum and 5 body bytes make 12. The length field
        // counts the whole packet, little-endian.
        Assert.Equal(12, p.Length);
        Assert.Equal(12, p[1] | p[2] << 8);
        uint crc = (uint)(p[3] | p[4] << 8 | p[5] << 16 | p[6] << 24);
        // The checksum covers only the body after the 7-byte header.
        Assert.Equal(Crc32Bitwise(new byte[] { 1, 2, 3, 250, 77 }), crc);
        Assert.Equal(12, ms.Position);
    }

    /// <summary>
    /// Bitwise reference CRC-32: reflected polynomial 0xEDB88320, register started at all ones,
    /// result inverted.
    /// </summary>
    static uint Crc32Bitwise(byte[] data)
    {
        uint c = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            c ^= b;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? (c >> 1) ^ 0xEDB88320 : c >> 1;
        }
        return ~c;
    }

    public class Listener : IFastTimerListener
    {
        public List<int> fired = new List<int>();
        public List<string> events = new List<string>();
        public void OnFastTimer(int id) { fired.Add(id); }
        /// <summary>
        /// Its parameters match the arguments TriggerEvent passes, so the event manager can call it
        /// by name.
        /// </summary>
        public void OnScore(int points, string team) { events.Add(team + ":" + points); }
    }
}
