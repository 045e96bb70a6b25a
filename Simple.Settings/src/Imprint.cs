// The imprint section of a job (IMPRINT): where and how text or a QR code is stamped on pages.
using System.Xml.Serialization;

namespace Simple.Settings
{
    /// <summary>
    /// Each property has an initializer, so an IMPRINT section lacking an element keeps that value:
    /// font Arial at size 10, opacity 255, an empty separator, and 0 or false elsewhere.
    /// </summary>
    public class Imprint
    {
        [XmlElement("IMPRINT_X")] public int ImprintX { get; set; }
        [XmlElement("IMPRINT_Y")] public int ImprintY { get; set; }
        [XmlElement("IMPRINT_FONT")] public string ImprintFont { get; set; } = "Arial";
        [XmlElement("IMPRINT_FONT_SIZE")] public int ImprintFontSize { get; set; } = 10;
        [XmlElement("IMPRINT_BOTTOM_RIGHT")] public bool ImprintBottomRight { get; set; }
        [XmlElement("IMPRINT_PAGE_LENGTH")] public int ImprintPageLength { get; set; }
        [XmlElement("IMPRINT_SEPARATOR")] public string ImprintSeparator { get; set; } = string.Empty;
        [XmlElement("IMPRINT_ANNOTATION")] public bool ImprintAnnotation { get; set; }
        [XmlElement("IMPRINT_PAGE")] public bool ImprintPage { get; set; }
        [XmlElement("IMPRINT_OPACITY")] public int ImprintOpacity { get; set; } = 255;
        [XmlElement("IMPRINT_ROTATION")] public int ImprintRotation { get; set; }
        [XmlElement("IMPRINT_QR_CODE")] public bool ImprintQrCode { get; set; }
    }
}
