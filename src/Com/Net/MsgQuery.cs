/*
 * Builds query and profile change requests, all as message type 1120. Each starts with a 16-bit
 * action code from QUERYACTION, a 16-bit zero and a 32-bit value. Name, sign and name-based
 * lookups then append a string. Replies to account and game info queries are handled by
 * MsgAccountInfo and MsgGameInfo.
 */
using System.IO;
namespace Com.Net
{
    class MsgQuery
    {
        /// <summary>
        /// These values are the action codes written literally by the Send methods below.
        /// </summary>
        private enum QUERYACTION
        {
            QUERYACTION_DALY_BEST = 1,
            QUERYACTION_ACCOUNT_INFO,
            QUERYACTION_GAME_INFO,
            QUERYACTION_FUBEN_INFO = 21,
            QUERYACTION_CHANGE_USERNAME = 41,
            QUERYACTION_CHANGE_GENDER,
            QUERYACTION_CHANGE_AGE,
            QUERYACTION_CHANGE_AVATAR,
            QUERYACTION_CHANGE_SIGN
        }
        /// <summary>
        /// Reads the action code, a 16-bit value, a 32-bit value and a 16-bit length. It then reads
        /// a string of exactly that many bytes, so a length of 0 gives a zero-length read.
        /// </summary>
        public static void Get_QueryInfo(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            uint actionIndex = NetUtils.ReadUShort(stream);
            uint num = NetUtils.ReadUShort(stream);
            uint num2 = NetUtils.ReadUInt(stream);
            int count = (int)NetUtils.ReadUShort(stream);
            string text = NetUtils.ReadString(stream, count);
        }
        public static void Send_ChangeName(string name)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 41);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, 0u);
            // For name and sign, the 32-bit field is zero and the text follows through
            // WriteFloatString.
            NetUtils.WriteFloatString(message, name);
            NetUtils.Send(message, 1120);
        }
        public static void Send_ChangeGender(int gender)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 42);
            NetUtils.WriteUShort(message, 0);
            // Casting int to uint wraps negatives; for example -1 goes out as 4294967295. The same
            // applies to age and avatar.
            NetUtils.WriteUInt(message, (uint)gender);
            NetUtils.Send(message, 1120);
        }
        public static void Send_ChangeAge(int age)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 43);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, (uint)age);
            NetUtils.Send(message, 1120);
        }
        public static void Send_ChangeAvater(int headType)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 44);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, (uint)headType);
            NetUtils.Send(message, 1120);
        }
        public static void Send_ChangeSign(string sign)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 45);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteFloatString(message, sign);
            NetUtils.Send(message, 1120);
        }
        public static void Send_QueryBest()
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 1);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.Send(message, 1120);
        }
        /// <summary>
        /// An id of 0 means look up by name: only then is strTarget appended. A nonzero id sends no
        /// string, so strTarget may be null, as MsgRoleInfo passes it.
        /// </summary>
        public static void Send_QueryAccountInfo(uint idAccount, string strTarget)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 2);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, idAccount);
            if (idAccount == 0u)
            {
                NetUtils.WriteFloatString(message, strTarget);
            }
            NetUtils.Send(message, 1120);
        }
        public static void Send_QueryGameInfo(uint idAccount, string strTarget)
        {
            // The flag is true for any nonzero id and false for a name lookup. MsgGameInfo reads
            // it when the reply arrives, so a second query sent before the first reply changes how
            // that first reply is handled.
            Singleton<LoginModel>.Instance.isQueryMyself = (idAccount != 0u);
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 3);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, idAccount);
            if (idAccount == 0u)
            {
                NetUtils.WriteFloatString(message, strTarget);
            }
            NetUtils.Send(message, 1120);
        }
        public static void Send_QueryMapLeftTime()
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 21);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.Send(message, 1120);
        }
    }
}
