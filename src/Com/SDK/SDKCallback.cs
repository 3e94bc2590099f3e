/*
 * Receives single-string messages from the SDK and turns them into game state and UI. SDK init and
 * device messages fill SDKManager and PhoneUtil, and every version-check result except a declined
 * forced update ends in AutoUpdateEnd. Login results set LoginModel fields and start the game
 * server login, while pause, resume, battery, voice and process-list messages update their own
 * statics. Messages with several fields are split on '$', and feature-support replies on '='.
 * Several paths end the app through Application.Quit, either directly or from a confirm dialog's
 * button.
 */
using UnityEngine;
using System;
using System.Text;
using System.Diagnostics;
using Com.Net;
using Com.Data;
namespace Com.SDK
{
    public class SDKCallback: MonoBehaviour
    {
        public static SDKCallback Instance;//侦听类的唯一实例
        /// <summary>
        /// Each Awake overwrites Instance, so if there is more than one copy, the last one awakened
        /// wins.
        /// </summary>
        private void Awake()
        {
            Instance = this; 
            }

        public void FnSdkInitSuccess(string msg)
        {
            OutLog.Important("game start:sdk init complete");
            // Expects at least five '$'-separated fields in the order assigned below, and fewer
            // throws IndexOutOfRangeException. isFNSDKInit is set before the first parse, so a
            // non-numeric first field throws FormatException with the flag already true and the
            // other fields unset.
            string[] msgArray = msg.Split('$');
            SDKManager.isFNSDKInit = true;
            SDKManager.fnPlatformId = int.Parse(msgArray[0]);    //渠道ID   
            SDKManager.fnPlatformTag = msgArray[1];              //渠道标识
            PhoneUtil.deviceID = msgArray[2];
            PhoneUtil.phoneBrand = msgArray[3];
            PhoneUtil.phoneType = msgArray[4];

            // Clears the loading view's stop flag and sets the time scale back to 1 so time-driven
            // updates run at normal speed.
            Singleton<LoadingView>.Instance.isStopLoading = false;
            Time.timeScale = 1f;

            World.DebugInfo("SdkInitComplete"+msg);
        }


        public void FnSdkInitFailed(string msg)
        {
            World.DebugInfo("sdk init fail!!!" + msg);
            OutLog.Important("game start:sdk init fail!!!");
        }

        /// <summary>
        /// 退出SDK完成
        /// </summary>
        public void SdkExitComplete(string msg)
        {
            World.DebugInfo("SdkExitComplete" + msg);
            OutLog.Important("game start:sdk exit complete");
            UnityEngine.Application.Quit();
        }

        /// <summary>
        /// sdk:不用进行强制或者更新
        /// </summary>
        /// <param name="msg"></param>
        public void NotNewVersion(string msg)
        {
            OutLog.Important("game start:version is lastest new");
            SDKManager.isUpdateFinish = true;

            // Login starts here only if common loading has already finished and no login is in
            // progress; otherwise only isUpdateFinish is recorded. After SDKLogin, each of the
            // eight FUNC_ codes is queried, and ReceiveFuncSupport's switch uses the same numbers.
            if (SDKManager.isCommonLoadingFinish)
            {
                if (!SDKManager.isLogining)
                {
                    SDKManager.SDKLogin();
                    SDKManager.isSurportFunc(SDKConst.FUNC_showPlatformExitDialog);
                    SDKManager.isSurportFunc(SDKConst.FUNC_hideFloatBar);
                    SDKManager.isSurportFunc(SDKConst.FUNC_logout);
                    SDKManager.isSurportFunc(SDKConst.FUNC_showBBS);
                    SDKManager.isSurportFunc(SDKConst.FUNC_showFloatBar);
                    SDKManager.isSurportFunc(SDKConst.FUNC_showGameCenter);
                    SDKManager.isSurportFunc(SDKConst.FUNC_showUserCenter);
                    SDKManager.isSurportFunc(SDKConst.FUNC_switchUser);
                }
            }

            // Reached whether or not login was started above.
            AutoUpdateEnd();
        }

        /// <summary>
        /// 没有可用的存储卡
        /// </summary>
        /// <param name="msg"></param>
        public void NotSDCard(string msg)
        {
            OutLog.Important("check update:no sdcard");
            SDKManager.isNoSdcard = true;
        }


        /// <summary>
        /// 取消强制更新
        /// </summary>
        /// <param name="msg"></param>
        public void CancelForceUpdate(string msg)
        {
            OutLog.Important("check update:cancel force update");
            // Declining a forced update quits at once, while declining a normal one carries on
            // through AutoUpdateEnd.
            ForceQuitGame();
        }

        //取消更新
        public void CancelNormalUpdate(string msg)
        {
            OutLog.Important("check update:cancel normal update");
            AutoUpdateEnd();
        }

        //检测更新失败
        public void CheckVersionFailure(string msg)
        {
            OutLog.Important("check update:check version failure");
            Singleton<NotifyView>.Instance.ShowFlow("版本检测失败", 1f);
            // The failure is only flagged and shown, and startup still continues through
            // AutoUpdateEnd.
            SDKManager.isCheckVersionFail = true;
            AutoUpdateEnd();
        }

        //联网更新结束
        private void AutoUpdateEnd()
        {
            // Shared end of the update check, reached from NotNewVersion, CancelNormalUpdate and
            // CheckVersionFailure.
            OutLog.Important("AutoUpdateEnd");
            //开始登入前收集数据
            SDKManager.SDKActivityBeforeLoginLog();
        }

        /// <summary>
        /// 网络连接错误
        /// </summary>
        /// <param name="msg"></param>
        public void NetWorkError(string msg)
        {
            OutLog.Important("check update:network error");
            // The dialog's only button quits the game, so this path offers no retry.
            Singleton<ConfirmView>.Instance.ShowSure("网络链接错误", ConfirmBtnType.Sure,ForceQuitGame);
        }

        //联网更新异常
        public void SsjjsyException(string msg)
        {
            OutLog.Important("check update:SsjjsyException:" + msg);
        }
        /// <summary>
        /// 登陆成功
        /// </summary>
        public void LoginComplete(string msg)
        {
            OutLog.Important("game start:login complete");
            SDKManager.isLoginComplete = true;
            // Expects '$'-separated user name, user id and extra data. With fewer than three
            // fields the indexing throws after isLoginComplete is already true.
            string[] msgArray = msg.Split('$');
            Singleton<LoginModel>.Instance.fnsdkuname = msgArray[0];
            Singleton<LoginModel>.Instance.fnsdkuid = msgArray[1];
            Singleton<LoginModel>.Instance.fnsdkext = msgArray[2];
            World.DebugInfo("LoginComplete");
            // Hands over to the game server login once the three LoginModel fields are set.
            World.main.PlatformServerLogin();
        }

        /// <summary>
        /// 登陆失败
        /// </summary>
        public void LoginFailed(string msg)
        {
            OutLog.Important("game start:login LoginFailed=" + msg);
            string[] msgArray = msg.Split('$');
            World.DebugInfo("LoginFailed" + msg);

            // Reports the failure to the loading view after a 500 ms timer rather than during this
            // call; LoginError and LoginCancel take the same path.
            TimerHeap.AddTimer(500, 0, () =>
            {
                Singleton<LoadingView>.Instance.SdkLoginStats(false);
            });
        }

        /// <summary>
        /// 切换账户成功
        /// </summary>
        public void LoginSwitchUserComplete(string msg)
        {
            OutLog.Important("game start:login switch user complete");
            string[] msgArray = msg.Split('$');
            // Leaves any fight before logging the new account in to the game server.
            Singleton<FightModel>.Instance.ReqLeaveFight();
            World.main.PlatformServerLogin();
        }

        /// <summary>
        /// 注销成功
        /// </summary>
        public void LogoutComplete(string msg)
        {
            OutLog.Important("game start:logout complete");
            // Resets login and leaves the fight while the dialog is up, and the dialog's confirm
            // button quits the app.
            Singleton<LoginControl>.Instance.LoginAgain();
            Singleton<ConfirmView>.Instance.ShowSure("账号已注销，请重新登录", ConfirmBtnType.Sure, () =>
            {
                UnityEngine.Application.Quit();
            });
            Singleton<FightModel>.Instance.ReqLeaveFight();
            
        }

		/// <summary>
        /// 未知错误，表示调用登陆接口传入参数错误，请检查是否为空以及字段类型是否正确，也有可能是失败
        /// </summary>
        /// <param name="errmsg"></param>
        public void LoginError(string errmsg)
        {
            World.DebugInfo("LoginError" + errmsg);
            OutLog.Important("LoginError");
            TimerHeap.AddTimer(500, 0, () =>
            {
                Singleton<LoadingView>.Instance.SdkLoginStats(false);
            });
        }

        /// <summary>
        /// 用户取消登陆
        /// </summary>
        public void LoginCancel(string msg)
        {
            World.DebugInfo("LoginCancel" + msg);
            OutLog.Important("LoginCancel");
            TimerHeap.AddTimer(500, 0, () =>
            {
                Singleton<LoadingView>.Instance.SdkLoginStats(false);
            });

        }

        /// <summary>
        /// 登录接口异常
        /// </summary>
        /// <param name="msg"></param>
        public void LoginException(string msg)
        {
            World.DebugInfo("LoginException" + msg);
            OutLog.Important("LoginException");
        }

        /// <summary>
        /// 收到账号中心的返回消息
        /// </summary>
        /// <param name="text"></param>
        public void AccountSetCallBack(string text)
        {
            // Ignores the text and re-queries account and game info for
            // World.connectExData.idAccount.
            MsgQuery.Send_QueryAccountInfo(World.connectExData.idAccount, null);
            MsgQuery.Send_QueryGameInfo(World.connectExData.idAccount, null);
        }

        private void ComputeAddVigourTime()
        {
        }

        /// <summary>
        /// 退出游戏。
        /// </summary>
        public void QuitGame()
        {
            OutLog.Important("Application quit called");
            // Quits directly in the Windows editor or when RunMode is 0; on other platforms the
            // SDK's pre-quit step runs instead of quitting here.
            if (Application.platform == RuntimePlatform.WindowsEditor || AppStart.RunMode == 0)
            {
                UnityEngine.Application.Quit();
            }
            else
            {
                SDKManager.SDKBeforeQuitGame();
            }
        }

        /// <summary>
        /// 强制退出
        /// </summary>
        public void ForceQuitGame()
        {
            OutLog.Important("Application force quit called");
            UnityEngine.Application.Quit();
        }

        /// <summary>
        /// 收到语音信息
        /// </summary>
        public void ReceiveTalkText(string text)
        {
        }

        /// <summary>
        /// 播放完语音信息
        /// </summary>
        public void PlayEndTalk(string text)
        {
        }

        /// <summary>
        /// 语音初始化失败
        /// </summary>
        public void ReceiveSpeechInitError(string text)
        {
        }

        /// <summary>
        /// 是否支持功能
        /// </summary>
        /// <param name="text"></param>
        public void ReceiveFuncSupport(string text)
        {
            OutLog.Important("ReceiveFuncSupport:" + text);
            // Expects "index=flag"; for example, "3=1" sets isSurportShowBBS true. Any flag other
            // than "1" gives false, and an index outside 1 to 8 is ignored. Text without '='
            // throws on texts[1].
            string[] texts = text.Split('=');
            int funcIndex = int.Parse(texts[0]);
            bool isSupport = texts[1] == "1";
            switch (funcIndex)
            {
                case 1:
                    SDKConst.isSurportHideFloatBar = isSupport;
                    break;
                case 2:
                    SDKConst.isSurportLogout = isSupport;
                    break;
                case 3:
                    SDKConst.isSurportShowBBS = isSupport;
                    break;
                case 4:
                    SDKConst.isSurportShowFloatBar = isSupport;
                    break;
                case 5:
                    SDKConst.isSurportShowGameCenter = isSupport;
                    break;
                case 6:
                    SDKConst.isSurportPlatformExitDialog = isSupport;
                    break;
                case 7:
                    SDKConst.isSurportShowUserCenter = isSupport;
                    break;
                case 8:
                    SDKConst.isSurportSwitchUser = isSupport;
                    break;
                default:
                    break;
            }
        }

        //onPause
        public void ReceiveOnPause(string text)
        {
            OutLog.Important("ReceiveOnPause");
            PhoneUtil.isInBackground = true;
            // ReceiveOnResume subtracts this time from the resume time to measure the seconds
            // spent in the background.
            World.pauseTime = Time.realtimeSinceStartup;
        }

        public void ReceiveOnResume(string text)
        {
            PhoneUtil.isInBackground = false;
            
            World.backTime = Time.realtimeSinceStartup;
            // The time spent in the background, in seconds, decides the action. Over 1800 (30 min)
            // closes the socket and logs in again, over 300 (5 min) only fires a reconnect event,
            // and 300 or less does nothing. For example, paused at 100 s and resumed at 700 s
            // gives 600 s, which is a reconnect.
            float stayTime = (World.backTime - World.pauseTime);
            OutLog.Important("ReceiveOnResume:time="+CommonUtils.GetTimeForHMS((int)stayTime));
            if (stayTime > 1800 )
            {
                World.socket.Close();
                Singleton<LoginControl>.Instance.LoginAgain();
            }
            else if (stayTime > 300)
            {
                EventDispatcher.TriggerEvent(NetEvent.NetTryReconnect);
            }
           
        }

        public void DebugInfo(string text)
        {
            World.DebugInfo(text);
        }

        public void Batterychanged(string text)
        {
            // Parses a whole-number percent and clamps it to 0 to 100 before storing it; for
            // example, "-3" becomes 0 and "120" becomes 100. Non-numeric text throws before
            // MainView is updated.
            int batteryPercent = int.Parse(text);
            batteryPercent = Mathf.Max(0, batteryPercent);
            batteryPercent = Mathf.Min(100, batteryPercent);
            SDKManager.batteryPercent = batteryPercent;

            Singleton<MainView>.Instance.UpdateBattery();
        }

        /// <summary>
        /// yunva初始化成功
        /// </summary>
        /// <param name="text"></param>
        public void YVSDkInitSuccess(string text)
        {
            World.DebugInfo("YVSDkInitSuccess");
            SDKManager.isYunvaSDKInit = true;
        }

        /// <summary>
        /// yunva登陆成功
        /// </summary>
        /// <param name="text"></param>
        public void YVSDkLoginSuccess(string text)
        {
            string[] textArray = text.Split('$');
            // Only the first '$' field is used, parsed as an integer id.
            SDKManager.yunvaId = int.Parse(textArray[0]);

            SceneManager.Instance.isYunvaLogin = true;
            // The tip is shown at most once, because the flag is cleared right after showing it.
            if (SceneManager.Instance.isShowYunvaLoginTip)
            {
                Singleton<MainView>.Instance.ShowGameTip("语音初始化完成.");
                SceneManager.Instance.isShowYunvaLoginTip = false;
            }

            World.DebugInfo("YunvaId = " + SDKManager.yunvaId);
        }

        /// <summary>
        /// 麦上语音回调
        /// </summary>
        /// <param name="text"></param>
        public void YVSDkVoiceMicSuc(string text)
        {
            OutLog.Important("YVSDkVoiceMicSuc = " + text);
            int isStart = int.Parse(text);
            // Only the value 1 opens the voice time view, and other numbers are just logged.
            if (isStart == 1) //开始录音回调
            {
                Singleton<VoiceTimeView>.Instance.ShowVoiceTime();
            }
        }

        /// <summary>
        /// 通知客户端按照一定规则程序展示相关的提示信息
        /// </summary>
        /// <returns></returns>
        public void Notify(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                Singleton<NotifyView>.Instance.ShowMiddleAutoClose(text, 2);
            }
        }

        /// <summary>
        /// 麦上语音回调
        /// </summary>
        /// <param name="text"></param>
        public void YVSDkVoiceMicFail(string text)
        {
            OutLog.Important("YVSDkVoiceMicFail = " + text);
        }

        /// <summary>
        /// yunva实时语音播放回调
        /// </summary>
        /// <param name="text"></param>
        public void YVSDkRealTimeVoiceMsgNotify(string text)
        {
            // The text reaches VoiceView only after a scene has loaded, so earlier notifications
            // are dropped.
            if (SceneManager.Instance.IsSceneLoaded)
            {
                Singleton<VoiceView>.Instance.ShowVoiceOwner(text);
            }
        }

        /// <summary>
        /// 语音播放失败
        /// </summary>
        /// <param name="text"></param>
        public void YVSDkVoiceDeviceUnavailable(string text)
        {
            Singleton<NotifyView>.Instance.ShowMiddleAutoClose(text, 2);
        }

        /// <summary>
        /// 退出游戏
        /// </summary>
        /// <param name="text"></param>
        public void ReceiveQuitGame(string text)
        {
            Application.Quit();
        }


        /// <summary>
        /// 返回设备id
        /// </summary>
        /// <param name="str"></param>
        public void ReceiveDeviceID(string str)
        {
            OutLog.Important("game start:ReceiveDeviceID=" + str);
            // Overwrites the device id that FnSdkInitSuccess also sets, so whichever message
            // arrives last wins.
            PhoneUtil.deviceID = str;
        }

        /// <summary>
        /// 返回运营商
        /// </summary>
        /// <param name="str"></param>
        public void ReceiveOperator(string str)
        {
            OutLog.Important("game start:ReceiveOperator=" + str);
            PhoneUtil.mno = str;
        }

        /// <summary>
        /// 返回网络类型
        /// </summary>
        /// <param name="str"></param>
        public void ReceiveNetWorkType(string str)
        {
            OutLog.Important("game start:ReceiveNetWorkType=" + str);
            PhoneUtil.nm = str;
        }

        /// <summary>
        /// 返回屏幕宽度
        /// </summary>
        /// <param name="str"></param>
        public void ReceiveWeithAndHeight(string str)
        {
            OutLog.Important("game start:ReceiveWeithAndHeight=" + str);
            PhoneUtil.screen = str;
        }

        /// <summary>
        /// 返回系统版本
        /// </summary>
        /// <param name="str"></param>
        public void ReceiveOSVersion(string str)
        {
            OutLog.Important("game start:ReceiveOSVersion=" + str);
            PhoneUtil.os_version = str;
        }

        /// <summary>
        /// 返回操作系统名称
        /// </summary>
        /// <param name="str"></param>
        public void ReceiveOSName(string str)
        {
            OutLog.Important("game start:ReceiveOSName=" + str);
            PhoneUtil.os = str;
        }

        /// <summary>
        /// 返回手机品牌
        /// </summary>
        /// <param name="str"></param>
        public void ReceivePhoneBrand(string str)
        {
            OutLog.Important("game start:ReceivePhoneBrand=" + str);
            // Like the device id, this overwrites a value FnSdkInitSuccess also sets, and the
            // later message wins.
            PhoneUtil.phoneBrand = str;
        }

        /// <summary>
        /// 返回手机型号
        /// </summary>
        /// <param name="str"></param>
        public void ReceivePhoneType(string str)
        {
            OutLog.Important("game start:ReceivePhoneType=" + str);
            PhoneUtil.phoneType = str;
        }

        /// <summary>
        /// 接收外挂信息
        /// </summary>
        /// <param name="str"></param>
        public void ReceiveProcessInfo(string str)
        {
            // The raw text is stored before lower-casing. Each line is "flag|package". Scanning
            // stops at the first line containing "splitline", and lines with fewer than two fields
            // or a flag other than "0" are skipped. For example, "0|com.example.app" is checked by
            // TCheatTool, but "1|com.example.app" is not.
            PhoneUtil.processInfo = str;
            bool hasCheatTool = false;
            string cheatToolName = string.Empty;
            // Lower-casing first means the "splitline" marker is matched in any case and
            // TCheatTool only ever receives lower-case package names.
            str = str.ToLower();
            string[] items = str.Split('\n');
            string[] package;
            string packageName;
            TCheatTool t;
            StringBuilder cheak = new StringBuilder();
            foreach (string item in items)
            {
                if (item.IndexOf("splitline") > -1)
                    break;
                package = item.Split('|');
                if (package == null || package.Length < 2)
                    continue;
                if (package[0] != "0")
                    continue;
                packageName = package[1];
                t = TCheatTool.CheckIsCheatTool(packageName);
                if (t != null)
                {
                    hasCheatTool = true;
                    cheak.AppendFormat("{0}（{1}）\n", t.name, item);
                }
            }

            if (hasCheatTool)
            {
                int openCheakCount = 0;
                // A per-account counter is kept in PlayerPrefs under "OpenCheakCount=" plus the
                // platform account. An empty or absent value starts at 0, so the first detection
                // stores "1". A stored value that is not a number makes int.Parse throw.
                string cheakKey = string.Format("OpenCheakCount={0}", Singleton<LoginModel>.Instance.platformAccount);
                string countStr = PlayerPrefs.GetString(cheakKey);
                if (countStr != null && !countStr.Equals(string.Empty))
                {
                    openCheakCount = int.Parse(countStr);
                }
                openCheakCount++;
                PlayerPrefs.SetString(cheakKey, openCheakCount.ToString());
                UnityEngine.Debug.LogError("检测到玩家开启作弊软件（累计" + openCheakCount + "次）：\n" + cheak.ToString());

                string message = "检测到作弊软件运行，您的账号已被列入黑名单，请卸载相关软件后再重新登录";
                
                // The game keeps running until the player confirms this dialog, which then
                // force-quits.
                Singleton<ConfirmView>.Instance.ShowSure(message, ConfirmBtnType.Sure, () =>
                {
                    ForceQuitGame();
                });
            }
        }
    }
}
