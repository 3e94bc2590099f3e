/*
 * Forwards NGUI's OnClick and OnPress messages to the onClick and onPress delegates, passing this
 * GameObject. Child labels are looked up by name on every access.
 */
using System;
using UnityEngine;

/// <summary>
/// 按钮: 收到NGUI的OnClick/OnPress消息时回调
/// </summary>
public class Button : MonoBehaviour
{
    public Action<GameObject> onClick;
    public Action<GameObject, bool> onPress;

    /// <summary>
    /// 子物体label上的文字
    /// </summary>
    public UILabel label
    {
        get { return FindLabel("label"); }
    }

    /// <summary>
    /// 选中状态下显示的文字
    /// </summary>
    public UILabel labelClick
    {
        get { return FindLabel("labelClick"); }
    }

    UILabel FindLabel(string name)
    {
        Transform t = transform.Find(name);
        // Returns null when there is no child of that name or the child has no UILabel.
        return t == null ? null : t.GetComponent<UILabel>();
    }

    /// <summary>
    /// 高亮状态: 按钮的图片变亮
    /// </summary>
    public void SetHighLightState(bool state)
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null)
        {
            // When not highlighted, the sprite is tinted to 70% grey with full alpha. Without a
            // UISprite nothing changes.
            sprite.color = state ? Color.white : new Color(0.7f, 0.7f, 0.7f, 1f);
        }
    }

    void OnClick()
    {
        // With no delegate assigned, the message is ignored.
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }
}
