using System.IO;

namespace Com.Net
{
    /// <summary>
    /// 收到的一个包: ushort 长度(含包头), ushort 消息号, 消息体; 流的读位置在消息体开头
    /// </summary>
    public class NetData : INetData
    {
        public int cmd;
        private MemoryStream stream;

        /// <param name="packet">整个包, 包头在内</param>
        public NetData(byte[] packet)
        {
            cmd = packet[2] | (packet[3] << 8);
            // publiclyVisible: NetUtils 用 GetBuffer 读
            stream = new MemoryStream(packet, 0, packet.Length, false, true);
            stream.Position = NetSocket.HEAD_SIZE;
        }

        public MemoryStream GetMemoryStream()
        {
            return stream;
        }
    }
}
