/*
 * Applies attribute updates for one owner. Weight and status go to that entity through
 * SceneManager. The total weight goes to the local player, scaled down by 100 with a floor of 10.
 */
using System;
using System.IO;
using UnityEngine;
namespace Com.Net
{
    class MsgRoleAtrrib
    {
        public const uint ROLEATTRIB_WEIGHT = 11u;
        public const uint ROLEATTRIB_WEIGHT_TOTAL = 12u;
        public const uint ROLEATTRIB_EFFECT = 21u;
        public static void Get_MsgRoleAttri(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            uint owner = NetUtils.ReadUInt(stream);
            byte b = NetUtils.ReadUByte(stream);
            NetUtils.ReadUByte(stream);
            NetUtils.ReadUShort(stream);
            // The count byte sets how many (attribute id, value) pairs of 32-bit values follow;
            // unknown ids are read and ignored.
            for (int i = 0; i < (int)b; i++)
            {
                uint num = NetUtils.ReadUInt(stream);
                uint num2 = NetUtils.ReadUInt(stream);
                switch (num)
                {
                    case 11u:
                        SceneManager.Instance.EntityAttrUpdate(owner, AttrType.Weight, num2, 0u);
                        break;
                    case 12u:
                        // This updates World.myself whatever the owner is. Examples: 2500 → 25,
                        // and 550 → 5, which is raised to 10. UpdateMass must follow so the new
                        // weight takes effect.
                        World.myself.weight = Math.Max(10u, num2 / 100u);
                        World.myself.UpdateMass();
                        break;
                    default:
                        if (num == 21u)
                        {
                            SceneManager.Instance.EntityAttrUpdate(owner, AttrType.Status, num2, 0u);
                        }
                        break;
                }
            }
        }
    }
}
