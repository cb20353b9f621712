/*
 * Keeps a second UILabel as a drop shadow behind LabelReference: one depth lower, black, and
 * offset by DisplaceOffset. Its scale, pivot and font match the main label when SameSize,
 * SamePivot and SameFont are set. Text and font-size changes are copied through the overrides.
 * Setting AdjustingShadow to true re-places the shadow, and every LocalPosition set does this.
 */
using UnityEngine;

public class NGUIShadowLabel : NGUIControlLabel
{
    public UILabel ShadowLabel;
    public Vector2 DisplaceOffset = new Vector2(1, -1);
    public bool SameSize = true;
    public bool SamePivot = true;
    public bool SameFont = true;

    protected override void OnControlStart()
    {
        base.OnControlStart();

        if (LabelReference && ShadowLabel)
        {
            // One depth lower makes the shadow draw under the main label.
            ShadowLabel.depth = LabelReference.depth - 1;
            ShadowLabel.cachedTransform.localScale = LabelReference.cachedTransform.localScale;
            this.ShadowDisplace = DisplaceOffset;
            this.AdjustingShadow = true;
            ShadowLabel.color = Color.black;
        }
    }

    protected override void OnControlDespose()
    {
        base.OnControlDespose();
        this.ShadowLabel = null;
    }


    public override string text
    {
        get
        {
            return base.text;
        }
        set
        {
            base.text = value;
            if (ShadowLabel)
            {
                ShadowLabel.text = value;
            }
        }
    }

    public override Vector3 LocalPosition
    {
        get
        {
            return base.LocalPosition;
        }
        set
        {
            base.LocalPosition = value;
            this.AdjustingShadow = true;
        }
    }

    public override Vector2 FontSize
    {
        get
        {
            return base.FontSize;
        }
        set
        {
            base.FontSize = value;
            if (ShadowLabel)
            {
                ShadowLabel.cachedTransform.localScale = value;
            }
        }
    }

    /// <summary>
    /// Setting ShadowDisplace only stores the offset. The shadow moves on the next AdjustingShadow
    /// = true.
    /// </summary>
    public Vector2 ShadowDisplace
    {
        get
        {
            return this.DisplaceOffset;
        }
        set
        {
            this.DisplaceOffset = value;
        }
    }
    /// <summary>
    /// A write-only trigger. Assigning true moves the shadow to the label's local position plus the
    /// offset, so a label at (10,20,0) with the default (1,-1) puts the shadow at (11,19,0).
    /// Assigning false does nothing.
    /// </summary>
    public bool AdjustingShadow
    {
        set
        {
            if (value && ShadowLabel && LabelReference)
            {
                Vector3 pos = DisplaceOffset;
                ShadowLabel.cachedTransform.localPosition = LabelReference.cachedTransform.localPosition + pos;

                if (SameSize)
                {
                    ShadowLabel.cachedTransform.localScale = LabelReference.cachedTransform.localScale;
                }
                if (SamePivot)
                {
                    ShadowLabel.pivot = LabelReference.pivot;
                }
                if (SameFont)
                {
                    ShadowLabel.font = LabelReference.font;
                }
            }
        }
    }
}
