/*
 * Lets a user pick one of six label positions (above or below, each left, center or right) for an
 * Alignment value by clicking radio buttons laid over a picture, optionally inside a property-grid
 * drop-down. Setting the Alignment property checks the matching button through SetAlignment.
 * Checking a button writes the property back, which raises AlignmentChanged and asks the editor
 * service to close the drop-down. The m_bHandleEvents flag is shared by both paths so that buttons
 * checked from code are not treated as user clicks.
 */
using Neodynamic.WinControls.BarcodeProfessional;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms.Design;

using System.Resources;
using System.Drawing.Design;


namespace BarcodeConfigurator
{
	/// <summary>
	/// Summary description for CAlignmentEditorControl.
	/// </summary>
	public class CAlignmentEditorControl : System.Windows.Forms.UserControl 
	{
		#region "// --- Variables ---"
		/// <summary>
		/// Editor service used to close the hosting drop-down; stays null when the control is built
		/// with the parameterless constructor.
		/// </summary>
		private System.Windows.Forms.Design.IWindowsFormsEditorService m_wfeWindowsFormsEditorService = null; 
		private Alignment m_Alignment;
		/// <summary>
		/// True while button CheckedChanged events should be treated as user input; the Alignment
		/// setter clears it while it syncs the buttons.
		/// </summary>
		private bool m_bHandleEvents;
		#endregion  

		#region Events
   
		/// <summary>
		/// Raised by the Alignment setter after the value has changed and the buttons are in sync.
		/// </summary>
		public event EventHandler AlignmentChanged;
		public Alignment Alignment
		{
			get
			{
				return m_Alignment;
			}
			set
			{
				// Assigning the current value does nothing: no button update and no
				// AlignmentChanged.
				if (value!=m_Alignment)
				{
					m_Alignment = value;
					// When the flag is already false, the setter was reached during a sync, so the
					// buttons are not touched again; the event is still raised below.
					if (m_bHandleEvents)
					{
						// Clearing the flag first makes the CheckedChanged handlers fired by
						// SetAlignment return early instead of calling back into this setter.
						m_bHandleEvents = false;
						try
						{
							m_Alignment = value;
							SetAlignment();
						}
						finally
						{
							// Restored in finally so that an exception during SetAlignment does
							// not leave the control ignoring all later clicks.
							m_bHandleEvents = true;
						}
					}
					// Raised outside the guarded block, so listeners see both the new field value
					// and the checked button.
					OnAlignmentChanged();
				}
			}
		}
		#endregion

		#region Construction

		/// <summary>
		/// The class constructor.
		/// </summary>
		public CAlignmentEditorControl()
		{
			m_bHandleEvents = true;
			//required for Windows Form Designer support
			//
			InitializeComponent();
			// Any CloseDropDown reached from the handlers during this call does nothing, because
			// the editor service field is still null at this point.
			SetAlignment();
			m_wfeWindowsFormsEditorService =  null; 
		}


		/// <summary>
		/// The class constructor.
		/// </summary>
		/// <param name="editorService">A reference to the IWindowsFormsEditorService.</param>
		public CAlignmentEditorControl(IWindowsFormsEditorService editorService)
		{
			m_bHandleEvents = true;
			//required for Windows Form Designer support
			//
			InitializeComponent();
			SetAlignment();
		
			// Assigned only after SetAlignment, so checking the initial button cannot close a
			// drop-down that is not yet shown.
			m_wfeWindowsFormsEditorService = editorService; 
		}
		#endregion

        #region "Event raising methods"

        /// <summary>
        /// Raises the <see cref="AlignmentChanged" /> event.
        /// </summary>
        protected void OnAlignmentChanged()
		{
			// With no subscribers the call is skipped.
			if (AlignmentChanged!=null)
				AlignmentChanged(this, EventArgs.Empty);
		}
		#endregion

		#region "Sub-routines and methods"

		/// <summary>
		/// Sets the alignment by the radio buttons.
		/// </summary>
		private void SetAlignment()
		{
				// Each of the six Alignment values maps to exactly one button, so checking it
				// unchecks the previous one. Any value outside these cases leaves the buttons as
				// they are.
				switch(m_Alignment)
				{
					case Alignment.AboveAndCenter:
						rbtAboveCenter.Checked = true;
						break;
					case Alignment.AboveAndLeft:
						rbtAboveLeft.Checked = true; 
						break;
					case Alignment.AboveAndRight:
						rbtAboveRight.Checked = true;
						break;
					case Alignment.BelowAndCenter:
						rbtBelowCenter.Checked = true;
						break;
					case Alignment.BelowAndLeft:
						rbtBelowLeft.Checked = true;
						break;
					case Alignment.BelowAndRight:
						rbtBelowRight.Checked = true;
						break;
				}
		}

        #endregion

        #region "// --- Controls Events Handlers ---"
        /// <summary>
        /// Handles the CheckedChanged event.
        /// </summary>
        /// <param name="sender">Object causing the event</param>
        /// <param name="e">Event information.</param>
        private void rbtBelowRight_CheckedChanged(object sender, System.EventArgs e)
		{
			// The flag is false while SetAlignment runs, so buttons checked from code do not
			// reassign Alignment or close the drop-down.
			if (m_bHandleEvents)
			{
				// Routed through the property rather than the field, so the same sync and event
				// path is used as for values set from outside.
				Alignment = Alignment.BelowAndRight;
				CloseDropDown();
			}
		}

        /// <summary>
        /// Handles the CheckedChanged event.
        /// </summary>
        /// <param name="sender">Object causing the event</param>
        /// <param name="e">Event information.</param>
        private void rbtBelowCenter_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_bHandleEvents)
			{
				Alignment = Alignment.BelowAndCenter;
				CloseDropDown();
			}
		}

        /// <summary>
        /// Handles the CheckedChanged event.
        /// </summary>
        /// <param name="sender">Object causing the event</param>
        /// <param name="e">Event information.</param>
        private void rbtBelowLeft_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_bHandleEvents)
			{
				Alignment = Alignment.BelowAndLeft;
				CloseDropDown();
			}
		}

        /// <summary>
        /// Handles the CheckedChanged event.
        /// </summary>
        /// <param name="sender">Object causing the event</param>
        /// <param name="e">Event information.</param>
        private void rbtAboveRight_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_bHandleEvents)
			{
				Alignment = Alignment.AboveAndRight;
				CloseDropDown();
			}
		}

        /// <summary>
        /// Handles the CheckedChanged event.
        /// </summary>
        /// <param name="sender">Object causing the event</param>
        /// <param name="e">Event information.</param>
        private void rbtAboveCenter_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_bHandleEvents)
			{
				Alignment = Alignment.AboveAndCenter;
				CloseDropDown();
			}
		}

        /// <summary>
        /// Handles the CheckedChanged event.
        /// </summary>
        /// <param name="sender">Object causing the event</param>
        /// <param name="e">Event information.</param>
        private void rbtAboveLeft_CheckedChanged(object sender, System.EventArgs e)
		{		
			if (m_bHandleEvents)
			{
				Alignment = Alignment.AboveAndLeft;
				CloseDropDown();
			}
		}

		/// <summary>
		/// Has no effect when no editor service was supplied, for example when the control is used
		/// directly on a form rather than in a drop-down.
		/// </summary>
		private void CloseDropDown()
		{
			if (m_wfeWindowsFormsEditorService!=null)
				m_wfeWindowsFormsEditorService.CloseDropDown();
		}
		#endregion

		#region "PictureBox"
        #region "// ----- Private variables -----"

        /// <summary>
        /// The System.ComponentModel.Container variable
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The picture box control.
        /// </summary>
		private System.Windows.Forms.PictureBox pbxPictureBox;

        /// <summary>
        /// The selection radio buttons.
        /// </summary>
		private System.Windows.Forms.RadioButton rbtAboveLeft;

        /// <summary>
        /// The selection radio buttons.
        /// </summary>
		private System.Windows.Forms.RadioButton rbtAboveCenter;

        /// <summary>
        /// The selection radio buttons.
        /// </summary>
		private System.Windows.Forms.RadioButton rbtAboveRight;

        /// <summary>
        /// The selection radio buttons.
        /// </summary>
		private System.Windows.Forms.RadioButton rbtBelowCenter;

        /// <summary>
        /// The selection radio buttons.
        /// </summary>
		private System.Windows.Forms.RadioButton rbtBelowLeft;

        /// <summary>
        /// The selection radio buttons.
        /// </summary>
		private System.Windows.Forms.RadioButton rbtBelowRight;
        #endregion

        #region "// ----- Protected Functions and Subs -----"

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing)
		{
			// Components are released only on an explicit Dispose, not during finalization.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BarcodeConfigurator.CAlignmentEditorControl));
			this.pbxPictureBox = new System.Windows.Forms.PictureBox();
			this.rbtAboveLeft = new System.Windows.Forms.RadioButton();
			this.rbtAboveCenter = new System.Windows.Forms.RadioButton();
			this.rbtAboveRight = new System.Windows.Forms.RadioButton();
			this.rbtBelowRight = new System.Windows.Forms.RadioButton();
			this.rbtBelowCenter = new System.Windows.Forms.RadioButton();
			this.rbtBelowLeft = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.pbxPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// pbxPictureBox
			// 
			this.pbxPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pbxPictureBox.Image")));
			this.pbxPictureBox.Location = new System.Drawing.Point(12, 12);
			this.pbxPictureBox.Name = "pbxPictureBox";
			this.pbxPictureBox.Size = new System.Drawing.Size(167, 80);
			this.pbxPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxPictureBox.TabIndex = 0;
			this.pbxPictureBox.TabStop = false;
			// 
			// rbtAboveLeft
			// 
			this.rbtAboveLeft.AutoSize = true;
			this.rbtAboveLeft.BackColor = System.Drawing.Color.White;
			this.rbtAboveLeft.Location = new System.Drawing.Point(37, 18);
			this.rbtAboveLeft.Name = "rbtAboveLeft";
			this.rbtAboveLeft.Size = new System.Drawing.Size(14, 13);
			this.rbtAboveLeft.TabIndex = 1;
			this.rbtAboveLeft.TabStop = true;
			this.rbtAboveLeft.UseVisualStyleBackColor = false;
			this.rbtAboveLeft.CheckedChanged += new System.EventHandler(this.rbtAboveLeft_CheckedChanged);
			// 
			// rbtAboveCenter
			// 
			this.rbtAboveCenter.AutoSize = true;
			this.rbtAboveCenter.BackColor = System.Drawing.Color.White;
			this.rbtAboveCenter.Location = new System.Drawing.Point(89, 18);
			this.rbtAboveCenter.Name = "rbtAboveCenter";
			this.rbtAboveCenter.Size = new System.Drawing.Size(14, 13);
			this.rbtAboveCenter.TabIndex = 2;
			this.rbtAboveCenter.TabStop = true;
			this.rbtAboveCenter.UseVisualStyleBackColor = false;
			this.rbtAboveCenter.CheckedChanged += new System.EventHandler(this.rbtAboveCenter_CheckedChanged);
			// 
			// rbtAboveRight
			// 
			this.rbtAboveRight.AutoSize = true;
			this.rbtAboveRight.BackColor = System.Drawing.Color.White;
			this.rbtAboveRight.Location = new System.Drawing.Point(137, 18);
			this.rbtAboveRight.Name = "rbtAboveRight";
			this.rbtAboveRight.Size = new System.Drawing.Size(14, 13);
			this.rbtAboveRight.TabIndex = 3;
			this.rbtAboveRight.TabStop = true;
			this.rbtAboveRight.UseVisualStyleBackColor = false;
			this.rbtAboveRight.CheckedChanged += new System.EventHandler(this.rbtAboveRight_CheckedChanged);
			// 
			// rbtBelowRight
			// 
			this.rbtBelowRight.AutoSize = true;
			this.rbtBelowRight.BackColor = System.Drawing.Color.White;
			this.rbtBelowRight.Location = new System.Drawing.Point(137, 74);
			this.rbtBelowRight.Name = "rbtBelowRight";
			this.rbtBelowRight.Size = new System.Drawing.Size(14, 13);
			this.rbtBelowRight.TabIndex = 6;
			this.rbtBelowRight.TabStop = true;
			this.rbtBelowRight.UseVisualStyleBackColor = false;
			this.rbtBelowRight.CheckedChanged += new System.EventHandler(this.rbtBelowRight_CheckedChanged);
			// 
			// rbtBelowCenter
			// 
			this.rbtBelowCenter.AutoSize = true;
			this.rbtBelowCenter.BackColor = System.Drawing.Color.White;
			this.rbtBelowCenter.Location = new System.Drawing.Point(89, 74);
			this.rbtBelowCenter.Name = "rbtBelowCenter";
			this.rbtBelowCenter.Size = new System.Drawing.Size(14, 13);
			this.rbtBelowCenter.TabIndex = 5;
			this.rbtBelowCenter.TabStop = true;
			this.rbtBelowCenter.UseVisualStyleBackColor = false;
			this.rbtBelowCenter.CheckedChanged += new System.EventHandler(this.rbtBelowCenter_CheckedChanged);
			// 
			// rbtBelowLeft
			// 
			this.rbtBelowLeft.AutoSize = true;
			this.rbtBelowLeft.BackColor = System.Drawing.Color.White;
			this.rbtBelowLeft.Location = new System.Drawing.Point(37, 74);
			this.rbtBelowLeft.Name = "rbtBelowLeft";
			this.rbtBelowLeft.Size = new System.Drawing.Size(14, 13);
			this.rbtBelowLeft.TabIndex = 4;
			this.rbtBelowLeft.TabStop = true;
			this.rbtBelowLeft.UseVisualStyleBackColor = false;
			this.rbtBelowLeft.CheckedChanged += new System.EventHandler(this.rbtBelowLeft_CheckedChanged);
			// 
			// CAlignmentEditorControl
			// 
			this.Controls.Add(this.rbtBelowRight);
			this.Controls.Add(this.rbtBelowCenter);
			this.Controls.Add(this.rbtBelowLeft);
			this.Controls.Add(this.rbtAboveRight);
			this.Controls.Add(this.rbtAboveCenter);
			this.Controls.Add(this.rbtAboveLeft);
			this.Controls.Add(this.pbxPictureBox);
			this.Name = "CAlignmentEditorControl";
			this.Size = new System.Drawing.Size(199, 104);
			((System.ComponentModel.ISupportInitialize)(this.pbxPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#endregion
	}
}
