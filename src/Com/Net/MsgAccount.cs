/*
 * Builds and parses the login packets through NetUtils. The account login sends account name,
 * password and server name as three strings with a 64 length argument, and the SDK login sends
 * four strings through WriteFloatString. Each request is logged through OutLog before
 * NetUtils.Send tags it with its message ID. Get_RandomString separately produces a 32-character
 * token from cryptographic random bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Com.Net
{
    /// <summary>
    /// 登陆账号
    /// </summary>
    class MsgAccount 
	{
        /// <summary>
        /// Alphabet of 62 characters (10 digits, 26 lowercase, 26 uppercase) that Get_RandomString
        /// indexes by each byte modulo its length.
        /// </summary>
        static string normalStrings = "1234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// 返回登陆结果
        public static void Get_MsgAccount(INetData data)
        {
            MemoryStream ms = data.GetMemoryStream();

            // The three fields are read in the same order and with the same 64 length that
            // Send_Account writes them.
            string sUsername = NetUtils.ReadString(ms, 64);
            string sPassword = NetUtils.ReadString(ms, 64);
            string sServerName = NetUtils.ReadString(ms, 64);
        }

        /// 发送账户密码
        public static void Send_Account()
        {
            MemoryStream ms = new MemoryStream();

            NetUtils.WriteString(ms, LoginModel.Instance.userAccount, 64);
            NetUtils.WriteString(ms, LoginModel.Instance.userAccountPW, 64);
            NetUtils.WriteString(ms, LoginModel.Instance.serverName, 64);
            OutLog.Important(string.Format("Send Account UserAccout = {0} Server = {1}", LoginModel.Instance.userAccount, LoginModel.Instance.serverName), false);
            NetUtils.Send(ms, (Int16)MsgIDs.REQUEST_LOGIN_ACCOUNT);
        }

        /// 发送SDK账户及密码
        public static void Send_AssAccount(string szServerName, string szUserName, string szUID, string szExt)
        {
            MemoryStream ms = new MemoryStream();

            NetUtils.WriteFloatString(ms, szServerName);
            NetUtils.WriteFloatString(ms, szUserName);
            NetUtils.WriteFloatString(ms, szUID);
            NetUtils.WriteFloatString(ms, szExt);

            OutLog.Important(string.Format("Send AssAccount Server = {0} Name = {1} UID = {2}", szServerName, szUserName, szUID), false);
            NetUtils.Send(ms, (Int16)MsgIDs.REQUEST_LOGIN_SDKACCOUNT);
        }

        public static string Get_RandomString()
        {
            string result = string.Empty;
            int nResultLenth = 32;
            int nRandIndex;

            byte[] randomBytes = new byte[nResultLenth];
            RandomNumberGenerator rng = RandomNumberGenerator.Create();
            rng.GetBytes(randomBytes);
            rng.Dispose();
            for (int i = 0; i < nResultLenth; i++)
            {
                // Each random byte picks one character: byte 200 gives 200 % 62 = 14, which is
                // 'e'.
                nRandIndex = randomBytes[i] % normalStrings.Length;
                result += normalStrings[nRandIndex];
            }

            return result;
        }

	}
}
