// Stand-in for the game's master server and game servers, which cannot be had: a small console
// program that speaks the client's protocol (gaps/net_hud.md, PROTOCOL) on loopback only.
// - Master (TCP, one request a connection): the room list, and quick play (sends the client to
//   the fullest room that still has room). One answer, in one write, then it closes.
// - One game server a room (UDP): answers each connect with Connected (map, client id); answers
//   each player state with GameState: the ack of the client events it applied (numbered, in
//   order, each once), the player's health, the last state of every other player (the bytes they
//   sent, position packed as the client reads it) and the server events not yet acknowledged,
//   numbered per player from 1 and sent again until acknowledged.
// - Client events act: hits take health and at zero report a death to all; heals, respawns,
//   items picked/dropped/spawned, doors, boxes and names are kept and passed on to the others.
// - The operator's commands (stdin, or the methods the tests call) send what a game server's
//   admin would: teleport, message, supply drop, round end with its summary, kick.
// - A player not heard from for PlayerTimeout seconds has left: the others stop seeing it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LoopbackGameServer
{
    // Framing shared by both servers: [u8 type][u16 len][u32 crc of bytes 7..len], little-endian,
    // NUL-terminated ASCII strings.
    public static class Wire
    {
        static readonly uint[] table = MakeTable();

        static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[i] = c;
            }
            return t;
        }

        public static uint Crc32(byte[] b, int from, int to)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = from; i < to; i++) c = table[(c ^ b[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        public static BinaryWriter Begin(byte type)
        {
            BinaryWriter w = new BinaryWriter(new MemoryStream());
            w.Write(type);
            w.Write((ushort)0);
            w.Write(0u);
            return w;
        }

        public static byte[] End(BinaryWriter w)
        {
            byte[] b = ((MemoryStream)w.BaseStream).ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(b, 1, 2), (ushort)b.Length);
            BitConverter.TryWriteBytes(new Span<byte>(b, 3, 4), Crc32(b, 7, b.Length));
            return b;
        }

        // The reader placed after the header, or null when the length or checksum is wrong.
        public static BinaryReader Open(byte[] b, int len)
        {
            if (len < 7 || BitConverter.ToUInt16(b, 1) != len || BitConverter.ToUInt32(b, 3) != Crc32(b, 7, len)) return null;
            BinaryReader r = new BinaryReader(new MemoryStream(b, 0, len));
            r.BaseStream.Position = 7;
            return r;
        }

        public static void WriteStr(BinaryWriter w, string s)
        {
            w.Write(Encoding.ASCII.GetBytes(s));
            w.Write((byte)0);
        }

        public static string ReadStr(BinaryReader r)
        {
            List<byte> b = new List<byte>();
            for (byte c = r.ReadByte(); c != 0; c = r.ReadByte()) b.Add(c);
            return Encoding.ASCII.GetString(b.ToArray());
        }
    }

    public class Player
    {
        public int id;
        public IPEndPoint endPoint;
        public string name;
        public byte legs, shirt, shoes, colours;
        public int health = 100;
        public int kills;
        public bool hasState;
        public float x, y, z;
        public byte pitch, yaw, weapon, flags;
        public int lastClientEvent;                 // highest client event applied, in order
        public int nextServerEvent = 1;
        public List<KeyValuePair<int, byte[]>> pending = new List<KeyValuePair<int, byte[]>>(); // server events not yet acked
        public DateTime lastHeard;
    }

    // One game server: a room on its own UDP port.
    public class GameRoom
    {
        public readonly string name, map;
        public readonly int maxPlayers;
        public int Port { get; private set; }
        public readonly List<Player> players = new List<Player>();
        public double PlayerTimeout = 5.0;

        readonly UdpClient udp;
        readonly Thread thread;
        volatile bool running = true;
        int nextPlayerId = 1, nextItemId = 30000; // item ids above those the map's own pickups carry
        ushort tick;
        readonly Dictionary<int, List<KeyValuePair<int, int>>> boxes = new Dictionary<int, List<KeyValuePair<int, int>>>(); // box -> (type, count)
        static readonly Random random = new Random();

        public GameRoom(string name, string map, int maxPlayers, int port)
        {
            this.name = name; this.map = map; this.maxPlayers = maxPlayers;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            udp.Client.ReceiveTimeout = 200;
            Port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            thread = new Thread(Run) { IsBackground = true, Name = "room " + Port };
            thread.Start();
        }

        public int PlayerCount { get { lock (this) return players.Count; } }

        public void Stop()
        {
            running = false;
            udp.Close();
            thread.Join();
        }

        void Log(string s) { Console.WriteLine("[" + Port + "] " + s); }

        void Run()
        {
            while (running)
            {
                IPEndPoint from = null;
                byte[] b;
                try { b = udp.Receive(ref from); }
                catch (SocketException) { lock (this) DropSilent(); continue; }
                catch (ObjectDisposedException) { return; }
                if (!running) return; // closing wakes the receive with an empty datagram
                lock (this)
                {
                    try { Handle(b, from); }
                    catch (Exception e) when (e is EndOfStreamException || e is InvalidDataException) { Log("bad datagram from " + from + ": " + e.Message); }
                    DropSilent();
                }
            }
        }

        void Handle(byte[] b, IPEndPoint from)
        {
            BinaryReader r = Wire.Open(b, b.Length);
            if (r == null) { Log("bad length or checksum (" + b.Length + " bytes) from " + from); return; }
            Player p = players.Find(q => q.endPoint.Equals(from));
            if (b[0] == 1) OnConnect(r, from, p);
            else if (b[0] == 2 && p != null) OnState(r, p);
            else if (b[0] == 2) SendDisconnect(from, "Not connected to this server."); // e.g. after falling silent
        }

        void OnConnect(BinaryReader r, IPEndPoint from, Player p)
        {
            if (p == null)
            {
                if (players.Count >= maxPlayers) { SendDisconnect(from, "Server is full."); return; }
                r.ReadInt32(); // seed
                p = new Player { id = nextPlayerId++, endPoint = from, name = Wire.ReadStr(r) };
                p.legs = r.ReadByte(); p.shirt = r.ReadByte(); p.shoes = r.ReadByte(); p.colours = r.ReadByte();
                players.Add(p);
                Log("player " + p.id + " '" + p.name + "' connected from " + from);
            }
            p.lastHeard = DateTime.UtcNow;
            BinaryWriter w = Wire.Begin(1);
            Wire.WriteStr(w, map);
            w.Write((ushort)p.id);
            Send(p.endPoint, Wire.End(w));
        }

        void OnState(BinaryReader r, Player p)
        {
            p.lastHeard = DateTime.UtcNow;
            r.ReadInt32(); // seed
            r.ReadInt16(); // client id
            int n = r.ReadByte();
            if (n > 0)
            {
                int first = r.ReadInt16();
                for (int i = 0; i < n; i++)
                {
                    byte type = r.ReadByte();
                    byte[] payload = ReadEventPayload(r, type);
                    if (first + i == p.lastClientEvent + 1)
                    {
                        p.lastClientEvent++;
                        ApplyClientEvent(p, type, new BinaryReader(new MemoryStream(payload)));
                    }
                }
            }
            p.x = r.ReadSingle(); p.y = r.ReadSingle(); p.z = r.ReadSingle();
            p.pitch = r.ReadByte(); p.yaw = r.ReadByte(); p.weapon = r.ReadByte(); p.flags = r.ReadByte();
            int acked = r.ReadUInt16();
            p.pending.RemoveAll(e => e.Key <= acked);
            if (!p.hasState) OnFirstState(p);
            SendGameState(p);
        }

        // A player is seen once it has sent a state: it and the others learn each other's clothes.
        void OnFirstState(Player p)
        {
            p.hasState = true;
            foreach (Player o in players)
            {
                if (o == p || !o.hasState) continue;
                Event(o, 15, w => WriteSkin(w, p));
                Event(p, 15, w => WriteSkin(w, o));
            }
            SendAliveCount();
        }

        static void WriteSkin(BinaryWriter w, Player p)
        {
            w.Write((ushort)p.id); w.Write(p.legs); w.Write(p.shirt); w.Write(p.shoes); w.Write(p.colours);
        }

        static byte[] ReadEventPayload(BinaryReader r, byte type)
        {
            long start = r.BaseStream.Position;
            switch (type)
            {
                case 1: r.ReadBytes(3); break;                 // hit: i16 target, u8 damage
                case 2: break;                                 // respawn
                case 3: case 5: case 6: case 7: case 9: r.ReadBytes(2); break;
                case 4: r.ReadBytes(14); break;                // dropped: u16 id, pos
                case 8: r.ReadBytes(15); break;                // spawned: u16 count, u8 type, pos
                case 10: case 11: r.ReadBytes(5); break;       // box, u8 type, u16 count
                case 12: Wire.ReadStr(r); break;               // name
                case 13: r.ReadUInt16(); r.ReadBytes(r.ReadByte() * 2); break;
                default: throw new InvalidDataException("unknown client event " + type);
            }
            long end = r.BaseStream.Position;
            r.BaseStream.Position = start;
            return r.ReadBytes((int)(end - start));
        }

        void ApplyClientEvent(Player p, byte type, BinaryReader e)
        {
            Log("player " + p.id + " event " + type);
            if (type == 1)
            {
                int target = e.ReadInt16(), dmg = e.ReadByte();
                Player t = players.Find(q => q.id == target);
                if (t == null || t.health <= 0) return;
                t.health = Math.Max(0, t.health - dmg);
                Event(t, 9, w => { w.Write((ushort)p.id); Wire.WriteStr(w, p.name); w.Write(p.x); w.Write(p.y); w.Write(p.z); });
                if (t.health == 0)
                {
                    p.kills++;
                    int alive = players.FindAll(q => q.hasState && q.health > 0).Count;
                    // the states carry the weapon's slot, not its item type: the report names none
                    foreach (Player o in players)
                        Event(o, 8, w => { Wire.WriteStr(w, t.name); Wire.WriteStr(w, p.name); w.Write((byte)alive); w.Write((ushort)0); });
                }
            }
            else if (type == 2)
            {
                p.health = 100;
                Teleport(p, random.Next(500, 550), 100, random.Next(500, 550));
                SendAliveCount();
            }
            else if (type == 3) { int id = e.ReadUInt16(); Others(p, 2, w => w.Write((ushort)id)); }
            else if (type == 4) { byte[] d = e.ReadBytes(14); Others(p, 3, w => w.Write(d)); }
            else if (type == 5 && p.health > 0) p.health = Math.Min(100, p.health + e.ReadUInt16());
            else if (type == 6 || type == 7) { int id = e.ReadUInt16(); Others(p, (byte)(type == 6 ? 4 : 5), w => w.Write((ushort)id)); }
            else if (type == 8)
            {
                int count = e.ReadUInt16(); byte it = e.ReadByte(); float x = e.ReadSingle(), y = e.ReadSingle(), z = e.ReadSingle();
                SpawnItem(it, count, x, y, z);
            }
            else if (type == 9) SendBox(p, e.ReadUInt16());
            else if (type == 10 || type == 11)
            {
                int box = e.ReadUInt16(); int it = e.ReadByte(); int count = e.ReadUInt16();
                List<KeyValuePair<int, int>> c = Box(box);
                int i = c.FindIndex(s => s.Key == it);
                int have = i < 0 ? 0 : c[i].Value;
                int now = type == 11 ? have + count : have - count;
                if (now >= 0)
                {
                    if (i >= 0) c.RemoveAt(i);
                    if (now > 0) c.Add(new KeyValuePair<int, int>(it, now));
                    if (type == 10) Event(p, 13, w => { w.Write((byte)it); w.Write((ushort)count); });
                }
                SendBox(p, box);
            }
            else if (type == 12) p.name = Wire.ReadStr(e);
            else if (type == 13)
            {
                e.ReadUInt16();
                int n = e.ReadByte();
                for (int i = 0; i < n; i++) SpawnItem(e.ReadByte(), e.ReadByte(), p.x, p.y + 0.5f, p.z);
            }
        }

        void SpawnItem(byte type, int count, float x, float y, float z)
        {
            int id = nextItemId++;
            foreach (Player o in players)
                Event(o, 6, w => { w.Write((ushort)id); w.Write(type); w.Write((ushort)count); w.Write(x); w.Write(y); w.Write(z); });
        }

        List<KeyValuePair<int, int>> Box(int box)
        {
            if (!boxes.ContainsKey(box)) boxes[box] = new List<KeyValuePair<int, int>>();
            return boxes[box];
        }

        void SendBox(Player p, int box)
        {
            List<KeyValuePair<int, int>> c = Box(box);
            Event(p, 12, w =>
            {
                w.Write((ushort)box); w.Write((byte)c.Count);
                foreach (KeyValuePair<int, int> s in c) { w.Write((ushort)s.Value); w.Write((ushort)s.Key); }
            });
        }

        void SendAliveCount()
        {
            int alive = players.FindAll(q => q.hasState && q.health > 0).Count, total = players.FindAll(q => q.hasState).Count;
            foreach (Player o in players) Event(o, 11, w => { w.Write((byte)alive); w.Write((byte)total); });
        }

        void Others(Player p, byte type, Action<BinaryWriter> body)
        {
            foreach (Player o in players) if (o != p) Event(o, type, body);
        }

        // Queues a server event for one player, numbered in that player's sequence.
        void Event(Player p, byte type, Action<BinaryWriter> body)
        {
            BinaryWriter w = new BinaryWriter(new MemoryStream());
            w.Write(type);
            body(w);
            p.pending.Add(new KeyValuePair<int, byte[]>(p.nextServerEvent++, ((MemoryStream)w.BaseStream).ToArray()));
        }

        void SendGameState(Player p)
        {
            BinaryWriter w = Wire.Begin(3);
            w.Write(tick++);
            w.Write((ushort)p.lastClientEvent);
            w.Write((byte)p.health);
            List<Player> seen = players.FindAll(o => o != p && o.hasState);
            w.Write((byte)seen.Count);
            foreach (Player o in seen)
            {
                w.Write((ushort)o.id);
                w.Write((short)(o.x * 20f)); w.Write((short)(o.y * 20f)); w.Write((short)(o.z * 20f));
                w.Write(o.pitch); w.Write(o.yaw); w.Write(o.weapon); w.Write(o.flags); w.Write((byte)o.health);
            }
            int n = Math.Min(p.pending.Count, 32);
            w.Write((byte)n);
            if (n > 0)
            {
                w.Write((short)p.pending[0].Key);
                for (int i = 0; i < n; i++) w.Write(p.pending[i].Value);
            }
            Send(p.endPoint, Wire.End(w));
        }

        void SendDisconnect(IPEndPoint to, string reason)
        {
            BinaryWriter w = Wire.Begin(2);
            Wire.WriteStr(w, reason);
            Send(to, Wire.End(w));
        }

        void Send(IPEndPoint to, byte[] b)
        {
            try { udp.Send(b, b.Length, to); } catch (SocketException) { }
        }

        void DropSilent()
        {
            int before = players.Count;
            players.RemoveAll(q =>
            {
                bool gone = (DateTime.UtcNow - q.lastHeard).TotalSeconds > PlayerTimeout;
                if (gone) Log("player " + q.id + " '" + q.name + "' left (silent)");
                return gone;
            });
            if (players.Count != before) SendAliveCount();
        }

        void Teleport(Player p, float x, float y, float z)
        {
            Event(p, 1, w => { w.Write(x); w.Write(y); w.Write(z); });
        }

        Player Find(int id)
        {
            Player p = players.Find(q => q.id == id);
            if (p == null) throw new ArgumentException("no player " + id + " in room " + Port);
            return p;
        }

        // The operator's commands.
        public void CommandTeleport(int id, float x, float y, float z) { lock (this) Teleport(Find(id), x, y, z); }

        public void CommandMessage(string text) { lock (this) foreach (Player o in players) Event(o, 16, w => Wire.WriteStr(w, text)); }

        public void CommandSupplyDrop(int boxId, int seconds, float x, float y, float z)
        {
            lock (this) foreach (Player o in players) Event(o, 7, w => { w.Write((ushort)boxId); w.Write(seconds); w.Write(x); w.Write(y); w.Write(z); });
        }

        public void CommandBoxAdd(int boxId, int itemType, int count)
        {
            lock (this)
            {
                List<KeyValuePair<int, int>> c = Box(boxId);
                int i = c.FindIndex(s => s.Key == itemType);
                if (i >= 0) { count += c[i].Value; c.RemoveAt(i); }
                c.Add(new KeyValuePair<int, int>(itemType, count));
            }
        }

        // Round end: every player gets the summary of names and kills; kills start again.
        public void CommandEndRound()
        {
            lock (this)
            {
                List<Player> all = players.FindAll(q => q.hasState);
                foreach (Player o in players)
                    Event(o, 14, w =>
                    {
                        w.Write((byte)all.Count);
                        foreach (Player q in all) { Wire.WriteStr(w, q.name); w.Write((byte)q.kills); }
                    });
                foreach (Player q in all) q.kills = 0;
            }
        }

        public void CommandKick(int id, string reason)
        {
            lock (this)
            {
                Player p = Find(id);
                players.Remove(p);
                SendDisconnect(p.endPoint, reason);
                Log("player " + id + " kicked: " + reason);
                SendAliveCount();
            }
        }

        public string Describe()
        {
            lock (this)
            {
                StringBuilder s = new StringBuilder("room " + Port + " '" + name + "' map " + map + ", " + players.Count + "/" + maxPlayers);
                foreach (Player p in players)
                    s.Append("\n  " + p.id + " '" + p.name + "' hp " + p.health + " kills " + p.kills + " at " + p.x + " " + p.y + " " + p.z);
                return s.ToString();
            }
        }
    }

    // The master: the room list and quick play, over TCP.
    public class MasterServer
    {
        public int Port { get; private set; }
        readonly List<GameRoom> rooms;
        readonly TcpListener listener;
        readonly Thread thread;

        public MasterServer(int port, List<GameRoom> rooms)
        {
            this.rooms = rooms;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            thread = new Thread(Run) { IsBackground = true, Name = "master " + Port };
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
            thread.Join();
        }

        void Run()
        {
            for (;;)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                try { Serve(c); }
                catch (Exception e) when (e is IOException || e is SocketException) { }
                c.Close();
            }
        }

        void Serve(TcpClient c)
        {
            NetworkStream s = c.GetStream();
            s.ReadTimeout = 5000;
            byte[] b = new byte[8192];
            int got = 0;
            while (got < 3 || got < BitConverter.ToUInt16(b, 1))
            {
                int r = s.Read(b, got, b.Length - got);
                if (r <= 0) return;
                got += r;
            }
            BinaryReader req = Wire.Open(b, BitConverter.ToUInt16(b, 1));
            if (req == null) return;
            BinaryWriter w;
            if (b[0] == 1)
            {
                w = Wire.Begin(1);
                w.Write((ushort)rooms.Count);
                foreach (GameRoom g in rooms)
                {
                    Wire.WriteStr(w, g.name);
                    Wire.WriteStr(w, g.map);
                    w.Write((byte)g.PlayerCount);
                    w.Write((byte)g.maxPlayers);
                    w.Write((ushort)g.Port);
                }
            }
            else if (b[0] == 2)
            {
                GameRoom best = null;
                foreach (GameRoom g in rooms)
                    if (g.PlayerCount < g.maxPlayers && (best == null || g.PlayerCount > best.PlayerCount)) best = g;
                if (best == null) return; // every room is full: no answer, the client keeps waiting
                w = Wire.Begin(3);
                w.Write((ushort)rooms.IndexOf(best));
                Wire.WriteStr(w, best.map);
                w.Write((ushort)best.Port);
            }
            else return;
            byte[] answer = Wire.End(w);
            s.Write(answer, 0, answer.Length);
        }
    }

    // Both servers together.
    public class Servers
    {
        public readonly MasterServer master;
        public readonly List<GameRoom> rooms = new List<GameRoom>();

        // rooms: "name,map,maxPlayers,port" each; port 0 takes a free one.
        public Servers(int masterPort, params string[] roomSpecs)
        {
            foreach (string spec in roomSpecs)
            {
                string[] f = spec.Split(',');
                rooms.Add(new GameRoom(f[0], f[1], int.Parse(f[2]), int.Parse(f[3])));
            }
            master = new MasterServer(masterPort, rooms);
        }

        public GameRoom Room(int port) { return rooms.Find(g => g.Port == port); }

        public void Stop()
        {
            master.Stop();
            foreach (GameRoom g in rooms) g.Stop();
        }
    }

    public static class Program
    {
        const string Usage =
            "usage: GameServer [--master-port 12345] [--room name,map,maxPlayers,port]...\n" +
            "commands: rooms | message <port> <text> | teleport <port> <id> <x> <y> <z> |\n" +
            "  supply <port> <boxId> <seconds> <x> <y> <z> | boxadd <port> <boxId> <itemType> <count> |\n" +
            "  end <port> | kick <port> <id> [reason] | quit";

        public static int Main(string[] args)
        {
            int masterPort = 12345;
            List<string> specs = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--master-port" && i + 1 < args.Length) masterPort = int.Parse(args[++i]);
                else if (args[i] == "--room" && i + 1 < args.Length) specs.Add(args[++i]);
                else { Console.WriteLine(Usage); return 1; }
            }
            if (specs.Count == 0) { specs.Add("Loopback Battle Royale,Ugandan,16,12346"); specs.Add("Loopback Maze,Maze,8,12347"); }
            Servers servers = new Servers(masterPort, specs.ToArray());
            Console.WriteLine("master on 127.0.0.1:" + servers.master.Port);
            foreach (GameRoom g in servers.rooms) Console.WriteLine(g.Describe());
            Console.WriteLine(Usage);
            for (;;)
            {
                string line = Console.ReadLine();
                if (line == null) { Thread.Sleep(Timeout.Infinite); }
                string[] a = line.Trim().Split(' ');
                try
                {
                    if (a[0] == "quit") break;
                    if (a[0] == "rooms") { foreach (GameRoom g in servers.rooms) Console.WriteLine(g.Describe()); continue; }
                    if (a.Length < 2) { if (a[0] != "") Console.WriteLine(Usage); continue; }
                    GameRoom r = servers.Room(int.Parse(a[1]));
                    if (r == null) { Console.WriteLine("no room on port " + a[1]); continue; }
                    float F(int k) => float.Parse(a[k], System.Globalization.CultureInfo.InvariantCulture);
                    if (a[0] == "message") r.CommandMessage(string.Join(" ", a, 2, a.Length - 2));
                    else if (a[0] == "teleport") r.CommandTeleport(int.Parse(a[2]), F(3), F(4), F(5));
                    else if (a[0] == "supply") r.CommandSupplyDrop(int.Parse(a[2]), int.Parse(a[3]), F(4), F(5), F(6));
                    else if (a[0] == "boxadd") r.CommandBoxAdd(int.Parse(a[2]), int.Parse(a[3]), int.Parse(a[4]));
                    else if (a[0] == "end") r.CommandEndRound();
                    else if (a[0] == "kick") r.CommandKick(int.Parse(a[2]), a.Length > 3 ? string.Join(" ", a, 3, a.Length - 3) : "Kicked by the server.");
                    else Console.WriteLine(Usage);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    Console.WriteLine(e.Message);
                }
            }
            servers.Stop();
            return 0;
        }
    }
}
