/*
 * Keeps the login session data (server list, account, platform and SDK fields, user info) and
 * measures network delay from heartbeats. SendHeartbeat and ReceHeartbeat share a send count and a
 * send time: a send records when a run of unanswered heartbeats began, and a reply turns the time
 * since then into a delay in milliseconds. Replies under 2000 ms feed a short queue whose trimmed
 * mean becomes avgDelay. UpdateLoginInfo fills the account fields and picks a platform tag by run
 * mode.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Com.Net;
using Com.SDK;
using UnityEngine;

/// <summary>
/// One server entry as kept in _serverList and returned by GetServerList.
/// </summary>
public class ServerInfo {
	public string serverId;
	public string name;
	public string ip;
	public int port;
	public string bgpIp;
	public int bgpPort;
	public int state;
	public ServerInfo() {}
}

/// <summary>
/// Login model.处理登录类
/// </summary>
public class LoginModel:BaseModel<LoginModel> {
	public bool IsOpenLoginView = false;
	public List<ServerInfo> _serverList = new List<ServerInfo>();
	private string _token = String.Empty;
	private string _serverId;
	private string _signStr;
	private string _timestamp;
	private string _verifyToken;
	public bool isServerLoad;
	public string CloseServerReason = String.Empty;
	public UserInfoData userInfoData;
	public AccountInfo userAccountInfo;
	public GameInfo userGameInfo;
	public string newServerNotice = "新服公告";
	public string maintainServerNotice = "维护公告";
	public bool isQueryMyself;
	public string platform = "4399";
	public bool isCityNameGot;
	public string fromCountry = "未知";
	public string fromProvince = "未知";
	public int todayBestLength;
		
	//发给服务器的延迟  毫秒


	private float lastReceiveTime;
	private float lastSendTime;
	private float lastShowTimeoutTime;
	/// <summary>
	/// Heartbeats sent since the last reply; ReceHeartbeat resets it to zero.
	/// </summary>
	private uint sendCount;
	
	/// <summary>
	/// Latest delay in milliseconds; before any heartbeat it starts as the length of one frame at
	/// Main.TAGET_FRAME.
	/// </summary>
	private uint _delay = (uint)(1000/Main.TAGET_FRAME);
	
	public uint delay {
		get {
			return _delay;
		}
	}
	
	public uint avgDelay { get; protected set; }
	
	public string fnsdkuname;
	public string fnsdkuid;
	public string fnsdkext;

	
	/// <summary>
	/// Recent delays used for avgDelay; ReceHeartbeat keeps at most 7 entries here.
	/// </summary>
	private Queue<uint> delayQueue = new Queue<uint>(10);
	
	public string verifyToken {
		get {
			return _verifyToken;
		}
		set{
			_verifyToken = value;
		}
	}
	
	public string platformAccount { get; set; }
	
	public string token {
		get {
			return _token;
		}
		set {
			_token = value;
		}
	}

	//serverId
	public string serverId {
		get {
			return _serverId;
		}
		set{
			_serverId =value;
		}
	}

	//ServerName
	public string serverName { get; set; }
	
	//pid
	public string pid { get; set; }

	//userName
	public string userName { get; set; }

	//userAccount
	public string userAccount { get; set; }

	//userPW
	public string userAccountPW { get; set; }

	//suid
	public string suid { get; set; }

	//ext
	public string ext { get; set; }
	
	//登陆服务器是否成功
	public bool loginSuc { get; set; }
	
	//是否断线重连等待登录中
	public bool WaitingLogin { get; set; }
	
	//昨日最佳玩家
	public string todayBestName { get; set; }

	/// <summary>
    /// 开始游戏
    /// </summary>
	public void StartGame()
	{
	}

	public void SendHeartbeat(){
		MsgTick.Send_Tick(0, 0, 0);//发送心跳包
		float time = Time.realtimeSinceStartup;
		// While replies are outstanding, the delay becomes the time since the first unanswered
		// send. From the third send on, a notice shows at most once every 10 seconds while the
		// time scale is not zero.
		if(sendCount > 0) {
			_delay = (uint)((Time.realtimeSinceStartup - lastSendTime) * 1000);
			if(Time.timeScale != 0 && sendCount >= 2 && time - lastShowTimeoutTime > 10) {
				NotifyView.Instance.ShowMiddleAutoClose("网络连接不稳定，请检查网络情况",2);
				lastShowTimeoutTime = time;
			}
		}
		else {
			// Only the first send of a run stores lastSendTime, so the later reply is timed from
			// that send.
			lastSendTime = Time.realtimeSinceStartup;
		}
		sendCount++;
	}

	public void ReceHeartbeat() {		
		lastReceiveTime = Time.realtimeSinceStartup;
		// Example: first unanswered send at 10.0 s and reply at 10.25 s gives 250 ms; 2000 ms or
		// more is left out of the average.
		_delay = (uint)((lastReceiveTime - lastSendTime) * 1000);
		sendCount = 0;
		if(delay < 2000) {//超时排除
			// Dequeuing when more than 6 are held, before adding, keeps the queue at 7 entries at
			// most.
			if(delayQueue.Count > 6) {
				delayQueue.Dequeue();
			}
			delayQueue.Enqueue(delay);
			avgDelay = GetAvgDelay();
		}
	}
	
	/// <summary>
	/// Averages the queue without two entries: the one where the lowest value was last found
	/// (maxIndex) and the one where the highest was last found (minIndex). For [100, 300, 200] it
	/// drops 100 and 300 and returns 200. With one entry, or two different ones, nothing is left
	/// and it returns 0.
	/// </summary>
	private uint GetAvgDelay() {
		uint min = 10000;
		uint max = 0;
		uint[] arr = delayQueue.ToArray();
		int maxIndex = 0;
		int minIndex = arr.Length-1;
		for(int i =0; i < arr.Length ; i ++) {
			uint val = arr[i];
			if(val < min) {
				min = val;
				maxIndex = i;
			}
			if(val > max) {
				max = val;
				minIndex = i;
			}
		}
		uint count = 0;
		uint total = 0;
		for(int i =0; i < arr.Length ; i ++) {
			if(i != maxIndex && i != minIndex) {
				total += arr[i];
				count ++;
			}
		}

		if(count <= 0) {
			return 0;
		}

		uint avg = total/count;
		return avg;
	}
	
	/// <summary>
    /// 请求进入游戏
    /// </summary>
	public void ReqEnterGame()
	{
		System.IO.MemoryStream sleKill =  new System.IO.MemoryStream();
	}
	
	//更新登录信息
	public void UpdateLoginInfo() {

		platformAccount = "demo_user_08";
		_timestamp = "1374740944131310";
		_signStr = "dsadasdasd";
		suid = "demouid0008";
		_verifyToken = "dasdasddddd";
		// Run mode 2 maps the SDK's platform id to a tag; other modes take the SDK name for the
		// run mode.
		if(AppStart.RunMode == 2) {
			platform = getPlatformTag(SDKManager.fnPlatformId);
		}
		else {
			platform = SDKConst.getSdkName(AppStart.RunMode);
		}
	}

	public List<ServerInfo> GetServerList(){
		return _serverList;
	}
	
	/// <summary>
	/// Unknown ids are logged with the platform account and verify token, and fall back to the same
	/// tag as id 0.
	/// </summary>
	private string getPlatformTag(int fnpid) {
		switch (fnpid) {
		case 0:
				return "fn";
		case 1:
				return "4399";
		case 5:
				return "uc";
		case 7:
				return "91";
		case 8:
				return "dn";
		case 10:
				return "ledou";
		case 14:
				return "xiaomi";
		case 15:
				return "changwan";
		case 17:
				return "360";
		case 19:
				return "jifeng";
		case 22:
				return "kugou";
		case 24:
				return "wdj";
		case 25:
				return "pps";
		case 26:
				return "huawei";
		case 27:
				return "telecom";
		case 28:
				return "anzhi";
		case 29:
				return "appchina";
		case 36:
				return "kupai";
		case 40:
				return "5gwan";
		case 43:
				return "lenovo";
		case 46:
				return "pptv";
		case 51:
				return "3gbug";
		case 53:
				return "samsung";
		case 56:
				return "37wan";
		case 66:
				return "keke";
		case 68:
				return "vivo";
		case 72:
				return "lewan";
		case 82:
				return "910app";
		case 83:
				return "sogou";
		case 96:
				return "youku";
		case 100:
				return "snail";
		case 102:
				return "49you";
		case 132:
				return "bdydyx";
		case 134:
				return "muzhiwan";
		case 140:
				return "91new";
		case 142:
				return "bdsjzs";
		case 148:
				return "momoaz";
		case 152:
				return "wy";
		case 154:
				return "yyb";
		case 156:
				return "jinli";
		case 160:
				return "sina";
		case 164:
				return "ouwan";
		case 174:
				return "wo";
		case 176:
				return "4399hezi";
		case 178:
				return "diyibo";
		case 192:
				return "migu";
		case 194:
				return "xxguopan";
		case 196:
				return "letv";
		case 198:
				return "3kwan";
		case 200:
				return "meizu";
		case 212:
				return "baofeng";
		case 224:
				return "jiudu";
		case 226:
				return "kuaifa";
		case 234:
				return "u1game";
		case 236:
				return "7659";
		case 242:
				return "tanwan";
		case 248:
				return "baidu3";
		case 250:
				return "changba";
		case 264:
				return "yzz";
		case 266:
				return "baidu4";
		default:
				OutLog.Error(this,"game start:unkown fnpid="+fnpid+",platformAccount="+platformAccount+"ext="+_verifyToken);
				return "fn";
		}
	}
}
