/*
 * Supplies parent objects for new views: Awake records this component's object, and
 * GetParentObject returns mainui for main views and that object otherwise.
 */
using UnityEngine;

public enum ViewType {
	MainView,       //主界面Panel
    NormalView,     //非主界面Panel
    FestivalView    //节日Panel
}

public class ViewTree : MonoBehaviour {

    public static GameObject go;
    public static GameObject mainui;
    public static GameObject defaultui;

	void Awake() {
		go = this.gameObject ;
	}

	public static GameObject GetParentObject(ViewType type) {
		switch (type) {
            case ViewType.MainView:
                return mainui;
            default:
                return go;
		}
	}
    
}
