// Stand-in for NGUI's tweens (UITweener, TweenScale, TweenAlpha). Nothing animates here: Begin sets the end
// value at once and returns the tweener; a scale tween keeps its end value until its duration is over, as a
// running tween would end there.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
        BounceIn,
        BounceOut,
    }

    public Method method = Method.Linear;

    // Back to the start value.
    public abstract void ResetToBeginning();
}

public class TweenScale : UITweener
{
    private Vector3 from = Vector3.one;
    private Vector3 to = Vector3.one;
    private float endTime;

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = go.GetComponent<TweenScale>();
        if (tween == null)
            tween = go.AddComponent<TweenScale>();
        tween.from = go.transform.localScale;
        tween.to = scale;
        tween.endTime = Time.time + duration;
        go.transform.localScale = scale;
        return tween;
    }

    void Update()
    {
        if (Time.time <= endTime)
            transform.localScale = to;
    }

    public override void ResetToBeginning()
    {
        endTime = 0f;
        transform.localScale = from;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = go.GetComponent<TweenAlpha>();
        if (tween == null)
            tween = go.AddComponent<TweenAlpha>();
        UIRect rect = go.GetComponent<UIRect>();
        tween.from = rect != null ? rect.alpha : 1f;
        if (rect != null)
            rect.alpha = alpha;
        return tween;
    }

    public override void ResetToBeginning()
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null)
            rect.alpha = from;
    }
}
