/*
 * Holds three static helpers for the configurator's forms. LockWindowUpdate keeps one control in
 * s_ctlLockedWindow with its layout suspended and resumes it on the next call. FillComboFromEnum
 * binds a list control to an enum's values paired with converted texts. Convert scales a length
 * between inch, millimeter, pixel and point, using 25.4 mm and 72 points per inch and a
 * caller-given dpi.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BarcodeConfigurator.Localization;


namespace BarcodeConfigurator
{
    public static class CHelper
    {
        /// <summary>
        /// The one control whose layout is suspended, or null; it is shared by every caller, so a
        /// new lock releases the previous one first.
        /// </summary>
        private static Control s_ctlLockedWindow;

        /// <summary>
        /// Suspends the layout of the given window (user32's LockWindowUpdate, which is not there
        /// under Mono). Passing IntPtr.Zero releases the lock, and only one window can be locked
        /// at a time.
        /// </summary>
        public static void LockWindowUpdate(IntPtr hWnd)
        {
            // Releasing first makes LockWindowUpdate(IntPtr.Zero) a plain release and makes a
            // second lock end the first; ResumeLayout(true) also runs the layout deferred
            // meanwhile.
            if (s_ctlLockedWindow != null)
            {
                s_ctlLockedWindow.ResumeLayout(true);
                s_ctlLockedWindow = null;
            }
            if (hWnd != IntPtr.Zero)
            {
                // A handle that belongs to no control of this application yields null, and then
                // nothing is locked.
                s_ctlLockedWindow = Control.FromHandle(hWnd);
                if (s_ctlLockedWindow != null)
                    s_ctlLockedWindow.SuspendLayout();
            }
        }

        public static void FillComboFromEnum<T>(ListControl listControl)
        {
            if (listControl == null)
                throw new ArgumentNullException("listControl");


            // T has no enum constraint, so the check runs at call time and throws for any other
            // type.
            if (!typeof(T).IsEnum)
                throw new InvalidOperationException("Should be used only with Enums.");

            BarcodeEnumerations.EnumTypeConverter oConverter = new BarcodeEnumerations.EnumTypeConverter(typeof(T));
            // Enum.GetValues sorts values by unsigned magnitude, which can differ from declaration
            // order, and the list keeps that order.
            Array oEnumValues = Enum.GetValues(typeof(T));
            List<KeyValuePair<T, string>> oValuesList = new List<KeyValuePair<T, string>>();

            for (int i = 0; i < oEnumValues.Length; i++)
            {
                T oEnumValue = (T)oEnumValues.GetValue(i);
                string sValueText = (string)oConverter.ConvertTo(oEnumValue, typeof(string));
                
                oValuesList.Add(new KeyValuePair<T, string>(oEnumValue, sValueText));
            }

            // Key and Value are the KeyValuePair property names, so SelectedValue yields the T
            // value while the text is shown; both are set before DataSource so the first binding
            // uses them.
            listControl.ValueMember = "Key";
            listControl.DisplayMember = "Value";
            listControl.DataSource = oValuesList;
        }

        /// <summary>
        /// Takes units of measurement from one system and converts into the other
        /// </summary>
        public static float Convert(GraphicsUnit unitsFrom, GraphicsUnit unitsTo, float fromValue, float dpi)
        {
            float multBy = 1;

            switch (unitsFrom)
            {
                // Example: 2 inches to Pixel at 96 dpi gives multBy 96 and a result of 192; to
                // Point it gives 144.
                case GraphicsUnit.Inch:
                    switch (unitsTo)
                    {
                        case GraphicsUnit.Inch:
                            break;
                        case GraphicsUnit.Millimeter:
                            multBy = 25.4F;
                            break;
                        case GraphicsUnit.Pixel:
                            multBy = dpi;
                            break;
                        case GraphicsUnit.Point:
                            multBy = 72F;
                            break;
                        default:
                            throw new NotSupportedException(CBarcodeConfigurationLocalizer.Error_ConversionNotSupported);
                    }
                    break;
                case GraphicsUnit.Millimeter:
                    switch (unitsTo)
                    {
                        case GraphicsUnit.Millimeter:
                            break;
                        case GraphicsUnit.Inch:
                            multBy = (float)(1.0 / 25.4);
                            break;
                        case GraphicsUnit.Pixel:
                            multBy = (float)(1.0 / 25.4) * dpi;
                            break;
                        case GraphicsUnit.Point:
                            // 10 mm to Point is 10 × 72 / 25.4 ≈ 28.35.
                            multBy = (float)(1.0 / 25.4) * 72F;
                            break;
                        default:
                            throw new NotSupportedException(CBarcodeConfigurationLocalizer.Error_ConversionNotSupported);
                    }
                    break;
                case GraphicsUnit.Pixel:
                    switch (unitsTo)
                    {
                        case GraphicsUnit.Pixel:
                            break;
                        case GraphicsUnit.Inch:
                            // Pixel sources divide by dpi: 96 pixels at 96 dpi is 1 inch or 72
                            // points; a dpi of 0 gives an infinite multiplier under float
                            // division.
                            multBy = 1F / dpi;
                            break;
                        case GraphicsUnit.Millimeter:
                            multBy = 1F / dpi * 25.4F;
                            break;
                        case GraphicsUnit.Point:
                            multBy = 72F / dpi;
                            break;
                        default:
                            throw new NotSupportedException(CBarcodeConfigurationLocalizer.Error_ConversionNotSupported);
                    }
                    break;
                case GraphicsUnit.Point:
                    switch (unitsTo)
                    {
                        case GraphicsUnit.Point:
                            break;
                        case GraphicsUnit.Inch:
                            multBy = 1F / 72F;
                            break;
                        case GraphicsUnit.Millimeter:
                            multBy = 1F / 72F * 25.4F;
                            break;
                        case GraphicsUnit.Pixel:
                            multBy = dpi / 72F;
                            break;
                        default:
                            throw new NotSupportedException(CBarcodeConfigurationLocalizer.Error_ConversionNotSupported);
                    }
                    break;
                // Any other unit on either side, such as Display, Document or World, throws
                // NotSupportedException with the localized message.
                default:
                    throw new NotSupportedException(CBarcodeConfigurationLocalizer.Error_ConversionNotSupported);
            }

            return (fromValue * multBy);
        }
    }
}
