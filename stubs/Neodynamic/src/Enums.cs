// Stands in for the enumerations of Neodynamic's BarcodeProfessional control (not served):
// the values 003_BarcodeConfigurator and 006's QrCodeWriter use. Where 003 shows an enum in a
// combo box, the members are those its localizer names (EEnum_<Type><Member>).
namespace Neodynamic.WinControls.BarcodeProfessional
{
    public enum Symbology
    {
        AustraliaPost, AztecCode, Codabar, Code11, Code128, Code16k, Code32, Code39, Code93,
        CompactPdf417, DataMatrix, EAN13, EAN8, EAN99, EanVelocity, Industrial2of5, Interleaved2of5,
        MacroPdf417, MicroPdf417, POSTNET, Pdf417, QRCode, UCCEAN128, UPCA, UPCE
    }

    /// <summary>Where a text goes: rows of three, above (0-2) and below (3-5) the bars.</summary>
    public enum Alignment
    {
        AboveAndLeft = 0, AboveAndCenter = 1, AboveAndRight = 2,
        BelowAndLeft = 3, BelowAndCenter = 4, BelowAndRight = 5,
        /// <summary>Drawn as AboveAndLeft.</summary>
        TopLeft = 6
    }

    public enum Rotate { Rotate0, Rotate90, Rotate180, Rotate270 }

    public enum BearerBarStyle { None, Frame, HorizontalRules }

    public enum Supplement { None, Digits2, Digits5 }

    public enum Code128 { Auto, A, B, C }

    public enum Code16k { Mode0, Mode1, Mode2 }

    public enum UpcE { System0, System1 }

    public enum CodabarStartStopChar { A, B, C, D }

    public enum Pdf417ErrorCorrection { Level0, Level1, Level2, Level3, Level4, Level5, Level6, Level7, Level8 }

    public enum Pdf417CompactionType { Auto, Text, Binary, Numeric }

    public enum MicroPdf417Version { Auto }

    public enum DataMatrixEncoding { Auto, ASCII, C40, Text, X12, EDIFACT, Base256 }

    public enum DataMatrixFormat { Auto, Square, Rectangle }

    public enum AztecCodeFormat { Auto, Compact, FullRange }

    public enum QRCodeEncoding { AUTO_SELECT }

    public enum QRCodeVersion { Auto }

    /// <summary>QR_MAX: the highest level (H, about 30% restorable).</summary>
    public enum QRCodeErrorCorrectionLevel { QR_MAX }
}
