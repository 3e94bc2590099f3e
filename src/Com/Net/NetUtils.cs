/*
 * Reads and writes the fields of network messages against a MemoryStream, and hands finished
 * messages to World.socket. Every reader first calls CheckRemain for its width, then reads
 * straight from the stream's backing buffer at Position and advances Position through ReadStream,
 * so a stream that is too short throws EndOfStreamException before anything is consumed. Writers
 * append at the stream's current Position. Lists travel as a signed 16-bit count followed by that
 * many elements. Strings travel either as zero-padded fixed-width fields or as a 16-bit byte
 * length followed by UTF-8 bytes. A reader must call these methods in the same order the writer
 * did.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Com.Net
{
    // 网络数据结构打包工具
    public class NetUtils
    {
        /// <summary>
        /// Default width in bytes of fixed-length string fields; ReadLoopString and WriteLoopString
        /// use it for every element, and it equals the default len of ReadString and WriteString.
        /// </summary>
        public const int MAX_NAMESIZE           = 64;

        /// <summary>
        /// Protected constructor: all members are static, so an instance can only come from a
        /// derived class.
        /// </summary>
        protected NetUtils(){ }
        
        /// <summary>
        /// Hands a built message body and its command code to the shared socket; when World.socket
        /// is null the message is dropped without any error.
        /// </summary>
        public static void Send( MemoryStream msdata, short cmd )
        {
            if( World.socket != null )
            {
                World.socket.Send(msdata, cmd);
            }
        }

        /// <summary>
        /// Same as Send but over the socket's UDP path, and likewise a no-op when no socket exists.
        /// </summary>
        public static void SendUDP( MemoryStream msdata, short cmd)
        {
            if (World.socket != null)
            {
                World.socket.SendUDP(msdata, cmd);
            }
        }
        /// <summary>
        /// 字节转整数
        /// </summary>
        /// <param name="data"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        public static int Byte2Int16(byte[] data, int idx = 0)
        {
            // The short from BitConverter is sign-extended into the int result, so the bytes {FF,
            // FF} give -1, not 65535.
            return BitConverter.ToInt16(data, idx);
        }
        /// <summary>
        /// 字节转整数
        /// </summary>
        /// <param name="data"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        public static int Byte2Int32(byte[] data, int idx = 0)
        {
            return BitConverter.ToInt32(data, idx);
        }
        /// <summary>
        /// 字节转整数
        /// </summary>
        /// <param name="data"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        public static uint Byte2UInt32(byte[] data, int idx = 0)
        {
            return BitConverter.ToUInt32(data, idx);
        }
        /// <summary>
        /// 数据转字节
        /// </summary>
        /// <param name="src"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static byte[] Number2Bytes(int src, int len)
        {
            // Writes the low len bytes of src in little-endian order whatever the host, e.g.
            // 0x1234 with len 2 gives {34, 12}; for len above 4, a non-negative src fills the
            // extra bytes with zero.
            byte[] tempDataValue = new byte[len];
            for (short tempBit = 0; tempBit < len; tempBit++)
            {
                // For a negative src the remainder is negative, and the mask below keeps its low 8
                // bits, which are those of src. The arithmetic shift keeps the sign, so the upper
                // bytes take the two's complement fill, e.g. -1 with len 2 gives {FF, FF}.
                int tempValue = src % 256;                                  // 取低8位
                tempDataValue[tempBit] = (byte)(tempValue & 0xff);           // 取字节
                src >>= 8;
            }
            return tempDataValue;
        }
        /// <summary>
        /// 数据转字节
        /// </summary>
        /// <param name="src"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static byte[] UNumber2Bytes(uint src, int len)
        {
            // Unsigned counterpart of Number2Bytes: repeated division by 256 walks the bytes from
            // least significant upward, so 300 with len 3 gives {2C, 01, 00}.
            byte[] tempDataValue = new byte[len];
            for (short tempBit = 0; tempBit < len; tempBit++)
            {
                uint tempValue = src % 256;                                  // 取低8位
                tempDataValue[tempBit] = (byte)(tempValue & 0xff);           // 取字节
                src /= 256;
            }
            return tempDataValue;
        }

        /// <summary>
        /// 读取自定义流
        /// </summary>
        /// <param name="oldStream"></param>
        /// <param name="offset"></param>
        static void ReadStream( MemoryStream oldStream, uint offset )
        {
            // Moves Position forward without any bounds check; every caller in this class runs
            // CheckRemain for the same count first.
            oldStream.Position += offset;
        }

        static void CheckRemain( MemoryStream data, long size )
        {
            // Throws when fewer than size bytes remain between Position and Length. The bound is
            // Length and not the buffer size, because GetBuffer can return an array longer than
            // the written data. A negative size also throws, as from a negative length prefix in
            // ReadFloatString.
            if( size < 0 || data.Position < 0 || data.Position + size > data.Length )
            {
                throw new EndOfStreamException();
            }
        }

        /// <summary>
        /// 读取带符号8位整型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static sbyte ReadByte( MemoryStream data )
        {
            CheckRemain( data, 1 );
            // GetBuffer exposes the stream's backing array without copying; a stream built over a
            // byte array without publiclyVisible set makes this call throw
            // UnauthorizedAccessException.
            sbyte tmpvalue = (sbyte)data.GetBuffer()[data.Position];
            ReadStream( data, 1 );
            return tmpvalue;
        }
        
        /// <summary>
        /// 读取不带符号8位整型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte ReadUByte( MemoryStream data )
        {
            CheckRemain( data, 1 );
            byte tmpvalue = data.GetBuffer()[data.Position];
            ReadStream( data, 1 );
            return tmpvalue;
        }

        /// <summary>
        /// 读取带符号16位整型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static short ReadShort( MemoryStream data )
        {
            short tmpvalue;
            CheckRemain( data, 2 );
            byte[] tmpbuffer = data.GetBuffer();
            // BitConverter decodes in host byte order, and the matching Write methods also use
            // BitConverter, so both sides agree when they run on hosts with the same order.
            tmpvalue = BitConverter.ToInt16( tmpbuffer, (int)data.Position);
            ReadStream( data, 2 );
            return tmpvalue;
        }

        /// <summary>
        /// 读取不带符号16位整型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ushort ReadUShort( MemoryStream data )
        {
            ushort tmpvalue;
            CheckRemain( data, 2 );
            byte[] tmpbuffer = data.GetBuffer();
            tmpvalue = BitConverter.ToUInt16( tmpbuffer, (int)data.Position);
            ReadStream( data, 2 );
            return tmpvalue;
        }

        /// <summary>
        /// 读取带符号32位整型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int ReadInt( MemoryStream data )
        {
            int tmpvalue;
            CheckRemain( data, 4 );
            byte[] tmpbuffer = data.GetBuffer();
            tmpvalue = BitConverter.ToInt32( tmpbuffer, (int)data.Position);
            ReadStream( data, 4 );
            return tmpvalue;
        }

        /// <summary>
        /// 读取不带符号32位整型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static uint ReadUInt( MemoryStream data )
        {
            uint tmpvalue;
            CheckRemain( data, 4 );
            byte[] tmpbuffer = data.GetBuffer();
            tmpvalue = BitConverter.ToUInt32( tmpbuffer, (int)data.Position);
            ReadStream( data, 4 );
            return tmpvalue;
        }
        /// <summary>
        /// 读取不带符号64位整型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ulong ReadULong(MemoryStream data)
        {
            ulong tmpvalue;
            CheckRemain(data, 8);
            byte[] tmpbuffer = data.GetBuffer();
            // Decodes with host byte order, while WriteULong always emits little-endian bytes; the
            // two layouts agree on little-endian hosts.
            tmpvalue = BitConverter.ToUInt64(tmpbuffer, (int)data.Position);
            ReadStream(data, 8);
            return tmpvalue;
        }

        

        /// <summary>
        /// 读取等长字符串
        /// </summary>
        /// <param name="data"></param>
        /// <param name="Len"></param>
        /// <returns></returns>
        public static string ReadString( MemoryStream data, int Len = 64)
        {
            // The field always occupies Len bytes; tmpsize starts at Len, so a field with no zero
            // byte decodes in full.
            int tmpsize = Len;
            CheckRemain( data, Len );
            byte[] tmpbuffer = data.GetBuffer();
            for( int i=0; i<Len; ++i )
            {
                // The text ends at the first zero byte, e.g. Len 64 holding "ab" then zeros
                // decodes to "ab" but still advances Position by 64.
                if( tmpbuffer[data.Position+i] == 0 )
                {
                    tmpsize = i;
                    break;
                }
            }
            string tmpvalue = Encoding.UTF8.GetString( tmpbuffer, (int)data.Position, tmpsize );
            ReadStream( data, (uint)Len );
            return tmpvalue;
        }


        public static string ReadFloatString(MemoryStream data)
        {
            // A length-prefixed string: a 16-bit byte count, then that many UTF-8 bytes with no
            // padding or terminator. A zero count yields an empty string, and a negative count
            // makes CheckRemain throw.
            int tmpsize = ReadShort(data);
            CheckRemain(data, tmpsize);
            string tmpvalue = Encoding.UTF8.GetString(data.GetBuffer(), (int)data.Position, tmpsize);
            ReadStream(data, (uint)tmpsize);
            return tmpvalue;
        }
       
        /// <summary>
        /// 读取bool
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool ReadBool( MemoryStream data )
        {
            byte tmpvalue = ReadUByte( data );
            // Any nonzero byte counts as true, not only the 1 that WriteBool writes.
            if( tmpvalue > 0 )
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 循环读取bool
        /// </summary>
        /// <returns></returns>
        public static void ReadLoopBool(MemoryStream data, List<bool> _list)
        {
            // Every ReadLoop method follows this pattern: a signed 16-bit count, then that many
            // elements appended to the caller's list, which is not cleared first. A zero or
            // negative count appends nothing.
            short tmpnum = ReadShort(data);
            for (int i = 0; i < tmpnum; ++i)
            {
                _list.Add(ReadBool(data));
            }
        }
        /// <summary>
        /// 循环读取UByte
        /// </summary>
        /// <returns></returns>
        public static void ReadLoopUByte(MemoryStream data, List<byte> _list)
        {
            short tmpnum = ReadShort(data);
            for (int i = 0; i < tmpnum; ++i)
            {
                _list.Add(ReadUByte(data));
            }
        }
        /// <summary>
        /// 循环读取Byte
        /// </summary>
        /// <returns></returns>
        public static void ReadLoopByte(MemoryStream data, List<sbyte> _list)
        {
            short tmpnum = ReadShort(data);
            for (int i = 0; i < tmpnum; ++i)
            {
                _list.Add(ReadByte(data));
            }
        }
        /// <summary>
        /// 循环读取UShort
        /// </summary>
        /// <returns></returns>
        public static void ReadLoopUShort(MemoryStream data, List<ushort> _list)
        {
            short tmpnum = ReadShort(data);
            for (int i = 0; i < tmpnum; ++i)
            {
                _list.Add(ReadUShort(data));
            }
        }
        /// <summary>
        /// 循环读取Short
        /// </summary>
        /// <returns></returns>
        public static void ReadLoopShort(MemoryStream data, List<short> _list)
        {
            short tmpnum = ReadShort(data);
            for (int i = 0; i < tmpnum; ++i)
            {
                _list.Add(ReadShort(data));
            }
        }
        /// <summary>
        /// 循环读取UInt
        /// </summary>
        /// <returns></returns>
        public static void ReadLoopUInt(MemoryStream data, List<uint> _list)
        {
            short tmpnum = ReadShort(data);
            for (int i = 0; i < tmpnum; ++i)
            {
                _list.Add(ReadUInt(data));
            }
        }
        /// <summary>
        /// 循环读取ULong
        /// </summary>
        /// <returns></returns>
        public static void ReadLoopULong(MemoryStream data, List<ulong> _list)
        {

            short tmpnum = ReadShort(data);
            for (int i = 0; i < tmpnum; ++i)
            {
                _list.Add(ReadULong(data));
            }
        }
        
        /// <summary>
        /// 循环读取Int
        /// </summary>
        /// <returns></returns>
        public static void ReadLoopInt(MemoryStream data, List<int> _list)
        {

            short tmpnum = ReadShort(data);
            for (int i = 0; i < tmpnum; ++i)
            {
                _list.Add(ReadInt(data));
            }
        }


        /// <summary>
        /// 循环读取64长度string
        /// </summary>
        /// <returns></returns>
        public static void ReadLoopString(MemoryStream data, List<string> _list)
        {
            // Each element is a MAX_NAMESIZE-byte fixed field, so a list of n names consumes 2 +
            // 64n bytes.
            int tmpsize = MAX_NAMESIZE;
            short tmpnum = ReadShort(data);
            for (int i = 0; i < tmpnum; ++i)
            {
                _list.Add(ReadString(data, tmpsize));
            }
        }

        /// <summary>
        /// 写入带符号8位整型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static void WriteByte( MemoryStream data, sbyte tmpvalue )
        {
            byte[] tmpbuffer = new byte[1];
            // The cast keeps the two's complement bits, so -1 is written as FF and ReadByte turns
            // it back into -1.
            tmpbuffer[0] = (byte)tmpvalue;
            data.Write( tmpbuffer, 0, 1 );
        }

        /// <summary>
        /// 写入不带符号8位整型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static void WriteUByte( MemoryStream data, byte tmpvalue )
        {
            // GetBytes on a short yields two bytes and only the first is written; on a
            // little-endian host that is the low byte, which is the value itself.
            byte[] tmpbuffer = BitConverter.GetBytes((short)tmpvalue);
            data.Write( tmpbuffer, 0, 1 );
        }

        /// <summary>
        /// 写入带符号16位整型
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tmpvalue"></param>
        public static void WriteShort( MemoryStream data, short tmpvalue )
        {
            byte[] tmpbuffer = BitConverter.GetBytes(tmpvalue);
            // Write appends at the current Position and extends Length as needed; BitConverter
            // emits the bytes in host order.
            data.Write( tmpbuffer, 0, 2 );
        }

        /// <summary>
        /// 写入不带符号16位整型
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tmpvalue"></param>
        public static void WriteUShort( MemoryStream data, ushort tmpvalue )
        {
            byte[] tmpbuffer = BitConverter.GetBytes(tmpvalue);
            data.Write( tmpbuffer, 0, 2 );
        }

        /// <summary>
        /// 写入带符号32位整型
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tmpvalue"></param>
        public static void WriteInt( MemoryStream data, int tmpvalue )
        {
            byte[] tmpbuffer = BitConverter.GetBytes(tmpvalue);
            data.Write( tmpbuffer, 0, 4 );
        }

        /// <summary>
        /// 写入不带符号32位整型
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tmpvalue"></param>
        public static void WriteUInt( MemoryStream data, uint tmpvalue )
        {
            byte[] tmpbuffer = BitConverter.GetBytes(tmpvalue);
            data.Write( tmpbuffer, 0, 4 );
        }

        /// <summary>
        /// 写入ULong
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tmpvalue"></param>
        public static void WriteULong(MemoryStream data, ulong tmpvalue)
        {
            byte[] tmpbuffer = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                // Shifting by 8*i and truncating to a byte stores the least significant byte
                // first, so the layout is little-endian on every host.
                tmpbuffer[i] = (byte)(tmpvalue >> (8 * i));
            }
            data.Write(tmpbuffer, 0, 8);
        }


        /// <summary>
        /// 写入bool
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tmpvalue"></param>
        public static void WriteBool( MemoryStream data, bool tmpvalue )
        {
            byte tmpbuffer = 0;
            if( tmpvalue )
            {
                tmpbuffer = 1;
            }
            // Stores true as 1 and false as 0 in a single byte.
            WriteUByte( data, tmpbuffer );
        }

        /// <summary>
        /// 循环写入bool
        /// </summary>
        /// <returns></returns>
        public static void writeLoopBool(MemoryStream data, List<bool> list)
        {
            // Every write-loop method follows this pattern: the count goes out as a signed 16-bit
            // value, which is what the ReadShort at the start of each ReadLoop method consumes.
            NetUtils.WriteShort(data, (short)list.Count);
            foreach(bool i in list)
            {
                NetUtils.WriteBool(data, i);
            }
        }
        /// <summary>
        /// 循环写入UByte
        /// </summary>
        /// <returns></returns>
        public static void WriteLoopUByte(MemoryStream data, List<byte> list)
        {
            NetUtils.WriteShort(data, (short)list.Count);
            foreach (byte i in list)
            {
                NetUtils.WriteUByte(data, i);
            }
        }
        /// <summary>
        /// 循环写入Byte
        /// </summary>
        /// <returns></returns>
        public static void WriteLoopByte(MemoryStream data, List<sbyte> list)
        {
            NetUtils.WriteShort(data, (short)list.Count);
            foreach (sbyte i in list)
            {
                NetUtils.WriteByte(data, i);
            }
        }
        /// <summary>
        /// 循环写入UShort
        /// </summary>
        /// <returns></returns>
        public static void WriteLoopUShort(MemoryStream data, List<ushort> list)
        {
            NetUtils.WriteShort(data, (short)list.Count);
            foreach (ushort i in list)
            {
                NetUtils.WriteUShort(data, i);
            }
        }
        /// <summary>
        /// 循环写入Short
        /// </summary>
        /// <returns></returns>
        public static void WriteLoopShort(MemoryStream data, List<short> list)
        {
            NetUtils.WriteShort(data, (short)list.Count);
            foreach (short i in list)
            {
                NetUtils.WriteShort(data, i);
            }
        }
        /// <summary>
        /// 循环写入UInt
        /// </summary>
        /// <returns></returns>
        public static void WriteLoopUInt(MemoryStream data, List<uint> list)
        {
            // Unlike most write loops here, a null list is accepted and sent as count 0, which
            // ReadLoopUInt reads back as an empty list.
            if (list == null)
            {
                NetUtils.WriteShort(data, (short)0);
                return;
            }
            NetUtils.WriteShort(data, (short)list.Count);
            foreach (uint i in list)
            {
                NetUtils.WriteUInt(data, i);
            }
        }
        /// <summary>
        /// 循环写入Int
        /// </summary>
        /// <returns></returns>
        public static void WriteLoopInt(MemoryStream data, List<int> list)
        {
            NetUtils.WriteShort(data, (short)list.Count);
            foreach (int i in list)
            {
                NetUtils.WriteInt(data, i);
            }
        }
        /// <summary>
        /// 循环写入ulong
        /// </summary>
        /// <returns></returns>
        public static void WriteLoopULong(MemoryStream data, List<ulong> list)
        {
            // Same null handling as WriteLoopUInt, sending count 0 for a null list.
            if (list == null)
            {
                NetUtils.WriteShort(data, (short)0);
                return;
            }
            NetUtils.WriteShort(data, (short)list.Count);
            foreach (ulong i in list)
            {
                NetUtils.WriteULong(data, i);
            }
        }
        
        /// <summary>
        /// 循环写入MAX_NAMESIZE长度string
        /// </summary>
        /// <returns></returns>
        public static void WriteLoopString(MemoryStream data, List<string> list)
        {
            // Names use the fixed MAX_NAMESIZE width, so ReadLoopString can step through them
            // without any per-item length.
            int tmpsize = MAX_NAMESIZE;
            NetUtils.WriteShort(data, (short)list.Count);
            foreach (string i in list)
            {
                NetUtils.WriteString(data, i, tmpsize);
            }
        }
        /// <summary>
        /// 写入等长字符串
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tmpvalue"></param>
        public static void WriteString(MemoryStream data, string _src, int len=64)
        {
            // Encodes into a scratch stream so the result can be padded: SetLength grows it with
            // zero bytes up to len, which gives the terminator that ReadString looks for.
            MemoryStream tmpdata = new MemoryStream();
            byte[] tmpbuffer = new byte[0];
            if (!string.IsNullOrEmpty(_src))
            {
                tmpbuffer = Encoding.UTF8.GetBytes(_src);
            }
            tmpdata.Write(tmpbuffer, 0, tmpbuffer.Length);
            // When the UTF-8 form is len bytes or longer, no padding is added and only the first
            // len bytes are written. For example, "ab" with len 4 becomes {61, 62, 00, 00}, while
            // a 70-byte string with len 64 keeps only its first 64 bytes.
            if (tmpdata.Length < len)
            {
                tmpdata.SetLength(len);
            }
            // Writing exactly len bytes keeps the field width fixed whatever the string length; a
            // null or empty string becomes len zero bytes.
            data.Write(tmpdata.GetBuffer(), 0, len);
        }


        public static void WriteFloatString(MemoryStream data, string _src)
        {
            MemoryStream tmpdata = new MemoryStream();
            byte[] tmpbuffer = new byte[0];
            if (!string.IsNullOrEmpty(_src))
            {
                tmpbuffer = Encoding.UTF8.GetBytes(_src);
            }
            tmpdata.Write(tmpbuffer, 0, tmpbuffer.Length);

            // The prefix is the UTF-8 byte count, not the character count, and matches what
            // ReadFloatString consumes.
            WriteShort(data, (short)tmpbuffer.Length);
            data.Write(tmpdata.GetBuffer(), 0, (int)tmpdata.Length);
        }
    }
}
