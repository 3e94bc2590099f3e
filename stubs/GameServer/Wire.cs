// Stand-in game server (not the real one): the wire of DESIGN.md, "The wire". Packet framing (ushort length with the
// header, ushort cmd, body) and the body writer/reader with exactly the encodings of src/Com/Net/NetUtils.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameServer
{
    /// <summary>Builds a message body as NetUtils writes it (little-endian).</summary>
    public class Writer
    {
        private readonly MemoryStream ms = new MemoryStream();

        public Writer Byte(sbyte v) { ms.WriteByte((byte)v); return this; }
        public Writer UByte(byte v) { ms.WriteByte(v); return this; }
        public Writer Short(short v) { return Raw(BitConverter.GetBytes(v)); }
        public Writer UShort(ushort v) { return Raw(BitConverter.GetBytes(v)); }
        public Writer Int(int v) { return Raw(BitConverter.GetBytes(v)); }
        public Writer UInt(uint v) { return Raw(BitConverter.GetBytes(v)); }
        public Writer ULong(ulong v) { return Raw(BitConverter.GetBytes(v)); }
        public Writer Bool(bool v) { ms.WriteByte(v ? (byte)1 : (byte)0); return this; }

        /// <summary>Fixed-size field: the UTF-8 bytes cut or zero-padded to len.</summary>
        public Writer Str(string v, int len = 64)
        {
            byte[] field = new byte[len];
            if (!string.IsNullOrEmpty(v))
            {
                byte[] text = Encoding.UTF8.GetBytes(v);
                Array.Copy(text, field, Math.Min(text.Length, len));
            }
            return Raw(field);
        }

        /// <summary>Variable-length string: short byte count, then the UTF-8 bytes (NetUtils.WriteFloatString).</summary>
        public Writer FloatStr(string v)
        {
            byte[] text = string.IsNullOrEmpty(v) ? new byte[0] : Encoding.UTF8.GetBytes(v);
            Short((short)text.Length);
            return Raw(text);
        }

        public Writer Raw(byte[] bytes)
        {
            ms.Write(bytes, 0, bytes.Length);
            return this;
        }

        public byte[] ToArray() { return ms.ToArray(); }
    }

    /// <summary>Reads a message body as NetUtils reads it; throws EndOfStreamException past the end.</summary>
    public class Reader
    {
        private readonly byte[] buf;
        private int pos;

        public Reader(byte[] body) { buf = body ?? new byte[0]; }

        public int Remaining { get { return buf.Length - pos; } }

        private int Take(int n)
        {
            if (n < 0 || pos + n > buf.Length)
            {
                throw new EndOfStreamException();
            }
            int at = pos;
            pos += n;
            return at;
        }

        public sbyte Byte() { return (sbyte)buf[Take(1)]; }
        public byte UByte() { return buf[Take(1)]; }
        public short Short() { return BitConverter.ToInt16(buf, Take(2)); }
        public ushort UShort() { return BitConverter.ToUInt16(buf, Take(2)); }
        public int Int() { return BitConverter.ToInt32(buf, Take(4)); }
        public uint UInt() { return BitConverter.ToUInt32(buf, Take(4)); }
        public ulong ULong() { return BitConverter.ToUInt64(buf, Take(8)); }
        public bool Bool() { return UByte() != 0; }

        /// <summary>Fixed-size field; the text ends at the first zero byte.</summary>
        public string Str(int len = 64)
        {
            int at = Take(len);
            int n = Array.IndexOf(buf, (byte)0, at, len);
            return Encoding.UTF8.GetString(buf, at, (n < 0 ? at + len : n) - at);
        }

        /// <summary>Variable-length string (NetUtils.ReadFloatString).</summary>
        public string FloatStr()
        {
            int n = Short();
            return Encoding.UTF8.GetString(buf, Take(n), n);
        }
    }

    /// <summary>Packet framing shared by TCP and UDP.</summary>
    public static class Packet
    {
        public static byte[] Frame(int cmd, byte[] body)
        {
            byte[] p = new byte[4 + body.Length];
            BitConverter.GetBytes((ushort)p.Length).CopyTo(p, 0);
            BitConverter.GetBytes((ushort)cmd).CopyTo(p, 2);
            body.CopyTo(p, 4);
            return p;
        }

        /// <summary>Reads one packet from a stream; false when the link is closed.</summary>
        public static bool Read(Stream s, out int cmd, out byte[] body)
        {
            cmd = 0;
            body = null;
            byte[] head = new byte[4];
            if (!ReadFull(s, head))
            {
                return false;
            }
            int len = BitConverter.ToUInt16(head, 0);
            cmd = BitConverter.ToUInt16(head, 2);
            if (len < 4)
            {
                return false;
            }
            body = new byte[len - 4];
            return ReadFull(s, body);
        }

        /// <summary>Splits one datagram; false if it is shorter than its header says.</summary>
        public static bool Parse(byte[] datagram, out int cmd, out byte[] body)
        {
            cmd = 0;
            body = null;
            if (datagram.Length < 4)
            {
                return false;
            }
            int len = BitConverter.ToUInt16(datagram, 0);
            if (len < 4 || len > datagram.Length)
            {
                return false;
            }
            cmd = BitConverter.ToUInt16(datagram, 2);
            body = new byte[len - 4];
            Array.Copy(datagram, 4, body, 0, body.Length);
            return true;
        }

        private static bool ReadFull(Stream s, byte[] buf)
        {
            int got = 0;
            while (got < buf.Length)
            {
                int n = s.Read(buf, got, buf.Length - got);
                if (n <= 0)
                {
                    return false;
                }
                got += n;
            }
            return true;
        }
    }
}
