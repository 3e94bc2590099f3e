/*
 * Wraps one selectable avatar icon. The constructor reparents the object, sets its sprite and
 * hides its selection flag; a click then passes the index to UserInfoView unless the item is
 * already selected.
 */
using UnityEngine;

public class UserHeadItem : ItemView {
    private UISprite icon;
    private UISprite flag;
    public int idx;
    private bool isSelected;
    private Button cButon;

    public UserHeadItem(Transform parent, GameObject go, string spiteName, int index) {
        idx = index;
        transform = go.transform;
        transform.parent = parent;
        transform.gameObject.layer = parent.gameObject.layer;

        FillNameData(transform);
        icon = FindComponent<UISprite>("headicon");
        icon.spriteName = spiteName;
        flag = FindComponent<UISprite>("selectedFlag");
        NGUITools.SetActive(flag, false);
        cButon = go.GetComponent<Button>();
        cButon.onClick += SelectItem;
    }

    private void SelectItem(GameObject go) {
        if (!isSelected)
            UserInfoView.Instance.SelectHeadAvater(idx);
    }

    public bool IsSelected {
        // Write-only: stores the state that gates SelectItem and shows the flag to match.
        set {
            isSelected = value;
            NGUITools.SetActive(flag, value);
        }
    }
}
