/*
 * Turns a UIButton into a hold-to-act button: OnPress sets a deadline pressActionTime seconds
 * ahead, and Update fires the onPress delegates once when the deadline passes while the press is
 * still held. Releasing cancels it and, if no drag occurred, sends OnPressEnd to dragTarget.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Button that fires its onPress delegates after being held down for pressActionTime seconds.
/// </summary>

public class UIButtonPress : UIButton
{
	void Update ()
	{
        if(_mPressedTime <= Time.time && _mIsPressing)
        {
            // If another button is current, nothing fires yet; since _mIsPressing stays true, the
            // check repeats next frame.
            if (UIButton.current == null)
            {
                UIButton.current = this;

                if (isEnabled) EventDelegate.Execute(onPress);
                
                UIButton.current = null;

                // Clearing the flag makes the action fire at most once per press.
                _mIsPressing = false;
            }
        }
	}

    bool IsMoueUp()
    {
        return Input.GetMouseButtonUp(0);
    }
    public GameObject target;
    public string clickFuncName = "OnClickEvent";
    public float pressActionTime = .5f;
    public List<EventDelegate> onPress = new List<EventDelegate>();
    private float _mPressedTime = float.MaxValue;

    bool _mIsPressing = false;
    bool _mIsDrag = false;

    protected override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);
        if (isEnabled)
        {
            if (isPressed)
            {
                // A press at Time.time 10 with pressActionTime 0.5 fires at 10.5 or later.
                _mPressedTime = Time.time + pressActionTime;
                _mIsDrag = false;
            }
            else
            {
                _mPressedTime = 0;
                // Any OnDrag call during this press suppresses OnPressEnd.
                if (!_mIsDrag && dragTarget)
                {
                    dragTarget.SendMessage("OnPressEnd", gameObject, SendMessageOptions.DontRequireReceiver);
                }
            }
            _mIsPressing = isPressed;
        }
    }

    protected override void OnDrag(Vector2 drag)
    {
        base.OnDrag(drag);
        _mIsDrag = true;
    }
}
