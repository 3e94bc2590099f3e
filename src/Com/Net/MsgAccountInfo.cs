/*
 * Decodes and sends one fixed-layout account profile record. The same field order and widths are
 * used in both directions: seven numeric fields, then four 64-byte string slots and one 255-byte
 * slot. A received record becomes the logged-in user's own profile only when its account id
 * matches the one from the connect reply. Either way, it is shown in the user info view.
 */
using System.IO;
namespace Com.Net
{
    /// <summary>
    /// Plain holder for one decoded profile. Fields are filled in wire order by Get_MsgAccountInfo,
    /// and nothing checks their ranges.
    /// </summary>
    public class AccountInfo
    {
        public uint idAccount;
        public byte ucAvatar;
        public byte ucGender;
        public ushort usAge;
        public uint dwLastChangeName;
        public int nInterest;
        public int nFans;
        public string strUserName;
        public string strSign;
        public string strCountry;
        public string strProvince;
        public string strAvatarURL;
    }
    class MsgAccountInfo
    {
        /// <summary>
        /// Reads strictly in order from the start of the payload stream, so adding or reordering a
        /// read shifts every later field. Each string read consumes its full fixed slot width (64
        /// or 255), not just the text.
        /// </summary>
        public static void Get_MsgAccountInfo(INetData data)
        {
            AccountInfo value = new AccountInfo();
            MemoryStream stream = data.GetMemoryStream();
            value.idAccount = NetUtils.ReadUInt(stream);
            value.ucAvatar = NetUtils.ReadUByte(stream);
            value.ucGender = NetUtils.ReadUByte(stream);
            value.usAge = NetUtils.ReadUShort(stream);
            value.dwLastChangeName = NetUtils.ReadUInt(stream);
            value.nInterest = NetUtils.ReadInt(stream);
            value.nFans = NetUtils.ReadInt(stream);
            value.strUserName = NetUtils.ReadString(stream, 64);
            value.strSign = NetUtils.ReadString(stream, 64);
            value.strCountry = NetUtils.ReadString(stream, 64);
            value.strProvince = NetUtils.ReadString(stream, 64);
            value.strAvatarURL = NetUtils.ReadString(stream, 255);
            // World.connectExData is set by MsgConnectEx, so this comparison needs the account
            // login reply to have arrived first. Any other account's profile, such as a queried
            // player, only reaches UserInfoView.
            if (value.idAccount == World.connectExData.idAccount)
            {
                Singleton<LoginModel>.Instance.userAccountInfo = value;
                Singleton<LoginView>.Instance.UpdateUserBaseInfo();
            }
            Singleton<UserInfoView>.Instance.UpdateInfo(value);
        }
        /// <summary>
        /// Only avatar, gender, age and sign carry data. The account id, the other numeric fields
        /// and the other string slots are sent as zero or empty so the layout still matches the
        /// receive side.
        /// </summary>
        public static void Send_AccountInfo(byte ucGender, byte ucAvatar, ushort usAge, string strSign)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUByte(message, ucAvatar);
            NetUtils.WriteUByte(message, ucGender);
            NetUtils.WriteUShort(message, usAge);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteInt(message, 0);
            NetUtils.WriteInt(message, 0);
            NetUtils.WriteString(message, string.Empty, 64);
            NetUtils.WriteString(message, strSign, 64);
            NetUtils.WriteString(message, string.Empty, 64);
            NetUtils.WriteString(message, string.Empty, 64);
            // Two empty 64-byte slots follow the sign; the reply layout ends with a 255-byte
            // avatar URL slot.
            NetUtils.WriteString(message, string.Empty, 255);
            NetUtils.Send(message, 1114);
        }
    }
}
