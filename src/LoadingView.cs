/*
 * A top-layer, full-screen loading view that animates a progress bar each frame. Progress climbs
 * on its own and slows as it grows, then holds at 99% until LoadFinish is called, after which it
 * runs to 100% and closes. Opening the view resets progress and hides the default UI, and
 * isStopLoading freezes the bar.
 */
using UnityEngine;

public class LoadingView : BaseView<LoadingView> {

	/// <summary>
	/// Width of the bar in local units; both the fill panel's clip offset and the star's shift are
	/// this times the progress.
	/// </summary>
	private const int FG_LEN = 754;

	private float loadingNum;
	private bool isShouldClose;

	private UILabel loadingInfo;
	private UIPanel loadingFgMark;
	private UISprite loadingStar;
	private Vector3 loadingStarPos;
	private float closeDuration;

	public override string prefabName {
		get {
			return "LoadingView";
		}
	}

	public override bool isFullUI {
		get {
			return true;
		}
	}

	public override ViewType viewType {
		get {
			return ViewType.NormalView;
		}
	}
	
	public override ViewLayer layerType {
		get {
			return ViewLayer.TopUI;
		}
	}

	public bool isLogin { get; set; }
	public bool isStopLoading { get; set; }
	
	protected override void Init(){
		loadingInfo = this.FindComponent<UILabel> ("loading_info2");
		loadingFgMark = this.FindComponent<UIPanel> ("loading_fgcontain");
		loadingStar = this.FindComponent<UISprite> ("loadingStar");
		loadingStarPos = loadingStar.gameObject.transform.localPosition;
	}

	protected override void HanderAfterOpenView (){
		loadingNum = 0;
		isShouldClose = false;
		loadingInfo.text = "游戏资源正在加载：0%";
		ViewTree.defaultui.SetActive (false);
	}

	public override void CloseView (float duration = 0){
		loadingNum = 0;
		base.CloseView (duration);
	}

	public override void Update () {
		//动画表现
		if(isOpened == false || isStopLoading) {
			if(isShouldClose && isOpened) {
				CloseView(closeDuration);
			}
			return;
		}
		// Per-frame step is 0.008 below 0.4, 0.004 from 0.4 to 0.7 and 0.002 above 0.7, so 0.4
		// takes about 50 frames, 0.7 about 75 more and 0.99 about 145 more; after LoadFinish it
		// gains 0.1 a frame.
		if(isShouldClose) {
			loadingNum += 0.1f;
		}
		else if(loadingNum < 0.4f) {
			loadingNum += 0.008f;
		}
		else if(loadingNum > 0.7f) {
			loadingNum += 0.002f;
		}
		else {
			loadingNum += 0.004f;
		}
		
		loadingNum = loadingNum > 1 ? 1 : loadingNum;
		
		if(loadingNum >= 0.99f && isShouldClose == false) {
			loadingNum = 0.99f;
		}
		
		// At progress 0 the offset is -754 and the fill is hidden; at 1 the offset is 0 and the
		// fill shows in full.
		loadingFgMark.clipOffset = new Vector2(FG_LEN * (loadingNum) - FG_LEN,0);
		loadingStar.gameObject.transform.localPosition = loadingStarPos + new Vector3(FG_LEN * (loadingNum),0,0);
		loadingInfo.text = "游戏资源正在加载：" + ((int)(loadingNum*100)) + "%";

		if(loadingNum >= 1 && isShouldClose) {
			isShouldClose = false;
			CloseView(closeDuration);
		}
	}
	
	public void LoadFinish(float closeAplhaDuration = 0) {
		// Ignored when the view is not open; otherwise the duration is kept for the CloseView that
		// Update makes once the bar reaches 1.
		if(isOpened) {
			closeDuration = closeAplhaDuration;
			isShouldClose = true;
		}
	}
	
	public void SdkLoginStats(bool isSdkLogin) {
		isLogin = isSdkLogin;
		// In the Windows editor the platform server login runs in place of the SDK login.
		if(Application.platform == RuntimePlatform.WindowsEditor) {
			World.main.PlatformServerLogin();
		}
		else {
			Com.SDK.SDKManager.SDKLogin();
		}
	}
	
	private void ClickSdkLogin(GameObject obj) {
		if(Application.platform == RuntimePlatform.WindowsEditor) {
			World.main.PlatformServerLogin();
		}
		else {
			Com.SDK.SDKManager.SDKLogin();
		}
	}

}
