using System.IO;

namespace Com.Net
{
    /// <summary>
    /// 角色列表(1112)中的一个角色. 字段顺序: uint idRole, string(64) name.
    /// </summary>
    public class RoleInfoData
    {
        public uint idRole;
        public string name;

        public void Read(MemoryStream stream)
        {
            idRole = NetUtils.ReadUInt(stream);
            name = NetUtils.ReadString(stream, 64);
        }
    }
}
