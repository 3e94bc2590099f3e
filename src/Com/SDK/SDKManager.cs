/*
 * Bridges game code to Java methods on the current Android activity and holds public static flags
 * about SDK, login and update state. Most methods return early unless a flag is set: isFNSDKInit
 * for the account, log and helper calls, and isYunvaSDKInit for the voice calls. SDKAutoUpdate,
 * GetPhoneInfo and the device getters skip that check. Past the guard, a method does nothing off
 * Android; on Android it fetches UnityPlayer.currentActivity and calls a Java method by name, with
 * AppStart.RunMode usually choosing which name. Every method returns void and uses Call rather
 * than Call<T>, so nothing the Java side returns is read here.
 */
using UnityEngine;
using Com.SDK;

namespace Com.SDK {
/// <summary>
/// All members are static, so callers use them through the class name and never need an instance of
/// this MonoBehaviour in a scene.
/// </summary>
public class SDKManager : MonoBehaviour {

	/// <summary>
	/// Starts at 100, and no method in this class writes or reads it. Of the bool flags below, each
	/// starting false, this class writes only isLogining (in SDKLogin). isFNSDKInit and
	/// isYunvaSDKInit are only read here, as guards.
	/// </summary>
	public static int batteryPercent = 100;
	/// <summary>
	/// Sdk第一个界面工作完毕
	/// </summary>
	public static bool isCommonLoadingFinish = false;
	
	/// <summary>
	/// SDK登录信息
	/// </summary>
	public static bool isLogining = false;
	/// <summary>
	/// 资源更新完成
	/// </summary>
	public static bool isUpdateFinish = false;
	
	/// <summary>
	/// 用户登录成功
	/// </summary>
	public static bool isLoginComplete = false;
	
	/// <summary>
	/// SDK初始化成功
	/// </summary>
	public static bool isFNSDKInit = false;
	
	/// <summary>
	/// 资源更新失败
	/// </summary>
	public static bool isUpdateFail = false;
	/// <summary>
	/// 无sdcard（更新失败）
	/// </summary>
	public static bool isNoSdcard = false;
	
	/// <summary>
	/// 版本检测失败
	/// </summary>
	public static bool isCheckVersionFail = false;
	
	/// <summary>
	/// 当前SDK平台ID
	/// </summary>
	public static int fnPlatformId = 0;
	//当前平台ID
	public static int fnRawPlatformId;
	//当前SDK平台Tag
	public static string fnPlatformTag = "";
	//当前平台Tag
	public static string fnRawPlatformTag = "";
	/// <summary>
	/// SDK分配给游戏的唯一ID
	/// </summary>
	public static string fnGameId = "";
	
	//分享SDK是否已经初始化
	public static bool isYunvaSDKInit = false;
	/// <summary>
	/// Has no initializer, so it holds 0 until code outside this class assigns it; no method here
	/// reads it.
	/// </summary>
	public static int yunvaId;

	/// <summary>
	/// Sdks login
	/// </summary>
	public static void SDKLogin()
	{
		// The guard runs before the log line, so a call made before init writes nothing to the log
		// and leaves isLogining untouched.
		if(!isFNSDKInit) return;
		
		OutLog.Important("game start:SDKLogin");
		// AndroidJavaClass only works in the Android player, so every bridge call in this class
		// sits behind a platform test like this one.
		if(Application.platform == RuntimePlatform.Android)
		{
			// A new AndroidJavaClass is built and currentActivity is read again on each call;
			// nothing is cached, so the call reaches whichever activity is current at that moment.
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
			AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity"); 
			// A RunMode equal to neither NormalMode nor SdkMode matches no case, so no Java call
			// is made and isLogining stays as it was.
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode: //确保先调用initSDK 然后调用Login。 好去更新loading进度条
				{
					// The flag is raised before the Java call, so it already reads true while
					// Login runs; nothing in this class sets it back to false.
					isLogining = true;
					obj.Call("Login"); 
					break;
				}
				case AppStart.SdkMode: //确保先调用initSDK 然后调用Login。 好去更新loading进度条
				{
					isLogining = true;
					obj.Call("FNSDKLogin"); 
					break;
				}		
			}
		}
	}
	
	/// <summary>
	/// Sdks logout
	/// </summary>
	public static void SDKLogout() 
	{
		if(!isFNSDKInit) return;
		
		OutLog.Important("game start:SDKLogout");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			// NormalMode has no logout call, so only SdkMode reaches FNSDKLogout. Neither path
			// clears isLoginComplete or isLogining.
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					break;		
				case AppStart.SdkMode:  //SDK登出
					obj.Call("FNSDKLogout"); 
					break;		
			}
		}
	}
	
	/// <summary>
	/// SDK登录成功接口回调给后台做登录日志
	/// </summary>
	public static void SDKLoginFinish(string uid)
	{
		if(!isFNSDKInit) return;
		
		// C# string concatenation treats a null uid as empty, so a null uid still produces a log
		// line, just one that ends after "uid=".
		OutLog.Important("game start:SDKLoginFinish uid=" + uid);
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					break;			
				case AppStart.SdkMode:  //接口回调给后台做登录日志
					// Call takes params object[], so uid reaches the Java method as a single
					// String argument.
					obj.Call("LogLoginFinish",uid); 
					break;	
			}
		}
	}
	
	/// <summary>
	/// Auto Update游戏服务器
	/// </summary>
	public static void SDKAutoUpdate()
	{
		// This method has no isFNSDKInit guard, unlike the other FN calls, so the update can start
		// before SDK init succeeds. On Android it still sends nothing if RunMode is neither case.
		OutLog.Important("game start:SDKAutoUpdate");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				// Both modes make a call, each under a different Java name. isUpdateFinish and
				// isUpdateFail are not set here.
				case AppStart.NormalMode:  
					obj.Call("AutoUpdate"); 
					break;
				case AppStart.SdkMode:  
					obj.Call("CheckAndUpdateVersion"); 
					break;		
			}
		}
	}
	
	/// <summary>
	/// 游戏服务器登录日志
	/// </summary>
	/// <param name="roleLevel">角色等级</param>
	/// <param name="roleName">角色名称</param>
	/// <param name="serverId">区服Id</param>
	public static void SDKLoginServerLog(string roleLevel,string roleName,string serverId)
	{
		if(!isFNSDKInit) return;
		
		// All three values go into the log line even in NormalMode, where only serverId is passed
		// on.
		OutLog.Important("game start:SDKLoginServerLog roleLevel=" + roleLevel + ",roleName=" + roleName + ",serverId=" + serverId);
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					// NormalMode passes only serverId. roleLevel and roleName stop at the log line
					// above.
					obj.Call("LoginServerLog",serverId); 			
					break;		
				case AppStart.SdkMode:  
					// A string[] converts to object[] by array covariance, so Call takes this
					// array as its params array and does not wrap it. The Java method gets three
					// separate String arguments in the order level, name, server. Example: ("10",
					// "Hero", "3") arrives as LogSelectServer("10", "Hero", "3").
					string[] strParam = new string[3];
					strParam[0] = roleLevel;
					strParam[1] = roleName;
					strParam[2] = serverId;
					obj.Call("LogSelectServer",strParam);
					break;			
			}
		}
	}
	
	/// <summary>
	/// Sdks switch user
	/// </summary>
	public static void SDKSwitchUser() 
	{
		if(!isFNSDKInit) return;
		
		OutLog.Important("game start:SDKSwitchUser");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				// Both modes make a call, NormalMode to SwitchUser and SdkMode to FNSDKSwitchUser.
				case AppStart.NormalMode:
	                 obj.Call("SwitchUser"); 
					break;		
				case AppStart.SdkMode:  //切换账号
					obj.Call("FNSDKSwitchUser");
					break;		
			}
		}
	}
	
	/// <summary>
	/// Sdks account settings
	/// </summary>
	public static void SDKAccountSet() 
	{
		if(!isFNSDKInit) return;
		
		OutLog.Important("game start:SDKAccountSet");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			// There is no NormalMode case, so in NormalMode the method ends after the activity
			// lookup without calling Java.
			switch(AppStart.RunMode)
			{
				case AppStart.SdkMode:  //账号设置
					obj.Call("FNSDKAccountSet");
					break;	
			}
		}
	}

	/// <summary>
	/// 下载公告后的Log上报
	/// </summary>
	public static void SDKActivityOpenLog()
	{
		if(!isFNSDKInit) return;
		
		OutLog.Important("game start:SDKActivityOpenLog");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			// Only NormalMode makes a call here, the reverse of most methods in this class.
			// SdkMode falls through the switch with nothing sent.
			switch(AppStart.RunMode)
			{
				// Only NormalMode calls Java, and no log line is written before the lookup.
				case AppStart.NormalMode:
					obj.Call("ActivityOpenLog"); 
					break;	
			}
		}
	}

	/// <summary>
	/// 公告手动show之前的Log上报
	/// </summary>
	public static void SDKActivityBeforeLoginLog()
	{
		if(!isFNSDKInit) return;
		
		OutLog.Important("game start:SDKActivityBeforeLoginLog");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					obj.Call("ActivityBeforeLoginLog"); 
					break;
			}
		}
	}
	
	/// <summary>
	/// 创建助手
	/// </summary>
	/// <param name="serverId">区服Id</param>
	public static void SDKCreateAssistant(string serverId)
	{
		if(!isFNSDKInit) return;
		
		// This method writes no log line before reaching Java, unlike SDKLogin or SDKLogout.
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				// serverId is forwarded as the single Java argument, and only in NormalMode.
				case AppStart.NormalMode:
					obj.Call("ShowAssistant", serverId);
					break;			
			}
		}
	}
	
	/// <summary>
	/// 显示助手
	/// </summary>
	public static void SDKShowAssistant()
	{
		if(!isFNSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					break;			
				// The float bar is shown only in SdkMode; the NormalMode case exists but sends
				// nothing.
				case AppStart.SdkMode:
					obj.Call("ShowFloatBar_FN");
					break;			
			}
		}
	}
	
	/// <summary>
	/// 隐藏助手
	/// </summary>
	public static void SDKHideAssistant()
	{
		if(!isFNSDKInit) return;

		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					break;			
				// This is the counterpart of SDKShowAssistant and has the same mode split: only
				// SdkMode calls Java.
				case AppStart.SdkMode:
					obj.Call("HideFloatBar_FN");
					break;			
			}
		}
	}
	
	/// <summary>
	/// 销毁助手
	/// </summary>
	public static void SDKDestroyAssistant()
	{
		if(!isFNSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					break;	
			}
		}
	}
	
	/// <summary>
	/// 角色创建日志
	/// </summary>
	public static void SDKCreateRoleLog(string roleId,string roleName,string serverId,string serverName)
	{
		if(!isFNSDKInit) return;
		
		OutLog.Important("game start:SDKCreateRoleLog roleId=" + roleId + ",roleName=" + roleName + ",serverId=" + serverId + ",serverName=" + serverName);
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					break;	

				case AppStart.SdkMode:  
				    // The four values are packed in the order id, name, server id, server name. As
				    // with SDKLoginServerLog, Call spreads the array into four Java String
				    // arguments.
				    string[] strParam = new string[4];
					strParam[0] = roleId;
					strParam[1] = roleName;
					strParam[2] = serverId;
					strParam[3] = serverName;
					obj.Call("LogCreateRole",strParam); 
					break;	
			}
		}
	}
	
	/// <summary>
	/// 进入游戏日志
	/// </summary>
	public static void SDKEnterGame(string roleId,string roleName,string roleLevel,string serverId,string serverName)
	{
		if(!isFNSDKInit) return;
		
		// The log line carries roleId, roleName and serverId. roleLevel and serverName are passed
		// only to the Java call below.
		OutLog.Important("game start:SDKEnterGame roleId=" + roleId + ",roleName=" + roleName + ",serverId=" + serverId);
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					break;	

				case AppStart.SdkMode:  
				    // Five String arguments are spread in the order id, name, level, server id,
				    // server name. Reordering the entries changes which Java parameter receives
				    // each value.
				    string[] strParam = new string[5];
					strParam[0] = roleId;
					strParam[1] = roleName;
					strParam[2] = roleLevel;
					strParam[3] = serverId;
					strParam[4] = serverName;
					obj.Call("LogEnterGame",strParam); 
					break;	
			}
		}
	}
	
	/// <summary>
	/// In SdkMode this sends roleLevel and serverId to LogRoleLevel as two String arguments, in
	/// that order. No log line is written, unlike SDKLoginServerLog.
	/// </summary>
	public static void SDKRoleLevelLog(string roleLevel,string serverId)
	{
		if(!isFNSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					break;	

				case AppStart.SdkMode:  
				    string[] strParam = new string[2];
					strParam[0] = roleLevel;
					strParam[1] = serverId;
					obj.Call("LogRoleLevel",strParam); 
					break;	
			}
		}
	}
	
	/// <summary>
	/// 打开用户中心
	/// </summary>
	  public static void SDKOpenUserCenter()
	  {
		if(!isFNSDKInit) return;
		
		OutLog.Important("game start:SDKOpenUserCenter");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
				    break;			
				case AppStart.SdkMode:
					// Among the methods here, this is the only SdkMode branch that also depends on
					// fnPlatformId. An id equal to SDKConst.PLATFORM_4399 picks
					// ShowUserCenter_FN_4399, and any other id, including the default 0, picks
					// OpenUserCenter_FN.
					if(fnPlatformId == SDKConst.PLATFORM_4399)
					{
						obj.Call("ShowUserCenter_FN_4399");
					}
					else
					{
						obj.Call("OpenUserCenter_FN");
					}
					break;			
			}
		}
	  }

	/// <summary>
	/// 打开QQ客服
	/// </summary>
	  public static void SDKOpenQQServices()
	  {
		if(!isFNSDKInit) return;
		
		OutLog.Important("game start:SDKOpenQQServices");
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
				    break;			
				case AppStart.SdkMode:
					// Unlike SDKOpenUserCenter, this branch does not test fnPlatformId, so every
					// SdkMode platform reaches ShowQQServices_FN_4399.
					obj.Call("ShowQQServices_FN_4399");
					break;			
			}
		}
	  }

	/// <summary>
	/// 打开平台游戏中心
	/// </summary>
	  public static void SDKOpenGameCenter()
	  {
		if(!isFNSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
				    break;			
				case AppStart.SdkMode:
					// Only SdkMode reaches Java here; NormalMode returns without a call.
					obj.Call("OpenGameCenter_FN");
					break;			
			}
		}
	  }
	
	/// <summary>
	/// 进入游戏官方论坛。
	/// </summary>
	  public static void SDKEnterBbs()
	  {
		if(!isFNSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
				    break;			
				case AppStart.SdkMode:  //进入游戏官方论坛。
					// As with SDKOpenGameCenter, only SdkMode makes a call, and the method writes
					// no log line.
					obj.Call("EnterBBS_FN");
					break;			
			}
		}
	  }
	
	/// <summary>
	/// Pauses the game.
	/// </summary>
	  public static void SDKPauseGame()
	  {
		if(!isFNSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
				    break;			
			}
		}
	  }
	
	/// <summary>
	/// 游戏内打开暂停提示
	/// </summary>
	  public static void SDKOpenPauseTips()
	  {
		if(!isFNSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:  
				    break;
			}
		}
	  }
	
	/// <summary>
	/// 游戏内部的退出游戏回调调用此接口
	/// </summary>
	public static void SDKBeforeQuitGame()
	{
		if(!isFNSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				// Unlike most methods here, both modes make a call, NormalMode to ExitApp and
				// SdkMode to ReleaseSDKAndExitApp. A RunMode matching neither sends nothing.
				case AppStart.NormalMode: 
				    obj.Call("ExitApp"); 
				    break;
				case AppStart.SdkMode:
					obj.Call("ReleaseSDKAndExitApp");
					break;	
			}
		}
	}
	
	/// <summary>
	/// 当前sdk平台支持某项业务调用此接口
	/// </summary>
	public static void isSurportFunc(string type)
	{
		if(!isFNSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					break;
				case AppStart.SdkMode:
					// type is passed as one String argument. The method returns void and uses
					// Call, so no answer about support comes back through it.
					obj.Call("SurportFunc",type);
					break;	
			}
		}
	}
	
	/// <summary>
	/// 游戏内部已有退出游戏框,　游戏确实需要展示平台退出界面调用此接口
	/// </summary>
	public static void showPlatformExitDialog()
	{
		if(!isFNSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.NormalMode:
					break;
				case AppStart.SdkMode:
					// Only SdkMode shows the dialog. NormalMode returns without calling Java.
					obj.Call("ShowExitDialog");
					break;	
			}
		}
	}


	
	/// <summary>
	/// 分享SDK
	/// </summary>
	public static void YunvaSDKLogin(string room)
	{
		// The voice calls are gated by isYunvaSDKInit alone, so they work even while isFNSDKInit
		// is false.
		if(!isYunvaSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android && isYunvaSDKInit)
		{
			// There is no RunMode switch in the voice calls: every mode uses the same Java method
			// name.
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
	
			// room is forwarded unchanged as the single Java argument.
			obj.Call("YunvaSDKLogin",room); 
		}
	}

	/// <summary>
	/// 分享SDK
	/// </summary>
	public static void YunvaSDKLoginout()
	{
		if(!isYunvaSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android && isYunvaSDKInit)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");

			// The Java name here is YunvaSDKLogout, which differs from the C# method name
			// YunvaSDKLoginout.
			obj.Call("YunvaSDKLogout"); 
		}
	}

	/// <summary>
	/// 分享SDK
	/// </summary>
	public static void YunvaSDKOpenMic(string userInfo)
	{
		if(!isYunvaSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android && isYunvaSDKInit)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
	
			// userInfo is passed through as one String argument with no checking or formatting.
			obj.Call("YunvaSDKOpenMic",userInfo); 
		}
	}

	/// <summary>
	/// 分享SDK
	/// </summary>
	public static void YunvaSDKCloseMic()
	{
		if(!isYunvaSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android && isYunvaSDKInit)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");

			// Java methods are found by exact name, so this string must stay spelled exactly as
			// the Java method, YunvaSDKCLoseMic.
			obj.Call("YunvaSDKCLoseMic"); 
		}		
	}

	/// <summary>
	/// 设置语音状态
	/// </summary>
	public static void YunvaSDKPlayerUnSpeech(uint playerId)
	{
		if(!isYunvaSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android && isYunvaSDKInit)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			
			// The uint is turned into a decimal string before the call, so player 42 arrives in
			// Java as "42" rather than as a number.
			obj.Call("PlayerUnSpeech",playerId.ToString());	
		}
	}

	/// <summary>
	/// 设置语音状态
	/// </summary>
	public static void YunvaSDKPlayerCanSpeech(uint playerId)
	{
		if(!isYunvaSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android && isYunvaSDKInit)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			
			// This uses the same conversion as YunvaSDKPlayerUnSpeech; only the Java method name
			// differs, so the pair toggles one player's speech state by name.
			obj.Call("PlayerCanSpeech",playerId.ToString());	
		}
	}

	/// <summary>
	/// RestSpeech
	/// </summary>
	public static void YunvaSDKResetSpeech()
	{
		if(!isYunvaSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android && isYunvaSDKInit)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			
			// No arguments are sent, so the reset applies to whatever speech state the Java side
			// holds.
			obj.Call("ResetSpeech");	
		}
	}

	/// <summary>
	/// GamePause
	/// </summary>
	public static void GamePause(int state)
	{
		if(!isYunvaSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android && isYunvaSDKInit)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			
			// This is gated by isYunvaSDKInit, not isFNSDKInit, and passes state through as an
			// int, unchanged.
			obj.Call("GamePause",state);	
		}
	}

	/// <summary>
	/// EnterVoiceMap
	/// </summary>
	public static void EnterVoiceMap(bool state)
	{
		if(!isYunvaSDKInit) return;
		
		if(Application.platform == RuntimePlatform.Android && isYunvaSDKInit)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        			AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			
			// The bool is sent as an int, so true arrives as 1 and false as 0.
			obj.Call("EnterVoiceMap",state?1:0);	
		}
	}
	
	/// <summary>
	/// 获取机型信息.
	/// </summary>
	public static void GetPhoneInfo()
	{
		// The log line is written on every platform and in every mode, before any of the getters
		// run.
		OutLog.Important("game start:====== getPhoneInfo ======");
		// The eight getters run in this fixed order, and each one only calls Java when on Android
		// in SdkMode. In NormalMode the whole method writes the log line and nothing more.
		getDeviceID();
		getOperator();
		getNetWorkType();
		getWeithAndHeight();
		getOSVersion();
		getOSName();
		getPhoneBrand();
		getPhoneType();
	}
	
	/// <summary>
	/// 获取imei_28
	/// </summary>
	public static void getDeviceID()
	{
		// There is no isFNSDKInit guard in the device getters, so they can run before SDK init.
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.SdkMode:
					// Call is used rather than Call<T>, so any value the Java getDeviceID returns
					// is discarded here.
					obj.Call("getDeviceID");
					break;			
			}
		}
	}
	
	/// <summary>
	/// 获得imsi_29
	/// </summary>
	public static void getOperator()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.SdkMode:
					// This follows the same pattern as getDeviceID: SdkMode only, no argument, and
					// no value read back.
					obj.Call("getOperator");
					break;			
			}
		}
	}
	
	/// <summary>
	/// 获取网络类型 -3
	/// </summary>
	public static void getNetWorkType()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.SdkMode:
					// This getter also works only in SdkMode and discards anything Java returns.
					obj.Call("getNetWorkType");
					break;			
			}
		}
	}
	
	/// <summary>
	/// 获得宽与高 -6\-7
	/// </summary>
	public static void getWeithAndHeight()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.SdkMode:
					// Java lookup is by exact name, so this string must match the Java method as
					// spelled, getWeithAndHeight.
					obj.Call("getWeithAndHeight");
					break;			
			}
		}
	}
	
	/// <summary>
	///  -9
	/// </summary>
	public static void getOSVersion()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.SdkMode:
					// Same shape as the other getters: in NormalMode the switch matches nothing
					// and no call is made.
					obj.Call("getOSVersion");
					break;			
			}
		}
	}
	
	/// <summary>
	///  -10
	/// </summary>
	public static void getOSName()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.SdkMode:
					// This getter runs sixth in GetPhoneInfo, after getOSVersion.
					obj.Call("getOSName");
					break;			
			}
		}
	}
	
	/// <summary>
	///  -11
	/// </summary>
	public static void getPhoneBrand()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.SdkMode:
					// This getter runs seventh in GetPhoneInfo and, like the others, sends no
					// arguments.
					obj.Call("getPhoneBrand");
					break;			
			}
		}
	}
	
	/// <summary>
	///  -12
	/// </summary>
	public static void getPhoneType()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass ajc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 		
        	AndroidJavaObject obj = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			switch(AppStart.RunMode)
			{
				case AppStart.SdkMode:
					// This is the last getter GetPhoneInfo runs. It does nothing outside SdkMode
					// on Android.
					obj.Call("getPhoneType");
					break;			
			}
		}
	}

}

}
