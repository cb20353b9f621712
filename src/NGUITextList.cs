using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text list drawn on a UILabel.
/// It supports scrollwheel.
/// </summary>
public class NGUITextList : NGUIControlBase
{
    /// <summary>
    /// The text label to draw the text.
    /// </summary>
    public UILabel textLabel;

    /// <summary>
    /// The UIDragPanelContents component which is drag-controled.
    /// </summary>
    public UIDragPanelContents DragContent;

    /// <summary>
    /// The box width of text area (on UILable).
    /// </summary>
    public int TextBoxWidth;

    /// <summary>
    /// The box height of text area.
    /// </summary>
    public int TextBoxHeight;

    /// <summary>
    /// Determines whether supports scroll-wheel or not.
    /// </summary>
    public bool supportScrollWheel;

    /// <summary>
    /// The box collider for scroll-wheel region.
    /// </summary>
    protected BoxCollider DragCollider;

    /// <summary>
    /// The scroll value.
    /// </summary>
    protected float mScroll;

    /// <summary>
    /// Determines whether it's selected or not.
    /// </summary>
    protected bool mSelected;

    /// <summary>
    /// Total lines in text list.
    /// </summary>
    protected int mTotalLines;

    /// <summary>
    /// The text size. Used as the label scale.
    /// </summary>
    protected Vector2 mTextSize = new Vector2(20, 20);

    /// <summary>
    /// The text box pivot.
    /// </summary>
    public UIWidget.Pivot TextBoxPivot = UIWidget.Pivot.Center;

    /// <summary>
    /// The max entries. Default is 50.
    /// </summary>
    public int MaxEntries = 50;

    /// <summary>
    /// The separator for wrapping text.
    /// </summary>
    protected char[] mSeparator = new char[] { '\n' };

    /// <summary>
    /// The paragraphs list.
    /// </summary>
    protected List<Paragraph> mParagraphs = new List<Paragraph>();

    /// <summary>
    /// Paragraph container for text.
    /// </summary>
    protected class Paragraph
    {
        public string text;
        public string[] lines;
    }

    /// <summary>
    /// Gets or sets the size of the text.
    /// </summary>
    /// <value>The size of the text.</value>
    public Vector2 TextSize
    {
        get
        {
            return mTextSize;
        }
        set
        {
            mTextSize = value;
            if (textLabel)
            {
                textLabel.transform.localScale = mTextSize;
            }
        }
    }

    /// <summary>
    /// Reset this cleanup all the text.
    /// </summary>
    public void Clear()
    {
        mParagraphs.Clear();
        UpdateVisibleText();
    }

    /// <summary>
    /// Add the specified text.
    /// </summary>
    /// <param name="text">Text.</param>
    public virtual void Add(string text)
    {
        Add(text, true);
    }

    /// <summary>
    /// Add the specified text.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <param name="updateVisible">If set to <c>true</c> update visible text.</param>
    protected void Add(string text, bool updateVisible)
    {
        // Once MaxEntries is reached the oldest paragraph object is reused for the new text rather
        // than allocated, so the list never grows past MaxEntries. With MaxEntries 50 and 50
        // entries, entry 0 is removed and re-added at the end.
        Paragraph ph = null;
        if (mParagraphs.Count < MaxEntries)
            ph = new Paragraph();
        else
        {
            ph = mParagraphs[0];
            mParagraphs.RemoveAt(0);
        }
        ph.text = text;
        mParagraphs.Add(ph);
        
        // Wrapping needs a label with a font.
        if (textLabel != null && textLabel.font != null)
        {
            // The wrap width is divided by the label's Y scale because the font wraps in unscaled
            // units. A TextBoxWidth of 400 at scale 20 wraps at 20 units.
            ph.lines = textLabel.font.WrapText(
                                    ph.text,
                                    TextBoxWidth / textLabel.transform.localScale.y,
                                    textLabel.maxLineCount,
                                    textLabel.supportEncoding,
                                    textLabel.symbolStyle).Split(mSeparator);
            // The total is recounted over every paragraph, since the reused oldest paragraph may
            // have held a different number of lines.
            mTotalLines = 0;
            for (int i = 0, imax = mParagraphs.Count; i < imax; ++i)
            {
                // Paragraphs added while no font was available are wrapped now.
                if (mParagraphs[i].lines == null)
                {
                    mParagraphs[i].lines = textLabel.font.WrapText(
                                    mParagraphs[i].text,
                                    TextBoxWidth / textLabel.transform.localScale.y,
                                    textLabel.maxLineCount,
                                    textLabel.supportEncoding,
                                    textLabel.symbolStyle).Split(mSeparator);
                }
                mTotalLines += mParagraphs[i].lines.Length;
            }
        }
        
        // The protected overload lets callers add several entries and refresh the label only once.
        if (updateVisible)
        {
            UpdateVisibleText();
        }
    }

    /// <summary>
    /// Raises the control start event.
    /// </summary>
    protected override void OnControlStart()
    {
        this.Init();
    }

    /// <summary>
    /// Init component and reference.
    /// </summary>
    protected void Init()
    {
        if (textLabel == null)
        {
            textLabel = GetComponentInChildren<UILabel>();
        }
        if (textLabel != null)
        {
            // The label takes its line width, pivot and scale from this list's settings, so later
            // changes to those fields only apply after Init runs again.
            textLabel.lineWidth = this.TextBoxWidth;
            textLabel.pivot = this.TextBoxPivot;
            textLabel.cachedTransform.localScale = this.TextSize;
        }
        DragContent = GetComponent<UIDragPanelContents>();
    }

    /// <summary>
    /// Raises the control update event. It supports scrollwheel by updating parameter to box collider.
    /// </summary>
    protected override void OnControlUpdate()
    {
        if (!supportScrollWheel)
        {
            return;
        }
        if (!DragContent)
        {
            return;
        }
        if (!textLabel)
        {
            return;
        }
        if (DragCollider == null)
        {
            DragCollider = GetComponent<BoxCollider>();
        }

        if (DragCollider == null)
        {
            return;
        }
        // The panel offset is flipped on Y and shifted by the box height, then divided by the text
        // scale, so the collider follows the scrolled content in the label's scaled space.
        UIPanel p = textLabel.panel;
        Vector3 center = p.cachedTransform.localPosition;
        center.y *= -1;
        center.y += TextBoxHeight;
        DragCollider.center = center / (this.TextSize.y);
    }

    /// <summary>
    /// Updates the visible text.
    /// </summary>
    protected void UpdateVisibleText()
    {
        if (textLabel != null)
        {
            UIFont bitmapFont = textLabel.font;
            if (bitmapFont != null)
            {
                // Lines are joined oldest first with a single newline, and no newline comes before
                // the first line. When there are no paragraphs the label text becomes empty.
                string finalText = string.Empty;
                // Start with the oldest entry
                for (int i = 0, imax = mParagraphs.Count; i < imax; ++i)
                {
                    Paragraph ph = mParagraphs[i];

                    // Print the final set of lines
                    for (int b = 0, bmax = ph.lines.Length; b < bmax; ++b)
                    {
                        string line = ph.lines[b];
                        if (finalText.Length > 0)
                        {
                            finalText += "\n";
                        }
                        finalText += line;
                    }
                }
                textLabel.text = finalText;

                if (supportScrollWheel)
                {
                    AdjustDragCollider();
                }
            }
        }
    }

    /// <summary>
    /// Adjusts the drag collider.
    /// </summary>
    protected void AdjustDragCollider()
    {
        if (!supportScrollWheel)
        {
            return;
        }
        if (textLabel == null)
        {
            return;
        }
        if (textLabel.font == null)
        {
            return;
        }
        if (DragCollider == null)
        {
            DragCollider = GetComponent<BoxCollider>();
        }
        if (DragCollider == null)
        {
            DragCollider = gameObject.AddComponent<BoxCollider>();
        }
        // The collider width comes from the label's rendered size, but its height is fixed to
        // TextBoxHeight in label units. With a height of 200 and a text size of 20, the collider
        // is 10 units high.
        Vector3 size = textLabel.relativeSize;
        Vector3 centerPosition = size / 2;
        size.y = this.TextBoxHeight / this.TextSize.y;
        // A z center of 5 sets the collider on a fixed depth apart from the label plane.
        centerPosition.z = 5f;
        DragCollider.size = size;
        DragCollider.center = centerPosition;
    }

    /// <summary>
    /// Sets a value indicating whether this <see cref="NGUITextList"/> drag enable.
    /// </summary>
    /// <value><c>true</c> if drag enable; otherwise, <c>false</c>.</value>
    public bool DragEnable
    {
        set
        {
            if (this.supportScrollWheel)
            {
                if (!DragContent)
                {
                    DragContent = GetComponent<UIDragPanelContents>();
                }
                if (DragContent)
                {
                    DragContent.enabled = value;
                }
            }
        }
    }

    /// <summary>
    /// Raises the select event.
    /// </summary>
    /// <param name="selected">If set to <c>true</c> is selected.</param>
    private void OnSelect(bool selected)
    {
        // Selecting the list turns on drag scrolling and deselecting turns it off, but only when
        // supportScrollWheel is set.
        DragEnable = mSelected = selected;
    }

    /// <summary>
    /// Raises the scroll event.
    /// </summary>
    /// <param name="val">Value.</param>
    private void OnScroll(float val)
    {
        if (!supportScrollWheel)
        {
            return;
        }
    }
}
