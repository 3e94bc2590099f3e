namespace Com.Net
{
    /// <summary>
    /// TCP 连接状态
    /// </summary>
    public enum NetStatus
    {
        None,           // 没有连接 (未连过, 主动关闭, 或重连到时放弃)
        Linking,        // 连接中
        LinkOk,         // 已连接
        LinkFail,       // 连接被拒绝/出错, 或已建立的连接断开
        LinkTimeout,    // 连接超时
    }
}
