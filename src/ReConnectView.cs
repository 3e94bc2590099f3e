/*
 * Shows a confirm-layer popup with a message and a looping bar. ShowMiddleDontClose opens the view
 * and then sets the text. The per-frame Update slides the bar panel's clip window to animate it.
 */
using UnityEngine;


public class ReConnectView : BaseView<ReConnectView>
{

    UILabel lblText;
    UIPanel panel;

    float closeDuration;

    /// <summary>
    /// Animation phase, running from 0.1 up to about 1 and then wrapping back to 0.1.
    /// </summary>
    float num = 0.1f;

    public override string prefabName
    {
        get
        {
            return "ReConnectView";
        }
    }

    public override bool isFullUI
    {
        get
        {
            return false;
        }
    }
	
	public virtual bool isMutexUI
	{
		get{ return true;}	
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
            return ViewLayer.ConfirmUI;
        }
    }

    protected override void Init()
    {
        base.Init();

        lblText = FindComponent<UILabel>("LblMiddleText");
        panel = FindComponent<UIPanel>("Loadingbar");
    }

    public override void Update()
    {
        // Each frame adds 0.03, so one sweep takes about 30 frames.
        num += 0.03f;
        if (num > 1)
        {
            num = 0.1f;
        }
        // The offset is width × (num − 1). For a 200-wide panel, num 0.1 gives −180 and num 1.0
        // gives 0, sliding the clip window right across the bar.
        panel.clipOffset = new Vector2(panel.width * (num - 1), 0);
    }

    public void ShowMiddleDontClose(string content)
    {
        OpenView();
        lblText.text = content;
    }
}
