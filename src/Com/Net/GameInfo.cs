namespace Com.Net
{
    /// <summary>
    /// 游戏信息(1115), 由 MsgGameInfo 读取. 字段顺序: byte ucAvatar, byte 补位, ushort usLevel,
    /// uint dwExp, uint dwLevexp, uint dwGameTimes, uint dwWinTimes, uint dwMaxWeight (x100),
    /// uint dwKillTimes, uint dwEatTimes, string(255) strAvatarURL.
    /// </summary>
    public class GameInfo
    {
        public byte ucAvatar;
        public ushort usLevel;
        public uint dwExp;
        public uint dwLevexp;
        public uint dwGameTimes;
        public uint dwWinTimes;
        public uint dwMaxWeight;
        public uint dwKillTimes;
        public uint dwEatTimes;
        public string strAvatarURL;
    }
}
