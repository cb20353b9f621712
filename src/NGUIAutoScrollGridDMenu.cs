/*
 * Snaps a UIGrid menu to the item nearest the drag panel's offset once a drag comes to rest, and
 * re-lays out the grid on request. OnControlStart hooks OnDragFinished, which arms a momentum
 * check. OnControlUpdate resolves that check into a call to SelectByClosed. A click with
 * click-and-scroll enabled scrolls straight to that item and cancels the pending snap.
 */
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class NGUIAutoScrollGridDMenu : NGUIDScrollMenuControl
{
    public delegate void ItemSelected();

    public UIDraggablePanel ReferenceDragPanel;
    public ItemSelected OnItemSelected;

    protected UIGrid m_UIGrid;
    private float mAutoScrollGap = 5f;

    private SpringPanel m_ReferenceSpringPanel;

    private bool mbIsClickAndScroll;
    private int miMomentumCheck;
    private float mAutoScrollTime;

    protected override void OnControlStart()
    {
        base.OnControlStart();

        if (ReferenceDragPanel == null)
        {
            return;
        }

        // The tween comes from the drag panel's object, not this one, and SelectByClosed reads its
        // position as the panel's scroll offset.
        CachedTweenPosition = ReferenceDragPanel.gameObject.GetComponent<TweenPosition>();
        ReferenceDragPanel.onDragFinished += OnDragFinished;
        this.Show();
    }

    public bool ToUpdateMenuItem = false;

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        // The flag is one-shot: it is cleared before the grid is repositioned, so each set causes
        // a single Reposition.
        if (ToUpdateMenuItem)
        {
            ToUpdateMenuItem = false;
            UpdateMenuItem();
        }

        if (ReferenceDragPanel == null ||
            miMomentumCheck < 1)
        {
            return;
        }
        // miMomentumCheck is 1 just after a drag ends, and this update decides it at once. Zero
        // momentum moves it to 2; any other momentum, or any other state on entry, drops it to 0,
        // so a still-moving panel gets no snap.
        if (miMomentumCheck == 1 &&
            ReferenceDragPanel.currentMomentum == Vector3.zero)
        {
            miMomentumCheck = 2;
            mAutoScrollTime = mAutoScrollGap + Time.time;
        }
        else
        {
            miMomentumCheck = 0;
        }
        // A click scroll cancels the check. The flag is only read after a drag has finished, so
        // until then it stays set.
        if (mbIsClickAndScroll)
        {
            mbIsClickAndScroll = false;
            miMomentumCheck = 0;
        }
        // mAutoScrollTime was just set to Time.time plus mAutoScrollGap, so with a positive gap
        // this holds in the same frame.
        if (miMomentumCheck == 2 && mAutoScrollTime > Time.time)
        {
            miMomentumCheck = 0;
            this.SelectByClosed();
        }
    }

    #region Override function from parent

    public override void OnSelectMenuItem(int id, bool bIsSelected)
    {
        if (!IsValid(id))
        {
            return;
        }

        if (null != OnItemSelected)
        {
            OnItemSelected();
        }
    }

    private void OnDragFinished()
    {
        if (ReferenceDragPanel == null)
        {
            return;
        }
        miMomentumCheck = 1;
    }

    #endregion

    #region Virtual function from parent

    public override void OnMenuItemClick(int id)
    {
        if (!IsValid(id))
        {
            return;
        }

        if (this.EnableClickAndScroll)
        {
            mbIsClickAndScroll = true;
            this.ScrollTo(id);
        }
    }
    #endregion


    private void SelectByClosed()
    {
        if (this.DynamicMenu)
        {
            int index = -1;
            // Adding the tween position to each item's local position gives its offset from the
            // view, and the smallest squared length wins, with ties keeping the earlier item.
            // Example: a tween position of (0,100) makes an item at (0,-100) score 0, ahead of one
            // at (0,-60) scoring 1600.
            Vector3 panelPosition = CachedTweenPosition.position * -1;
            Vector3 newClose = Vector3.zero;
            for (int i = 0; i < MenuItemCount; i++)
            {
                GameObject ObjTemp = DynamicMenu.Items[i] as GameObject;
                Vector3 localPosition = ObjTemp.transform.localPosition - panelPosition;
                if (index == -1)
                {
                    newClose = localPosition;
                    index = 0;
                }
                else if (newClose.sqrMagnitude > localPosition.sqrMagnitude)
                {
                    newClose = localPosition;
                    index = i;
                }
            }
            // With no items the index stays at -1, so the menu scrolls to the first slot and
            // resets instead.
            if (index == -1)
            {
                this.ScrollTo(0);
                this.Reset();
            }
            else
            {
                this.ScrollTo(index);
            }
        }
    }

    #region NGUIAutoScrollGridDMenu Method

    protected UIGrid CachedGrid
    {
        get
        {
            if (!this.m_UIGrid)
            {
                m_UIGrid = GetComponent<UIGrid>();
            }
            return m_UIGrid;
        }
    }

    public void UpdateMenuItem()
    {
        if (CachedGrid != null)
        {
            CachedGrid.Reposition();
        }
    }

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
    /// Unlike GridArrangement, this setter and the cell-size setters don't reposition. Call
    /// UpdateMenuItem or set ToUpdateMenuItem afterwards.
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
