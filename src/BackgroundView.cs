/*
 * A base-layer view that is not full-screen and is loaded from its named prefab; its Init adds a
 * screen-covering background child under the view.
 */
using UnityEngine;

public class BackgroundView : BaseView<BackgroundView> {
	
	private Transform _pointer;
	private UILabel lblText;
	private uint _timerId;
	
	public override string prefabName {
		get {
			return "BackgroundView";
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
			return ViewLayer.BaseUI;
		}
	}

	protected override void Init(){
		base.Init();
		// The child is scaled in local units to 1.5 times the screen on both axes, so a 1280x720
		// screen gives 1920x1080, and it is put on the view's own layer.
		GameObject bg = new GameObject();
		bg.name = "bg_mark";
		bg.transform.parent = transform;
		bg.transform.localScale = new Vector3(Screen.width*1.5f,Screen.height*1.5f);
		bg.AddComponent<BoxCollider>();
		bg.AddComponent<UISprite>();			
		bg.transform.localPosition = Vector3.zero;
		UIUtils.SetLayer(bg, layerType);
	}

	protected override void LoadViewCallback (GameObject prefab) {
		base.LoadViewCallback (prefab);
	}

}
