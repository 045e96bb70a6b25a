// Stands in for Neodynamic's BarcodeProfessional WinForms control (not served): the members that
// 003_BarcodeConfigurator, 006's QrCodeWriter and 007's SerializeHelper use. It draws the bars
// BarcodeEncoder makes (ZXing.Net where it writes the symbology) with the layout properties:
// bar sizes, quiet zone and margins, bearer bars, guard bars, supplement, texts and their
// alignment, font, colours, border and rotation. Sizes are in inches. Each change lays the
// control out again and repaints it at once, so a value that can't be drawn fails in OnPaint
// while its setter runs.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Neodynamic.WinControls.BarcodeProfessional
{
    public class BarcodeProfessional : Control
    {
        private const float ScreenDpi = 96f;

        /// <summary>Recorded only: the stand-in draws the same with or without them.</summary>
        public static string LicenseOwner { get; set; }
        public static string LicenseKey { get; set; }

        private Symbology m_symbology = Symbology.Code128;
        private string m_code = string.Empty;
        private float m_barHeight = 0.5f, m_barWidth = 0.02f, m_quietZoneWidth = 0.1f, m_topMargin = 0.05f, m_bottomMargin = 0.05f;
        private int m_barRatio = 2;
        private Color m_barColor = Color.Black;
        private bool m_displayCode = true, m_useQuietZoneForText, m_antiAlias = true;
        private Alignment m_textAlignment = Alignment.AboveAndCenter, m_codeAlignment = Alignment.BelowAndCenter;
        private Rotate m_rotate = Rotate.Rotate0;
        private float m_borderWidth;
        private BearerBarStyle m_bearerBarStyle = BearerBarStyle.None;
        private float m_bearerBarWidth = 0.05f;
        private bool m_addChecksum = true, m_displayChecksum = true, m_extended, m_displayStartStopChar;
        private bool m_guardBar = true, m_displayLightMarginIndicator;
        private float m_guardBarHeight = 0.55f;
        private Supplement m_supplement = Supplement.None;
        private string m_supplementCode = string.Empty;
        private float m_supplementSeparation = 0.15f, m_supplementTopMargin = 0.15f;
        private Code128 m_code128CharSet = Code128.Auto;
        private Code16k m_code16kMode = Code16k.Mode0;
        private UpcE m_upcESystem = UpcE.System0;
        private CodabarStartStopChar m_codabarStart = CodabarStartStopChar.A, m_codabarStop = CodabarStartStopChar.B;
        private int m_pdf417Columns, m_pdf417Rows, m_pdf417SegmentCount, m_pdf417SegmentIndex;
        private Pdf417ErrorCorrection m_pdf417ErrorCorrection = Pdf417ErrorCorrection.Level2;
        private Pdf417CompactionType m_pdf417Compaction = Pdf417CompactionType.Auto;
        private float m_pdf417AspectRatio = 0.5f;
        private bool m_pdf417Truncated;
        private string m_pdf417FileId = "000";
        private MicroPdf417Version m_microPdf417Version = MicroPdf417Version.Auto;
        private float m_postnetTall = 0.125f, m_postnetShort = 0.05f;
        private float m_trackerHeight = 0.05f, m_trackerWidth = 0.02f, m_barsSpacing = 0.03f;
        private bool m_dataMatrixProcessTilde;
        private float m_dataMatrixModuleSize = 0.02f, m_aztecModuleSize = 0.02f;
        private DataMatrixFormat m_dataMatrixFormat = DataMatrixFormat.Auto;
        private DataMatrixEncoding m_dataMatrixEncoding = DataMatrixEncoding.Auto;
        private AztecCodeFormat m_aztecFormat = AztecCodeFormat.Auto;
        private int m_aztecErrorCorrection = 23, m_aztecRune;
        private QRCodeEncoding m_qrEncoding = QRCodeEncoding.AUTO_SELECT;
        private QRCodeVersion m_qrVersion = QRCodeVersion.Auto;
        private QRCodeErrorCorrectionLevel m_qrErrorCorrection = QRCodeErrorCorrectionLevel.QR_MAX;

        public BarcodeProfessional()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            base.BackColor = Color.White;
            base.ForeColor = Color.Black;
            BarcodeChanged();
        }

        private void Set<T>(ref T field, T value)
        {
            field = value;
            BarcodeChanged();
        }

        /// <summary>Sizes the control to its image and repaints it now.</summary>
        private void BarcodeChanged()
        {
            try
            {
                using (Image image = GetBarcodeImage(ScreenDpi))
                    Size = image.Size;
            }
            catch (Exception)
            {
                // The value can't be drawn: OnPaint below reports it.
            }
            Invalidate();
            Update();
        }

        public Symbology Symbology { get => m_symbology; set => Set(ref m_symbology, value); }
        public string Code { get => m_code; set => Set(ref m_code, value ?? string.Empty); }
        public float BarHeight { get => m_barHeight; set => Set(ref m_barHeight, value); }
        public float BarWidth { get => m_barWidth; set => Set(ref m_barWidth, value); }
        public int BarRatio { get => m_barRatio; set => Set(ref m_barRatio, value); }
        public float QuietZoneWidth { get => m_quietZoneWidth; set => Set(ref m_quietZoneWidth, value); }
        public float TopMargin { get => m_topMargin; set => Set(ref m_topMargin, value); }
        public float BottomMargin { get => m_bottomMargin; set => Set(ref m_bottomMargin, value); }
        public Color BarColor { get => m_barColor; set => Set(ref m_barColor, value); }
        public bool DisplayCode { get => m_displayCode; set => Set(ref m_displayCode, value); }
        /// <summary>Whether the texts may reach over the quiet zones or stay within the bars' width.</summary>
        public bool UseQuietZoneForText { get => m_useQuietZoneForText; set => Set(ref m_useQuietZoneForText, value); }
        public bool AntiAlias { get => m_antiAlias; set => Set(ref m_antiAlias, value); }
        /// <summary>Where Text goes.</summary>
        public Alignment TextAlignment { get => m_textAlignment; set => Set(ref m_textAlignment, value); }
        /// <summary>Where Code goes when DisplayCode is set.</summary>
        public Alignment CodeAlignment { get => m_codeAlignment; set => Set(ref m_codeAlignment, value); }
        public Rotate Rotate { get => m_rotate; set => Set(ref m_rotate, value); }
        /// <summary>A frame of this width in BarColor around the whole image.</summary>
        public float BorderWidth { get => m_borderWidth; set => Set(ref m_borderWidth, value); }
        public BearerBarStyle BearerBarStyle { get => m_bearerBarStyle; set => Set(ref m_bearerBarStyle, value); }
        public float BearerBarWidth { get => m_bearerBarWidth; set => Set(ref m_bearerBarWidth, value); }
        public bool AddChecksum { get => m_addChecksum; set => Set(ref m_addChecksum, value); }
        public bool DisplayChecksum { get => m_displayChecksum; set => Set(ref m_displayChecksum, value); }
        /// <summary>Code 39 with the full ASCII set.</summary>
        public bool Extended { get => m_extended; set => Set(ref m_extended, value); }
        public bool DisplayStartStopChar { get => m_displayStartStopChar; set => Set(ref m_displayStartStopChar, value); }
        public bool GuardBar { get => m_guardBar; set => Set(ref m_guardBar, value); }
        public float GuardBarHeight { get => m_guardBarHeight; set => Set(ref m_guardBarHeight, value); }
        public bool DisplayLightMarginIndicator { get => m_displayLightMarginIndicator; set => Set(ref m_displayLightMarginIndicator, value); }
        public Supplement EanUpcSupplement { get => m_supplement; set => Set(ref m_supplement, value); }
        public string EanUpcSupplementCode { get => m_supplementCode; set => Set(ref m_supplementCode, value); }
        public float EanUpcSupplementSeparation { get => m_supplementSeparation; set => Set(ref m_supplementSeparation, value); }
        public float EanUpcSupplementTopMargin { get => m_supplementTopMargin; set => Set(ref m_supplementTopMargin, value); }
        public Code128 Code128CharSet { get => m_code128CharSet; set => Set(ref m_code128CharSet, value); }
        public Code16k Code16kMode { get => m_code16kMode; set => Set(ref m_code16kMode, value); }
        public UpcE UpcESystem { get => m_upcESystem; set => Set(ref m_upcESystem, value); }
        public CodabarStartStopChar CodabarStartChar { get => m_codabarStart; set => Set(ref m_codabarStart, value); }
        public CodabarStartStopChar CodabarStopChar { get => m_codabarStop; set => Set(ref m_codabarStop, value); }
        public int Pdf417Columns { get => m_pdf417Columns; set => Set(ref m_pdf417Columns, value); }
        public int Pdf417Rows { get => m_pdf417Rows; set => Set(ref m_pdf417Rows, value); }
        public Pdf417ErrorCorrection Pdf417ErrorCorrectionLevel { get => m_pdf417ErrorCorrection; set => Set(ref m_pdf417ErrorCorrection, value); }
        public Pdf417CompactionType Pdf417CompactionType { get => m_pdf417Compaction; set => Set(ref m_pdf417Compaction, value); }
        public float Pdf417AspectRatio { get => m_pdf417AspectRatio; set => Set(ref m_pdf417AspectRatio, value); }
        public bool Pdf417Truncated { get => m_pdf417Truncated; set => Set(ref m_pdf417Truncated, value); }
        public string Pdf417FileId { get => m_pdf417FileId; set => Set(ref m_pdf417FileId, value); }
        public int Pdf417SegmentCount { get => m_pdf417SegmentCount; set => Set(ref m_pdf417SegmentCount, value); }
        public int Pdf417SegmentIndex { get => m_pdf417SegmentIndex; set => Set(ref m_pdf417SegmentIndex, value); }
        public MicroPdf417Version MicroPdf417Version { get => m_microPdf417Version; set => Set(ref m_microPdf417Version, value); }
        public float PostnetHeightTallBar { get => m_postnetTall; set => Set(ref m_postnetTall, value); }
        public float PostnetHeightShortBar { get => m_postnetShort; set => Set(ref m_postnetShort, value); }
        public float Postal4StateTrackerBarHeight { get => m_trackerHeight; set => Set(ref m_trackerHeight, value); }
        public float Postal4StateTrackerBarWidth { get => m_trackerWidth; set => Set(ref m_trackerWidth, value); }
        public float Postal4StateBarsSpacing { get => m_barsSpacing; set => Set(ref m_barsSpacing, value); }
        public bool DataMatrixProcessTilde { get => m_dataMatrixProcessTilde; set => Set(ref m_dataMatrixProcessTilde, value); }
        public float DataMatrixModuleSize { get => m_dataMatrixModuleSize; set => Set(ref m_dataMatrixModuleSize, value); }
        public DataMatrixFormat DataMatrixFormat { get => m_dataMatrixFormat; set => Set(ref m_dataMatrixFormat, value); }
        public DataMatrixEncoding DataMatrixEncoding { get => m_dataMatrixEncoding; set => Set(ref m_dataMatrixEncoding, value); }
        public float AztecCodeModuleSize { get => m_aztecModuleSize; set => Set(ref m_aztecModuleSize, value); }
        public AztecCodeFormat AztecCodeFormat { get => m_aztecFormat; set => Set(ref m_aztecFormat, value); }
        /// <summary>Minimal share of error correction words, in percent.</summary>
        public int AztecCodeErrorCorrection { get => m_aztecErrorCorrection; set => Set(ref m_aztecErrorCorrection, value); }
        public int AztecCodeRune { get => m_aztecRune; set => Set(ref m_aztecRune, value); }
        public QRCodeEncoding QRCodeEncoding { get => m_qrEncoding; set => Set(ref m_qrEncoding, value); }
        public QRCodeVersion QRCodeVersion { get => m_qrVersion; set => Set(ref m_qrVersion, value); }
        public QRCodeErrorCorrectionLevel QRCodeErrorCorrectionLevel { get => m_qrErrorCorrection; set => Set(ref m_qrErrorCorrection, value); }
        /// <summary>The module size of QR codes: the same value as BarWidth.</summary>
        [Browsable(false)]
        public float QRCodeModuleSize { get => BarWidth; set => BarWidth = value; }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); BarcodeChanged(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); BarcodeChanged(); }
        protected override void OnForeColorChanged(EventArgs e) { base.OnForeColorChanged(e); BarcodeChanged(); }
        protected override void OnBackColorChanged(EventArgs e) { base.OnBackColorChanged(e); BarcodeChanged(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Image image = GetBarcodeImage(ScreenDpi))
                e.Graphics.DrawImageUnscaled(image, 0, 0);
        }

        /// <summary>The code as printed: as the symbol holds it (EAN/UPC with their check digit,
        /// Code 39 and Codabar with their check character when DisplayChecksum is set), Code 39 and
        /// Codabar with their start and stop characters when DisplayStartStopChar is set.</summary>
        private string HumanReadableCode(BarcodeSymbol symbol)
        {
            string code = symbol.Text ?? Code;
            if (!DisplayStartStopChar) return code;
            if (Symbology == Symbology.Code39) return "*" + code + "*";
            if (Symbology == Symbology.Codabar) return CodabarStartChar + code + CodabarStopChar;
            return code;
        }

        /// <summary>Draws the barcode at dpi dots per inch; throws for a code or setting that can't
        /// be drawn.</summary>
        public Image GetBarcodeImage(float dpi)
        {
            BarcodeSymbol symbol = BarcodeEncoder.Encode(this);
            if (QuietZoneWidth < 0 || TopMargin < 0 || BottomMargin < 0 || BorderWidth < 0 || BearerBarWidth < 0)
                throw new ArgumentOutOfRangeException(nameof(QuietZoneWidth), "Margins and widths can't be negative.");

            // Texts: (text, alignment) in the order they are drawn, above rows outermost first.
            string code = DisplayCode ? HumanReadableCode(symbol) : null;
            string text = string.IsNullOrEmpty(Text) ? null : Text;
            float bearer = BearerBarStyle == BearerBarStyle.None ? 0 : BearerBarWidth;
            float frame = BearerBarStyle == BearerBarStyle.Frame ? bearer : 0;
            float border = BorderWidth;

            using (Bitmap measureBitmap = new Bitmap(1, 1))
            using (Graphics measure = Graphics.FromImage(measureBitmap))
            {
                SizeF textSize = text == null ? SizeF.Empty : Inches(measure.MeasureString(text, Font), measure.DpiX);
                SizeF codeSize = code == null || code.Length == 0 ? SizeF.Empty : Inches(measure.MeasureString(code, Font), measure.DpiX);

                // Width: the symbol with its quiet zones and frame, widened to the texts.
                float inner = frame + QuietZoneWidth + symbol.Width + QuietZoneWidth + frame;
                float textSpare = UseQuietZoneForText ? 0 : 2 * (frame + QuietZoneWidth);
                float width = Math.Max(inner, Math.Max(textSize.Width, codeSize.Width) + textSpare);
                float innerLeft = border + (width - inner) / 2;
                float textLeft = UseQuietZoneForText ? border : innerLeft + frame + QuietZoneWidth;
                float textWidth = UseQuietZoneForText ? width : symbol.Width;
                if (!UseQuietZoneForText && textWidth < Math.Max(textSize.Width, codeSize.Width))
                {
                    textWidth = Math.Max(textSize.Width, codeSize.Width);
                    textLeft = border + (width - textWidth) / 2;
                }

                bool textAbove = text != null && IsAbove(TextAlignment);
                bool codeAbove = code != null && IsAbove(CodeAlignment);
                float above = (textAbove ? textSize.Height : 0) + (codeAbove ? codeSize.Height : 0);
                float below = (text != null && !textAbove ? textSize.Height : 0) + (code != null && !codeAbove ? codeSize.Height : 0);
                float height = TopMargin + above + bearer + symbol.Height + bearer + below + BottomMargin;

                int pixelWidth = Math.Max(1, (int)Math.Round((width + 2 * border) * dpi));
                int pixelHeight = Math.Max(1, (int)Math.Round((height + 2 * border) * dpi));
                Bitmap bitmap = new Bitmap(pixelWidth, pixelHeight);
                bitmap.SetResolution(dpi, dpi);
                using (Graphics g = Graphics.FromImage(bitmap))
                using (Brush bars = new SolidBrush(BarColor))
                using (Brush fore = new SolidBrush(ForeColor))
                {
                    g.Clear(BackColor);
                    g.SmoothingMode = AntiAlias ? SmoothingMode.AntiAlias : SmoothingMode.None;
                    g.TextRenderingHint = AntiAlias ? TextRenderingHint.AntiAliasGridFit : TextRenderingHint.SingleBitPerPixelGridFit;

                    float y = border + TopMargin;
                    if (textAbove) { DrawText(g, fore, text, textSize, TextAlignment, textLeft, textWidth, y, dpi); y += textSize.Height; }
                    if (codeAbove) { DrawText(g, fore, code, codeSize, CodeAlignment, textLeft, textWidth, y, dpi); y += codeSize.Height; }

                    float symbolTop = y + bearer;
                    float symbolLeft = innerLeft + frame + QuietZoneWidth;
                    foreach (RectangleF bar in symbol.Bars)
                        Fill(g, bars, symbolLeft + bar.X, symbolTop + bar.Y, bar.Width, bar.Height, dpi);
                    if (bearer > 0)
                    {
                        Fill(g, bars, innerLeft, y, inner, bearer, dpi);
                        Fill(g, bars, innerLeft, symbolTop + symbol.Height, inner, bearer, dpi);
                        if (frame > 0)
                        {
                            Fill(g, bars, innerLeft, y, frame, symbol.Height + 2 * bearer, dpi);
                            Fill(g, bars, innerLeft + inner - frame, y, frame, symbol.Height + 2 * bearer, dpi);
                        }
                    }
                    y = symbolTop + symbol.Height + bearer;

                    if (code != null && !codeAbove) { DrawText(g, fore, code, codeSize, CodeAlignment, textLeft, textWidth, y, dpi); y += codeSize.Height; }
                    if (text != null && !textAbove) DrawText(g, fore, text, textSize, TextAlignment, textLeft, textWidth, y, dpi);

                    if (border > 0)
                    {
                        Fill(g, bars, 0, 0, width + 2 * border, border, dpi);
                        Fill(g, bars, 0, height + border, width + 2 * border, border, dpi);
                        Fill(g, bars, 0, 0, border, height + 2 * border, dpi);
                        Fill(g, bars, width + border, 0, border, height + 2 * border, dpi);
                    }
                }

                switch (Rotate)
                {
                    case Rotate.Rotate90: bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
                    case Rotate.Rotate180: bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
                    case Rotate.Rotate270: bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
                }
                return bitmap;
            }
        }

        private static SizeF Inches(SizeF pixels, float dpi)
        {
            return new SizeF(pixels.Width / dpi, pixels.Height / dpi);
        }

        private static bool IsAbove(Alignment alignment)
        {
            return alignment == Alignment.AboveAndLeft || alignment == Alignment.AboveAndCenter
                || alignment == Alignment.AboveAndRight || alignment == Alignment.TopLeft;
        }

        /// <summary>Fills a rectangle given in inches, on whole pixels so that touching bars meet.</summary>
        private static void Fill(Graphics g, Brush brush, float x, float y, float width, float height, float dpi)
        {
            int left = (int)Math.Round(x * dpi), top = (int)Math.Round(y * dpi);
            int right = (int)Math.Round((x + width) * dpi), bottom = (int)Math.Round((y + height) * dpi);
            if (right > left && bottom > top)
                g.FillRectangle(brush, left, top, right - left, bottom - top);
        }

        private void DrawText(Graphics g, Brush brush, string s, SizeF size, Alignment alignment, float left, float width, float top, float dpi)
        {
            float x = left;
            if (alignment == Alignment.AboveAndCenter || alignment == Alignment.BelowAndCenter)
                x = left + (width - size.Width) / 2;
            else if (alignment == Alignment.AboveAndRight || alignment == Alignment.BelowAndRight)
                x = left + width - size.Width;
            g.DrawString(s, Font, brush, x * dpi, top * dpi);
        }
    }
}
