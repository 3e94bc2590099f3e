/*
 * Runs the in-match HUD. Init finds every widget in the prefab, wires the button handlers, builds
 * a fixed pool of rank rows and subscribes to full-UI events, so the HUD hides while another full
 * view is open. Each frame, Update scrolls the notice, refreshes the ping and voice indicators,
 * and stops the spore repeat when nothing is hovered. Network handlers decode rank records into
 * the shared my/data fields and call UpdateRankList. Before Init that method only stores them, and
 * HanderAfterOpenView replays them. Match time is a local one-second countdown seeded by
 * UpdateTime, with a server re-query every 30 seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Com.Data;
using Com.Net;
using Com.SDK;
using UnityEngine;

/// <summary>
/// 游戏界面
/// </summary>
public class MainView : BaseView<MainView>
{
	private GameObject goDebug;								// 调试面板
	private ControlStick controlStick;						// 方向控制杆
	private Button btnSplit;								// 分裂按钮
	private Button btnSpore;								// 吐球按钮
	private GameObject btnSplitGo;							// 分裂按钮
	private GameObject btnSporeGo;							// 吐球按钮
	private UISprite btnSplitSprite;						// 分裂按钮图片
	private UISprite btnSporeSprite;						// 吐球按钮图片
	private Button btnSet;             						// 设置按钮
	private Button btnChat;									// 聊天按钮
	private Button btnHideRank;								// 排行榜隐藏/显示按钮
	private GameObject rankGo;								// 排行榜
	private UILabel lblBlueScore;							// 蓝方分数
	private UILabel lblRedScore;							// 红方分数
	private UILabel lblTime;								// 剩余时间
	private UILabel lblGameTip;								// 游戏提示
	private UISprite gameTipBg;								// 游戏提示背景
	private UILabel lblChat;								// 公告聊天
	private UILabel lblInputChat;							// 聊天输入显示
	private UILabel lblDebugLog;							// 日志调试
	private UILabel lblDebugFps;							// 帧率调试
	private UIInput inputChat;								// 聊天编辑框
	private UILabel lblMass;								// 自己质量
	private UILabel lblDelay;								// 延迟描述
	private UISprite imgDelay;								// 延迟图标
	private UISprite imgDebugFps;							// 帧率背景
	private Button btnVoice;								// 按钮语音图片
	private GameObject btnVoiceGo;							// 按钮语音图片
	private GameObject btnVoiceDarkGo;						// 按钮语音图片
	private UISprite voiceCDMask;							// cd遮罩
	private GameObject voiceCDGo;							// cd遮罩
	private UISprite imgBattery1;							// 电量1
	private UISprite imgBattery2;							// 电量2
	private UISprite imgBattery3;							// 电量3
	private UISprite imgBattery4;							// 电量4
	private UISprite imgBattery5;							// 电量5
	private UISprite rankBg;								// 排行榜背景
	/// <summary>
	/// Row spacing for the rank pool: pooled row i sits at y = -i*30, and the player's own row at
	/// -10*30-5 = -305.
	/// </summary>
	private int RANK_HIG = 30;								// 行高度
	private MainRankItem myselfRankItem;					// 自己排行榜信息
	private List<MainRankItem> rankList = new List<MainRankItem>();	// 玩家排行榜信息

	// 公告
	private GameObject goNotice;				// 公告容器
	private UILabel lblNotice;					// 公告
	private float noticeBgWidth;				// 公告背景宽度
	private float noticeX;						// 公告位置
	private float notceEndX;					// 公告的截至位置
	private bool isNotice;						// 是否正在公告中

	// 吐孢子按钮默认位置&半径
	private Vector3 sporeBtnDefaultPos;
	// 分裂按钮默认位置&半径
	private Vector3 splitBtnDefaultPos;

	/// <summary>
	/// Both radii are fixed to 65 in Init, not measured from the sprites. UpdateBtnsPos uses them
	/// to keep button edges in place while scaling.
	/// </summary>
	private float sporeBtnDefaultRadius;
	// 分裂按钮默认位置&半径
	private float splitBtnDefaultRadius;

	// 两个子弹按钮的间隔距离
	private float btnDistance;
	/// <summary>
	/// A value of 0 means no tip is pending. ShowGameTip deletes any earlier timer, so an older
	/// tip's timer cannot clear a newer tip early.
	/// </summary>
	uint gamtTipTimeId = 0;	// 提示框的计时器ID

	// 倒计时
	private int timeCount;
	/// <summary>
	/// UpdateTime deletes the countdown and server-check timers only when this is non-zero.
	/// timeCountdown resets it to 0 when time runs out.
	/// </summary>
	private uint timeCountTimerId = 0;	// 倒计时计时器ID

	// 记录服务器最新的时间
	uint serverCkeckTimeId = 0;

	/// <summary>
	/// Seconds left as counted locally. Each UpdateTime call reseeds it from the model.
	/// </summary>
	public int LeftTime { get { return timeCount; } }

	// 正在调整当前子弹按钮大小
	private float sporeBtnNowScale;
	// 正在调整当前分裂按钮大小
	private float splitBtnNowScale;
	// 正在调整当前吐孢子按钮位置
	private float sporeBtnNowPosX;
	// 正在调整当前吐孢子按钮位置
	private float sporeBtnNowPosY;
	// 正在调整当前分裂按钮位置
	private float splitBtnNowPosX;
	// 正在调整当前分裂按钮位置
	private float splitBtnNowPosY;

	/// <summary>
	/// Non-zero while the spore button is held. It blocks a second repeat timer from starting.
	/// </summary>
	private uint sporeTimerId = 0;							// 吐孢子长按计时器

	public override string prefabName { get { return "MainView"; } }
	public override ViewLayer layerType { get { return ViewLayer.BaseUI; } }
	public override ViewType viewType { get { return ViewType.MainView; } }

	public override bool isFullUI { get { return true; } }
	public override bool isCloseMainUI { get { return false; } }			// 为了让副界面也可以获得电量和网络等信息，所以不隐藏该界面

	protected override void Init()
	{
		goDebug = FindTransform("Debug").gameObject;
		// The debug panel starts visible only when debug mode is on, cfg.isOpenFps is 1 and
		// ServerType is not 1. The "#open_debug" chat command can toggle it later.
		goDebug.SetActive(World.isDebug && World.cfg.isOpenFps == 1 && AppStart.ServerType != 1);
		controlStick = FindTransform ("Joystick").gameObject.AddComponent<ControlStick> ();

		btnSplitGo = FindTransform ("BtnShoot").gameObject;
		btnSplit = btnSplitGo.GetComponent<Button> ();
		// Split replaces onClick and fires once per click. Spore subscribes to onPress so it gets
		// both press and release, which start and stop its repeat timer.
		btnSplit.onClick = PressBtnSplit;
		btnSplit.gameObject.GetComponent<UIButton> ().soundType = ButtonClickSoundType.NoClick;
		btnSplitSprite = btnSplitGo.GetComponent<UISprite> ();

		btnSporeGo = FindTransform ("BtnSpore").gameObject;
		btnSpore = btnSporeGo.GetComponent<Button> ();
		btnSpore.onPress += PressBtnSpore;
		btnSpore.gameObject.GetComponent<UIButton> ().soundType = ButtonClickSoundType.NoClick;
		btnSporeSprite = btnSporeGo.GetComponent<UISprite> ();

		btnSet = this.FindComponent<Button> ("BtnSet");
		btnSet.onClick += ClickBtnSet;

		sporeBtnDefaultPos = btnSporeGo.transform.localPosition;
		splitBtnDefaultPos = btnSplitGo.transform.localPosition;
		sporeBtnDefaultRadius = splitBtnDefaultRadius = 65f;

		// Edge-to-edge gap between the two buttons: centre distance minus both radii. For example,
		// split at x=300 and spore at x=100 gives 300-100-65-65 = 70. UpdateBtnsPos keeps this gap
		// whatever the scales.
		btnDistance = splitBtnDefaultPos.x - sporeBtnDefaultPos.x - splitBtnDefaultRadius - sporeBtnDefaultRadius;

		btnChat = this.FindComponent<Button> ("BtnChat");
		btnChat.onClick += ClickBtnChat;

		btnHideRank = this.FindComponent<Button> ("rankTitleBg");
		btnHideRank.onClick += ClickBtnHideRank;
		rankGo = FindTransform ("Rank").gameObject;

		lblBlueScore = this.FindComponent<UILabel>("lblScore1");
		lblRedScore = this.FindComponent<UILabel>("lblScore2");
		lblTime = this.FindComponent<UILabel> ("lblTime");

		lblGameTip = this.FindComponent<UILabel> ("lblGameTip");
		lblGameTip.text = string.Empty;
		gameTipBg = this.FindComponent<UISprite> ("gameTipBg");
		gameTipBg.gameObject.SetActive (false);

		lblChat = this.FindComponent<UILabel>("lblChat");
		lblInputChat = this.FindComponent<UILabel>("lblInputChat");

		lblDebugLog = this.FindComponent<UILabel> ("LblDebug");
		lblDebugLog.text = string.Empty;

		lblDebugFps = this.FindComponent<UILabel> ("LblFps");

		lblMass = this.FindComponent<UILabel> ("lblmass");
		lblMass.text = string.Empty;

		lblDelay = this.FindComponent<UILabel>("lblDelay");
		lblDelay.text = string.Empty;

		inputChat = this.FindComponent<UIInput> ("InputChat");
		inputChat.gameObject.SetActive (false);

		imgDebugFps = this.FindComponent<UISprite> ("ImgDebug");
		imgDelay = this.FindComponent<UISprite> ("imgDelay");

		btnVoice = this.FindComponent<Button>("BtnVoice");
		btnVoice.SetActive(false);
		btnVoiceGo = FindTransform("BtnVoice").gameObject;
		btnVoiceDarkGo = FindTransform("VoiceDark").gameObject;
		btnVoiceDarkGo.SetActive(false);
		voiceCDMask = this.FindComponent<UISprite>("cdmask");
		voiceCDGo = FindTransform("VoiceCD").gameObject;
		voiceCDGo.SetActive(false);
		btnVoice.onClick += ClickBtnVoice;

		imgBattery1 = this.FindComponent<UISprite>("level1");
		imgBattery2 = this.FindComponent<UISprite>("level2");
		imgBattery3 = this.FindComponent<UISprite>("level3");
		imgBattery4 = this.FindComponent<UISprite>("level4");
		imgBattery5 = this.FindComponent<UISprite>("level5");

		GameObject goRankItem = FindTransform("infoClone").gameObject;
		Transform tRankList = FindTransform("RankList");
		rankBg = this.FindComponent<UISprite>("rankBg");
		// The template is hidden so it never shows. Clones copy that inactive state, so each one
		// is activated explicitly.
		goRankItem.SetActive(false);
		myselfRankItem = new MainRankItem(tRankList, UnityEngine.Object.Instantiate<GameObject>(goRankItem), true);
		myselfRankItem.transform.name = "rank_my";
		myselfRankItem.transform.localPosition = new Vector3(0, (-10 * RANK_HIG) - 5, 0);
		myselfRankItem.transform.localScale = Vector3.one;
		myselfRankItem.SetActive(true);
		// realTimeRankNum sets the pool size. UpdateRankList never shows more entries than this,
		// and extra entries are ignored.
		for (int i = 0; i < World.cfg.realTimeRankNum; i++)
		{
			MainRankItem item = new MainRankItem(tRankList, UnityEngine.Object.Instantiate<GameObject>(goRankItem), false);
			item.transform.name = "rank_" + (i + 1);
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3(0, 0 - (i * RANK_HIG), 0);
			item.SetActive(true);
			rankList.Add(item);
		}

		// 初始化公告
		goNotice = FindTransform("Notice").gameObject;
		goNotice.SetActive(false);
		lblNotice = this.FindComponent<UILabel>("lblNotice");
		NGUITools.SetActive(this.FindComponent<UISprite>("noticeBg"), false);
		// This half-width sets where a scrolling notice starts and ends.
		noticeBgWidth = this.FindComponent<UISprite>("noticeBg").width;

		// 注册监听
		EventDispatcher.AddEventListener(UIEvent.OpenFullUI, EventOpenFullUI);
		EventDispatcher.AddEventListener(UIEvent.CloseFullUI, EventCloseFullUI);

		// Applies the current model and settings, so the HUD is correct before the first open.
		UpdateUserMass();
		UpdateBtnsAlpha();
		UpdateBtnsPos();
	}

	// 显示游戏过程中会出现的提示
	public void ShowGameTip(string tip)
	{
		TimerHeap.DelTimer(this.gamtTipTimeId);
		this.lblGameTip.text = tip;
		this.gameTipBg.gameObject.SetActive (true);
		// The background is 30 units wider than the tip text. The one-shot 2000 ms timer below
		// hides both again.
		this.gameTipBg.width = (int)this.lblGameTip.width + 30;
		this.gamtTipTimeId = TimerHeap.AddTimer (2000, 0, () => {
			this.lblGameTip.text = string.Empty;
			this.gameTipBg.gameObject.SetActive (false);
			this.gamtTipTimeId = 0;
		});
	}

	// 打开了楼上界面
	private void EventOpenFullUI()
	{
		gameObject.SetActive(false);
	}

	// 关闭了楼上界面
	private void EventCloseFullUI()
	{
		gameObject.SetActive(true);
	}

	protected override void HanderAfterOpenView()
	{
		base.HanderAfterOpenView ();
		// Replays rank data that arrived before Init and the battery state that UpdateBattery
		// skipped while uninitialised.
		UpdateRankList (my, data);
		UpdateBattery ();
	}

	// 更新界面参数
	public override void Update()
	{
		base.Update ();

		// 更新公告
		UpdateNoticePos();

		// 延迟描述
		UpdateDelay((uint)MsgEcho.Get_Ping());

		// 语音状态
		UpdateVoiceState();

		// Fallback stop for a held spore button: when no object is hovered, the repeat timer is
		// cancelled even if no release arrived.
		if (this.sporeTimerId > 0 && UICamera.hoveredObject == null) {
			TimerHeap.DelTimer (sporeTimerId);
			this.sporeTimerId = 0;
		}
	}

	// 更新电量
	public void UpdateBattery()
	{
		if (!this.isInited) {
			return;
		}
		// 每格20%
		imgBattery1.SetActive(SDKManager.batteryPercent > 0);
		// Each bar is 20%. For example, 45% lights bars 1 to 3 (>0, >20, >40), and 0% lights none.
		imgBattery2.SetActive(SDKManager.batteryPercent > 20);
		imgBattery3.SetActive(SDKManager.batteryPercent > 40);
		imgBattery4.SetActive(SDKManager.batteryPercent > 60);
		imgBattery5.SetActive(SDKManager.batteryPercent > 80);
	}

	// 更新延迟
	public void UpdateDelay(uint delay)
	{
		if (imgDelay == null) {
			return;
		}
		// The ping is halved before it is shown. For example, a ping of 240 shows 120ms and falls
		// in class 3 (wifi3).
		delay = delay / 2;
		switch (getDelayType(delay)) {
		case 0:
			imgDelay.spriteName = "wifi1";
			lblDelay.text = ColorUtils.GetColorStr("未连接", "[B9B9B9]");
			break;
		case 1:
			imgDelay.spriteName = "wifi1";
			lblDelay.text = ColorUtils.GetColorStr(delay + "ms", "[B9B9B9]");
			break;
		case 2:
			imgDelay.spriteName = "wifi2";
			lblDelay.text = ColorUtils.GetColorStr(delay + "ms", "[E66A6A]");
			break;
		case 3:
			imgDelay.spriteName = "wifi3";
			lblDelay.text = ColorUtils.GetColorStr(delay + "ms", "[EDAA5A]");
			break;
		case 4:
			imgDelay.spriteName = "wifi4";
			lblDelay.text = ColorUtils.GetColorStr(delay + "ms", "[85E75E]");
			break;
		default:
			imgDelay.spriteName = "wifi4";
			lblDelay.text = ColorUtils.GetColorStr(delay + "ms", "[85E75E]");
			break;
		}
	}

	// 获得延迟的状态
	private int getDelayType(uint delay)
	{
		// No network gives class 0, whatever the delay. Otherwise the bounds are inclusive: ≤100
		// gives 4, ≤200 gives 3, ≤500 gives 2, and anything higher gives 1.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return 0;
		}
		if (delay <= 100) {
			return 4;
		} else if (delay <= 200) {
			return 3;
		} else if (delay <= 500) {
			return 2;
		} else {
			return 1;
		}
	}

	// 刷新显示
	public void UpdateScore()
	{
		// The "blue" label always shows the player's own camp score and the "red" label the other
		// camp's. For any camp other than Blue, the two model values are swapped.
		if (World.myself.camp == Com.Core.Camp.Blue) {
			lblBlueScore.text = FightModel.Instance.blueScore.ToString ();
			lblRedScore.text = FightModel.Instance.redScore.ToString ();
		} else {
			lblBlueScore.text = FightModel.Instance.redScore.ToString ();
			lblRedScore.text = FightModel.Instance.blueScore.ToString ();
		}
	}

	public void UpdateTime()
	{
		// endTime is used as whole seconds left. Each call resets the count and restarts both the
		// 1 s countdown and the 30 s server query.
		timeCount = (int)FightModel.Instance.endTime;
		if (timeCountTimerId > 0) {
			TimerHeap.DelTimer (timeCountTimerId);
			TimerHeap.DelTimer (serverCkeckTimeId);
		}
		lblTime.text = CommonUtils.GetTimeForMS(timeCount);
		timeCountTimerId = TimerHeap.AddTimer(1000, 1000, timeCountdown);
		serverCkeckTimeId = TimerHeap.AddTimer (30000, 30000, ServerCheckTime);
	}

	// 请求服务器的时间
	private void ServerCheckTime()
	{
		Com.Net.MsgQuery.Send_QueryMapLeftTime ();
	}

	// 倒计时
	private void timeCountdown()
	{
		timeCount--;
		// At zero both timers are removed and the id is reset, so a later UpdateTime does not
		// delete stale ids. The label holds at 0.
		if (timeCount <= 0) {
			timeCount = 0;
			TimerHeap.DelTimer (timeCountTimerId);
			TimerHeap.DelTimer (serverCkeckTimeId);
			timeCountTimerId = 0;
		}
		lblTime.text = CommonUtils.GetTimeForMS(timeCount);
	}

	// 更新两个按钮的透明度
	public void UpdateBtnsAlpha()
	{
		// Maps the 0–1 setting to an alpha of 0.2–1.0, so the buttons never fully vanish. For
		// example, 0 gives 0.2 and 0.5 gives 0.6.
		btnSporeSprite.alpha = SettingModel.Instance.BtnAlpha * 0.8f + 0.2f;
		btnSplitSprite.alpha = SettingModel.Instance.BtnAlpha * 0.8f + 0.2f;
	}

	// 更新两个按钮的显示位置
	public void UpdateBtnsPos()
	{
		// 处理分裂按钮
		splitBtnNowScale = 0.5f + SettingModel.Instance.SplitSize;
		btnSplitGo.transform.localScale = Vector3.one * splitBtnNowScale;
		if (splitBtnNowScale > 1.0f) {
			// When enlarged, the centre moves left and up by the radius growth, which keeps the
			// right and bottom edges fixed. For example, scale 1.4 gives 0.4*65 = 26 units each
			// way. At scale 1 or below the button shrinks around its default centre.
			splitBtnNowPosX = splitBtnDefaultPos.x + ((1.0f - splitBtnNowScale) * splitBtnDefaultRadius);
			splitBtnNowPosY = splitBtnDefaultPos.y + ((splitBtnNowScale - 1.0f) * splitBtnDefaultRadius);
		} else {
			splitBtnNowPosX = splitBtnDefaultPos.x;
			splitBtnNowPosY = splitBtnDefaultPos.y;
		}

		// 处理吐孢子按钮
		sporeBtnNowScale = 0.5f + SettingModel.Instance.SporeSize;
		btnSporeGo.transform.localScale = Vector3.one * sporeBtnNowScale;
		// Spore sits left of split's left edge by btnDistance plus its own scaled radius. For
		// example, split at 300 with scale 1 has its left edge at 235; with a gap of 70 and spore
		// scale 1.2 (radius 78), spore x = 235-70-78 = 87.
		sporeBtnNowPosX = (splitBtnNowPosX - (splitBtnNowScale * splitBtnDefaultRadius)) - btnDistance - (sporeBtnNowScale * sporeBtnDefaultRadius);
		if (sporeBtnNowScale > 1.0f) {
			// Spore's y follows the same rule as split, so its bottom edge stays fixed when it
			// grows.
			sporeBtnNowPosY = sporeBtnDefaultPos.y + ((sporeBtnNowScale - 1.0f) * sporeBtnDefaultRadius);
		} else {
			sporeBtnNowPosY = sporeBtnDefaultPos.y;
		}

		btnSplitGo.transform.localPosition = new Vector3(splitBtnNowPosX, splitBtnNowPosY, 0);
		btnSporeGo.transform.localPosition = new Vector3(sporeBtnNowPosX, sporeBtnNowPosY, 0);
	}

	// 更新玩家质量
	public void UpdateUserMass()
	{
		// This guard lets the method be called before Init has found the label.
		if (lblMass == null) {
			return;
		}
		lblMass.text = "质量:" + CommonUtils.GetUserMass(World.myself.mass);
	}

	// 点击分裂
	private void PressBtnSplit(GameObject go)
	{
		Com.Net.MsgAction.Send_ActionSplit();
	}

	// 点击吐孢子
	private void PressBtnSpore(GameObject go, bool isPress)
	{
		if (isPress) {
			// A press while a repeat is already running is ignored.
			if (sporeTimerId > 0) {
				return;
			}
			// This one-shot spit is not tracked, so it still fires if the button is released
			// within 100 ms.
			TimerHeap.AddTimer (100, 0, () => {
				// 发送消息
				Com.Net.MsgAction.Send_ActionSpit();
			});
			// Starting at 200 ms, it spits every 100 ms while IsSporeCheck passes, until release
			// or the hover fallback in Update deletes it.
			this.sporeTimerId = TimerHeap.AddTimer (200, 100, () => {
				// 检查体积
				if (SettingModel.Instance.IsSporeCheck()) {
					Com.Net.MsgAction.Send_ActionSpit();
				}
			});
		} else {
			if (sporeTimerId > 0) {
				TimerHeap.DelTimer (sporeTimerId);
				this.sporeTimerId = 0;
			}
		}
	}

	// 点击设置按钮
	private void ClickBtnSet(GameObject go)
	{
		SettingView.Instance.OpenView();
	}

	// 点击排行榜隐藏按钮
	private void ClickBtnHideRank(GameObject go)
	{
		if (rankGo.activeInHierarchy) {
			rankGo.SetActive(false);
		} else {
			rankGo.SetActive(true);
		}
	}

	// 语音按键
	private void ClickBtnVoice(GameObject go)
	{
		// Before voice login completes, a tip is shown and a retry flag is set. OpenMic below is
		// still called either way, keyed by player id and user name.
		if (!SceneManager.Instance.isYunvaLogin) {
			// 提示语音正在初始化
			MainView.Instance.ShowGameTip("语音正在初始化...");
			// 设置语音初始化login完成后重新尝试登陆语音
			SceneManager.Instance.isShowYunvaLoginTip = true;
		}
		SDKManager.YunvaSDKOpenMic(World.myself.id + "_" + LoginModel.Instance.userName);
	}

	// 更新语音显示状态
	public void UpdateVoiceState()
	{
		if (!this.isInited) {
			return;
		}
		// At most one of the four voice widgets is shown. All are hidden when the SDK is not
		// initialised; only the dark icon shows while a voice view is open; the cooldown overlay
		// shows during cooldown; otherwise the normal button shows.
		if(!SDKManager.isYunvaSDKInit) {
			btnVoiceGo.SetActive(false);
			btnVoiceDarkGo.SetActive(false);
			voiceCDGo.SetActive(false);
			voiceCDMask.gameObject.SetActive(false);
		} else {
			// 如果正在打开语音界面，则显示黑色不可用图片
			if (VoiceView.Instance.isOpened ||
				VoiceTimeView.Instance.isOpened) {
				btnVoiceGo.SetActive(false);
				btnVoiceDarkGo.SetActive(true);
				voiceCDGo.SetActive(false);
				voiceCDMask.gameObject.SetActive(false);
			} else {
				// 特定cd时间内正常模式，2以外为黑色2（自己正在说话和打开多人语音界面）
				double tick = SceneManager.Instance.MicCD(LoginModel.Instance.serverId 
					+ "_" + SceneManager.Instance.mapId);
				// MicCD returns a deadline in ms since World.BeginDateTime for this server/map
				// key. Fill is remaining/30000, so 15000 ms left gives 0.5.
				if (tick > DateTime.UtcNow.Subtract(World.BeginDateTime).TotalMilliseconds) {
					double len = (double)tick - DateTime.UtcNow.Subtract(World.BeginDateTime).TotalMilliseconds;
					// cd时间内
					btnVoiceGo.SetActive(false);
					btnVoiceDarkGo.SetActive(false);
					voiceCDGo.SetActive(true);
					voiceCDMask.gameObject.SetActive(true);
					voiceCDMask.fillAmount = (float)len / 30000f;
				} else {
					// cd时间外
					btnVoiceGo.SetActive(true);
					btnVoiceDarkGo.SetActive(false);
					voiceCDGo.SetActive(false);
					voiceCDMask.gameObject.SetActive(false);
				}
			}
		}
	}

	// 点击聊天消息
	private void ClickBtnChat(GameObject go)
	{
		// 聊天未显示
		if (inputChat.gameObject.activeInHierarchy) {
			// The button toggles the input box. The second press hides it and passes the typed
			// text to DealGm, which only handles commands.
			inputChat.gameObject.SetActive (false);
			NGUITools.SetActive (lblChat, true);
			string text = inputChat.value;
			DealGm (text);
		} else {
			inputChat.gameObject.SetActive(true);
			NGUITools.SetActive (lblChat, false);
		}
	}

	private void LeaveFight()
	{
		FightModel.Instance.ReqLeaveFight();
	}

	private void DealGm(string text)
	{
		string []args = text.Split (' ');
		// "#open_debug" must match exactly. "#robot" reads an optional second token as a byte and
		// falls back to 10 when that token is missing or not a valid byte.
		if (text == "#open_debug") {
			goDebug.SetActive (!goDebug.activeInHierarchy);
		} else if (text.StartsWith ("#robot")) {
			byte botAmount = 10;
			if (args.Length > 1 && !byte.TryParse (args [1], out botAmount)) {
				botAmount = 10;
			}
		}
	}

	public void UpdateDebugText(string text)
	{
		this.lblDebugLog.text = text;
	}

	public void UpdateFps(string text)
	{
		if (lblDebugFps == null) {
			return;
		}
		this.lblDebugFps.text = text;
		// The background is sized to the label: its width plus 10, and the same height.
		this.imgDebugFps.width = (int)this.lblDebugFps.width + 10;
		this.imgDebugFps.height = (int)this.lblDebugFps.height;
	}

	/// <summary>
	/// Latest rank data shared by the network handlers and UpdateRankList. It is kept even before
	/// Init so it can be replayed on open.
	/// </summary>
	private MainRankData my;
	private List<MainRankData> data;

	// 刷新显示
	public void UpdateRankList(MainRankData my, List<MainRankData> data)
	{
		// Before Init, or with no list yet, the arguments are only stored. A null list also
		// overwrites the stored list.
		if (!this.isInited || data == null) {
			this.my = my;
			this.data = data;
			return;
		}
		myselfRankItem.SetData(my);
		// Fills min(entries, pool) rows and hides the rest. For example, 3 entries and 10 rows
		// fill rows 0–2 and hide 3–9.
		int length = Mathf.Min(data.Count, rankList.Count);
		for (int i = 0; i < length; i++)
		{
			rankList[i].SetActive(true);
			rankList[i].SetData(data[i]);
		}
		for (int j = length; j < rankList.Count; j++)
		{
			rankList[j].SetActive(false);
		}
	}

	#region 滚动公告
	public void UpdateNotice(string notice)
	{
		isNotice = true;
		goNotice.SetActive(true);
		lblNotice.text = notice;
		// Starts at the background's right edge and ends once the text is fully past the left edge
		// plus 10. For example, a width of 600 and label of 200 give start 300 and end -510. A new
		// notice restarts the scroll.
		noticeX = noticeBgWidth / 2;
		notceEndX = -((noticeBgWidth / 2) + lblNotice.width + 10);
		lblNotice.transform.localPosition = new Vector3(noticeX, 0, 0);
	}
	// 更新滚动公告
	void UpdateNoticePos()
	{
		if (!this.isNotice) {
			return;
		}
		// noticeSpeed is in units per second, and scaling by deltaTime keeps the speed the same at
		// any frame rate.
		noticeX -= World.cfg.noticeSpeed* Time.deltaTime;
		lblNotice.transform.localPosition = new Vector3(noticeX, 0, 0);
		if (noticeX < this.notceEndX) {
			this.isNotice = false;
			goNotice.SetActive(false);
		}
	}
	#endregion
	public void UpdateRankData_my(MemoryStream msdata)
	{
		MainRankData userInfo = new MainRankData();
		// Record layout: uint id, byte rank, byte lastRank, a ushort that is read and discarded to
		// keep the stream aligned, and a 64-byte name. The three list handlers below read the same
		// layout.
		userInfo.id = NetUtils.ReadUInt(msdata);
		userInfo.rank = NetUtils.ReadUByte(msdata);
		userInfo.lastRank = NetUtils.ReadUByte(msdata);
		NetUtils.ReadUShort(msdata);
		userInfo.name = NetUtils.ReadString(msdata, 64);
		my = userInfo;
		UpdateRankList(my, data);
	}

	public void UpdateRankData_list(byte ucAmount, MemoryStream msdata)
	{
		if (data == null) {
			data = new List<MainRankData>();
		}
		// Replaces the whole list. If the player's own id appears, their row takes that entry's
		// rank and lastRank.
		data.Clear();
		for (int i = 0; i < ucAmount; i++)
		{
			MainRankData userInfo = new MainRankData();
			userInfo.id = NetUtils.ReadUInt(msdata);
			userInfo.rank = NetUtils.ReadUByte(msdata);
			userInfo.lastRank = NetUtils.ReadUByte(msdata);
			NetUtils.ReadUShort(msdata);
			userInfo.name = NetUtils.ReadString(msdata, 64);
			data.Add(userInfo);
			if (my != null && userInfo.id == my.id) {
				my.rank = userInfo.rank;
				my.lastRank = userInfo.lastRank;
			}
		}
		UpdateRankList(my, data);
	}

	public void UpdateRankData_append(byte ucAmount, MemoryStream msdata)
	{
		if (data == null) {
			data = new List<MainRankData>();
		}
		// Appends to the current list without clearing it.
		for (int i = 0; i < ucAmount; i++)
		{
			MainRankData userInfo = new MainRankData();
			userInfo.id = NetUtils.ReadUInt(msdata);
			userInfo.rank = NetUtils.ReadUByte(msdata);
			userInfo.lastRank = NetUtils.ReadUByte(msdata);
			NetUtils.ReadUShort(msdata);
			userInfo.name = NetUtils.ReadString(msdata, 64);
			data.Add(userInfo);
			if (my != null && userInfo.id == my.id) {
				my.rank = userInfo.rank;
				my.lastRank = userInfo.lastRank;
			}
		}
		UpdateRankList(my, data);
	}

	public void UpdateRankData_change(byte ucAmount, MemoryStream msdata)
	{
		if (data == null) {
			data = new List<MainRankData>();
		}
		// Replaces the last ucAmount entries. The list must hold at least ucAmount items, or
		// RemoveRange throws ArgumentException.
		data.RemoveRange(data.Count - ucAmount, ucAmount);
		for (int i = 0; i < ucAmount; i++)
		{
			MainRankData userInfo = new MainRankData();
			userInfo.id = NetUtils.ReadUInt(msdata);
			userInfo.rank = NetUtils.ReadUByte(msdata);
			userInfo.lastRank = NetUtils.ReadUByte(msdata);
			NetUtils.ReadUShort(msdata);
			userInfo.name = NetUtils.ReadString(msdata, 64);
			data.Add(userInfo);
			if (my != null && userInfo.id == my.id) {
				my.rank = userInfo.rank;
				my.lastRank = userInfo.lastRank;
			}

		}
		UpdateRankList(my, data);
	}
}
