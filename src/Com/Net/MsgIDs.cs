namespace Com.Net
{
    /// <summary>
    /// 代码中按名字使用的消息号 (其余见 NetworkDef)
    /// </summary>
    public class MsgIDs
    {
        public const int REQUEST_LOGIN_ACCOUNT      = 1001;     // 帐号登录
        public const int REQUEST_LOGIN_SDKACCOUNT   = 1002;     // SDK帐号登录
        public const int MSG_SOCKET                 = 11;       // 关联TCP UDP
        public const int MSG_ECHO                   = 12;       // UDP回显测延迟
    }
}
