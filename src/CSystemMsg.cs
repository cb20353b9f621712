/*
 * Plain data holder pairing rectangle and texture arrays with a message string.
 */
using UnityEngine;

public class CSystemMsg
{
    public Rect[] m_rRect;
    public Texture[] m_tTexture;
    public string m_sMsg = string.Empty;
}
