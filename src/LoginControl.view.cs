/*
 * Drives the login connection: it registers the login message readers and listens for socket
 * link-ok, link-fail and reconnect events. World.AccountLoginState selects what NetLinkOk sends:
 * state 0 sends the account login, and state 1 sends the game-server connect and moves on to 2. A
 * reconnect that reaches the account server sets isStepTwoReConnect, so the following game-server
 * link stops the countdown started by NetTryReconnect and reports success. NetLinkFail and
 * LoginAgain lead the player back to the login view.
 */
using UnityEngine;
using Com.Net;
using Com.SDK;

public class LoginControl : BaseControl<LoginControl> {

	/// <summary>
	/// Set when a reconnect reaches the account server and read when the game-server link comes up;
	/// only NetLinkFail clears it.
	/// </summary>
	private bool isStepTwoReConnect;

	private int tryTime;

	/// <summary>
	/// Id of the repeating reconnect countdown timer; NetLinkOk, NetLinkFail and LoginAgain delete
	/// it to stop the countdown.
	/// </summary>
	private uint tryConnectTimerId;

	protected override void NetListener() {
		base.NetListener ();
		NetManager.Instance.AddCmd(1001, MsgAccount.Get_MsgAccount);							//账户登录协议
		NetManager.Instance.AddCmd(1003, MsgConnectEx.Get_MsgConnectEx);						//NAMS登录协议
		NetManager.Instance.AddCmd(1112, MsgRoleInfo.Get_MsgRole);                         	//逻辑服登录协议
		NetManager.Instance.AddCmd(1330, MsgUserInfo.Get_MsgUserInfo);                       	//进入 comp 会得到  这个是在地图的时候会收到
		NetManager.Instance.AddCmd(1306, MsgAction.Get_MsgAction);                             	//行为状态的改变
		NetManager.Instance.AddCmd(1121, MsgBestInfo.Get_MsgBestInfo);						    //在线奖励
		NetManager.Instance.AddCmd(1309, MsgTick.Get_MsgTick);										//心跳
		NetManager.Instance.AddCmd(1114, MsgAccountInfo.Get_MsgAccountInfo);				//登录时账号信息
		NetManager.Instance.AddCmd(1115, MsgGameInfo.Get_MsgGameInfo);							//游戏中角色信息
		NetManager.Instance.AddCmd(1401, MsgPlayerState.Get_MsgPlayerState);				//玩家状态
		NetManager.Instance.AddCmd(1120, MsgQuery.Get_QueryInfo);
		
		NetManager.Instance.AddCmd(11, MsgSocket.Get_MsgSocket);

		EventDispatcher.AddEventListener<bool>(NetEvent.NetLinkOk, NetLinkOk);
		EventDispatcher.AddEventListener<bool>(NetEvent.NetLinkFail, NetLinkFail);
		EventDispatcher.AddEventListener(NetEvent.NetTryReconnect, NetTryReconnect);

	}

	private void NetLinkOk(bool isReconnect) {
		World.DebugInfo("NetLinkOk");
		if(World.AccountLoginState == 0) {
			OutLog.Important("Connect Account Server Ok");
			World.DebugInfo("Send_Account");
			// Run mode 2 sends the account login with the SDK user fields held in LoginModel;
			// other modes send the plain account message.
			if(AppStart.RunMode == 2) {
				MsgAccount.Send_AssAccount(
					LoginModel.Instance.serverName, 
					LoginModel.Instance.fnsdkuname, 
					LoginModel.Instance.fnsdkuid, 
					LoginModel.Instance.fnsdkext
				);
			}
			else {
				MsgAccount.Send_Account();
			}

			if(isReconnect) {
				isStepTwoReConnect = true;
			}

		}
		else if(World.AccountLoginState == 1) {
			OutLog.Important("Connect Game Server Ok");
			World.DebugInfo("Connect Game Server Ok");
			World.AccountLoginState = 2;
			MsgConnect.Send_Connect ( World.connectExData.idAccount, World.connectExData.dwAuthenID, 0, 1 );
			if(isStepTwoReConnect) {
				TimerHeap.DelTimer(tryConnectTimerId);
				World.isReconnect = true; 
				TimerHeap.AddTimer(30,0,
					()=>{
						ReConnectView.Instance.CloseView(0);
						NotifyView.Instance.ShowMiddleAutoClose("重连成功", 2);
					}
				);
			}
		}
	}

	private void NetLinkFail(bool isReconnect) {
		World.AccountLoginState = 0;
		SettingView.Instance.CloseView(0);
		World.DebugInfo("NetLinkFail");
		TimerHeap.DelTimer(tryConnectTimerId);
		// Before the SDK login has been recorded in LoadingView no message is shown, and this
		// return leaves isStepTwoReConnect as it was.
		if(LoadingView.Instance.isLogin == false) {
			return;
		}
		// A failed reconnect while the login view is closed asks the player to return to login;
		// any other failure shows a cannot-connect notice. Both wait on a timer and do nothing if
		// the loading view is open by then.
		if((isReconnect || isStepTwoReConnect) && LoginView.Instance.isOpened == false) {
			TimerHeap.AddTimer(30,0,
			                   ()=>{
				NotifyView.Instance.HideMiddle();
				if(LoadingView.Instance.isOpened == false) {
					ReConnectView.Instance.CloseView(0);
					ConfirmView.Instance.ShowSure("网络已断开，返回登录界面重新进入", ConfirmBtnType.Sure, ()=>{
						LoginAgain();
					});
				}
			}
			);
		}
		else {
			TimerHeap.AddTimer(30,0,
			                   ()=>{
				if(LoadingView.Instance.isOpened == false) {
					WaitingView.Instance.CloseView(0);
					NotifyView.Instance.ShowMiddleAutoClose("无法连接到服务器", 2);
				}
			}
			);
		}
		
		isStepTwoReConnect = false;
	}

	public void LoginAgain() {
		SceneManager.Instance.Reset();
		ViewManager.Reset();
		TimerHeap.DelTimer(tryConnectTimerId);
		LoginView.Instance.OpenView(0);
	}

	private void NetTryReconnect() {
		SettingView.Instance.CloseView(0);
		// A reconnect is tried only after the SDK login, with the login view closed, with a scene
		// loaded, and when not logged out.
		if(World.isLogout) {
			return;
		}
		if(LoadingView.Instance.isLogin == false) {
			return;
		}
		if(LoginView.Instance.isOpened) {
			return;
		}
		if(SceneManager.Instance.IsSceneLoaded == false) {
			return;
		}
		// Example with a configured count of 3: Reconnect gets 3 and the count drops to 2 at once.
		// The ticks show 2 and then 1, and the third tick gives up, sets World.isLogout so later
		// disconnect events return early, and offers the way back to login.
		tryTime = World.cfg.netTryConnectTime;
		World.socket.Reconnect(tryTime);
		TimerHeap.DelTimer(tryConnectTimerId);
		NotifyView.Instance.ShowMiddleDontClose("网络已断开，正在帮您重连中");
        tryTime--;
        SceneManager.Instance.Reset();
		tryConnectTimerId = TimerHeap.AddTimer(2000,1000,
			()=>{				
				if(tryTime <= 0) {
					TimerHeap.DelTimer(tryConnectTimerId);
					World.isLogout = true;
					ReConnectView.Instance.CloseView(0);
                    ConfirmView.Instance.ShowSure("重连失败，返回登录界面重新进入", ConfirmBtnType.Sure, () =>
                    {
                        LoginAgain();
                    });
				}
				else {
					NotifyView.Instance.CloseView();
					ReConnectView.Instance.ShowMiddleDontClose(string.Format("正在尝试重连中...剩余 {0} 秒",tryTime));
                    tryTime--;
				}
			}
		);
	}

}
