/*
 * Places an object at a configured pose. Show applies RePosition, ReAngle and ReScale and puts the
 * optional label at the new position plus LabelOffset. Hide and Reset both return the transform to
 * origin, with no rotation and unit scale, but only Hide also calls the base hide.
 */
using UnityEngine;

public class K2UIPCTransformControl : NGUIVisibleControlBase
{
    public UILabel Label;

    public Vector3 RePosition = Vector3.zero;
    public Vector3 ReAngle = Vector3.zero;
    public Vector3 ReScale = Vector3.one;
    public Vector3 LabelOffset = Vector3.zero;
    public void Reset()
    {
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;
    }

    public override void Show()
    {
        transform.localPosition = RePosition;
        transform.localEulerAngles = ReAngle;
        transform.localScale = ReScale;
        if (Label)
        {
            // The label's local position is built from this object's local position, so
            // LabelOffset lines up only when both share a parent.
            Label.gameObject.transform.localPosition = transform.localPosition + LabelOffset;
        }
        base.Show();
    }

    public override void Hide()
    {
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;
        base.Hide();
    }

	// 回收資源
    protected override void OnControlDespose()
    {
        base.OnControlDespose();
        Label = null;
    }
}
