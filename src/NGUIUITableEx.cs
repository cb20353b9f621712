using UnityEngine;

/// <summary>
/// NGUI table that NGUITweenScaleEx asks to lay out again (repositionNow) on every step of a
/// scale tween, so the rows follow the changing sizes. The layout itself is UITable's.
/// </summary>
public class NGUIUITableEx : UITable
{
}
