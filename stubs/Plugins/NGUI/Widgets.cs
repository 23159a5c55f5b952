// Stand-in for NGUI's widget kinds UILabel, UISprite, UI2DSprite and UITexture: each keeps what it
// would show (text, sprite name, sprite, texture and its UV rect), as the game's scripts set it.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] private string mText = "";

    // A null text is kept as empty, as an empty label shows.
    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

public class UISprite : UIWidget
{
    [SerializeField] private string mSpriteName = "";

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }
}

public class UI2DSprite : UIWidget
{
    [SerializeField] private Sprite mSprite;

    public Sprite sprite2D
    {
        get { return mSprite; }
        set { mSprite = value; }
    }
}

public class UITexture : UIWidget
{
    [SerializeField] private Texture mTexture;
    [SerializeField] private Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    // The part of the texture shown, in UV units.
    public Rect uvRect
    {
        get { return mRect; }
        set { mRect = value; }
    }
}
