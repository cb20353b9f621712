/*
 * Starts a localization pass for every registered control root, using the NGUIControlLocalization
 * on this object. The pass runs once at Start and again whenever the DebugToLocalize inspector
 * toggle is set. The toggle resets itself after one run.
 */
using UnityEngine;

/// <summary>
/// The required component guarantees that ControlLocalization finds a localization on the same
/// object.
/// </summary>
[RequireComponent(typeof(NGUIControlLocalization))]
public class NGUIControlLocalizer : MonoBehaviour
{
    public bool DebugToLocalize;

    protected NGUIControlLocalization m_Localization;

    public NGUIControlLocalization ControlLocalization
    {
        get
        {
            if (m_Localization == null)
                m_Localization = GetComponent <NGUIControlLocalization>();

            return m_Localization;
        }
    }


    void Start()
    {
        Localize();
    }

    void Update()
    {
        if (DebugToLocalize)
        {
            DebugToLocalize = false;
            Localize();
        }
    }

    public void Localize()
    {
        if (ControlLocalization)
        {
            // Every root receives this pass, not only the hierarchy this localizer belongs to.
            NGUIControlRoot.Localization(ControlLocalization);
        }
    }
}
