/*
 * Profile window with three panels: player info, an edit panel for one's own profile, and game
 * statistics. Tab buttons switch between them through panelIndex and showChangeInfoPanel.
 * ShowPlayerInfo opens the view and queries the account through MsgQuery, and the public Update
 * methods then copy the returned values into labels, inputs and toggles. Avatar, gender and age
 * changes are sent and applied to LoginModel and the screen at once. Name and sign changes first
 * check for a real difference, and a name change also needs a confirm dialog.
 */
using System.Collections.Generic;
using System;
using Com.Net;
using UnityEngine;

/// <summary>
/// 用户个人信息界面
/// </summary>
public class UserInfoView : BaseView<UserInfoView>
{
    #region 是否是自己
    /// <summary>
    /// True only when the displayed account is the logged-in one; it decides whether queries go by
    /// id or by name and whether the edit panel can open.
    /// </summary>
    private bool isMyself = false;
    private uint idAccount;
    private string accountName;
    #endregion

    #region 顶部按钮
    private UIButton btnClose;
    private Button btnPlayerInfo;
    private Button btnGameInfo;
    private Button btnRecordInfo;
    private Button btnMessageInfo;
    #endregion

    #region Panel
    private GameObject playerInfoPanel;
    private GameObject changeInfoPanel;
    private GameObject gameInfoPanel;
    /// <summary>
    /// Whether the edit panel replaces the player info panel; it only matters while panelIndex is
    /// 0.
    /// </summary>
    private bool showChangeInfoPanel = false;
    /// <summary>
    /// Selected tab: 0 is player info and 1 is game info; the other tabs only show a toast and
    /// never change it.
    /// </summary>
    private int panelIndex = 0;
    #endregion

    #region 玩家信息界面
    private UILabel lblUserName;
    private UISprite headIcon;
    private Button headBtn;
    private UILabel lblConcern;
    private UILabel lblFans;
    private UILabel lblMessage;
    private Button messageInputBtn;

    private UISprite gender;
    private UISprite genderBg;

    private UILabel lblAge;
    private UILabel lblAddress;
    private Button btnLiked;
    private UILabel lblLiked;
    private Button btnConcern;
    private GameObject concernFlagGo;

    private Button btnJoinGame;
    private Button btnBlackList;
    private Button btnMore;
    #endregion

    #region 修改玩家信息界面
    private UISprite headIcon3;

    private UILabel lblOldName;
    private UIInput inputNewName;
    private Button saveNameBtn;

    private UILabel lblOldAge;
    private UIInput inputNewAge;
    private UIToggle checkMale;
    private UIToggle checkFemale;
    private Button checkMaleBtn;
    private Button checkFemaleBtn;

    private UILabel lblOldSign;
    private UIInput inputNewSign;
    private Button saveSignBtn;
    private Button headAddBtn;
    private Button backBtn;
    /// <summary>
    /// Horizontal spacing between the cloned avatar choices.
    /// </summary>
    private int HEAD_WIDTH = 70;
    /// <summary>
    /// Init fills this with exactly five items; UpdateUserAvater indexes 0 to 4 and relies on that
    /// count.
    /// </summary>
    private List<UserHeadItem> headList = new List<UserHeadItem>();
    #endregion

    #region 游戏信息界面
    private UISprite headIcon2;

    private UILabel lblLevel;
    private UILabel lblExp;
    private UILabel lblGameTimes;
    private UILabel lblWinTimes;
    private UILabel lblMaxWeight;
    private UILabel lblKillTimes;
    private UILabel lblEatTimes;
    #endregion

    public override string prefabName
    {
        get
        {
            return "UserInfoView";
        }
    }

    public override bool isFullUI
    {
        get
        {
            return false;
        }
    }

    public override ViewType viewType
    {
        get
        {
            return ViewType.NormalView;
        }
    }

    public override ViewLayer layerType
    {
        get
        {
            return ViewLayer.UI2;
        }
    }

    protected override void Init()
    {
        base.Init();

        #region 顶部按钮
        btnPlayerInfo = FindComponent<Button>("PlayerInfoBtn");
        btnGameInfo = FindComponent<Button>("GameInfoBtn");
        btnRecordInfo = FindComponent<Button>("RecordBtn");
        btnMessageInfo = FindComponent<Button>("MessageBtn");

        btnPlayerInfo.onClick += SelectPlayerInfoPanel;
        btnGameInfo.onClick += SelecGameInfoPanel;
        btnRecordInfo.onClick += SelectRecordInfoPanel;
        btnMessageInfo.onClick += SelectMessageInfoPanel;
        #endregion

        playerInfoPanel = FindTransform("UserInfo").gameObject;
        changeInfoPanel = FindTransform("ChangeInfo").gameObject;
        gameInfoPanel = FindTransform("GameInfo").gameObject;

        #region 玩家信息界面
        headIcon = FindComponent<UISprite>("headIcon");
        headBtn = FindComponent<Button>("Head");
        headBtn.onClick += ClickBtnHead;
        lblUserName = FindComponent<UILabel>("lblUserName"); lblUserName.text = string.Empty;

        lblConcern = FindComponent<UILabel>("lblNotice"); lblConcern.text = "0";
        lblFans = FindComponent<UILabel>("lblFans"); lblFans.text = "0";
        lblMessage = FindComponent<UILabel>("lblMessage"); lblMessage.text = "0";
        messageInputBtn = FindComponent<Button>("MessageInputBtn");
        messageInputBtn.onClick += OnInputMessageBtnClick;

        gender = FindComponent<UISprite>("Gender");
        genderBg = FindComponent<UISprite>("BasicInfo");
        lblAge = FindComponent<UILabel>("lblAge");
        lblAddress = FindComponent<UILabel>("lblAddress");
        lblLiked = FindComponent<UILabel>("lblLiked");
        btnLiked = FindComponent<Button>("LikedBtn");
        btnLiked.onClick += OnLikedBtnClick;

        btnConcern = FindComponent<Button>("Concern");
        concernFlagGo = FindTransform("concernFlag").gameObject;
        btnJoinGame = FindComponent<Button>("JoinGame");
        btnBlackList = FindComponent<Button>("BlackList");
        btnMore = FindComponent<Button>("More");
        #endregion

        #region 修改玩家信息界面
        headIcon3 = FindComponent<UISprite>("headIcon3");

        lblOldName = FindComponent<UILabel>("lblcname");
        inputNewName = FindComponent<UIInput>("nbackground");
        saveNameBtn = FindComponent<Button>("ChgNameBtn");
        saveNameBtn.onClick += OnSaveNameBtnClick;

        lblOldAge = FindComponent<UILabel>("lblcage");
        inputNewAge = FindComponent<UIInput>("abackground");

        checkMale = FindComponent<UIToggle>("maleCheckBox");
        // The same object supplies both the toggle that shows the state and the button whose click
        // sends the change.
        checkMaleBtn = FindComponent<Button>("maleCheckBox");
        checkMaleBtn.onClick += MaleCheckChange;
        checkFemale = FindComponent<UIToggle>("femaleCheckBox");
        checkFemaleBtn = FindComponent<Button>("femaleCheckBox");
        checkFemaleBtn.onClick = FemaleCheckChange;

        lblOldSign = FindComponent<UILabel>("lblcsign");
        inputNewSign = FindComponent<UIInput>("sbackground");
        saveSignBtn = FindComponent<Button>("ChgSignBtn");
        saveSignBtn.onClick += ChangeSign;

        backBtn = FindComponent<Button>("BackBtn");
        backBtn.onClick += OnBackBtnClick;

        headAddBtn = FindComponent<Button>("HeadBoxAdd");
        headAddBtn.onClick += OnHeadAddBtnClick;

        GameObject headPrefab = FindTransform("HeadBox").gameObject;
        // The template is only copied and never shown; each clone is activated instead.
        headPrefab.SetActive(false);
        Transform holderTransform = FindTransform("SelectHead");
        for (int icount = 1; icount <= 5; icount++)
        {
            // Item idx equals icount, which is the avatar number UpdateUserAvater compares against
            // to mark the selection.
            UserHeadItem nUserHeadItem = new UserHeadItem(holderTransform, UnityEngine.Object.Instantiate(headPrefab) as GameObject, icount.ToString(), icount);
            nUserHeadItem.transform.name = "head_" + icount;
            nUserHeadItem.transform.localScale = Vector3.one;
            // Clones line up to the right of the template: item 3 sits at the template x plus 2 *
            // 70 = 140.
            nUserHeadItem.transform.localPosition = new Vector3(headPrefab.transform.localPosition.x + (icount - 1) * HEAD_WIDTH, headPrefab.transform.localPosition.y, 0);
            nUserHeadItem.SetActive(true);
            headList.Add(nUserHeadItem);
        }
        #endregion

        #region 游戏信息界面
        headIcon2 = FindComponent<UISprite>("headIcon2");

        lblLevel = FindComponent<UILabel>("lblLevel");
        lblExp = FindComponent<UILabel>("lblExp");
        lblGameTimes = FindComponent<UILabel>("lblRound");
        lblWinTimes = FindComponent<UILabel>("lblChampion");
        lblMaxWeight = FindComponent<UILabel>("lblWeight");
        lblKillTimes = FindComponent<UILabel>("lblKill");
        lblEatTimes = FindComponent<UILabel>("lblSwore");
        #endregion

        // Bound through EventDelegate because the close control is a UIButton rather than the
        // Button type used elsewhere.
        btnClose = FindComponent<UIButton>("CloseBtn");
        EventDelegate.Add(btnClose.onClick, new EventDelegate.Callback(ClosePanel));

        // Applies the initial tab state, so only the player info panel and its tab highlight show
        // on first display.
        updatePanel();
    }

    // 显示玩家信息
    public void ShowPlayerInfo(uint accountId, string playerName)
    {
        OpenView(0);
        this.idAccount = accountId;
        this.accountName = playerName;

        // Compares with the logged-in account id to decide whether the profile is editable.
        this.isMyself = accountId == World.connectExData.idAccount;
        // Your own account is queried by id with no name; any other account is queried by name
        // with id 0.
        MsgQuery.Send_QueryAccountInfo(isMyself ? accountId : 0, isMyself ? null : accountName);
    }

    // 更新基本信息
    public void UpdateInfo(AccountInfo accountInfo)
    {
        // Calls that arrive before Init has found the widgets, or with no data, are ignored.
        if (!isInited || accountInfo == null)
        {
            return;
        }

        // 头像
        UpdateUserAvater(accountInfo.ucAvatar);
        // 玩家姓名
        lblUserName.text = accountInfo.strUserName;
        lblOldName.text = accountInfo.strUserName;
        // Passing false copies the just-set lblUserName into the edit label and input, without
        // touching LoginModel.
        UpdateUserName(false);
        // 年龄
        UpdateUserAge(accountInfo.usAge);
        // 性别
        UpdateUserGender(accountInfo.ucGender);
        // 签名
        lblMessage.text = accountInfo.strSign;
        lblOldSign.text = accountInfo.strSign;
        // With false, lblMessage is the source, and an empty sign is replaced by the placeholder
        // text.
        UpdateUserSign(false);
        // 关注
        lblConcern.text = accountInfo.nInterest.ToString();
        // 粉丝
        lblFans.text = accountInfo.nFans.ToString();
        // 地址
        lblAddress.text = accountInfo.strProvince;
    }

    // 更新签名，是否成功
    public void UpdateUserSign(bool succ)
    {
        if(!isInited)
        {
            return;
        }

        string updateStr = null;
        // Success takes the edited text from lblOldSign, while failure restores the shown sign;
        // either way all three widgets end up equal.
        if(succ)
        {
            updateStr = string.IsNullOrEmpty(lblOldSign.text) ? "我在想，我要说点啥比较好~" : lblOldSign.text;
        }
        else
        {
            updateStr = string.IsNullOrEmpty(lblMessage.text) ? "我在想，我要说点啥比较好~" : lblMessage.text;
        }

        lblMessage.text = updateStr;
        lblOldSign.text = updateStr;
        inputNewSign.value = updateStr;
    }

    // 更新姓名，是否成功
    public void UpdateUserName(bool succ)
    {
        if(!isInited)
        {
            return;
        }

        string updateStr = null;
        if (succ)
        {
            // On success the logged-in name in LoginModel and the login view are refreshed, but
            // only if account data exists.
            if(LoginModel.Instance.userAccountInfo != null)
            {
                LoginModel.Instance.userAccountInfo.strUserName = lblOldName.text;
                LoginView.Instance.UpdateUserBaseInfo();
            }
            updateStr = lblOldName.text;
        }
        else
        {
            // Failure rolls the edit label and input back to the name currently shown.
            updateStr = lblUserName.text;
        }

        lblUserName.text = updateStr;
        lblOldName.text = updateStr;
        inputNewName.value = updateStr;
    }

    // 更新年龄
    public void UpdateUserAge(uint age)
    {
        if(!isInited)
        {
            return;
        }

        // Example: age 18 shows as "18岁" on the profile and as plain "18" in the edit panel.
        lblAge.text = age + "岁";
        lblOldAge.text = age.ToString();
        inputNewAge.value = age.ToString();
    }

    // 更新性别
    public void UpdateUserGender(uint ngender)
    {
        if(!isInited)
        {
            return;
        }
        // Only 1 checks the female toggle; every other value checks the male one.
        checkMale.value = !(ngender == 1);
        checkFemale.value = ngender == 1;

        // 0 shows the male sprite at 36 by 36; any other value shows the female sprite at 16 by 24
        // with its own background.
        if (ngender != 0)  // 女生
        {
            gender.spriteName = "head_13";
            gender.SetDimensions(16, 24);
            genderBg.spriteName = "info_9";
        }
        else                // 男生
        {
            gender.spriteName = "head_12";
            gender.SetDimensions(36, 36);
            genderBg.spriteName = "uinfo_7";
        }
    }

    // 更新头像
    public void UpdateUserAvater(int avater)
    {
        if (!isInited)
        {
            return;
        }

        // Values below 1 become 1, so avatar 0 shows sprite "1" and selects the first head item;
        // values above 5 select none of the five.
        avater = Mathf.Max(avater, 1);
        headIcon.spriteName = avater.ToString();
        headIcon2.spriteName = avater.ToString();
        headIcon3.spriteName = avater.ToString();

        for (int i = 0; i < 5; i++)
        {
            UserHeadItem nUserHeadItem = headList[i];
            nUserHeadItem.IsSelected = (nUserHeadItem.idx == avater) ? true : false;
        }
    }

    // 游戏信息
    public void UpdateGameInfo(GameInfo gameInfo)
    {
        // Level shows as "Lv." plus the number and experience as current over required; the
        // maximum weight is divided by 100 before CommonUtils formats it.
        if (!isInited || gameInfo == null)
        {
            return;
        }

        // 等级
        lblLevel.text = "Lv." + gameInfo.usLevel;
        // 经验
        lblExp.text = gameInfo.dwExp + "/" + gameInfo.dwLevexp;
        // 总局数
        lblGameTimes.text = gameInfo.dwGameTimes.ToString();
        // 夺冠数
        lblWinTimes.text = gameInfo.dwWinTimes.ToString();
        // 最大重量
        lblMaxWeight.text = CommonUtils.GetUserMassByWeight(gameInfo.dwMaxWeight / 100);
        // 击杀
        lblKillTimes.text = gameInfo.dwKillTimes.ToString();
        // 吞噬
        lblEatTimes.text = gameInfo.dwEatTimes.ToString();
    }

    // 选择游戏头像
    public void SelectHeadAvater(int index)
    {
        // The request is sent and the local state, login view and success toast update at once,
        // without waiting for a server reply.
        MsgQuery.Send_ChangeAvater(index);
        if (LoginModel.Instance.userAccountInfo != null && !LoginModel.Instance.userAccountInfo.ucAvatar.Equals((byte)index))
        {
            LoginModel.Instance.userAccountInfo.ucAvatar = (byte)index;
            LoginView.Instance.UpdateUserBaseInfo();
        }
        NotifyView.Instance.ShowMiddleAutoClose("操作成功~", 2f);
        UpdateUserAvater(index);
    }

    void MaleCheckChange(GameObject go)
    {
        // Same pattern as SelectHeadAvater with gender 0, except that the login view is not
        // refreshed here.
        MsgQuery.Send_ChangeGender(0);
        if (LoginModel.Instance.userAccountInfo != null && !LoginModel.Instance.userAccountInfo.ucGender.Equals((byte)0) )
        {
            LoginModel.Instance.userAccountInfo.ucGender = 0;
        }
        NotifyView.Instance.ShowMiddleAutoClose("操作成功~", 2f);
        UpdateUserGender(0);
    }

    void FemaleCheckChange(GameObject go)
    {
        // Gender 1; otherwise the same as MaleCheckChange.
        MsgQuery.Send_ChangeGender(1);
        if (LoginModel.Instance.userAccountInfo != null && !LoginModel.Instance.userAccountInfo.ucGender.Equals((byte)1))
        {
            LoginModel.Instance.userAccountInfo.ucGender = 1;
        }
        NotifyView.Instance.ShowMiddleAutoClose("操作成功~", 2f);
        UpdateUserGender(1);
    }

    private void ClickBtnHead(GameObject go)
    {
        // Other players' profiles can't open the edit panel.
        if (!isMyself)
        {
            return;
        }
        showChangeInfoPanel = true;
        updateUserInfoPanel();
    }

    private void OnBackBtnClick(GameObject go)
    {
        showChangeInfoPanel = false;
        updateUserInfoPanel();
    }

    private void SelectPlayerInfoPanel(GameObject go)
    {
        panelIndex = 0;
        // Switching tabs also closes the edit panel, because updatePanel clears
        // showChangeInfoPanel.
        updatePanel();
    }

    private void SelecGameInfoPanel(GameObject go)
    {
        // Game statistics are requested every time this tab is picked, by id for oneself and by
        // name otherwise.
        MsgQuery.Send_QueryGameInfo(isMyself ? idAccount : 0, isMyself ? string.Empty : accountName);
        panelIndex = 1;
        updatePanel();
    }

    private void SelectRecordInfoPanel(GameObject go)
    {
        // The record, message, like and add-avatar controls only show a not-yet-open notice.
        NotifyView.Instance.ShowMiddleAutoClose("暂未开放", 2f);
    }

    private void SelectMessageInfoPanel(GameObject go)
    {
        NotifyView.Instance.ShowMiddleAutoClose("暂未开放", 2f);
    }

    private void OnLikedBtnClick(GameObject go)     // 点赞
    {
        NotifyView.Instance.ShowMiddleAutoClose("暂未开放", 2f);
    }

    private void OnHeadAddBtnClick(GameObject go)
    {
        NotifyView.Instance.ShowMiddleAutoClose("暂未开放", 2f);
    }

    private void OnSaveNameBtnClick(GameObject go)
    {
        // The confirm button runs QuitClick, which sends the new name, and the cancel button runs
        // ContinueClick, which rolls the edit back.
        ConfirmView.Instance.ShowSureCancel("本月仅允许修改一次用户名，是否确定修改？", ConfirmBtnType.Sure, QuitClick, ConfirmBtnType.Cancel, ContinueClick);
    }


    public void QuitClick()
    {
        // The proposed name is read from lblOldName; if it equals the stored name, nothing is
        // sent.
        if (LoginModel.Instance.userAccountInfo != null && LoginModel.Instance.userAccountInfo.strUserName.Equals(lblOldName.text))
        {
            NotifyView.Instance.ShowMiddleAutoClose("未进行任何修改", 2f);
            return;
        }

		MsgQuery.Send_ChangeName(lblOldName.text);
    }

    public void ContinueClick()
    {
        if (LoginModel.Instance.userAccountInfo != null)
        {
            // Rolls the edit panel back to the shown name, but only when account data is loaded.
            UpdateUserName(false);
        }
    }

    private void updateUserInfoPanel()
    {
        // Tab 0 shows exactly one of the info and edit panels; any other tab hides both and leaves
        // gameInfoPanel to updatePanel.
        if (panelIndex == 0)
        {
            playerInfoPanel.SetActive(!showChangeInfoPanel);
            changeInfoPanel.SetActive(showChangeInfoPanel);
        }
        else
        {
            playerInfoPanel.SetActive(false);
            changeInfoPanel.SetActive(false);
        }
    }

    // 检查年龄变化
    private bool isAgeChanged = false;
    /// <summary>
    /// Detects the age input losing focus: a frame with focus sets isAgeChanged, and the first
    /// later frame without focus clears the flag and calls ChangeAge once.
    /// </summary>
    public override void Update()
    {
        if (inputNewAge.isSelected && !isAgeChanged)
        {
            isAgeChanged = true;
        }

        if (isAgeChanged && !inputNewAge.isSelected)
        {
            isAgeChanged = false;
            ChangeAge();
        }

    }

    private void updatePanel()
    {
        // Reset first, so a tab change never leaves the edit panel open.
        showChangeInfoPanel = false;
        updateUserInfoPanel();
        gameInfoPanel.SetActive(panelIndex == 1);
        btnPlayerInfo.SetHighLightState(panelIndex == 0);
        // While selected, each tab swaps its normal label for its labelClick label.
        btnPlayerInfo.label.gameObject.SetActive(!(panelIndex == 0));
        btnPlayerInfo.labelClick.gameObject.SetActive(panelIndex == 0);

        btnGameInfo.SetHighLightState(panelIndex == 1);
        btnGameInfo.label.gameObject.SetActive(!(panelIndex == 1));
        btnGameInfo.labelClick.gameObject.SetActive(panelIndex == 1);
    }

    protected override void HanderBeforeCloseView()
    {
        base.HanderBeforeCloseView();
        // Resetting to the first tab makes the next opening start on player info.
        panelIndex = 0;
        updatePanel();
    }

    private void OnInputMessageBtnClick(GameObject go)
    {
        if (!isMyself)
        {
            return;
        }
        showChangeInfoPanel = true;
        updateUserInfoPanel();

    }

    private void ChangeSign(GameObject go)
    {
		// The sign is read from lblOldSign and sent only when it differs from the stored one; no
		// local state changes here.
		if (LoginModel.Instance.userAccountInfo != null && LoginModel.Instance.userAccountInfo.strSign.Equals(lblOldSign.text))
        {
            NotifyView.Instance.ShowMiddleAutoClose("未进行任何修改", 2f);
            return;
        }

        MsgQuery.Send_ChangeSign(lblOldSign.text);
    }

    private void ChangeAge()
    {
        // Empty, non-numeric or negative text changes nothing; values over 250 are clamped down to 250.
        int age;
        if (!int.TryParse(lblOldAge.text, out age) || age < 0)
        {
            NotifyView.Instance.ShowMiddleAutoClose("未进行任何修改", 2f);
            return;
        }
        if (age > 250)
        {
            age = 250;
        }

        // Example: text "300" sends 250; the value is sent before the local model and labels are
        // updated.
        MsgQuery.Send_ChangeAge(age);

        // The clamped value lies between 0 and 250, so the ushort cast below keeps it unchanged.
        if (LoginModel.Instance.userAccountInfo != null && !LoginModel.Instance.userAccountInfo.usAge.Equals(age) )
        {
            LoginModel.Instance.userAccountInfo.usAge = (ushort)age;
            LoginView.Instance.UpdateUserBaseInfo();
        }
        UpdateUserAge((uint)age);

        NotifyView.Instance.ShowMiddleAutoClose("操作成功~", 2f);
    }

    private void ClosePanel()
    {
        CloseView();
    }
}
