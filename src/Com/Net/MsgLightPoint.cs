/*
 * Adds a batch of light points to the scene. Each point becomes a MonsterInfoData entry with an id
 * and a position.
 */
using System.IO;
namespace Com.Net
{
    class MsgLightPoint
    {
        public const int MAX_LIST_POINT_NUM = 100;
        public static void Get_MsgLightList(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            byte b = NetUtils.ReadUByte(stream);
            uint num = NetUtils.ReadUByte(stream);
            uint num2 = NetUtils.ReadUShort(stream);
            {
                // Here the first header byte is the count, unlike the id list where it is the
                // type. Each entry is a 32-bit id followed by two 16-bit coordinates.
                for (int i = 0; i < (int)b; i++)
                {
                    MonsterInfoData monsterInfoData = new MonsterInfoData();
                    monsterInfoData.id = NetUtils.ReadUInt(stream);
                    monsterInfoData.usPosX = NetUtils.ReadUShort(stream);
                    monsterInfoData.usPosY = NetUtils.ReadUShort(stream);
                    // These fields are not on the wire, so every point gets type 0 and weight 100.
                    monsterInfoData.ucTypeType = 0;
                    monsterInfoData.weight = 100u;
                    SceneManager.Instance.EntityAdd(monsterInfoData);
                }
                return;
            }
        }
    }
}
