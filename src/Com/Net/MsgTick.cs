/*
 * Sends the heartbeat and handles the reply to it.
 */
using System.IO;

namespace Com.Net
{
    /// <summary>
    /// 心跳: 发送三个uint, 服务器原样回复1309
    /// </summary>
    class MsgTick
    {
        public static void Get_MsgTick(INetData data)
        {
            // The reply body is not read; only its arrival is reported to LoginModel.
            Singleton<LoginModel>.Instance.ReceHeartbeat();
        }

        public static void Send_Tick(uint idUser, uint dwData, uint dwTime)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUInt(message, idUser);
            NetUtils.WriteUInt(message, dwData);
            NetUtils.WriteUInt(message, dwTime);
            NetUtils.Send(message, 1309);
        }
    }
}
