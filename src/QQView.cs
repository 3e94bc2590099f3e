using UnityEngine;

/// <summary>
/// Shows a small, non-full-screen panel with a join button that opens a configured URL and a close
/// button that closes the view.
/// </summary>
public class QQView : BaseView<QQView>
{
	private Button btnQQ;
    private UIButton btnClose;

	public override string prefabName {
		get {
            return "QQView";
		}
	}

	public override bool isFullUI {
		get {
			return false;
		}
	}

    public override ViewType viewType
    {
        get
        {
            return ViewType.NormalView;
        }
    }

    public override ViewLayer layerType
    {
        get
        {
            return ViewLayer.UI2;
        }
    }

	protected override void Init ()
    {
		base.Init ();

		// The join button uses the Button onClick event, while the close button is wired through
		// an EventDelegate callback.
		btnQQ = FindComponent<Button>("JionBtn"); btnQQ.onClick += ClickBtnQQ;
        btnClose = FindComponent<UIButton>("CloseBtn");
        EventDelegate.Add(btnClose.onClick, new EventDelegate.Callback(ClosePanel));   
	}
    
    void ClickBtnQQ(GameObject go)
    {
        // Nothing opens when the configured URL is null or empty.
        if (!string.IsNullOrEmpty(World.cfg.qqUrl))
            Application.OpenURL(World.cfg.qqUrl);
    }
    private void ClosePanel()
    {
        CloseView();
    }
}
