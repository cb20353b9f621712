/*
 * Holds one tile's style, label, link and reward, and lays out its 144-unit square with a 57-high
 * label strip directly beneath it on a grid.
 */
using UnityEngine;

public class CMoreGame
{
    public Rect m_rRect = new Rect(0f, 0f, 144f, 144f);
    public Rect m_rLabelRect = new Rect(0f, 0f, 144f, 70f);

    public int m_iRow = 1;
    public int m_iCol = 1;

    public int m_iReward = 5;

    public string m_sStyle = string.Empty;
    public string m_sLabel = string.Empty;
    public string m_sURL = string.Empty;
    public void SetRect(int iRow, int iCol)
    {
        m_iRow = iRow;
        m_iCol = iCol;

        // Row 2, column 1 gives x = (1) * (144 + 64) + 234 = 442 and y = 0 + 208 = 208.
        m_rRect.x = (m_iRow - 1) * (m_rRect.width + 64f) + 234f;
        m_rRect.y = (m_iCol - 1) * (m_rRect.height + 57f) + 208f;

        m_rLabelRect.width = m_rRect.width;
        m_rLabelRect.height = 57;
        m_rLabelRect.x = m_rRect.x;
        m_rLabelRect.y = m_rRect.y + m_rRect.height;       
    }
}
