// Stand-in game server (not the real one): part of the stand-in game server, the plain match. The bodies the match
// sends, one method a message, each in the order the client's reader (src/Com/Net) takes it.
// Weights are x100 and positions are map units x100, as the client divides them; directions are degrees.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public static class MatchWire
    {
        public static ushort Pos(float v)
        {
            return (ushort)Math.Round(v * 100f);
        }

        /// <summary>1330 UserInfoData: uint idUser.</summary>
        public static Writer UserInfo(uint idUser)
        {
            return new Writer().UInt(idUser);
        }

        /// <summary>1321 MapInfoData: uint idMap, uint idTemplate.</summary>
        public static Writer MapInfo(uint idMap, uint idTemplate)
        {
            return new Writer().UInt(idMap).UInt(idTemplate);
        }

        /// <summary>1331 PlayerInfoData: uint idRole, uint idOwner, uint dwBaseLook, uint dwWeight, uint dwEffect,
        /// ushort usPosX, ushort usPosY, ushort usDir, string(64) name.</summary>
        public static Writer Player(MatchPlayer p, MatchItem ball, uint baseLook)
        {
            return new Writer().UInt(ball.id).UInt(p.id).UInt(baseLook).UInt(ball.weight).UInt(0)
                .UShort(Pos(ball.x)).UShort(Pos(ball.y)).UShort(p.dir).Str(p.name);
        }

        /// <summary>1332 MonsterInfoData: uint id, uint idOwner, uint weight, ushort usPosX, ushort usPosY, ushort usDir,
        /// byte ucTypeType (1 thorn, 2 spore), byte ucNewBorn.</summary>
        public static Writer Monster(MatchItem item, byte type, uint idOwner)
        {
            return new Writer().UInt(item.id).UInt(idOwner).UInt(item.weight)
                .UShort(Pos(item.x)).UShort(Pos(item.y)).UShort(item.dir).UByte(type).UByte(0);
        }

        /// <summary>1335: byte count, byte 0, ushort 0, then count x (uint id, ushort x, ushort y).</summary>
        public static Writer Lights(List<MatchItem> lights, int start, int count)
        {
            Writer w = new Writer().UByte((byte)count).UByte(0).UShort(0);
            for (int i = start; i < start + count; i++)
            {
                w.UInt(lights[i].id).UShort(Pos(lights[i].x)).UShort(Pos(lights[i].y));
            }
            return w;
        }

        /// <summary>1333: uint owner (the ball), byte count, byte 0, ushort 0, then (uint type, uint value): type 11 the
        /// ball's weight; for its own player also type 12 the player's total weight.</summary>
        public static Writer Weights(uint idBall, uint ballWeight, bool withTotal, uint total)
        {
            Writer w = new Writer().UInt(idBall).UByte((byte)(withTotal ? 2 : 1)).UByte(0).UShort(0).UInt(11).UInt(ballWeight);
            if (withTotal)
            {
                w.UInt(12).UInt(total);
            }
            return w;
        }

        /// <summary>1334: byte type (1 removed), byte count, ushort 0, then count x uint id.</summary>
        public static Writer IdList(List<uint> ids)
        {
            Writer w = new Writer().UByte(1).UByte((byte)ids.Count).UShort(0);
            foreach (uint id in ids)
            {
                w.UInt(id);
            }
            return w;
        }

        /// <summary>One entry of 1302.</summary>
        public struct Move
        {
            public MatchItem item;
            public byte mode;
            public float speed;
            public ushort dir;
        }

        /// <summary>1302: byte count, byte 0, ushort 0, then count x (uint id, byte mode, byte 0, ushort speed x100,
        /// ushort face, ushort destFace, ushort curX, ushort curY, ushort checkX, ushort checkY); both positions are
        /// where the item is now.</summary>
        public static Writer Moves(List<Move> moves, int start, int count)
        {
            Writer w = new Writer().UByte((byte)count).UByte(0).UShort(0);
            for (int i = start; i < start + count; i++)
            {
                Move m = moves[i];
                ushort x = Pos(m.item.x);
                ushort y = Pos(m.item.y);
                w.UInt(m.item.id).UByte(m.mode).UByte(0).UShort(Pos(m.speed)).UShort(m.dir).UShort(m.dir)
                    .UShort(x).UShort(y).UShort(x).UShort(y);
            }
            return w;
        }

        /// <summary>1306 ActionData: uint idUser, uint idTarget, uint dwData, ushort usAction, byte ucDir, byte 0,
        /// ushort usPosX, ushort usPosY (the first 16 bytes as the client's own 1306 requests).</summary>
        public static Writer Action(ushort action, uint idUser, uint data)
        {
            return new Writer().UInt(idUser).UInt(0).UInt(data).UShort(action).UByte(0).UByte(0).UShort(0).UShort(0);
        }

        /// <summary>1313: byte action, byte 0, ushort 0, uint 0, string(64) text.</summary>
        public static Writer Notify(byte action, string text)
        {
            return new Writer().UByte(action).UByte(0).UShort(0).UInt(0).Str(text);
        }

        /// <summary>1322: byte type 5, byte count 1, ushort 0, uint seconds left.</summary>
        public static Writer TimeLeft(uint seconds)
        {
            return new Writer().UByte(5).UByte(1).UShort(0).UInt(seconds);
        }

        /// <summary>1341 header: byte type (0 the list, 1 own row), byte count, ushort 0; then the rows.</summary>
        public static Writer RankHead(byte type, int count)
        {
            return new Writer().UByte(type).UByte((byte)count).UShort(0);
        }

        /// <summary>A 1341 row: uint id, byte rank, byte lastRank, ushort 0, string(64) name.</summary>
        public static Writer RankRow(Writer w, MatchPlayer p, byte rank)
        {
            return w.UInt(p.id).UByte(rank).UByte(p.lastRank == 0 ? rank : p.lastRank).UShort(0).Str(p.name);
        }

        /// <summary>1401: byte type 1, byte count, ushort 0, then count x (uint id, uint flag).</summary>
        public static Writer PlayerStates(Dictionary<uint, uint> states)
        {
            Writer w = new Writer().UByte(1).UByte((byte)states.Count).UShort(0);
            foreach (KeyValuePair<uint, uint> s in states)
            {
                w.UInt(s.Key).UInt(s.Value);
            }
            return w;
        }
    }
}
