/*
 * Banner naming another player who is speaking, with a button that asks the server to mute or
 * unmute that player and a speaker animation driven from Update. ShowVoiceOwner opens or refreshes
 * the view from an "id_name" string, lowers the music and arms a five-second close timer. Closing
 * the view removes the timer and restores full music volume.
 */
using System;
using Com.SDK;
using Com.Net;
using UnityEngine;

/// <summary>
/// 说话界面
/// </summary>
public class VoiceView : BaseView<VoiceView>
{
    // 扬声器
    private Button btnNotice;
    private Button btnForbit;
    private UILabel lblNotice;
    private UILabel lblForbit;
    private UILabel lblName;

    // 扬声器动画
    private GameObject labaGo;
    private GameObject labaGoFlag1;
    private GameObject labaGoFlag2;
    private GameObject labaDarkGo;

    /// <summary>
    /// Id of the player currently shown; the mute button and updateForbit both look it up in
    /// SceneManager's noVoicePlayers.
    /// </summary>
    private uint playerId;
    private string playerName;

    private uint checkCloseTimeId = 0;
    /// <summary>
    /// Frame counter for the speaker animation, wrapping to 0 when it reaches 50.
    /// </summary>
    private uint flagChangeFrame = 0;


    public override string prefabName
    {
        get
        {
            return "VoiceView";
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
            return ViewLayer.MessageUI;
        }
    }

    protected override void Init()
    {
        base.Init();

        btnNotice = FindComponent<Button>("BtnNotice");
        lblNotice = FindComponent<UILabel>("lblnotice");
        btnForbit = FindComponent<Button>("Btnforbit");
        lblForbit = FindComponent<UILabel>("lblforbit");
        btnForbit.onClick += OnBtnForbitClick;

        lblName = FindComponent<UILabel>("lblName");
        lblName.text = string.Empty;

        labaGo = FindTransform("Normal").gameObject;
        labaGoFlag1 = FindTransform("trans1").gameObject;
        labaGoFlag2 = FindTransform("trans2").gameObject;
        labaDarkGo = FindTransform("Unable").gameObject;

        labaDarkGo.SetActive(false);
    }


    private void OnBtnForbitClick(GameObject go)
    {
        // 解除，禁止
        if (SceneManager.Instance.noVoicePlayers.Contains(playerId))
        {
            // Players already in noVoicePlayers get state 0 and all others get state 1; the list
            // itself is not changed here.
            MsgPlayerState.Send_MsgPlayerState(playerId, 0);
        }
        else
        {
            MsgPlayerState.Send_MsgPlayerState(playerId, 1);
        }
    }

    protected override void HanderBeforeCloseView ()
    {
        base.HanderBeforeCloseView ();
        TimerHeap.DelTimer(checkCloseTimeId);
        SoundManager.MusicVolume = 1f;
    }

    // 他人说话
    public void ShowVoiceOwner(string playerInfo)
    {
        if (!SceneManager.Instance.IsSceneLoaded)
        {
            return;
        }

        if(LoginView.Instance.isOpened)
        {
            return;
        }

        // Expects "id_name", for example "42_abc": the first part must parse as a uint and a
        // second part must exist.
        string[] param = playerInfo.Split('_');
        // The close timer is rearmed only when the view was closed or the speaker changed; more
        // calls for the same speaker while open keep the original five-second deadline.
        if (!isOpened || uint.Parse(param[0]) != playerId)
        {
            if (checkCloseTimeId > 0)
            {
                TimerHeap.DelTimer(checkCloseTimeId);
            }

            // 5秒后关闭
            checkCloseTimeId = TimerHeap.AddTimer(5 * 1000, 0, delegate()
            {
                // Clearing the id first makes the > 0 check above skip removing this already-fired
                // timer.
                checkCloseTimeId = 0;
                CloseView();
            });
        }

        if (!isOpened)
        {
            OpenView();
        }

        SoundManager.MusicVolume = 0.2f;
        playerId = uint.Parse(param[0]);
        playerName = param[1];
        updateForbit();
        if (lblName != null)
        {
            lblName.text = playerName;
        }
    }

    // 更新屏蔽
    public void updateForbit()
    {
        if (!isInited)
        {
            return;
        }

        // 解除，禁止
        if (SceneManager.Instance.noVoicePlayers.Contains(playerId))
        {
            lblForbit.text = "解";
        }
        else
        {
            lblForbit.text = "禁";
        }
    }


    public override void Update()
    {
        if (flagChangeFrame >= 50)
        {
            flagChangeFrame = 0;
        }

        // Within each 50-frame cycle the first flag shows from frame 15 and the second from frame
        // 30; both hide again at the wrap.
        labaGoFlag1.SetActive(flagChangeFrame >= 15);
        labaGoFlag2.SetActive(flagChangeFrame >= 30);
        flagChangeFrame++;
    }


}
