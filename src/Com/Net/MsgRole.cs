/*
 * Parses role data and sends role requests on message type 1111. Each request holds a 16-bit
 * subcode, a 16-bit zero and a 32-bit role id. The index select request also carries a 64-byte
 * name slot.
 */
using System.IO;
using UnityEngine;
namespace Com.Net
{
    class MsgRole
    {
        public static void Get_MsgRole(INetData data)
        {
            RoleData roleData = new RoleData();
            // Parsing happens inside RoleData.MatchNetData. This method does nothing further with
            // the result.
            roleData.MatchNetData(data);
        }
        /// <summary>
        /// MsgRoleInfo calls this with role id 0 and the LoginModel user name on reconnect or a
        /// pending login.
        /// </summary>
        public static void Send_SlectRoleIdx(uint idRole, string cs_name)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 4);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, idRole);
            NetUtils.WriteString(message, cs_name, 64);
            NetUtils.Send(message, 1111);
        }
        public static void Send_SelectRole(uint cs_idRole)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 3);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, cs_idRole);
            NetUtils.Send(message, 1111);
        }
        public static void Send_RoleConnect(uint cs_idRole)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 5);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, cs_idRole);
            NetUtils.Send(message, 1111);
        }
        public static void Send_UnDoDeleteRole(uint cs_idRole)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUShort(message, 6);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, cs_idRole);
            NetUtils.Send(message, 1111);
        }
    }
}
