/*
 * Draws a label made of optional text, an optional image and a dotted border when selected, and
 * can resize itself to fit them. Property setters and resize, font, padding and parent changes
 * feed one layout pass: FitControl optionally resizes, then CalcMainDimensions computes the
 * control, image and text rectangles in that order, since the text rectangle depends on the image
 * rectangle. OnPaint then runs a list of draw delegates over those cached rectangles. A click sets
 * or, with Ctrl held, toggles Selected, which raises LabelSelected only when the value actually
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using SimpleCoversheet.Controls.Utils;
using System.Drawing;
using System.Windows.Forms;

namespace SimpleCoversheet.Controls
{
    public class CCustomLabel : UserControl
    {
        private const int INT_DEFAULT_IMAGEALIGNMENT = (int)ContentAlignment.MiddleLeft;
        private const int INT_DEFAULT_TEXTALIGNMENT = (int)ContentAlignment.MiddleLeft;
        private const bool BOOL_DEFAULT_TEXTOVERIMAGE = false;

        private Image m_imgIcon;
        private bool m_bSelected = false;
        private bool m_bAutoSize = false;
        /// <summary>
        /// The control area is the client rectangle shrunk by this width on every side, so image
        /// and text never cover the one-pixel border that DrawBorder paints when selected.
        /// </summary>
        private int m_iBorderWidth = 1;
        private readonly Padding m_pdImagePadding = new Padding(2);
        private readonly Padding m_pdTextPadding = new Padding(2);
        private Rectangle m_rectControlArea;
        private Rectangle m_rectImageRect;
        private Rectangle m_rectTextRect;
        /// <summary>
        /// Ordered paint steps built by SetDrawingChain; a later entry paints over earlier ones.
        /// </summary>
        private List<DrawDelegate> lstDrawList = new List<DrawDelegate>();
        private TextFormatFlags m_tffTextFormatFlags = new TextFormatFlags();
        /// <summary>
        /// Set by GetTextRectangle on each layout pass and read by the next FitControl, so
        /// auto-sizing follows the relation found by the previous pass.
        /// </summary>
        private TextImageRelation m_tirTextImageRelation;
        private ContentAlignment m_caImageAlignment = (ContentAlignment)CCustomLabel.INT_DEFAULT_IMAGEALIGNMENT;
        private ContentAlignment m_caTextAlignment = (ContentAlignment)CCustomLabel.INT_DEFAULT_TEXTALIGNMENT;
        private bool m_bTextOverImage = CCustomLabel.BOOL_DEFAULT_TEXTOVERIMAGE;
        private System.ComponentModel.IContainer components;

        public event EventHandler LabelSelected;

        /// <summary>
        /// Kept in its own field while the constructor holds base.AutoSize at false, so only
        /// FitControl decides the size.
        /// </summary>
        public override bool AutoSize
        {
            get { return m_bAutoSize; }
            set
            {
                if (this.AutoSize != value)
                {
                    m_bAutoSize = value;
                    FitControl();
                }
            }
        }
        public Image Image
        {
            get { return m_imgIcon; }
            set
            {
                if (m_imgIcon != value)
                {
                    m_imgIcon = value;
                    this.FitControl();
                    this.Invalidate();
                }
            }
        }
        public ContentAlignment ImageAlignment
        {
            get { return m_caImageAlignment; }
            set
            {
                if (m_caImageAlignment != value)
                {
                    m_caImageAlignment = value;
                    // The image rectangle is recomputed first because the text rectangle's side
                    // margin is derived from it.
                    this.CalcMainDimensions();
                    m_tffTextFormatFlags = CLayoutHelper.GetTextFormatFlags(m_caTextAlignment);
                    this.Invalidate();
                }
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (base.Text != value)
                {
                    base.Text = value;
                    this.CalcMainDimensions();
                    this.Invalidate();
                }
            }
        }
        public ContentAlignment TextAlignment
        {
            get { return m_caTextAlignment; }
            set
            {
                if (m_caTextAlignment != value)
                {
                    m_caTextAlignment = value;
                    this.CalcMainDimensions();
                    m_tffTextFormatFlags = CLayoutHelper.GetTextFormatFlags(m_caTextAlignment);
                    this.Invalidate();
                }
            }
        }

        public bool Selected
        {
            get { return m_bSelected; }
            set
            {
                if (m_bSelected != value)
                {
                    m_bSelected = value;
                    OnLabelSelected(EventArgs.Empty);
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Changing this only recomputes the rectangles; the paint order comes from
        /// SetDrawingChain, which the constructor calls once with the default value.
        /// </summary>
        private bool TextOverImage
        {
            get { return m_bTextOverImage; }
            set
            {
                if (m_bTextOverImage != value)
                {
                    m_bTextOverImage = value;
                    CalcMainDimensions();
                    this.Invalidate();
                }
            }
        }

        public CCustomLabel()
        {
            // Runs before InitializeComponent so the framework's own sizing stays off.
            base.AutoSize = false;
            this.InitializeComponent();
            SetDrawingChain(m_bTextOverImage);
            FitControl();
            m_tffTextFormatFlags = CLayoutHelper.GetTextFormatFlags(m_caTextAlignment);
            this.Invalidate();
        }

        /// <summary>
        /// Takes a caption from the tagged component's site name when one exists, and then turns
        /// AutoSize on, which makes FitControl resize the control to that caption.
        /// </summary>
        public CCustomLabel(object tagObject) : this()
        {
            this.Tag = tagObject;
            if (tagObject is IComponent component && component.Site != null)
            {
                this.Text = component.Site.Name;
            }
            this.AutoSize = true;
        }

        internal void CalcMainDimensions()
        {
            // Order matters: the image rectangle uses the control area, and the text rectangle
            // uses both the control area and the image rectangle's width.
            m_rectControlArea = CLayoutHelper.DeflateRect(this.ClientRectangle, new Padding(m_iBorderWidth));
            m_rectImageRect = GetImageRectangle();
            m_rectTextRect = GetTextRectangle();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Delegates run in list order, so with the default chain the image is drawn after the
            // text and covers it, and the border is drawn last.
            for (int i = 0; i < lstDrawList.Count; i++)
            {
                lstDrawList[i](e);
            }
            base.OnPaint(e);
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            FitControl();
            this.Invalidate();
        }
        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            FitControl();
        }
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            FitControl();
        }
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            FitControl();
            Invalidate();
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.CalcMainDimensions();
            this.Invalidate();
        }
        protected virtual void OnLabelSelected(EventArgs e)
        {
            LabelSelected?.Invoke(this, e);
        }

        private void DrawImage(PaintEventArgs e)
        {
            if (Image == null)
                return;
            if (!this.Enabled)
            {
                // A disabled image is drawn greyed at its natural size; the enabled branch also
                // draws it at its own width and height, never scaled to the rectangle.
                ControlPaint.DrawImageDisabled(e.Graphics, this.Image, m_rectImageRect.X, m_rectImageRect.Y, this.BackColor);
            }
            else
            {
                e.Graphics.DrawImage(this.Image, m_rectImageRect.X, m_rectImageRect.Y, this.Image.Width, this.Image.Height);
            }
        }
        private void DrawText(PaintEventArgs e)
        {
            if (this.Enabled)
            {
                TextRenderer.DrawText(e.Graphics, this.Text, this.Font, m_rectTextRect, this.ForeColor, m_tffTextFormatFlags);
            }
            else
            {
                // Disabled text uses a dark shade of the back colour instead of ForeColor.
                TextRenderer.DrawText(e.Graphics, this.Text, this.Font, m_rectTextRect, ControlPaint.DarkDark(this.BackColor), m_tffTextFormatFlags);
            }
        }
        private void DrawBorder(PaintEventArgs e)
        {
            if (Selected)
            {
                ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, this.ForeColor, ButtonBorderStyle.Dotted);
            }
        }

        /// <summary>
        /// Places the image inside the control area from the alignment's column and row. Example:
        /// control area X=1, Width=148, a 16-pixel-wide image and image padding of 2 per side
        /// (Horizontal 4): right gives 1+148-4-16=129, centre gives 1+(148-16)/2=67, left gives
        /// 1+2=3. With no image the result is Rectangle.Empty.
        /// </summary>
        private Rectangle GetImageRectangle()
        {
            Rectangle resultRect = Rectangle.Empty;
            if (this.Image != null)
            {
                Size imageSize = this.Image.Size;
                int x;
                int y;

                if (this.m_caImageAlignment == ContentAlignment.BottomRight || this.m_caImageAlignment == ContentAlignment.MiddleRight || this.m_caImageAlignment == ContentAlignment.TopRight)
                {
                    x = this.m_rectControlArea.X + this.m_rectControlArea.Width - this.m_pdImagePadding.Horizontal - imageSize.Width;
                }
                else if (this.m_caImageAlignment == ContentAlignment.BottomCenter || this.m_caImageAlignment == ContentAlignment.MiddleCenter || this.m_caImageAlignment == ContentAlignment.TopCenter)
                {
                    x = this.m_rectControlArea.X + (this.m_rectControlArea.Width - imageSize.Width) / 2;
                }
                else
                {
                    x = this.m_rectControlArea.X + this.m_pdImagePadding.Left;
                }
                if (this.m_caImageAlignment == ContentAlignment.BottomCenter || this.m_caImageAlignment == ContentAlignment.BottomLeft || this.m_caImageAlignment == ContentAlignment.BottomRight)
                {
                    y = this.m_rectControlArea.Y + this.m_rectControlArea.Height - this.m_pdImagePadding.Vertical - imageSize.Height;
                }
                else if (this.m_caImageAlignment == ContentAlignment.TopCenter || this.m_caImageAlignment == ContentAlignment.TopLeft || this.m_caImageAlignment == ContentAlignment.TopRight)
                {
                    // The top row offsets by the control's own Padding, not by the image padding.
                    y = this.m_rectControlArea.Y + this.Padding.Vertical;
                }
                else
                {
                    y = this.m_rectControlArea.Y + (this.m_rectControlArea.Height - imageSize.Height) / 2;
                }
                resultRect = new Rectangle(x, y, imageSize.Width, imageSize.Height);
            }
            return resultRect;
        }
        private Rectangle GetTextRectangle()
        {
            // The relation defaults to ImageAboveText on every call; it stays that way for empty
            // text or when the two alignments differ.
            Rectangle resultRect = Rectangle.Empty;
            m_tirTextImageRelation = TextImageRelation.ImageAboveText;
            if (!string.IsNullOrEmpty(this.Text))
            {
                resultRect = CLayoutHelper.DeflateRect(m_rectControlArea, m_pdTextPadding);
                // Only when image and text share an alignment is the text pushed aside. With a
                // 16-pixel image, margin is 16+4=20 and the text is shrunk again by the text
                // padding plus 20 on the image's side.
                if (this.m_caImageAlignment == this.m_caTextAlignment)
                {
                    uint caTextAllignAsUInt = (uint)this.m_caTextAlignment;
                    // ContentAlignment values are single bit flags, so masking with the three Left
                    // or three Right values tests the column regardless of row.
                    if ((caTextAllignAsUInt & ((uint)ContentAlignment.TopLeft | (uint)ContentAlignment.MiddleLeft | (uint)ContentAlignment.BottomLeft)) > 0)
                    {
                        int margin = this.m_rectImageRect.Width + this.m_pdImagePadding.Horizontal;
                        resultRect = CLayoutHelper.DeflateRect(resultRect, m_pdTextPadding + new Padding(margin, 0, 0, 0));
                        m_tirTextImageRelation = TextImageRelation.ImageBeforeText;
                    }
                    else if ((caTextAllignAsUInt & ((uint)ContentAlignment.TopRight | (uint)ContentAlignment.MiddleRight | (uint)ContentAlignment.BottomRight)) > 0)
                    {
                        int margin = this.m_rectImageRect.Width + this.m_pdImagePadding.Horizontal;
                        resultRect = CLayoutHelper.DeflateRect(resultRect, m_pdTextPadding + new Padding(0, 0, margin, 0));
                        m_tirTextImageRelation = TextImageRelation.TextBeforeImage;
                    }
                }
            }
            return resultRect;
        }

        private void SetDrawingChain(bool textOverImage)
        {
            // Construction always initialises the list, so a null list is treated as an
            // unrecoverable state.
            if (lstDrawList == null)
            {
                throw new InvalidOperationException("Unexpected error.");
            }
            lstDrawList.Clear();
            // True puts text after the image, so text paints on top; false draws the image over
            // the text.
            if (textOverImage)
            {
                lstDrawList.Add(new DrawDelegate(DrawImage));
                lstDrawList.Add(new DrawDelegate(DrawText));
            }
            else
            {
                lstDrawList.Add(new DrawDelegate(DrawText));
                lstDrawList.Add(new DrawDelegate(DrawImage));
            }
            lstDrawList.Add(new DrawDelegate(DrawBorder));
        }
        private void FitControl()
        {
            // Only the inner AutoSize check resizes; whatever the anchors, control flow always
            // reaches CalcMainDimensions.
            if (AutoSize || 
                (this.Anchor & (AnchorStyles.Left | AnchorStyles.Right)) != (AnchorStyles.Left | AnchorStyles.Right) &&
                (this.Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) != (AnchorStyles.Top | AnchorStyles.Bottom))
            {
                if (AutoSize)
                {
                    Rectangle rectTextSize = new Rectangle(Point.Empty, TextRenderer.MeasureText(this.Text, this.Font));
                    // Rectangle.Inflate adds the amount to both sides, so measured text of 40x13
                    // with padding 4/4 becomes 48x21; a 16x16 image becomes 24x24.
                    rectTextSize.Inflate(m_pdTextPadding.Horizontal,m_pdTextPadding.Vertical);
                    Rectangle rectImageSize = Rectangle.Empty;
                    if (this.Image != null)
                    {
                        rectImageSize = new Rectangle(Point.Empty, this.Image.Size);
                        rectImageSize.Inflate(m_pdImagePadding.Horizontal, m_pdImagePadding.Vertical);
                    }
                    Rectangle rectControlBounds = Rectangle.Empty;
                    if (this.m_tirTextImageRelation == TextImageRelation.ImageAboveText)
                    {
                        rectControlBounds = new Rectangle(Point.Empty, CLayoutHelper.UnionSizes(rectTextSize.Size, rectImageSize.Size));
                    }
                    else
                    {
                        // Side-by-side layout adds widths and takes the taller height: 48+24=72
                        // wide, max(21,24)=24 high, before the control's own Padding is added.
                        rectControlBounds = new Rectangle(Point.Empty, new Size(rectTextSize.Size.Width + rectImageSize.Size.Width, Math.Max(rectTextSize.Size.Height, rectImageSize.Size.Height)));
                    }
                    rectControlBounds.Inflate(this.Padding.Horizontal, this.Padding.Vertical);
                    // Setting Size raises OnResize, which recomputes the rectangles again for the
                    // new size.
                    this.Size = rectControlBounds.Size;
                }
            }
            CalcMainDimensions();
        }
        private void CCustomLabel_Click(object sender, EventArgs e)
        {
            // Ctrl+click toggles selection; a plain click only selects, so it never clears an
            // existing selection.
            if ((ModifierKeys & Keys.Control) == Keys.Control) // {Ctrl} HELD
            {
                Selected = !Selected;
            }
            else
            {
                Selected = true;
            }
            if (this.Parent != null)
            {
                // Focus moves to the parent after a click.
                this.Parent.Focus();
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides default size and scaling, this is where the Click handler that drives selection
        /// is attached.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CCustomLabel";
            this.Size = new System.Drawing.Size(150, 28);
            this.Click += new System.EventHandler(this.CCustomLabel_Click);
            this.ResumeLayout(false);
        }
    }
}
