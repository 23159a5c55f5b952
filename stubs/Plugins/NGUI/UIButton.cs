// Stand-in for NGUI's UIButton: a UIButtonColor that runs its onClick calls when clicked while it
// is enabled, and shows its normal sprite on the sprite of its object. It can be used while the
// component is enabled and its collider (if it has one) is; isEnabled turns the collider on or
// off and tints the button disabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] private string mNormalSprite = "";
    private bool mSpriteTaken;
    private bool mUsable = true;

    public override bool isEnabled
    {
        get
        {
            if (!enabled)
                return false;
            Collider c = GetComponent<Collider>();
            if (c != null)
                return c.enabled;
            Collider2D c2 = GetComponent<Collider2D>();
            return c2 != null ? c2.enabled : mUsable;
        }
        set
        {
            if (isEnabled == value)
                return;
            Collider c = GetComponent<Collider>();
            Collider2D c2 = GetComponent<Collider2D>();
            if (c != null)
                c.enabled = value;
            else if (c2 != null)
                c2.enabled = value;
            else
                mUsable = value;
            SetState(value ? State.Normal : State.Disabled);
        }
    }

    // The sprite shown in every state; until set it is the one the button's sprite shows.
    public string normalSprite
    {
        get
        {
            TakeSprite();
            return mNormalSprite;
        }
        set
        {
            mSpriteTaken = true;
            mNormalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
                sprite.spriteName = value;
        }
    }

    private void TakeSprite()
    {
        if (mSpriteTaken)
            return;
        mSpriteTaken = true;
        UISprite sprite = GetComponent<UISprite>();
        if (string.IsNullOrEmpty(mNormalSprite) && sprite != null)
            mNormalSprite = sprite.spriteName;
    }

    protected override void SetState(State value)
    {
        base.SetState(value);
        TakeSprite();
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && !string.IsNullOrEmpty(mNormalSprite))
            sprite.spriteName = mNormalSprite;
    }

    private void OnClick()
    {
        if (isEnabled)
            EventDelegate.Execute(onClick);
    }
}
