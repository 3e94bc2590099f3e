/*
 * Handles the role list reply that ends login. It queries the user's own account and game info and
 * finishes the SDK login. It then reads each role record and sends device info once. On reconnect
 * or a pending login, it sends the role select request. The reconnect and waiting flags are
 * cleared at the end.
 */
using System.IO;
namespace Com.Net
{
    class MsgRoleInfo
    {
        public static void Get_MsgRole(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            uint idAccount = NetUtils.ReadUInt(stream);
            uint num = NetUtils.ReadUShort(stream);
            byte b = NetUtils.ReadUByte(stream);
            byte logType = NetUtils.ReadUByte(stream);
            World.DebugInfo("Get Role Info");
            // Both queries use the id stored by MsgConnectEx. A nonzero id makes the later game
            // info reply count as the user's own.
            MsgQuery.Send_QueryAccountInfo(World.connectExData.idAccount, null);
            MsgQuery.Send_QueryGameInfo(World.connectExData.idAccount, null);
            Com.SDK.SDKManager.SDKLoginFinish(Singleton<LoginModel>.Instance.fnsdkuid);
            Singleton<WaitingView>.Instance.CloseView(0f);
            // The role count byte sizes the array. Each RoleInfoData.Read consumes its own record,
            // so records must be read in order.
            RoleInfoData[] array = new RoleInfoData[(int)b];

            for (int i = 0; i < (int)b; i++)
            {
                RoleInfoData item = new RoleInfoData();
                item.Read(stream);
                array[i] = item;
                // Log type 1 reports every role in this reply to the SDK as created, using server
                // id and name from LoginModel.
                if (logType == 1)
                {
                    // send created role log
                    Com.SDK.SDKManager.SDKCreateRoleLog((item.idRole).ToString(), item.name, Singleton<LoginModel>.Instance.serverId, Singleton<LoginModel>.Instance.serverName);
                }
            }
            if (!World.bPhoneInfoSent)
            {
                World.bPhoneInfoSent = true;
                MsgPhoneInfo.Send_PhoneInfo();
            }
            // Role selection is sent only on reconnect or a pending login. Both flags are then
            // cleared, so the next role list reply will not select again unless a flag is set
            // anew.
            if (World.isReconnect || Singleton<LoginModel>.Instance.WaitingLogin)
            {
                MsgRole.Send_SlectRoleIdx(0u, Singleton<LoginModel>.Instance.userName);
            }
            Singleton<LoginModel>.Instance.WaitingLogin = false;
            World.isReconnect = false;
            switch (num)
            {
                case 1:

                    break;
                case 2:
                    break;
            }
        }
    }
}
