using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BarcodeConfigurator.BarcodeTypes;

using Neodynamic.WinControls.BarcodeProfessional;

using BarcodeConfigurator.Localization;
using System.IO;

using SimpleCoverSheetShared;

namespace BarcodeConfigurator
{
	/// <summary>
	/// The form used to configure barcodes.
	/// </summary>
	public class frmConfigurationForm : System.Windows.Forms.Form, INotifyPropertyChanged
	{
		public frmConfigurationForm()
			: this(frmConfigurationForm.m_guMeasureUnits, null)
		{
		}

		private System.Windows.Forms.SplitContainer spnlBottomSplitter;
		private System.Windows.Forms.SplitContainer spnlTopSplitter;
		private System.Windows.Forms.Label lblBarcodeTypes;
		private System.Windows.Forms.ListBox lstBarcodeTypes;
		private System.Windows.Forms.CheckBox chkDisplayCode;
		private System.Windows.Forms.Label lblDummyValue;
		private System.Windows.Forms.TextBox txtDummyValue;
		private System.Windows.Forms.Label lblDummyText;
		private System.Windows.Forms.TextBox txtDummyText;
		private System.Windows.Forms.Label lblBarcodeName;
		private System.Windows.Forms.Label lblNameBevel;
		private System.Windows.Forms.FlowLayoutPanel fpnlBarcodeProperties;
		private System.Windows.Forms.TabControl tbcBarcodeProperties;
		private System.Windows.Forms.TabPage tbpBarcode;
		private System.Windows.Forms.TabPage tbpFontAndFormat;
		private CFontPropertiesControl fpcFontProperties;
		private System.Windows.Forms.Label lblBackGroundColor;
		private CColorComboControl cboBackgroundColor;
		private System.Windows.Forms.Label lblBarsColor;
		private CColorComboControl cboBarsColor;
		private System.Windows.Forms.GroupBox gbxTextAlignment;
		private System.Windows.Forms.GroupBox gbxCodeAlignment;
		private System.Windows.Forms.GroupBox gbxRotation;
		private System.Windows.Forms.RadioButton rbt270;
		private System.Windows.Forms.RadioButton rbt180;
		private System.Windows.Forms.RadioButton rbt90;
		private System.Windows.Forms.RadioButton rbt0;
		private System.Windows.Forms.CheckBox chkUseQuietZonesForTexts;
		private CAlignmentEditorControl alcTextAlignment;
		private CAlignmentEditorControl alcCodeAlignment;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Panel pnlBarcodePanel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private static GraphicsUnit m_guMeasureUnits = GraphicsUnit.Millimeter;
		private Boolean m_bHandleEvents = true;
		private CBarcodeTypeBase m_btbActiveControlSet;
		private Dictionary<Symbology, CBarcodeTypeBase> m_dicBarcodeTypes = new Dictionary<Symbology, CBarcodeTypeBase>();
		private CFixedBarcode bpDummyBarcode;
		private BarcodeProfessional m_bpSourceBarcode;

		public frmConfigurationForm(GraphicsUnit measureUnits, BarcodeProfessional barcode)
		{
			// Stored before InitializeComponent, because the selection events raised while filling
			// the form read these fields.
			m_guMeasureUnits = measureUnits;
			m_bpSourceBarcode = barcode;

			InitializeComponent();
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;

			// logocs.ico wins over Logo.ico. If neither exists, the icon from the resources stays.
			if (File.Exists(Application.StartupPath + "\\logocs.ico"))
			{
				Icon = new Icon(Application.StartupPath + "\\logocs.ico");
			}
			else if (File.Exists(Application.StartupPath + "\\Logo.ico"))
			{
				Icon = new Icon(Application.StartupPath + "\\Logo.ico");
			}

			FillBarcodeTypes();

			// Runs after FillBarcodeTypes, because the list box and the control sets are filled
			// from m_dicBarcodeTypes.
			ReloadBarcode(GetBarcodePropertiesCollection(m_bpSourceBarcode));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Closes the form with a Cancel result when Escape is pressed.
		/// </summary>
		/// <param name="keyData">The key that was pressed.</param>
		/// <returns>True if the key was handled.</returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape closes with Cancel directly, and FormClosing then copies nothing back.
			if (keyData == Keys.Escape)
			{
				DialogResult = DialogResult.Cancel;
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		#region dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConfigurationForm));
			this.spnlBottomSplitter = new System.Windows.Forms.SplitContainer();
			this.tbcBarcodeProperties = new System.Windows.Forms.TabControl();
			this.tbpBarcode = new System.Windows.Forms.TabPage();
			this.spnlTopSplitter = new System.Windows.Forms.SplitContainer();
			this.lblBarcodeTypes = new System.Windows.Forms.Label();
			this.lstBarcodeTypes = new System.Windows.Forms.ListBox();
			this.lblNameBevel = new System.Windows.Forms.Label();
			this.lblBarcodeName = new System.Windows.Forms.Label();
			this.chkDisplayCode = new System.Windows.Forms.CheckBox();
			this.fpnlBarcodeProperties = new System.Windows.Forms.FlowLayoutPanel();
			this.tbpFontAndFormat = new System.Windows.Forms.TabPage();
			this.chkUseQuietZonesForTexts = new System.Windows.Forms.CheckBox();
			this.gbxTextAlignment = new System.Windows.Forms.GroupBox();
			this.gbxCodeAlignment = new System.Windows.Forms.GroupBox();
			this.gbxRotation = new System.Windows.Forms.GroupBox();
			this.rbt270 = new System.Windows.Forms.RadioButton();
			this.rbt180 = new System.Windows.Forms.RadioButton();
			this.rbt90 = new System.Windows.Forms.RadioButton();
			this.rbt0 = new System.Windows.Forms.RadioButton();
			this.lblBackGroundColor = new System.Windows.Forms.Label();
			this.lblBarsColor = new System.Windows.Forms.Label();
			this.pnlBarcodePanel = new System.Windows.Forms.Panel();
			this.lblDummyText = new System.Windows.Forms.Label();
			this.txtDummyText = new System.Windows.Forms.TextBox();
			this.lblDummyValue = new System.Windows.Forms.Label();
			this.txtDummyValue = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.alcTextAlignment = new BarcodeConfigurator.CAlignmentEditorControl();
			this.alcCodeAlignment = new BarcodeConfigurator.CAlignmentEditorControl();
			this.cboBackgroundColor = new BarcodeConfigurator.CColorComboControl();
			this.cboBarsColor = new BarcodeConfigurator.CColorComboControl();
			this.fpcFontProperties = new BarcodeConfigurator.CFontPropertiesControl();
			this.spnlBottomSplitter.Panel1.SuspendLayout();
			this.spnlBottomSplitter.Panel2.SuspendLayout();
			this.spnlBottomSplitter.SuspendLayout();
			this.tbcBarcodeProperties.SuspendLayout();
			this.tbpBarcode.SuspendLayout();
			this.spnlTopSplitter.Panel1.SuspendLayout();
			this.spnlTopSplitter.Panel2.SuspendLayout();
			this.spnlTopSplitter.SuspendLayout();
			this.tbpFontAndFormat.SuspendLayout();
			this.gbxTextAlignment.SuspendLayout();
			this.gbxCodeAlignment.SuspendLayout();
			this.gbxRotation.SuspendLayout();
			this.SuspendLayout();
			// 
			// spnlBottomSplitter
			// 
			resources.ApplyResources(this.spnlBottomSplitter, "spnlBottomSplitter");
			this.spnlBottomSplitter.Name = "spnlBottomSplitter";
			// 
			// spnlBottomSplitter.Panel1
			// 
			this.spnlBottomSplitter.Panel1.Controls.Add(this.tbcBarcodeProperties);
			// 
			// spnlBottomSplitter.Panel2
			// 
			this.spnlBottomSplitter.Panel2.Controls.Add(this.pnlBarcodePanel);
			this.spnlBottomSplitter.Panel2.Controls.Add(this.lblDummyText);
			this.spnlBottomSplitter.Panel2.Controls.Add(this.txtDummyText);
			this.spnlBottomSplitter.Panel2.Controls.Add(this.lblDummyValue);
			this.spnlBottomSplitter.Panel2.Controls.Add(this.txtDummyValue);
			// 
			// tbcBarcodeProperties
			// 
			this.tbcBarcodeProperties.Controls.Add(this.tbpBarcode);
			this.tbcBarcodeProperties.Controls.Add(this.tbpFontAndFormat);
			resources.ApplyResources(this.tbcBarcodeProperties, "tbcBarcodeProperties");
			this.tbcBarcodeProperties.Name = "tbcBarcodeProperties";
			this.tbcBarcodeProperties.SelectedIndex = 0;
			// 
			// tbpBarcode
			// 
			this.tbpBarcode.BackColor = System.Drawing.Color.Transparent;
			this.tbpBarcode.Controls.Add(this.spnlTopSplitter);
			resources.ApplyResources(this.tbpBarcode, "tbpBarcode");
			this.tbpBarcode.Name = "tbpBarcode";
			this.tbpBarcode.UseVisualStyleBackColor = true;
			// 
			// spnlTopSplitter
			// 
			resources.ApplyResources(this.spnlTopSplitter, "spnlTopSplitter");
			this.spnlTopSplitter.Name = "spnlTopSplitter";
			// 
			// spnlTopSplitter.Panel1
			// 
			this.spnlTopSplitter.Panel1.Controls.Add(this.lblBarcodeTypes);
			this.spnlTopSplitter.Panel1.Controls.Add(this.lstBarcodeTypes);
			// 
			// spnlTopSplitter.Panel2
			// 
			this.spnlTopSplitter.Panel2.Controls.Add(this.lblNameBevel);
			this.spnlTopSplitter.Panel2.Controls.Add(this.lblBarcodeName);
			this.spnlTopSplitter.Panel2.Controls.Add(this.chkDisplayCode);
			this.spnlTopSplitter.Panel2.Controls.Add(this.fpnlBarcodeProperties);
			// 
			// lblBarcodeTypes
			// 
			resources.ApplyResources(this.lblBarcodeTypes, "lblBarcodeTypes");
			this.lblBarcodeTypes.Name = "lblBarcodeTypes";
			// 
			// lstBarcodeTypes
			// 
			resources.ApplyResources(this.lstBarcodeTypes, "lstBarcodeTypes");
			this.lstBarcodeTypes.FormattingEnabled = true;
			this.lstBarcodeTypes.Name = "lstBarcodeTypes";
			this.lstBarcodeTypes.SelectedValueChanged += new System.EventHandler(this.lstBarcodeTypes_SelectedValueChanged);
			// 
			// lblNameBevel
			// 
			resources.ApplyResources(this.lblNameBevel, "lblNameBevel");
			this.lblNameBevel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblNameBevel.Name = "lblNameBevel";
			// 
			// lblBarcodeName
			// 
			resources.ApplyResources(this.lblBarcodeName, "lblBarcodeName");
			this.lblBarcodeName.Name = "lblBarcodeName";
			this.lblBarcodeName.Resize += new System.EventHandler(this.lblBarcodeName_Resize);
			// 
			// chkDisplayCode
			// 
			resources.ApplyResources(this.chkDisplayCode, "chkDisplayCode");
			this.chkDisplayCode.Name = "chkDisplayCode";
			this.chkDisplayCode.UseVisualStyleBackColor = true;
			this.chkDisplayCode.CheckedChanged += new System.EventHandler(this.chkDisplayCode_CheckedChanged);
			// 
			// fpnlBarcodeProperties
			// 
			resources.ApplyResources(this.fpnlBarcodeProperties, "fpnlBarcodeProperties");
			this.fpnlBarcodeProperties.Name = "fpnlBarcodeProperties";
			this.fpnlBarcodeProperties.Resize += new System.EventHandler(this.fpnlBarcodeProperties_Resize);
			// 
			// tbpFontAndFormat
			// 
			this.tbpFontAndFormat.Controls.Add(this.chkUseQuietZonesForTexts);
			this.tbpFontAndFormat.Controls.Add(this.gbxTextAlignment);
			this.tbpFontAndFormat.Controls.Add(this.gbxCodeAlignment);
			this.tbpFontAndFormat.Controls.Add(this.gbxRotation);
			this.tbpFontAndFormat.Controls.Add(this.lblBackGroundColor);
			this.tbpFontAndFormat.Controls.Add(this.lblBarsColor);
			this.tbpFontAndFormat.Controls.Add(this.cboBackgroundColor);
			this.tbpFontAndFormat.Controls.Add(this.cboBarsColor);
			this.tbpFontAndFormat.Controls.Add(this.fpcFontProperties);
			resources.ApplyResources(this.tbpFontAndFormat, "tbpFontAndFormat");
			this.tbpFontAndFormat.Name = "tbpFontAndFormat";
			this.tbpFontAndFormat.UseVisualStyleBackColor = true;
			// 
			// chkUseQuietZonesForTexts
			// 
			resources.ApplyResources(this.chkUseQuietZonesForTexts, "chkUseQuietZonesForTexts");
			this.chkUseQuietZonesForTexts.Name = "chkUseQuietZonesForTexts";
			this.chkUseQuietZonesForTexts.UseVisualStyleBackColor = true;
			this.chkUseQuietZonesForTexts.CheckedChanged += new System.EventHandler(this.chkUseQuietZonesForTexts_CheckedChanged);
			// 
			// gbxTextAlignment
			// 
			this.gbxTextAlignment.Controls.Add(this.alcTextAlignment);
			resources.ApplyResources(this.gbxTextAlignment, "gbxTextAlignment");
			this.gbxTextAlignment.Name = "gbxTextAlignment";
			this.gbxTextAlignment.TabStop = false;
			// 
			// gbxCodeAlignment
			// 
			this.gbxCodeAlignment.Controls.Add(this.alcCodeAlignment);
			resources.ApplyResources(this.gbxCodeAlignment, "gbxCodeAlignment");
			this.gbxCodeAlignment.Name = "gbxCodeAlignment";
			this.gbxCodeAlignment.TabStop = false;
			// 
			// gbxRotation
			// 
			this.gbxRotation.Controls.Add(this.rbt270);
			this.gbxRotation.Controls.Add(this.rbt180);
			this.gbxRotation.Controls.Add(this.rbt90);
			this.gbxRotation.Controls.Add(this.rbt0);
			resources.ApplyResources(this.gbxRotation, "gbxRotation");
			this.gbxRotation.Name = "gbxRotation";
			this.gbxRotation.TabStop = false;
			// 
			// rbt270
			// 
			resources.ApplyResources(this.rbt270, "rbt270");
			this.rbt270.Name = "rbt270";
			this.rbt270.TabStop = true;
			this.rbt270.UseVisualStyleBackColor = true;
			this.rbt270.CheckedChanged += new System.EventHandler(this.rbtRotation_CheckedChanged);
			// 
			// rbt180
			// 
			resources.ApplyResources(this.rbt180, "rbt180");
			this.rbt180.Name = "rbt180";
			this.rbt180.TabStop = true;
			this.rbt180.UseVisualStyleBackColor = true;
			this.rbt180.CheckedChanged += new System.EventHandler(this.rbtRotation_CheckedChanged);
			// 
			// rbt90
			// 
			resources.ApplyResources(this.rbt90, "rbt90");
			this.rbt90.Name = "rbt90";
			this.rbt90.TabStop = true;
			this.rbt90.UseVisualStyleBackColor = true;
			this.rbt90.CheckedChanged += new System.EventHandler(this.rbtRotation_CheckedChanged);
			// 
			// rbt0
			// 
			resources.ApplyResources(this.rbt0, "rbt0");
			this.rbt0.Name = "rbt0";
			this.rbt0.TabStop = true;
			this.rbt0.UseVisualStyleBackColor = true;
			this.rbt0.CheckedChanged += new System.EventHandler(this.rbtRotation_CheckedChanged);
			// 
			// lblBackGroundColor
			// 
			resources.ApplyResources(this.lblBackGroundColor, "lblBackGroundColor");
			this.lblBackGroundColor.Name = "lblBackGroundColor";
			// 
			// lblBarsColor
			// 
			resources.ApplyResources(this.lblBarsColor, "lblBarsColor");
			this.lblBarsColor.Name = "lblBarsColor";
			// 
			// pnlBarcodePanel
			// 
			resources.ApplyResources(this.pnlBarcodePanel, "pnlBarcodePanel");
			this.pnlBarcodePanel.Name = "pnlBarcodePanel";
			this.pnlBarcodePanel.Resize += new System.EventHandler(this.pnlBarcodePanel_Resize);
			// 
			// lblDummyText
			// 
			resources.ApplyResources(this.lblDummyText, "lblDummyText");
			this.lblDummyText.Name = "lblDummyText";
			// 
			// txtDummyText
			// 
			resources.ApplyResources(this.txtDummyText, "txtDummyText");
			this.txtDummyText.Name = "txtDummyText";
			this.txtDummyText.TextChanged += new System.EventHandler(this.txtDummyText_TextChanged);
			// 
			// lblDummyValue
			// 
			resources.ApplyResources(this.lblDummyValue, "lblDummyValue");
			this.lblDummyValue.Name = "lblDummyValue";
			// 
			// txtDummyValue
			// 
			resources.ApplyResources(this.txtDummyValue, "txtDummyValue");
			this.txtDummyValue.Name = "txtDummyValue";
			this.txtDummyValue.TextChanged += new System.EventHandler(this.txtDummyValue_TextChanged);
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// alcTextAlignment
			// 
			this.alcTextAlignment.Alignment = Neodynamic.WinControls.BarcodeProfessional.Alignment.TopLeft;
			resources.ApplyResources(this.alcTextAlignment, "alcTextAlignment");
			this.alcTextAlignment.Name = "alcTextAlignment";
			this.alcTextAlignment.AlignmentChanged += new System.EventHandler(this.alcTextAlignment_AlignmentChanged);
			// 
			// alcCodeAlignment
			// 
			this.alcCodeAlignment.Alignment = Neodynamic.WinControls.BarcodeProfessional.Alignment.TopLeft;
			resources.ApplyResources(this.alcCodeAlignment, "alcCodeAlignment");
			this.alcCodeAlignment.Name = "alcCodeAlignment";
			this.alcCodeAlignment.AlignmentChanged += new System.EventHandler(this.alcCodeAlignment_AlignmentChanged);
			// 
			// cboBackgroundColor
			// 
			this.cboBackgroundColor.Color = System.Drawing.Color.Empty;
			resources.ApplyResources(this.cboBackgroundColor, "cboBackgroundColor");
			this.cboBackgroundColor.Name = "cboBackgroundColor";
			this.cboBackgroundColor.ColorChanged += new System.EventHandler(this.cboBackgroundColor_ColorChanged);
			// 
			// cboBarsColor
			// 
			this.cboBarsColor.Color = System.Drawing.Color.Empty;
			resources.ApplyResources(this.cboBarsColor, "cboBarsColor");
			this.cboBarsColor.Name = "cboBarsColor";
			this.cboBarsColor.ColorChanged += new System.EventHandler(this.cboBarsColor_ColorChanged);
			// 
			// fpcFontProperties
			// 
			this.fpcFontProperties.AntiAlias = false;
			this.fpcFontProperties.BarcodeFont = new System.Drawing.Font("Algerian", 6F);
			this.fpcFontProperties.BarcodeForeColor = System.Drawing.Color.Black;
			this.fpcFontProperties.Bold = false;
			resources.ApplyResources(this.fpcFontProperties, "fpcFontProperties");
			this.fpcFontProperties.Italic = false;
			this.fpcFontProperties.Name = "fpcFontProperties";
			this.fpcFontProperties.Strikeout = false;
			this.fpcFontProperties.Underline = false;
			this.fpcFontProperties.BarcodeFontChanged += new System.EventHandler(this.fpcFontProperties_BarcodeFontChanged);
			this.fpcFontProperties.BarcodeAntialiasChanged += new System.EventHandler(this.fpcFontProperties_BarcodeAntialiasChanged);
			this.fpcFontProperties.BarcodeForeColorChanged += new System.EventHandler(this.fpcFontProperties_BarcodeForeColorChanged);
			// 
			// frmConfigurationForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.spnlBottomSplitter);
			this.DoubleBuffered = true;
			this.Name = "frmConfigurationForm";
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmConfigurationForm_FormClosing);
			this.spnlBottomSplitter.Panel1.ResumeLayout(false);
			this.spnlBottomSplitter.Panel2.ResumeLayout(false);
			this.spnlBottomSplitter.Panel2.PerformLayout();
			this.spnlBottomSplitter.ResumeLayout(false);
			this.tbcBarcodeProperties.ResumeLayout(false);
			this.tbpBarcode.ResumeLayout(false);
			this.spnlTopSplitter.Panel1.ResumeLayout(false);
			this.spnlTopSplitter.Panel1.PerformLayout();
			this.spnlTopSplitter.Panel2.ResumeLayout(false);
			this.spnlTopSplitter.Panel2.PerformLayout();
			this.spnlTopSplitter.ResumeLayout(false);
			this.tbpFontAndFormat.ResumeLayout(false);
			this.tbpFontAndFormat.PerformLayout();
			this.gbxTextAlignment.ResumeLayout(false);
			this.gbxCodeAlignment.ResumeLayout(false);
			this.gbxRotation.ResumeLayout(false);
			this.gbxRotation.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		#region utility functions

		/// <summary>
		/// Gets the barcode properties of the specified barcode and returns them as a Dictionary.
		/// </summary>
		/// <param name="sourceBarcode">The barcode to get properties from.</param>
		/// <returns>A dictionary of property name/value pairs.</returns>
		private Dictionary<String, Object> GetBarcodePropertiesCollection(BarcodeProfessional sourceBarcode)
		{
			PropertyDescriptorCollection infoCollection = System.ComponentModel.TypeDescriptor.GetProperties(sourceBarcode);
			Dictionary<String, Object> barcodeProperties = new Dictionary<String, Object>();

			if (sourceBarcode != null)
			{
				for (int iLoop = 0; iLoop < infoCollection.Count; iLoop++)
				{
					// We need to handle Text and Code specially...

					if ((infoCollection[iLoop].Name != "Code") && (infoCollection[iLoop].Name != "Text"))
					{
						try
						{
							barcodeProperties.Add(infoCollection[iLoop].Name,
								infoCollection[iLoop].GetValue(sourceBarcode));
						}
						catch (System.Exception)
						{
							// Skip over any properties that we can't add.  This'll likely happen
							// when adding a ReadOnly property for instance
						}
					}
				}
			}

			return barcodeProperties;
		}

		private void FillBarcodeTypes()
		{
			CBarcodeTypeBase barcodeType = null;

			m_dicBarcodeTypes.Clear();

			foreach (Type assemblyType in this.GetType().Assembly.GetTypes())
			{
				// Only direct subclasses of CBarcodeTypeBase that carry the attribute are loaded.
				// A deeper subclass is ignored.
				if (assemblyType.GetCustomAttributes(typeof(CBarcodeTypeAttribute), false).Length > 0 && assemblyType.BaseType == typeof(CBarcodeTypeBase))
				{
					try
					{
						barcodeType = (CBarcodeTypeBase)Activator.CreateInstance(assemblyType);
					}
					catch
					{
						MessageBox.Show("Error loading barcode types.", CBarcodeConfigurationLocalizer.ApplicationCaption);
					}
					// When two types report the same symbology, the first one found is kept and an
					// error is shown for the other.
					if (barcodeType != null && !m_dicBarcodeTypes.ContainsKey(barcodeType.BarcodeType))
					{
						m_dicBarcodeTypes.Add(barcodeType.BarcodeType, barcodeType);
					}
					else
					{
						MessageBox.Show("Error loading barcode types.", CBarcodeConfigurationLocalizer.ApplicationCaption);
					}
				}
			}

		}

		#endregion

		#region dummy barcode

		/// <summary>
		/// Reloads the dummy barcode from the passed in source barcode.
		/// 
		/// That is, a new CFixedBarcode instance is created, all elements of
		/// the existing configurator form are then set based upon the properties
		/// of the source barcode.
		/// </summary>
		private void ReloadBarcode(Dictionary<String, Object> propertiesList)
		{

			if (bpDummyBarcode != null)
			{
				// Unhooked before disposal, so that the old instance's resize cannot reposition
				// things through a disposed control.
				bpDummyBarcode.Resize -= new System.EventHandler(this.bpDummyBarcode_Resize);
				pnlBarcodePanel.Controls.Remove(bpDummyBarcode);
				bpDummyBarcode.Dispose();
			}

			bpDummyBarcode = new CFixedBarcode();
			pnlBarcodePanel.Controls.Remove(bpDummyBarcode);
			bpDummyBarcode.BackColor = Color.White;
			bpDummyBarcode.ForeColor = Color.Black;
			bpDummyBarcode.Name = "bpDummyBarcode";
			bpDummyBarcode.Resize += new System.EventHandler(this.bpDummyBarcode_Resize);
			pnlBarcodePanel.Controls.Add(bpDummyBarcode);

			SetDummyBarcodeLocation();

			FillBarcodeTypesCombo();

			FillFormValuesFromPropertiesList(propertiesList);

			// Set last, because filling the form may change the symbology, and
			// SetDefaultValuesForSybmology then replaces txtDummyValue's text.
			bpDummyBarcode.Code = txtDummyValue.Text;
			bpDummyBarcode.Text = txtDummyText.Text;

		}

		/// <summary>
		/// Forces the specified barcode to recalculate its colors by briefly changing
		/// its bar color and then setting it to the bar color of the dummy barcode.
		/// </summary>
		/// <param name="targetBarcode">The barcode whose colors should be recalculated.</param>
		private void ApplyColor(BarcodeProfessional targetBarcode)
		{
			Color SaveBarColor;

			if (targetBarcode == null)
				throw (new ArgumentNullException("targetBarcode"));

			SaveBarColor = bpDummyBarcode.BarColor;
			// The bar colour is switched to a value that surely differs from the saved one, White
			// unless it already is White, and then set back. This makes the setter see two real
			// changes, so the barcode recalculates its colours. The target always ends with the
			// preview's bar colour.
			if (SaveBarColor != Color.White) targetBarcode.BarColor = Color.White; else targetBarcode.BarColor = Color.Black;
			targetBarcode.BarColor = SaveBarColor;
		}

		/// <summary>
		/// Sets the location of the dummy barcode - The configurator form provides
		/// a dummy barcode within the barcode panel (pnlBarcodePanel) allowing 
		/// the end user to see how their barcode is going to look.
		/// </summary>
		public void SetDummyBarcodeLocation()
		{
			//Horizontal
			if (pnlBarcodePanel.Width > bpDummyBarcode.Width)
				bpDummyBarcode.Left = (pnlBarcodePanel.Width - bpDummyBarcode.Width) / 2;
			else if (bpDummyBarcode.Left > 0)
				bpDummyBarcode.Left = 0;

			//Vertical
			if (pnlBarcodePanel.Height > bpDummyBarcode.Height)
				bpDummyBarcode.Top = (pnlBarcodePanel.Height - bpDummyBarcode.Height) / 2;
			else if (bpDummyBarcode.Top > 0)
				bpDummyBarcode.Top = 0;
		}

		/// <summary>
		/// Sets the Symbology of the dummy barcode.
		/// </summary>
		/// <param name="barcodeType">The symbology that should be used be the dummy barcode.</param>
		private void SetBarcodeType(Symbology barcodeType)
		{
			bpDummyBarcode.Symbology = barcodeType;
			// Old property editors and the previous control set must be gone before the new set
			// adds its own editors and event hook.
			ClearContols();
			AddControls(barcodeType);

			// Because the dummy value in the vast number of cases is invalid
			// for the barcode type we're switching TO we change it to a value 
			// that's valid for the Control set.
			SetDefaultValuesForSybmology();
		}
		#endregion

		#region controls
		/// <summary>
		/// Loads the controls for the barcode type into the barcode properties tab.
		/// </summary>
		/// <param name="barcodeType">The Symbology of the barcode whose type controls 
		/// should be added to the configurator.</param>
		private void AddControls(Symbology barcodeType)
		{
			if (m_dicBarcodeTypes.ContainsKey(barcodeType))
			{
				m_btbActiveControlSet = m_dicBarcodeTypes[barcodeType];
				m_btbActiveControlSet.CreateBarcodeControls(frmConfigurationForm.m_guMeasureUnits, bpDummyBarcode);

				if (m_btbActiveControlSet.Controls != null)
				{
					for (int iLoop = 0; iLoop < m_btbActiveControlSet.Controls.Count; iLoop++)
					{
						Control curControl = m_btbActiveControlSet.Controls[iLoop];
						// The 20-pixel margin must match fpnlBarcodeProperties_Resize, or editors
						// change width on the first resize.
						curControl.Width = fpnlBarcodeProperties.Width - 20;
						this.fpnlBarcodeProperties.Controls.Add(curControl);
					}
					// The handler is attached every time a set becomes active.
					m_btbActiveControlSet.BarcodePropertyChanged += new CBarcodePropertyChangedEventHandler(BarcodePropertyChanged);
				}
			}
		}

		private void ClearContols()
		{
			Control curControl;

			// Always removes index 0, because each removal shifts the remaining controls down.
			while (fpnlBarcodeProperties.Controls.Count > 0)
			{
				curControl = fpnlBarcodeProperties.Controls[0];
				fpnlBarcodeProperties.Controls.RemoveAt(0);
				curControl.Dispose();
			}

			if (m_btbActiveControlSet != null)
			{
				m_btbActiveControlSet.Dispose();
				m_btbActiveControlSet = null;
			}
		}
		#endregion

		#region Common
		/// <summary>
		/// Fills the up the Controls on the Barcode tab with the values from the source
		/// barcode that was used to enter the configurator.
		/// </summary>
		/// <param name="barcodeProperties">A Dictionary of all of the passed in barcode
		/// properties.</param>
		private void FillFormValuesFromPropertiesList(Dictionary<String, Object> barcodeProperties)
		{
			if (bpDummyBarcode != null)
			{
				try
				{
					m_bHandleEvents = false;

					// Symbology must be set first. Selecting it raises SelectedValueChanged, which
					// builds m_btbActiveControlSet, and that control set receives SetValues at the
					// end. Each later assignment that changes a control raises its changed event,
					// which copies the value onto the preview barcode.
					if (barcodeProperties.ContainsKey("Symbology"))
						lstBarcodeTypes.SelectedValue = (Symbology)barcodeProperties["Symbology"];

					if (barcodeProperties.ContainsKey("TextAlignment"))
						alcTextAlignment.Alignment = (Alignment)barcodeProperties["TextAlignment"];

					if (barcodeProperties.ContainsKey("CodeAlignment"))
						alcCodeAlignment.Alignment = (Alignment)barcodeProperties["CodeAlignment"];

					if (barcodeProperties.ContainsKey("BarColor"))
						cboBarsColor.Color = (Color)barcodeProperties["BarColor"];

					if (barcodeProperties.ContainsKey("BackColor"))
						cboBackgroundColor.Color = (Color)barcodeProperties["BackColor"];

					if (barcodeProperties.ContainsKey("Rotate"))
					{
						// Exactly one of the four ends up checked. A Rotate value outside these
						// four leaves them all unchecked, and GetResultValues then reports
						// Rotate0.
						Rotate rotation = (Rotate)barcodeProperties["Rotate"];
						rbt0.Checked = (rotation == Rotate.Rotate0);
						rbt90.Checked = (rotation == Rotate.Rotate90);
						rbt180.Checked = (rotation == Rotate.Rotate180);
						rbt270.Checked = (rotation == Rotate.Rotate270);
					}

					if (barcodeProperties.ContainsKey("UseQuietZoneForText"))
						chkUseQuietZonesForTexts.Checked = (Boolean)barcodeProperties["UseQuietZoneForText"];

					if (barcodeProperties.ContainsKey("DisplayCode"))
						chkDisplayCode.Checked = (Boolean)barcodeProperties["DisplayCode"];

					if (barcodeProperties.ContainsKey("Font"))
					{
						Font barcodeFont = (Font)barcodeProperties["Font"];
						fpcFontProperties.BarcodeFont = barcodeFont;
					}

					if (barcodeProperties.ContainsKey("ForeColor"))
						fpcFontProperties.BarcodeForeColor = (Color)barcodeProperties["ForeColor"];

					if (barcodeProperties.ContainsKey("AntiAlias"))
						fpcFontProperties.AntiAlias = (Boolean)barcodeProperties["AntiAlias"];

					if (m_btbActiveControlSet != null)
					{
						m_btbActiveControlSet.SetValues(barcodeProperties);
					}
				}
				catch (System.Exception)
				{
					MessageBox.Show("Error while setting properties.", CBarcodeConfigurationLocalizer.ApplicationCaption);
				}
				finally
				{
					m_bHandleEvents = true;
				}
			}
		}

		/*
		 * Gets all of the values to return back to the caller from the configuration
		 * form.
		 */
		private Dictionary<String, Object> GetResultValues()
		{
			Dictionary<String, Object> returnValue = new Dictionary<String, Object>();

			// Any failure returns null rather than a partly filled dictionary.
			try
			{
				returnValue.Add("Symbology", this.lstBarcodeTypes.SelectedValue);
				returnValue.Add("TextAlignment", this.alcTextAlignment.Alignment);
				returnValue.Add("CodeAlignment", this.alcCodeAlignment.Alignment);
				returnValue.Add("BarColor", this.cboBarsColor.Color);
				returnValue.Add("BackColor", this.cboBackgroundColor.Color);

				// Rotate0 is the fallback when no rotation button is checked.
				Rotate rotation = Rotate.Rotate0;

				if (this.rbt90.Checked) rotation = Rotate.Rotate90;
				else if (this.rbt180.Checked) rotation = Rotate.Rotate180;
				else if (this.rbt270.Checked) rotation = Rotate.Rotate270;

				returnValue.Add("Rotate", rotation);
				returnValue.Add("DisplayCode", this.chkDisplayCode.Checked);
				returnValue.Add("UseQuietZoneForText", this.chkUseQuietZonesForTexts.Checked);
				returnValue.Add("Font", this.fpcFontProperties.BarcodeFont);
				returnValue.Add("ForeColor", this.fpcFontProperties.BarcodeForeColor);
				returnValue.Add("AntiAlias", this.fpcFontProperties.AntiAlias);

				if (m_btbActiveControlSet != null)
				{
					// Type-specific keys, such as the checksum and extended flags read by
					// btnOK_Click, come only from the active control set.
					m_btbActiveControlSet.AddTypeProperties(returnValue);
				}
			}

			catch (System.Exception)
			{
				returnValue = null;
			}

			return returnValue;
		}
		#endregion

		#region event handling
		/// <summary>
		/// Handles events when a barcode property is changed.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">A <see cref="CBarcodePropertyChangedEventArgs"/> containing
		/// the new values of the barcode property.</param>
		private void BarcodePropertyChanged(Object sender, CBarcodePropertyChangedEventArgs e)
		{
			object previousValue = null;
			// Only a change that stops a drawing preview from drawing is rolled back. While the
			// sample code blanks the preview, the change is judged on the type's own sample.
			string blankingCode = bpDummyBarcode.ErrorOccured ? bpDummyBarcode.Code : null;
			if (blankingCode != null)
				bpDummyBarcode.Code = ((CBarcodeTypeDummyValueAttribute)Attribute.GetCustomAttribute(m_btbActiveControlSet.GetType(), typeof(CBarcodeTypeDummyValueAttribute))).DummyValue;
			bool drewBefore = !bpDummyBarcode.ErrorOccured;
			try
			{
				// The old value is read before the new one is written so it can be restored. An
				// unknown property name or a failing setter is swallowed here, and previousValue
				// then stays null.
				previousValue = System.ComponentModel.TypeDescriptor.GetProperties(bpDummyBarcode)[e.PropertyName].GetValue(bpDummyBarcode);
				System.ComponentModel.TypeDescriptor.GetProperties(bpDummyBarcode)[e.PropertyName].SetValue(bpDummyBarcode, e.PropertyValue);
			}
			catch
			{
			}

			if (drewBefore && bpDummyBarcode.ErrorOccured)
			{
				MessageBox.Show(CBarcodeConfigurationLocalizer.Error_InvalidPropertyValue, CBarcodeConfigurationLocalizer.ApplicationCaption);
				// The preview is rolled back, and the editor that raised the change is handed the
				// old value so it shows the state the barcode actually has.
				bpDummyBarcode.ResetErrorProperty(e.PropertyName, previousValue);

				IValuesHandler valueHandler = sender as IValuesHandler;

				// Set the values back to reflect their actual state....
				if (valueHandler != null)
				{
					Dictionary<String, Object> httActualValue = new Dictionary<String, Object>();
					httActualValue.Add(e.PropertyName, previousValue);
					valueHandler.SetValues(httActualValue);
				}
			}
			if (blankingCode != null)
				bpDummyBarcode.Code = blankingCode;
		}

		/// <summary>
		/// Handles events when the code alignment control has changed state.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void alcCodeAlignment_AlignmentChanged(object sender, System.EventArgs e)
		{
			if (alcCodeAlignment.Alignment == alcTextAlignment.Alignment)
			{
				// This assumes the Alignment values come in rows of three, so that plus or minus 3
				// moves to the same column in another row. For example, with both at 4 the text
				// alignment becomes 1, and with both at 0 it becomes 3. The two then differ, so
				// the AlignmentChanged raised on the other control does not move this one again.
				if ((int)alcTextAlignment.Alignment > 2)
				{
					alcTextAlignment.Alignment = alcTextAlignment.Alignment - 3;
				}
				else
				{
					alcTextAlignment.Alignment = alcTextAlignment.Alignment + 3;
				}
			}

			BarcodePropertyChanged(alcCodeAlignment, new CBarcodePropertyChangedEventArgs("CodeAlignment", alcCodeAlignment.Alignment));
		}
		/// <summary>
		/// Handles events when the text alignment control has changed state.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void alcTextAlignment_AlignmentChanged(object sender, System.EventArgs e)
		{
			if (alcCodeAlignment.Alignment == alcTextAlignment.Alignment)
			{
				// Same row-of-three shift as in the code alignment handler, applied to the code
				// alignment. It keeps code and text from ever sharing one position.
				if ((int)alcCodeAlignment.Alignment > 2)
				{
					alcCodeAlignment.Alignment = alcCodeAlignment.Alignment - 3;
				}
				else
				{
					alcCodeAlignment.Alignment = alcCodeAlignment.Alignment + 3;
				}

			}

			BarcodePropertyChanged(alcTextAlignment, new CBarcodePropertyChangedEventArgs("TextAlignment", alcTextAlignment.Alignment));
		}

		/// <summary>
		/// Handles events when the bars color changes.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void cboBarsColor_ColorChanged(object sender, System.EventArgs e)
		{
			BarcodePropertyChanged(sender, new CBarcodePropertyChangedEventArgs("BarColor", cboBarsColor.Color));
		}

		/// <summary>
		/// Handles events when the background color changes.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void cboBackgroundColor_ColorChanged(object sender, System.EventArgs e)
		{
			BarcodePropertyChanged(sender, new CBarcodePropertyChangedEventArgs("BackColor", cboBackgroundColor.Color));
			// Forces the preview to recalculate its colours after the background change.
			ApplyColor(bpDummyBarcode);
		}

		/// <summary>
		/// Handles events when the bar font changes.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void fpcFontProperties_BarcodeFontChanged(object sender, System.EventArgs e)
		{
			BarcodePropertyChanged(sender, new CBarcodePropertyChangedEventArgs("Font", fpcFontProperties.BarcodeFont));
		}

		/// <summary>
		/// Handles events when the bar forecolor changes.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void fpcFontProperties_BarcodeForeColorChanged(object sender, System.EventArgs e)
		{
			BarcodePropertyChanged(sender, new CBarcodePropertyChangedEventArgs("ForeColor", fpcFontProperties.BarcodeForeColor));
			// Same recalculation as for the background colour.
			ApplyColor(bpDummyBarcode);
		}

		/// <summary>
		/// Handles events when the anti aliasing property changes.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void fpcFontProperties_BarcodeAntialiasChanged(object sender, System.EventArgs e)
		{
			BarcodePropertyChanged(sender, new CBarcodePropertyChangedEventArgs("AntiAlias", fpcFontProperties.AntiAlias));
		}

		/// <summary>
		/// Handles events when the DisplayCode checkbox is checked or unchecked.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void chkDisplayCode_CheckedChanged(object sender, System.EventArgs e)
		{
			BarcodePropertyChanged(sender, new CBarcodePropertyChangedEventArgs("DisplayCode", chkDisplayCode.Checked));
		}

		/// <summary>
		/// Handles events when the rotation property changes.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void rbtRotation_CheckedChanged(object sender, System.EventArgs e)
		{
			Rotate barRot = Rotate.Rotate0;

			if (rbt90.Checked) barRot = Rotate.Rotate90;
			else if (rbt180.Checked) barRot = Rotate.Rotate180;
			else if (rbt270.Checked) barRot = Rotate.Rotate270;

			BarcodePropertyChanged(sender, new CBarcodePropertyChangedEventArgs("Rotate", barRot));
		}

		/// <summary>
		/// Handles events when the quiet zones for texts property changes.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void chkUseQuietZonesForTexts_CheckedChanged(object sender, System.EventArgs e)
		{
			// The checkbox itself is passed as the sender, not the event's sender.
			BarcodePropertyChanged(chkUseQuietZonesForTexts, new CBarcodePropertyChangedEventArgs("UseQuietZoneForText", chkUseQuietZonesForTexts.Checked));
		}

		/// <summary>
		/// Handles events when the barcode name label gets resized
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs containing no data.</param>
		private void lblBarcodeName_Resize(object sender, System.EventArgs e)
		{
			// The bevel starts 6 pixels right of the name label and fills the rest of the
			// properties panel's width, less 8.
			this.lblNameBevel.Location =
				new Point(
					this.lblBarcodeName.Right + 6,
					this.lblNameBevel.Top);
			this.lblNameBevel.Width =
				this.fpnlBarcodeProperties.Width - this.lblBarcodeName.Width - 8;
		}
		/// <summary>
		/// Handles the event when the barcode's Symbology changes.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An empty EventArgs.</param>
		private void lstBarcodeTypes_SelectedValueChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Freezes redrawing of the whole form while the editors are swapped. The finally
				// block always unlocks it, even when switching fails.
				CHelper.LockWindowUpdate(Handle);
				// SelectedItem is null while the list is empty or has no selection; the type is
				// then left unchanged.
				if (lstBarcodeTypes.SelectedItem != null)
				{
					lblBarcodeName.Text = lstBarcodeTypes.Text;
					SetBarcodeType((Symbology)lstBarcodeTypes.SelectedValue);
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				CHelper.LockWindowUpdate(IntPtr.Zero);
			}
		}

		/// <summary>
		/// Handles the event when the barcode panel gets resized.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An empty EventArgs.</param>
		private void pnlBarcodePanel_Resize(object sender, System.EventArgs e)
		{
			SetDummyBarcodeLocation();
		}

		/// <summary>
		/// Handles the event when the barcode gets resized.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An empty EventArgs.</param>
		private void bpDummyBarcode_Resize(object sender, System.EventArgs e)
		{
			SetDummyBarcodeLocation();
		}

		/// <summary>
		/// Handles the event when the flow layout panel for the
		/// properties gets resized, here in order to resize all of the
		/// controls that are displaying the barcode properties.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An empty EventArgs.</param>
		private void fpnlBarcodeProperties_Resize(object sender, System.EventArgs e)
		{
			foreach (Control curControl in this.fpnlBarcodeProperties.Controls)
			{
				curControl.Width = fpnlBarcodeProperties.Width - 20;
			}
		}

		/// <summary>
		/// Handles the event when the text of the dummy value textbox changes,
		/// here in order to change the Code of the dummy barcode
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An empty EventArgs.</param>
		private void txtDummyValue_TextChanged(object sender, System.EventArgs e)
		{
			bpDummyBarcode.Code = txtDummyValue.Text;
		}

		/// <summary>
		/// Handles the event when the text of the dummy text textbox changes,
		/// here in order to change the Text of the dummy barcode
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An empty EventArgs.</param>
		private void txtDummyText_TextChanged(object sender, System.EventArgs e)
		{
			bpDummyBarcode.Text = txtDummyText.Text;
		}

		/// <summary>
		/// Handles closing the form, does some cleanup and some verification
		/// if the user has chosen OK.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The closing form arguments.</param>
		private void frmConfigurationForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// btnOK_Click sets Abort when the user declines a warning, and OK after the warnings.
			// Any result closes a modal form, so the Abort close is cancelled here and nothing is
			// copied.
			if (DialogResult == DialogResult.Abort)
			{
				e.Cancel = true;
				return;
			}

			else if (DialogResult == DialogResult.OK && m_bpSourceBarcode != null)
			{
				// If GetResultValues returned null, or any property fails, the catch ends the copy
				// at that point. Properties already set stay applied.
				try
				{
					PropertyDescriptorCollection descriptorCollection =
						System.ComponentModel.TypeDescriptor.GetProperties(m_bpSourceBarcode);

					foreach (KeyValuePair<String, Object> curItem in GetResultValues())
					{
						PropertyDescriptor propertyDescriptor = null;
						propertyDescriptor = descriptorCollection[curItem.Key];
						// Keys with no matching property on the source barcode are skipped. Result
						// keys must therefore match the barcode's property names exactly.
						if (propertyDescriptor != null)
						{
							Object previousValue = propertyDescriptor.GetValue(m_bpSourceBarcode);
							if (curItem.Key == "ForeColor")
							{
								// We want to force the barcode to re-calculate it's color alpha values...

								Color curColor = (Color)curItem.Value;

								// The colour is set and recalculated only when it differs from the
								// source's current value.
								if (curColor != m_bpSourceBarcode.ForeColor)
								{
									m_bpSourceBarcode.ForeColor = curColor;
									ApplyColor(m_bpSourceBarcode);
								}
							}
							else if (curItem.Key == "BackColor")
							{
								// We want to force the barcode to re-calculate it's color alpha values...

								Color curColor = (Color)curItem.Value;

								if (curColor != m_bpSourceBarcode.BackColor)
								{
									m_bpSourceBarcode.BackColor = curColor;
									ApplyColor(m_bpSourceBarcode);
								}
							}

							// SetValue runs for the colours as well, after the direct assignment
							// above. The PropertyChanged sender is the source barcode, not this
							// form, and the event is raised only for values that differ from what
							// the source had.
							propertyDescriptor.SetValue(m_bpSourceBarcode, curItem.Value);
							if (!Equals(previousValue, curItem.Value) && PropertyChanged != null)
								PropertyChanged(m_bpSourceBarcode, new System.ComponentModel.PropertyChangedEventArgs(curItem.Key));
						}
					}
				}
				catch (Exception)
				{
					MessageBox.Show("Error while setting result values.", CBarcodeConfigurationLocalizer.ApplicationCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		#endregion

		#region Combo box editors
		private void FillBarcodeTypesCombo()
		{
			if (m_dicBarcodeTypes != null)
			{
				List<KeyValuePair<Symbology, String>> sorteedByValuelist = new List<KeyValuePair<Symbology, string>>();

				foreach (Symbology barcodeType in m_dicBarcodeTypes.Keys)
				{
					sorteedByValuelist.Add(new KeyValuePair<Symbology, string>(barcodeType, barcodeType.ToString()));
				}

				// Sorted by enum name in the current culture, so the list order does not depend on
				// the order in which the dictionary was filled.
				sorteedByValuelist.Sort((kvp1, kvp2) => System.StringComparer.CurrentCulture.Compare(kvp1.Value, kvp2.Value));

				// The list holds KeyValuePair items, so SelectedValue is the Symbology and the
				// displayed text is its name.
				this.lstBarcodeTypes.ValueMember = "Key";
				this.lstBarcodeTypes.DisplayMember = "Value";
				this.lstBarcodeTypes.DataSource = sorteedByValuelist;
			}
		}
		#endregion

		#region barcodetype dummy values
		/// <summary>
		/// Sets the code on the dummy barcode to a valid, default value for it's 
		/// symbology.
		/// </summary>
		private void SetDefaultValuesForSybmology()
		{
			foreach (Type curType in typeof(CBarcodeTypeBase).Assembly.GetTypes())
			{
				CBarcodeTypeAttribute[] arrAttributes = (CBarcodeTypeAttribute[])curType.GetCustomAttributes(
					typeof(CBarcodeTypeAttribute), false);

				// A fresh instance is created here, separate from the one held in
				// m_dicBarcodeTypes. Passing by ref lets it replace bpDummyBarcode.
				if (arrAttributes.Length == 1 && arrAttributes[0].Symbology ==
												bpDummyBarcode.Symbology)
				{
					//Found the controlset...
					CBarcodeTypeBase activeBarcodeType = Activator.CreateInstance(curType)
													   as CBarcodeTypeBase;

					if (activeBarcodeType != null)
					{
						activeBarcodeType.SetDefaultValuesForBarcode(ref bpDummyBarcode);
					}

					//Set the dummy value to the default for the symbology...
					CBarcodeTypeDummyValueAttribute[] arrDummyAttributes =
						(CBarcodeTypeDummyValueAttribute[])curType.GetCustomAttributes(
						typeof(CBarcodeTypeDummyValueAttribute), false);

					if (arrDummyAttributes.Length > 0)
					{
						// Setting the text raises TextChanged, which pushes the sample value into
						// the preview's Code.
						txtDummyValue.Text = arrDummyAttributes[0].DummyValue;
					}
				}
			}
		}
		#endregion

		private void btnOK_Click(object sender, EventArgs e)
		{
			Dictionary<String, Object> settings = GetResultValues();
			// Values come back boxed, so ToString gives the enum name or "True"/"False". The
			// Code128 control set must add "AddChecksum" and the Code39 set must add "Extended",
			// or the lookup throws.
			if (settings["Symbology"].ToString() == "Code128")
			{
				if (settings["AddChecksum"].ToString() == "False" && RegSettings.Instance.ShowCode128ChecksumWarning)
				{
					frmDisableableYesNoBox messageBox = new frmDisableableYesNoBox("You have selected not to use a checksum with your Code128 type barcode.  " + COEMLocalizer.SIApplicationCaption + " requires that Code128 barcodes\r\ninclude a checksum for proper reading.  Are you sure you want to exclude the checksum?", "Code128 Checksum Warning");
					DialogResult dr = messageBox.ShowDialog();
					// The choice in the box is saved whether the user answers Yes or No.
					RegSettings.Instance.ShowCode128ChecksumWarning = messageBox.ShowAgain;
					if (dr == DialogResult.No)
					{
						DialogResult = DialogResult.Abort;
						return;
					}
				}
			}
			else if (settings["Symbology"].ToString() == "Code39")
			{
				if (settings["Extended"].ToString() == "False")
				{
					if (RegSettings.Instance.ShowCode39ExtendedWarning)
					{
						frmDisableableYesNoBox messageBox = new frmDisableableYesNoBox("Are you sure you want to use Code39?  It only supports a limited character set that includes capital letters and digits.\r\nFor a full character set, a Code128 type barcode is recommended.", "Code39 Warning");
						DialogResult dr = messageBox.ShowDialog();
						RegSettings.Instance.ShowCode39ExtendedWarning = messageBox.ShowAgain;
						if (dr == DialogResult.No)
						{
							DialogResult = DialogResult.Abort;
							return;
						}
					}
				}
				else
				{
					if (RegSettings.Instance.ShowCode39Warning)
					{
						frmDisableableYesNoBox messageBox = new frmDisableableYesNoBox("When using the Code39 Extended character set with " + COEMLocalizer.SIApplicationCaption + " you must explicitly\r\nset the barcode type to \"Code39 Extended\" and not \"Unknown\" and consequently you may only\r\nuse this one type of barcode on a page.  Are you sure you want to do this?", "Extended Code39 Warning");
						DialogResult dr = messageBox.ShowDialog();
						RegSettings.Instance.ShowCode39Warning = messageBox.ShowAgain;
						if (dr == DialogResult.No)
						{
							DialogResult = DialogResult.Abort;
							return;
						}
					}
				}
			}
			// Set here rather than on the button, so FormClosing copies only after the warnings.
			DialogResult = DialogResult.OK;
		}
	}

}
