namespace Simple.OCR.FineReader.Ocr.Language
{
    /// <summary>
    /// The kind of a form field a zone reads (Zone.FieldType). The values are the ones
    /// OCREditor.GetAbbyyFieldType maps onto the engine's text borders (0 Line ... 6 Underline, 7 Line);
    /// Zone.AutocorrectField relies on Box through Check coming last.
    /// </summary>
    public enum TextType
    {
        Free,
        Cell,
        Comb,
        Dash,
        Box,
        WordGap,
        Underline,
        Check
    }
}
