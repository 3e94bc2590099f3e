/*
 * Drives the login screen: it fills up to three server buttons from the login model's server list,
 * restores the saved name, server and account from PlayerPrefs, and connects to the chosen server
 * or sends the role-select request. When the view opens, HanderAfterOpenView refreshes the list
 * before LoadSetting, because LoadSetting looks up the saved server id in that list to set
 * selectServerIndex. The label, selectServerInfo and ReconnectServer all read that index
 * afterwards. The server buttons, Login and SelectServerHandle go through ReconnectServer, which a
 * 200 ms timer guards against repeated calls. LoadedServerList reruns the open handler once a
 * server list has been loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Com.Data;
using Com.Net;
using Com.SDK;


public class LoginView : BaseView<LoginView> {

	/// <summary>
	/// Matches the three server buttons in serverBtnList, so InitServerList never shows more than
	/// three entries.
	/// </summary>
	public const int MAX_SERVER = 3;

	GameObject goServerList;
	GameObject goLogin;
	Button btnStart;
	Button btnDefaultServer;
	Button btnServer1;
	Button btnServer2;
	Button btnServer3;
	//登录界面随机名字按钮
	Button btnNameRefresh;

	Button btnServerList;
	Button btnServices;
    Button btnSwitchUser;
    Button btnSet;
	Button btnRank;
	Button btnQQ;

	/// <summary>
	/// Holds btnServer1..3 in index order, so index i here is the button for serverList[i].
	/// </summary>
	List<Button> serverBtnList = new List<Button>();
	
	
	UILabel lblName;
	UIInput inputName;
	
	UILabel lblVersion;
	UILabel lblAccount;
    UILabel lbllevel;

	UISprite headIcon;
	Button headBtn;

    /// <summary>
    /// Position in serverList of the chosen server. LoadSetting resets it to 0, and
    /// SelectServerHandle changes it.
    /// </summary>
    int selectServerIndex;

	List<ServerInfo> serverList = new List<ServerInfo>();

    public ServerInfo selectServerInfo = null;
    public override string prefabName
    {
        get
        {
            return "LoginView";
        }
    }

    public override ViewLayer layerType
    {
        get
        {
            return ViewLayer.UI2;
        }
    }

    public override ViewType viewType
    {
        get
        {
            return ViewType.NormalView;
        }
    }

    public override bool isFullUI
    {
        get
        {
            return true;
        }
    }

    protected override void Init()
    {
        //用户名输入界面
        goLogin = FindTransform("Login").gameObject;

        //服务器列表界面
        goServerList = FindTransform("ServerList").gameObject;
        // Hidden at start. ClickBtnDefaultServer toggles it, and only does so when there is more
        // than one server.
        goServerList.SetActive(false);


        btnStart = FindComponent<Button>("btnStart"); btnStart.onClick += ClickBtnStart;
        btnServer1 = FindComponent<Button>("btnServer1");
        btnServer2 = FindComponent<Button>("btnServer2");
        btnServer3 = FindComponent<Button>("btnServer3"); 
        serverBtnList.Add(btnServer1);
        serverBtnList.Add(btnServer2);
        serverBtnList.Add(btnServer3);

        btnDefaultServer = FindComponent<Button>("btnDefaultServer");
        btnNameRefresh = FindComponent<Button>("btnRefresh");
        // The server-list button and btnDefaultServer share the same toggle handler.
        btnServerList = FindComponent<Button>("btnServerList"); btnServerList.onClick += ClickBtnDefaultServer;
        btnServices = FindComponent<Button>("btnServices"); 
        btnSet = FindComponent<Button>("btnSet");
        btnRank = FindComponent<Button>("btnRank");
        btnQQ = FindComponent<Button>("btnQQ");
        btnSwitchUser = FindComponent<Button>("btnSwitchUser");

        // Visible only where the SDK reports support for switching user.
        btnSwitchUser.SetActive(SDKConst.isSurportSwitchUser);

        // The services button is shown only for one particular raw platform id.
        btnServices.SetActive(SDKManager.fnRawPlatformId == SDKConst.PLATFORM_4399);

        btnServices.onClick += ClickBtnServices;
        btnSet.onClick += ClickBtnSet;
		btnRank.onClick += ClickBtnRank;
		btnQQ.onClick += ClickBtnQQ;
        btnSwitchUser.onClick += ClickBtnSwitchUser;

        btnServer1.onClick += ClickBtnServer1;
        btnServer2.onClick += ClickBtnServer2;
        btnServer3.onClick += ClickBtnServer3;
        btnDefaultServer.onClick += ClickBtnDefaultServer;
        btnNameRefresh.onClick += ClickBtnnameRefresh;

        lblName = FindComponent<UILabel>("lblName");
        inputName = FindComponent<UIInput>("inputName");

        lblVersion = FindComponent<UILabel>("lblVersion");
        lblVersion.text = "";
        lblAccount = FindComponent<UILabel>("lblAccount");
        lblAccount.text = "";
        lbllevel = FindComponent<UILabel>("lblLevel");
        lbllevel.text = "";

        headIcon = FindComponent<UISprite>("headIcon");
        // Fallback avatar sprite until UpdateUserBaseInfo sets one from account data.
        headIcon.spriteName = "5";
        headBtn = FindComponent<Button>("headContainer"); headBtn.onClick += ClickBtnHead;
        // Returns at once unless both isOpened and isInited are already true.
        InitServerList();

        UpdateUserBaseInfo();       
    }

    /// <summary>
    /// Reruns the whole open sequence with the new list, but only while the view is both open and
    /// initialised.
    /// </summary>
    public void LoadedServerList()
    {
        if (!isOpened)
            return;
        if (!isInited)
            return;
        HanderAfterOpenView();
    }

    public void QuickLogin()
    {
        this.Login();
    }

    /// <summary>
    /// Shows the first MAX_SERVER servers and hides the rest. With two servers, buttons 0 and 1 get
    /// their names, button 2 is hidden with an empty label, and the list button is shown because
    /// the count is above one.
    /// </summary>
    public void InitServerList()
    {
        if (!isOpened)
            return;
        if (!isInited)
            return;

        serverList = LoginModel.Instance.GetServerList();
        btnServerList.SetActive(serverList.Count > 1);

        for (int i = 0; i < MAX_SERVER; i++)
        {
            if (serverList.Count > i)
            {
                serverBtnList[i].gameObject.SetActive(true);
                serverBtnList[i].label.text = serverList[i].name;
            }
            else
            {
                serverBtnList[i].gameObject.SetActive(false);
                serverBtnList[i].label.text = "";
            }
        }

        //加载服务器推荐列表，若无则重新加载
        if (serverList.Count == 0)
            World.main.LoadServerList();
    }	


    /// <summary>
    /// Either info object may still be null while queries are pending, so each block is filled only
    /// when its data exists.
    /// </summary>
    public void UpdateUserBaseInfo()
    {
        if (!isInited)
            return;
        if (LoginModel.Instance.userAccountInfo != null)
        {
            lblAccount.text = LoginModel.Instance.userAccountInfo.strUserName;
            // Clamps the avatar id to at least 1, so an avatar value of 0 maps to sprite "1".
            headIcon.spriteName = Mathf.Max(1, (int)LoginModel.Instance.userAccountInfo.ucAvatar).ToString();
        }
        if (LoginModel.Instance.userGameInfo != null)
        {
            lbllevel.text = "等级：" + LoginModel.Instance.userGameInfo.usLevel;
        }
    }

    protected override void HanderAfterOpenView()
    {
		base.HanderAfterOpenView();
        // Clears any login wait flag that Login may have set earlier.
        LoginModel.Instance.WaitingLogin = false;
        // Must run before LoadSetting, which matches the saved server id against serverList.
        InitServerList();

        LoadSetting();

        //声音
        SDKManager.EnterVoiceMap(false);

        // Requests account and game info only when none is cached and connection data exists.
        // UpdateUserBaseInfo presents that data.
        if (LoginModel.Instance.userAccountInfo == null && World.connectExData != null)
        {
            MsgQuery.Send_QueryAccountInfo(World.connectExData.idAccount, null);
            MsgQuery.Send_QueryGameInfo(World.connectExData.idAccount, null);
        }

        // Guards against an empty list or a null entry, leaving the default-server label blank in
        // either case.
        if (serverList.Count > selectServerIndex && serverList[selectServerIndex] != null)
        {
            btnDefaultServer.label.text = serverList[selectServerIndex].name;
        }
        else
        {
            btnDefaultServer.label.text = "";
        }

		SoundManager.PlayMusic (0);
        goLogin.SetActive(true);

        if (selectServerIndex < serverList.Count)
            selectServerInfo = serverList[selectServerIndex];
        else
            selectServerInfo = null;
        // Reconnects automatically when the socket is down, or is up but AccountLoginState is
        // below 2, and the chosen server is in the normal state. Otherwise the waiting view covers
        // the screen until both the server list and the city name are loaded.
        if ((!World.socket.IsConnected() || (World.socket.IsConnected() && World.AccountLoginState < 2))
            && selectServerInfo != null && selectServerInfo.state == Com.Data.TServerState.EServer_Normal)
        {
            this.ReconnectServer();
        }
        else if (!LoginModel.Instance.isServerLoad || !LoginModel.Instance.isCityNameGot)
        {
            WaitingView.Instance.OpenView();
        }
    }
	
    //initParms and readFromCfg
    void LoadSetting ()
    {
        // A missing or empty saved name is replaced with a random name.
        string userName = PlayerPrefs.GetString(GetUserNameKey());
        if (string.IsNullOrEmpty(userName))
            inputName.value = Com.Data.TRandomName.GetRandomName();
        else
            inputName.value = PlayerPrefs.GetString(GetUserNameKey());
        LoginModel.Instance.userName = inputName.value;

        #region 选择的服务器ID,IP PORT检查一遍是否没问题
        // Defaults to the first server when the saved id is missing or no longer in the list.
        selectServerIndex = 0;
        string spId = PlayerPrefs.GetString(GetServerKey());
        for (int i = 0; i < serverList.Count; i++)
        {
            if (serverList[i].serverId == spId)
            {
                selectServerIndex = i;
                break;
            } 
        }
        #endregion

        LoginModel.Instance.userAccount = PlayerPrefs.GetString(GetUserAccountKey());
        LoginModel.Instance.userAccountPW = PlayerPrefs.GetString(GetUserAccountPWKey());    

        // If either stored credential is missing, both are replaced by a guest account with a
        // random password, and the pair is saved at once so later runs reuse it.
        if (string.IsNullOrEmpty(LoginModel.Instance.userAccount) ||
			string.IsNullOrEmpty(LoginModel.Instance.userAccountPW))
        {
			LoginModel.Instance.userAccount = "guest";
            LoginModel.Instance.userAccountPW = MsgAccount.Get_RandomString();

            PlayerPrefs.SetString(GetUserAccountKey(), LoginModel.Instance.userAccount);
            PlayerPrefs.SetString(GetUserAccountPWKey(), LoginModel.Instance.userAccountPW);
        }

        // In local run mode the typed name also serves as the platform account.
        if (AppStart.RunMode == (int)RunModeType.Local)
        {
            LoginModel.Instance.platformAccount = inputName.value;
        }
    }

    /// <summary>
    /// Writes the server entries only when the list is non-empty, because otherwise there is no
    /// entry at selectServerIndex to save.
    /// </summary>
    void SaveSetting ()
    {
        PlayerPrefs.SetString(GetUserNameKey(), inputName.value);

        if (serverList.Count > 0)
        {
            PlayerPrefs.SetString(GetServerKey(), serverList[selectServerIndex].serverId);
            PlayerPrefs.SetString(GetServerIP(), serverList[selectServerIndex].ip);
            PlayerPrefs.SetInt(GetServerPort(), serverList[selectServerIndex].port);
        }
    }

    /// <summary>
    /// Every PlayerPrefs key is prefixed with Application.dataPath, so installs at different data
    /// paths keep separate settings.
    /// </summary>
    string GetUserNameKey()
    {
        return Application.dataPath + ":UserName";
    }

    public string GetUserID()
    {
        return Application.dataPath + ":UserID";
    }

    public string GetUserAccountKey()
    {
        return Application.dataPath + ":Account";
    }
    public string GetUserAccountPWKey()
    {
        return Application.dataPath + ":AccountPW";
    }

    string GetServerKey()
    {
        return Application.dataPath + ":ServerId";
    }
    string GetServerIP()
    {
        return Application.dataPath + ":IP";
    }
    string GetServerPort()
    {
        return Application.dataPath + ":Port";
    }

    #region button handler
    void ClickBtnStart(GameObject obj)
    {
        Login();
    }

    void ClickBtnServices(GameObject go)
    {
        SDKManager.SDKOpenQQServices();
    }

    void ClickBtnSet(GameObject go)
    {
        SettingView.Instance.OpenView();
    }

	void ClickBtnRank(GameObject go)
    {
		BestView.Instance.OpenView();
	}

	void ClickBtnQQ(GameObject go)
    {
		QQView.Instance.OpenView();
	}

    void ClickBtnHead(GameObject go)
    {
        if (World.connectExData == null)
        {
            return;
        }
        UserInfoView.Instance.ShowPlayerInfo(World.connectExData.idAccount, null); 
    }

    void ClickBtnSwitchUser(GameObject go)
    {
        SDKManager.SDKAccountSet();
    }

	/// <summary>
	/// Validation comes first: a blank name, a missing server, or a new or maintenance server each
	/// stop the login. The last three also reload the server list.
	/// </summary>
	void Login()
    {
        if (string.IsNullOrEmpty(lblName.text))
        {
            NotifyView.Instance.ShowMiddleAutoClose("请输入角色名");
            return;
        }
        // An empty list yields null, which leads to the update-server notice and a reload.
        selectServerInfo = serverList.Count > 0 ? serverList[selectServerIndex] : null;
        if (selectServerInfo == null)
        {
            NotifyView.Instance.ShowMiddleAutoClose("更新服务器信息");
            World.main.LoadServerList();
            return;
        }
        if (selectServerInfo.state == TServerState.EServer_New)
        {
            ConfirmView.Instance.ShowSure(LoginModel.Instance.newServerNotice, ConfirmBtnType.Sure);
            World.main.LoadServerList();
            return;
        }
        if (selectServerInfo.state == TServerState.EServer_Maintain)
        {
            ConfirmView.Instance.ShowSure(LoginModel.Instance.maintainServerNotice, ConfirmBtnType.Sure);
            World.main.LoadServerList();
            return;
        }
        //登录
        LoginModel.Instance.WaitingLogin = true;
        // With no link, or after a failed or timed-out link, the client reconnects. While linking
        // it only shows a notice. Any other status counts as ready: settings are saved and role
        // index 0 is requested with the chosen name.
        switch(NetManager.Instance.status)
        {
            case NetStatus.None:
            case NetStatus.LinkFail:
            case NetStatus.LinkTimeout:
                this.ReconnectServer();
                break;
            case NetStatus.Linking:
			    NotifyView.Instance.ShowMiddleAutoClose("正在连接服务器中，请稍后");
    	        break;
            default:
                SaveSetting();
                LoginModel.Instance.userName = lblName.text;

                SDKManager.SDKLoginServerLog("1", LoginModel.Instance.fnsdkuname, LoginModel.Instance.serverId);

		        WaitingView.Instance.OpenView();
                MsgRole.Send_SlectRoleIdx(0,LoginModel.Instance.userName);
            break;
        }  
    }

    /// <summary>
    /// Does nothing with one or zero servers, since there is no choice to show.
    /// </summary>
    void ClickBtnDefaultServer(GameObject obj)
    {
        if (serverList.Count <= 1)
            return;
        goServerList.SetActive(!goServerList.activeInHierarchy);
    }
    void ClickBtnnameRefresh(GameObject obj)
    {
        string randName = Com.Data.TRandomName.GetRandomName();
        if (!string.IsNullOrEmpty(randName))
        {
            inputName.value = randName;
        }
    }

    void ClickBtnServer1(GameObject go)
    {
        // Passing null toggles the list panel closed, since it is open when these buttons are
        // clicked, before the selection is applied.
        ClickBtnDefaultServer(null);
        SelectServerHandle(0);
    }
    void ClickBtnServer2(GameObject go)
    {
        ClickBtnDefaultServer(null);
        SelectServerHandle(1);
    }
    void ClickBtnServer3(GameObject go)
    {
        ClickBtnDefaultServer(null);
        SelectServerHandle(2);
    }
    #endregion

    /// <summary>
    /// Indexes beyond the loaded list are ignored. For example, clicking button 3 with two servers
    /// changes nothing.
    /// </summary>
    public void SelectServerHandle(int serverIndex)
    {
        if (serverIndex >= serverList.Count)
            return;
        selectServerIndex = serverIndex;
        selectServerInfo = serverList[selectServerIndex];
        FightModel.Instance.isLeaveFight = false;
        btnDefaultServer.label.text = serverList[serverIndex].name;
        ReconnectServer();
    }

    /// <summary>
    /// Zero means no debounce timer is pending. A non-zero value blocks further reconnects until
    /// the 200 ms timer resets it.
    /// </summary>
    private uint reconnectServerTimeId = 0;
    void ReconnectServer()
    {
        if (reconnectServerTimeId > 0)
            return;
        reconnectServerTimeId = TimerHeap.AddTimer(200, 0, delegate {
            // reconnect server 200ms
            reconnectServerTimeId = 0;
        });

        selectServerInfo = serverList[selectServerIndex];
        if (selectServerInfo == null)
        {
            NotifyView.Instance.ShowMiddleAutoClose("无服务器信息");
            return;
        }

        WaitingView.Instance.OpenView();

        // Resets the login state and closes the old socket before connecting, so the connection
        // starts again from state 0.
        World.AccountLoginState = 0;
        World.socket.Close();

        // Records the chosen server in the login model, where Login later reads serverId for its
        // log call.
        LoginModel.Instance.serverId = selectServerInfo.serverId;
        LoginModel.Instance.serverName = selectServerInfo.name;

        World.DebugInfo("ConnectServer IP = " + selectServerInfo.ip + " Port = " + selectServerInfo.port);

        World.socket.StartConnect(selectServerInfo.ip, selectServerInfo.port);
    }

    /// <summary>
    /// Fills the name box, using a random name when the given one is null or empty.
    /// </summary>
    public void UpdateUserName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            inputName.value = Com.Data.TRandomName.GetRandomName();
        }
        else
        {
            inputName.value = name;
        }
    }
}
