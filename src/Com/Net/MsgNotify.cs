/*
 * Shows server notifications. A type byte selects the view to update, its top bit marks failure,
 * and a 64-byte text is displayed. Name and sign change results also tell UserInfoView whether the
 * change succeeded.
 */
using System.IO;
namespace Com.Net
{
    class MsgNotify
    {
        /// <summary>
        /// Values match the case labels in Get_MsgNotify. NOTIFYACT_FAILED is the flag bit, not a
        /// type of its own.
        /// </summary>
        public enum Notify_Action
        {
            NOTIFYACT_BEKILL = 1,
            NOTIFYACT_ILLEGALNAME,
            NOTIFYACT_COMMON = 100,
            NOTIFYACT_CHANGE_USERNAME = 101,
            NOTIFYACT_CHANGE_SIGN = 102,
            NOTIFYACT_FAILED = 128
        }
        public static void Get_MsgNotify(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            byte b = NetUtils.ReadUByte(stream);
            byte b2 = NetUtils.ReadUByte(stream);
            uint num = NetUtils.ReadUShort(stream);
            uint num2 = NetUtils.ReadUInt(stream);
            string text = NetUtils.ReadString(stream, 64);
            // The failure bit is taken before it is masked off. For example, b = 229 (128 + 101)
            // sets isFailed and leaves type 101, so UpdateUserName gets false.
            bool isFailed = (b & 128) != 0;
            b = (byte)(b & 127);
            switch (b)
            {
                case 1:
                    // The relive text is shown only while the rank view is closed.
                    if (!Singleton<RankView>.Instance.isOpened)
                    {
                        Singleton<ReliveView>.Instance.ShowReliveInfo(text);
                    }
                    break;
                case 2:
                    Singleton<WaitingView>.Instance.CloseView(0f);
                    Singleton<NotifyView>.Instance.ShowMiddleAutoClose(text, 2f);
                    break;
                case 100:
                    Singleton<NotifyView>.Instance.ShowMiddleAutoClose(text, 2f);
                    break;
                case 101:
                    Singleton<NotifyView>.Instance.ShowMiddleAutoClose(text, 2f);
                    Singleton<UserInfoView>.Instance.UpdateUserName(!isFailed);
                    break;
                case 102:
                    Singleton<NotifyView>.Instance.ShowMiddleAutoClose(text, 2f);
                    Singleton<UserInfoView>.Instance.UpdateUserSign(!isFailed);
                    break;
            }
        }
    }
}
