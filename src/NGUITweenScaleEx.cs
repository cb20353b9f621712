/*
 * A scale tween that can also tell a set of NGUIUITableEx tables to reposition on every step while
 * the scale changes.
 */
using UnityEngine;

/// <summary>
/// Tween the object's scale.
/// </summary>
public class NGUITweenScaleEx : UITweener
{
    public bool updateTable = false;
    public NGUIUITableEx[] Tables = null;

    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    Transform mTrans;
    public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
    public Vector3 scale { get { return cachedTransform.localScale; } set { cachedTransform.localScale = value; } }

    /// <summary>
    /// Tween's current value.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished)
    {
        // This is a linear blend: a factor of 0.25 between scale 1 and 2 gives 1.25.
        scale = from * (1f - factor) + to * factor;

        if (updateTable)
        {
            if (Tables.Length == 0)
            {
                updateTable = false;
            }

            // updateTable turns itself off once the array is empty or holds no live table.
            bool tableEnd = true;
            foreach (NGUIUITableEx table in Tables)
            {
                if (table)
                {
                    tableEnd = false;
                    table.repositionNow = true;
                }
            }
            if (tableEnd)
            {
                updateTable = false;
            }
        }
    }
}
