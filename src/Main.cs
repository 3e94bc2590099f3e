/*
 * Boots the client and then drives it every frame. Start publishes the component as World.main.
 * Update waits until AppStart.AssetbundleUpdateOk turns true, runs GameStart once, and from the
 * next frame on ticks timers, views, the scene and socket handling. GameStart builds the UI root
 * and the NetSocket with its NetManager listeners, schedules the heartbeat and starts the first
 * asset load, then sets up modules and the SDK. When that load finishes, FirstLoadFinish fetches
 * location and server list over HTTP, starts platform login and closes the loading view once login
 * and assets are both ready, and LoginInit opens the login view.
 */
using UnityEngine;
using System;
using Com.Net;
using System.IO;
using Com.Unity.Web;
using Com.SDK;
using LitJson;


public class Main : MonoBehaviour
{
    /// <summary>
    /// Only a value above zero makes RegisterSocket send; the initial -1 keeps it from sending.
    /// </summary>
    public int regsock = -1;
    //等待标记
    public bool assetInit = false;
    public static int TAGET_FRAME = 60;
    public bool AssetbundleUpdateComplete = false;  //资源更新是否完毕
    /// <summary>
    /// Id of the pending login timeout from CheckLogin, kept so that a repeat call or
    /// PlatformServerLogin can cancel it with TimerHeap.DelTimer.
    /// </summary>
    uint checkLoginTimeId;
    /// <summary>
    /// Guards the one-time part of LoginInit, since LoginInit itself can run more than once.
    /// </summary>
    bool isLoginInit = false;
    // Use this for initialization
    void Start()
    {
        World.main = this;
    }

    void OnDestroy()
    {
        if (World.socket != null && World.socket.IsConnected())
        {
            World.socket.Close(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Nothing is ticked until the bundle update has finished, so the managers are never
        // updated before GameStart has run.
        if (AssetbundleUpdateComplete)
        {
            TimerHeap.Tick();
            ViewManager.Update();
            SceneManager.Instance.Update();
            NetManager.Instance.HandleSocket();

            if (assetInit)
            {
                CheckQuitClick();
            }
        }
        // The flag is set after the per-frame block above, so GameStart runs alone in this frame
        // and ticking starts on the next one; setting the flag also keeps GameStart from running
        // again.
        if (!AssetbundleUpdateComplete && AppStart.AssetbundleUpdateOk)
        {
            AssetbundleUpdateComplete = true;
            GameStart();

        }

    }

    void GameStart()
    {
        OutLog.Important("game start");
        Application.targetFrameRate = TAGET_FRAME;
        // Running in the Windows editor forces develop mode before InitSDK and FirstLoadFinish
        // read RunMode.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            AppStart.RunMode = AppStart.DEVELOP_MODE;
        }
        // Order matters: InitUIRoot creates World.socket, wires its listeners and starts
        // LoadAsset, so the socket exists before any asset callback or heartbeat.
        InitScript();
        InitUIRoot();
        InitModule();
        InitSDK();
    }

    void InitScript()
    {

        gameObject.AddComponent<FPS>();
        gameObject.AddComponent<OutLog>();
        gameObject.AddComponent<SDKCallback>();
    }

    void InitUIRoot()
    {
        // Keeps this object, and with it the socket owner and UI root, alive across scene loads.
        DontDestroyOnLoad(gameObject);
        gameObject.AddComponent<ShadowGroup>();
        World.parent = gameObject.transform.parent;
        World.driver = gameObject.transform;
        World.bodyFree = UIUtils.Find(gameObject, "body_free").transform;
        World.bodyClone = UIUtils.Find(gameObject, "body_clone").transform;
        World.cameraUI2 = UIUtils.Find(gameObject, "uiroot/camera_ui").GetComponent<Camera>();
        //网络模块
        World.socket = new NetSocket();
        // The listeners are attached right after construction, so status changes and both TCP and
        // UDP data reach NetManager.
        World.socket.SetStatusListener(NetManager.Instance.ReceiveNetStatus);
        World.socket.SetDataListenner(NetManager.Instance.ReceiveNetData);
        World.socket.SetDataListennerUDP(NetManager.Instance.ReceiveNetDataUDP);

        //角色模块
        World.myself = gameObject.AddComponent<Com.Core.MySelf>();
        // SendHeartbeat first runs 2 seconds after this call and then every 2 seconds; the
        // schedule itself is not tied to the connection state.
        InvokeRepeating("SendHeartbeat", 2f, 2f);
        ViewTree.go = UIUtils.Find(gameObject, "uiroot/camera_ui");
        ViewTree.mainui = UIUtils.Find(gameObject, "uiroot/camera_ui/main_ui");
        ViewTree.defaultui = UIUtils.Find(gameObject, "uiroot/camera_ui/default_ui");
        ViewTree.defaultui.SetActive(false);
        NGUITools.RemoveComponent<UpdateView>(ViewTree.defaultui);
        UIUtils.Find(gameObject, "uiroot/camera_ui").SetActive(true);
        UIUtils.Find(gameObject, "uiroot/camera_billboard").SetActive(true);
        UIUtils.Find(gameObject, "uiroot/camera_ui_model").SetActive(true);
        UIUtils.Find(gameObject, "uiroot/camera_ui_model").AddComponent<UIModel>();

        // Only a carrier data connection sets isWifi false; every other state, including no
        // connection, sets it true.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            World.isWifi = false;
        }
        else
        {
            World.isWifi = true;
        }

        // InitModule and InitSDK still run after this call returns; the rest of startup continues
        // in FirstLoadFinish when the first load completes.
        LoadAsset();
    }

    void InitModule()
    {
        SoundManager.Init();
        // Evaluates Instance for LoginControl and FightControl during startup; the returned
        // strings are discarded.
        Singleton<LoginControl>.Instance.ToString();
        Singleton<FightControl>.Instance.ToString();
    }

    void InitSDK()
    {
        // Develop mode also turns on OutLog.reportBug; every mode then requests auto update and
        // phone info.
        switch (AppStart.RunMode)
        {
            case AppStart.DEVELOP_MODE:
                OutLog.Important("game start 21:develop mode");
                OutLog.reportBug = true;
                break;
            case AppStart.FOUR399_MODE:
                OutLog.Important("game start 21:4399 mode");
                SDKManager.SDKActivityOpenLog();
                break;
            case AppStart.MOBILE_MODE:
                OutLog.Important("game start 21:fengniao mode");
                break;
        }
        SDKManager.SDKAutoUpdate();
        SDKManager.GetPhoneInfo();
    }

    void LoadAsset()
    {
        OutLog.Important("game start:LoadAsset");
        AssetManager.Instance.FirstLoad(FirstLoadFinish);
    }

    void FirstLoadFinish(UnityEngine.Object obj)
    {
        OutLog.Important("game start:load asset finish");
        // assetInit also enables CheckQuitClick in Update and is one of the three conditions that
        // checkCloseLoadingView waits for.
        assetInit = true;
        SDKManager.isCommonLoadingFinish = true;
        CheckCity();
        LoadServerList();
        // CheckLogin acts only in mobile mode; in develop mode the block below marks the SDK login
        // complete itself and goes straight to PlatformLoginFinish.
        CheckLogin();
        checkCloseLoadingView();
        if (AppStart.RunMode == AppStart.DEVELOP_MODE)
        {
            SDKManager.isLoginComplete = true;
            Singleton<LoadingView>.Instance.isLogin = true;
            if (Singleton<LoadingView>.Instance.isLogin)
            {
                PlatformLoginFinish();
            }
        }
    }

    public void LoadServerList()
    {
        OutLog.Important("LoadServerList:" + Application.platform);
        string urlServerList = HttpUtils.SERVER_LIST_URLX;
        OutLog.Important("LoadServerList:" + urlServerList);

        StartCoroutine(
        HttpUtils.GetServerList(urlServerList,
        (resp) =>
        {
            JsonData data = JsonMapper.ToObject(resp);
            // A "code" of "1" marks success; the notices turn literal backslash-n pairs from the
            // JSON into real line breaks.
            if (data["code"].ToString() == "1")
            {
                Singleton<LoginModel>.Instance.newServerNotice = data["open_tips"].ToString().Replace("\\n", "\n");
                Singleton<LoginModel>.Instance.maintainServerNotice = data["update_tips"].ToString().Replace("\\n", "\n");
                // The list is replaced, not merged, and isServerLoad and LoadedServerList are
                // reached only when server_list is an array; int.Parse throws if a port or state
                // is not numeric.
                if (data["server_list"].IsArray)
                {
                    Singleton<LoginModel>.Instance._serverList.Clear();

                    for (int i = 0; i < data["server_list"].Count; ++i)
                    {
                        ServerInfo serverInfo = new ServerInfo();
                        serverInfo.serverId = data["server_list"][i]["server_id"].ToString();
                        serverInfo.name = data["server_list"][i]["server_name"].ToString();
                        serverInfo.ip = data["server_list"][i]["ip"].ToString();
                        serverInfo.port = int.Parse(data["server_list"][i]["port"].ToString());
                        serverInfo.bgpIp = data["server_list"][i]["bgp_ip"].ToString();
                        serverInfo.bgpPort = int.Parse(data["server_list"][i]["bgp_port"].ToString());

                        serverInfo.state = int.Parse(data["server_list"][i]["state"].ToString());

                        Singleton<LoginModel>.Instance._serverList.Add(serverInfo);
                    }
                    Singleton<LoginModel>.Instance.isServerLoad = true;
                    Singleton<LoginView>.Instance.LoadedServerList();
                }
            }
            else
            {
                // isServerLoad is set true on both failure paths as well, so it marks the request
                // as finished rather than a list as received.
                Singleton<LoginModel>.Instance.isServerLoad = true;
                OutLog.Error(null, "HttpGetUrl  error: " + data["error"].ToString());
                Singleton<NotifyView>.Instance.ShowMiddleAutoClose("获取服务器列表失败, err:" + data["error"].ToString(), 2);
            }
        },
        (errodCode) =>
        {
            Singleton<LoginModel>.Instance.isServerLoad = true;
            OutLog.Error(null, "HttpGetUrl  err: " + errodCode);
            Singleton<NotifyView>.Instance.ShowMiddleAutoClose("获取服务器列表失败", 2);
        }
        )
             );
    }

    public void CheckCity()
    {
        OutLog.Important("CheckCity:" + Application.platform);
        string urlCityList = HttpUtils.IP_CITY_URLX;
        OutLog.Important("CheckCity:" + urlCityList);

        StartCoroutine(
        HttpUtils.GetServerList(urlCityList,
        (resp) =>
        {
            // isCityNameGot is set on success and on error alike, marking the lookup as done
            // whatever the outcome.
            Singleton<LoginModel>.Instance.isCityNameGot = true;

            string temp = resp;
            // Only the text from the first '{' to the last '}' is parsed, so a wrapper around the
            // JSON object is dropped, e.g. cb({"country":"x"}) parses as {"country":"x"}.
            int start = temp.IndexOf('{');
            int end = temp.LastIndexOf('}');
            temp = temp.Substring(start, end - start + 1);

            JsonData data = JsonMapper.ToObject(temp);

            string country = data["country"].ToString();
            string province = data["province"].ToString();
            // Empty values leave any existing fromCountry and fromProvince untouched.
            if (country != string.Empty)
            {
                Singleton<LoginModel>.Instance.fromCountry = country;
            }
            if (province != string.Empty)
            {
                Singleton<LoginModel>.Instance.fromProvince = province;
            }
        },
        (errodCode) =>
        {
            Singleton<LoginModel>.Instance.isCityNameGot = true;
            OutLog.Error(null, "HttpGetUrl  err: " + errodCode);
        }
        )
             );
    }

    public void CheckLogin()
    {
        if (AppStart.RunMode == AppStart.MOBILE_MODE
            && SDKManager.isCommonLoadingFinish
            && !SDKManager.isLogining)
        {
            SDKManager.SDKLogin();
            SDKManager.isSurportFunc("6");
            SDKManager.isSurportFunc("1");
            SDKManager.isSurportFunc("2");
            SDKManager.isSurportFunc("3");
            SDKManager.isSurportFunc("4");
            SDKManager.isSurportFunc("5");
            SDKManager.isSurportFunc("7");
            SDKManager.isSurportFunc("8");
            // Deleting the old timer first keeps at most one login timeout pending. If the SDK
            // login has not completed when it fires, the player sees a network warning when
            // offline, or otherwise a login error whose button quits the app.
            TimerHeap.DelTimer(checkLoginTimeId);
            checkLoginTimeId = TimerHeap.AddTimer(10000, 0, delegate()
            {
                if (!SDKManager.isLoginComplete)
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        Singleton<ConfirmView>.Instance.ShowSure("网络异常，请检查您的网络设置", ConfirmBtnType.Sure, delegate()
                        {
                        });
                    }
                    else
                    {
                        Singleton<ConfirmView>.Instance.ShowSure("帐号登录异常，请重新登录", ConfirmBtnType.Sure, delegate()
                        {
                            Application.Quit();
                        });
                    }
                }
            });
        }
    }

    public void PlatformServerLogin()
    {
        OutLog.Important("PlatformServerLogin");
        // Cancels the pending login timeout before finishing, so its dialog no longer appears
        // after a server login.
        TimerHeap.DelTimer(checkLoginTimeId);
        PlatformLoginFinish();
    }

    public void PlatformLoginFinish()
    {
        OutLog.Important("game start 28:平台登录完成");
        Singleton<LoadingView>.Instance.isLogin = true;
        checkCloseLoadingView();
        LoginInit();
    }

    void LoginInit()
    {
        // The view reset and the login view run on every call; only the phone setup and audio
        // cleanup below are limited to the first call.
        ViewManager.Reset();
        Singleton<LoginView>.Instance.OpenView(0);
        if (isLoginInit)
        {
            return;
        }
        isLoginInit = true;
        PhoneUtil.GetNetWorkType();
        PhoneUtil.GetIPAddress();
        PhoneUtil.DonotSleep();
        deleteSoundFile();
    }

    void deleteSoundFile()
    {
        // Deletes the files directly inside the audio folder, not its subfolders, then makes sure
        // the folder exists; a failure to create it is logged rather than thrown.
        var folder = Application.persistentDataPath + "/audio";
        if (System.IO.Directory.Exists(folder))
        {
            string[] files = System.IO.Directory.GetFiles(folder);
            foreach (var each in files)
            {
                System.IO.File.Delete(each);
            }
        }
        if (!System.IO.Directory.Exists(folder))
        {
            try
            {
                System.IO.Directory.CreateDirectory(folder);
            }
            catch (Exception e)
            {
                OutLog.Error(this, "create audio fail:" + e);
            }
        }
    }

    void SendHeartbeat()
    {
        NetManager.Instance.SendHeartbeat();
    }

    void RegisterSocket()
    {
        if (regsock > 0)
        {
            MsgSocket.Send_MsgSocket_UDP(regsock);
        }
    }

    public void checkCloseLoadingView()
    {
        OutLog.Info(this, "isLoginComplete=" + SDKManager.isLoginComplete + ",assetInit=" + assetInit + ",isOpened=" + Singleton<LoadingView>.Instance.isOpened + ",isStopLoading=" + Singleton<LoadingView>.Instance.isStopLoading);
        // Called from both FirstLoadFinish and PlatformLoginFinish, so whichever of asset loading
        // and login finishes last is the one that closes the loading view.
        if (SDKManager.isLoginComplete && assetInit && Singleton<LoadingView>.Instance.isOpened)
        {
            //加载最后一个界面后隐藏Loading界面，并自动使本界面进入第一个界面
            Singleton<LoadingView>.Instance.CloseView(0.5f);
        }
    }

    public void CheckQuitClick()
    {
        // Once OutLog.exceptCount passes 100, time is paused and the quit dialog is shown, and the
        // back-key check below is skipped.
        if (OutLog.exceptCount > 100)
        {
            Time.timeScale = 0;
            Singleton<ConfirmView>.Instance.ShowSure("异常有点多，重新登录游戏吧", ConfirmBtnType.Sure, QuitClick);
            return;
        }
        // On Android the back key uses the platform exit dialog in mobile mode when it is
        // supported; otherwise time is paused until ContinueClick sets timeScale back to 1.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (AppStart.RunMode == AppStart.MOBILE_MODE && SDKConst.isSurportPlatformExitDialog)
            {
                SDKManager.showPlatformExitDialog();
            }
            else
            {
                Time.timeScale = 0;
                Singleton<ConfirmView>.Instance.ShowSureCancel("是否要退出游戏？", ConfirmBtnType.Sure, QuitClick, ConfirmBtnType.Cancel, ContinueClick);
            }
        }
        if (Application.platform == RuntimePlatform.WindowsEditor && Input.GetKeyDown(KeyCode.Escape))
        {
        }
    }

    void OnApplicationPause(bool isPause)
    {
        // The pause flag goes to the SDK as 1 or 0 and to the scene manager as a bool.
        SDKManager.GamePause(isPause ? 1 : 0);
        SceneManager.Instance.GamePause(isPause);
    }

    public void QuitClick()
    {
        OutLog.Important("exit game");
        SDKCallback.Instance.QuitGame();
    }

    public void ContinueClick()
    {
        Time.timeScale = 1;
    }

    void OnGUI()
    {
        if (World.isDebug && World.debugInfo != null)
        {
            // With isOpenFps equal to 1, the debug text is drawn from mid-screen height instead of
            // near the top.
            if (World.cfg != null && World.cfg.isOpenFps == 1)
            {
                GUI.Label(new Rect(10, Screen.height * 0.5f, 1200, 1000), World.debugInfo + string.Empty);
            }
            else
            {
                GUI.Label(new Rect(10, 30, 1200, 1000), World.debugInfo + string.Empty);
            }
        }
    }
}
