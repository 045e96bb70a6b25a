/*
 * Describes a paper size whose width and height are stored as integers in hundredths of an inch,
 * and builds a display label from the base name and the dimensions converted to millimetres,
 * inches or pixels. The label for the current measure unit is cached in m_sFullName and rebuilt
 * when MeasureUnits changes. PaperName, ToString and CompareTo all return or compare that cached
 * label, so sorting orders sizes by it. Pixel figures depend on the DPI set through SetDpi, which
 * starts at 96 by 96.
 */
using System;
using System.Drawing;
using SimpleCoversheet.Controls.Localization;

namespace SimpleCoversheet
{
    public class CPaperSize : IComparable<CPaperSize>
    {
        #region Constants
        private const GraphicsUnit GU_DEFAULT_MEASURE_UNITS = GraphicsUnit.Millimeter;
        #endregion

        #region Fields and properties

        /// <summary>
        /// Raw dimensions in hundredths of an inch, because GetName divides them by 100 and
        /// converts from inches; e.g. a stored 850 becomes 8.5 inches before conversion.
        /// </summary>
        private Size m_szPaperSizeBase;
        private string m_sNameBase;

        private string m_sFullName;
        private SizeF m_szfDpi = new SizeF(96, 96);
        private GraphicsUnit m_guMeasureUnits = GraphicsUnit.Millimeter;

        public string ShortPaperName
        {
            get
            {
                return m_sNameBase;
            }
        }

        public GraphicsUnit MeasureUnits
        {
            get
            {
                return m_guMeasureUnits;
            }
            set
            {
                // GetName has to run before the field is assigned: it returns the cached label
                // whenever the requested unit equals m_guMeasureUnits, so assigning first would
                // return the old label.
                if (m_guMeasureUnits != value)
                {
                    m_sFullName = GetName(value);
                    m_guMeasureUnits = value;
                }
            }
        }
        public int Width
        {
            get
            {
                return m_szPaperSizeBase.Width;
            }
        }

        public int Height
        {
            get
            {
                return m_szPaperSizeBase.Height;
            }
        }

        public string PaperName
        {
            get
            {
                return m_sFullName;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Dimensions are still read as hundredths of an inch; the unit only decides how the label
        /// shows them.
        /// </summary>
        public CPaperSize(string name, int width, int height)
            : this(name, width, height, GraphicsUnit.Millimeter)
        { }

        public CPaperSize(string name, int width, int height, GraphicsUnit measureUnits)
        {
            if (!HasMeasureUnitsSupport(measureUnits))
            { throw new NotSupportedException("Measure units '" + measureUnits.ToString() + "'are not supported."); }

            m_sNameBase = name;
            m_szPaperSizeBase = new Size(width, height);
            m_guMeasureUnits = measureUnits;
            // m_sFullName is still null at this point, so GetName's empty check forces the label
            // to be built even though the unit already matches.
            m_sFullName = GetName(measureUnits);
        }

        #endregion

        #region Methods

        public string GetName(GraphicsUnit measureUnits)
        {
            if (!HasMeasureUnitsSupport(measureUnits))
            { throw new NotSupportedException("Measure units '" + measureUnits.ToString() + "' are not supported."); }

            if (measureUnits != m_guMeasureUnits || string.IsNullOrEmpty(m_sFullName))
            {
                // Millimetres and pixels round to whole numbers and inches to one decimal place;
                // e.g. a stored width of 850 shows as 8.5 inches.
                int decimalPlTemp = 0;
                string sMeasureUnits = ControlsLocalizer.GraphicsUnitsMillimeter;
                if (measureUnits == GraphicsUnit.Inch)
                { decimalPlTemp = 1; sMeasureUnits = ControlsLocalizer.GraphicsUnitInch; }
                else if (measureUnits == GraphicsUnit.Pixel)
                {
                    sMeasureUnits = ControlsLocalizer.GraphicsUnitPixel;
                }

                decimal width = Math.Round((decimal)CUtils.Convert(GraphicsUnit.Inch, measureUnits, m_szPaperSizeBase.Width / 100.0f, m_szfDpi.Width), decimalPlTemp);
                decimal height = Math.Round((decimal)CUtils.Convert(GraphicsUnit.Inch, measureUnits, m_szPaperSizeBase.Height / 100.0f, m_szfDpi.Height), decimalPlTemp);

                // The label is the base name, a comma, then width x height and the localized unit
                // text.
                return string.Format(m_sNameBase + ", {0} x {1} {2}", width, height, sMeasureUnits);
            }

            return m_sFullName;
        }

        /// <summary>
        /// Only conversions made after this call use the new DPI; the cached label is not rebuilt
        /// here.
        /// </summary>
        public void SetDpi(SizeF dpiXY)
        {
            if (dpiXY.Width <= 0 || dpiXY.Height <= 0)
            { throw new ArgumentException("Invalid DPI specified."); }
            else
            { m_szfDpi = dpiXY; }
        }

        public override string ToString()
        {
            return m_sFullName;
        }

        public bool HasMeasureUnitsSupport(GraphicsUnit measureUnits)
        {
            switch (measureUnits)
            {
                case GraphicsUnit.Inch:
                case GraphicsUnit.Millimeter:
                case GraphicsUnit.Pixel:
                    return true;
            }

            return false;
        }
        #endregion

        #region IComparable<CPaperSize> Members

        /// <summary>
        /// Null sorts before any instance. Otherwise the cached labels are compared as
        /// culture-sensitive strings, so two sizes with the same label compare equal.
        /// </summary>
        public int CompareTo(CPaperSize other)
        {
            if (other == null)
            { return 1; }
            else
            {
                return this.ToString().CompareTo(other.ToString());
            }
        }

        #endregion
    }
}
