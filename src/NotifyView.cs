/*
 * Shows two kinds of notices. Flow messages are queued and shown one at a time by Update, at most
 * one per World.cfg.flowMsgTime seconds, and fade out once the queue is empty. A single middle
 * message either stays up or hides on a timer. Each middle call replaces the previous text and
 * cancels any pending hide timer, so only the latest call decides when it hides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NotifyView : BaseView<NotifyView>
{
    private UILabel lblMiddleText;
    private UILabel lblFlowText;
    private GameObject goMiddleNofity;
    private GameObject goFlowNofity;
    private UIPanel goFlowPanel;

    private UISprite imgFlowBg;
    private UISprite imgMiddleBg;

    /// <summary>
    /// Flow messages waiting to be shown, which Update takes out one per interval.
    /// </summary>
    private Queue<string> flowQueue = new Queue<string>();

    private Action actionSure;

    private bool isShowFlow;
    private bool isShowMiddle;

    private UInt32 hideMiddleTimerId;
    private UInt32 hideFlowTimerId;

    private float flowTime;

    protected TweenAlpha tweenAlpha;
    #region 系统函数
    public override string prefabName
    {
        get { return "NotifyView"; }
    }

    public override bool isFullUI
    {
        get { return false; }
    }

    public override bool isCloseMainUI
    {
        get { return false; }
    }

    public override ViewType viewType
    {
        get { return ViewType.NormalView; }
    }

    public override ViewLayer layerType
    {
        get { return ViewLayer.MessageUI; }
    }

    protected override void Init()
    {
        goMiddleNofity = FindTransform("Middle").gameObject;
        goFlowNofity = FindTransform("Flow").gameObject;
        goFlowPanel = goFlowNofity.GetComponent<UIPanel>();
        goMiddleNofity.SetActive(false);
        goFlowNofity.SetActive(false);

        lblMiddleText = FindComponent<UILabel>("LblMiddleText");
        lblFlowText = FindComponent<UILabel>("LblFlowText");

        imgFlowBg = FindComponent<UISprite>("ImgFLowBg");
        imgMiddleBg = FindComponent<UISprite>("ImgMiddleBg");
    }


    public override void Update()
    {
        base.Update();

        // flowTime counts seconds since the last flow message was shown and is reset only when a
        // queued message is taken. For example, three ShowFlow calls in one frame appear one after
        // another, flowMsgTime seconds apart.
        flowTime += Time.deltaTime;
        if (flowTime >= World.cfg.flowMsgTime)
        {
            if (flowQueue.Count > 0)
            {
                flowTime = 0;
                ShowFlowText(flowQueue.Dequeue());
            }
            else
            {
                HideFlow();
            }
        }
    }
    #endregion

    #region 流动公告

    /// <summary>
    /// Only queues the text, which shows on the first Update where flowTime has reached
    /// flowMsgTime.
    /// </summary>
    public void ShowFlow( string content, float duration = 1f )
    {
        if (!isOpened)
        {
            OpenView();
        }
        flowQueue.Enqueue(content);
    }

    private void ShowFlowText( string content )
    {
        // Stops and rewinds a fade started by HideFlow and sets the panel alpha back to 1, so a
        // new message does not appear faded.
        if (tweenAlpha != null)
        {
            tweenAlpha.ResetToBeginning();
            tweenAlpha.enabled = false;
        }
        goFlowPanel.alpha = 1;
        isShowFlow = true;
        goFlowNofity.SetActive(true);
        lblFlowText.text = content;
        // The background is 30 wider than the text with a 400 minimum; for example, text width 250
        // gives 400 and 500 gives 530.
        imgFlowBg.width = Mathf.Max(lblFlowText.width + 30, 400);
    }
    
    private void HideFlow()
    {
        isShowFlow = false;
        tweenAlpha = TweenAlpha.Begin(goFlowNofity, 1f, 0f);
    }
    #endregion

    #region 普通公告
    public void ShowMiddleDontClose(string content)
    {
        OpenView();

        isShowMiddle = true;
        goMiddleNofity.SetActive(true);
        lblMiddleText.text = content;
        // Same sizing with 80 of padding, so text width 300 gives 400 and 450 gives 530.
        imgMiddleBg.width = Mathf.Max(lblMiddleText.width + 80, 400);

        TimerHeap.DelTimer(hideMiddleTimerId);
    }

    public void ShowMiddleAutoClose(string content, float duration = 2)
    {
        OpenView();

        isShowMiddle = true;
        goMiddleNofity.SetActive(true);
        lblMiddleText.text = content;
        imgMiddleBg.width = Mathf.Max(lblMiddleText.width + 80, 400);

        TimerHeap.DelTimer(hideMiddleTimerId);
        // duration is in seconds and the timer in milliseconds, so the default of 2 becomes 2000.
        hideMiddleTimerId = TimerHeap.AddTimer((uint)(duration * 1000), 0, HideMiddle);
    }

    public void HideMiddle()
    {
        isShowMiddle = false;
        goMiddleNofity.SetActive(false);
    }
    #endregion
}
