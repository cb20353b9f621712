/*
 * A dynamic menu laid out by the UIGrid on the same object, with no show or hide motion and no
 * click behaviour of its own beyond the id check. The Grid* properties forward to the cached grid,
 * and setting ToUpdateMenuItem makes the next update call Reposition once.
 */
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class NGUIGridDMenu : NGUIDynamicMenuControl
{
    protected UIGrid m_UIGrid;

    protected UIGrid CachedGrid
    {
        get
        {
            // Unity's null test also catches a destroyed grid, so in that case the cache is
            // fetched again.
            if (!this.m_UIGrid)
            {
                m_UIGrid = GetComponent<UIGrid>();
            }
            return m_UIGrid;
        }
    }

    private void Start()
    {
        m_UIGrid = GetComponent<UIGrid>();
    }

    public bool ToUpdateMenuItem = false;

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        if (ToUpdateMenuItem)
        {
            ToUpdateMenuItem = false;
            UpdateMenuItem();
        }
    }

    public override void Show()
    {
    }

    public override void Hide()
    {
    }

    public void UpdateMenuItem()
    {
        if (CachedGrid != null)
        {
            CachedGrid.Reposition();
        }
    }

    public override void OnMenuItemClick(int id)
    {
        if (!IsValid(id))
        {
            return;
        }
    }

    #region NGUIGridDMenu Method
    
    public UIGrid.Arrangement GridArrangement
    {
        get
        {
            return this.CachedGrid.arrangement;
        }
        set
        {
            this.CachedGrid.arrangement = value;
            this.UpdateMenuItem();
        }
    }

    /// <summary>
    /// Only the GridArrangement setter re-lays out the grid. After using the other setters, call
    /// UpdateMenuItem or set ToUpdateMenuItem.
    /// </summary>
    public int GridMaxPerLine
    {
        get
        {
            return this.CachedGrid.maxPerLine;
        }
        set
        {
            this.CachedGrid.maxPerLine = value;
        }
    }

    public float GridCellWidth
    {
        get
        {
            return this.CachedGrid.cellWidth;
        }
        set
        {
            this.CachedGrid.cellWidth = value;
        }
    }

    public float GridCellHeight
    {
        get
        {
            return this.CachedGrid.cellHeight;
        }
        set
        {
            this.CachedGrid.cellHeight = value;
        }
    }

    #endregion
}
