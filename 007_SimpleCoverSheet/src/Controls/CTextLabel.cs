/*
 * Wraps a standard Label docked to fill a CCustomizedUserControl, forwarding Text to it and hiding
 * data-binding properties from the property grid. Sizes flow both ways through FitControl: with
 * AutoSize on, the outer control takes the label's size plus padding; otherwise, the label is
 * sized to the outer display area. Both controls' Resize events call FitControl. XML persistence
 * delegates to SerializeHelper, passing four property names when reading.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;
using SimpleCoversheet.Controls.Utils;
using System.Xml.Schema;


namespace SimpleCoversheet.Controls
{
    [ToolboxBitmap(typeof(Label))]
    [CDisplayName("Text")]
    [CCustomClassName("ClassName_CText")]

    public class CTextLabel : CCustomizedUserControl, IXmlSerializable
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblText;

        [System.ComponentModel.Browsable(true)]
        public override string Text
        {
            get { return lblText.Text; }
            set { lblText.Text = value; }
        }
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set { base.AutoSize = value; }
        }
        [System.ComponentModel.Browsable(false)]
        public override object DataSource
        {
            get { return base.DataSource; }
            set { base.DataSource = value; }
        }
        [System.ComponentModel.Browsable(false)]
        public override string DisplayMember
        {
            get { return base.DisplayMember; }
            set { base.DisplayMember = value; }
        }
        private BorderStyle BorderStyle { get { return base.BorderStyle; } }


        public CTextLabel()
        {
            InitializeComponent();
            Padding = new Padding(1, 1, 1, 1);
            // Forces an initial fit once the label exists and Padding is set.
            lblText_Resize(lblText, EventArgs.Empty);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            if (DesignMode)
            {
                ControlPaint.DrawBorder(e.Graphics, new Rectangle(Point.Empty, this.Size), Color.Black, ButtonBorderStyle.Dashed);
            }
            base.OnPaint(e);
        }
        protected override void OnAutoSizeChanged(EventArgs e)
        {
            // Guards the time before InitializeComponent creates lblText; until then the base
            // notification is not raised either.
            if (lblText != null)
            {
                lblText.AutoSize = AutoSize;
                base.OnAutoSizeChanged(e);
            }
        }
        private void lblText_Resize(object sender, EventArgs e)
        {
            FitControl();
        }

        private void CTextLabel_Resize(object sender, EventArgs e)
        {
            FitControl();
        }

        private void FitControl()
        {
            if (AutoSize)
            {
                // Example: a 28x13 label with Padding 1 on each side gives a 30x15 control.
                this.Size = lblText.Size + new Size(Padding.Horizontal, Padding.Vertical);
            }
            else
            {
                // Resizing the label raises lblText_Resize, which calls FitControl again.
                lblText.Size = this.DisplayRectangle.Size;
            }
        }
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // The four names are passed to SerializeHelper alongside the reader.
            SerializeHelper.DeserializeProperties(reader, this,
                "MeasureUnits",
                "IterateOnDataAccess",
                "IterationOrderValue",
                "FormatString");
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            SerializeHelper.SerializeProperties(writer, this);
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
        /// The saved Position is loaded from the resource file; both Resize handlers are attached
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CTextLabel));
            this.lblText = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.lblText.AutoSize = true;
            this.lblText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblText.Location = new System.Drawing.Point(0, 0);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(28, 13);
            this.lblText.TabIndex = 0;
            this.lblText.Text = "Text";
            this.lblText.Resize += new System.EventHandler(this.lblText_Resize);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);


            this.Controls.Add(this.lblText);
            this.Name = "CTextLabel";
            this.Position = ((System.Drawing.PointF)(resources.GetObject("$this.Position")));
            this.Resize += new System.EventHandler(this.CTextLabel_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
