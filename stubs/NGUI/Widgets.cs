// Stand-in for NGUI: the widgets the game uses (UIRect, UIWidget, UILabel, UISprite, UIPanel) with the
// members it calls. Nothing is drawn; the console's `screen` command prints what they show.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    private int mWidth = 100;
    private int mHeight = 100;
    private Color mColor = Color.white;

    public virtual int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
    }

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public void SetDimensions(int w, int h)
    {
        mWidth = w;
        mHeight = h;
    }
}

public class UILabel : UIWidget
{
    private string mText = string.Empty;
    private int mFontSize = 20;
    private Color mEffectColor = Color.white;

    public string text
    {
        get { return mText; }
        set { mText = value ?? string.Empty; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; }
    }

    // The label resizes to its text: half the font size a narrow character, the full size a wide one,
    // NGUI colour markup ([rrggbb], [-]) left out; the widest line counts.
    public override int width
    {
        get
        {
            if (mText.Length == 0)
                return base.width;
            int widest = 0;
            foreach (string line in mText.Split('\n'))
            {
                int w = 0;
                for (int i = 0; i < line.Length; i++)
                {
                    char c = line[i];
                    if (c == '[')
                    {
                        int close = line.IndexOf(']', i);
                        if (close == i + 2 && line[i + 1] == '-' || close == i + 7)
                        {
                            i = close;
                            continue;
                        }
                    }
                    w += c < 0x2E80 ? mFontSize / 2 : mFontSize;
                }
                if (w > widest)
                    widest = w;
            }
            return widest;
        }
        set { base.width = value; }
    }
}

public class UISprite : UIWidget
{
    private string mSpriteName = string.Empty;
    private float mFillAmount = 1f;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Max(0f, Mathf.Min(1f, value)); }
    }
}

public class UIPanel : UIRect
{
    private float mAlpha = 1f;
    private int mDepth;
    private Vector2 mClipOffset = Vector2.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    // An unclipped panel spans the screen.
    public float width
    {
        get { return Screen.width; }
    }
}
