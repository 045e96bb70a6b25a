using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;
using System.Resources;

using System.Drawing.Design;

using BarcodeConfigurator;

using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator
{
	/// <summary>
	/// Core component control for an input text property in the editor.
	/// </summary>
	public class CBaseTextboxControl : System.Windows.Forms.UserControl, IValueProperty
	{
		#region "// --- Events ---"
            /// <summary>
            /// Event triggered when the text is validating.
            /// </summary>
            public event CTextValidatingEventHandler TextValidating;
        #endregion

        #region "// --- Members ---"
        /// <summary>
        /// Gets or sets a value indicating whether the control is automatically resized to fit its contents.
        /// <list type="bullet">
        ///		<item>
        /// Set to True to indicate the control should automatically resize itself to fit its text.  
        /// This property takes precedence over any size you have set.
        ///		</item>
        ///		<item>
        /// False indicates the control is sized explicitly.
        ///		</item>
        ///	</list> 
        /// </summary>
        public override bool AutoSize 
		{
			get 
			{
				return base.AutoSize;
			}
			set 
			{
				if (base.AutoSize!=value) 
				{
					base.AutoSize =  value;
					// Applies the automatic size at once instead of waiting for the next resize.
					OnResize(EventArgs.Empty);
				}
			}
		}

        /// <summary>
        /// Gets or sets the value for the caption.
        /// </summary>
        [Localizable(true)]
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
        /// Gets or sets the value for the text.
        /// </summary>
        public override string Text
		{
			get
			{
				return txtText.Text;		
			}
			set
			{
				// Assigning the current text is not revalidated.
				if (Text!=value)
				{
					bool bIsFormClosing = (ParentForm!=null) && (ParentForm.DialogResult!=DialogResult.None);
					// The proposed text goes to TextValidating before it is written. If a handler
					// sets Cancel, the old text stays and no TextChanged is raised.
					CTextValidatingEventArgs eeArgs = new CTextValidatingEventArgs(value, false);
					OnTextValidating(eeArgs);
					if(!eeArgs.Cancel)
						txtText.Text = value;
				}
			}
		}
        #endregion

        #region "// --- Constructors and Destructors ---"
        /// <summary>
        /// The class constructor.
        /// </summary>
        public CBaseTextboxControl()
		{
			//required for Windows Form Designer support
			
			InitializeComponent();
		
		}

        /// <summary>
        /// The class constructor.
        /// </summary>
        public CBaseTextboxControl(string caption, string defaultText, Size size) : this()
		{
			// Size is set before Caption. A caption wider than this size then widens the control
			// through lblCaption_SizeChanged, and nothing narrows it again afterwards.
			Size = size;
			// No TextValidating subscriber can exist yet inside the constructor, so the default
			// text is never rejected.
			Text = defaultText;
			Caption = caption;
		}
        #endregion

        #region "// --- Event Raising Methods ---"

        /// <summary>
        /// Raises the <see cref="TextValidating" /> event.
        /// </summary>
        /// <param name="e">A <see cref="CTextValidatingEventArgs"/> that contains the event data.</param>
        protected virtual void OnTextValidating(CTextValidatingEventArgs e)
		{
			if (TextValidating!=null)
				TextValidating(this, e);
		}    

        /// <summary>
        /// Raises the <see cref="Control.Validating" /> event.
        /// </summary>
        /// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
        protected override void OnValidating(CancelEventArgs e)
		{
			// Validation is skipped when an earlier step already cancelled. It is also skipped
			// when the form's Cancel button is the active control, so the user can leave with
			// Cancel despite invalid text.
			if (!e.Cancel && this.ParentForm.ActiveControl!=this.ParentForm.CancelButton)
			{
				CTextValidatingEventArgs eeArgs = new CTextValidatingEventArgs(Text, false);
				OnTextValidating(eeArgs);	
				// A cancelling TextValidating handler keeps the focus in this control.
				e.Cancel = eeArgs.Cancel;
			}
			base.OnValidating(e);
		}

        /// <summary>
        /// Raises the <see cref="OnResize" /> event.
        /// </summary>
        /// <param name="e">An System.EventArgs that contains the event data.</param>
        protected override void OnResize(System.EventArgs e)
		{
			// Height is the caption, plus the text box, plus a 6-pixel gap. With the designer's
			// 13-pixel label and 20-pixel box that gives 39. Width follows the caption alone, and
			// the anchored text box stretches to it.
			if (AutoSize)
				Size = new Size(lblCaption.Width, lblCaption.Height+txtText.Height+6);
			base.OnResize (e);
		}
		#endregion

		#region "// --- Controls Events Handlers ---"

        /// <summary>
        /// Handles the TextChanged event.
        /// </summary>
        /// <param name="sender">Object causing the event</param>
        /// <param name="e">Event information.</param>
        private void txtText_TextChanged(object sender, System.EventArgs e)
		{
			// Text reads the inner box, so a change there is re-raised as this control's own
			// TextChanged.
			OnTextChanged(EventArgs.Empty);
		}

        /// <summary>
        /// Handles the SizeChanged event.
        /// </summary>
        /// <param name="sender">Object causing the event</param>
        /// <param name="e">Event information.</param>
        private void lblCaption_SizeChanged(object sender, System.EventArgs e)
		{
			// Only widens the control; a shorter caption never shrinks it.
			if (lblCaption.Width>Width)
				Width = lblCaption.Width;
		}
		#endregion

		#region "// --- Implementation of the IValueProperty Interface ---"
		public object ResultValue
		{
			get
			{
				// Returns the raw text of the inner box; nothing here runs TextValidating on it.
				return txtText.Text;
			}
			set
			{
				System.Convert.ToString(value);
			}
		}
		#endregion

		#region "TextboxControl"
        #region "// ----- Private variables -----"

        /// <summary>
        /// The text box control.
        /// </summary>
		private System.Windows.Forms.TextBox txtText;

        /// <summary>
        /// The caption label control.
        /// </summary>
		private System.Windows.Forms.Label lblCaption;
        /// <summary>
        /// The System.ComponentModel.Container variable
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion

        #region "// ----- Protected Functions and Subs -----"

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing)
		{
			if( disposing )
			{
                if (components != null)
                    components.Dispose();
            }
			base.Dispose( disposing );
		}
        #endregion

        #region "// ----- Private Functions and Subs -----"
        /// <summary>
        /// IMPORTANT NOTE:
        /// For localization support do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.txtText = new System.Windows.Forms.TextBox();
			this.lblCaption = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// txtText
			// 
			this.txtText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtText.Location = new System.Drawing.Point(2, 18);
			this.txtText.Name = "txtText";
			this.txtText.Size = new System.Drawing.Size(144, 20);
			this.txtText.TabIndex = 0;
			this.txtText.TextChanged += new System.EventHandler(this.txtText_TextChanged);
			// 
			// lblCaption
			// 
			this.lblCaption.AutoSize = true;
			this.lblCaption.Location = new System.Drawing.Point(0, 2);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(35, 13);
			this.lblCaption.TabIndex = 1;
			this.lblCaption.Text = "label1";
			this.lblCaption.SizeChanged += new System.EventHandler(this.lblCaption_SizeChanged);
			// 
			// CBaseTextboxControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.txtText);
			this.Name = "CBaseTextboxControl";
			this.Size = new System.Drawing.Size(149, 41);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
        #endregion
    }
}
