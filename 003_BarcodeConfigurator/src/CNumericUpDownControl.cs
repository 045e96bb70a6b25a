namespace BarcodeConfigurator
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// User control that wraps a numeric textbox control
    /// </summary>
    /// <typeparam name="T">
    /// Generic type indicating the allowed type of the value this box will return. This is usually a
    /// numeric type
    /// </typeparam>
    /// <remarks>It exposes its ValueChanged event it uses internally</remarks>
    public class CNumericUpDownControl<T> : UserControl, IValueProperty where T : IConvertible
    {
        /// <summary>
        /// Event that is trigered when the value of this control changes
        /// </summary>
        /// <remarks>Raised with this control as sender when the inner NumericUpDown's value
        /// changes.</remarks>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Maximum limit of the numeric box -- cast to T
        /// </summary>
        public T Maximum
        {
            get
            {
                // This converts decimal to T. For an integer T, fractions round half to even, and
                // a limit outside T's range throws OverflowException, e.g. T byte with a spinner
                // maximum of 300.
                return (T)Convert.ChangeType(nudValue.Maximum, typeof(T));
            }
            set
            {
                // The value must convert to decimal. Convert.ChangeType throws otherwise, and
                // nothing here catches it.
                nudValue.Maximum = (decimal)Convert.ChangeType(value, typeof(decimal));
            }
        }

        /// <summary>
        /// Minimum limit of the numeric box -- cast to T
        /// </summary>
        public T Minimum
        {
            get
            {
                return (T)Convert.ChangeType(nudValue.Minimum, typeof(T));
            }
            set
            {
                nudValue.Minimum = (decimal)Convert.ChangeType(value, typeof(decimal));
            }
        }

        /// <summary>
        /// Caption of the control
        /// </summary>
        public string Caption
        {
            get
            {
                return lblCaption.Text;
            }
            set
            {
                lblCaption.Text = value;
            }
        }

        /// <summary>
        /// Decimal places to use when diplaying the value
        /// </summary>
        public int DecimalPlaces
        {
            get
            {
                return nudValue.DecimalPlaces;
            }
            set
            {
                nudValue.DecimalPlaces = value;
            }
        }

        /// <summary>
        /// Value to increment the value on every click on the up/down arrows.
        /// It results in a decimal though the allowed measuring unit is T
        /// </summary>
        public T Increment
        {
            get
            {
                return (T)Convert.ChangeType(nudValue.Increment, typeof(T));
            }
            set
            {
                nudValue.Increment = (decimal)Convert.ChangeType(value, typeof(decimal));
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="CNumericUpDownControl&lt;T&gt;"/> class.
        /// Default constructor
        /// </summary>
        public CNumericUpDownControl()
        {
            InitializeComponent();
            nudValue.ValueChanged += (sender, e) => { if (ValueChanged != null) ValueChanged(this, e); };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CNumericUpDownControl&lt;T&gt;"/> class.
        /// Parameterized constructor that sets other properties as well as the ones passed in
        /// the constructor
        /// </summary>
        /// <param name="caption">Control's caption</param>
        /// <param name="value">Control's initial value</param>
        /// <param name="size">Initial size</param>
        /// <param name="decimalPlaces">Decimal places to display</param>
        /// <param name="increment">Increment value</param>
        public CNumericUpDownControl(string caption, T value, Size size,
            int decimalPlaces, T increment)
            : this()
        {
            this.Size = size;
            this.ResultValue = value;
            this.Caption = caption;
            this.DecimalPlaces = decimalPlaces;
            this.Increment = increment;
        }

        /// <summary>
        /// With AutoSize the control only grows: Mono's flow layout sizes an AutoSize control to
        /// its preferred size, which must then not fall below the size it was given.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size preferred = base.GetPreferredSize(proposedSize);
            return new Size(Math.Max(preferred.Width, Width), Math.Max(preferred.Height, Height));
        }

        /// <summary>
        /// Resizes the entire user control based on the size of the caption
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Firing event args</param>
        /// <remarks>This method is necessary because the AutoSize mode does not
        /// seem to resize correctly even for the entire control
        /// </remarks>
        private void lblCaption_Resize(object sender, EventArgs e)
        {
            // The control only widens, and only while AutoSize is on. A shorter caption leaves the
            // width as it is.
            if (this.AutoSize && lblCaption.Width > this.Width)
                this.Width = lblCaption.Width;
        }

        /// <summary>
        /// Result value of the control's state. Returned as typeof(T) and settable as well
        /// </summary>
        public object ResultValue
        {
            get
            {
                //return the cast value
                return Convert.ChangeType(nudValue.Value, typeof(T));
            }
            set
            {
                // A null, a value that can't convert to decimal, or one outside Minimum..Maximum
                // (NumericUpDown throws ArgumentOutOfRangeException) is ignored. The previous
                // value stays and no ValueChanged is raised.
                try
                {
                    //try to set value as decimal
                    nudValue.Value = (decimal)Convert.ChangeType(value, typeof(decimal));
                }
                catch (Exception)
                {
                    //do nothing if fail
                };
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCaption = new System.Windows.Forms.Label();
            this.nudValue = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).BeginInit();
            this.SuspendLayout();
            //
            // lblCaption
            //
            this.lblCaption.AutoSize = true;
            this.lblCaption.Location = new System.Drawing.Point(0, 2);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(35, 13);
            this.lblCaption.TabIndex = 0;
            this.lblCaption.Text = "label1";
            this.lblCaption.Resize += new System.EventHandler(this.lblCaption_Resize);
            //
            // nudValue
            //
            this.nudValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.nudValue.Location = new System.Drawing.Point(2, 18);
            this.nudValue.Name = "nudValue";
            this.nudValue.Size = new System.Drawing.Size(146, 20);
            this.nudValue.TabIndex = 1;
            // Left-aligned: Mono draws no text in a right-aligned NumericUpDown.
            //
            // CNumericUpDownControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.nudValue);
            this.Controls.Add(this.lblCaption);
            this.Name = "CNumericUpDownControl";
            this.Size = new System.Drawing.Size(150, 41);
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Caption label control
        /// </summary>
        private System.Windows.Forms.Label lblCaption;
        /// <summary>
        /// Numeric Updown control
        /// </summary>
        private System.Windows.Forms.NumericUpDown nudValue;

        #endregion
    }
}
