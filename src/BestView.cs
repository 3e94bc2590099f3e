/*
 * Shows a panel with today's and the all-time best player and their mass, taken from RankModel.
 * Opening it sends a best-record query and then fills the labels at once from whatever RankModel
 * already holds. The Rank button only shows a two-second not-yet-open notice, the Beyond button
 * starts a quick login, and the close button closes the view.
 */
using UnityEngine;
using Com.Data;
using Com.Net;
/// <summary>
/// 排行榜
/// </summary>
public class BestView : BaseView<BestView>
{
    private UILabel todayBest;//今日冠军
    private UILabel todayBestMass;//质量
    private UILabel storyBest;//历史冠军
    private UILabel storyBestMass;
    private Button btnRank;
    private Button btnBeoand;
    private UIButton btnClose;
    public override string prefabName
    {
        get { return "BestView"; }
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
        get { return ViewType.NormalView; }
    }

    public override ViewLayer layerType
    {
        get { return ViewLayer.UI2; }
    }

    /// <summary>
    /// base.Init runs first, then the four labels and three buttons are found by child name. The
    /// close button is a UIButton, so its handler goes through EventDelegate rather than the
    /// onClick event used by the two Button fields.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        todayBest = FindComponent<UILabel>("lbltodaybest");
        todayBestMass = FindComponent<UILabel>("lbltodaymass");
        storyBest = FindComponent<UILabel>("lblstorybest");
        storyBestMass = FindComponent<UILabel>("lblstorymass");
        btnRank = FindComponent<Button>("RankBtn");
        btnRank.onClick += SelectGameSetPanel;
        btnBeoand = FindComponent<Button>("BeyondBtn");
        btnBeoand.onClick += SelectOperSetPanel;
        btnClose = FindComponent<UIButton>("CloseBtn");
        EventDelegate.Add(btnClose.onClick, ClosePanel);
    }
    private void ClosePanel()
    {
        CloseView();
    }
    private void SelectGameSetPanel(GameObject go)
    {
        Singleton<NotifyView>.Instance.ShowMiddleAutoClose("暂未开放", 2);
    }
    private void SelectOperSetPanel(GameObject go)
    {
        Singleton<LoginView>.Instance.QuickLogin();
    }

    public void UpdateShow()
    {
        todayBest.text = Singleton<RankModel>.Instance.todayBestPlayer;
        todayBestMass.text = CommonUtils.GetUserMassByWeight(Singleton<RankModel>.Instance.todayBestWeight);
        storyBest.text = Singleton<RankModel>.Instance.storyBestPlayer;
        storyBestMass.text = CommonUtils.GetUserMassByWeight(Singleton<RankModel>.Instance.storyBestWeight);
    }

    protected override void HanderAfterOpenView()
    {
        // The query's reply is not awaited here, so UpdateShow shows the values RankModel held
        // before, or the empty default names on the first open.
        MsgQuery.Send_QueryBest();
        UpdateShow();
        base.HanderAfterOpenView();
    }
}
