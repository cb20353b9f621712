/*
 * Drives a set of NGUIRotator components from this object's movement. Each update with
 * EnableUpdate on compares localPosition with the last pass's value and hands every live rotator
 * RotateAngles scaled by that movement. The first pass, or any pass after one that ended at the
 * origin, instead gives the rotators the unscaled angles with zero duration. Updating turns itself
 * off when there are no rotators, when DistanceModifier is 0, or when a movement pass finds no
 * live rotator.
 */
using UnityEngine;


public class NGUIMutiRotatorController : NGUIControlBase
{
    public bool EnableUpdate = false;
    public bool IsInverted = false;

    public NGUIRotator[] Rotators;

    public float DistanceModifier = 25f;
    public float Duration = 1.0f;
    public Vector3 RotateAngles = Vector3.zero;
    private Vector3 m_DeltaPosition = Vector3.zero;

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        if (EnableUpdate)
        {
            UpdateRotators();
        }
    }

    private void UpdateRotators()
    {
        if (!this.EnableUpdate)
        {
            return;
        }

        if (this.Rotators.Length == 0)
        {
            this.EnableUpdate = false;
            return;
        }
        if (this.DistanceModifier == 0)
        {
            this.EnableUpdate = false;
            return;
        }


        if (m_DeltaPosition != Vector3.zero)
        {
            m_DeltaPosition = transform.localPosition - m_DeltaPosition;
            float distance = m_DeltaPosition.sqrMagnitude;
            // The squared distance is divided by DistanceModifier. A move of (2,0,0) with the
            // default 25 gives 4/25 = 0.16, made negative because x grew, and IsInverted flips the
            // sign back.
            distance /= DistanceModifier;
            if (m_DeltaPosition.x > 0 ||
                m_DeltaPosition.y > 0 ||
                m_DeltaPosition.z > 0
                )
            {
                distance *= -1;
            }
            if (this.IsInverted)
            {
                distance *= -1;
            }

            Vector3 angles = this.RotateAngles;
            angles *= distance;

            bool bIsEnable = false;
            foreach (NGUIRotator rotator in Rotators)
            {
                if (rotator)
                {
                    bIsEnable = true;
                    rotator.RotateAngles = angles;
                    rotator.Duration = this.Duration;
                }
            }
            if (!bIsEnable)
            {
                this.EnableUpdate = false;
            }
        }
        else
        {
            foreach (NGUIRotator rotator in Rotators)
            {
                if (rotator)
                {
                    rotator.RotateAngles = this.RotateAngles;
                    rotator.Duration = 0;
                }
            }
        }

        m_DeltaPosition = transform.localPosition;
    }
}
