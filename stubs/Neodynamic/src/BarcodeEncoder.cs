// Stands in for the bar encoding of Neodynamic's BarcodeProfessional (not served). ZXing.Net
// encodes every symbology it writes; Code11, Code16k, Industrial2of5, MicroPdf417, AustraliaPost
// and the EAN/UPC supplements, which no served package writes, get a plain stand-in pattern that
// no reader decodes (POSTNET is drawn to its public tall/short table). Sizes are in inches.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZXing;
using ZXing.Common;

namespace Neodynamic.WinControls.BarcodeProfessional
{
    /// <summary>The bars of one symbol, in inches from its top-left corner.</summary>
    internal sealed class BarcodeSymbol
    {
        public float Width;
        public float Height;
        /// <summary>The code as the symbol holds it, where the human-readable text shows more
        /// than Code: EAN/UPC padded and with their check digit, Code 39, Codabar and Interleaved
        /// 2 of 5 with their check character.</summary>
        public string Text;
        public readonly List<RectangleF> Bars = new List<RectangleF>();
    }

    internal static class BarcodeEncoder
    {
        private const string Code39Basic = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
        private const string CodabarValues = "0123456789-$:/.+ABCD";

        /// <summary>Encodes b.Code as b.Symbology; throws ArgumentException for a code or
        /// setting the symbology can't hold. An empty code gives an empty symbol.</summary>
        public static BarcodeSymbol Encode(BarcodeProfessional b)
        {
            string code = b.Code ?? string.Empty;
            BarcodeSymbol symbol;
            if (code.Length == 0)
                symbol = new BarcodeSymbol { Height = b.BarHeight };
            else if (b.Symbology == Symbology.POSTNET)
                symbol = Postnet(b, code);
            else if (b.Symbology == Symbology.AustraliaPost)
                symbol = FourState(b, code);
            else
            {
                BarcodeFormat format;
                string contents = Contents(b, code, out format, out Dictionary<EncodeHintType, object> hints, out string text);
                BitMatrix matrix = contents == null
                    ? PlainPattern(code)
                    : new MultiFormatWriter().encode(contents, format, 0, 0, hints);
                symbol = FromMatrix(b, matrix, format, contents == null);
                symbol.Text = text ?? EanUpcText(format, contents);
            }

            if (b.EanUpcSupplement != Supplement.None && IsEanUpc(b.Symbology))
                AddSupplement(b, symbol);
            return symbol;
        }

        private static bool IsEanUpc(Symbology s)
        {
            return s == Symbology.EAN13 || s == Symbology.EAN8 || s == Symbology.EAN99 || s == Symbology.EanVelocity
                || s == Symbology.UPCA || s == Symbology.UPCE;
        }

        /// <summary>The text ZXing encodes, or null for the symbologies drawn as a stand-in.</summary>
        private static string Contents(BarcodeProfessional b, string code, out BarcodeFormat format, out Dictionary<EncodeHintType, object> hints, out string text)
        {
            text = null;
            hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.MARGIN, 0 } };
            format = BarcodeFormat.CODE_128;
            switch (b.Symbology)
            {
                case Symbology.Code128:
                    if (b.Code128CharSet != Code128.Auto)
                        hints[EncodeHintType.FORCE_CODE_SET] = b.Code128CharSet.ToString();
                    return code;
                case Symbology.UCCEAN128:
                    hints[EncodeHintType.GS1_FORMAT] = true;
                    return code;
                case Symbology.Code39:
                case Symbology.Code32:
                    if (!b.Extended || b.Symbology == Symbology.Code32)
                    {
                        foreach (char c in code)
                            if (Code39Basic.IndexOf(c) < 0)
                                throw new ArgumentException("Code 39 without the extended set takes 0-9, A-Z, space and - . $ / + % only.");
                    }
                    format = BarcodeFormat.CODE_39;
                    if (b.Symbology == Symbology.Code32 || !b.AddChecksum)
                        return code;
                    // The mod 43 check character of the symbol's characters (the full ASCII pairs
                    // when the code needs them), shown in the text with DisplayChecksum.
                    string symbols = code.All(c => Code39Basic.IndexOf(c) >= 0) ? code : string.Concat(code.Select(FullAscii));
                    char check = Code39Basic[symbols.Sum(c => Code39Basic.IndexOf(c)) % 43];
                    text = b.DisplayChecksum ? code + check : null;
                    return symbols + check;
                case Symbology.Code93:
                    format = BarcodeFormat.CODE_93;
                    return code;
                case Symbology.Codabar:
                    format = BarcodeFormat.CODABAR;
                    string codabar = b.CodabarStartChar.ToString() + code + b.CodabarStopChar.ToString();
                    if (!b.AddChecksum)
                        return codabar;
                    // The mod 16 check character of all the symbol's characters, start and stop
                    // included, put before the stop character; shown in the text with DisplayChecksum.
                    char mod16 = CodabarValues[(16 - codabar.Sum(c => CodabarValues.IndexOf(c)) % 16) % 16];
                    text = b.DisplayChecksum ? code + mod16 : null;
                    return codabar.Insert(codabar.Length - 1, mod16.ToString());
                case Symbology.EAN13:
                    format = BarcodeFormat.EAN_13;
                    return Digits(code, 12);
                case Symbology.EAN99:
                    format = BarcodeFormat.EAN_13;
                    return code.Length <= 10 ? "99" + Digits(code, 10) : Digits(code, 12);
                case Symbology.EAN8:
                    format = BarcodeFormat.EAN_8;
                    return Digits(code, 7);
                case Symbology.EanVelocity:
                    format = BarcodeFormat.EAN_8;
                    return code.Length <= 6 ? "0" + Digits(code, 6) : Digits(code, 7);
                case Symbology.UPCA:
                    format = BarcodeFormat.UPC_A;
                    return Digits(code, 11);
                case Symbology.UPCE:
                    format = BarcodeFormat.UPC_E;
                    return (b.UpcESystem == UpcE.System1 ? "1" : "0") + Digits(code, 6).Substring(0, 6);
                case Symbology.Interleaved2of5:
                    format = BarcodeFormat.ITF;
                    string itf = Digits(code, code.Length);
                    if (b.AddChecksum)
                    {
                        // The mod 10 check digit: the digits weighted 3, 1, 3, ... from the right.
                        itf += (char)('0' + (10 - itf.Reverse().Select((c, i) => (c - '0') * (i % 2 == 0 ? 3 : 1)).Sum() % 10) % 10);
                        text = b.DisplayChecksum ? itf : null;
                    }
                    return itf.Length % 2 == 1 ? "0" + itf : itf;
                case Symbology.QRCode:
                    format = BarcodeFormat.QR_CODE;
                    hints[EncodeHintType.ERROR_CORRECTION] = ZXing.QrCode.Internal.ErrorCorrectionLevel.H;
                    return code;
                case Symbology.DataMatrix:
                    format = BarcodeFormat.DATA_MATRIX;
                    if (b.DataMatrixFormat != DataMatrixFormat.Auto)
                        hints[EncodeHintType.DATA_MATRIX_SHAPE] = b.DataMatrixFormat == DataMatrixFormat.Square
                            ? ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_SQUARE
                            : ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_RECTANGLE;
                    if (b.DataMatrixEncoding != DataMatrixEncoding.Auto)
                        hints[EncodeHintType.DATA_MATRIX_DEFAULT_ENCODATION] = (int)b.DataMatrixEncoding - 1;
                    return code;
                case Symbology.AztecCode:
                    format = BarcodeFormat.AZTEC;
                    hints[EncodeHintType.ERROR_CORRECTION] = b.AztecCodeErrorCorrection;
                    return code;
                case Symbology.Pdf417:
                case Symbology.CompactPdf417:
                case Symbology.MacroPdf417:
                    format = BarcodeFormat.PDF_417;
                    hints[EncodeHintType.ERROR_CORRECTION] = (int)b.Pdf417ErrorCorrectionLevel;
                    hints[EncodeHintType.PDF417_COMPACT] = b.Symbology == Symbology.CompactPdf417 || b.Pdf417Truncated;
                    hints[EncodeHintType.PDF417_COMPACTION] =
                        b.Pdf417CompactionType == Pdf417CompactionType.Text ? ZXing.PDF417.Internal.Compaction.TEXT
                        : b.Pdf417CompactionType == Pdf417CompactionType.Binary ? ZXing.PDF417.Internal.Compaction.BYTE
                        : b.Pdf417CompactionType == Pdf417CompactionType.Numeric ? ZXing.PDF417.Internal.Compaction.NUMERIC
                        : ZXing.PDF417.Internal.Compaction.AUTO;
                    if (b.Pdf417Columns > 0 || b.Pdf417Rows > 0)
                        hints[EncodeHintType.PDF417_DIMENSIONS] = new ZXing.PDF417.Internal.Dimensions(
                            b.Pdf417Columns > 0 ? b.Pdf417Columns : 1, b.Pdf417Columns > 0 ? b.Pdf417Columns : 30,
                            b.Pdf417Rows > 0 ? b.Pdf417Rows : 3, b.Pdf417Rows > 0 ? b.Pdf417Rows : 90);
                    return code;
                default:
                    // Code11, Code16k, Industrial2of5, MicroPdf417: no served package writes them.
                    return null;
            }
        }

        /// <summary>Code 39 full ASCII: the basic characters that stand for c.</summary>
        private static string FullAscii(char c)
        {
            if (c == ' ' || c == '-' || c == '.' || (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z')) return c.ToString();
            if (c == 0) return "%U";
            if (c == '@') return "%V";
            if (c == '`') return "%W";
            if (c < 27) return "$" + (char)('A' + c - 1);
            if (c < 32) return "%" + (char)('A' + c - 27);
            if (c < '-' || c == '/' || c == ':') return "/" + (char)('A' + c - 33);
            if (c < '@') return "%" + (char)('F' + c - 59);
            if (c < '`') return "%" + (char)('K' + c - 91);
            if (c < '{') return "+" + (char)('A' + c - 97);
            if (c < 128) return "%" + (char)('P' + c - 123);
            throw new ArgumentException("Code 39 takes ASCII characters only.");
        }

        /// <summary>The digits an EAN/UPC symbol holds, its check digit included; null for the
        /// other formats.</summary>
        private static string EanUpcText(BarcodeFormat format, string contents)
        {
            int length = format == BarcodeFormat.EAN_13 ? 13 : format == BarcodeFormat.UPC_A ? 12
                : format == BarcodeFormat.EAN_8 || format == BarcodeFormat.UPC_E ? 8 : 0;
            if (length == 0 || contents == null || contents.Length == length)
                return length == 0 ? null : contents;
            string digits = format == BarcodeFormat.UPC_E ? ZXing.OneD.UPCEReader.convertUPCEtoUPCA(contents) : contents;
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
                sum += (digits[digits.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
            return contents + (char)('0' + (10 - sum % 10) % 10);
        }

        /// <summary>The digits of a fixed-length EAN/UPC code: a shorter code is padded with
        /// leading zeros, one with its check digit (length + 1) passes whole, a longer one is cut.</summary>
        private static string Digits(string code, int length)
        {
            if (!code.All(char.IsDigit))
                throw new ArgumentException("This symbology takes digits only.");
            if (code.Length <= length)
                return code.PadLeft(length, '0');
            return code.Length == length + 1 ? code : code.Substring(0, length);
        }

        /// <summary>The stand-in pattern: a start bar pair, the eight bits of each character
        /// (1 = bar module) and a stop bar pair.</summary>
        private static BitMatrix PlainPattern(string code)
        {
            string bits = "1101" + string.Concat(code.Select(c => Convert.ToString((byte)c, 2).PadLeft(8, '0'))) + "1011";
            BitMatrix m = new BitMatrix(bits.Length, 1);
            for (int i = 0; i < bits.Length; i++)
                if (bits[i] == '1') m[i, 0] = true;
            return m;
        }

        /// <summary>Module columns of the EAN/UPC guard bars, drawn GuardBarHeight tall.</summary>
        private static bool IsGuard(BarcodeFormat format, int x, int width)
        {
            switch (format)
            {
                case BarcodeFormat.EAN_13:
                case BarcodeFormat.UPC_A:
                    return x < 3 || (x >= 45 && x < 50) || x >= width - 3;
                case BarcodeFormat.EAN_8:
                    return x < 3 || (x >= 31 && x < 36) || x >= width - 3;
                case BarcodeFormat.UPC_E:
                    return x < 3 || x >= width - 6;
                default:
                    return false;
            }
        }

        private static BarcodeSymbol FromMatrix(BarcodeProfessional b, BitMatrix m, BarcodeFormat format, bool standIn)
        {
            BarcodeSymbol s = new BarcodeSymbol();
            float module = b.Symbology == Symbology.DataMatrix ? b.DataMatrixModuleSize
                : b.Symbology == Symbology.AztecCode ? b.AztecCodeModuleSize
                : b.BarWidth;
            if (module <= 0)
                throw new ArgumentOutOfRangeException(nameof(b.BarWidth), "The module width must be greater than 0.");

            if (m.Height == 1)
            {
                if (b.BarHeight <= 0)
                    throw new ArgumentOutOfRangeException(nameof(b.BarHeight), "The bar height must be greater than 0.");
                bool guards = !standIn && b.GuardBar && b.GuardBarHeight > b.BarHeight;
                bool ratio = format == BarcodeFormat.CODE_39 || format == BarcodeFormat.CODABAR || format == BarcodeFormat.ITF;
                float left = 0;
                for (int x = 0, run = 1; x < m.Width; x += run)
                {
                    // The wide elements of Code 39, Codabar (two modules) and Interleaved 2 of 5
                    // (three) are BarRatio narrow ones wide.
                    for (run = 1; ratio && x + run < m.Width && m[x + run, 0] == m[x, 0]; run++) { }
                    float width = run > 1 ? module * b.BarRatio : module;
                    if (m[x, 0])
                        s.Bars.Add(new RectangleF(left, 0, width,
                            guards && IsGuard(format, x, m.Width) ? b.GuardBarHeight : b.BarHeight));
                    left += width;
                }
                s.Width = left;
                s.Height = guards ? b.GuardBarHeight : b.BarHeight;
            }
            else
            {
                for (int y = 0; y < m.Height; y++)
                    for (int x = 0; x < m.Width; x++)
                        if (m[x, y])
                            s.Bars.Add(new RectangleF(x * module, y * module, module, module));
                s.Width = m.Width * module;
                s.Height = m.Height * module;
            }
            return s;
        }

        /// <summary>POSTNET: frame bars around five bars per digit and a check digit; 1 = tall.</summary>
        private static BarcodeSymbol Postnet(BarcodeProfessional b, string code)
        {
            string[] table = { "11000", "00011", "00101", "00110", "01001", "01010", "01100", "10001", "10010", "10100" };
            string digits = Digits(code, code.Length);
            int check = (10 - digits.Sum(c => c - '0') % 10) % 10;
            string bits = "1" + string.Concat((digits + check).Select(c => table[c - '0'])) + "1";
            float pitch = b.BarWidth * (1 + Math.Max(1, b.BarRatio));
            if (b.BarWidth <= 0 || b.PostnetHeightTallBar <= 0 || b.PostnetHeightShortBar <= 0)
                throw new ArgumentOutOfRangeException(nameof(b.BarWidth), "POSTNET bar sizes must be greater than 0.");
            BarcodeSymbol s = new BarcodeSymbol { Width = (bits.Length - 1) * pitch + b.BarWidth, Height = b.PostnetHeightTallBar };
            for (int i = 0; i < bits.Length; i++)
            {
                float h = bits[i] == '1' ? b.PostnetHeightTallBar : Math.Min(b.PostnetHeightShortBar, b.PostnetHeightTallBar);
                s.Bars.Add(new RectangleF(i * pitch, s.Height - h, b.BarWidth, h));
            }
            return s;
        }

        /// <summary>Four-state stand-in: each character gives two bars (full, ascender,
        /// descender or tracker) from its value; the tracker is the middle third.</summary>
        private static BarcodeSymbol FourState(BarcodeProfessional b, string code)
        {
            float t = b.Postal4StateTrackerBarHeight, w = b.Postal4StateTrackerBarWidth, pitch = w + b.Postal4StateBarsSpacing;
            if (t <= 0 || w <= 0)
                throw new ArgumentOutOfRangeException(nameof(b.Postal4StateTrackerBarHeight), "Tracker bar sizes must be greater than 0.");
            List<int> states = new List<int> { 0, 3 };
            foreach (char c in code) { states.Add((c / 4) % 4); states.Add(c % 4); }
            states.AddRange(new[] { 0, 3 });
            BarcodeSymbol s = new BarcodeSymbol { Width = (states.Count - 1) * pitch + w, Height = 3 * t };
            for (int i = 0; i < states.Count; i++)
            {
                float top = states[i] == 0 || states[i] == 1 ? 0 : t;
                float bottom = states[i] == 0 || states[i] == 2 ? 3 * t : 2 * t;
                s.Bars.Add(new RectangleF(i * pitch, top, w, bottom - top));
            }
            return s;
        }

        /// <summary>The 2- or 5-digit supplement (stand-in pattern) right of the symbol, after
        /// EanUpcSupplementSeparation, its bars starting EanUpcSupplementTopMargin lower.</summary>
        private static void AddSupplement(BarcodeProfessional b, BarcodeSymbol s)
        {
            int length = b.EanUpcSupplement == Supplement.Digits2 ? 2 : 5;
            string digits = Digits(b.EanUpcSupplementCode ?? string.Empty, length);
            BitMatrix m = PlainPattern(digits.Substring(0, length));
            float left = s.Width + b.EanUpcSupplementSeparation, top = b.EanUpcSupplementTopMargin;
            float height = Math.Max(b.BarHeight - top, b.BarWidth);
            for (int x = 0; x < m.Width; x++)
                if (m[x, 0])
                    s.Bars.Add(new RectangleF(left + x * b.BarWidth, top, b.BarWidth, height));
            s.Width = left + m.Width * b.BarWidth;
            s.Height = Math.Max(s.Height, top + height);
        }
    }
}
