// Stand-in for NGUI's UITweener and the tweens TweenPosition, TweenScale and TweenAlpha. While
// enabled, a tween moves its factor from 0 to 1 (or back, played in reverse) over its duration,
// on the clock without the time scale unless told otherwise, and applies from..to by that factor.
// A tween played once disables itself at its end and then runs its onFinished calls, with
// UITweener.current set to it; a loop starts over and a ping-pong turns round.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    // The tween whose onFinished calls are running.
    public static UITweener current;

    public Style style = Style.Once;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float mFactor;
    private float mSign = 1f;

    public float tweenFactor
    {
        get { return mFactor; }
        set
        {
            mFactor = Mathf.Clamp01(value);
            Sample();
        }
    }

    public Direction direction
    {
        get { return mSign < 0f ? Direction.Reverse : Direction.Forward; }
    }

    private void Update()
    {
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        mFactor += (duration > 0f ? delta / duration : 1f) * mSign;
        bool finished = false;
        if (style == Style.Loop)
        {
            if (mFactor > 1f || mFactor < 0f)
                mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 2f - mFactor;
                mSign = -mSign;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mSign = -mSign;
            }
            mFactor = Mathf.Clamp01(mFactor);
        }
        else if (mSign > 0f ? mFactor >= 1f : mFactor <= 0f)
        {
            mFactor = Mathf.Clamp01(mFactor);
            finished = true;
        }
        Sample();
        if (!finished)
            return;
        // Disabled before the calls, so that a call may play it again.
        enabled = false;
        UITweener before = current;
        current = this;
        EventDelegate.Execute(onFinished);
        current = before;
    }

    public void PlayForward()
    {
        Play(1f);
    }

    public void PlayReverse()
    {
        Play(-1f);
    }

    private void Play(float sign)
    {
        mSign = sign;
        enabled = true;
    }

    // Back to the start of the way it plays: 0 forward, 1 in reverse.
    public void ResetToBeginning()
    {
        mFactor = mSign < 0f ? 1f : 0f;
        Sample();
    }

    // The onFinished calls become this one alone.
    public void SetOnFinished(EventDelegate.Callback del)
    {
        onFinished.Clear();
        onFinished.Add(new EventDelegate(del));
    }

    // Starts the tween afresh, forward from 0.
    protected void Restart(float newDuration)
    {
        duration = newDuration;
        mFactor = 0f;
        mSign = 1f;
        enabled = true;
    }

    private void Sample()
    {
        OnUpdate(mFactor);
    }

    protected abstract void OnUpdate(float factor);
}

// Moves its object's local position.
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = from * (1f - factor) + to * factor;
    }

    // Tweens the object from where it is to the position over the duration, reusing its
    // TweenPosition if it has one.
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = go.GetComponent<TweenPosition>();
        if (tween == null)
            tween = go.AddComponent<TweenPosition>();
        tween.from = go.transform.localPosition;
        tween.to = pos;
        tween.Restart(duration);
        return tween;
    }
}

// Scales its object.
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = from * (1f - factor) + to * factor;
    }
}

// Fades the widget or panel on its object.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null)
            rect.alpha = Mathf.Lerp(from, to, factor);
    }
}
