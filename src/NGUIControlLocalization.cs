/*
 * Supplies the current language and key-to-text lookups. The base TryGet always fails and writes
 * the key's decimal text, for example 42 becomes "42", so callers get a visible placeholder;
 * subclasses override it.
 */
using UnityEngine;

public class NGUIControlLocalization : MonoBehaviour
{
    protected string mLanguage = string.Empty;

    public string CurrentLanguage
    {
        get
        {
            return mLanguage;
        }
    }

    public virtual bool TryGet(int Key, ref string Value)
    {
        Value = Key.ToString();
        return false;
    }
}
