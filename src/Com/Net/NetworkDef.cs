/*
 * Defines command codes for network messages, grouped in numeric bands. The band from 1000 is the
 * AS range, from 1100 come WS messages, and from 1300 come application messages such as movement,
 * chat, map data and game results. Every value fits in 16 bits, the width of the cmd parameter
 * that NetUtils.Send takes.
 */
using UnityEngine;
using Com.Net;

namespace Com.Net
{
	/// <summary>
	/// 网络消息定义
	/// </summary>
	class NetworkDef
	{
		public const int			MSG_NONE			        = 0;		// 无消息

		/// <summary>
		/// MSG_GENERAL, MSG_BASE and MSG_AS_BEGIN share the value 1000, so a switch over these
		/// codes can hold only one of them as a case label.
		/// </summary>
		public const int			MSG_GENERAL			        = 1000;		// 一般消息

		public const int			MSG_BASE			        = 1000;		// 基础服务
        public const int            MSG_AS_BEGIN                = 1000;      // AS消息
		public const int			MSG_ACCOUNT			        = 1001;		// 帐号
        public const int            MSG_ASS_ACCOUNT             = 1002;     // 帐号+分配服务器
        public const int            MSG_CONNECT_EX              = 1003;     // 连接isid
		public const int			MSG_SERVER			        = 1011;		// 通知分配服务器
        public const int            MSG_QUERYSERVER             = 1012;     // 客户端请求分配服务器
        public const int            MSG_SERVERLIST              = 1013;
        /// <summary>
        /// The *_BEGIN constants mark where a band starts; MSG_WS_BEGIN itself sits just below the
        /// first WS message, MSG_CONNECT at 1101.
        /// </summary>
        public const int            MSG_WS_BEGIN                = 1100;      // WS消息
		public const int			MSG_CONNECT			        = 1101;		// 连线
        public const int            MSG_CONNECT_AS              = 1102;     // 连接分配服务器
        public const int            MSG_PHONEINFO               = 1106;     // 手机信息
		public const int			MSG_ROLE			        = 1111;		// 角色
		public const int			MSG_ROLEINFO		        = 1112;		//角色数据
		public const int			MSG_NEWROLE			        = 1113;		// 新角色
        public const int            MSG_ACCOUNTINFO             = 1114;     // 帐号信息
        public const int            MSG_GAMEINFO                = 1115;     // 游戏信息

        public const int            MSG_QUERY                   = 1120;     // 查询数据
        public const int            MSG_BESTINFO                = 1121;     // 最强玩家
         
        public const int            MSG_FEE                     = 1131;     // 腾讯平台支付需求
        public const int            MSG_GMCMD                   = 1133;     // 命令行

        /// <summary>
        /// Application messages begin at 1301, and the band leaves gaps between groups, for example
        /// from 1313 to 1321 and from 1343 to 1401.
        /// </summary>
        public const int			MSG_APP_BEGIN		        = 1300;		// 业务消息
        public const int            MSG_MOVE                    = 1301;     // 移动指令
        public const int            MSG_MOVE_EX                 = 1302;     // 停止指令
        public const int			MSG_ACTION			        = 1306;		// 动作指令
		public const int			MSG_TICK			        = 1309;		// 心跳
        public const int            MSG_NAME                    = 1311;     // 更改名字
        public const int            MSG_TALK                    = 1312;     // 交谈
        public const int            MSG_NOTIFY                  = 1313;

		public const int			MSG_MAPINFO			        = 1321;		// 地图信息
		public const int			MSG_DATAARRAY		        = 1322;		// 数组数据
        public const int            MSG_USERINFO                = 1330;     // 用户信息
        public const int			MSG_PLAYER			        = 1331;		// 角色数据
        public const int			MSG_MONSTER			        = 1332;		// 怪物数据
        public const int            MSG_ROLEATTRIB              = 1333;     // 角色属性
        public const int            MSG_ID_LIST                 = 1334;
        public const int            MSG_LIGHTPOINTS             = 1335;     // 技能加点

        public const int            MSG_GAMEORDER               = 1341;     // 游戏直接充值
        public const int			MSG_GAMERESULT			    = 1342;		// 游戏结果
        public const int			MSG_GAMERESULTORDER			= 1343;		// 游戏结果,订单号

        public const int            MSG_PLAYERSTATE             = 1401;     // 玩家状态
        
    }
}
