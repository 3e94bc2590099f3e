/*
 * Shows the respawn prompt with a five-second auto-close countdown on the confirm button. Confirm
 * sends a reborn request, and the hall button quits the game and logs in again. Every close path
 * deletes the countdown timer.
 */
using Com.Data;
using Com.Net;
using UnityEngine;

// 复活界面
public class ReliveView : BaseView<ReliveView>
{
	private Button btnOk;			// 确认按钮
	private Button btnHall;			// 回大厅按钮
	private UILabel lblText;		// 文本
	private UILabel btnText;		// 按钮文本

	private float closeDuration;
	private uint timeCountTimerId = 0;

	public override string prefabName { get { return "ReliveView"; } }

	public override bool isFullUI { get { return false; } }
	public override ViewType viewType { get { return ViewType.NormalView; } }
	public override ViewLayer layerType { get { return ViewLayer.TopUI; } }

	protected override void Init()
	{
		base.Init ();
		this.btnOk = this.FindComponent<Button>("BtnOk");
		this.btnHall = this.FindComponent<Button>("BtnHall");
		this.lblText = this.FindComponent<UILabel>("LblText");
		this.btnText = this.FindComponent<UILabel>("label");

		this.btnHall.onClick += ClickBtnHall;
		this.btnOk.onClick += ClickBtnOk;
	}

	/// <summary>
	/// 显示复活页面
	/// </summary>
	public void ShowReliveInfo(string content)
	{
		// The labels are set before OpenView, so the layout is loaded first.
		LoadView ();
		// Deletes any running countdown, so reopening the prompt does not start a second timer.
		TimerHeap.DelTimer (timeCountTimerId);
		this.lblText.text = TLanguage.GetContent(230602, new object[]{content, content.Length});
		this.closeDuration = 5;
		string closeDurationStr = ((int)closeDuration).ToString ();
		// Language entry 230603 takes the seconds and their string length.
		this.btnOk.label.text = TLanguage.GetContent (230603, new object[]{ closeDurationStr, closeDurationStr.Length });
		OpenView ();
		timeCountTimerId = TimerHeap.AddTimer(1000, 1000, timeCountdown);
	}

	// 倒计时
	private void timeCountdown()
	{
		this.closeDuration--;
		// Each tick shows one second less (4, 3, 2, 1), and the fifth tick closes the view without
		// sending a reborn request.
		if (this.closeDuration <= 0) {
			this.closeDuration = 0;
			TimerHeap.DelTimer (timeCountTimerId);
			CloseView ();
		} else {
			string closeDurationStr = ((int)closeDuration).ToString ();
			this.btnOk.label.text = TLanguage.GetContent (230603, new object[]{ closeDurationStr, closeDurationStr.Length });
		}
	}

	public override void CloseView (float duration = 0)
	{
		// Deletes the timer here so every way of closing stops the countdown.
		TimerHeap.DelTimer (this.timeCountTimerId);
		base.CloseView (duration);
	}

	// 点击复活按钮
	private void ClickBtnOk(GameObject go)
	{
		MsgAction.Send_Reborn ();
		TimerHeap.DelTimer (this.timeCountTimerId);
		this.closeDuration = 0;
		CloseView ();
	}

	// 点击回大厅按钮
	private void ClickBtnHall(GameObject go)
	{
		MsgAction.Send_QuitGame ();
		LoginControl.Instance.LoginAgain ();
		TimerHeap.DelTimer (this.timeCountTimerId);
		this.closeDuration = 0;
		CloseView ();
	}
}
