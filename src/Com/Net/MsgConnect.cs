/*
 * Builds the game server login message (type 1101). It holds account id, the data word, server id
 * and version, then country and province taken from LoginModel, and logs the account id before
 * sending.
 */
using System.IO;
namespace Com.Net
{
    class MsgConnect
    {
        public static void Send_Connect(uint cs_idAccount, uint cs_dwData, uint cs_serverId, uint cs_version)
        {
            MemoryStream message = new MemoryStream();
            
            NetUtils.WriteUInt(message, cs_idAccount);
            NetUtils.WriteUInt(message, cs_dwData);
            NetUtils.WriteUInt(message, cs_serverId);
            NetUtils.WriteUInt(message, cs_version);
            // These two strings go through WriteFloatString, not the fixed-width WriteString used
            // elsewhere, so they occupy no preset slot.
            NetUtils.WriteFloatString(message, Singleton<LoginModel>.Instance.fromCountry);
            NetUtils.WriteFloatString(message, Singleton<LoginModel>.Instance.fromProvince);
            OutLog.Important(string.Format("Send Game Login idAccount = {0}", cs_idAccount), false);
            
            NetUtils.Send(message, 1101);
        }
    }
}
