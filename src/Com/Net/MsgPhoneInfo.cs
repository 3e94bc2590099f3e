/*
 * Sends the device info JSON from PhoneUtil as message type 1106 and logs it. MsgRoleInfo sends
 * this once per World.bPhoneInfoSent.
 */
using System.IO;
namespace Com.Net
{
    class MsgPhoneInfo
    {
        public static void Send_PhoneInfo()
        {
            MemoryStream message = new MemoryStream();
            string phoneInfoJson = PhoneUtil.GetPhoneInfoJson();
            NetUtils.WriteFloatString(message, phoneInfoJson);
            OutLog.Important(string.Format("Send phoneInfo = {0}", phoneInfoJson), false);
            NetUtils.Send(message, 1106);
        }
    }
}
