using Simple.FileFunctions;
using System.Drawing;
using System.Diagnostics;

namespace Simple.OCR.FineReader;

/// <summary>
/// Class implementing Zone - anything in a form which we want to OCR
/// </summary>
public class Zone
{
    /// <summary>
    /// All Zones are rectangles
    /// </summary>
    public Rectangle Region;

    /// <summary>
    /// Free text, combs, lines etc
    /// </summary>
    public int FieldType;

    /// <summary>
    /// Character count
    /// </summary>
    public int CharCount;

    public OCRDataTypes DataType;

    /// <summary>
    /// Whether FineReader should autocorrect characters
    /// </summary>
    public bool Autocorrect;

    /// <summary>
    /// Default constructor - required for class serialization to work
    /// </summary>
    public Zone() { }

    /// <summary>
    /// Constructor to construct a zone with parameters passed
    /// </summary>
    /// <param name="x">Rect x location of zone</param>
    /// <param name="y">Rect y location of zone</param>
    /// <param name="w">Rect width of zone</param>
    /// <param name="h">Rect height of zone</param>
    /// <param name="fieldType">See FieldType enum (free text, combs, lines etc)</param>
    /// <param name="charCount">Character count</param>
    /// <param name="dataType">See OCRDataTypes enum</param>
    /// <param name="autoCorrect">whether FR should autocorrect characters</param>
    public Zone(int x, int y, int w, int h, int fieldType = 0, int charCount = 0, int dataType = 0, bool autoCorrect = false)
    {
        // these cannot be less than 1
        if (x <= 0) x = 1;
        // Only x and y are raised to at least 1; width and height are used as given.
        if (y <= 0) y = 1;

        // force a charCount to 1 - required until FR exposes wildcard character by API
        if (charCount == 0 || fieldType == (int)Ocr.Language.TextType.Free || fieldType == (int)Ocr.Language.TextType.Comb)
            charCount = 1;

        // By here charCount is 1 for Free and Comb fields and whenever 0 was passed; other field
        // types keep the count given.
        Region = new Rectangle(x, y, w, h);
        FieldType = fieldType;
        CharCount = charCount;
        // The int is cast without a range check, so a value outside OCRDataTypes gives an
        // undefined member, which GetValidChars treats as no restriction and AutocorrectField
        // returns unchanged.
        DataType = (OCRDataTypes)dataType;
        Autocorrect = autoCorrect;
    }

    /// <summary>
    /// Returns the characters the recogniser may output for this data type; an empty string means
    /// no restriction, as for Text and unknown types. For example, Currency gives the digits plus
    /// ".,$".
    /// </summary>
    public string GetValidChars()
    {
        switch (DataType)
        {
            case OCRDataTypes.Text:
                return string.Empty;

            case OCRDataTypes.Integer:
                return Strings.Numbers;

            case OCRDataTypes.Uppercase:
                return Strings.UppercaseLetters + " ";

            case OCRDataTypes.Lowercase:
                return Strings.LowercaseLetters + " ";

            case OCRDataTypes.Letters:
                return Strings.LowercaseLetters + Strings.UppercaseLetters + " ";

            case OCRDataTypes.DateNumbers:
                return Strings.Numbers + Strings.DateSymbols;

            case OCRDataTypes.DateWords:
                return Strings.Numbers + Strings.DateSymbols + Strings.LowercaseLetters + Strings.UppercaseLetters + " ";

            case OCRDataTypes.Alphanumeric:
                // Alphanumeric allows uppercase letters only, not lowercase.
                return Strings.Numbers + Strings.UppercaseLetters + " ";

            case OCRDataTypes.Decimal:
                return Strings.Numbers + ".,-()";

            case OCRDataTypes.Currency:
                return Strings.Numbers + ".,$";

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Maps the zone's data type onto a Corrector type and runs it; Uppercase, Lowercase and
    /// Letters all map to Alpha, so case is not distinguished during correction.
    /// </summary>
    public string AutocorrectField(string value)
    {
        Corrector corrector = new Corrector();
        switch (DataType)
        {
            case OCRDataTypes.Text:
                corrector.FieldType = Corrector.DataType.Text;
                break;

            case OCRDataTypes.Integer:
                corrector.FieldType = Corrector.DataType.Int;
                break;

            case OCRDataTypes.Uppercase:
                corrector.FieldType = Corrector.DataType.Alpha;
                break;

            case OCRDataTypes.Lowercase:
                corrector.FieldType = Corrector.DataType.Alpha;
                break;

            case OCRDataTypes.Letters:
                corrector.FieldType = Corrector.DataType.Alpha;
                break;

            case OCRDataTypes.DateNumbers:
                corrector.FieldType = Corrector.DataType.Date;
                break;

            case OCRDataTypes.DateWords:
                corrector.FieldType = Corrector.DataType.DateWords;
                break;

            case OCRDataTypes.Alphanumeric:
                corrector.FieldType = Corrector.DataType.Code;
                break;

            case OCRDataTypes.Decimal:
                corrector.FieldType = Corrector.DataType.Decimal;
                break;

            case OCRDataTypes.Currency:
                corrector.FieldType = Corrector.DataType.Currency;
                break;

            default:
                return value;
        }

        // combs and boxes
        if (FieldType >= (int)Ocr.Language.TextType.Box && FieldType <= (int)Ocr.Language.TextType.Check)
        {
            // The range check depends on the order of TextType members: Box through Check set
            // FixBoxes, and every type after Box also sets FixCombs.
            corrector.FixBoxes = true;
            if (FieldType > (int)Ocr.Language.TextType.Box)
                corrector.FixCombs = true;
        }
        string response = corrector.Process(value);
        // Trace output includes both the raw and the corrected recognised value.
        Trace.WriteLine($"Autocorrected {value} to {response}");
        return response;
    }
}
