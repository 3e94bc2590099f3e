// Stand-in game server (not the real one): part of the stand-in game server, the plain match. One match that every
// role select (1111 action 4) joins: balls move along the direction the client sends at a steady speed, lights and
// thorns lie still, a split or a spit makes a new ball or spore, a ball that covers a light eats it. No other rules.
// The core calls Handle, Leave, Tick and Command under one lock; the bodies sent are in MatchWire.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>A ball, light, thorn or spore: position in map units, weight x100.</summary>
    public class MatchItem
    {
        public uint id;
        public float x;
        public float y;
        public uint weight;
        public ushort dir;
        /// <summary>A spore's distance still to fly.</summary>
        public float flyLeft;
    }

    /// <summary>A player in the match (kept in Client.match).</summary>
    public class MatchPlayer
    {
        public Client client;
        public uint id;
        public string name;
        public List<MatchItem> balls = new List<MatchItem>();
        public ushort dir;
        public byte mode;
        public bool moving;
        /// <summary>A 1302 with speed 0 for its balls is still to go out.</summary>
        public bool stopPending;
        public byte lastRank;

        public uint Weight { get { return (uint)balls.Sum(b => (long)b.weight); } }
    }

    public class Match
    {
        public const uint MapId = 1;
        public const uint MapTemplate = 1;
        /// <summary>The map is 0..MapSize in x and y.</summary>
        public const float MapSize = 40f;
        /// <summary>New balls start at (StartX, StartY[n]), the rows taken in turn.</summary>
        public const float StartX = 10f;
        public static readonly float[] StartY = { 20f, 24f, 16f };
        /// <summary>Map units a second.</summary>
        public const float Speed = 2f;
        public const uint StartWeight = 1000;
        public const uint LightWeight = 100;
        public const uint ThornWeight = 2000;
        public const uint SporeWeight = 100;
        public const float SporeSpeed = 6f;
        public const float SporeFlight = 3f;
        /// <summary>dwBaseLook of every ball and the spores' idOwner (their TLight id).</summary>
        public const uint BallLook = 120001;
        public const uint SporeLook = 150001;
        public const int LightCount = 40;
        public const int Seconds = 600;
        private const int RankRows = 10;

        private readonly Server server;
        private readonly List<MatchPlayer> players = new List<MatchPlayer>();
        private readonly List<MatchItem> lights = new List<MatchItem>();
        private readonly List<MatchItem> thorns = new List<MatchItem>();
        private readonly List<MatchItem> spores = new List<MatchItem>();
        /// <summary>Mute flags by player id (1401 type 11).</summary>
        private readonly Dictionary<uint, uint> states = new Dictionary<uint, uint>();
        private uint nextId = 1000001;
        private int spawns;
        private float secondsLeft = Seconds;
        private float rankWait;

        public Match(Server server)
        {
            this.server = server;
        }

        /// <summary>A ball covers what lies closer to its centre than this: 0.5 units at weight 10.</summary>
        public static float Radius(uint weight)
        {
            return 0.5f * (float)Math.Sqrt(weight / 1000f);
        }

        public void Handle(Client c, int cmd, Reader body)
        {
            MatchPlayer p = c.match as MatchPlayer;
            switch (cmd)
            {
                case 1111:
                {
                    ushort action = body.UShort();
                    body.UShort();
                    body.UInt();
                    string name = body.Str(64);
                    if (action == 4)
                    {
                        Join(c, name);
                    }
                    break;
                }
                case 1301:
                {
                    body.UInt();
                    byte mode = body.UByte();
                    byte speedStep = body.UByte();
                    ushort dir = body.UShort();
                    if (p != null)
                    {
                        p.mode = mode;
                        if (speedStep == 0)
                        {
                            p.stopPending = p.moving;
                            p.moving = false;
                        }
                        else
                        {
                            p.dir = dir;
                            p.moving = true;
                        }
                    }
                    break;
                }
                case 1306:
                {
                    body.UInt();
                    body.UInt();
                    body.UInt();
                    ushort action = body.UShort();
                    if (p == null)
                    {
                        break;
                    }
                    switch (action)
                    {
                        case 13: Split(p); break;
                        case 14: Spit(p); break;
                        case 21: Spawn(p); break;
                        case 22: Remove(p); break;
                    }
                    break;
                }
                case 1401:
                {
                    byte type = body.UByte();
                    byte count = body.UByte();
                    body.UShort();
                    if (type != 11)
                    {
                        break;
                    }
                    Dictionary<uint, uint> changed = new Dictionary<uint, uint>();
                    for (int i = 0; i < count; i++)
                    {
                        uint id = body.UInt();
                        changed[id] = states[id] = body.UInt();
                    }
                    ToAll(1401, MatchWire.PlayerStates(changed));
                    break;
                }
                case 1120:
                {
                    ushort action = body.UShort();
                    if (action == 21)
                    {
                        c.Send(1322, MatchWire.TimeLeft(TimeLeft()));
                    }
                    break;
                }
            }
        }

        public void Leave(Client c)
        {
            MatchPlayer p = c.match as MatchPlayer;
            if (p != null)
            {
                Remove(p);
            }
        }

        public void Tick(float seconds)
        {
            if (players.Count == 0)
            {
                return;
            }
            secondsLeft -= seconds;
            if (secondsLeft <= 0)
            {
                End();
                return;
            }
            List<MatchWire.Move> moves = new List<MatchWire.Move>();
            foreach (MatchPlayer p in players)
            {
                if (p.moving)
                {
                    foreach (MatchItem b in p.balls)
                    {
                        Step(b, p.dir, Speed * seconds);
                        moves.Add(new MatchWire.Move { item = b, mode = p.mode, speed = Speed, dir = p.dir });
                    }
                }
                else if (p.stopPending)
                {
                    foreach (MatchItem b in p.balls)
                    {
                        moves.Add(new MatchWire.Move { item = b, mode = p.mode, speed = 0f, dir = p.dir });
                    }
                }
                p.stopPending = false;
            }
            foreach (MatchItem s in spores)
            {
                if (s.flyLeft > 0)
                {
                    float d = Math.Min(SporeSpeed * seconds, s.flyLeft);
                    s.flyLeft -= d;
                    Step(s, s.dir, d);
                    moves.Add(new MatchWire.Move { item = s, speed = s.flyLeft > 0 ? SporeSpeed : 0f, dir = s.dir });
                }
            }
            foreach (MatchPlayer p in players)
            {
                foreach (MatchItem b in p.balls)
                {
                    Eat(p, b);
                }
            }
            for (int i = 0; i < moves.Count; i += 255)
            {
                Writer w = MatchWire.Moves(moves, i, Math.Min(255, moves.Count - i));
                foreach (MatchPlayer q in players)
                {
                    q.client.Send(1302, w);
                    q.client.SendUdp(1302, w);
                }
            }
            rankWait += seconds;
            if (rankWait >= 1f)
            {
                rankWait = 0;
                SendRanks();
            }
        }

        public bool Command(string[] words)
        {
            if (words.Length == 0)
            {
                return false;
            }
            switch (words[0])
            {
                case "kill":
                    if (words.Length < 3)
                    {
                        server.Log("usage: kill <name> <killer>");
                    }
                    else
                    {
                        Kill(words[1], words[2]);
                    }
                    return true;
                case "end":
                    End();
                    return true;
                case "notice":
                    string text = string.Join(" ", words, 1, words.Length - 1);
                    foreach (Client c in server.Clients)
                    {
                        c.Send(1313, MatchWire.Notify(100, text));
                    }
                    server.Log("notice sent: " + text);
                    return true;
            }
            return false;
        }

        private void Join(Client c, string name)
        {
            MatchPlayer old = c.match as MatchPlayer;
            if (old != null)
            {
                Remove(old);
            }
            if (players.Count == 0)
            {
                Start();
            }
            MatchPlayer p = new MatchPlayer { client = c, id = c.account.id, name = name };
            players.Add(p);
            c.match = p;
            c.Send(1330, MatchWire.UserInfo(p.id));
            c.Send(1321, MatchWire.MapInfo(MapId, MapTemplate));
            Spawn(p);
            foreach (MatchPlayer q in players)
            {
                if (q != p)
                {
                    foreach (MatchItem b in q.balls)
                    {
                        c.Send(1331, MatchWire.Player(q, b, BallLook));
                    }
                }
            }
            for (int i = 0; i < lights.Count; i += 100)
            {
                c.Send(1335, MatchWire.Lights(lights, i, Math.Min(100, lights.Count - i)));
            }
            foreach (MatchItem t in thorns)
            {
                c.Send(1332, MatchWire.Monster(t, 1, 0));
            }
            foreach (MatchItem s in spores)
            {
                c.Send(1332, MatchWire.Monster(s, 2, SporeLook));
            }
            c.Send(1322, MatchWire.TimeLeft(TimeLeft()));
            if (states.Count > 0)
            {
                c.Send(1401, MatchWire.PlayerStates(states));
            }
            SendRanks();
            server.Log("match: " + name + " (" + p.id + ") joined, " + players.Count + " in the match");
        }

        /// <summary>A new match: the lights and thorns laid out again, the clock full.</summary>
        private void Start()
        {
            lights.Clear();
            thorns.Clear();
            spores.Clear();
            states.Clear();
            spawns = 0;
            secondsLeft = Seconds;
            rankWait = 0;
            uint id = 1001;
            // Three lights to the right of each start, 1.5, 2.5 and 3.5 units away.
            foreach (float y in StartY)
            {
                for (int k = 0; k < 3; k++)
                {
                    lights.Add(new MatchItem { id = id++, x = StartX + 1.5f + k, y = y, weight = LightWeight });
                }
            }
            // The rest at fixed seeded random places, none within 2.5 units of a start.
            Random random = new Random(7);
            while (lights.Count < LightCount)
            {
                float x = 1f + (float)random.NextDouble() * (MapSize - 2f);
                float y = 1f + (float)random.NextDouble() * (MapSize - 2f);
                if (StartY.Any(sy => (x - StartX) * (x - StartX) + (y - sy) * (y - sy) < 2.5f * 2.5f))
                {
                    continue;
                }
                lights.Add(new MatchItem { id = id++, x = x, y = y, weight = LightWeight });
            }
            float[,] thornAt = { { 30f, 30f }, { 30f, 10f }, { 20f, 35f }, { 20f, 5f } };
            for (int i = 0; i < thornAt.GetLength(0); i++)
            {
                thorns.Add(new MatchItem { id = (uint)(2001 + i), x = thornAt[i, 0], y = thornAt[i, 1], weight = ThornWeight });
            }
        }

        /// <summary>A new ball for the player at the next start, told to all; its weights to the player.</summary>
        private void Spawn(MatchPlayer p)
        {
            MatchItem b = new MatchItem { id = nextId++, x = StartX, y = StartY[spawns++ % StartY.Length], weight = StartWeight, dir = p.dir };
            p.balls.Add(b);
            ToAll(1331, MatchWire.Player(p, b, BallLook));
            SendWeight(p, b);
        }

        /// <summary>The biggest ball gives half its weight to a new ball beside it, in the player's direction.</summary>
        private void Split(MatchPlayer p)
        {
            MatchItem b = Biggest(p);
            // Each half keeps at least a light's weight.
            if (b == null || b.weight < 2 * LightWeight)
            {
                return;
            }
            uint half = b.weight / 2;
            b.weight -= half;
            MatchItem nb = new MatchItem { id = nextId++, x = b.x, y = b.y, weight = half, dir = p.dir };
            Step(nb, p.dir, 2 * Radius(b.weight));
            p.balls.Add(nb);
            ToAll(1331, MatchWire.Player(p, nb, BallLook));
            SendWeight(p, b);
        }

        /// <summary>The biggest ball spits a spore at its edge; the spore flies SporeFlight units and stops.</summary>
        private void Spit(MatchPlayer p)
        {
            MatchItem b = Biggest(p);
            if (b == null || b.weight < 2 * SporeWeight)
            {
                return;
            }
            b.weight -= SporeWeight;
            MatchItem s = new MatchItem { id = nextId++, x = b.x, y = b.y, weight = SporeWeight, dir = p.dir, flyLeft = SporeFlight };
            Step(s, p.dir, Radius(b.weight));
            spores.Add(s);
            ToAll(1332, MatchWire.Monster(s, 2, SporeLook));
            SendWeight(p, b);
        }

        /// <summary>Every light whose centre the ball covers is eaten.</summary>
        private void Eat(MatchPlayer p, MatchItem b)
        {
            float r = Radius(b.weight);
            List<uint> eaten = new List<uint>();
            for (int i = lights.Count - 1; i >= 0; i--)
            {
                float dx = lights[i].x - b.x;
                float dy = lights[i].y - b.y;
                if (dx * dx + dy * dy < r * r)
                {
                    eaten.Add(lights[i].id);
                    b.weight += lights[i].weight;
                    lights.RemoveAt(i);
                }
            }
            if (eaten.Count == 0)
            {
                return;
            }
            ToAll(1334, MatchWire.IdList(eaten));
            p.client.account.record.eats += (uint)eaten.Count;
            SendWeight(p, b);
        }

        private void Kill(string name, string killer)
        {
            MatchPlayer p = players.Find(q => q.name == name);
            if (p == null)
            {
                server.Log("kill: no player " + name + " in the match");
                return;
            }
            foreach (MatchItem b in p.balls)
            {
                ToAll(1306, MatchWire.Action(2, b.id, 0));
            }
            p.balls.Clear();
            p.moving = false;
            p.stopPending = false;
            p.client.Send(1313, MatchWire.Notify(1, killer));
            MatchPlayer k = players.Find(q => q.name == killer);
            if (k != null && k != p)
            {
                k.client.account.record.kills++;
            }
            server.Log("match: " + name + " killed by " + killer);
        }

        /// <summary>The match ends for every player with its rank (1306 action 20); the next join starts a new one.</summary>
        private void End()
        {
            List<MatchPlayer> order = Ranked();
            for (int i = 0; i < order.Count; i++)
            {
                MatchPlayer p = order[i];
                p.client.Send(1306, MatchWire.Action(20, p.id, (uint)(i + 1)));
                p.client.account.record.games++;
                if (i == 0)
                {
                    p.client.account.record.wins++;
                }
                p.client.match = null;
            }
            players.Clear();
            server.Log("match ended");
        }

        /// <summary>The player leaves the match; the others see its balls go.</summary>
        private void Remove(MatchPlayer p)
        {
            players.Remove(p);
            p.client.match = null;
            foreach (MatchItem b in p.balls)
            {
                ToAll(1306, MatchWire.Action(2, b.id, 0));
            }
            server.Log("match: " + p.name + " left, " + players.Count + " in the match");
        }

        /// <summary>1333 for a ball whose weight changed: the ball's weight to all, the total too to its player.</summary>
        private void SendWeight(MatchPlayer p, MatchItem b)
        {
            uint total = p.Weight;
            foreach (MatchPlayer q in players)
            {
                q.client.Send(1333, MatchWire.Weights(b.id, b.weight, q == p, total));
            }
            p.client.account.record.NoteWeight(total);
        }

        /// <summary>1341: the list (type 0, top RankRows) and each player's own row (type 1).</summary>
        private void SendRanks()
        {
            List<MatchPlayer> order = Ranked();
            int n = Math.Min(order.Count, RankRows);
            Writer list = MatchWire.RankHead(0, n);
            for (int i = 0; i < n; i++)
            {
                MatchWire.RankRow(list, order[i], (byte)(i + 1));
            }
            for (int i = 0; i < order.Count; i++)
            {
                order[i].client.Send(1341, list);
                order[i].client.Send(1341, MatchWire.RankRow(MatchWire.RankHead(1, 1), order[i], (byte)(i + 1)));
            }
            for (int i = 0; i < order.Count; i++)
            {
                order[i].lastRank = (byte)(i + 1);
            }
        }

        /// <summary>Players by total weight, heaviest first; equal weights in join order.</summary>
        private List<MatchPlayer> Ranked()
        {
            return players.OrderByDescending(q => q.Weight).ToList();
        }

        private uint TimeLeft()
        {
            return (uint)Math.Ceiling(Math.Max(0f, secondsLeft));
        }

        private static MatchItem Biggest(MatchPlayer p)
        {
            MatchItem big = null;
            foreach (MatchItem b in p.balls)
            {
                if (big == null || b.weight > big.weight)
                {
                    big = b;
                }
            }
            return big;
        }

        /// <summary>Moves an item along dir (degrees, 0 = +x, 90 = +y), kept inside the map.</summary>
        private static void Step(MatchItem item, ushort dir, float distance)
        {
            double a = dir * Math.PI / 180.0;
            item.x = Math.Clamp(item.x + (float)(Math.Cos(a) * distance), 0f, MapSize);
            item.y = Math.Clamp(item.y + (float)(Math.Sin(a) * distance), 0f, MapSize);
        }

        private void ToAll(int cmd, Writer body)
        {
            foreach (MatchPlayer q in players)
            {
                q.client.Send(cmd, body);
            }
        }
    }
}
