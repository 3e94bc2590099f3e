/*
 * Handles an id list message. For list type 1, it removes each listed entity from the scene.
 */
using System.IO;
namespace Com.Net
{
    class MsgLdList
    {
        public const int MAX_LIST_ID_NUM = 200;
        public static void Get_MsgIdList(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            byte b = NetUtils.ReadUByte(stream);
            byte b2 = NetUtils.ReadUByte(stream);
            uint num = NetUtils.ReadUShort(stream);
            if (b == 1)
            {
                // The count byte sets how many 32-bit ids follow. With 0, nothing is removed.
                for (int i = 0; i < (int)b2; i++)
                {
                    uint num2 = NetUtils.ReadUInt(stream);
                    SceneManager.Instance.EntityLeave(num2);
                }
            }
        }
    }
}
