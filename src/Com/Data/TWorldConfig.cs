namespace Com.Data
{
    /// <summary>
    /// 设置表的一行 (World.cfg)
    /// </summary>
    public class TWorldConfig : TBase
    {
        /// <summary>
        /// 1 显示帧率等调试信息
        /// </summary>
        public int isOpenFps;
        /// <summary>
        /// 游戏界面实时排行的行数
        /// </summary>
        public int realTimeRankNum;
        /// <summary>
        /// 滚动公告每秒移动的距离
        /// </summary>
        public float noticeSpeed;
        /// <summary>
        /// 流动公告每条显示的秒数
        /// </summary>
        public float flowMsgTime;
        /// <summary>
        /// 断线重连的秒数
        /// </summary>
        public int netTryConnectTime;
        /// <summary>
        /// 摄像机初始的正交大小
        /// </summary>
        public float cameraDistance;
        /// <summary>
        /// QQ群地址
        /// </summary>
        public string qqUrl;
        /// <summary>
        /// 运行模式, 0 开发模式
        /// </summary>
        public int runMode;
        /// <summary>
        /// 1 调试模式
        /// </summary>
        public int isDebug;
        /// <summary>
        /// 服务器类型 (AppStart.ServerType); 1 时进入比赛不自动打开调试面板, 聊天输入 #open_debug 打开
        /// </summary>
        public int serverType;
        public string serverListUrl;
        public string ipCityUrl;
    }
}
