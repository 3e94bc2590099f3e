/*
 * Holds ranking data shared through the RankModel singleton: the rank list, the player's own
 * entry, the selected rank type and sub-type, and the today and all-time best names and weights
 * that BestView shows.
 */
using Com.Net;
using System;
using System.Collections.Generic;

public struct RankData
{
    public UInt64 dbid { get; set; }//角色id
    public string name { get; set; }//名字
    public UInt32 rank { get; set; }//排名
    public Int32 sex { get; set; }//性别
    public Int32 level { get; set; }//等级
    public Int32 location { get; set; }//地位
    public Int32 score { get; set; }//分数
    public Int32 grade { get; set; }//品阶
}
public class RankModel : BaseModel<RankModel>
{
    public List<RankData> listRankVo;//排行榜信息
    public RankData myRankVo;//我的排行榜数据
    public int rankType = 1;//1:全服玩家 2：跨服
    public int secondType = 1;//1：质量 2：战力
    public UInt32 todayBestWeight;
    public UInt32 storyBestWeight;
    public string todayBestPlayer = string.Empty;
    public string storyBestPlayer = string.Empty;
    public RankModel()
    {
        listRankVo = new List<RankData>();
        // A default RankData has rank 0, which RankView shows with its last title and last
        // background.
        myRankVo = new RankData();
    }
}
