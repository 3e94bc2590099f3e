namespace Com.Data
{
    /// <summary>
    /// 服务器状态, 与服务器列表里的 state 对应
    /// </summary>
    public static class TServerState
    {
        public const int EServer_Normal = 1;
        public const int EServer_New = 2;
        public const int EServer_Maintain = 3;
    }
}
