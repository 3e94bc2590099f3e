/*
 * Applies a batch of movement updates from the server. It reads a count from the header and then
 * one fixed 20-byte record per entity. Positions and speed are scaled down by 100 before
 * SceneManager checks and moves each entity.
 */
using System.IO;
namespace Com.Net
{
    class MsgMoveEx
    {
        public static void Get_MsgMoveEx(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            byte b = NetUtils.ReadUByte(stream);
            // The second header byte and the 16-bit field are read only to stay aligned.
            NetUtils.ReadUByte(stream);
            NetUtils.ReadUShort(stream);
            for (int i = 0; i < (int)b; i++)
            {
                uint num = NetUtils.ReadUInt(stream);
                MOVE_MODE mOVE_MODE = (MOVE_MODE)NetUtils.ReadUByte(stream);
                NetUtils.ReadUByte(stream);
                uint num2 = NetUtils.ReadUShort(stream);
                ushort usAttachSpeed = NetUtils.ReadUShort(stream);
                ushort num3 = NetUtils.ReadUShort(stream);
                ushort num4 = NetUtils.ReadUShort(stream);
                ushort num5 = NetUtils.ReadUShort(stream);
                ushort num6 = NetUtils.ReadUShort(stream);
                ushort num7 = NetUtils.ReadUShort(stream);
                // Values are hundredths. For example, num4 1250 and num5 300 give (12.5, 3.0), and
                // num2 250 gives 2.5; num3 and usAttachSpeed are passed unscaled.
                SceneManager.Instance.EntityMoveByCheck(num, 0uL, new UnityEngine.Vector2((float)num4 / 100f, (float)num5 / 100f), new UnityEngine.Vector2((float)num6 / 100f, (float)num7 / 100f), usAttachSpeed, num3, mOVE_MODE, (float)num2 / 100f);
            }
        }
    }
}
