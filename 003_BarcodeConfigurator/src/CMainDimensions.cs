namespace BarcodeConfigurator
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// User Control that allows getting/setting output dimensions
    /// </summary>
    public class CMainDimensions : UserControl, IBarcodePropertyChanged, IValuesHandler
    {
        /// <summary>
        /// Measure units to use when displaying values
        /// </summary>
        private GraphicsUnit m_muMeasureUnits;

        /// <summary>
        /// Event that will be raised when output properties are changed
        /// </summary>
        public event CBarcodePropertyChangedEventHandler BarcodePropertyChanged;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CMainDimensions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor that sets the measure units used by the valuebox controls
        /// </summary>
        /// <param name="measureUnits">Measure units of the design view.</param>
        public CMainDimensions(GraphicsUnit measureUnits)
            : this()
        {
            // The default constructor leaves the unit at GraphicsUnit's zero value, World.
            // Valueboxes receive the unit only when they are created, so it has to be in place
            // before AddValueboxControl is called.
            m_muMeasureUnits = measureUnits;
        }


        /// <summary>
        /// Creates a valuebox control and adds it to the control collection
        /// </summary>
        /// <param name="propertyName">
        /// Property name, used as the name of the created control
        /// </param>
        /// <param name="caption">
        /// Caption displayed by the control
        /// </param>
        /// <param name="size">Size of the valuebox</param>
        /// <param name="value">Value to display</param>
        public void AddValueboxControl(string propertyName, string caption, Size size, float value)
        {
            CBaseValueboxControl cbox = new CBaseValueboxControl(caption, value, size, m_muMeasureUnits);

            //we use the name semantic to store/retrieve a property value according to its property name
            cbox.Name = propertyName;
            // The name is set before the handler is hooked and the box is added, because SetValue,
            // GetValues and ControlValueChanged all find the property through the control name.
            // The initial value given to the constructor is set before hooking, so it raises no
            // change event.
            cbox.ValueChanged += new EventHandler(ControlValueChanged);

            fpnlMainPanel.Controls.Add(cbox);
        }

        /// <summary>
        /// Creates a generic combobox control and adds it to the control collection
        /// </summary>
        /// <typeparam name="T">
        /// Generic type parameter indicating the type the value has to be.
        /// This is usually an enumeration.
        /// </typeparam>
        /// <param name="propertyName">
        /// Property name, used as the name of the created control
        /// </param>
        /// <param name="caption">
        /// Caption displayed by the control
        /// </param>
        /// <param name="size">Size of the combobox</param>
        /// <param name="value">The value to highlight</param>
        public void AddComboboxControl<T>(string propertyName, string caption, Size size, T value)
        {
            CBaseComboControl<T> cbox = new CBaseComboControl<T>(caption, value, size);

            //we use the name semantic to store/retrieve a property value according to its property name
            cbox.Name = propertyName;
            // This follows the same order as for valueboxes: name, then handler, then adding to
            // the panel.
            cbox.SelectedValueChanged += new EventHandler(ControlValueChanged);

            fpnlMainPanel.Controls.Add(cbox);
        }

        /// <summary>
        /// Creates a generic numeric updown control and adds it to the control collection
        /// </summary>
        /// <typeparam name="T">
        /// Generic type parameter indicating the type the value has to be.
        /// This is usually an numeric (integer/byte)
        /// </typeparam>
        /// <param name="propertyName">
        /// Property name, used as the name of the created control
        /// </param>
        /// <param name="caption">
        /// Caption displayed by the control
        /// </param>
        /// <param name="size">Size of the numeric updown control</param>
        /// <param name="value">Value to be displayed</param>
        /// <param name="decimalPlaces">Decimal places to display</param>
        /// <param name="increment">Amount determining by how much the value will be incremented/decremented</param>
        /// <param name="minimum">Allowed minimum value</param>
        /// <param name="maximum">Allowed maximum value</param>
        public void AddNumericUpDownControl<T>(string propertyName, string caption, Size size, T value, int decimalPlaces, T increment, T minimum, T maximum) where T : IConvertible
        {
            CNumericUpDownControl<T> numeric = new CNumericUpDownControl<T>(caption, value, size, decimalPlaces, increment);
            // NumericUpDown clamps its current value into each new limit and moves the other limit
            // when the two would cross. ValueChanged is hooked only afterwards, so any clamping
            // here reaches no handler.
            numeric.Maximum = maximum;
            numeric.Minimum = minimum;

            //we use the name semantic to store/retrieve a property value according to its property name
            numeric.Name = propertyName;
            // CNumericUpDownControl raises this for its inner NumericUpDown with itself as
            // sender, so ControlValueChanged finds the control by its name.
            numeric.ValueChanged += new EventHandler(ControlValueChanged);

            fpnlMainPanel.Controls.Add(numeric);
        }

        /// <summary>
        /// Creates a string textbox and adds it to the control collection
        /// </summary>
        /// <param name="propertyName">
        /// Property name, used as the name of the created control
        /// </param>
        /// <param name="caption">
        /// Caption displayed by the control
        /// </param>
        /// <param name="size">Size of the textbox</param>
        /// <param name="text">Text to be displayed</param>
        /// <param name="validator">A CTextValidatingEventHandler that will be used as validator logic. If Null, no validation is done</param>
        public void AddTextboxControl(string propertyName, string caption, Size size, string text, CTextValidatingEventHandler validator)
        {
            CBaseTextboxControl textbox = new CBaseTextboxControl(caption, text, size);

            //we use the name semantic to store/retrieve a property value according to its property name
            textbox.Name = propertyName;
            textbox.TextChanged += new EventHandler(ControlValueChanged);
            // With a null validator the textbox is not validated, but TextChanged is hooked either
            // way.
            if (validator != null)
                textbox.TextValidating += new CTextValidatingEventHandler(validator);

            fpnlMainPanel.Controls.Add(textbox);
        }

        /// <summary>
        /// Sets the values of the controls
        /// </summary>
        /// <param name="properties">Dictionary of property names and the values to assign to the matching controls</param>
        public void SetValues(Dictionary<string, object> properties)
        {
            // Keys with no control of that name are skipped. Lookup by key in a control collection
            // ignores case, so names that differ only in case reach the same control.
            foreach (KeyValuePair<string, object> pair in properties)
            {
                //we use the key's name to retrieve the name of the control. The name of the control always contains the property name
                if (fpnlMainPanel.Controls.ContainsKey(pair.Key))
                    SetValue(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Sets the values of the controls
        /// </summary>
        /// <param name="propertyName">Property name. Used to retrieve the control based on this name</param>
        /// <param name="propertyValue">Value to be assigned to the control</param>
        public void SetValue(string propertyName, object propertyValue)
        {
            //only controls supporting IValueProperty can receive a value
            IValueProperty valueProperty = fpnlMainPanel.Controls[propertyName] as IValueProperty;
            // A control that doesn't implement IValueProperty is left unchanged. How a value of
            // the wrong type is handled is up to each control's ResultValue setter.
            if (valueProperty != null)
                valueProperty.ResultValue = propertyValue;
        }
        /// <summary>
        /// Gets the external values of the controls
        /// </summary>
        /// <param name="propertiesCollection">Dictionary that will receive all the values retrieved from the controls</param>
        public void GetValues(Dictionary<string, object> propertiesCollection)
        {
            // Dictionary.Add throws ArgumentException if the dictionary already holds one of these
            // names, so callers must pass a dictionary without them. Two controls with the same
            // name also throw. Entries follow the order in which controls were added.
            foreach (System.Windows.Forms.Control control in fpnlMainPanel.Controls)
            {
                IValueProperty val = control as IValueProperty;
                string key = control.Name;
                //we detect valid controls based on the fact that they support IValueProperty interface and that they are
                //not null
                if (key != null && val != null)
                    propertiesCollection.Add(key, val.ResultValue);
            }
        }

        /// <summary>
        /// Raises the BarcodePropertyChanged event
        /// </summary>
        /// <param name="e">CBarcodePropertyChangedEventArgs that contains information about the property and its new value</param>
        protected virtual void OnBarcodePropertyChanged(CBarcodePropertyChangedEventArgs e)
        {
            if (BarcodePropertyChanged != null)
                BarcodePropertyChanged(this, e);
        }

        /// <summary>
        /// Resize callback for the main flow panel
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Fireing event args</param>
        private void fpnlMainPanel_Resize(object sender, EventArgs e)
        {
            // The panel is docked to the top and grows and shrinks with its editors, starting at
            // height 0. Copying its size lets the container see the height the editors need.
            this.Size = fpnlMainPanel.Size;
        }

        /// <summary>
        /// Value changed callback for the controls
        /// </summary>
        /// <param name="sender">Sender (will be contained in the flow panel)</param>
        /// <param name="e">Fireing event args</param>
        /// <remarks>This method translates the event to the BarcodePropertyChanged event</remarks>
        void ControlValueChanged(object sender, EventArgs e)
        {
            // Both casts must succeed. The event is raised only for a sender that is a control and
            // holds a value, and that control's name is passed on as the property name.
            IValueProperty val = sender as IValueProperty;
            if (val != null)
            {
                Control ctrl = sender as Control;
                if (ctrl != null)
                {
                    // ResultValue is read here, so the event carries the value after the change.
                    CBarcodePropertyChangedEventArgs args = new CBarcodePropertyChangedEventArgs(ctrl.Name, val.ResultValue);
                    OnBarcodePropertyChanged(args);
                }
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
            this.fpnlMainPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            //
            // fpnlMainPanel
            //
            this.fpnlMainPanel.AutoSize = true;
            this.fpnlMainPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.fpnlMainPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.fpnlMainPanel.Location = new System.Drawing.Point(0, 0);
            this.fpnlMainPanel.Name = "fpnlMainPanel";
            this.fpnlMainPanel.Size = new System.Drawing.Size(355, 0);
            this.fpnlMainPanel.TabIndex = 0;
            this.fpnlMainPanel.Resize += new System.EventHandler(this.fpnlMainPanel_Resize);
            //
            // CMainDimensions
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fpnlMainPanel);
            this.Name = "CMainDimensions";
            this.Size = new System.Drawing.Size(355, 10);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Main flow layout panel that enables placing the controls in order
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel fpnlMainPanel;

        #endregion
    }
}
