/*
 * Shows the player's final rank with a title, colour, background and sound chosen by rank bands.
 * It then counts down from 10, and when the count reaches 0 or the background is clicked, it sends
 * a quit-game message and starts login again. UpdateMyRank loads the layout, fills the labels and
 * opens the view. OpenView resets the scale and label alphas so the open animation starts from
 * nothing, and HanderAfterOpenView runs the bounce-in and, 200 ms later, the label fades and the
 * countdown.
 */
using System;
using UnityEngine;
using Com.Data;
using Com.Net;
/// <summary>
/// 排行榜
/// </summary>

public class RankView : BaseView<RankView>
{
    private UILabel lblTitle;
    private UILabel lblRank;
    private UILabel lblNotice;
    private UILabel lblTime;

    private UISprite bg;
    /// <summary>
    /// The original background position, taken once in Init so the 20-unit drop for lower ranks is
    /// always measured from it and never accumulates across openings.
    /// </summary>
    private Vector3 bgPos;

    private Button bgBtn;

    private int timeCount = 0;
    private UInt32 timeCountTimerId;
    #region 自定义变量
    Color rankColor1 = new Color32(146, 19, 58, 255);
    Color rankColor2 = new Color32(92, 21, 173, 255);
    Color rankColor3 = new Color32(22, 25, 124, 255);
    Color rankColor4 = new Color32(18, 126, 100, 255);
    #endregion

    public override string prefabName
    {
        get { return "RankView"; }
    }

    public override ViewLayer layerType
    {
        get { return ViewLayer.UI2; }
    }

    public override ViewType viewType
    {
        get { return ViewType.NormalView; }
    }

    public override bool isFullUI
    {
        get { return false; }
    }
    protected override void Init()
    {
        base.Init();
        lblTitle = FindComponent<UILabel>("LblTitle");
        lblRank = FindComponent<UILabel>("LblRank");
        lblNotice = FindComponent<UILabel>("LblNotice");
        lblTime = FindComponent<UILabel>("LblTime");

        bg = FindComponent<UISprite>("ImgBg");
        bgPos = bg.gameObject.transform.localPosition;

        bgBtn = FindComponent<Button>("BG");
        bgBtn.onClick = OnClickBG;
    }
    private void OnClickBG(GameObject go)
    {
        MsgAction.Send_QuitGame();
        Singleton<LoginControl>.Instance.LoginAgain();
    }
    #region 函数定义

    protected override void HanderAfterOpenView()
    {
        TweenScale.Begin(bg.gameObject, 0.5f, Vector3.one).method = UITweener.Method.BounceIn;
        // The labels fade in from 0 after a 200 ms delay, so they come in after the background's
        // scale-in has begun.
        TimerHeap.AddTimer(200,0, ()=> {
            TweenAlpha.Begin(lblTitle.gameObject, 0.5f, 1).from = 0;
            TweenAlpha.Begin(lblRank.gameObject, 0.5f, 1).from = 0;
            TweenAlpha.Begin(lblNotice.gameObject, 0.5f, 1).from = 0;
            UpdateTime();
        });
        base.HanderAfterOpenView();
        UpdateMyRank();
    }

    private void ResetShow()
    {
        TweenAlpha.Begin(lblTitle.gameObject, 0, 0);
        TweenAlpha.Begin(lblRank.gameObject, 0, 0);
        TweenAlpha.Begin(lblNotice.gameObject, 0, 0);
        // The TweenScale in HanderAfterOpenView starts from this zero scale.
        bg.gameObject.transform.localScale = Vector3.zero;
    }

    public override void OpenView(float duration = 0)
    {
        Singleton<ReliveView>.Instance.CloseView();
        Singleton<SettingView>.Instance.CloseView();
        ResetShow();
        base.OpenView(duration);
    }

    public void UpdateTime()
    {
        timeCount = 10;
        // Cancels a countdown still running from an earlier opening before starting a new one.
        if (timeCountTimerId > 0)
            TimerHeap.DelTimer(timeCountTimerId);
        lblTime.text = timeCount.ToString();
        // The first tick comes after 1000 ms and then every 1000 ms, and each tick subtracts one,
        // so the auto-exit fires 10 s after this call.
        timeCountTimerId = TimerHeap.AddTimer(1000, 1000, timeCountdown);
    }
    private void timeCountdown()
    {
        timeCount--;
        if (timeCount <= 0)
        {
            // Stops the timer and clears its id before calling OnClickBG, so the exit runs only
            // once.
            timeCount = 0;
            TimerHeap.DelTimer(timeCountTimerId);
            timeCountTimerId = 0;
            OnClickBG(null);

        }
        lblTime.text = timeCount.ToString();
    }

    protected override void HanderBeforeCloseView()
    {
        // Cancels the countdown so a closed view does not trigger the exit later.
        if (timeCountTimerId > 0)
            TimerHeap.DelTimer(timeCountTimerId);
        base.HanderBeforeCloseView();
    }
    //更新自己的排名
    public void UpdateMyRank()
    {
        // The labels are set before OpenView, so the layout is loaded first.
        LoadView();
        ViewTree.mainui.SetActive(false);
        SoundManager.PlayMusic(0);
        UInt32 rank = Singleton<RankModel>.Instance.myRankVo.rank;
        // Title bands are 1, 2 to 3, 4 to 10, and everything else, including the default rank 0.
        // Colour, sprite and sound use different bands below: 1 to 3, 4 to 10, 11 to 20, and the
        // rest. For example, rank 15 gets the last title but the third background, moved 20 down.
        if (rank == 1)
        {
            lblTitle.text = TLanguage.GetContent(220001);
        }
        else if (rank >= 2 && rank <= 3)
        {
            lblTitle.text = TLanguage.GetContent(220002);
        }
        else if (rank >= 4 && rank <= 10)
        {
            lblTitle.text = TLanguage.GetContent( 220003);
        }
        else
        {
            lblTitle.text = TLanguage.GetContent( 220004);

        }
        // Passes the rank as text along with its digit count; for example, rank 12 gives "12" and
        // 2.
        lblRank.text = TLanguage.GetContent( 220005,new object[] { rank.ToString(), rank.ToString().Length });
        if (rank >= 1 && rank <= 3)
        {
            lblRank.effectColor = rankColor1;
            bg.gameObject.transform.localPosition = bgPos;
            bg.spriteName = "rankbg1";
            SoundManager.PlaySound(240006);
        }
        else if (rank >= 4 && rank <= 10)
        {
            lblRank.effectColor = rankColor2;
            bg.gameObject.transform.localPosition = bgPos;
            bg.spriteName = "rankbg2";
            SoundManager.PlaySound(240007);
        }
        else if (rank >= 11 && rank <= 20)
        {
            lblRank.effectColor = rankColor3;
            bg.gameObject.transform.localPosition = new Vector3(bgPos.x, bgPos.y - 20, bgPos.z);
            bg.spriteName = "rankbg3";
            SoundManager.PlaySound(240008);
        }
        else
        {
            lblRank.effectColor = rankColor4;
            bg.gameObject.transform.localPosition = new Vector3(bgPos.x, bgPos.y - 20, bgPos.z);
            bg.spriteName = "rankbg4";
            SoundManager.PlaySound(240009);
        }
        OpenView();
    }
    #endregion

}
