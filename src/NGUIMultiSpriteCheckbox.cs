/*
 * A UICheckbox variant that keeps its own checked state and fades a whole set of sprites, plus the
 * base checkSprite, along with it. The isChecked setter filters requests through the radio-group
 * rule and passes them to Set. Before Awake, Set writes the state and alphas directly. Afterwards
 * it unchecks the other boxes of the same radio group, tweens the alphas, notifies the receiver
 * and plays the animation.
 */
using System;
using UnityEngine;

public class NGUIMultiSpriteCheckbox : UICheckbox
{
    public UISprite[] MultiCheckSprites;

    private bool mStartedEx = false;
    private bool mCheckedEx = true;

    public override bool isChecked
    {
        get
        {
            return mCheckedEx;
        }
        set
        {
            // A started box in a radio group with optionCanBeNone off ignores false, so a checked
            // option can only be cleared by checking another one.
            if (radioButtonRoot == null || value || optionCanBeNone || !mStartedEx)
                Set(value);
        }
    }

    /// <summary>
    /// startsChecked sets the initial alphas without a tween. Once mStartedEx is true, Set takes
    /// the animated branch.
    /// </summary>
    private void Awake()
    {
        if (MultiCheckSprites.Length > 0)
        {
            foreach (UISprite cSprite in MultiCheckSprites)
            {
                if (cSprite != null)
                {
                    cSprite.alpha = startsChecked ? 1f : 0f;
                }
            }
        }
        mCheckedEx = startsChecked;
        mStartedEx = true;
    }

    void OnDestroy()
    {
        MultiCheckSprites = null;
    }

    void Set(bool state)
    {
        // Until Awake sets mStartedEx, every Set takes this branch. The alpha
        // changes at once, with no tween, event or animation.
        if (!mStartedEx)
        {
            mCheckedEx = state;
            startsChecked = state;
            if (checkSprite != null) 
                checkSprite.alpha = state ? 1f : 0f;
            if (MultiCheckSprites.Length > 0)
            {
                foreach (UISprite cSprite in MultiCheckSprites)
                {
                    if (cSprite != null)
                    {
                        cSprite.alpha = startsChecked ? 1f : 0f;
                    }
                }
            }
        }
        else if (mCheckedEx != state)
        {
            // Checking a box clears every other UICheckbox under the same radioButtonRoot.
            // Unchecking touches no other box.
            if (radioButtonRoot != null && state)
            {
                UICheckbox[] boxes = radioButtonRoot.GetComponentsInChildren<UICheckbox>(true);
                for (int i = 0, imax = boxes.Length; i < imax; ++i)
                {
                    UICheckbox cb = boxes[i];
                    if (cb != this && cb.radioButtonRoot == radioButtonRoot)
                    {
                        // A started box of a group that needs one option refuses a plain uncheck,
                        // so that rule is lifted for this call.
                        bool bCanBeNone = cb.optionCanBeNone;
                        cb.optionCanBeNone = true;
                        cb.isChecked = false;
                        cb.optionCanBeNone = bCanBeNone;
                    }
                }
            }

            // The state is stored before the message goes out, so a receiver reading isChecked
            // sees the new value.
            mCheckedEx = state;

            if (checkSprite != null)
            {
                Color c = checkSprite.color;
                c.a = mCheckedEx ? 1f : 0f;
                TweenColor.Begin(checkSprite.gameObject, 0.2f, c);
            }
            if (MultiCheckSprites.Length > 0)
            {
                foreach (UISprite cSprite in MultiCheckSprites)
                {
                    if (cSprite != null)
                    {
                        Color c = cSprite.color;
                        c.a = mCheckedEx ? 1f : 0f;
                        TweenColor.Begin(cSprite.gameObject, 0.2f, c);
                    }
                }
            }

            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            {
                // current names this box to the receiver for the duration of SendMessage.
                current = this;
                eventReceiver.SendMessage(functionName, mCheckedEx, SendMessageOptions.DontRequireReceiver);
            }

            if (checkAnimation != null)
            {
                ActiveAnimation.Play(checkAnimation, state ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse);
            }
        }
    }
}
