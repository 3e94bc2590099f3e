// Stand-in for NGUI: the input side the game uses (UICamera.hoveredObject, UIInput, UIToggle, UIButton with
// its onClick EventDelegate list, EventDelegate, and this project's ButtonClickSoundType beside UIButton).
// The console of the UnityEngine stand-in sends NGUI's OnClick/OnPress/OnDrag messages and sets
// UICamera.hoveredObject, UIInput.value and UIInput.isSelected.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject { get; set; }
}

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback mCallback;

    private EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
            return null;
        foreach (EventDelegate d in list)
        {
            if (d.mCallback == callback)
                return d;
        }
        EventDelegate ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }

    internal static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (d.mCallback != null)
                d.mCallback();
        }
    }
}

public enum ButtonClickSoundType
{
    NoClick,
    Normal,
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public ButtonClickSoundType soundType = ButtonClickSoundType.Normal;

    void OnClick()
    {
        EventDelegate.Execute(onClick);
    }
}

public class UIInput : MonoBehaviour
{
    private string mValue = string.Empty;
    private bool mSelected;

    // As in NGUI, the typed value shows in the input's label: here the first UILabel below it.
    private UILabel label
    {
        get
        {
            UILabel[] labels = GetComponentsInChildren<UILabel>(true);
            return labels.Length > 0 ? labels[0] : null;
        }
    }

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? string.Empty;
            UILabel l = label;
            if (l != null)
                l.text = mValue;
        }
    }

    public bool isSelected
    {
        get { return mSelected; }
        set { mSelected = value; }
    }
}

public class UIToggle : MonoBehaviour
{
    public bool value { get; set; }
}
