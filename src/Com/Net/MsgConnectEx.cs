/*
 * Handles the account server's login reply. It closes the account socket, then either connects to
 * the game server the reply names or handles the failure. On failure it may restart the login, and
 * it seeds a guest account in PlayerPrefs when none is saved.
 */
using UnityEngine;
namespace Com.Net
{
    class MsgConnectEx
    {
        public static void Get_MsgConnectEx(INetData data)
        {
            ConnectExData connectExData = new ConnectExData();
            connectExData.MatchNetData(data);
            // The reply is stored globally before branching; other handlers compare against
            // World.connectExData.idAccount later.
            World.connectExData = connectExData;
            World.socket.Close(false);
            // A nonzero account id means success. On success, szInfo is the game server host and
            // dwPort its port. On failure, szInfo holds the text that gets logged.
            if (connectExData.idAccount > 0u)
            {
                World.DebugInfo("Account Succ");
                World.AccountLoginState = 1;
                OutLog.Important("Start Connect Game Server", false);
                PlayerPrefs.SetString(Singleton<LoginView>.Instance.GetUserAccountKey(), connectExData.szAccount.ToString());
                World.socket.StartConnect(connectExData.szInfo, (int)connectExData.dwPort, true, 5f);
            }
            else
            {
                World.DebugInfo("Account Fail: " + connectExData.szInfo);
                if (connectExData.dwAuthenID == 2u)
                {
                    Singleton<LoginControl>.Instance.LoginAgain();
                    Singleton<LoadingView>.Instance.SdkLoginStats(false);
                }
                // Only when no account name is saved yet does this store "guest" and a random
                // password under the same keys the login view reads.
                if (string.IsNullOrEmpty(PlayerPrefs.GetString(Singleton<LoginView>.Instance.GetUserAccountKey())))
                {
                    Singleton<LoginModel>.Instance.userAccount = "guest";
                    Singleton<LoginModel>.Instance.userAccountPW = MsgAccount.Get_RandomString();
                    PlayerPrefs.SetString(Singleton<LoginView>.Instance.GetUserAccountKey(), Singleton<LoginModel>.Instance.userAccount);
                    PlayerPrefs.SetString(Singleton<LoginView>.Instance.GetUserAccountPWKey(), Singleton<LoginModel>.Instance.userAccountPW);
                }
            }
        }
    }
}
