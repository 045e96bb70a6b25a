/*
 * Subclasses the BarcodeProfessional control so that an exception thrown while painting is caught
 * and the control's area is blanked instead; ErrorOccured tells whether the latest paint failed.
 */
using System;
using System.ComponentModel;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator
{
    public class CFixedBarcode : BarcodeProfessional
    {
        private bool m_bErrorOccured = false;
        public bool ErrorOccured
        {
            get { return m_bErrorOccured; }
        }
        public void ResetErrorProperty(string propertyName, object propertyValue)
        {
            // TypeDescriptor looks the property up by name, so an unknown name gives null and
            // throws; the flag clears only after the set succeeds.
            TypeDescriptor.GetProperties(this)[propertyName].SetValue(this, propertyValue);
            m_bErrorOccured = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);
                m_bErrorOccured = false;
            }
            catch (Exception)
            {
                m_bErrorOccured = true;
                Graphics graphics = CreateGraphics();
                if (this.Parent != null)
                {
                    // Uses the parent's back colour so the failed barcode blends into its
                    // container, or the control's own colour when it has no parent.
                    graphics.Clear(this.Parent.BackColor);
                }
                else
                {
                    graphics.Clear(this.BackColor);
                }
                graphics.Dispose();
            }
        }
    }
}
