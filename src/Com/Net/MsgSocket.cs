/*
 * Links the UDP channel to the TCP session. The TCP message supplies a socket ID and a UDP port,
 * and the client connects UDP to the same server address. It then calls World.main's
 * RegisterSocket every 0.3 seconds until the first UDP reply clears the stored ID and cancels the
 * repetition.
 */
using System;
using System.IO;


namespace Com.Net
{
    /// <summary>
    /// 关联TCP UDP id
    /// </summary>
    class MsgSocket
    {
        protected static int regsock = 0;

        /// <summary>
        /// TCP收到SERVER向TCP下发UDP ID
        /// </summary>
        /// <param name="data"></param>
        public static void Get_MsgSocket(INetData data)
        {
            MemoryStream msg = data.GetMemoryStream();
            int nSocket = NetUtils.ReadInt(msg);
            int nPort = NetUtils.ReadInt(msg);
            World.main.regsock = nSocket;
            // Reuses the TCP connection's IP, changing only the port to the one the server sent.
            World.socket.ConnectUDP(World.socket.ip, nPort);
            World.main.regsock = nSocket;
			World.main.InvokeRepeating("RegisterSocket", 0.3f, 0.3f);
        }

        /// <summary>
        /// UDP收到SERVER的对自己包的响应
        /// </summary>
        /// <param name="data"></param>
        public static void Get_MsgSocket_UDP(INetData data)
        {
            MemoryStream msg = data.GetMemoryStream();
            int nSocket = NetUtils.ReadInt(msg);
            int pad = NetUtils.ReadInt(msg);

            OutLog.Important("UDP recv MsgSocket，注册成功", false);
            World.main.regsock = 0;
    		World.main.CancelInvoke("RegisterSocket");
        }

        /// <summary>
        /// 通过UDP与TCP存储ID  发送UDP
        /// </summary>
        /// <param name="sock"></param>
        public static void Send_MsgSocket_UDP(int sock)
        {
            MemoryStream msg = new MemoryStream();
            NetUtils.WriteInt(msg, sock);
            // The layout is two ints, the socket ID and then a zero pad, matching the two ints
            // Get_MsgSocket_UDP reads back.
            NetUtils.WriteInt(msg, 0);//补位4字节pad
            NetUtils.SendUDP(msg, (Int16)MsgIDs.MSG_SOCKET);
        }
    }
}
