/// <summary>
/// 网络事件名 (NetManager 发出, LoginControl 监听).
/// </summary>
public class NetEvent
{
    public static string NetLinkOk = "NetEvent.NetLinkOk";                // 连接成功, 参数 bool: 是否重连
    public static string NetLinkFail = "NetEvent.NetLinkFail";            // 连接失败或断开, 参数 bool: 是否重连
    public static string NetTryReconnect = "NetEvent.NetTryReconnect";    // 比赛中与游戏服断开, 尝试重连
}
