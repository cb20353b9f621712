/*
 * Keeps a static registry of live control roots and broadcasts localization to each of them. Roots
 * register in Awake and unregister in OnDestroy. Localization sends OnLocalization to every
 * component in each root's hierarchy, where NGUIControlBase receives it.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIControlRoot : MonoBehaviour
{
    static List<NGUIControlRoot> mRoots = new List<NGUIControlRoot>();
    static public List<NGUIControlRoot> list { get { return mRoots; } }

    void Awake()
    {
        mRoots.Add(this);
    }

    void OnDestroy()
    {
        mRoots.Remove(this);
    }

    static public void Localization(NGUIControlLocalization localization)
    {
        if(localization == null)
            return;

        foreach (NGUIControlRoot root in mRoots)
        {
            // A destroyed root compares equal to null in Unity, so it is skipped even if it is
            // still listed.
            if (root != null)
                root.BroadcastMessage("OnLocalization", localization);
        }
    }
}
