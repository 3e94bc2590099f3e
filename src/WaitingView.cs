/*
 * A message-layer waiting view that spins its pointer while open and closes itself once a fixed
 * timer runs out. Its Init adds the same screen-covering background child as BackgroundView.
 */
using UnityEngine;

public class WaitingView : BaseView<WaitingView> {
	
	private Transform _pointer;
	private UILabel lblText;
	private uint _timerId;
	private uint cirlingTimeId;
	
	public override string prefabName {
		get {
			return "WaitingView";
		}
	}
	
	public override bool isFullUI {
		get {
			return false;
		}
	}
	
	public override ViewType viewType {
		get {
			return ViewType.NormalView;
		}
	}
	
	public override ViewLayer layerType {
		get {
			return ViewLayer.MessageUI;
		}
	}
	
	protected override void Init(){
		base.Init();
		_pointer = FindTransform("pointer");
		lblText = this.FindComponent<UILabel> ("LblText");
		GameObject bg = new GameObject();
		bg.name = "bg_mark";
		bg.transform.parent = transform;
		bg.transform.localScale = new Vector3(Screen.width*1.5f,Screen.height*1.5f);
		bg.AddComponent<BoxCollider>();
		bg.AddComponent<UISprite>();			
		bg.transform.localPosition = Vector3.zero;
		UIUtils.SetLayer(bg, layerType);
		SetActive(false);
	}

	protected override void HanderAfterOpenView() {
		base.HanderAfterOpenView();
		SetActive(true);
		//旋转效果
		if(cirlingTimeId > 0) {
			TimerHeap.DelTimer(cirlingTimeId);
		}
		// At 45 degrees per 100-unit tick, the pointer turns once every 8 ticks.
		cirlingTimeId = TimerHeap.AddTimer(0,100,Cirling);
	}
	
	protected override void HanderBeforeCloseView() {
		base.HanderBeforeCloseView();
		TimerHeap.DelTimer(_timerId);
		TimerHeap.DelTimer(cirlingTimeId);
		// Zero marks that no spin timer is running, which the check made on open relies on.
		cirlingTimeId = 0;
	}

	private void Cirling() {
		if(isOpened && _pointer!=null) {
			_pointer.Rotate(0,0,-45);
		}
	}
	/// <summary>
	/// Cancels any pending auto-close and, while the view is open, schedules CloseView after 15000
	/// timer units, so each opening restarts the limit.
	/// </summary>
	private void SetActive(bool isShow) {
		TimerHeap.DelTimer(_timerId);		
		if(isOpened) {
			_timerId = TimerHeap.AddTimer(15000, 0,
				() => {
					CloseView(0);
				}
			);
		}
	}
	
	public void SetText(string text) {
		lblText.text = text;
	}

}
