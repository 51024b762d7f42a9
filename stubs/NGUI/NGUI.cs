// A small working replacement of the NGUI widgets, buttons and events that src/ uses.
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback();

public class UIPanel : MonoBehaviour
{
    public bool hasClipping;
    // Centre in x and y, size in z and w.
    public Vector4 finalClipRegion;
}

public static class NGUITools
{
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null) return found;
        }
        return null;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }
}

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}

public class UISprite : MonoBehaviour
{
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UITexture : MonoBehaviour
{
    public Rect uvRect = new Rect(0, 0, 1, 1);
}

public class UIButton : MonoBehaviour
{
    public enum State { Normal, Pressed }

    public static UIButton current;
    public GameObject dragTarget;
    // What the button shows.
    public State state = State.Normal;

    public bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (isEnabled) state = isPressed ? State.Pressed : State.Normal;
    }

    protected virtual void OnDrag(Vector2 delta)
    {
    }
}

public class EventDelegate
{
    public Callback callback;
    public bool oneShot;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        var del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }

    // A one-shot delegate leaves the list before it runs.
    public static void Execute(List<EventDelegate> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            EventDelegate del = list[i];
            if (del.oneShot) list.RemoveAt(i--);
            if (del.callback != null) del.callback();
        }
    }
}

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float mFactor;
    private bool mForward = true;
    private bool mPlaying;

    public void ResetToBeginning()
    {
        mFactor = mForward ? 0f : 1f;
        OnUpdate(mFactor);
    }

    public void Play(bool forward)
    {
        mForward = forward;
        mPlaying = true;
        enabled = true;
    }

    void Update()
    {
        if (!mPlaying) return;
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        mFactor = System.Math.Clamp(mFactor + (mForward ? step : -step), 0f, 1f);
        OnUpdate(mFactor);
        if (mForward ? mFactor >= 1f : mFactor <= 0f)
        {
            // The tweener stays enabled when it stops, whereas NGUI's one-shot tweener disables
            // itself on finishing.
            mPlaying = false;
            EventDelegate.Execute(onFinished);
        }
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    public float value = 1f;

    protected override void OnUpdate(float factor)
    {
        // Only this field changes here, whereas NGUI's TweenAlpha applies the value to the alpha
        // of its widget or panel.
        value = from + (to - from) * factor;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}
